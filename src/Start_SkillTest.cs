/*
 * Lays out the skill-test selection screen, with attack and defense buttons side by side per
 * soldier. On leaving, it writes each ticked button's settings into HeroData_SkillTest and loads
 * the battle scene. The static self lets other objects reach this screen, for example to open the
 * skill editor.
 */
using UnityEngine;

public class Start_SkillTest : MonoBehaviour {
	[HideInInspector]
	public static Start_SkillTest self;
	
	public GameObject dontTouch;
	
	public Button_SkillTest[] attackList;
	public Button_SkillTest[] defenseList;
	
	public Info_SkillTest mInfo_SkillTest;
	
	public int spaceX = 140;
	public int startX = 90;
	
	public string nextScene = "Battle_SkillTest";
	
	// Use this for initialization
	void Awake(){
		self = this;

		// Index i also reads defenseList, so defenseList must hold at least as many buttons as
		// attackList.
		for(int i=0; i != attackList.Length; i++){
			attackList[i].name = "Attack_"+i;
			// Buttons are spaced evenly along x: with the defaults, button 2 sits at 90 + 2 * 140
			// = 370, and the y position is kept.
			attackList[i].transform.localPosition = new Vector3(startX + i * spaceX, attackList[i].transform.localPosition.y, 0);
			// Button i is labelled with the AllSoldierNames value 12 + i, so button 0 shows value
			// 12.
			attackList[i].label_Name.text = ((AllSoldierNames)(12+i)).ToString();
			
			defenseList[i].name = "Defense_"+i;
			defenseList[i].transform.localPosition = new Vector3(startX + i * spaceX, defenseList[i].transform.localPosition.y, 0);
			defenseList[i].label_Name.text = ((AllSoldierNames)(12+i)).ToString();
		}
		
	}
	
	public void OpenSkillEditor(Button_SkillTest tempButton_SkillTest){
		mInfo_SkillTest.gameObject.SetActiveRecursively(true);
		mInfo_SkillTest.Init(tempButton_SkillTest);
	}
	
	private void SaveData(){
		// Clearing first means only the buttons ticked now are stored.
		HeroData_SkillTest.self.Clear();
		for(int i=0; i != attackList.Length; i++){			
			if(attackList[i].mCheckBox.isChecked){
				HeroData_SkillTest.self.SetHeroInfoData(
					attackList[i].label_Name.text, 	
					attackList[i].label_StarLevel.text, 
					attackList[i].label_Level.text,
					attackList[i].skillStr,
					"attack");	
			}
			if(defenseList[i].mCheckBox.isChecked){
				HeroData_SkillTest.self.SetHeroInfoData(
					defenseList[i].label_Name.text, 	
					defenseList[i].label_StarLevel.text, 
					defenseList[i].label_Level.text,
					defenseList[i].skillStr,
					"defense");					
			}
		}		
	}
	
	private void Button_Next(){
		// Input is blocked before saving and the scene change, so no button can be pressed in
		// between.
		dontTouch.active = true;
		SaveData();
		Application.LoadLevel(nextScene);
	}
}
