/*
 * Skill picker panel: Awake names and lays out one checkbox per AllSkillType value, Init ticks the
 * skills named in a given string, and closing writes the ticked names back, comma-joined.
 */
using UnityEngine;

public class Info_SkillTest : MonoBehaviour 
{

	#region Variable
	
	

	private Button_SkillTest checkButton_SkillTest;

	public Item_SkillTest[] allItemList;
	
	public int 
	startX = -400,
	startY = 200,
	spaceX = 130,
	spaceY = -130,
	column = 6;
	
	#endregion
	
	#region Function
	void Awake()
	{
		for(int i = 0; i != allItemList.Length; i++)
		{
			// Item i gets enum value i + 1, so value 0 is never shown.
			allItemList[i].transform.name = ((AllSkillType)(1 + i)).ToString();
			allItemList[i].label.text = allItemList[i].transform.name;

			// With six columns, item 7 sits at column 1, row 1: x = -400 + 130 = -270, y = 200 -
			// 130 = 70.
			allItemList[i].transform.localPosition = new Vector3(startX + (i % column) * spaceX, startY + (i / column) * spaceY, -10);
			
		}
	}
	

	
	public void Init(Button_SkillTest tempButton_SkillTest)
	{
		checkButton_SkillTest = tempButton_SkillTest;
		for(int i = 0; i != allItemList.Length; i++)
		{
			// Contains is a substring match, so a skill whose name lies inside another listed name
			// is also ticked.
			allItemList[i].mCheck.isChecked = (checkButton_SkillTest.skillStr.Contains(allItemList[i].label.text))?true:false;
		}
	}

    public void Init(string skillListData)
    {
        for (int i = 0; i != allItemList.Length; i++)
        {
            allItemList[i].mCheck.isChecked = (skillListData.Contains(allItemList[i].label.text)) ? true : false;
        }
    }

	string GetSkillStr()
	{
		string tempStr = string.Empty;
		for(int i = 0; i != allItemList.Length; i++)
		{
			if(allItemList[i].mCheck.isChecked)
			{
			 	// Each name gets a trailing comma. Nothing ticked yields an empty string.
			 	tempStr += allItemList[i].label.text + ",";
			}
		}
		Debug.Log("Line 44 ---< " + gameObject.name + " >--- | GetSkillStr : "  + tempStr);
		return tempStr;
	}

	void Button_Close()
	{
		// Needs Init(Button_SkillTest) to have run first.
		checkButton_SkillTest.skillStr = GetSkillStr();
		gameObject.SetActiveRecursively(false);
	}

	void Button_LevelEditor_Close()
	{
		LevelEditorMenu.self.label_HeroSkillList.text  = GetSkillStr();
		gameObject.SetActiveRecursively(false);
	}
	#endregion
	
}
