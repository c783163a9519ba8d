/*
 * Runs a research screen with two views: a main list of up to six soldier slots, and a detail view
 * that compares a soldier's current, next and top-level stats read from JSON config. Confirming in
 * the detail view spends elixir through ToolsManagers, then records the research in Map and sends
 * updateSoldierResearchStateReq with subMsg 1. Finishing early spends gems and sends subMsg 3, and
 * the static ResearchFinish sends subMsg 2. While research runs, Update polls Map for the time
 * left and rebuilds the list through Init once it reaches zero. ShowSoldierDetailInfo must run
 * before the confirm button, since it sets the selected soldier, research time and state code that
 * OnBtnDoneClick and BeginResearch read.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 研究界面
/// </summary>
public class ResearchUI : MonoBehaviour
{
	public UILabel label_buildingLevel;
	/// <summary>
	/// Turned on by UpdateSoldierList whenever a research is in progress; it gates the polling in
	/// Update.
	/// </summary>
	private bool           isShowTime = false;
	private int            tempTime   = 0;
	public  GameObject     mMainRoot;
	public  GameObject     mDetailRoot;

	public GameObject mIdleRoot;
	public GameObject mResearchingRoot;

	public UISprite mSoldierIcon;
	public UILabel  mSoldierName;
	public UILabel  mOldLevel;
	public UILabel  mNewLevel;
	public UILabel  mTimeText;
	public UILabel  mCostText;

	public SoldierItem[] mSoldierList;


	public UILabel mSoldierNameTitle;
	public UISprite mSoldierImg;

	public UISlider mDpsBar;
	public UILabel  mAddDpsText;

	public UISlider mHpBar;
	public UILabel  mAddHpText;

	public UISlider mCostBar;
	public UILabel  mAddCostText;

	public UISlider mAddDpsBar;
	public UISlider mAddHpBar;
	public UISlider mAddCostBar;

	public UILabel            mTotalTime;
	public UILabel            mTotalCost;
	public UIImageButton      mConfirmButton;
	public UISprite           mConfirmBtnBg;

	private int  mResearchTime;
	/// <summary>
	/// Set by ShowSoldierDetailInfo: 0 when the price exceeds Map.TotalElixirs, 1 when affordable,
	/// 2 when another research is running, 3 at top level. OnBtnDoneClick stops on 2 and 3, and
	/// both 0 and 1 go on to the spend.
	/// </summary>
	private int  mDetailState;

	/// <summary>
	/// This and researchUnlockNum are kept from Init so Update and CompletedImmediately can rebuild
	/// the screen with the same arguments.
	/// </summary>
	private int    building_level   = 1;
	private int    researchUnlockNum = 1;
	/// <summary>
	/// The soldier opened in the detail view; BeginResearch starts research on this one.
	/// </summary>
	private string mCurDetailSoldierID = string.Empty;

	void Update()
	{
		// Refreshes every tenth frame (frames 10, 20, 30…) rather than every frame.
		if(isShowTime && Time.frameCount % 10 == 0)
		{		
			tempTime = Map.SoldierLeftResearchTime;
			mTimeText.text = LanguageSetting.GetLanguageText(TextID.UI10560,new object[]{WJ_Math.FormatTime(tempTime)});
			// When the time reaches zero, Init runs again so the list reads
			// Map.CurReserachSoldierId afresh.
			if(tempTime == 0)
			{
				isShowTime = false;
				Init(building_level,researchUnlockNum);
			}	
		}
	}

	public void Init(int buildingLevel,int unlockNum)
	{
		building_level = buildingLevel;
		researchUnlockNum = unlockNum;
		mMainRoot.SetActiveRecursively(true);
		mDetailRoot.SetActiveRecursively(false);
		label_buildingLevel.text = LanguageSetting.GetLanguageText(TextID.UI10503)+": "+ building_level.ToString();
		string researchId = Map.CurReserachSoldierId;
		UpdateSoldierList(researchId);
	}

    public void OnBtnDoneClick()
    {
        if (mDetailState == 3)
        {
            return;
        }

        if (mDetailState == 2)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10563), Color.red);
            return;
        }		

		// Reads the price back from the label ShowSoldierDetailInfo wrote. At top level that label
		// holds localized text, but state 3 has already returned above.
		int elixirCount = int.Parse(mTotalCost.text);
		if (elixirCount <= 0)
		{
			return;
		}
		
		if (ToolsManagers.self != null)
		{
			// Subscribes before UseMoney so a successful payment reaches BeginResearch, which
			// unsubscribes itself so each click starts at most one research.
			ToolsManagers.self.SuccessCallBack += BeginResearch;
			ToolsManagers.self.UseMoney(elixirCount, CoinType.Elixir);
		}
	}

	public void BeginResearch()
	{	
		if (ToolsManagers.self != null)
		{
			ToolsManagers.self.SuccessCallBack -= BeginResearch;
		}

		mDetailRoot.SetActiveRecursively(false);
		mMainRoot.SetActiveRecursively(true);
        // The research is stored in Map before the list refresh, which turns on the timer that
        // reads Map.SoldierLeftResearchTime.
        Map.InitResearchData(mCurDetailSoldierID, mResearchTime);
		UpdateSoldierList(mCurDetailSoldierID);


        // The three lists are parallel: entry n of keys, values and types describes one field.
        // subMsg 1 marks the start of a research.
        List<string> keys = new List<string>();
        List<string> values = new List<string>();
        List<SubmitDataType> types = new List<SubmitDataType>();

        keys.Add("userName");
        values.Add(PlayerPrefs.GetString("CurUserName"));
        types.Add(SubmitDataType.SubmitDataType_String);

        keys.Add("subMsg");
        values.Add(1.ToString());
        types.Add(SubmitDataType.SubmitDataType_Integer);

        keys.Add("soldierID");
        values.Add(mCurDetailSoldierID);
        types.Add(SubmitDataType.SubmitDataType_String);

        if (Map.LogicConnection != null)
        {
            Map.LogicConnection.SendMessageToSFX(keys, values, types, "updateSoldierResearchStateReq");
        }
    }

	public void Return()
	{
		mMainRoot.SetActiveRecursively(true);
		mDetailRoot.SetActiveRecursively(false);
		string researchId = Map.CurReserachSoldierId;
		UpdateSoldierList(researchId);
	}

	public void OnCompletedImmediately()
	{
		// mCostText holds the gem price for the remaining time, written by ShowResearchingInfo.
		int gemsCount = int.Parse(mCostText.text);	
		if (gemsCount <= 0)
		{
			return;
		}
		
		// Assigns rather than adds, so it replaces whatever OK handler the shared notice had
		// before.
		CommonNotice.self.onBtnOKClick = CompletedImmediatelyCallBack;
		CommonNotice.ShowNotice(LanguageSetting.GetLanguageText(TextID.UI10564,new object[]{gemsCount}),string.Empty);
	}	
	
	private void CompletedImmediatelyCallBack()
	{
		// The price is read again when OK is pressed and checked against zero once more before
		// paying.
		int gemsCount = int.Parse(mCostText.text);	
		if (gemsCount <= 0)
		{
			return;
		}		
		if (ToolsManagers.self != null)
		{
			// Same subscribe-then-pay pattern as OnBtnDoneClick; CompletedImmediately removes the
			// handler when it runs.
			ToolsManagers.self.SuccessCallBack +=  CompletedImmediately;
			ToolsManagers.self.UseMoney(gemsCount, CoinType.Gems);	
		}	
	}

	private void CompletedImmediately()
	{
		if (ToolsManagers.self != null)
		{
			ToolsManagers.self.SuccessCallBack -= CompletedImmediately;
		}
        List<string> keys = new List<string>();
        List<string> values = new List<string>();
        List<SubmitDataType> types = new List<SubmitDataType>();

        keys.Add("userName");
        values.Add(PlayerPrefs.GetString("CurUserName"));
        types.Add(SubmitDataType.SubmitDataType_String);

        keys.Add("subMsg");
        // subMsg 3 is the paid instant finish. The soldier comes from Map's current research, not
        // from the detail selection.
        values.Add(3.ToString());
        types.Add(SubmitDataType.SubmitDataType_Integer);

        keys.Add("soldierID");
        values.Add(Map.CurReserachSoldierId);
        types.Add(SubmitDataType.SubmitDataType_String);

        if (Map.LogicConnection != null)
        {
            Map.LogicConnection.SendMessageToSFX(keys, values, types, "updateSoldierResearchStateReq");
        }
        // Map is finished first so that Init, reading Map.CurReserachSoldierId, shows the idle
        // view.
        Map.ResearchFinish_Manual();
		Init(building_level,researchUnlockNum);
	}

	private void UpdateSoldierList(string researchID)
	{
		// At most six slots. The IDs are "Soldiers_0" plus i+1, so i = 0 gives Soldiers_01 and i =
		// 5 gives Soldiers_06.
		int itemNum = mSoldierList.Length > 6 ? 6 : mSoldierList.Length;
		string soldierID = string.Empty;
		SoldierState state = SoldierState.STATE_NONE;
		for(int i = 0; i < itemNum; i++)
		{
			soldierID = "Soldiers_0";
			soldierID += (i + 1).ToString();
		
			// Slots under BarracksUnlockNum whose lab requirement is met are researchable or
			// researching. Slots at or past it are locked, and the rest are level-limited. For
			// example, with BarracksUnlockNum 3, i = 4 is locked. A missing config gives -1 from
			// GetNeedLabLevel, which always passes this check.
			if(i < Map.BarracksUnlockNum && GetNeedLabLevel(soldierID) <= building_level)
			{
				if(researchID.Equals(soldierID))
				{
					state = SoldierState.STATE_UPDATING;
				}
				else
				{
					state = SoldierState.STATE_NORMAL;
				}
			}
			else if(i >= Map.BarracksUnlockNum)
			{
				state = SoldierState.STATE_LOCK;
			}
			else if(i < Map.BarracksUnlockNum && GetNeedLabLevel(soldierID) > building_level)
			{
				state = SoldierState.STATE_LEVEL_LIMIT;
			}
			
			mSoldierList[i].SetItemInfo(soldierID,state,Map.GetSingleSoldiersLevel(soldierID));
		}

		// "None" is the marker for no running research; any other ID shows the researching panel
		// and starts the timer.
		if(researchID.Equals("None"))
		{
			isShowTime = false;
			mIdleRoot.SetActiveRecursively(true);
			mResearchingRoot.SetActiveRecursively(false);
		}
		else
		{
			isShowTime = true;
			mIdleRoot.SetActiveRecursively(false);
			mResearchingRoot.SetActiveRecursively(true);
			ShowResearchingInfo(researchID);
		}
	}

	
	private void ShowResearchingInfo(string soldierID)
	{		
		int level = Map.GetSingleSoldiersLevel(soldierID);
		// The config key is the soldier ID, an underscore and the level, e.g. Soldiers_02_3.
		string soldierResearchData=Config.GetString(soldierID+"_"+level.ToString());
		if (string.IsNullOrEmpty(soldierResearchData))
			return;
		LitJson.JsonData itemNow=LitJson.JsonMapper.ToObject<LitJson.JsonData>(soldierResearchData);			
		// A system language value of 0 selects sChineseName; anything else selects sName.
		mSoldierName.text = (byte)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0 ?(string)itemNow["sChineseName"]: (string)itemNow["sName"];
		mOldLevel.text = "lv." + level.ToString();
		mNewLevel.text = "lv." + (level + 1).ToString();			
		mSoldierIcon.spriteName = "Show_" + soldierID;
		mSoldierIcon.MakePixelPerfect();
		// The gem price is computed once here from the time left; Update refreshes only the time
		// label, not this cost.
		mCostText.text = WJ_Math.CalculateTimeConvertGemsCount(Map.SoldierLeftResearchTime).ToString();
	}
	
	public void ShowSoldierDetailInfo(string soldierID)
	{
		mCurDetailSoldierID = soldierID;
		mMainRoot.SetActiveRecursively(false);
		mDetailRoot.SetActiveRecursively(true);	
		
		int level = Map.GetSingleSoldiersLevel(soldierID);
		string soldierNowData=Config.GetString(soldierID+"_"+level.ToString());
		if (string.IsNullOrEmpty(soldierNowData))
			return;
		LitJson.JsonData itemNow=LitJson.JsonMapper.ToObject<LitJson.JsonData>(soldierNowData);
		
		// At top level nextLevel stays at topLevel, so itemNext and itemMax are the same data, the
		// bars sit at the current value and no "+" part is shown.
		int topLevel=(int)itemNow["sTopLevel"];
		int nextLevel=level+1;
		if (level == topLevel)
			nextLevel=topLevel;
		string soldierNextData=Config.GetString(soldierID+"_"+nextLevel.ToString());
		string soldierTopData=Config.GetString(soldierID+"_"+topLevel.ToString());
		if(string.IsNullOrEmpty(soldierNextData) || string.IsNullOrEmpty(soldierTopData))			
			return;
		LitJson.JsonData itemNext=LitJson.JsonMapper.ToObject<LitJson.JsonData>(soldierNextData);
		LitJson.JsonData itemMax=LitJson.JsonMapper.ToObject<LitJson.JsonData>(soldierTopData);

		mSoldierNameTitle.text = (byte)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0 ?(string)itemNow["sChineseName"]: (string)itemNow["sName"];
		
		mSoldierImg.spriteName = "Show_" + soldierID;
		mSoldierImg.MakePixelPerfect();

		// Stays 0 at top level, so the check below gives state 1 before the branches further down
		// replace it with 3 (or 2).
		int totalCost = 0;
		if(level == topLevel)
		{
			mTotalTime.text = LanguageSetting.GetLanguageText(TextID.UI10561,new object[]{"--"});
			mTotalCost.text = LanguageSetting.GetLanguageText(TextID.UI10568);
		}
		else
		{
			mResearchTime = (int)itemNow["spUpgradeTime"];
			mTotalTime.text = LanguageSetting.GetLanguageText(TextID.UI10561,new object[]{WJ_Math.FormatTime(mResearchTime)});
			totalCost = (int)itemNow["spUpgradePrice"];
			mTotalCost.text = totalCost.ToString();
		}

		if (totalCost > Map.TotalElixirs)
		{
			mTotalCost.color = Color.red;
			mDetailState = 0;
		}
		else	
		{		
		    mTotalCost.color = Color.white;
			mDetailState = 1;
		}
		
		// A running research takes priority: state 2 wins even when the soldier is also at top
		// level.
		if(!Map.CurReserachSoldierId.Equals("None"))
		{
			mConfirmBtnBg.spriteName = "btn_dark";
			mConfirmButton.normalSprite = "btn_dark";
			mConfirmButton.pressedSprite = "btn_dark";
			mConfirmButton.hoverSprite = "btn_dark";
			mDetailState = 2;
		}
		else if(level == topLevel)
		{
			mConfirmBtnBg.spriteName = "btn_dark";
			mConfirmButton.normalSprite = "btn_dark";
			mConfirmButton.pressedSprite = "btn_dark";
			mConfirmButton.hoverSprite = "btn_dark";
			mDetailState = 3;
		}
		else
		{
			mConfirmBtnBg.spriteName = "jundui05";
			mConfirmButton.normalSprite = "jundui05";
			mConfirmButton.pressedSprite = "jundui05";
			mConfirmButton.hoverSprite = "jundui05";
		}

		int old_dps = (int)itemNow["sDamagePerSecond"];		
		int new_dps = (int)itemNext["sDamagePerSecond"];		
		int max_dps = (int)itemMax["sDamagePerSecond"];		
		// Each bar is a fraction of the top-level value. With old 20, new 25 and max 50, the base
		// bar shows 0.4 and the added bar 0.5.
		mDpsBar.sliderValue = (float)old_dps / max_dps;		
		mAddDpsBar.sliderValue = (float)new_dps / max_dps;
		// The "+ gain" part appears only when the next level raises the stat; otherwise just the
		// current value is shown.
		if(new_dps - old_dps > 0)
		{
		    mAddDpsText.text = LanguageSetting.GetLanguageText(TextID.UI10086) + ":  " + old_dps.ToString() + " + " + (new_dps-old_dps).ToString();
		}
		else
		{
			mAddDpsText.text = LanguageSetting.GetLanguageText(TextID.UI10086) + ":  " + old_dps.ToString();
		}

		int old_hp = (int)itemNow["sHealth"];		
		int new_hp = (int)itemNext["sHealth"];		
		int max_hp = (int)itemMax["sHealth"];		
		mHpBar.sliderValue = (float)old_hp / max_hp;		
		mAddHpBar.sliderValue = (float)new_hp / max_hp;
		if(new_hp - old_hp > 0)
		{
		    mAddHpText.text = LanguageSetting.GetLanguageText(TextID.UI10370) + ":  " + old_hp.ToString() + " + " + (new_hp-old_hp).ToString();
		}
		else
		{
			mAddHpText.text = LanguageSetting.GetLanguageText(TextID.UI10370) + ":  " + old_hp.ToString();
		}	
		
		int old_cost = (int)itemNow["sTrainingCost"];		
		int new_cost = (int)itemNext["sTrainingCost"];		
		int max_cost = (int)itemMax["sTrainingCost"];		
		mCostBar.sliderValue = (float)old_cost / max_cost;		
		mAddCostBar.sliderValue = (float)new_cost / max_cost;
		if(new_cost - old_cost > 0)
		{
		    mAddCostText.text = LanguageSetting.GetLanguageText(TextID.UI10088) + ":  " + old_cost.ToString() + " + " + (new_cost-old_cost).ToString();
		}
		else
		{
			mAddCostText.text = LanguageSetting.GetLanguageText(TextID.UI10088) + ":  " + old_cost.ToString();
		}			
	}
	
	/// <summary>
	/// Static so it can be called without a screen instance; it reports a finished research with
	/// subMsg 2 and changes nothing on the UI.
	/// </summary>
	public static void ResearchFinish(string soldierID)
	{	
		List<string> keys = new List<string>();
        List<string> values = new List<string>();
        List<SubmitDataType> types = new List<SubmitDataType>();
        keys.Add("userName");
        values.Add(PlayerPrefs.GetString("CurUserName"));
        types.Add(SubmitDataType.SubmitDataType_String);
        keys.Add("subMsg");
        values.Add(2.ToString());
        types.Add(SubmitDataType.SubmitDataType_Integer);
        keys.Add("soldierID");
        values.Add(soldierID);
        types.Add(SubmitDataType.SubmitDataType_String);
        if (Map.LogicConnection != null)
        {
            Map.LogicConnection.SendMessageToSFX(keys, values, types, "updateSoldierResearchStateReq");
        }
    }

    /// <summary>
    /// Reads spLaboratoryLevel from the soldier's current-level config, or returns -1 when that
    /// config is missing.
    /// </summary>
    private int GetNeedLabLevel(string soldierID)
    {
        int level = Map.GetSingleSoldiersLevel(soldierID);
        string data = Config.GetString(soldierID + "_" + level.ToString());
        if (string.IsNullOrEmpty(data))
            return -1;
        LitJson.JsonData itemNow = LitJson.JsonMapper.ToObject<LitJson.JsonData>(data);
        return (int)itemNow["spLaboratoryLevel"];
    }
}
