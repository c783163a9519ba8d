/*
 * Drives a city-building UI: a row of pooled action buttons for the selected building, plus the
 * modal panels those buttons open. PlayInit lays out and labels the buttons, and Play starts a
 * staggered sweep of their icon tweens that Update advances one icon per waitDuration. Each Show*
 * method sets tempTween, the shared "current panel", before ShowPanel, and HidePanel plays it
 * back; EndPlay deactivates it and, unless the research panel is still marked open, replays the
 * button row. Payments pass through UseMoney, ShowDiamondTipPanel and Button_BuyGems, which share
 * needGems, needResourceCount, mCoinType and M_DiamondTipOperator, so these must be set before
 * Button_BuyGems runs. Building purchases defer their gem charge to BuyBuildingCostGems through a
 * one-shot flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Awake stores this instance in self, so other scripts reach it as ToolsManagers.self; a later
/// instance replaces that reference.
/// </summary>
public class ToolsManagers : MonoBehaviour 
{
    /// <summary>
    /// 单例对象
    /// </summary>
    [HideInInspector] 
    public static ToolsManagers self;
	
	/// <summary>
	/// Fills and drives the troop training panel, and shows or hides its progress bar around the
	/// soldier info panel.
	/// </summary>
	public ItemManagers itemManagers;
	
	#region -- GUI components --
	#region -- ProcessBar --
	public Transform progressBarPosTrans;
	public Transform ProgressBarPosTrans
	{
		get
		{
			return progressBarPosTrans;
		}
	}
	#endregion //--ProcessBar--
	
	/// <summary>
    /// timeScale是>0的消耗钻石进行升级的回调
    /// </summary>
    public delegate void UseMoneyCallBack();

    /// <summary>
    /// timeScale是>0的消耗钻石进行升级的回调
    /// </summary>
    public event UseMoneyCallBack SuccessCallBack;
    
    /// <summary>
    /// The cancel shield call back.
    /// </summary>
	public delegate void CancelShieldCallBack();
	
	/// <summary>
    /// The m cancel shield call back.
    /// </summary>
	public CancelShieldCallBack mCancelShieldCallBack;

    /// <summary>
    /// Each tween below drives one panel. A Show* method assigns it to tempTween, and ShowPanel or
    /// HidePanel then plays it.
    /// </summary>
    public UIButtonTween tween_infosPanel;
    public UIButtonTween tween_researchPanel;
    public UIButtonTween tween_trainTroopsPanel;
	public UIButtonTween tween_soldiersInfoPanel;
    public UIButtonTween tween_diamondTipPanel;
    public UIButtonTween tween_diamondTipPanel2;
    public UIButtonTween tween_StopConstructionPanel;
    public UIButtonTween tween_SellPanel;
    public UIButtonTween tween_WarningPanel;
    public UIButtonTween tween_ChangeLanguage;
    public UIButtonTween tween_HeroInfosPanel;
    public UIButtonTween tween_HeroRecoverPanel;
    public UIButtonTween tween_ShowCancelShieldPanel;
    public UIButtonTween tween_RemoveObstaclePanel;
    
    public GameObject background;
    /// <summary>
    /// 现在回复英雄时的标签控件
    /// </summary>
    public UILabel label_Text_HeroRecover;
    /// <summary>
    /// 现在回复英雄的钻石消耗标签
    /// </summary>
    public UILabel label_Cost_HeroRecover;

    /// <summary>
    /// 当前选择的英雄血量回复面板标签
    /// </summary>
    public AllSoldierNames CurSelectHero { get; set; }
	
	/// <summary>
    /// button对象集合
    /// </summary>
	public Transform[] btnObjPools;
    
    /// <summary>
    /// 停止建造的panel控件
    /// </summary>
    public UILabel label_Text_StopConstruction;
    /// <summary>
    /// 继续取消班的label标签
    /// </summary>
    public UILabel label_Title_StopConstruction;
    /// <summary>
    /// 当前出售建筑的标签
    /// </summary>
    public UILabel label_Text_Sell;

    /// <summary>
    /// 当前出售建筑的标签
    /// </summary>
    public UILabel label_Title_Sell;
    
    /// <summary>
    /// ButtonItemEx对象集合
    /// </summary>
	private ButtonItemEx[] buttonItemPools;
	
	/// <summary>
    /// ButtonItemEx下的TweenPositionEx动效
    /// </summary>
	private TweenPositionEx[] tweenPosItemPools;
	
	/// <summary>
    /// 当前选中的建造物
    /// </summary>
    public Building CheckBuilding { get; set; }
    
    /// <summary>
    /// 在宝石提示面板中的建造操作类型
    /// </summary>
    public DiamondTipOperator M_DiamondTipOperator { get; set; }

    /// <summary>
    /// 宝石购买提示面板中的label标签
    /// </summary>
    public UILabel label_Text_DiamondTip;
    /// <summary>
    /// 宝石购买提示面板中的标题内容label标签
    /// </summary>
    public UILabel label_Title_DiamondTip;

    /// <summary>
    /// Shows the gem price that ShowDiamondTipPanel computes from the resource shortfall.
    /// </summary>
    public UILabel label_NeedGems;
    
    /// <summary>
    /// 当前按钮动效上循环控制面板所需要使用的动效
    /// </summary>
    private UIButtonTween[] tweenToggles;
    
	/// <summary>
	/// The panel that ShowPanel, HidePanel and EndPlay act on; callers set it before ShowPanel.
	/// </summary>
	public UIButtonTween tempTween;
	/// <summary>
	/// A panel that HidePanel and ShowDiamondTipPanel2 deactivate outright, such as the panel left
	/// beneath the second gem tip or the training panel beneath soldier info.
	/// </summary>
	public UIButtonTween preTempTween;
	/// <summary>
	/// Equals tween_researchPanel while the research panel is open beneath other panels, so EndPlay
	/// and SuccessCallBackAsync can make it current again.
	/// </summary>
	public UIButtonTween preTempTween_ResearchPanel;
	
	public UILabel label_Title_RemoveObstacle;
    public UILabel label_Cost_RemoveObstacle;
    public UISprite sprite_Icon_RemoveObstacle;
	
	/// <summary>
	/// Each button's raised target from the last PlayInit, kept so Play(true) can restore the
	/// targets that Play(false) overwrites.
	/// </summary>
	private Vector3[] tempTos;
    /// <summary>
    /// Local position of the first pooled button, taken in Awake; only its z is reused when laying
    /// out the row.
    /// </summary>
    private Vector3 btnObjPos;
    /// <summary>
    /// Scale of the first button's icon; its x serves as the button width in the layout formula.
    /// </summary>
    private Vector3 btnObjScale;
	/// <summary>
	/// X of the leftmost visible button; each later button sits cellDistance + btnObjScale.x
	/// further right.
	/// </summary>
	private float originPosX;

	/// <summary>
    /// 每个按钮之间相互的距离
    /// </summary>
    public float cellDistance = 10f;

    /// <summary>
    /// 按钮顶部边线距离
    /// </summary>
    public float topY = 150f;

    /// <summary>
    /// 按钮底部边线距离
    /// </summary>
    public float bottomY = -200f;

    /// <summary>
    /// 时间等待值
    /// </summary>
    public float waitDuration = 0.2f;

    /// <summary>
    /// 行动
    /// </summary>
    public float duration = 0.5f;
	
	/// <summary>
	/// Sweep direction that Update reads: forward raises icons from index 0 up, backward runs from
	/// the last index down.
	/// </summary>
	private bool isForward = true;
	/// <summary>
	/// Gem cost text from the last PlayInit for Finish_Now or HeroRecover. ShowHeroRecoverPanel()
	/// parses it, so it must be numeric by then.
	/// </summary>
	private string finishCost;

	/// <summary>
	/// Gem price of the pending operation. Button_BuyGems compares it with Map.TotalGems and
	/// deducts it.
	/// </summary>
	private int needGems;
	/// <summary>
	/// Gold or elixir amount deducted together with needGems when the operation is charged.
	/// </summary>
	private int needResourceCount;
	private CoinType mCoinType;
	/// <summary>
	/// Set by Button_BuyGems for building purchases, so that BuyBuildingCostGems charges exactly
	/// once later.
	/// </summary>
	bool isBuyBuildingCostGems = false;
	
	/// <summary>
	/// Parallel lists for one server request: entry i of each gives a field's key, value and type.
	/// They are cleared and refilled for each send.
	/// </summary>
	private List<string> keyList = new List<string>();
    private List<string> dataList = new List<string>();
    private List<SubmitDataType> typeList = new List<SubmitDataType>();
    /// <summary>
    /// 当前英雄名字所需要钻石回复每秒的血量消耗
    /// </summary>
    private static Dictionary<string, int> hq;
    
    #endregion
	
	#region -- Cached data --
	/// <summary>
	/// Time gathered since the last icon toggle in the sweep.
	/// </summary>
	private float curTime = 0f;
    /// <summary>
    /// Index of the next tweenToggles entry to play.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// True while a sweep is running; Update does nothing otherwise.
    /// </summary>
    private bool isPlay = false;
    /// <summary>
    /// True between ShowPanel and HidePanel; EndPlay returns early while it is set.
    /// </summary>
    private bool isShowPanel = false;
	#endregion

	#region -- System functions --
	/// <summary>
	/// Builds arrays that run in parallel with btnObjPools. Every pooled button needs a
	/// ButtonItemEx and a TweenPositionEx, and its icon a UIButtonTween. btnObjPools needs at least
	/// one entry, because index 0 supplies the base position and scale.
	/// </summary>
	void Awake()
	{
	    // Set before anything else, so other scripts can reach this instance from Awake onward.
	    self = this;
		
		buttonItemPools = new ButtonItemEx[btnObjPools.Length];
		tweenPosItemPools = new TweenPositionEx[btnObjPools.Length];
        tempTos = new Vector3[btnObjPools.Length];
        tweenToggles = new UIButtonTween[btnObjPools.Length];

		for (int i = 0; i != btnObjPools.Length; i++)
		{
			buttonItemPools[i] = btnObjPools[i].GetComponent<ButtonItemEx>();
			tweenPosItemPools[i] = btnObjPools[i].GetComponent<TweenPositionEx>();
			// All position tweens share one duration, so buttons rise at the same speed and differ
			// only in start time.
			tweenPosItemPools[i].duration = duration;
			tweenToggles[i] = buttonItemPools[i].icon.GetComponent<UIButtonTween>();
		}

        btnObjPos = btnObjPools[0].localPosition;
        btnObjScale = buttonItemPools[0].icon.transform.localScale;
	}
	
	/// <summary>
	/// Advances the sweep started by Play. For example, with 5 buttons and waitDuration 0.2, Play
	/// toggles icon 0 at once, and Update toggles icons 1 to 4 at about 0.2, 0.4, 0.6 and 0.8
	/// seconds, then stops.
	/// </summary>
	void Update()
	{
	    if (isPlay)
        {
            curTime += Time.deltaTime;
            if (curTime >= waitDuration)
            {
                // Subtracting rather than resetting to zero carries the leftover time of a long
                // frame forward, although at most one icon is toggled per frame.
                curTime -= waitDuration;
                tweenToggles[index].Play(isForward);
                index = isForward ? index + 1 : index - 1;

                // The sweep ends once index leaves the array in either direction. It covers every
                // pooled icon, including buttons PlayInit hid.
                if (index >= tweenToggles.Length || index < 0)
                    isPlay = false;
            }
        }
	}
	#endregion

    #region -- Public functions --
    /// <summary>
    /// Prepares the button row for the selected building; Play(true) then animates it.
    /// btnTypes.Count must not exceed btnObjPools.Length.
    /// </summary>
    public void PlayInit(List<ButtonName> btnTypes)
    {
        //TutorialStep 4.使用升级建造武器后的小箭头
        if(DotaTutorial.self != null && DotaTutorial.self.IsShowBuildingArrow)
        {
            DotaTutorial.self.IsShowBuildingArrow = false;
            if (Map.M_TutorialStep == TutorialStep.BuyBuilding) {
                DotaTutorial.self.SelectBuilding();
            } else if (Map.M_TutorialStep == TutorialStep.TrainSoldier) {
                DotaTutorial.self.ShowButton_ShowTrainPanel();
            } else if (Map.M_TutorialStep == TutorialStep.Upgrade) {
                DotaTutorial.self.ShowButton_TownUpgrade();
            }
        }

        // Fills the first btnTypes.Count pooled buttons in order: name, localized label, sprite
        // with the same name, cost text.
        for (int i = 0; i != btnTypes.Count; i++)
        {
            btnObjPools[i].name = btnTypes[i].ToString();
            buttonItemPools[i].label_Name.text = EnglishToChinese(btnObjPools[i].name);
            buttonItemPools[i].icon.spriteName = btnTypes[i].ToString();
            // Boost always shows the fixed cost 25, and it is the only button with the gem icon
            // (see the SetActiveRecursively call below).
            if (btnTypes[i].ToString() == "Boost") buttonItemPools[i].label_Cost.text = "25";
            else if (btnTypes[i].ToString() == "Finish_Now") 
            {
			    // The Finish_Now price is converted from the selected building's remaining
			    // construction time. It is also kept in finishCost for ShowHeroRecoverPanel().
			    finishCost = WJ_Math.CalculateTimeConvertGemsCount(Managers.self.CheckBuildingManager.GetLeftConstructTime).ToString();
                buttonItemPools[i].label_Cost.text = finishCost;
            }
            else buttonItemPools[i].label_Cost.text = string.Empty;
            btnObjPools[i].gameObject.SetActiveRecursively(true);
            buttonItemPools[i].icon_Gems.SetActiveRecursively(btnTypes[i].ToString() == "Boost" ? true : false);
        }

        // Hides the unused pooled buttons so only the requested ones appear.
        for (int i = btnTypes.Count; i != btnObjPools.Length; i++)
        {
            btnObjPools[i].gameObject.SetActiveRecursively(false);
        }

        // Centres the row around x = 0. With width w = 100 and cellDistance 10: 3 buttons give
        // origin -110 and x = -110, 0, 110; 4 buttons give origin -(1.5*100 + 15) = -165 and x =
        // -165, -55, 55, 165. Count / 2 is integer division.
        originPosX = btnTypes.Count % 2 == 0 ? -((btnTypes.Count / 2 - 0.5f) * btnObjScale.x + cellDistance * 1.5f) : -(btnTypes.Count / 2 * (btnObjScale.x + cellDistance));
        for (int i = 0; i != btnTypes.Count; i++)
        {
            // Each button starts at bottomY, overshoots to topY + 15 through mid, and settles at
            // topY.
            btnObjPools[i].localPosition = new Vector3(originPosX + (cellDistance + btnObjScale.x) * i, bottomY, btnObjPos.z);
            tweenPosItemPools[i].from = btnObjPools[i].localPosition;
            tweenPosItemPools[i].mid = new Vector3(originPosX + (cellDistance + btnObjScale.x) * i, topY + 15f, btnObjPos.z);
            tweenPosItemPools[i].to = new Vector3(originPosX + (cellDistance + btnObjScale.x) * i, topY, btnObjPos.z);
            tempTos[i] = tweenPosItemPools[i].to;
        }
    }
    
    /// <summary>
    /// Same layout as the other PlayInit, but without the tutorial step. The cost for Finish_Now
    /// and HeroRecover comes from gemsCost instead of the construction time.
    /// </summary>
    public void PlayInit(List<ButtonName> btnTypes, string gemsCost)
    {
        for (int i = 0; i != btnTypes.Count; i++)
        {
            btnObjPools[i].name = btnTypes[i].ToString();
            buttonItemPools[i].label_Name.text = EnglishToChinese(btnObjPools[i].name);
            // HeroRecover has no sprite of its own and reuses the Finish_Now icon.
            buttonItemPools[i].icon.spriteName = btnTypes[i].ToString() == "HeroRecover" ? "Finish_Now" : btnTypes[i].ToString();
            if (btnTypes[i].ToString() == "Boost") buttonItemPools[i].label_Cost.text = "25";
            else if (btnTypes[i].ToString() == "Finish_Now" || btnTypes[i].ToString() == "HeroRecover") {
                finishCost = gemsCost;
                buttonItemPools[i].label_Cost.text = finishCost;
            }
            else buttonItemPools[i].label_Cost.text = string.Empty;
            btnObjPools[i].gameObject.SetActiveRecursively(true);
            buttonItemPools[i].icon_Gems.SetActiveRecursively(btnTypes[i].ToString() == "Boost" ? true : false);
        }

        for (int i = btnTypes.Count; i != btnObjPools.Length; i++)
        {
            btnObjPools[i].gameObject.SetActiveRecursively(false);
        }

        originPosX = btnTypes.Count % 2 == 0 ? -((btnTypes.Count / 2 - 0.5f) * btnObjScale.x + cellDistance * 1.5f) : -(btnTypes.Count / 2 * (btnObjScale.x + cellDistance));
        for (int i = 0; i != btnTypes.Count; i++)
        {
            btnObjPools[i].localPosition = new Vector3(originPosX + (cellDistance + btnObjScale.x) * i, bottomY, btnObjPos.z);
            tweenPosItemPools[i].from = btnObjPools[i].localPosition;
            tweenPosItemPools[i].mid = new Vector3(originPosX + (cellDistance + btnObjScale.x) * i, topY + 15f, btnObjPos.z);
            tweenPosItemPools[i].to = new Vector3(originPosX + (cellDistance + btnObjScale.x) * i, topY, btnObjPos.z);
            tempTos[i] = tweenPosItemPools[i].to;
        }
    }
    
	/// <summary>
	/// Turns a button name into localized text through LanguageSetting. Finish_Now and HeroRecover
	/// share one text, as do Info and HeroInfo; an unknown name is returned unchanged.
	/// </summary>
	private string EnglishToChinese(string english)
	{
        switch (english)
        {
            case "Boost":
                english = LanguageSetting.GetLanguageText(TextID.UI10005);
                break;
            case "Cancel":
                english = LanguageSetting.GetLanguageText(TextID.UI10011);
                break;
            case "Clan":
                english = LanguageSetting.GetLanguageText(TextID.UI10077);
                break;
            case "Collect":
                english = LanguageSetting.GetLanguageText(TextID.UI10003);
                break;
            case "Create_Spells":
                english = LanguageSetting.GetLanguageText(TextID.UI10006);
                break;
            case "Finish_Now":
                english = LanguageSetting.GetLanguageText(TextID.UI10012);
                break;
            case "Info":
                english = LanguageSetting.GetLanguageText(TextID.UI10001);
                break;
            case "Upgrade":
                english = LanguageSetting.GetLanguageText(TextID.UI10002);
                break;
            case "Request_Troops":
                english = LanguageSetting.GetLanguageText(TextID.UI10007);
                break;
            case "Remove":
                english = LanguageSetting.GetLanguageText(TextID.UI10714);
                break;
            case "Research":
                english = LanguageSetting.GetLanguageText(TextID.UI10713);
                break;
            case "Sell":
                english = LanguageSetting.GetLanguageText(TextID.UI10346);
                break;
            case "Train_Troops":
                english = LanguageSetting.GetLanguageText(TextID.UI10004);
                break;
            case "Hero":
                english = LanguageSetting.GetLanguageText(TextID.UI10318);
                break;
            case "HeroInfo":
                english = LanguageSetting.GetLanguageText(TextID.UI10001);
                break;
            // 宝石快速恢复英雄健康的按钮名字标签
            case "HeroRecover":
                english = LanguageSetting.GetLanguageText(TextID.UI10012);
                break;
        }
        return english;
	}
	
	/// <summary>
	/// Starts a sweep in the given direction; Update continues it. The first icon is toggled
	/// immediately and index then moves one step.
	/// </summary>
	public void Play(bool isForward)
    {
        if (isForward)
        {
            // Forward: restores the raised targets saved by PlayInit, which a backward sweep may
            // have replaced.
            for (int i = 0; i != tweenPosItemPools.Length; i++)
                tweenPosItemPools[i].to = tempTos[i];
            index = 0;
        }
        else
        {
            for (int i = 0; i != tweenPosItemPools.Length; i++)
            {
                // Backward: mid is set 15 units above each button's current position and to is set
                // to the current position itself.
                tweenPosItemPools[i].mid = new Vector3(btnObjPools[i].localPosition.x, btnObjPools[i].localPosition.y + 15f, btnObjPools[i].localPosition.z);
                tweenPosItemPools[i].to = btnObjPools[i].localPosition;
            }
            index = tweenToggles.Length - 1;
        }
        isPlay = true;
        // Stored only after index is chosen; Update reads this field for every later toggle.
        this.isForward = isForward;
        curTime = 0f;
        tweenToggles[index].Play(isForward);
        index = isForward ? index + 1 : index - 1;
    }
    #endregion

    #region -- Panel control functions --
    /// <summary>
    /// Opens the current panel. tempTween must already point to it: shows the background, activates
    /// the panel and plays its tween forward.
    /// </summary>
    void ShowPanel()
    {
        background.active = true;
		tempTween.gameObject.SetActiveRecursively(true);
        tempTween.Play(true);
        isShowPanel = true;
    }

    /// <summary>
    /// Closes the current panel by playing tempTween backward. The panel object stays active until
    /// EndPlay turns it off.
    /// </summary>
    public void HidePanel()
    {
		
        //预先隐藏上一个对象
        if (preTempTween != null) preTempTween.gameObject.SetActiveRecursively(false);

        background.active = false;
        tempTween.Play(false);
        isShowPanel = false;
    }

    /// <summary>
    /// Finishes a close: it does nothing while a panel is shown, otherwise it deactivates
    /// tempTween's object and decides whether the button row returns.
    /// </summary>
    void EndPlay()
    {
        if (isShowPanel) return;
        if (tempTween != null) 
			tempTween.gameObject.SetActiveRecursively(false);

        // If the research panel was the one just closed, the marker is cleared. If a panel on top
        // of research was closed, tempTween points back to research, which stays current.
        if (preTempTween_ResearchPanel == tween_researchPanel)
        {
            if (tempTween == tween_researchPanel)
            {
                //预先正常使用
                preTempTween_ResearchPanel = null;
            }
            else
            {
                //使用之前的tempTween做当前tempTween
                tempTween = tween_researchPanel;
            }
        }
        // The button row replays only when research is no longer open and a building is still
        // selected.
        if(preTempTween_ResearchPanel != tween_researchPanel)
        {
            if(Managers.self.CheckBuildingManager!=null)
                Play(true);
        }
    }

    /// <summary>
    /// 开启ITEM_INFOS面板
    /// </summary>
    public void ShowInfosPanel()
    {
        // The panel opens before the checks below, so on a failed check it appears without
        // building info.
        tempTween = tween_infosPanel;
        ShowPanel();
		if(InfosOrUpgradePanel.self == null)
		{
			Debug.LogWarning("Line 194 ---< " + gameObject.name + " >--- | Error : InfosOrUpgradePanel.self == null !");
			return;
		}
		
		if(CheckBuilding == null)
		{
			Debug.LogWarning("Line 199 ---< " + gameObject.name + " >--- | Error : CheckBuilding == null !");
			return;
		}
		
        InfosOrUpgradePanel.self.ShowInfo(CheckBuilding, false);
    }

    /// <summary>
    /// 开启RESEARCH_FOR_TROOPS面板
    /// </summary>
    public void ShowResearchPanel()
    {
        // Marks research as open, so that panels opened over it return to it when closed (see
        // EndPlay).
        tempTween = tween_researchPanel;
        preTempTween_ResearchPanel = tween_researchPanel;
        ShowPanel();
        // Needs CheckBuilding to be a non-null ArmyBuilding for its level and unlock count.
        tween_researchPanel.gameObject.GetComponent<ResearchUI>().Init(CheckBuilding.Level, (CheckBuilding as ArmyBuilding).UnlockNum);
    }
    
    /// <summary>
    /// 显示英雄信息面板
    /// </summary>
    public void ShowHeroInfosPanel()
    {
        tempTween = tween_HeroInfosPanel;
        ShowPanel();
    }

    /// <summary>
    /// Recover panel for the hero already in CurSelectHero, priced from finishCost of the last
    /// PlayInit. int.Parse throws if that text is empty or not a number.
    /// </summary>
    public void ShowHeroRecoverPanel()
    {
        // Deactivates the previous panel directly, with no close animation, before switching to
        // the recover panel.
        if (tempTween != null) tempTween.gameObject.SetActiveRecursively(false);
        tempTween = tween_HeroRecoverPanel;
        ShowPanel();
        mCoinType = CoinType.Gems;
        M_DiamondTipOperator = DiamondTipOperator.HeroRecover;
        needGems = int.Parse(finishCost);
        label_Cost_HeroRecover.text = finishCost;
        string what = LanguageSetting.GetLanguageText(TextID.UI10482);
        // Puts the hero name into the <name> placeholder between [00FF00] and [-] tags that colour
        // that text green in the label.
        what = what.Replace("<name>", "[00FF00]" + HeroRecover.self.GetCurSelectHeroName(CurSelectHero) + "[-]");
        label_Text_HeroRecover.text = what;
    }
    /// <summary>
    /// 开启英雄血量回复面板
    /// </summary>
    public void ShowHeroRecoverPanel(string heroName)
    {
        // heroName must be an AllSoldierNames member name, or Enum.Parse throws before any panel
        // changes.
        CurSelectHero = (AllSoldierNames)Enum.Parse(typeof(AllSoldierNames), heroName);
        if (tempTween != null) tempTween.gameObject.SetActiveRecursively(false);
        tempTween = tween_HeroRecoverPanel;
        ShowPanel();
        // Here the price comes from HeroRecover for the parsed hero instead of from finishCost.
        needGems = HeroRecover.self.GetPowerReconverNeedGems(CurSelectHero);
        label_Cost_HeroRecover.text = needGems.ToString();
        string what = LanguageSetting.GetLanguageText(TextID.UI10482);
        what = what.Replace("<name>", "[00FF00]" + HeroRecover.self.GetCurSelectHeroName(CurSelectHero) + "[-]");
        label_Text_HeroRecover.text = what;
    }
    
    /// <summary>
    /// 开启TRAIN_TROOPS面板
    /// </summary>
    public void ShowTrainTroopsPanel(Building checkBuilding)
    {
		// The building's own training handler runs first, then itemManagers is reset and refilled.
		// checkBuilding must be an Army_01 whose BarracksRequired text parses as an int.
		checkBuilding.Button_TrainTroops();
		
		itemManagers.Reset();
        itemManagers.FirstInit(int.Parse((checkBuilding as Army_01).BarracksRequired));
		itemManagers.InitInfos(checkBuilding);
        itemManagers.InitTrainQueue();
        tempTween = tween_trainTroopsPanel;
        ShowPanel();
    }

	/// <summary>
    /// 开启UPGRADE面板
    /// </summary>
    public void ShowUpgradePanel()
    {
        // Upgrade reuses the info panel; only the second ShowInfo argument differs (true here,
        // false for info).
        tempTween = tween_infosPanel;
        ShowPanel();
		if(InfosOrUpgradePanel.self == null)
		{
			Debug.LogWarning("Line 216 ---< " + gameObject.name + " >--- | Error : InfosOrUpgradePanel.self == null !");
			return;
		}
		
		if(CheckBuilding == null)
		{
			Debug.LogWarning("Line 221 ---< " + gameObject.name + " >--- | Error : CheckBuilding == null !");
			return;
		}
		
        InfosOrUpgradePanel.self.ShowInfo(CheckBuilding, true);
    }

    public void ShowStopConstructionPanel()
    {
		if(CheckBuilding == null)
		{
			Debug.LogWarning("Line 316 ---< " + gameObject.name + " >--- | Error : CheckBuilding == null !");
			return;
		}
		
		// Chooses the title and text pair by whether the building is upgrading or being built for
		// the first time. In both texts <name> becomes the building name in red and <count> a
		// fixed red 50%.
		if(CheckBuilding.IsUpgrade)
		{
            label_Title_StopConstruction.text = LanguageSetting.GetLanguageText(TextID.UI10701);
			label_Text_StopConstruction.text = LanguageSetting.GetLanguageText(TextID.UI10702);
			if(label_Text_StopConstruction.text.Contains("<name>"))
			{
				label_Text_StopConstruction.text = label_Text_StopConstruction.text.Replace("<name>", "[FF0000]" + CheckBuilding.Name + "[-]");
			}
			if(label_Text_StopConstruction.text.Contains("<count>"))
			{
				label_Text_StopConstruction.text = label_Text_StopConstruction.text.Replace("<count>", "[FF0000]50%[-]");
			}
		}
		else
		{
            label_Title_StopConstruction.text = LanguageSetting.GetLanguageText(TextID.UI10703);
			label_Text_StopConstruction.text = LanguageSetting.GetLanguageText(TextID.UI10704);
			if(label_Text_StopConstruction.text.Contains("<name>"))
			{
				label_Text_StopConstruction.text = label_Text_StopConstruction.text.Replace("<name>", "[FF0000]" + CheckBuilding.Name + "[-]");
			}
			if(label_Text_StopConstruction.text.Contains("<count>"))
			{
				label_Text_StopConstruction.text = label_Text_StopConstruction.text.Replace("<count>", "[FF0000]50%[-]");
			}
		}
		
        tempTween = tween_StopConstructionPanel;
        ShowPanel();
    }

    /// <summary>
    /// Confirms the stop: closes the panel, cancels the work, and refunds half the price in the
    /// building's resource.
    /// </summary>
    void Button_Ok_StopConstruction()
    {
		if(CheckBuilding == null)
		{
			Debug.Log("Line 358 ---< ToolsManagers.cs >--- | CheckBuilding == Null !");
			return;
		}
		
        HidePanel();

        // Read before cancelling. For a first construction the price is read again from
        // UpgradePrice after CancelConstruction.
        int cost = CheckBuilding.GetUpgradePrice();

        if (CheckBuilding.IsUpgrade)
        {
            CheckBuilding.CancelUpgrade();
        }
        else
        {
            CheckBuilding.CancelConstruction();
            cost = CheckBuilding.UpgradePrice;
        }

        // Integer halving: a price of 1001 refunds 500. Elixir buildings refund elixir; every
        // other coin type refunds gold.
        Map.StorageAdd(cost / 2, CheckBuilding.M_CoinType == CoinType.Elixir ? ProductionType.Elixir : ProductionType.Gold);
        Map.RefreshMoney();
    }

    /// <summary>
    /// Builds the sell prompt: &lt;name&gt; becomes the building name in red and &lt;count&gt; a
    /// fixed red 20%. CheckBuilding must be set, since it is used without a check.
    /// </summary>
    public void ShowSellPanel()
    {
		label_Title_Sell.text = LanguageSetting.GetLanguageText(TextID.UI10346);
		label_Text_Sell.text = LanguageSetting.GetLanguageText(TextID.UI10712);
		if(label_Text_Sell.text.Contains("<name>"))
		{
			label_Text_Sell.text = label_Text_Sell.text.Replace("<name>", "[FF0000]" + CheckBuilding.Name + "[-]");
		}
		if(label_Text_Sell.text.Contains("<count>"))
		{
			label_Text_Sell.text = label_Text_Sell.text.Replace("<count>", "[FF0000]20%[-]");
		}
        tempTween = tween_SellPanel;
        ShowPanel();
    }

    /// <summary>
    /// Confirms the sale: closes the panel, sells the building, and credits 20% of its price.
    /// </summary>
    void Button_Ok_Sell()
    {
		if(CheckBuilding == null)
		{
			Debug.Log("Line 524 ---< ToolsManagers.cs >--- | CheckBuilding == Null !");
			return;
		}
		
        HidePanel();

        // Clears the selected building before selling, so EndPlay does not bring back the button
        // row for it.
        Managers.self.CheckBuildingManager = null;

        int cost = CheckBuilding.UpgradePrice;
        CheckBuilding.Button_Sell();
        // Price read again after Button_Sell. The 20% is truncated: 999 * 0.2 = 199.8 credits 199.
        cost = CheckBuilding.UpgradePrice;
        Map.StorageAdd((int)(cost * 0.2f), CheckBuilding.M_CoinType == CoinType.Elixir ? ProductionType.Elixir : ProductionType.Gold);
        Map.RefreshMoney();

    }
    /// <summary>
    /// 开启切换语言面板
    /// </summary>
    public void ChangeLanguage()
    {
        tempTween = tween_ChangeLanguage;
        ShowPanel();
    }

    void Button_Ok_ChangeLanguage()
    {
		if(MainMenu.self == null)
		{
			Debug.LogWarning("Line 453 ---< " + gameObject.name + " >--- | Error : MainMenu.self == null !");
			return;
		}
		
        HidePanel();
        MainMenu.self.ChangeLanguage();
    }

    void Button_Ok_Warning()
    {
        // Loads the scene named StartGame asynchronously; this panel does nothing else.
        Application.LoadLevelAsync("StartGame");
    }

    /// <summary>
    /// 升级当前选中的建造物
    /// </summary>
    public void Button_Upgrade()
    {
        if (CheckBuilding == null)
        {
            Debug.Log("Line 192 ---< ToolsManagers.cs >--- | CheckBuilding == Null !");
            return;
        }
        HidePanel();
        CheckBuilding.Button_Upgrade();
    }

    /// <summary>
    /// Maps a building type name to a one-letter prefix by substring; the first match wins.
    /// Decorate and Defense both give "d", and no match gives an empty string.
    /// </summary>
    string GetHead(string buildingType)
    {
        if (buildingType.Contains("Army")) return "a";
        if (buildingType.Contains("Decorate")) return "d";
        if (buildingType.Contains("Defense")) return "d";
        if (buildingType.Contains("Resource")) return "r";
        if (buildingType.Contains("Town")) return "c";
        return string.Empty;
    }

    /// <summary>
    /// 消耗钻石行升级
    /// </summary>
    /// <param name="cost"></param>
    /// <param name="mCoinType"></param>
    public void UseMoney(int cost, CoinType mCoinType)
    {
        this.mCoinType = mCoinType;
        if (mCoinType == CoinType.Gems)
        {
            needGems = cost;
            needResourceCount = 0;
            M_DiamondTipOperator = DiamondTipOperator.Callback;

            Button_BuyGems();
        }
        else
        {
            int needCost = 0; int needResourceNum = 0;
            if(CheckoutCostIsEnough(cost, ref needCost, ref needResourceNum, mCoinType))
            {
                needGems = 0;
                needResourceCount = cost;
                M_DiamondTipOperator = DiamondTipOperator.Callback;

                Button_BuyGems();
            }
            else
            {
                ShowDiamondTipPanel(needResourceNum, needCost, mCoinType, DiamondTipOperator.Callback);
            }
        }
    }

    /// <summary>
    /// Stores the callback to run when the shield-cancel prompt is confirmed.
    /// Button_Ok_ShowCancelShieldPanel invokes it without a null check.
    /// </summary>
    public void ShowCancelShieldPanel(CancelShieldCallBack mCancelShieldCallBack)
    {
        this.mCancelShieldCallBack = mCancelShieldCallBack;
        tempTween = tween_ShowCancelShieldPanel;
        ShowPanel();
    }

    void Button_Ok_ShowCancelShieldPanel()
    {
        HidePanel();
        mCancelShieldCallBack.Invoke();
    }
    public void ShowRemoveObstaclePanel()
    {
        if (CheckBuilding == null)
        {
            Debug.Log("Line 650 ---< ToolsManagers.cs >--- | CheckBuilding == Null !");
            return;
        }
        // CheckBuilding must be an Obstacle for ClearPrice. The icon shows gold for gold obstacles
        // and elixir for every other coin type.
        label_Title_RemoveObstacle.text = LanguageSetting.GetLanguageText(TextID.UI10714) + " [00FF00]" + CheckBuilding.Name + "[-]?";
        label_Cost_RemoveObstacle.text = (CheckBuilding as Obstacle).ClearPrice.ToString(); 
        sprite_Icon_RemoveObstacle.spriteName = CheckBuilding.M_CoinType == CoinType.Gold ? "Icon_Money_Golds" : "Icon_Money_Elixirs";
        tempTween = tween_RemoveObstaclePanel;
        ShowPanel();
    }

    /// <summary>
    /// Closes the prompt, then hands removal to the selected obstacle.
    /// </summary>
    void Button_Ok_RemoveObstaclePanel()
    {
        if (CheckBuilding == null)
        {
            Debug.Log("Line 664 ---< ToolsManagers.cs >--- | CheckBuilding == Null !");
            return;
        }
        HidePanel();
        CheckBuilding.Button_Remove();
    }
    /// <summary>
    /// 检查该资源是否足够,如果足够的话，就返回true,反之返回false，外部通过获取钻石进行扣费
    /// </summary>
    bool CheckoutCostIsEnough(int cost, ref int needCost, ref int needResourceNum, CoinType mCoinType)
    {
        if (mCoinType == CoinType.Gold)
        {
            if (cost > Map.TotalGolds)
            {
                needCost = cost - Map.TotalGolds;
                needResourceNum = Map.TotalGolds;
                return false;
            }
        }
        else if (mCoinType == CoinType.Elixir)
        {
            if (cost > Map.TotalElixirs)
            {
                needCost = cost - Map.TotalElixirs;
                needResourceNum = Map.TotalElixirs;
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 钻石提示购买面板，mCoinType要区分是当前使用钻石还是金城钱币
    /// </summary>
    public void ShowDiamondTipPanel(int needResourceNum, int needCost, CoinType mCoinType, DiamondTipOperator mDiamondTipOperator)
    {
        // Turns off the previous panel, but leaves research active beneath the tip.
        if (tempTween != null && tempTween != tween_researchPanel) tempTween.gameObject.SetActiveRecursively(false);
        tempTween = tween_diamondTipPanel;
        ShowPanel();
        M_DiamondTipOperator = mDiamondTipOperator;
        // The gem price comes only from the shortfall; the resources the player already has are
        // charged through needResourceCount.
        needGems = WJ_Math.CalculateResourceConvertGemsCount(needCost);
        needResourceCount = needResourceNum;
        this.mCoinType = mCoinType;
        string mCoinTypeStr = ChineseNotes.self.GetCoinType(mCoinType);
        label_Title_DiamondTip.text = ChineseNotes.self.Notes23 + " " + mCoinTypeStr;
        label_Text_DiamondTip.text = ChineseNotes.self.Notes24 + " [FFFF00]" + needCost + "[-] [00FF00]" + mCoinTypeStr + " [-]" +  ChineseNotes.self.Notes25;
        label_NeedGems.text = needGems.ToString();
    }

    /// <summary>
    /// 开启宝石购买面板2
    /// </summary>
    void ShowDiamondTipPanel2()
    {
        if (preTempTween != null) preTempTween.gameObject.SetActiveRecursively(false);
        tempTween = tween_diamondTipPanel2;
        ShowPanel();
    }
    
    /// <summary>
    /// 购买金币所消耗的宝石
    /// </summary>
    void Button_BuyGems()
    {
        if (needGems > Map.TotalGems)
        {
            preTempTween = tween_diamondTipPanel;
            if (Shop.self != null) Shop.self.Button_Close();

            ShowDiamondTipPanel2();
            return;
        }
        
        // The tip panel is closed only when it is the current panel; UseMoney reaches this method
        // without opening it.
        if (tempTween == tween_diamondTipPanel) HidePanel();
        switch (M_DiamondTipOperator)
        {
            case DiamondTipOperator.None: 
				Debug.LogWarning("Line 741 ---< " + gameObject.name + " >--- | Warning : DiamondTipOperator.None !");
				break;
            case DiamondTipOperator.Upgrade: 
				CheckBuilding.Button_Upgrade_Continue(); 
				break;
            case DiamondTipOperator.BuyBuilding: 
				Shop.self.Button_BuyBuilding_Continue(); 
				break;
            case DiamondTipOperator.ContinueBuy: 
				ContiuneBuyBuilding(); 
				break;
            case DiamondTipOperator.Callback: 
				// SuccessCallBack is raised with no null check, so a subscriber is expected
				// whenever the Callback operator is used.
				SuccessCallBack(); 
				StartCoroutine(SuccessCallBackAsync()); 
				break;
        }
        // Building purchases only set the flag and leave the charge to BuyBuildingCostGems. Every
        // other operation deducts the gems and resources now.
        if (M_DiamondTipOperator == DiamondTipOperator.BuyBuilding || M_DiamondTipOperator == DiamondTipOperator.ContinueBuy)
        {
            isBuyBuildingCostGems = true;
        }
        else
        {
            Map.TotalGems -= needGems;
            if (mCoinType == CoinType.Elixir) Map.StorageReduce(needResourceCount, ProductionType.Elixir);
            else if (mCoinType == CoinType.Gold) Map.StorageReduce(needResourceCount, ProductionType.Gold);
            Map.RefreshMoney();
        }
    }

    /// <summary>
    /// 0.35 seconds after a callback purchase, makes research the current panel again if it is
    /// still marked open.
    /// </summary>
    IEnumerator SuccessCallBackAsync()
    {
        yield return new WaitForSeconds(0.35f);
        if (preTempTween_ResearchPanel == tween_researchPanel)
            tempTween = tween_researchPanel;
    }
    
    /// <summary>
    /// 购买血量回复的宝石
    /// </summary>
    void Button_BuyGems_HeroRecover()
    {
        if (needGems > Map.TotalGems)
        {
            preTempTween = tween_HeroRecoverPanel;
            if (Shop.self != null) Shop.self.Button_Close();
            ShowDiamondTipPanel2();
            return;
        }
        if (HeroRecover.self != null)
        {
            HeroRecover.self.ResetSelectRecoverTime(CurSelectHero);
            Map.TotalGems -= needGems;
            Map.RefreshMoney();
        }
        // Points tempTween at the recover panel, so HidePanel closes it even if another panel was
        // current.
        tempTween = tween_HeroRecoverPanel;
        HidePanel();
        
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        // The request carries the saved user name and the hero's enum name, in that order, under
        // quicklyRestoreHeroReq.
        keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.STRING);
        keyList.Add("flag"); dataList.Add(CurSelectHero.ToString()); typeList.Add(SubmitDataType.STRING);
        Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "quicklyRestoreHeroReq");
    }
    
    /// <summary>
    /// Applies the gem and resource charge that Button_BuyGems deferred for a building purchase.
    /// The flag makes further calls do nothing until the next purchase, and the gem count is also
    /// passed to TrackingManager.
    /// </summary>
    public void BuyBuildingCostGems()
    {
        if (!isBuyBuildingCostGems) return;
        isBuyBuildingCostGems = false;
        Map.TotalGems -= needGems;
        TrackingManager.self.GemsCount = needGems;
        if (mCoinType == CoinType.Elixir) Map.StorageReduce(needResourceCount, ProductionType.Elixir);
        else if (mCoinType == CoinType.Gold) Map.StorageReduce(needResourceCount, ProductionType.Gold);
        Map.RefreshMoney();
    }

    void ContiuneBuyBuilding()
    {
        // Only Defense_02, Defense_06 and types whose name contains Decorate continue buying; any
        // other type does nothing.
        if (ContinueBuyType == AllBuildingName.Defense_02 || ContinueBuyType == AllBuildingName.Defense_06 || ContinueBuyType.ToString().Contains("Decorate"))
            Managers.self.ContinueBuyBuilding(ContinueBuyType);
    }

    /// <summary>
    /// Closes the second gem prompt and opens the shop's treasure section.
    /// </summary>
    void Button_EnterShop()
    {
        tempTween = tween_diamondTipPanel2;
        HidePanel();
        Managers.self.Button_Shop().Button_Treasure();
    }
    
    /// <summary>
    /// Building type that ContiuneBuyBuilding checks. Nothing in this class assigns it.
    /// </summary>
    public AllBuildingName ContinueBuyType { get; set; }

    /// <summary>
    /// Opens soldier info over the training panel without ShowPanel and hides the training progress
    /// bar. The panel is activated even when SoldiersInfo.self is missing.
    /// </summary>
    void ShowSoldiersInfoPanel(AllSoldierNames mSoldierName)
	{
		itemManagers.ShowOrHideProgressBar(false);
		tempTween = tween_soldiersInfoPanel;
		// Marks the training panel as the one beneath, so HidePanel deactivates it as well.
		preTempTween = tween_trainTroopsPanel;
		tempTween.gameObject.SetActiveRecursively(true);
		
		if(SoldiersInfo.self == null)
		{
			Debug.LogWarning("Line 319 ---< " + gameObject.name + " >--- | Warning : SoldiersInfo.self == null !");
			return;
		}
		
		SoldiersInfo.self.Init(mSoldierName, Map.GetSingleSoldiersLevel(mSoldierName.ToString()));
	}
	
	/// <summary>
	/// Undoes ShowSoldiersInfoPanel: makes training current again, restores its progress bar and
	/// turns off the info panel.
	/// </summary>
	void BackSoldiersInfoPanel()
	{
		itemManagers.ShowOrHideProgressBar(true);
		tempTween = tween_trainTroopsPanel;
		tween_soldiersInfoPanel.gameObject.SetActiveRecursively(false);
		preTempTween = null;
	}
	
	public void ShowSoliderInfos(AllSoldierNames mSoldierName)
	{
		ShowSoldiersInfoPanel(mSoldierName);
	}

	public void CancelConstructionSoldiers(AllSoldierNames mSoldierName)
	{
	}
	
	/// <summary>
	/// Hands "finish now" for the training queue to itemManagers.
	/// </summary>
	void Button_Finish()
	{
		if(itemManagers == null)
		{
			Debug.LogWarning("Line 365 ---< " + gameObject.name + " >--- | Warning : itemManagers == null !");
			return;
		}
		
		itemManagers.FinishNow();
	}
	
	/// <summary>
	/// Closes whichever panel tempTween points to; it does not need to be the training panel.
	/// </summary>
	public void CloseTrainPanel()
	{
		HidePanel();
	}
	
	/// <summary>
	/// Public way to reach the private Button_Finish.
	/// </summary>
	public void Button_TrainSoldierFinish()
	{
		Button_Finish();
	}
	#endregion //--Panel control functions--
}
