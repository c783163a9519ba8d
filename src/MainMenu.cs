/*
 * Drives the main menu header: player name, level, experience bar, resource counts with their fill
 * bars, builder count and language icon, all read from static Map state, PlayerPrefs and Config.
 * It answers position and button lookups for tutorial arrows and opens the shop on specific pages
 * for the buy buttons. It also switches the language between Chinese and English, relabelling the
 * UI and map objects in a coroutine that yields every few items while a blocker covers the screen.
 * In view mode the corner areas are hidden and only the return button shows; Visit and
 * Button_Return switch modes by setting Map state and starting the cloud loading transition.
 */
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
///  该类挂载在 MainMenu 上 . 管理 guid , 金币 , 圣水 等信息面板
/// </summary>
public class MainMenu : MonoBehaviour
{
    [HideInInspector]
    public static MainMenu self;    // 记录MainMenu的实例

    public GameObject root;             // 对应MainMenu的Root
    public GameObject rightTopArea;     // MainMenu右上区域
    public GameObject leftTopArea;      // MainMenu左上区域
    public GameObject leftBottomArea;   // MainMenu左下区域
    public GameObject rightBottomArea;  // MainMenu右下区域
    public GameObject topArea;          // MainMenu上方区域
    public GameObject dontTouch;        // 用于改变语言的时候 , 禁止点击
    public GameObject changeLanguage_Notes;    // 改变语言时候出现的一个Notes
    public GameObject button_Recharge;  // MainMenu底部的充值按钮
    public GameObject button_Return;    // 用于访问好友村庄时返回的按钮
	public GameObject button_Emall_Notes;              // 国服特有的充值活动
	public GameObject dontTouch_Loading;   // 用于等待好友信息读取的等待时间
    public UISprite icon_ChangeLanguage;// 用于显示当前使用语言的图标

    //--------- 各类型数量 ---------

    public UILabel label_TotalGolds;            // 设置当前金币
    public UILabel label_MaxTotalGolds;         // 设置最大金币容量
    public UILabel label_TotalElixirs;          // 设置当前圣水数量
    public UILabel label_MaxTotalElixirs;       // 设置最大圣水容量
    public UILabel label_TotalGems;             // 设置当前宝石数量
    public UILabel label_TotalTrophys;          // 设置当前奖杯数量
	public UILabel label_BuilderCount;          // 设置建筑工数量
    public UILabel label_PlayerName;            // 设置用户名
    public UILabel label_Level;                 // 玩家等级

    //---------- 经验条 --------------
    public UIFilledSprite fillSprite;
	
	//---------- 箭头所指位置 -----------
	public Vector3 armyBtnPos;			// 军队箭头位置
	public Vector3 resourceBtnPos;		// 资源箭头位置
	public Vector3 DefenseBtnPos;		// 防御箭头位置
	
    // 需要拼接的 头部字符串 , 没具体的用处 , 用于临时存储某个特定的字符串 (>﹏<)
    public string head;

    // 商店引用临时变量
    Shop tempShop;

    //--------- 金银油对应的进度条 ----------------
    public UIFilledSprite gold_progress;
    public UIFilledSprite elixir_progress;

    //--------- 新手完成后按钮开启 ----------------
    public GameObject dontTouch_Tutorial;
    public Transform heroBtn;
    public Transform tavernBtn;
    public Transform shopBtn;
    public Transform attackBtn;

    void Awake()
    {
        self = this;
        RefreshPlayerName();
        ChangeLanguageIcon();
        if(Map.M_BattleMode == BattleMode.View)
        {
            ShowViewMenu();
        }
    }
	
	void Start()
	{
		// The notes button shows only outside view mode and when the stored EmallNoteIsShow value
		// is exactly "Yes"; HideEmallNotes clears that value, so the button stays hidden on later
		// starts.
		button_Emall_Notes.SetActiveRecursively(Map.M_BattleMode != BattleMode.View && PlayerPrefs.GetString("EmallNoteIsShow") == "Yes"?true:false);
	}
	
