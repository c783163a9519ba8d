/*
 * One hero entry button that, when isSoldiersInfo is set, builds a level 1, star 1 hero record
 * from its label at Start, then passes itself to SkillTest or the skill editor.
 */
using UnityEngine;

public class Button_SkillTest : MonoBehaviour 
{
	public bool isSoldiersInfo; // 這個是按下士兵頭目框框的版型
   public UILabel label_Name;
	public UILabel label_StarLevel;
	public UILabel label_Level;
	public UICheckbox mCheckBox;
	 public string skillStr;
    public AllSoldierNames id;
	public HeroData_SkillTest.HeroData_Test mHeroData_Test;

	public bool isSendMessage = true;
	
	void Start()
	{
		if(isSoldiersInfo == true)
		{
			mHeroData_Test = new HeroData_SkillTest.HeroData_Test();
			// Enum.Parse throws unless the label text parses as an AllSoldierNames value.
			mHeroData_Test.name = (AllSoldierNames)System.Enum.Parse(typeof( AllSoldierNames ), label_Name.text);
			mHeroData_Test.level = 1;
			mHeroData_Test.starLevel = 1;
		}


	}

	public void PutDownHero()
	{
		// Setting isSendMessage false makes this button ignore put-down presses.
		if(isSendMessage == true)
		{
			SkillTest.self.PutDownHero(this);
		}
	}
	
	void Button_Skill()
	{
		Start_SkillTest.self.OpenSkillEditor(this);
	}
}
