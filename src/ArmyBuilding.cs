/*
 * Loads the per-level army-building stats from the JSON string that Building.InitData returns, and
 * keeps troop capacity as strings behind int properties. For the Army_04 subtype it also reads a
 * "low,high" warning range from aBarracksRequired. It stores that range and its squared form for
 * Army_04's distance checks, then switches Army_04 into its defense mode. The next-level price,
 * time and town-hall requirement each come from a separate config entry keyed by the type name and
 * Level + 1. Most button overrides here only write a log line with the building's name.
 */
using UnityEngine;
using LitJson;

public class ArmyBuilding : Building
{
    #region 变量
    /// <summary>
    /// Warning radii are parsed only for Army_04, and the high bound is stored one larger than the
    /// configured value. Both stay 0 until InitData parses them, and Army_04.Select draws a circle
    /// only for a radius above 0.
    /// </summary>
    protected int highWarningArea = 0;
    protected int lowWarningArea = 0;

    /// <summary>
    /// Squares of the two radii, so a squared distance can be compared against them without taking
    /// a square root.
    /// </summary>
    protected int lowWarningAreSqt;
    protected int highWarningAreaSqt;

    /// <summary>
    /// Capacities are kept as strings that start at "0". The int properties parse them on read and
    /// format them on write.
    /// </summary>
    private string maxTotalSpace = "0";
    private string totalSpace = "0";
    #endregion

    #region 属性

    /// <summary>
    /// 建造下一个兵营时需要提升到达的级数
    /// </summary>
    public byte NeedTownLevel { get; set; }

    /// <summary>
    /// 该建筑要求兵营已存在的个数（既解锁条件）
    /// </summary>
    public string BarracksRequired { get; set; }

    /// <summary>
    /// 该建筑解锁条件：要求兵营已存在的个数（既解锁条件）
    /// </summary>
    public int UnlockNum
    {
        get
        {
            // Parses the whole string, so it expects a plain integer such as "2".
            return int.Parse(BarracksRequired);
        }
    }

    /// <summary>
    /// 建筑立即完成升级所需要的“金子”数量
    /// </summary>
    public int BoostCost { get; set; }

    /// <summary>
    /// 建筑内部士兵已用容量
    /// </summary>
    public int TotalSpace
    {
        get
        {
            return int.Parse(totalSpace);
        }
        set
        {
            totalSpace = value.ToString();
        }
    }

    /// <summary>
    /// 建筑内部士兵的最大容量
    /// </summary>
    public int MaxTotalSpace
    {
        get
        {
            return int.Parse(maxTotalSpace);
        }
        set
        {
            maxTotalSpace = value.ToString();
        }
    }

    /// <summary>
    /// 单次产兵数
    /// </summary>
    public int TrainCount { get; set; }

    /// <summary>
    /// 单次最大产兵数
    /// </summary>
    public int MaxTrainCount { get; set; }

    #endregion

    #region 方法
    
    public override string InitData()
    {
        string result = base.InitData();

        // result is the JSON record for this building's current level, and every stat below is
        // read from its keys.
        JsonData jd1 = JsonMapper.ToObject<JsonData>(result);

        MaxLevel = (byte)(int)jd1["aTopLevel"];
        Life = (int)jd1["aHealth"];
        BoostCost = (int)jd1["aBoostCost"];
        MaxTrainCount = (int)jd1["aTrain"];
        NeedTownLevel = (byte)(int)jd1["aTownHallLevel"];

        UpgradePrice = (int)jd1["aUpgradePrice"];
        UpgradeTime = (int)jd1["aUpgradeTime"];

        MaxTotalSpace = (int)jd1["aTotalTroopCapacity"];

        BarracksRequired = (string)jd1["aBarracksRequired"];

        M_CoinType = (CoinType)System.Enum.Parse(typeof(CoinType), (string)jd1["aCurrencies"]);


        // Any language other than English uses the Chinese text fields.
        Description = Map.CurLanguage == Language.English ? (string)jd1["aDescribe"] : (string)jd1["aChinese"];
        Name = Map.CurLanguage == Language.English ? (string)jd1["aName"] : (string)jd1["aChineseName"];

        MaxLife = Life;

        LeftUpgradeTime = UpgradeTime;

        // A building whose configured upgrade time is 0 counts as already built.
        IsConstructionFinish = LeftUpgradeTime == 0 ? true : false;


        // For Army_04, aBarracksRequired holds two comma-separated radii rather than a count. For
        // example, "3,7" gives lowWarningArea 3, highWarningArea 8, and squares 9 and 64.
        if (MType == AllBuildingName.Army_04)
        {
            string[] temp = BarracksRequired.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            lowWarningArea = int.Parse(temp[0]);
            highWarningArea = int.Parse(temp[1]);
            highWarningArea++;

            lowWarningAreSqt = lowWarningArea * lowWarningArea;
            highWarningAreaSqt = highWarningArea * highWarningArea;

            (this as Army_04).InitMode();
        }

        // 按钮“升级”
        if (Level == Map.GetBuildingMaxLevel(MType))
        {
            // At max level only the first Upgrade entry is removed from the button list. The loop
            // stops right after RemoveAt, which shifts the later items down.
            for (int i = 0; i != btnTypeList.Count; ++i)
            {
                if (btnTypeList[i] == ButtonName.Upgrade)
                {
                    btnTypeList.RemoveAt(i);
                    break;
                }
            }
        }

        return result;
    }