	public void ShowLoading()
	{
		dontTouch_Loading.SetActiveRecursively(true);
	}
	
	public void HideLoading()
	{
		dontTouch_Loading.SetActiveRecursively(false);
	}
	
	// 刷新玩家名字
	public void RefreshPlayerName()
	{
        label_PlayerName.text = Map.PlayerName;
        label_Level.text = PlayerPrefs.GetInt("UserLevel").ToString();

        // The level's config entry is JSON text whose upgradeExp field gives the experience
        // needed; e.g. 30 current experience against an upgradeExp of 120 fills the bar to 0.25.
        string expCsv = Config.GetString("Exp_" + PlayerPrefs.GetInt("UserLevel"));
        JsonData expJson = JsonMapper.ToObject<JsonData>(expCsv);
        int levelUpExp = (int)expJson["upgradeExp"];
        fillSprite.fillAmount = PlayerPrefs.GetInt("CurExp", 0) * 1.0f / levelUpExp;
    }

	// 刷新 金币 圣水 宝石 奖杯
	// 在 MainMenu 和 Map 中每次更新时都会被调用 , 工人每次更新时调用 ( Map.WorkerUpdate() )
	public void RefreshMoney()
	{
        //------- 显示数量 --------
        label_TotalGolds.text = (Map.TotalGolds == Map.MaxTotalGolds) ? ("[ff0000]" + Map.TotalGolds.ToString() + "[-]") : Map.TotalGolds.ToString();

        label_TotalElixirs.text = (Map.TotalElixirs == Map.MaxTotalElixirs) ? ("[ff0000]" + Map.TotalElixirs.ToString() + "[-]") : Map.TotalElixirs.ToString();

        //------- 显示进度 --------
        gold_progress.fillAmount = Map.TotalGolds * 1.0f / Map.MaxTotalGolds;
        label_MaxTotalGolds.text = LanguageSetting.GetLanguageText(TextID.UI10360) + Map.MaxTotalGolds.ToString();

        label_MaxTotalElixirs.text = LanguageSetting.GetLanguageText(TextID.UI10360) + Map.MaxTotalElixirs.ToString();
        elixir_progress.fillAmount = Map.TotalElixirs * 1.0f / Map.MaxTotalElixirs;

        label_TotalGems.text = Map.TotalGems.ToString();
        label_TotalTrophys.text = Map.TotalTrophys.ToString();
        // Shown as idle workers over total worker houses, e.g. 2/3.
        label_BuilderCount.text = Map.GetCurEmptyWorkerCount.ToString() + "/" + Map.WorkerHouseList.Count.ToString();
    }
	
	public Vector3 GetArrowPos(string name)
	{
		// Exact names are tested first, then substrings in this order, so a name containing both
		// Army and Defense gets the army position. WorkerHouse shares the army arrow, and names
		// matching nothing return Vector3.zero.
		if(name == "HeroBtn")
		{
			return heroBtn.transform.position;
		}
		else if(name == "Shop")
		{
			return shopBtn.transform.position;
		}
		else if(name == "Attack")
		{
			return attackBtn.transform.position;
		}
		else if(name.Contains("Army") || name.Equals("WorkerHouse"))
		{
			return armyBtnPos;
		}
		else if(name.Contains("Resource"))
		{
			return resourceBtnPos;
		}
		else if(name.Contains("Defense"))
		{
			return DefenseBtnPos;
		}
		
		return Vector3.zero;
	}
	
	public GameObject GetBtnObj(string name)
	{
		// Only HeroBtn and Tavern are recognised; any other name logs a warning and returns null.
		if(name.Equals("HeroBtn"))
		{
			return heroBtn.gameObject;
		}
		else if(name.Equals("Tavern"))
		{
			return tavernBtn.gameObject;
		}
		
		Debug.LogWarning("Line 123 ---< "+this.gameObject.name+" >--- | Error : GetBtnObj(string name) is failed !");
		
		return null;
	}
	
