/*
 * Drives a panel with three modes set by Init: buy, share and waiting. Init sets the button text
 * and the notes' visibility and stores the mode in mStates, which Button_Buy reads. In mode "0" it
 * opens the shop; in mode "1" it sends a request with the stored credentials and adds currency
 * locally; both then hide the panel. OnEnable hides the notes for whichever language is not in
 * use.
 */
using UnityEngine;
using System.Collections.Generic;

public class Recharge : MonoBehaviour
{
    public UILabel label_Buy;
    public GameObject chinese_Notes;
    public GameObject english_Notes;
    public GameObject label_Notes;
	
	void OnEnable()
	{
		// For a language other than Chinese or English, both note objects are left as they are.
		if(Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese)
		{
			 english_Notes.SetActiveRecursively(false);
		}
		else if(Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.English)
		{
			chinese_Notes.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Defaults to "0", so Button_Buy acts as a buy button if Init was never called.
	/// </summary>
	private string mStates = "0";

    public void Init(string states) //0表示充值按钮界面  1表示微信分享界面 2表示微信分享加载界面
    {
        // A value other than "0", "1" or "2" changes no label but is still stored in mStates, and
        // Button_Buy then neither acts nor hides the panel.
        switch (states)
        {
            case "0":
                label_Buy.text = LanguageSetting.GetLanguageText(TextID.UI10243);   //"购买";
                label_Notes.active = false;
                break;
            case "1":
                label_Buy.text = LanguageSetting.GetLanguageText(TextID.UI10351);   //"分享";
                label_Notes.active = true;
                break;
            case "2":
                label_Buy.text = LanguageSetting.GetLanguageText(TextID.UI10350);   //"等待";
                label_Notes.active = false;
                break;
        }
		mStates = states;
    }

    void Button_Exit()
    {
        gameObject.SetActiveRecursively(false);
    }
	
	private static Dictionary<string,int>  ht;
	
    void Button_Buy()
    {
        if (mStates == "0")
        {
			Managers.self.Button_Shop();
			gameObject.SetActiveRecursively(false);
        }
        else if (mStates == "1")
        {
            // The three lists are parallel: entry i of each gives one field's key, value and type,
            // so they must be filled in the same order.
            List<string> keyList = new List<string>();
            List<string> valueList = new List<string>();
            List<SubmitDataType> typeList = new List<SubmitDataType>();

            //添加验证信息
            keyList.Add("userName");
            valueList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.Str);

            keyList.Add("password");
            valueList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.Str);

            keyList.Add("achieveId");
            valueList.Add("2001");      //分享功能的协议號
            typeList.Add(SubmitDataType.Int);

            Map.LogicConnection.SendMessageToSFX(keyList, valueList, typeList,"getAchieveBonusReq");

			// Currency is added straight after sending, without waiting for any reply.
			Map.TotalGems += 888;
			Map.StorageAdd(3999, ProductionType.Gold);
			Map.StorageAdd(3999, ProductionType.Elixir);
			Map.RefreshMoney();

            gameObject.SetActiveRecursively(false);
        }
    }
}
