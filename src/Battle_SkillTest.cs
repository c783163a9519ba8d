/*
 * Fills the skill-test battle screen with one button per attacking hero, marks each hero as
 * enabled in SkillTest, and can hide the loading object or reload the previous scene.
 */
using UnityEngine;

public class Battle_SkillTest : MonoBehaviour
{
	public static Battle_SkillTest self;
	
	public GameObject loadingObj;
	
	public Button_SkillTest[] allButton_SkillTestList;
	public int spaceX = 140;
	public int startX = 90;
	public string previousScene = "Start_SkillTest";
	
	void Awake ()
	{
		self = this;
	}
	
	void Start ()
	{
		for (int i = 0; i != HeroData_SkillTest.self.attackHeroInfoList.Count; i++)
		{
			// Index i is shared by both lists, so allButton_SkillTestList needs at least as many
			// buttons as attackHeroInfoList has heroes.
			allButton_SkillTestList[i].mHeroData_Test = HeroData_SkillTest.self.attackHeroInfoList[i];
			allButton_SkillTestList[i].label_Name.text = HeroData_SkillTest.self.attackHeroInfoList[i].name.ToString();
			allButton_SkillTestList[i].label_StarLevel.text = HeroData_SkillTest.self.attackHeroInfoList[i].starLevel.ToString();
			allButton_SkillTestList[i].label_Level.text = HeroData_SkillTest.self.attackHeroInfoList[i].level.ToString();
			allButton_SkillTestList[i].skillStr = HeroData_SkillTest.self.attackHeroInfoList[i].skillStr;
			allButton_SkillTestList[i].id = HeroData_SkillTest.self.attackHeroInfoList[i].name;
			allButton_SkillTestList[i].transform.name = "Attack_" + i;
			
			// Buttons are laid out in one row and keep their y. With the defaults, button 2 sits
			// at x = 90 + 2 * 140 = 370.
			allButton_SkillTestList[i].transform.localPosition = new Vector3(startX + (i * spaceX), allButton_SkillTestList[i].transform.localPosition.y, 0);
			allButton_SkillTestList[i].gameObject.SetActiveRecursively(true);
			
			SkillTest.self.setHeroStateList.Add(HeroData_SkillTest.self.attackHeroInfoList[i].name.ToString(), true);
		}
	}
	
	public void HideLoadingObj ()
	{
		loadingObj.SetActiveRecursively(false);
	}
	
	void Button_PreviousScene ()
	{
		Application.LoadLevel(previousScene);
	}
}
