/*
 * Fills one opponent row from an EmallPanel.EmallInfo and forwards the row's button clicks to
 * EmallPanel. The soldier string is split into type, count and level lists, which drive the
 * soldier slots, and unused slots are hidden. Each click passes the row's index, read from the
 * numeric suffix that EmallPanel puts in the object name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Item_Emall : MonoBehaviour {
	public UILabel label_Name;
	public UILabel label_Level;
	public UILabel label_Golds;
	public UILabel label_Elixirs;
	public UILabel label_Time;
	public UILabel label_Trophys;
	public UILabel label_Result;
	
	public GameObject button_Replay;
	
	public UISprite[] allStars;
	public Item_Emall_Soldier[] allItemSoldiersList;
	
	public Color win;
	public Color lost;
	
	private List<int> typeList = new List<int>();
	private List<int> countList = new List<int>();
	private List<int> levelList = new List<int>();
	
	public void Init (EmallPanel.EmallInfo mEmallInfo) {
		// The replay button is shown only when recordFlag is exactly 1.
		button_Replay.SetActiveRecursively(mEmallInfo.recordFlag == 1);

		label_Name.text = mEmallInfo.name;
		label_Level.text = mEmallInfo.level.ToString();
		label_Golds.text = mEmallInfo.golds.ToString();
		label_Elixirs.text = mEmallInfo.elixirs.ToString();
		label_Time.text = WJ_Math.FormatTime(mEmallInfo.time) + " " + LanguageSetting.GetLanguageText(TextID.UI10473);
		label_Trophys.text = mEmallInfo.trophys.ToString();
		
		// A trophy count of zero or less is shown as a loss.
		if (mEmallInfo.trophys > 0) {
			label_Result.text = LanguageSetting.GetLanguageText(TextID.UI10471);
			label_Result.color = win;
		} else {
			label_Result.text = LanguageSetting.GetLanguageText(TextID.UI10472);
			label_Result.color = lost;
		}
		
		ShowStar(mEmallInfo.star);
		
		// 解析兵种
		typeList.Clear();
		countList.Clear();
		levelList.Clear();
		AnalysisSoldierData(mEmallInfo.soldiersData, ref typeList, ref countList, ref levelList);
		
		// 赋予信息 Item_Emall
		for (var i = 0; i != typeList.Count; i++) {
			allItemSoldiersList[i].label_Count.text = "x" + countList[i];
			// Types above 8 get an LV. label and the purple background; the others show their
			// level as stars from GetLevel.
			allItemSoldiersList[i].label_Level.text = (typeList[i] > 8) ? ("LV." + levelList[i]) : GetLevel(levelList[i]);
			allItemSoldiersList[i].Checkout(typeList[i] > 8 ? true : false);
			
			allItemSoldiersList[i].icon.spriteName = "Icon_" + (AllSoldierNames)((byte)typeList[i]);
		}
		
		for (var i = typeList.Count; i < allItemSoldiersList.Length; i++) {
			allItemSoldiersList[i].gameObject.SetActiveRecursively(false);
		}
	}

	private void AnalysisSoldierData (string data, ref List<int> tempTypeList, ref List<int> tempCountList, ref List<int> tempLevelList) {
		// Expects entries of the form type_count.level, each ended by '|', followed by '>' and the
		// entry count. For example, "1_5.2|9_1.3|>2" gives types 1 and 9, counts 5 and 1, and
		// levels 2 and 3. The count is clamped to 0..11, and the slot array must hold at least
		// that many.
		int count = int.Parse(data.Substring(data.LastIndexOf('>') + 1));
		count = Mathf.Clamp(count, 0, 11);
		string tempSubString = string.Empty;
		
		for (var i = 0; i != count; i ++) {
			tempSubString = data.Substring(0, data.IndexOf('|'));
			tempTypeList.Add(int.Parse(tempSubString.Substring(0, tempSubString.IndexOf('_'))));
			tempCountList.Add(int.Parse(tempSubString.Substring(tempSubString.IndexOf('_') + 1, tempSubString.IndexOf('.') - tempSubString.IndexOf('_')-1)));
			tempLevelList.Add(int.Parse(tempSubString.Substring(tempSubString.IndexOf('.') + 1)));
			
			data = data.Substring(data.IndexOf('|')+1);
		}
	}
	
	private void ShowStar (int num) {
		// The first num stars turn yellow and the rest up to the third stay plain; num 2 gives
		// star1_yellow, star2_yellow, star3.
		num = Mathf.Clamp(num, 0, 4);
		for (var i = 0; i < num; i ++) {
			allStars[i].spriteName = "star" + (i + 1) + "_yellow";
		}
		
		for (var i = num; i < 3; i ++) {
			allStars[i].spriteName = "star" + (i + 1);
		}
	}
	
	private string GetLevel (int num) {
		// Returns one asterisk per level, clamped to 0..5, so 3 gives "***".
		num = Mathf.Clamp(num, 0, 5);
		string str = string.Empty;
		
		for (var i = 0; i != num; i ++)
		str += "*";		
		
		return str;
	}
	
	#region Button Event
	
	void Button_Replay () {
		if (EmallPanel.self != null && EmallPanel.self.gameObject) {
			// A row named Item_Emall_7 passes index 7.
			EmallPanel.self.Replay( int.Parse(name.Substring( name.LastIndexOf('_') + 1)) );
		}
	}
	
	void Button_Reveng () {
		if (EmallPanel.self != null && EmallPanel.self.gameObject) {
			EmallPanel.self.Reveng( int.Parse(name.Substring( name.LastIndexOf('_') + 1)) );
		}
	}
	
	void Button_Self () {
		if (EmallPanel.self != null && EmallPanel.self.gameObject) {
			EmallPanel.self.SetButton_VisitPos(int.Parse(name.Substring( name.LastIndexOf('_') + 1)), transform);
		}
	}
	
	#endregion
}
