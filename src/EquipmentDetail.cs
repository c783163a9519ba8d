/*
 * Shows the details of one equipment item in a panel and lets the player equip, unequip or sell
 * it. ShowEquipmentDetail is the entry point. It opens the panel, reads the item's JSON config by
 * name, then fills the icon, the star frame, the localized name and description, the stars, the
 * stat bonuses and the owner line. It also records whether the item is equipped, and that flag
 * decides what the equip button does. Both button handlers act through mItemScript, so it must
 * refer to the item being shown, and both close the panel afterwards.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// The equipment detail.
/// 装备详细界面 包括一键装备按钮 一键卸下按钮  一键售卖按钮
/// </summary>
public class EquipmentDetail : MonoBehaviour 
{
    public UISprite mIcon;
    public UISprite mIconFrame;
    public UILabel mName;
    public UILabel mLevel;
    /// <summary>
    /// Stars are switched on from the left up to the item's star level; any stars beyond that are
    /// switched off.
    /// </summary>
    public GameObject[] mStars;
    public UILabel mInfo;
    
    public UILabel mHpText;
    public UILabel mDpsText;
    public UILabel mLimitText;
    public UILabel mMaster;
	
	public UILabel mBtnSaleText;
	public UILabel mBtnEquipText;

    // every equipment_item in click -> pass in this script
    public EquipmentItemScript mItemScript;

    // 已经装备
    private bool isEquiped;

    // json data for Config
    JsonData jd;

    /// <summary>
    /// set Button languageText
    /// </summary>
	void Start()
	{
		// Only the sale button text is fixed at start; the equip button text depends on the item's
		// owner and is set in ShowEquipmentDetail.
		mBtnSaleText.text = LanguageSetting.GetLanguageText(TextID.UI10507);	
	}

    /// <summary>
    /// Open This Panel.
    /// </summary>
    public void Open() 
    {
        // SetActiveRecursively activates the panel object and every child under it.
        gameObject.SetActiveRecursively(true);
    }

    /// <summary>
    /// Close This Panel.
    /// </summary>
    public void Close()
    {
        gameObject.SetActiveRecursively(false);
    }
    
    /// <summary>
    /// called when click close Button
    /// </summary>
    public void OnCloseClick()
    {
        Close();
    }

    /// <summary>
    /// called when click equip/ off Button
    /// </summary>
    public void OnEquipBtnClick() 
    {
        // isEquiped holds the state seen by the last ShowEquipmentDetail call; it only flips when
        // the item script reports success, and the panel closes either way.
        if (isEquiped)
        {
            if (mItemScript.GetOffEquipment())
            {
                isEquiped = false;
            }
        }
        else
        {
            // The item is put on whichever hero FormHero is currently displaying.
            if (mItemScript.PutOnEquipment(FormHero.curShowHeroUID))
            {
                isEquiped = true;
            }
        }

        Close();
    }

    /// <summary>
    /// called when click sale Button
    /// </summary>
    public void OnSaleBtnClick() 
    {
        // The bool returned by SaleEquipment is not checked, so the panel closes whatever the
        // outcome.
        mItemScript.SaleEquipment();
        Close();
    }


    /// <summary>
    /// Shows the equipment detail.
    /// </summary>
    /// <param name='equipmentInfo'>
    /// Equipment info.
    /// </param>
    public void ShowEquipmentDetail(EquipmentInfoForUI equipmentInfo) 
    {
        if(equipmentInfo == null)
            return;

        // The panel is already active here, so the early returns below leave the labels with
        // whatever they held before.
        Open();
		
		// The config entry is keyed by the item name and must hold name_ch, name_en, des_ch and
		// des_en.
		string data = Config.GetString(equipmentInfo.name);
		
		if(string.IsNullOrEmpty(data))
			return;

        jd = JsonMapper.ToObject<JsonData>(data);

        mIcon.spriteName   = equipmentInfo.photo;
        // The frame sprite follows the star level; for example, starLevel 3 gives
        // "equipment_frame_3".
        mIconFrame.spriteName = "equipment_frame_" + equipmentInfo.starLevel;
        
        // Chinese text is used when the system language is Chinese; every other language gets the
        // English fields.
        mName.text  = (Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)jd["name_ch"] : (string)jd["name_en"]);
        mLevel.text = LanguageSetting.GetLanguageText(TextID.UI10503) +":" + equipmentInfo.level; 
        mInfo.text  = (Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)jd["des_ch"] : (string)jd["des_en"]);

        ShowStarLevel(equipmentInfo.starLevel);
		ShowPropInfo(equipmentInfo);


        // An empty masterUID means nobody wears the item, so the button and owner texts for the
        // unequipped case are used.
        if (string.IsNullOrEmpty(equipmentInfo.masterUID))
        {
            mBtnEquipText.text = LanguageSetting.GetLanguageText(TextID.UI10508);
            mMaster.text = LanguageSetting.GetLanguageText(TextID.UI10505);
            isEquiped = false;
        }
        else
        {
            // If the owner or its config is missing, the method returns before the button text and
            // isEquiped are updated, so they keep the previous item's values.
            HeroInfoForUI masterInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(equipmentInfo.masterUID);

            if (masterInfo == null)
                return;

            // Hero configs are keyed by name and star level joined with "_"; for example, star
            // level 2 gives "<name>_2".
            string heroConfig = Config.GetString(masterInfo.name + "_" + masterInfo.starLevel);
            
            if(string.IsNullOrEmpty(heroConfig))
                return;

            JsonData heroInfo = JsonMapper.ToObject<JsonData>(heroConfig);

            mBtnEquipText.text = LanguageSetting.GetLanguageText(TextID.UI10509);

            string masterName = (Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)heroInfo["chineseName"] : (string)heroInfo["englishName"]);
            // The owner's localized name is placed into the localized owner template.
            mMaster.text = LanguageSetting.GetLanguageText(TextID.UI10506, masterName);

            isEquiped = true;
        }
    }

    /// <summary>
    /// Shows the star level.
    /// </summary>
    /// <param name='starLevel'>
    /// Star level.
    /// </param>
    private void ShowStarLevel(int starLevel) 
    {
        // The shown count is clamped to the array size: starLevel 7 with 5 star objects shows all
        // 5, and starLevel 0 or below shows none.
        int maxStarNum = mStars.Length;

        int showStarNum = starLevel;
        if (maxStarNum < starLevel)
            showStarNum = maxStarNum;

        for (int i = 0; i < maxStarNum; i++)
        {
            if (i < showStarNum)
            {
                mStars[i].active = true;
            }
            else
            {
                mStars[i].active = false;
            }
        }
    }

    /// <summary>
    /// Shows the prop info.
    /// </summary>
    /// <param name='equipmentInfo'>
    /// Equipment info.
    /// </param>
    private void ShowPropInfo(EquipmentInfoForUI equipmentInfo) 
    {
        int dps = 0;
        int hp  = 0;

        // Only entries keyed "hp" or "dps" are summed; any other keys are ignored.
        foreach (string key in equipmentInfo.addProp.Keys)
        {
            if (key == "hp")
            {
                hp += equipmentInfo.addProp[key];

            }
            else if (key == "dps") 
            {
                dps += equipmentInfo.addProp[key];
            }
        }
		
		// A positive total is shown as a green "+ N" using the NGUI colour markup [00ff00]…[-];
		// zero or negative shows "--".
		if(dps >0)
		{
			mHpText.text = LanguageSetting.GetLanguageText(TextID.UI10086) + ":  [00ff00]+ " + dps + "[-]";
		}
		else
		{
			mHpText.text = LanguageSetting.GetLanguageText(TextID.UI10086) + ":  [00ff00]--[-]";
		}

		if(hp >0)
		{
			mDpsText.text = LanguageSetting.GetLanguageText(TextID.UI10325) + "  [00ff00]+ " + hp +"[-]";
		}
		else
		{
			mDpsText.text = LanguageSetting.GetLanguageText(TextID.UI10325) + "  [00ff00]--[-]";
		}

		// The required level is inserted into a localized template.
		mLimitText.text = LanguageSetting.GetLanguageText(TextID.UI10547, equipmentInfo.levelLimit);
    }

}