	//购买建造者
	void BuyBuilder()
	{
		// Does nothing at exactly five worker houses; otherwise the shop opens filtered to the
		// worker house.
		if(Map.WorkerHouseList.Count == 5)
			return;

        tempShop = Managers.self.Button_Shop(); //直接开启商店界面
		tempShop.ShowSpecificalBuilding(new AllBuildingName[]{AllBuildingName.WorkerHouse});
	}
	
	//购买金币
	void BuyGolds()
	{
        // Gold, elixir and gem purchases all open the same treasure page of the shop.
        tempShop = Managers.self.Button_Shop();
		tempShop.Button_Treasure();
	}
	
	//购买圣水
	void BuyElixirs()
	{
        tempShop = Managers.self.Button_Shop();
        tempShop.Button_Treasure();
	}
	
	//购买宝石
	void BuyGems()
	{
        tempShop = Managers.self.Button_Shop();
        tempShop.Button_Treasure();
	}
	
	//购买伤兵护盾
	void BuyShield()
	{
        tempShop = Managers.self.Button_Shop();
		tempShop.Button_Shield();
	}
	
	//专门用于国服的充值界面
	public void HideRechargeButton()
	{
        if (button_Recharge.active)
            button_Recharge.SetActiveRecursively(false);
    }
	
	//显示国服充值活动
	public void ShowEmallNotes()
	{
		button_Emall_Notes.SetActiveRecursively(true);
	}
	public void HideEmallNotes()
	{
		PlayerPrefs.SetString("EmallNoteIsShow",string.Empty);
		button_Emall_Notes.SetActiveRecursively(false);
	}
	
	//调用引导界面弹出更换语言的界面
    void Button_ChangeLanguage()
    {
        ToolsManagers.self.ChangeLanguage();
    }

	//在引导界面点击确定以后的回调方法
    public void ChangeLanguage()
    {
        // Any language other than Chinese switches to Chinese, and Chinese switches to English.
        Language systemLan = Map.GetSystemLanuage(Map.IsAutoGetLanuage);
        Map.SetSystemLanuage(systemLan == Language.Chinese ? Language.English : Language.Chinese);

        //修改在MainMenu面板的小图标
        ChangeLanguageIcon();
        StartCoroutine(ChangeLanguageAsync());
    }

    //更改语言以后显示不同语言对应的图标
    void ChangeLanguageIcon()
    {
        Language systemLan = Map.GetSystemLanuage(Map.IsAutoGetLanuage);
        // The icon shows the language a press would switch to: English while Chinese is active,
        // Chinese otherwise.
        icon_ChangeLanguage.spriteName = systemLan == Language.Chinese ? "language_EN" : "language_CH";
    }

