/*
 * Loads a defense building's stats from the JSON record that Building.InitData returns. This
 * includes a "low,high" range string turned into inner and outer warning radii and their squares.
 * Next-level price, time and town-hall requirement come from the config entry for Level + 1.
 * Selecting draws white and red circles sized from the radii, finishing a move hides them, and
 * DestroyDelay detaches every overlay before destroying the building. Defense_02 is excluded from
 * circle handling by its type name.
 */
using LitJson;
using System.Collections;
using UnityEngine;
using System.Globalization;

public class DefenseBuilding : Building
{
    #region 变量
    /// <summary>
    /// Warning radii parsed from dRange, with the high one stored one larger than configured. A
    /// radius of 0 means its circle is not drawn.
    /// </summary>
    protected int lowWarningArea = 0;
    protected int highWarningArea = 0;

    /// <summary>
    /// Squared radii, for comparing against squared distances.
    /// </summary>
    protected int lowWarningAreSqt;
    protected int highWarningAreaSqt;

    protected float duration_search = 0.5f;
    protected bool isWait = false;
    protected float curTime_Wait;

    /// <summary>
    /// Range circles created on selection, shared with subclasses; null until a Select draws them.
    /// </summary>
    protected GameObject whiteCircle;
    protected GameObject redCircle;
    #endregion

    #region 属性
    /// <summary>
    /// 单次伤害
    /// </summary>
    public short Damage { get; set; }

    /// <summary>
    /// 攻击速度
    /// </summary>
    public float AttackSpeed { get; set; }

    /// <summary>
    /// 目标类型 (地面 OR 飞行 OR 全部)
    /// </summary>
    public TargetType M_TargetType { get; set; }

    /// <summary>
    /// 追踪类型 (单个追踪 或 全方向追踪)
    /// </summary>
    public TrackingType M_TrackingType { get; set; }

    /// <summary>
    /// 防守建筑的伤害范围（如加农炮 是 1 ， 其他是 0）
    /// </summary>
    public byte M_DamageRange { get; set; }

    /// <summary>
    /// 该建筑解锁条件：剧院等级要求（NeedTheaterLevel）（以及玩家等级要求（NeedPlayerLevel))
    /// </summary>
    public byte NeedTownLevel { get; set; }

    /// <summary>
    /// 获取 防御建筑物的低于警戒距离
    /// </summary>
    public int LowWarningArea
    {
        get
        {
            return lowWarningArea;
        }
    }

    /// <summary>
    /// 获取防御建筑的警戒距离
    /// </summary>
    public int HighWarningArea
    {
        get
        {
            return highWarningArea;
        }
    }

    /// <summary>
    /// 是否启动防守
    /// </summary>
    public bool IsDefense { get; set; }

    /// <summary>
    /// 是否处于开火状态
    /// </summary>
    public bool IsFire { get; set; }

    /// <summary>
    /// 是否对准目标
    /// </summary>
    public bool IsRotateToTarget { get; set; }
    #endregion