    public override void ChangeLanguageText()
    {
        // Re-reads the current level's record only to refresh Name and Description after a
        // language change.
        string result = base.InitData();

        JsonData jd1 = JsonMapper.ToObject<JsonData>(result);

        Description = Map.CurLanguage == Language.English ? (string)jd1["aDescribe"] : (string)jd1["aChinese"];
        Name = Map.CurLanguage == Language.English ? (string)jd1["aName"] : (string)jd1["aChineseName"];
    }

    /// <summary>
    /// 取的下次升级费用
    /// </summary>
    public override int GetUpgradePrice()
    {
        // Looks up the next level's record. For example, an Army_03 at level 2 reads key
        // "Army_03_3".
        string jsonStr = Config.GetString(GetType().ToString() + "_" + (Level + 1));

        JsonData jd = JsonMapper.ToObject<JsonData>(jsonStr);

        //建造 或 升级所需费用
        return (int)jd["aUpgradePrice"];
    }

    /// <summary>
    /// 取的下次升级的 英雄大殿级数要求
    /// </summary>
    protected override int GetTownLevelLimit()
    {
        string jsonStr = Config.GetString(GetType().ToString() + "_" + (Level + 1));

        JsonData jd = JsonMapper.ToObject<JsonData>(jsonStr);

        return (int)jd["aTownHallLevel"];
    }

    /// <summary>
    /// 按钮  Boost
    /// </summary>
    public override void Button_Boost()
    {
        Debug.Log("Line 45 ---< " + mTransform.name + " >--- | Button_Boost !");
    }

    /// <summary>
    /// 按钮  Cancel
    /// </summary>
    public override void Button_Tools_Cancel()
    {
        Debug.Log("Line 49 ---< " + mTransform.name + " >--- | Button_Tools_Cancel !");
    }

    /// <summary>
    /// 按钮  Create
    /// </summary>
    public override void Button_CreateSpells()
    {
        Debug.Log("Line 53 ---< " + mTransform.name + " >--- | Button_CreateSpells !");
    }

    /// <summary>
    /// 按钮  Info
    /// </summary>
    public override void Button_Info()
    {
    }

    /// <summary>
    /// 按钮  Research
    /// </summary>
    public override void Button_Research()
    {
        Debug.Log("Line 69 ---< " + mTransform.name + " >--- | Button_Research !");
    }

    /// <summary>
    /// 按钮  Sell
    /// </summary>
    public override void Button_Sell()
    {
        Debug.Log("Line 73 ---< " + mTransform.name + " >--- | Button_Sell !");
    }

    /// <summary>
    /// 按钮  TrainTroops
    /// </summary>
    public override void Button_TrainTroops()
    {
    }

    /// <summary>
    /// 取的下次升级时间
    /// </summary>
    protected override int GetUpgradeTime()
    {
        string jsonStr = Config.GetString(GetType().ToString() + "_" + (Level + 1));

        JsonData jd = JsonMapper.ToObject<JsonData>(jsonStr);

        return (int)jd["aUpgradeTime"];
    }
    #endregion
}
