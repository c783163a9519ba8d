/*
 * Parses a JSON reply listing attacks on the player and shows up to three entries with their
 * summed trophies. It returns false only for null, empty or "NO_DATA". A "REQUEST_FAILED" reply,
 * an empty list, or a first id equal to the stored "Checkout_Id" hides the panel and the main-menu
 * note. Otherwise the first id is stored, so the same report is not shown twice.
 */
using UnityEngine;
using LitJson;
using System;

public class AttackTipsPanel : MonoBehaviour {
	
	public EmallPanel mEmallPanel;
	
	public UILabel label_Trophys;
	public Item_Tips[] item_TipsArray;
	
	public bool Checkout (string data)
	{
		if(data == null || data.Equals(string.Empty) || data.Equals("NO_DATA")){
			return false;
		}
		
		bool requestFailed = data == "REQUEST_FAILED";
		// A failed request skips parsing, and dataCount becomes 0, which takes the hide branch
		// below.
		JsonData allJson = requestFailed ? null : JsonMapper.ToObject<JsonData>(data);
		JsonData dataJson = requestFailed ? null : allJson["data"];
		
		int dataCount = requestFailed ? 0 : dataJson.Count;
		
		int tempCheckoutID = 0 ;
		
		if( dataCount > 0 ){
			tempCheckoutID = (int)dataJson[0]["id"];
		}
		
		if( dataCount == 0 || 
		   PlayerPrefs.GetInt("Checkout_Id") == tempCheckoutID ||
		   data == string.Empty || 
		   data == "REQUEST_FAILED" ||
		   data == "NO_DATA" ){
			
			gameObject.SetActiveRecursively(false);
			
			if( MainMenu.self != null ) {
				MainMenu.self.HideEmallNotes();
			}
			
			return true;
		}
		
		
		PlayerPrefs.SetString("EmallNoteIsShow","Yes");
		PlayerPrefs.SetInt("Checkout_Id",tempCheckoutID);
		
		if( MainMenu.self != null ) {
			MainMenu.self.ShowEmallNotes();
		}

		// There are only three item slots; e.g. five entries fill all three, while two entries
		// fill two and hide the third.
		dataCount = Mathf.Clamp(dataCount,0 , 3);
		
		if( dataCount > 0 ){
			gameObject.SetActiveRecursively(true);
			
			int tempTotalCup = 0 ;
			for(int i = 0; i != dataCount; i ++){
				item_TipsArray[i].label_Name.text 	= (string)dataJson[i]["nickname"];
				item_TipsArray[i].label_Level.text 	=((int)dataJson[i]["level"]).ToString();
				item_TipsArray[i].label_Time.text 	= WJ_Math.FormatTime((int)dataJson[i]["attackedSeconds"]) + " " + LanguageSetting.GetLanguageText(TextID.UI10473);;
				// Trophies are summed only over the entries actually shown.
				tempTotalCup += (int)dataJson[i]["cup"];
			}
			
			label_Trophys.text = tempTotalCup.ToString();
			
			for(int i = dataCount; i < 3; i ++){
				item_TipsArray[i].gameObject.SetActiveRecursively(false);
			}
		}

		return true;
	}
	
	void Button_Exit ()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	
}