    #region 方法
    public override string InitData()
    {
        string result = base.InitData();

        JsonData jd = JsonMapper.ToObject<JsonData>(result);

        Life = (int)jd["dHealth"];
        UpgradePrice = (int)jd["dUpgradePrice"];
        UpgradeTime = (int)jd["dUpgradeTime"];
        Damage = (short)(int)jd["dDamagePerSecond"];
        NeedTownLevel = (byte)(int)jd["dTownHallLevel"];
        M_DamageRange = (byte)(int)jd["dAreaSplashCount"];
        // Parsed with the invariant culture, so a value like "1.5" reads the same on devices whose
        // locale uses a decimal comma.
        AttackSpeed = float.Parse(jd["dDamageInterval"].ToString(), CultureInfo.InvariantCulture);

        M_CoinType = (CoinType)System.Enum.Parse(typeof(CoinType), (string)jd["dCurrencies"]);
        M_TargetType = (TargetType)System.Enum.Parse(typeof(TargetType), (string)jd["dTargets"]);

        Description = Map.CurLanguage == Language.English ? (string)jd["dDescribe"] : (string)jd["dChinese"];
        Name = Map.CurLanguage == Language.English ? (string)jd["dName"] : (string)jd["dChineseName"];

        // dRange is split at its first comma. For example, "4,9" gives lowWarningArea 4,
        // highWarningArea 10, and squares 16 and 100. The string needs a comma for IndexOf and
        // Substring to succeed.
        string dRange = (string)jd["dRange"];
        lowWarningArea = int.Parse(dRange.Substring(0, dRange.IndexOf(',')));
        highWarningArea = int.Parse(dRange.Substring(dRange.IndexOf(',') + 1));
        highWarningArea++;
        lowWarningAreSqt = lowWarningArea * lowWarningArea;
        highWarningAreaSqt = highWarningArea * highWarningArea;
        dRange = null;
        curTime_Wait = AttackSpeed;

        MaxLife = Life;

        // LeftUpgradeTime starts at the configured upgrade time. Unlike ArmyBuilding,
        // IsConstructionFinish is not set here.
        LeftUpgradeTime = UpgradeTime;

        // 按钮“升级”
        if (Level == Map.GetBuildingMaxLevel(MType))
        {
            // At max level only the first Upgrade entry is removed, stopping right after RemoveAt
            // shifts the list.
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
        // Reloads the current level's record only to refresh Name and Description.
        string result = base.InitData();

        JsonData jd = JsonMapper.ToObject<JsonData>(result);

        Description = Map.CurLanguage == Language.English ? (string)jd["dDescribe"] : (string)jd["dChinese"];
        Name = Map.CurLanguage == Language.English ? (string)jd["dName"] : (string)jd["dChineseName"];
    }

    public override int GetUpgradePrice()
    {
        // Reads the next level's record. For example, a level 3 Defense_01 reads "Defense_01_4".
        string jsonStr = Config.GetString(GetType().ToString() + "_" + (Level + 1));

        JsonData jd = JsonMapper.ToObject<JsonData>(jsonStr);

        return (int)jd["dUpgradePrice"];
    }

    protected override int GetTownLevelLimit()
    {
        string jsonStr = Config.GetString(GetType().ToString() + "_" + (Level + 1));

        JsonData jd = JsonMapper.ToObject<JsonData>(jsonStr);

        return (int)jd["dTownHallLevel"];
    }

    protected override int GetUpgradeTime()
    {
        string jsonStr = Config.GetString(GetType().ToString() + "_" + (Level + 1));

        JsonData jd = JsonMapper.ToObject<JsonData>(jsonStr);

        return (int)jd["dUpgradeTime"];
    }

    #region 重写 Select
    public override void Select()
    {
        base.Select();

        // 该建筑没有安全区域
        if (GetType().ToString() == "Defense_02")
        {
            // Returns before any circle is created, so whiteCircle and redCircle keep their
            // earlier values.
            return;
        }

        if (highWarningArea > 0)
        {
            whiteCircle = GetGameObject("WarningRange_White");
            whiteCircle.transform.parent = mTransform;
            whiteCircle.transform.localPosition = Vector3.forward;
            // Scale is 2.6 per radius unit, so highWarningArea 10 gives 26. The radius already
            // includes the extra one.
            whiteCircle.GetComponent<tk2dSprite>().scale = new Vector3(highWarningArea * 2.6f, highWarningArea * 2.6f, 1f);
            whiteCircle.active = true;
            whiteCircle.GetComponent<WJ_TweenScaleEx>().Play();
        }

        if (lowWarningArea > 0)
        {
            redCircle = GetGameObject("WarningRange_Red");
            redCircle.transform.parent = mTransform;
            redCircle.transform.localPosition = Vector3.forward;
            redCircle.GetComponent<tk2dSprite>().scale = new Vector3(lowWarningArea * 2.6f, lowWarningArea * 2.6f, 1f);
            redCircle.active = true;
            redCircle.GetComponent<WJ_TweenScaleEx>().Play();
        }
    }
    #endregion

    #region 重写 MoveFinish
    public override void MoveFinish()
    {
        base.MoveFinish();

        // In battle mode and for Defense_02 the circles are left as they are.
        if (Map.IsBattleMode || GetType().ToString() == "Defense_02")
        {
            return;
        }

        if (whiteCircle != null)
        {
            whiteCircle.active = false;
        }

        if (redCircle != null)
        {
            redCircle.active = false;
        }
    }
    #endregion

    #region 重写 DestroyDelay
    protected override IEnumerator DestroyDelay()
    {
        // Overlays are moved to the building's parent before deactivation, because
        // Destroy(gameObject) also destroys its children.
        ResetLawns(true);
        isDestroy = true;
        if (moveArrow != null)
        {
            moveArrow.transform.parent = mTransform.parent;
            moveArrow.SetActiveRecursively(false);
        }
        if (lawn != null)
        {
            lawn.transform.parent = mTransform.parent;
            lawn.SetActiveRecursively(false);
        }
        if (lawn_red != null)
        {
            lawn_red.transform.parent = mTransform.parent;
            lawn_red.SetActiveRecursively(false);
        }
        if (whiteCircle != null)
        {
            whiteCircle.transform.parent = mTransform.parent;
            whiteCircle.SetActiveRecursively(false);
        }
        if (redCircle != null)
        {
            redCircle.transform.parent = mTransform.parent;
            redCircle.SetActiveRecursively(false);
        }
        // Waits 0.1 s before the building object itself is destroyed.
        yield return new WaitForSeconds(0.1f);

        Destroy(gameObject);
    }
    #endregion

    #region 按钮 “Boost”
    /// <summary>
    /// 按钮 “Boost”
    /// </summary>
    public override void Button_Boost()
    {
        // Logs the building's name only.
        Debug.Log("Line 115 ---< " + mTransform.name + " >--- | Button_Boost !");
    }
    #endregion

    #region 按钮 “Cancel”
    /// <summary>
    /// 按钮 “Cancel”
    /// </summary>
    public override void Button_Tools_Cancel()
    {
        Debug.Log("Line 119 ---< " + mTransform.name + " >--- | Button_Tools_Cancel !");
    }
    #endregion

    #region 按钮 Info
    /// <summary>
    /// 按钮 Info
    /// </summary>
    public override void Button_Info()
    {
    }
    #endregion

    #region 按钮 "Select"
	/// <summary>
    /// 按钮 "Select"
	/// </summary>
	public override void Button_SelectRaw()
    {
        Debug.Log("Line 135 ---< " + mTransform.name + " >--- | Button_SelectRaw !");
    }
    #endregion
    #endregion
}