	//异步中对语言的更改
    IEnumerator ChangeLanguageAsync()
    {
        // The blocker and notes stay up until the end of the coroutine, so the menu cannot be
        // touched while it is being relabelled.
        dontTouch.active = true;
        changeLanguage_Notes.active = true;
        changeLanguage_Notes.GetComponent<LanguageSetting>().SetLanguageText();
        if (Managers.self != null)
        {
            Managers.self.mLanguage = Map.GetSystemLanuage(Map.IsAutoGetLanuage);
        }

        //MainMenu下方的Label文字语言
        UILabel[] allLabels = root.GetComponentsInChildren<UILabel>();
        // Yields a frame at i = 0, 30, 60 and so on, spreading the relabelling over several
        // frames; inactive labels and labels without a text id are skipped.
        for (int i = 0; i != allLabels.Length; ++i)
        {
            if(allLabels[i].gameObject.active)
            {
                LanguageSetting tempLanguageSetting = allLabels[i].GetComponent<LanguageSetting>();
                if (tempLanguageSetting != null && tempLanguageSetting.textId != TextID.None)
                {
                    tempLanguageSetting.SetLanguageText();
                }
            }
            
            if (i % 30 == 0)
            {
                yield return 1;
            }
        }

        //有建筑信息的部分的语言
        for (int i = 0; i != Map.BuildingList.Count; ++i)
        {
            Map.BuildingList[i].ChangeLanguageText();
        }

        //墙体的文字语言处理
        for (int i = 0; i != Map.WallsList.Count; ++i)
        {
            Map.WallsList[i].ChangeLanguageText();
            // Walls yield every 50 items, at i = 0, 50, 100; the building, pitfall, stone and
            // decoration lists are each done without yielding.
            if (i % 50 == 0)
            {
                yield return 1;
            }
        }

        //地刺的文字语言处理
        for (int i = 0; i != Map.PitfallList.Count; ++i)
        {
            Map.PitfallList[i].ChangeLanguageText();
        }

        //石头的文字语言处理
        for (int i = 0; i != Map.StoneList.Count; ++i)
        {
            Map.StoneList[i].ChangeLanguageText();
        }

        //装饰品的文字语言处理
        for (int i = 0; i != Map.DecorateList.Count; ++i)
        {
            Map.DecorateList[i].ChangeLanguageText();
        }

        //加入盾牌处理
        if (ShieldTime.self != null)
        {
            ShieldTime.self.ChangeLanguage();
        }

        //等待单位Action : UI进行帧刷新的时候 , root去GetComponentsInChildren<UILabel>() , 但语言设定没有执行是空的话会出错
        yield return 1;
        RefreshMoney();
        changeLanguage_Notes.active = false;
        dontTouch.active = false;
    }

	//访问好友村庄按钮
	public void Visit(string userName)
	{
        // The blocker stays on through the transition, which targets MainLogic in view mode with
        // the visited name stored in Map.VisitUserName.
        dontTouch.active = true;
        Map.VisitUserName = userName;
		Map.NextScene = "MainLogic";
        Map.M_BattleMode = BattleMode.View;
        // ShowLoading is set to No before CloudLoading's CloseDoor coroutine is started with
        // "Loading"; without a CloudLoading instance only a warning is logged.
        PlayerPrefs.SetString("ShowLoading", "No");
        if (CloudLoading.self == null)
        {
            Debug.LogWarning("Line 269 ---< "+this.gameObject.name+" >--- | Error : CloudLoading.self == null !");
            return ;
        }
        StartCoroutine(CloudLoading.self.CloseDoor("Loading"));
    }

	//测试用按钮
	void Button_Test()
	{
        Visit("demo_player");
	}
	
	//访问好友村庄模式下显示的菜单
	void ShowViewMenu()
	{
		rightTopArea.SetActiveRecursively(false);
		rightBottomArea.SetActiveRecursively(false);
		leftTopArea.SetActiveRecursively(false);
		leftBottomArea.SetActiveRecursively(false);
		topArea.SetActiveRecursively(false);
		
		button_Return.SetActiveRecursively(true);
	}

	//返回按钮
	void Button_Return()
    {
        dontTouch.active = true;
		Map.NextScene = "MainLogic";
		// Same path as Visit but with BattleMode.None, so this menu's Awake does not build the
		// view menu after the reload.
		Map.M_BattleMode = BattleMode.None;
        PlayerPrefs.SetString("ShowLoading", "No");
        if (CloudLoading.self == null)
        {
            Debug.LogWarning("Line 293 ---< "+this.gameObject.name+" >--- | Error : CloudLoading.self == null !");
            return ;
        }
        StartCoroutine(CloudLoading.self.CloseDoor("Loading"));   //返回主界面
    }
	
	//关闭UI响应
	public void CloseUITouch()
	{
		// Toggles a blocker separate from dontTouch, so it does not interfere with the language
		// and scene blockers.
		dontTouch_Tutorial.active = true;
	}
	
	//开启UI响应
	public void OpenUITouch()
	{
		dontTouch_Tutorial.active = false;
	}
}
