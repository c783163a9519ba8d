/*
 * Runs the first-purchase reward panel. Open reads FirstPayState and does nothing above 1.
 * Otherwise it swaps in the Chinese or English artwork, activates the panel and lets InitFormData
 * fill the hero, equipment and resource rewards from the "Award_001" config. InitFormData also
 * chooses between the pay and claim buttons. The pay button leads to the shop. The claim button
 * checks hero and equipment capacity, sends "getFirstPayAwardReq" with the user name and GUID, and
 * shows a loading indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class FirstPayForm : MonoBehaviour 
{
    /// <summary>
    /// This static reference is assigned in Start, so it stays null until the component has
    /// started.
    /// </summary>
    public static FirstPayForm self = null;

    public UISprite mHeroIcon;
    public UISprite mHeroBg;
    public UILabel mHeroName;
    public UISprite mEquipIcon1;
    public UISprite mEquipBg1;
    public UISprite mEquipBg2;
    public UISprite mEquipIcon2;
    public UILabel mGemsCount;
    public UILabel mGoldsCount;
    public UILabel mElixirsCount;
    public GameObject mBtnPay;
    public GameObject mBtnGet;

    public GameObject mBtnParent;

    public UISprite imageFisrtPay;
    public UISprite imageTop;
    public UISprite imageMid;
    public UISprite textPay;
    public UISprite textGet;

    void Start()
    {
        self = this;
    }
    
    void Update()
    {
    }

    /// <summary>
    /// Open this panel.
    /// </summary>
    public void Open() 
    {
        // State 0 or below leads to the pay button and 1 to the claim button; anything above 1
        // keeps the panel from opening.
        int state = PlayerInfoForUI.GetSingleton().FirstPayState;
        
        if(state > 1)
            return;

		if (Map.GetSystemLanuage (Map.IsAutoGetLanuage) == Language.Chinese) {
            imageFisrtPay.spriteName = "image_firstpay";
            imageTop.spriteName = "image_top";
            imageMid.spriteName = "image_mid";
            textPay.spriteName = "text_firstpay";
            textGet.spriteName = "text_get";
		} else {
            imageFisrtPay.spriteName = "image_firstpay_en";
            imageTop.spriteName = "image_top_en";
            imageMid.spriteName = "image_mid_en";
            textPay.spriteName = "text_firstpay_en";
            textGet.spriteName = "text_get_en";
		}
        
        // Each swapped sprite is resized to its own native pixel size.
        imageFisrtPay.MakePixelPerfect();
        imageTop.MakePixelPerfect();
        imageMid.MakePixelPerfect();
        textPay.MakePixelPerfect();
        textGet.MakePixelPerfect();
       

        gameObject.SetActiveRecursively(true);
        
        // The data is filled after activation, and the button choice in InitFormData follows the
        // same state value.
        InitFormData(state);
    }

    /// <summary>
    /// Close the panel.
    /// </summary>
    public void Close() 
    {
        // PopupEffect is given OnCloseCallBack, which deactivates the panel.
        PopupEffect.self.ClosePanel(gameObject, OnCloseCallBack);
    }
    
    public void HideBtnParent() 
    {
        mBtnParent.SetActiveRecursively(false);
    }

    /// <summary>
    /// 关闭界面之后的回调
    /// </summary>
    public void OnCloseCallBack() {
        gameObject.SetActiveRecursively(false);
    }

    public void OnFirstPayClick() 
    {
        // The panel is hidden at once, without the popup effect, before the shop's treasure page
        // is opened.
        gameObject.SetActiveRecursively(false);
        Managers.self.Button_Shop().Button_Treasure();
    }

    public void OnGetAwardClick() 
    {
        PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();

        // A full hero roster refuses the claim because the reward includes a hero.
        if (playerInfo.CurHeroNum == playerInfo.MaxHeroNum)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10569),Color.red);
            return;
        }
        
        // Two free equipment slots are needed: with capacity 50, 48 items pass and 49 items fail.
        if (playerInfo.CurEquipmentNum+2 > playerInfo.MaxEquipmentNum)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10570),Color.red);
            return;
        }

        // These are parallel lists: index i in keys, values and types describes one field of the
        // request.
        List<string> keys = new List<string>();
        List<string> values = new List<string>();
        List<SubmitDataType> types = new List<SubmitDataType>();

        keys.Add("userName");
        values.Add(PlayerPrefs.GetString("CurUserName"));
        types.Add(SubmitDataType.String);

        keys.Add("GUID");
        values.Add(Map.GUID);
        types.Add(SubmitDataType.String);
		
		// The request flags are set, and the loading indicator is shown, even when LogicConnection
		// is null.
		Map.IsDotaUserDataRequesting =true;
		Map.IsLoadDotaUserDataFinish = false;
		
		if(Map.LogicConnection != null)
		{
			Map.LogicConnection.SendMessageToSFX(keys,values,types,"getFirstPayAwardReq");
		}
        
        MainMenu.self.ShowLoading();
    }

    /// <summary>
    /// 初始化详细数据
    /// </summary>
    /// <param name='state'>
    /// State.
    /// </param>
    public void InitFormData(int state) {
        string data = Config.GetString("Award_001");

        if(string.IsNullOrEmpty(data))
            return;

        JsonData jd = JsonMapper.ToObject<JsonData>(data);

        ShowAwardHero(jd);
        ShowAwardEquip(jd);
        ShowAwardResource(jd);

        // Any state other than these two leaves both buttons as they were.
        if (state <= 0)
        {
            mBtnPay.SetActiveRecursively(true);
            mBtnGet.SetActiveRecursively(false);
        }
        else if (state == 1) 
        {
            mBtnPay.SetActiveRecursively(false);
            mBtnGet.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// 显示赠送英雄信息
    /// </summary>
    /// <param name='jd'>
    /// Jd.
    /// </param>
    private void ShowAwardHero(JsonData jd) 
    {
        string heroGets = (string)jd["heroGets"];
        // Only the first '#'-separated entry is used.
        string[] hero = heroGets.Split('#');

        if (hero.Length <= 0) {
            return;
        }

        string heroName = hero[0];
        string data = Config.GetString(heroName);

        if(string.IsNullOrEmpty(data))
            return;

        // The entry must split on '_' into exactly two parts: the icon name and the star level;
        // for example, "abc_3" gives icon "abc" and frame "hero_frame_3".
        string[] temp = heroName.Split('_');

        if(temp.Length != 2)
            return;

        mHeroIcon.spriteName = temp[0];
        mHeroBg.spriteName = "hero_frame_" + temp[1];

        JsonData heroInfo = JsonMapper.ToObject<JsonData>(data);

        string name = string.Empty;
        // Languages other than Chinese or English leave the name empty.
        switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage)) {
            case Language.Chinese :
                name = (string)heroInfo["chineseName"];
                break;
            case Language.English :
                name = (string)heroInfo["englishName"];
                break;
        }

        mHeroName.text = name;
    }

    /// <summary>
    /// 显示赠送装备信息
    /// </summary>
    /// <param name='jd'>
    /// Jd.
    /// </param>
    private void ShowAwardEquip(JsonData jd) 
    {
        string equipGets = (string)jd["equipGets"];
        string[] equip = equipGets.Split('#');

        // At least two entries are needed; each frame uses the part after the entry's first '_' as
        // its star level.
        if (equip.Length < 2)
        {
            return;
        }

        mEquipIcon1.spriteName = equip[0];
        mEquipIcon2.spriteName = equip[1];
        mEquipBg1.spriteName = "equipment_frame_" + equip[0].Split('_')[1];
        mEquipBg2.spriteName = "equipment_frame_" + equip[1].Split('_')[1];
    }
    
    /// <summary>
    /// 显示赠送资源
    /// </summary>
    /// <param name='jd'>
    /// Jd.
    /// </param>
    private void ShowAwardResource(JsonData jd) 
    {
        // Each count is read as an int and shown as, for example, "X 100".
        mGemsCount.text = "X " + (int)jd["gems"];
        mGoldsCount.text = "X " + (int)jd["golds"];
        mElixirsCount.text = "X " + (int)jd["elixirs"];
    }
}
