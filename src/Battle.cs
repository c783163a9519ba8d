/*
 * Runs one attack scene. It counts down a 30-second scouting period and then a 180-second attack,
 * turns accepted damage into a percentage and a star count, and keeps the resource labels current.
 * When the attack ends, ShowScoreMenu tallies the troops that were used, ShowLost freezes the
 * board and picks a BattleResult, and SubmitData either rewrites the local Barracks.txt or sends
 * removeObjectsFightReq followed by updateProgressRateFightReq or updatePVEReq through
 * Map.LogicConnection. SetVideoRecord logs each troop drop as text in a layout that PlayVideo
 * parses back, and Update replays those entries on a timeline. Init registers a UID for each
 * building (and for each boss defender), so RefreshDamage only counts objects that were present
 * when Init ran.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using LitJson;
using System.Linq;

/// <summary>
/// The static self field, set in Awake, is how the scene instance is reached, and it points at the
/// most recently awakened Battle. Scene changes all follow one pattern: block input with dontTouch,
/// set Map.NextScene and Map.M_BattleMode, then run CloudLoading.self.CloseDoor with preSceneName.
/// </summary>
public class Battle : MonoBehaviour
{
    [HideInInspector]
    public static Battle self;
    public GameObject dontTouch;
    public GameObject topLeftArea;
    public GameObject button_Next;
    public GameObject button_End;
    public GameObject panel;
    public GameObject panel_Score;
    public GameObject panel_Replay;
    public GameObject panel_Replay_End;
    public GameObject warningPanel;
    public GameObject quitTipsPanel;
    public GameObject dontTouch_Battle;
    public Transform soldiersParent;
    public string preSceneName = "Loading";    
    public UILabel label_Level;
    public UILabel label_Golds_Panel;
    public UILabel label_Elixirs_Panel;
    public UILabel label_Gems_Panel;
    public UILabel label_Cost;
    public UILabel label_Name;
    public UILabel label_Golds_Get;
    public UILabel label_Elixirs_Get;
    public UILabel label_Trophys_Get;
    public UILabel label_Trophys_Lost;
    public UILabel label_Time;
    public UILabel label_Title;
    public UILabel label_DamagePercent;
    public UISprite[] allStars;
    public GameObject mDamageRoot;
    public UILabel label_DamggePercent2;
    public UILabel label_Golds;
    public UILabel label_Elixirs;
    public UILabel label_Trophys;
    public UISprite equipIcon;
    public UISprite[] allStars_Score;
    public GameObject EquipRoot;
    public GameObject CupRoot;
    public UILabel equipName;
    public UILabel resultText;
    public UIFilledSprite gold_progress;
    public UIFilledSprite elixir_progress;

    public UILabel label_SpeedUp;
    public UILabel label_Time_Replay;
    public UILabel label_DamagePercent_Replay;
    public UISprite[] allStars_Replay;


    /// <summary>
    /// Holds the Soldier_Item entries that ShowResultByNetwork lays out on the score panel.
    /// </summary>
    private List<Soldier_Item> AllSoldiers = new List<Soldier_Item>();

    /// <summary>
    /// Holds the troop types actually used in the attack, filled once by ShowScoreMenu. Entry i
    /// lines up with soldiersCount[i].
    /// </summary>
    private List<AllSoldierNames> soldiersList = new List<AllSoldierNames>();
    private List<int> soldiersCount = new List<int>(); //部队每个类型的总数  

    /// <summary>
    /// Snapshot of soldiersCount taken in ShowLost. SubmitData later decrements soldiersCount while
    /// it matches barracks entries, so the score panel reads its counts from this copy.
    /// </summary>
    private List<int> tempSoldiersCount = new List<int>();      

    /// <summary>
    /// Sets the layout of the used-troop row: item n sits at x = originX + spaceX * n, so the third
    /// item shown lands at -420 + 90 * 2 = -240, with every item at y = -163.
    /// </summary>
    private int originX = -420;
    private int originY = -163;
    private int spaceX = 90;

    private int checkLevel; //随机场景ID

    /// <summary>
    /// Set by HideBtn_TutorialOperator. While it is true, the 3-minute timeout in Update stops the
    /// clock but shows no score menu.
    /// </summary>
    private bool isTutorialOperator = false; //教学判断

    /// <summary>
    /// tempList is scratch storage borrowed from Map.HideObjPools in GenericSoldierEx. The two
    /// transforms are the tutorial soldiers spawned there.
    /// </summary>
    private List<GameObject> tempList = null;
    private Transform tempSoldier0 = null;
    private Transform tempSoldier1 = null;

    /// <summary>
    /// Needs GenericSoldierEx to have run first, because both fields start null. Returns the first
    /// tutorial soldier while its object is active, otherwise the second.
    /// </summary>
    public Transform TutorialSoldierTrans
    {
        get
        {
            if (tempSoldier0.gameObject.active)
            {
                return tempSoldier0;
            }
            else
            {
                return tempSoldier1;
            }
        }
    }

    /// <summary>
    /// Maps each BattleLifeUID registered in Init to whether its damage has already been added.
    /// RefreshDamage flips an entry to true, so each object's damage counts only once.
    /// </summary>
    private Dictionary<string, bool> totalLifeDic = new Dictionary<string, bool>();

    /// <summary>
    /// totalBuildingLifes sums MaxLife over everything Init registered and is the denominator of
    /// the damage percentage. curDamage accumulates the damage that RefreshDamage has accepted.
    /// </summary>
    private int totalBuildingLifes = 0;
    private int curDamage = 0;

    private string userName = string.Empty;
    private string nextCost = string.Empty;
    /// <summary>
    /// Guards the second branch of ShowScoreMenu so the troop tally and ShowLost run at most once,
    /// even when both the timeout and a 100% hit call it.
    /// </summary>
    private bool isShowScoreMenu = false;
    /// <summary>
    /// Holds the last damage percentage. ShowLost uses it to decide win or loss, and SubmitData
    /// sends it to the server.
    /// </summary>
    private int percent = 0;

    /// <summary>
    /// Accumulates frame time for the scouting countdown. count is the number of whole seconds
    /// elapsed; both countdowns share it, and it is reset to 0 when one phase hands over to the
    /// next.
    /// </summary>
    private float curTime_LeaveTime = 0f;
    private int count = 0;

    //录像
    private float recordTime = 0;
    /// <summary>
    /// recordTime, declared just above, is the number of seconds into the attack and timestamps
    /// recorded drops. startReplayTime is the Time.time at which replay playback began, and the
    /// replay clock is measured from it.
    /// </summary>
    private float startReplayTime = 0;

    /// <summary>
    /// isStartAttack stays false until Update ends the scouting period. Until then, setting
    /// IsAttackTime to true resets the countdown and swaps the Next button for the damage display.
    /// </summary>
    private bool isAttackTime = false;
    private bool isStartAttack = false;
    private float curTime_AttackTime = 0f;
    public bool IsLeaveTime { get; set; }
    public bool IsAttackTime
    {
        get { return isAttackTime; }
        set
        {
            isAttackTime = value;
            // Only the first switch into attack time resets anything. Update assigns IsAttackTime
            // before it sets isStartAttack, so the normal hand-over from scouting also runs this
            // block once.
            if (isAttackTime && !isStartAttack)
            {
                IsLeaveTime = false;
                count = 0;
                label_DamagePercent.text = "0%";

                button_Next.SetActiveRecursively(false);
                mDamageRoot.SetActiveRecursively(true);
            }
        }
    }

    /// <summary>
    /// Loot gained in this battle. RefreshMoney adds these amounts onto the stored totals.
    /// </summary>
    public int GetGolds { get; set; }
    public int GetElixirs { get; set; }

    /// <summary>
    /// The player's stored resources, read from PlayerPrefs in Init. lostTotalGolds is gold already
    /// spent on attack costs through Button_Next, and it is subtracted from the displayed gold.
    /// </summary>
    private int totalGolds;
    private int totalElixirs;
    private int maxTotalGolds;
    private int maxTotalElixirs;
    private int totalGetGolds = 0;
    private int totalGetElixirs = 0;
    private int tempTotalGolds = 0;
    private int tempTotalElixirs = 0;
    private int lostTotalGolds = 0;
    /// <summary>
    /// The stars earned, set from the damage percent divided by 33 and sent to the server as
    /// warTotal.
    /// </summary>
    private int mStarNum;

    public int TotalGetGolds { get { return totalGetGolds; } set { totalGetGolds = value; } }
    public int TotalGetElixirs { get { return totalGetElixirs; } set { totalGetElixirs = value; } }

    public bool IsDontShowScoreMenu { get; set; }
    public bool IsPutDownSoldier { get; set; }

    //回放导入数据
    public List<ReplayStruct> ReplayDataList { get { return replayDataList; } }
    //已有数据
    public Dictionary<string, int> SoldierInfo { get { return soldierInfo; } set { soldierInfo = value; } }

    public int GetCollectGolds { get; set; }
    public int GetCollectElixirs { get; set; }
    public Dictionary<string, int> GetProductResourceList { get { return getProductResourceList; } set { getProductResourceList = value; } }

    /// <summary>
    /// Checks only the first entry of Map.TownList. ShowLost uses this to tell DestroyTown apart
    /// from Destroy50Percent.
    /// </summary>
    public bool IsTownExist { get { return Map.TownList[0].gameObject.active; } }

    /// <summary>
    /// True only when saves are not local and the mode is NetworkUser or Reveng. The conditional
    /// operator binds loosest, so the whole condition is evaluated before it is applied.
    /// </summary>
    public bool IsNeedRecord { get { return !Managers.self.IsSaveLocal && (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng) ? true : false; } }

    public BattleResult M_BattleResult { get; set; }

    public float ReplayTime { get { return curTime_Replay; } }
    
    private int totalGems = 0;

    public int TotalGems { get { return totalGems; } set { totalGems = value; } }

    /// <summary>
    /// Scratch output for TryGetValue in RefreshDamage, not a per-object flag.
    /// </summary>
    private bool isDead = false;
    private bool isReplay = false;
    private float curTime_Replay = 0f;
    /// <summary>
    /// isReplay_End marks the phase after the last recorded drop. curTime_End keeps counting until
    /// endTime_Replay so the battle can play out.
    /// </summary>
    private bool isReplay_End = false;
    private float curTime_End = 0f;

    /// <summary>
    /// Cycles through 1, 2 and 3 in Button_SpeedUp, which map to time scales 1, 2 and 4.
    /// </summary>
    private int speedFactor = 1;

    //总部落角色结束时间
    private float endTime_Replay = 179f;

    /// <summary>
    /// Holds the entries PlayVideo parsed, in recorded order, and replayDataLength is the count
    /// from the record's trailer. index_Replay feeds GetReplaySoldiersLevel, and curIndex_Replay is
    /// the next entry Update will spawn.
    /// </summary>
    private List<ReplayStruct> replayDataList = null;
    private int replayDataLength = 0;
    private int index_Replay;
    private int curIndex_Replay;

    /// <summary>
    /// Parallel lists rebuilt for each server message: element i of keyList, dataList and typeList
    /// describes one field, so all three must be appended together and in the same order.
    /// </summary>
    private List<string> keyList = new List<string>();
    private List<string> dataList = new List<string>();
    private List<SubmitDataType> typeList = new List<SubmitDataType>();
    /// <summary>
    /// soldierInfo maps keys of the form objectId_type to available counts, and SubmitData splits
    /// each key at its last underscore. lostSoldierInfo records how much was taken from each key.
    /// </summary>
    private Dictionary<string, int> soldierInfo = new Dictionary<string, int>();
    private Dictionary<string, int> lostSoldierInfo = new Dictionary<string, int>();
    /// <summary>
    /// Gets one "type_level_posIndex_time|" string per SetVideoRecord call.
    /// </summary>
    private List<string> recordDataList = new List<string>();
    /// <summary>
    /// Maps a key to an amount, sent to the server as resourceProduceReduce.
    /// </summary>
    private Dictionary<string, int> getProductResourceList = new Dictionary<string, int>();

    private void Awake()
    {
        // A later Battle overwrites this, so the static refers to the most recently awakened
        // instance.
        self = this;

        // A Level mode stored in PlayerPrefs hides Next and shows the damage display from the
        // start. Otherwise this only happens when the attack begins, through the IsAttackTime
        // setter.
        if (PlayerPrefs.GetString("Mode") == "Level")
        {
            button_Next.SetActiveRecursively(false);

            mDamageRoot.SetActiveRecursively(true);
        }

        checkLevel = PlayerPrefs.GetInt("CheckLevel");

        AllSoldiers = new List<Soldier_Item>();
        soldiersList = new List<AllSoldierNames>();
        soldiersCount = new List<int>();

        tempSoldiersCount = new List<int>();

        label_Time.text = WJ_Math.FormatTime(30);

        getProductResourceList.Clear();

        // Only Replay mode allocates replayDataList, which PlayVideo and Update rely on. In every
        // other mode the list stays null.
        if (Map.M_BattleMode == BattleMode.Replay)
        {
            replayDataList = new List<ReplayStruct>();
            panel.SetActiveRecursively(false);
            panel_Replay.SetActiveRecursively(true);
        }

        if (Map.M_BattleMode == BattleMode.Level)
        {
            topLeftArea.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Three independent clocks run here: the scouting countdown, the attack countdown and the
    /// replay timeline.
    /// </summary>
    private void Update()
    {
        if (IsLeaveTime)
        {
            curTime_LeaveTime += Time.deltaTime;
            // Ticks once per whole second. Subtracting 1 instead of zeroing keeps the leftover
            // fraction, so ticks do not drift late.
            if (curTime_LeaveTime >= 1f)
            {
                curTime_LeaveTime -= 1;

                count++;

                // count passes 30 on the 31st tick. Assigning through the IsAttackTime setter
                // resets count and hides Next; setting isStartAttack afterwards blocks any later
                // reset.
                if(count > 30)
                {
                    count = 0;
                    IsLeaveTime = false;
                    IsAttackTime = true;
                    isStartAttack = true;
                }
                label_Time.text = WJ_Math.FormatTime(30 - count);
            }
        }

        if (isAttackTime)
        {
            curTime_AttackTime += Time.deltaTime;
            // recordTime grows every frame rather than once per tick, so recorded drops get
            // fractional timestamps.
            recordTime  += Time.deltaTime;
            if (curTime_AttackTime >= 1f)
            {
                curTime_AttackTime -= 1;

                count++;

                // The attack stops after 181 ticks. In a tutorial battle no result is set and the
                // score menu does not appear.
                if(count > 180)
                {
                    count = 0;
                    isAttackTime = false;
                    if (!isTutorialOperator)
                    {
                        M_BattleResult = BattleResult.TimeOut3Min;
                        ShowScoreMenu();
                    }
                }

                // Replay uses its own timer label on the replay panel.
                if (Map.M_BattleMode == BattleMode.Replay)
                {
                    label_Time_Replay.text = WJ_Math.FormatTime(180 - count); 
                }
                else
                {
                    label_Time.text = WJ_Math.FormatTime(180 - count);
                }
            }
        }

        if (isReplay)
        {
            // Time.time is scaled by Time.timeScale, so Button_SpeedUp speeds up both the timeline
            // and the spawning.
            curTime_Replay = Time.time - startReplayTime;
            if (curTime_Replay >= endTime_Replay)
            {
                isReplay = false;
                curTime_Replay = 0f;

                ShowReplayMenu();
            }
            else if (curTime_Replay >= replayDataList[curIndex_Replay].time)
            {
                // At most one recorded drop spawns per frame, so entries that share a time come
                // out on consecutive frames. IsEnemy_ReplayMode is set before each spawn.
                Managers.self.IsEnemy_ReplayMode = true;
                Managers.self.GenericSoldiers_Replay((AllSoldierNames)replayDataList[curIndex_Replay].type, replayDataList[curIndex_Replay].posIndex);

                curIndex_Replay++;

                // Once every entry has spawned, the end phase takes over and continues from the
                // current elapsed time. The replay therefore still finishes when endTime_Replay is
                // reached.
                if (curIndex_Replay >= replayDataLength)
                {
                    isReplay = false;

                    isReplay_End = true;
                    curTime_End = curTime_Replay;
                    curTime_Replay = 0f;
                }
            }
        }

        if (isReplay_End)
        {
            // Uses Time.deltaTime, which the speed-up setting also scales.
            curTime_End += Time.deltaTime;

            if (curTime_End >= endTime_Replay)
            {
                isReplay_End = false;
                curTime_End = 0f;

                ShowReplayMenu();
            }
        }
    }

    /// <summary>
    /// Run Init only once per battle: totalLifeDic.Add throws on a UID that is already present, and
    /// totalBuildingLifes accumulates instead of resetting.
    /// </summary>
    public void Init()
    {
        if (Map.M_BattleMode == BattleMode.Level && TrackingManager.self != null)
        {
            // Reports the start of the level to tracking, using a level number of CheckLevel + 1.
            TrackingManager.self.PVE(PVEOPERATOR.Begin, PlayerPrefs.GetInt("CheckLevel", 0) + 1, "");
        }

        label_Level.text = PlayerPrefs.GetInt("UserLevel").ToString();

        int tempNum = 0;
        // Each building gets a fresh UID such as "BattleLife_1" or "BattleLife_2". In Boss mode
        // the defending army continues the same numbering, so with 12 buildings the first defender
        // becomes "BattleLife_13", and its MaxLife is added to the total as well.
        for (int i = 0; i != Map.BuildingList.Count; i++ )
        {
            totalBuildingLifes += Map.BuildingList[i].MaxLife;

            Map.BuildingList[i].BattleLifeUID = "BattleLife_" + (++tempNum);
            totalLifeDic.Add(Map.BuildingList[i].BattleLifeUID, false);
        }
        
        if (Map.M_LocalLevelWinMode == LocalLevelWinMode.Boss)
        {
            for (int i = 0; i != Map.AllDefenseArmyMan.Count; i++)
            {
                totalBuildingLifes += Map.AllDefenseArmyMan[i].MaxLife;

                Map.AllDefenseArmyMan[i].BattleLifeUID = "BattleLife_" + (++tempNum);
                totalLifeDic.Add(Map.AllDefenseArmyMan[i].BattleLifeUID, false);
            }
        }

        // The loot on offer is idle plus collectable amounts for each resource; RefreshMoney shows
        // it on the labels.
        totalGetGolds = Map.TotalIdleGolds + Map.TotalCanGetGolds;
        totalGetElixirs = Map.TotalIdleElixirs + Map.TotalCanGetElixirs;
        // Level battles show zero trophies gained and lost. Other modes take the numbers from
        // LogicConnection, and losses are shown negated.
        label_Trophys_Get.text = Map.M_BattleMode == BattleMode.Level ? "0" : Map.LogicConnection.SelfGetCups.ToString();
        label_Trophys_Lost.text = Map.M_BattleMode == BattleMode.Level ? "0" : (-Map.LogicConnection.SelfLostCups).ToString();

        totalGolds = PlayerPrefs.GetInt("TotalGolds");
        totalElixirs = PlayerPrefs.GetInt("TotalElixirs");
        maxTotalGolds = PlayerPrefs.GetInt("MaxTotalGolds");
        maxTotalElixirs = PlayerPrefs.GetInt("MaxTotalElixirs");
        lostTotalGolds = PlayerPrefs.GetInt("LostTotalGolds");

        userName = Map.PlayerName;

        totalGems = PlayerPrefs.GetInt("TotalGems");

        nextCost = PlayerPrefs.GetInt("AttackCost").ToString();

        GetGolds = 0;
        GetElixirs = 0;

        RefreshMoney();
    }

    /// <summary>
    /// Accepts damage only the first time a UID reports it. Example: with a total of 2000 and an
    /// accumulated 700, the percentage is 35, which gives 35 / 33 = 1 star; 66% gives 2 stars and
    /// 99% gives 3.
    /// </summary>
    public void RefreshDamage(int damage,string battleLifeUID)
    {
        // An unknown UID logs a warning and adds nothing. A known UID that is already marked true
        // returns silently.
        if (totalLifeDic.TryGetValue(battleLifeUID,out isDead))
        {
            if (!isDead)
            {
                totalLifeDic[battleLifeUID] = true;
            }
            else
            {
                return;
            }
        }
        else
        {
            Debug.LogWarning("Line 505 ---< " + gameObject.name + " >--- | RefreshDamage(int damage, string battleLifeUID) | Error : totalLifeDic not find battleLifeUID : "
                 + battleLifeUID);

            return;
        }

        curDamage += damage;
        // Divides as floats, then truncates toward zero, so 1999 out of 2000 shows 99%.
        int tempPercent = (int)((float)curDamage / (float)totalBuildingLifes * 100f);

        percent = tempPercent;

        if (Map.M_BattleMode == BattleMode.Replay)
        {
            label_DamagePercent_Replay.text = tempPercent + "%";

            // Reaching 100% ends the replay at once with three stars.
            if (tempPercent == 100)
            {
                mStarNum = 3;
                ShowReplayMenu();
            }

            tempPercent = tempPercent / 33;
            ShowStar_Replay(tempPercent);
        }
        else
        {
            label_DamagePercent.text = tempPercent + "%";

            // Reaching 100% ends the battle immediately through ShowScoreMenu. mStarNum is then
            // set again just below to 100 / 33 = 3, the same value.
            if (tempPercent == 100)
            {
                mStarNum = 3;
                ShowScoreMenu();
            }
            // Integer division turns the percent into stars: 0–32 gives 0, 33–65 gives 1, 66–98
            // gives 2 and 99–100 gives 3. Stars are only switched on, never back off.
            tempPercent = tempPercent / 33;
            mStarNum = tempPercent;
            ShowStar(tempPercent);
            ShowStar_Score(tempPercent);
        }
    }

    public void RefreshMoney()
    {
        // Example: 5000 gold stored, 1200 looted, 200 spent on attacks and a cap of 5500 gives
        // 6000, which is capped to 5500. That value is shown red using NGUI colour markup, and the
        // fill bar is full. Elixirs are capped the same way but have nothing spent to subtract.
        tempTotalGolds = totalGolds + GetGolds - lostTotalGolds;
        tempTotalGolds = tempTotalGolds > maxTotalGolds ? maxTotalGolds : tempTotalGolds;
        tempTotalElixirs = totalElixirs + GetElixirs;
        tempTotalElixirs = tempTotalElixirs > maxTotalElixirs ? maxTotalElixirs : tempTotalElixirs;

        label_Golds_Panel.text = tempTotalGolds == maxTotalGolds ? "[ff0000]" + tempTotalGolds.ToString() + "[-]" : tempTotalGolds.ToString();
        label_Elixirs_Panel.text = tempTotalElixirs == maxTotalElixirs ? "[ff0000]" + tempTotalElixirs.ToString() + "[-]" : tempTotalElixirs.ToString();
        label_Gems_Panel.text = totalGems.ToString();
        label_Name.text = userName;
        label_Cost.text = nextCost;
        label_Golds_Get.text = totalGetGolds.ToString();
        label_Elixirs_Get.text = totalGetElixirs.ToString();

        gold_progress.fillAmount = (float)(tempTotalGolds) / (float)(maxTotalGolds);
        elixir_progress.fillAmount = (float)(tempTotalElixirs) / (float)(maxTotalElixirs);
    }

    //主教学阶段的赛后界面
    public void HideBtn_TutorialOperator()
    {
        // Besides hiding both buttons, this flag makes the 3-minute timeout in Update stop without
        // showing the score menu.
        isTutorialOperator = true; //教学战斗标识

        button_Next.SetActiveRecursively(false);
        button_End.SetActiveRecursively(false);
    }

    private void ShowStar(int index)
    {
        // Clamping to the array length keeps a large star count from running past the sprites.
        index = index > allStars.Length ? allStars.Length : index;
        for(int i = 0;i != index;i++)
        {
            allStars[i].spriteName = "star_02";
        }
    }

    private void ShowStar_Score(int index)
    {
        // Each score slot has its own sprite name, and a slot turns on once the star count exceeds
        // its index.
        if (index > 0)
            allStars_Score[0].spriteName = "jiesuan05";
        if (index > 1)
            allStars_Score[1].spriteName = "jiesuan03";
        if (index > 2)
            allStars_Score[2].spriteName = "jiesuan07";
    }


    public void Button_End()
    {
        // While the attack is running, this asks for confirmation instead of leaving. Confirming
        // goes through Button_Ok_QuitTips to ShowScoreMenu.
        if (IsAttackTime)
        {
            ShowQuitTipsPanel();
            return;
        }

        dontTouch.active = true;
        Map.NextScene = "MainLogic";
        Map.M_BattleMode = BattleMode.None;
        PlayerPrefs.SetString("ShowLoading", "No");

        // Without CloudLoading the scene does not change, and dontTouch stays active.
        if (CloudLoading.self == null)
        {
            Debug.LogWarning("Line 174 ---< " + gameObject.name + " >--- | Error : CloudLoading.self == null !");
            return;
        }

        // Only this exit sets the Refresh flag before loading.
        PlayerPrefs.SetString("Refresh", "Y");
        StartCoroutine(CloudLoading.self.CloseDoor(preSceneName));
    }

    /// <summary>
    /// 显示退出战斗提示
    /// </summary>
    private void ShowQuitTipsPanel()
    {
        quitTipsPanel.SetActiveRecursively(true);
    }

    /// <summary>
    /// 退出战斗提示-确定
    /// </summary>
    private void Button_Ok_QuitTips()
    {
        quitTipsPanel.SetActiveRecursively(false);

        ShowScoreMenu();
    }

    /// <summary>
    /// 退出战斗提示-返回
    /// </summary>
    private void Button_Cancel_QuitTips()
    {
        quitTipsPanel.SetActiveRecursively(false);
    }

    private void Button_Next()
    {
        // Checks the attack cost against stored gold minus what earlier Next presses already
        // spent. On success the cost is added to LostTotalGolds, which the next Battle's Init
        // reads back.
        int attackCost = PlayerPrefs.GetInt("AttackCost");
        int money = totalGolds - lostTotalGolds;
        if (attackCost > money)
        {
            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes13, Color.red);
            return;
        }
        PlayerPrefs.SetInt("LostTotalGolds", PlayerPrefs.GetInt("LostTotalGolds") + attackCost);

        dontTouch.active = true;

        if (Managers.self.IsSaveLocal)
        {
            // Random.Range with ints excludes its maximum, so this picks 5 to 8 and redraws until
            // the value differs from checkLevel. If checkLevel lies outside that range, the first
            // draw is kept.
            int tempLevel = 0;
            while (true)
            {
                tempLevel = UnityEngine.Random.Range(5, 9);
                if (tempLevel != checkLevel)
                {
                    break;
                }
            }
            PlayerPrefs.SetInt("CheckLevel", tempLevel);
        }

        // Reloads the Battle scene as NetworkUser, whatever the current mode is.
        Map.NextScene = "Battle";
        PlayerPrefs.SetString("ShowLoading", "No");
        Map.M_BattleMode = BattleMode.NetworkUser;

        if (CloudLoading.self == null)
        {
            Debug.LogWarning("Line 195 ---< " + gameObject.name + " >--- | Error : CloudLoading.self == null !");
            return;
        }

        StartCoroutine(CloudLoading.self.CloseDoor(preSceneName));
    }

    public void ShowScoreMenu() 
    {
        // If no soldier was placed, the battle is abandoned straight back to MainLogic with no
        // results. Otherwise the results path runs once: refresh money, stop the attack clock,
        // tally used troops, then ShowLost.
        if (!IsPutDownSoldier)
        {
            IsPutDownSoldier = false;

            dontTouch.active = true;

            Map.NextScene = "MainLogic";
            Map.M_BattleMode = BattleMode.None;
            PlayerPrefs.SetString("ShowLoading", "No");

            if (CloudLoading.self == null)
            {
                Debug.LogWarning("Line 485 ---< " + gameObject.name + " >--- | Error : CloudLoading.self == null !");
                return;
            }

            StartCoroutine(CloudLoading.self.CloseDoor(preSceneName));
        }
        else
        {
            if (isShowScoreMenu) return; 
            isShowScoreMenu = true;

            RefreshMoney();

            // Writes the backing field directly, so the setter's reset logic does not run.
            isAttackTime = false;          

            // If SoldierPanel is missing, isShowScoreMenu stays true, so later calls do nothing
            // and ShowLost never runs.
            if (SoldierPanel.self == null)
            {
                Debug.Log("Line 236 ---< " + gameObject.name + " >--- | Warning : SoldierPanel.self == null !");
                return;
            }
            
            int temp = 0;
            for(int i = 0; i != SoldierPanel.self.soldiersCount.Count; i++)
            {
                // In Level Boss battles, panel entries whose id is at or below Soldiers_101 by
                // enum value are left out of the tally.
                if (Map.M_BattleMode == BattleMode.Level && Map.M_LocalLevelWinMode == LocalLevelWinMode.Boss && SoldierPanel.self.soldiersList[i].id <= AllSoldierNames.Soldiers_101)
                    continue;

                // The used count is the starting count minus the remaining count, for example 10 −
                // 4 = 6. Only positive results are added, which keeps soldiersList and
                // soldiersCount aligned.
                temp = SoldierPanel.self.soldiersCount[i] - SoldierPanel.self.curSoldiersCount[i];
                if (temp > 0)
                {
                    soldiersList.Add(SoldierPanel.self.soldiersList[i].id);
                    soldiersCount.Add(temp);
                }
            }

            ShowLost();
        }
    }

    private void ShowLost() 
    {
        dontTouch.active = true;

        // Switching defenses off, marking buildings and walls as gone, sending living defenders
        // back and stopping living attackers freezes the board once the result is decided.
        for(int i = 0; i != Map.DefenseBuildingList.Count; i++)
        {
            (Map.DefenseBuildingList[i] as DefenseBuilding).IsDefense = false;
        }

        for(int i = 0; i != Map.BuildingList.Count; i++)
        {
            Map.BuildingList[i].IsExist = false;
        }

        for(int i = 0; i != Map.WallsList.Count; i++)
        {
            Map.WallsList[i].IsExist = false;
        }

        for(int i = 0; i != Map.AllDefenseArmyMan.Count; i++)
        {
            if (!Map.AllDefenseArmyMan[i].IsDead)
                Map.AllDefenseArmyMan[i].M_SoldierStatus = SoldierStatus.GoBack;
        }

        for(int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
        {
            if (!Map.AllEnemyArmyMan[i].IsDead)
            {
                Map.AllEnemyArmyMan[i].Stop();
            }
        }

        dontTouch_Battle.SetActiveRecursively(true);

        label_DamggePercent2.text = label_DamagePercent.text;
        label_Golds.text = GetGolds.ToString();
        // The loot totals are also stored in PlayerPrefs under GetTotalGolds and GetTotalElixirs.
        PlayerPrefs.SetInt("GetTotalGolds", GetGolds);
        label_Elixirs.text = GetElixirs.ToString();
        PlayerPrefs.SetInt("GetTotalElixirs", GetElixirs);

        // && binds tighter than ||, so the battle is won at 50% damage or more, or in
        // BossAndDestroyAllBuilding mode once the town is gone.
        if (percent >= 50 || Map.M_LocalLevelWinMode == LocalLevelWinMode.BossAndDestroyAllBuilding && !IsTownExist)
        {
            if (Map.M_BattleMode == BattleMode.Level && TrackingManager.self != null)
            {
                TrackingManager.self.PVE(PVEOPERATOR.Win, PlayerPrefs.GetInt("CheckLevel") + 1, percent >= 50 ? "Damage : " + percent + "%" : "Town exist");
            }

            resultText.text = LanguageSetting.GetLanguageText(TextID.UI10018);
            resultText.color = Color.yellow;

            MusicManagers.self.Stop();
            MusicManagers.self.PlayBattleWin();

            // In Boss mode a win counts as BossDead only if every defending army unit is dead;
            // otherwise it is reported as TimeOut3Min.
            if (Map.M_LocalLevelWinMode == LocalLevelWinMode.Boss)
            {
                bool isTrueBoss = true;
                for (int i = 0; i != Map.AllDefenseArmyMan.Count; i++)
                {
                    if (!Map.AllDefenseArmyMan[i].IsDead)
                    {
                        isTrueBoss = false;
                        break;
                    }
                }
                M_BattleResult = isTrueBoss ? BattleResult.BossDead : BattleResult.TimeOut3Min;
            }
            else
            {
                // In other modes a win is DestroyTown when the town is gone and Destroy50Percent
                // otherwise. Every loss is reported as SelfNoSoldier.
                M_BattleResult = !IsTownExist ? BattleResult.DestroyTown : BattleResult.Destroy50Percent;
            }
        }
        else
        {
            resultText.text = LanguageSetting.GetLanguageText(TextID.UI10017);
            resultText.color = Color.gray;

            if (Map.M_BattleMode == BattleMode.Level && TrackingManager.self != null)
            {
                TrackingManager.self.PVE(PVEOPERATOR.Failed, PlayerPrefs.GetInt("CheckLevel") + 1, "Damage : " + percent + "%");
            }

            M_BattleResult = BattleResult.SelfNoSoldier;
        }
        
        // This copy must be taken before SubmitData runs, because SubmitData drives soldiersCount
        // down while matching entries.
        for(int i = 0; i != soldiersCount.Count; i++)
        {
            tempSoldiersCount.Add(soldiersCount[i]);
        }

        // The attack tutorial step takes its rewards from local config and skips SubmitData, so
        // dontTouch is not cleared on that path.
        if (Map.M_TutorialStep == TutorialStep.Attack && DotaTutorial.self != null)
        {
            StartCoroutine(TutorialFinishByModeAttack());
        }
        else
        {
            StartCoroutine(SubmitData());
        }
    }

    /// <summary>
    /// 写入部队回放数据
    /// </summary>
    /// <param name="type"></param>
    /// <param name="level"></param>
    /// <param name="posIndex"></param>
    public void SetVideoRecord(int type, int level, int posIndex)
    {
        // Example: type 4, level 2 and cell 310 at 12.5 seconds gives "4_2_310_12.500|". PlayVideo
        // parses exactly this layout.
        recordDataList.Add(type + "_" + level + "_" + posIndex + "_" + recordTime.ToString("f3") + "|");
    }

    public void ShowResultByNetwork(int trophys)
    {
        panel.SetActiveRecursively(false);
        dontTouch_Battle.SetActiveRecursively(false);
        panel_Score.SetActiveRecursively(true);

        // A positive trophy count gets an explicit plus sign: 12 shows "+12", while -8 and 0 show
        // as they are.
        label_Trophys.text = trophys > 0 ? "+" + trophys : trophys.ToString();
        EquipRoot.SetActiveRecursively(false);

        // Entry i takes pool object i, so the pool needs at least as many objects as soldiersList
        // has entries, or nothing is laid out.
        if (Idle_SoldierPools.self.soldierObjPools.Count < soldiersList.Count)
        {
            Debug.LogWarning("Line 20 ---< " + gameObject.name + " >--- | Idle_SoldierPools.self.soldierObjPools.Count < soldiersList.Length !");
            return;
        }

        ArmyMan tempArmyMan = null;

        int count = 0;
        for (int i = 0; i != soldiersList.Count; i++)
        {
            // Entries at or above Soldiers_102 are matched against Map.AllEnemyHero by MType equal
            // to the enum name, and one is shown only if that hero is dead.
            if (soldiersList[i] >= AllSoldierNames.Soldiers_102)
            {
                for(int index = 0; index != Map.AllEnemyHero.Count; index++)
                {
                    if (Map.AllEnemyHero[index].MType == soldiersList[i].ToString())
                    {
                        tempArmyMan = Map.AllEnemyHero[index] as ArmyMan;
                        break;
                    }
                }

                if (!tempArmyMan.IsDead)
                    continue;
            }

            GameObject obj = Idle_SoldierPools.self.soldierObjPools[i];
            obj.transform.parent = soldiersParent;
            obj.name = "Soldier_" + i;
            // count advances only for shown items, so skipped entries leave no gap: the first
            // shown item sits at x -420 and the second at -330.
            obj.transform.localPosition = new Vector3(originX + spaceX * count, originY, -1);
            obj.SetActiveRecursively(true);

            Soldier_Item item = obj.GetComponent<Soldier_Item>();
            item.mIcon.icon.spriteName = "Icon_" + soldiersList[i].ToString();
            item.mIcon.icon.MakePixelPerfect();
            // Reads the snapshot counts, because SubmitData has reduced soldiersCount by this
            // point.
            item.label_Count.text = "x" + tempSoldiersCount[i].ToString();
            item.label_CoolTime.gameObject.active = false;
            item.coolSprite.gameObject.active = false;
            item.M_SoldierNames = soldiersList[i];
            item.CancelCheck();
            item.CancelLocked();
            
            AllSoldiers.Add(item);

            count++;
        }
    }

    //教学战斗获得的战利品
    public void ShowResultByNetwork(LocalLevelGets mLocalLevelGets)
    {
        // Uses the same layout as the trophy version, with trophies fixed at zero and golds and
        // elixirs taken from mLocalLevelGets.
        panel.SetActiveRecursively(false);
        dontTouch_Battle.SetActiveRecursively(false);
        panel_Score.SetActiveRecursively(true);

        label_Trophys.text = "0";
        label_Golds.text = mLocalLevelGets.golds.ToString();
        label_Elixirs.text = mLocalLevelGets.elixirs.ToString();

        // Equipment is shown when equipInfo is neither empty nor "None": the icon uses equipInfo
        // as its sprite name, and the name comes from its Config JSON as name_ch or name_en
        // depending on language. If the config is empty, the method returns before the troop row
        // is laid out.
        if (!mLocalLevelGets.equipInfo.Equals(string.Empty) && !mLocalLevelGets.equipInfo.Equals("None"))
        {
            equipIcon.spriteName = mLocalLevelGets.equipInfo;

            string data = Config.GetString(mLocalLevelGets.equipInfo);

            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            JsonData jd = JsonMapper.ToObject<JsonData>(data);
            equipName.text = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)jd["name_ch"] : (string)jd["name_en"];

            CupRoot.SetActiveRecursively(false);
        }
        else
        {
            EquipRoot.SetActiveRecursively(false);
        }

        if (Idle_SoldierPools.self.soldierObjPools.Count < soldiersList.Count)
        {
            Debug.LogWarning("Line 20 ---< " + gameObject.name + " >--- | Idle_SoldierPools.self.soldierObjPools.Count < soldiersList.Length !");
            return;
        }

        ArmyMan tempArmyMan = null;

        int count = 0;
        for (int i = 0; i != soldiersList.Count; i++)
        {
            if (soldiersList[i] >= AllSoldierNames.Soldiers_102)
            {
                for (int index = 0; index != Map.AllEnemyHero.Count; index++)
                {
                    if (Map.AllEnemyHero[index].MType == soldiersList[i].ToString())
                    {
                        tempArmyMan = Map.AllEnemyHero[index] as ArmyMan;
                        break;
                    }
                }

                if (!tempArmyMan.IsDead)
                    continue;
            }

            GameObject obj = Idle_SoldierPools.self.soldierObjPools[i];
            obj.transform.parent = soldiersParent;
            obj.name = "Soldier_" + i;
            obj.transform.localPosition = new Vector3(originX + spaceX * count, originY, -1);
            obj.SetActiveRecursively(true);

            Soldier_Item item = obj.GetComponent<Soldier_Item>();
            item.mIcon.icon.spriteName = "Icon_" + soldiersList[i].ToString();
            item.mIcon.icon.MakePixelPerfect();
            item.label_Count.text = "x" + tempSoldiersCount[i].ToString();
            item.label_CoolTime.gameObject.active = false;
            item.coolSprite.gameObject.active = false;
            item.M_SoldierNames = soldiersList[i];
            item.CancelCheck();
            item.CancelLocked();

            AllSoldiers.Add(item);

            count++;
        }
    }

    private IEnumerator SubmitData()
    {
        // There are three paths: local saves edit Barracks.txt, NetworkUser and Reveng send two
        // fight messages, and Level sends a removal message followed by updatePVEReq. Other modes
        // go straight to clearing dontTouch.
        if (Managers.self.IsSaveLocal)
        {
            // Desktop uses dataPath and mobile uses persistentDataPath; TutorialFinishByModeAttack
            // makes the same choice.
            string filePath = Application.dataPath;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                filePath = Application.persistentDataPath;
            }

            List<string> lineReads = new List<string>();
            string line = string.Empty;
            using (StreamReader sr = File.OpenText(filePath + "/Barracks.txt"))
            {
                // Blank lines are dropped on read, so the rewrite compacts the file.
                while ((line = sr.ReadLine()) != null)
                {
                    if (line != string.Empty)
                    {
                        lineReads.Add(line);
                    }
                }
            }

            yield return null;

            int type = 0;

            int tempCount = 0;

            // Each used troop of a non-hero type marks one line whose JSON type matches it as
            // "delete", scanning from the top and skipping lines already marked. Example: three
            // type-4 troops remove the first three type-4 lines. The outer loop bound is saved in
            // tempCount, so decrementing soldiersCount does not shorten it.
            for (int i = 0; i < soldiersCount.Count; i++)
            {
                if (soldiersList[i] == AllSoldierNames.Soldiers_100 || soldiersList[i] == AllSoldierNames.Soldiers_101 || soldiersList[i] == AllSoldierNames.Soldiers_102)
                {
                    continue;
                }

                tempCount = soldiersCount[i];

                for (int times = 0; times < tempCount; times++)
                {
                    for (int j = 0; j < lineReads.Count; j++)
                    {
                        if (lineReads[j] == "delete")
                        {
                            continue;
                        }
                        JsonData jd = JsonMapper.ToObject<JsonData>(lineReads[j]);
                        type = (int)jd["type"];
                        if (type == (int)soldiersList[i] && soldiersCount[i] > 0)
                        {
                            lineReads[j] = "delete";
                            soldiersCount[i]--;
                            break;
                        }
                    }
                }
            }

            yield return null;

            // Rewrites the file without the marked lines. The coroutine yields every 50 written
            // lines, including the first, and the writer stays open across those yields.
            using (StreamWriter sw = new StreamWriter(filePath + "/Barracks.txt"))
            {
                for (int i = 0; i != lineReads.Count; i++)
                {
                    if (lineReads[i] == "delete")
                    {
                        continue;
                    }

                    sw.WriteLine(lineReads[i]);

                    if (i % 50 == 0)
                    {
                        yield return null;
                    }
                }
            }
        }
        else if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng)
        {
            keyList.Clear();
            dataList.Clear();
            typeList.Clear();
            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.String);
            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.String);
            keyList.Add("attackedUserName");
            dataList.Add(Map.LogicConnection.EnemyUserName);
            typeList.Add(SubmitDataType.String);
            keyList.Add("removeDonateSoldierObjects");
            dataList.Add(string.Empty);
            typeList.Add(SubmitDataType.String);

            // Counts Defense_06 pitfalls that no longer exist; three gone produces
            // "Defense_06_1:3", and any trailing comma is trimmed.
            int defense_06_count = 0;
            for(int i = 0; i != Map.PitfallList.Count; i++)
            {
                if (!Map.PitfallList[i].IsExist)
                {
                    if (Map.PitfallList[i].MType == AllBuildingName.Defense_06)
                    {
                        defense_06_count++;
                    }
                }
            }

            string removeDefenseObjects = string.Empty;
            if (defense_06_count > 0)
            {
                removeDefenseObjects += "Defense_06_1:" + defense_06_count + ",";
            }

            if (removeDefenseObjects != string.Empty && removeDefenseObjects[removeDefenseObjects.Length - 1] == ',')
            {
                removeDefenseObjects = removeDefenseObjects.Remove(removeDefenseObjects.Length - 1);
            }
            keyList.Add("removeDefenseObjects");
            dataList.Add(removeDefenseObjects);
            typeList.Add(SubmitDataType.String);

            int tempSoldierType = 0;
            List<int> soldiersTypeList = new List<int>();
            List<int> soldiersCountList = new List<int>();
            List<int> soldiersLevelList = new List<int>();
            // Hero types 100, 101 and 102 are reported as one each at their hero level. Other
            // types are taken from soldierInfo entries of the same type in key order. Example:
            // {"a7_3":4, "b2_3":5} with 6 used takes 4, then 2, leaving lostSoldierInfo {"a7_3":4,
            // "b2_3":2}.
            for (int i = 0; i < soldiersCount.Count; i++)
            {
                if (soldiersList[i] == AllSoldierNames.Soldiers_100 || soldiersList[i] == AllSoldierNames.Soldiers_101 || soldiersList[i] == AllSoldierNames.Soldiers_102)
                {
                    soldiersTypeList.Add((int)soldiersList[i]);
                    soldiersCountList.Add(1);
                    soldiersLevelList.Add(Managers.self.GetHeroLevel(soldiersList[i].ToString()));
                }
                else
                {
                    List<string> tempKeys = new List<string>(soldierInfo.Keys);
                    for (int j = 0; j != soldierInfo.Count; j++)
                    {
                        tempSoldierType = int.Parse(tempKeys[j].Substring(tempKeys[j].LastIndexOf('_') + 1));
                        if (tempSoldierType == (int)soldiersList[i])
                        {
                            if (soldierInfo[tempKeys[j]] >= soldiersCount[i])
                            {
                                soldierInfo[tempKeys[j]] -= soldiersCount[i]; 
                                lostSoldierInfo.Add(tempKeys[j], soldiersCount[i]);
                                soldiersCount[i] = 0;
                                break;
                            }
                            else
                            {
                                soldiersCount[i] -= soldierInfo[tempKeys[j]];
                                lostSoldierInfo.Add(tempKeys[j], soldierInfo[tempKeys[j]]);
                                soldierInfo[tempKeys[j]] = 0;
                            }
                        }
                    }
                }
            }

            string removeSoldierObjects = string.Empty;
            string objectId = string.Empty;
            string type = string.Empty;
            // Each lost entry becomes "type:count:objectId", so the example above gives
            // "3:4:a7,3:2:b2" once the last comma is trimmed. Each entry is also added to the
            // summary lists at level 1.
            foreach (string key in lostSoldierInfo.Keys)
            {
                objectId = key.Substring(0, key.LastIndexOf('_'));
                type = key.Substring(key.LastIndexOf('_') + 1);
                removeSoldierObjects += type + ":" + lostSoldierInfo[key] + ":" + objectId + ",";

                soldiersTypeList.Add(int.Parse(type));
                soldiersCountList.Add(lostSoldierInfo[key]);
                soldiersLevelList.Add(1);
            }

            if (removeSoldierObjects != string.Empty)
            {
                removeSoldierObjects = removeSoldierObjects.Remove(removeSoldierObjects.Length - 1);
            }
            
            keyList.Add("removeSoldierObjects");
            dataList.Add(removeSoldierObjects);
            typeList.Add(SubmitDataType.String);
            // The first message goes out, and the coroutine yields a frame before the shared lists
            // are cleared for the second.
            Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "removeObjectsFightReq");

            yield return null;

            keyList.Clear();
            dataList.Clear();
            typeList.Clear();
            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.String);
            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.String);
            keyList.Add("attackedUserName");
            dataList.Add(Map.M_BattleMode == BattleMode.Level ? string.Empty : Map.LogicConnection.EnemyUserName);
            typeList.Add(SubmitDataType.String);
            keyList.Add("finishedMessage");
            dataList.Add(((int)M_BattleResult).ToString());
            typeList.Add(SubmitDataType.Integer);
            keyList.Add("cityPercent");
            dataList.Add(percent.ToString());
            typeList.Add(SubmitDataType.Integer);
            keyList.Add("selfGetGold");
            dataList.Add(GetCollectGolds.ToString());
            typeList.Add(SubmitDataType.Integer);
            keyList.Add("selfGetElixir");
            dataList.Add(GetCollectElixirs.ToString());
            typeList.Add(SubmitDataType.Integer);

            List<string> tempKeysList = new List<string>();
            foreach (string key in getProductResourceList.Keys)
            {
                tempKeysList.Add(key);
            }
            string getProductData = string.Empty;
            for (int i = 0; i != tempKeysList.Count; i++)
            {
                // Each pair is written as "key:amount,", and the final comma is kept.
                getProductData += tempKeysList[i] + ":" + getProductResourceList[tempKeysList[i]] + ",";
            }
            keyList.Add("resourceProduceReduce");
            dataList.Add(getProductData);
            typeList.Add(SubmitDataType.String);

            string soldierData = string.Empty;
            Dictionary<int, int> tempTypeDictionary = new Dictionary<int, int>(); //回放使用
            Dictionary<int, int> tempSoldiersLevelList = new Dictionary<int, int>(); //回放使用 士兵等级的最大值 
            int tempValue = 0;
            // Merges entries by type, summing counts and keeping the first level seen. Example:
            // types 100, 3, 3 with counts 1, 4, 2 and levels 5, 1, 1 give "100_1.5|" and "3_6.1|",
            // followed by ">2".
            for (int i = 0; i != soldiersTypeList.Count; i++)
            {
                if (tempTypeDictionary.TryGetValue(soldiersTypeList[i],out tempValue))
                {
                    tempTypeDictionary[soldiersTypeList[i]] = tempValue + soldiersCountList[i];
                }
                else
                {
                    tempTypeDictionary.Add(soldiersTypeList[i], soldiersCountList[i]);
                    tempSoldiersLevelList.Add(soldiersTypeList[i], soldiersLevelList[i]);
                }
            }
            foreach (int key in tempTypeDictionary.Keys)
            {
                soldierData += key + "_" + tempTypeDictionary[key] + "." + tempSoldiersLevelList[key] + "|";
            }

            // With no troops the field is sent empty instead of ">0".
            if (tempTypeDictionary.Count > 0)
            {
                soldierData += ">" + tempTypeDictionary.Count;
            }
            else
            {
                soldierData = string.Empty;
            }
            keyList.Add("data");
            dataList.Add(soldierData);
            typeList.Add(SubmitDataType.String);
            // Appends "<" + total seconds + ">" + drop count after the records, so two drops over
            // 95.2 seconds end with "<95.200>2". This is the trailer PlayVideo reads; the literal
            // "null" is sent when nothing was recorded.
            string recordData = recordDataList.Count > 0 ? string.Concat(recordDataList.ToArray()) + "<" + recordTime.ToString("f3") + ">" + recordDataList.Count : "null";
            keyList.Add("recordData");
            dataList.Add(recordData);
            typeList.Add(SubmitDataType.String);

            string heroReduces = string.Empty;
            // heroReduces lists the UIDs of dead enemy heroes, and fightingHeroes lists every
            // enemy hero. Both keep a trailing comma.
            for (int i = 0; i != Map.AllEnemyHero.Count; i++)
            {
                if (Map.AllEnemyHero[i].IsDead)
                {
                    heroReduces += Map.AllEnemyHero[i].UID + ",";
                }
            }
            keyList.Add("heroReduces");
            dataList.Add(heroReduces);
            typeList.Add(SubmitDataType.String);

            string fightingHeroes = string.Empty;
            for (int i = 0; i != Map.AllEnemyHero.Count; i++)
            {
                fightingHeroes += Map.AllEnemyHero[i].UID + ",";
            }
            keyList.Add("fightingHeroes");
            dataList.Add(fightingHeroes);
            typeList.Add(SubmitDataType.String);

            keyList.Add("warTotal");
            dataList.Add(mStarNum.ToString());
            typeList.Add(SubmitDataType.Integer);

            Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "updateProgressRateFightReq");
        }
        else if (Map.M_BattleMode == BattleMode.Level)
        {
            // Performs the same troop removal as the network path, but sends empty donate and
            // defense lists and leaves hero types out entirely.
            keyList.Clear();
            dataList.Clear();
            typeList.Clear();
            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.String);
            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.String);
            keyList.Add("attackedUserName");
            dataList.Add(string.Empty);
            typeList.Add(SubmitDataType.String);
            keyList.Add("removeDonateSoldierObjects");
            dataList.Add(string.Empty);
            typeList.Add(SubmitDataType.String);
            keyList.Add("removeDefenseObjects");
            dataList.Add(string.Empty);
            typeList.Add(SubmitDataType.String);

            int tempSoldierType = 0;
            for (int i = 0; i < soldiersCount.Count; i++)
            {
                if (soldiersList[i] == AllSoldierNames.Soldiers_100 || soldiersList[i] == AllSoldierNames.Soldiers_101 || soldiersList[i] == AllSoldierNames.Soldiers_102)
                {
                    continue;
                }

                List<string> tempKeys = new List<string>(soldierInfo.Keys);
                for (int j = 0; j != soldierInfo.Count; j++)
                {
                    tempSoldierType = int.Parse(tempKeys[j].Substring(tempKeys[j].LastIndexOf('_') + 1));
                    if (tempSoldierType == (int)soldiersList[i])
                    {
                        if (soldierInfo[tempKeys[j]] >= soldiersCount[i])
                        {
                            soldierInfo[tempKeys[j]] -= soldiersCount[i]; 
                            lostSoldierInfo.Add(tempKeys[j], soldiersCount[i]);
                            soldiersCount[i] = 0;
                            break;
                        }
                        else
                        {
                            soldiersCount[i] -= soldierInfo[tempKeys[j]];
                            lostSoldierInfo.Add(tempKeys[j], soldierInfo[tempKeys[j]]);
                            soldierInfo[tempKeys[j]] = 0;
                        }
                    }
                }
            }

            string removeSoldierObjects = string.Empty;
            string objectId = string.Empty;
            string type = string.Empty;
            foreach (string key in lostSoldierInfo.Keys)
            {
                objectId = key.Substring(0, key.LastIndexOf('_'));
                type = key.Substring(key.LastIndexOf('_') + 1);
                removeSoldierObjects += type + ":" + lostSoldierInfo[key] + ":" + objectId+ ",";
            }

            if (removeSoldierObjects != string.Empty)
            {
                removeSoldierObjects = removeSoldierObjects.Remove(removeSoldierObjects.Length - 1);
            }
            keyList.Add("removeSoldierObjects");
            dataList.Add(removeSoldierObjects);
            typeList.Add(SubmitDataType.String);
            Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "removeObjectsFightReq");


            yield return null;

            keyList.Clear();
            dataList.Clear();
            typeList.Clear();

            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.String);
            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.String);
            // The second message identifies the level by Map.LocalLevelName and Map.GUID, and
            // joins the player's hero uids with colons, including a trailing colon.
            keyList.Add("smallId");
            dataList.Add(Map.LocalLevelName);
            typeList.Add(SubmitDataType.String);
            keyList.Add("percent");
            dataList.Add(percent.ToString());
            typeList.Add(SubmitDataType.Integer);
            keyList.Add("finishedMessage");
            dataList.Add(((int)M_BattleResult).ToString());
            typeList.Add(SubmitDataType.Integer);
            keyList.Add("uid");
            dataList.Add(Map.GUID);
            typeList.Add(SubmitDataType.String);
            string heroesId = string.Empty;
            for (int i = 0; i != FightHeroManagers.AllSelfHeroList.Count; i++)
            {
                heroesId += FightHeroManagers.AllSelfHeroList[i].uid + ":";
            }
            keyList.Add("heroesId");
            dataList.Add(heroesId);
            typeList.Add(SubmitDataType.String);

            string heroReduces = string.Empty;
            for (int i = 0; i != Map.AllEnemyHero.Count; i++)
            {
                if(Map.AllEnemyHero[i].IsDead)
                {
                    heroReduces += Map.AllEnemyHero[i].UID + ",";
                }
            }
            keyList.Add("heroReduces");
            dataList.Add(heroReduces);
            typeList.Add(SubmitDataType.String);

            Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "updatePVEReq");
        }
        // This is the only place in this class that releases the input blocker after results; the
        // tutorial path never reaches it.
        dontTouch.active = false;
    }

    /// <summary>
    /// Sends addProgressRateFightReq with the stored credentials and the enemy user name, reusing
    /// the shared parallel lists.
    /// </summary>
    public void SubmitDataStartFight()
    {
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName");
        dataList.Add(PlayerPrefs.GetString("CurUserName"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("password");
        dataList.Add(PlayerPrefs.GetString("CurPassword"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("attackedUserName");
        dataList.Add(Map.LogicConnection.EnemyUserName);
        typeList.Add(SubmitDataType.String);
        Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "addProgressRateFightReq");
    }


    /// <summary>
    /// 部落回放
    /// </summary>
    /// <returns></returns>
    public IEnumerator PlayVideo()
    {
        // Reads the recording layout written by SubmitData, where "none" means there is nothing to
        // replay.
        string replayData = Map.ReplayBattleInfo;
        if(replayData == "none")
        {
            Debug.LogWarning("Line 1342 ---< " + gameObject.name + " >--- | Warning : replayData == none !");
            yield break;
        }

        // Parses the trailer first: the count follows the last '>', and the end time sits between
        // the last '<' and the last '>'. "4_2_310_12.500|1_1_95_20.000|<95.200>2" gives two
        // entries and an end time of 95.2.
        replayDataLength = int.Parse(replayData.Substring(replayData.LastIndexOf('>') + 1));
        endTime_Replay = float.Parse(replayData.Substring(replayData.LastIndexOf('<') + 1, replayData.LastIndexOf('>') - replayData.LastIndexOf('<') - 1));

        string line = string.Empty;
        replayDataList.Clear();
        ReplayStruct tempReplayStruct = null;
        for (int i = 0; i < replayDataLength; i++)
        {
            tempReplayStruct = new ReplayStruct();

            // Each pass cuts off the text up to the next '|' and splits it on '_' into type,
            // level, posIndex and time. The loop stops at the count, so the trailer is never
            // parsed as an entry.
            line = replayData.Substring(0, replayData.IndexOf('|'));
            replayData = replayData.Substring(replayData.IndexOf('|') + 1);

            tempReplayStruct.type = int.Parse(line.Substring(0, line.IndexOf('_')));
            line = line.Substring(line.IndexOf('_') + 1);
            tempReplayStruct.level = int.Parse(line.Substring(0, line.IndexOf('_')));
            line = line.Substring(line.IndexOf('_') + 1);
            tempReplayStruct.posIndex = int.Parse(line.Substring(0, line.IndexOf('_')));
            line = line.Substring(line.IndexOf('_') + 1);
            tempReplayStruct.time = float.Parse(line);

            replayDataList.Add(tempReplayStruct);
        }

        index_Replay = 0;

        // After a 2-second wait the first entry spawns directly and Update continues from entry 1.
        // A one-entry replay goes straight to the end phase.
        yield return new WaitForSeconds(2f);

        Managers.self.IsEnemy_ReplayMode = true;
        Managers.self.GenericSoldiers_Replay((AllSoldierNames)replayDataList[0].type, replayDataList[0].posIndex);
        isReplay = replayDataLength > 1;
        isReplay_End = !isReplay;
        curTime_Replay = 0f;
        curIndex_Replay = 1;
        // The clock starts after the wait and the first spawn, so recorded times are measured from
        // that moment.
        startReplayTime = Time.time;
    }

    /// <summary>
    /// Returns recorded levels in order, one per call, independently of curIndex_Replay. Only
    /// PlayVideo resets the index.
    /// </summary>
    public int GetReplaySoldiersLevel()
    {
        int temp = index_Replay;
        index_Replay++;
        return replayDataList[temp].level;
    }

    public void ShowReplayMenu()
    {
        // Restores normal speed, then freezes the board much as ShowLost does, except that every
        // defender is sent back whether dead or not and attackers are not stopped.
        Time.timeScale = 1f;

        panel_Replay.SetActiveRecursively(false);
        panel_Replay_End.SetActiveRecursively(true);

        for (int i = 0; i != Map.DefenseBuildingList.Count; i++)
        {
            (Map.DefenseBuildingList[i] as DefenseBuilding).IsDefense = false;
        }

        for (int i = 0; i != Map.BuildingList.Count; i++)
        {
            Map.BuildingList[i].IsExist = false;
        }

        for (int i = 0; i != Map.WallsList.Count; i++)
        {
            Map.WallsList[i].IsExist = false;
        }

        for (int i = 0; i != Map.AllDefenseArmyMan.Count; i++)
        {
            Map.AllDefenseArmyMan[i].M_SoldierStatus = SoldierStatus.GoBack;
        }
    }

    private void Button_SpeedUp()
    {
        // Pressing cycles 1x, 2x, 4x and back to 1x.
        speedFactor++;

        speedFactor = speedFactor > 3 ? 1 : speedFactor;

        switch (speedFactor)
        {
            case 1:
                label_SpeedUp.text = "1x";
                Time.timeScale = 1f;
                break;
            case 2:
                label_SpeedUp.text = "2x";
                Time.timeScale = 2f;
                break;
            case 3:
                label_SpeedUp.text = "4x";
                Time.timeScale = 4f;
                break;
        }
    }

    private void ShowStar_Replay(int index)
    {
        // Lights replay stars the same way ShowStar lights the battle stars.
        index = index > allStars.Length ? allStars.Length : index;
        for (int i = 0; i != index; i++)
        {
            allStars_Replay[i].spriteName = "star_02";
        }
    }

    private void Button_End_Replay()
    {
        // Resets the time scale before leaving, so the next scene does not run sped up.
        Time.timeScale = 1f;

        dontTouch.active = true;
        Map.NextScene = "MainLogic";
        Map.M_BattleMode = BattleMode.None;
        PlayerPrefs.SetString("ShowLoading", "No");

        if (CloudLoading.self == null)
        {
            Debug.LogWarning("Line 1355 ---< " + gameObject.name + " >--- | Error : CloudLoading.self == null !");
            return;
        }

        StartCoroutine(CloudLoading.self.CloseDoor(preSceneName));
    }

    /// <summary>
    /// Resets the time scale and reloads the Battle scene in Replay mode.
    /// </summary>
    private void Button_Replay()
    {
        Time.timeScale = 1f;

        dontTouch.active = true;

        Map.NextScene = "Battle";
        PlayerPrefs.SetString("ShowLoading", "No");
        Map.M_BattleMode = BattleMode.Replay;

        if (CloudLoading.self == null)
        {
            Debug.LogWarning("Line 1369 ---< " + gameObject.name + " >--- | Error : CloudLoading.self == null !");
            return;
        }

        StartCoroutine(CloudLoading.self.CloseDoor(preSceneName));
    }

    public void Tutorial_Step4()
    {
        
    }

    public void GenericSoldierEx()
    {
        // Spawns the two tutorial soldiers of type Soldiers_02 at the cells WJ_Math.CalculateIndex
        // returns for (0, 49) and (0, 51). TutorialSoldierTrans chooses between them.
        tempSoldier0 = GenericSoldierEx(AllSoldierNames.Soldiers_02, WJ_Math.CalculateIndex(0, 49, Map.Columns));
        tempSoldier1 = GenericSoldierEx(AllSoldierNames.Soldiers_02, WJ_Math.CalculateIndex(0, 51, Map.Columns));
    }

    private Transform GenericSoldierEx(AllSoldierNames mSoldiersName, int posIndex)
    {
        GameObject soldier = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        soldier.transform.position = Map.MapsInfos[posIndex].Position;
        // The component type comes from Type.GetType on the enum name, so a class with exactly
        // that name must exist. The soldier starts in Attack status and is added to
        // AllEnemyArmyMan.
        ArmyMan soldierScript = soldier.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
        soldierScript.M_SoldierStatus = SoldierStatus.Attack;
        soldierScript.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        soldierScript.StartMovement();
        Map.AllEnemyArmyMan.Add(soldierScript);

        GameObject layup;
        // Reuses the first hidden "Layup" effect, removing it from its pool list, or else gets a
        // new one from ObjectPools. Either way it is placed on the same cell and played.
        if (Map.HideObjPools.TryGetValue("Layup", out tempList) && tempList.Count > 0)
        {
            layup = tempList[0];
            tempList.RemoveAt(0);
            layup.SetActiveRecursively(true);
            layup.transform.position = Map.MapsInfos[posIndex].Position;
            layup.GetComponent<Layup>().IsPlay = true;
        }
        else
        {
            layup = ObjectPools.self.GetNeedObject("Layup");
            layup.transform.position = Map.MapsInfos[posIndex].Position;
            layup.GetComponent<Layup>().IsPlay = true;
        }

        return soldier.transform;
    }

    private IEnumerator TutorialFinishByModeAttack()
    {
        // Reads the rewards from Config under f_golds and f_elixirs, and sets equipInfo to "None"
        // so the equipment area is hidden. It adds the rewards to DotaTutorial's totals and
        // truncates Barracks.txt to empty, then shows the results a frame later along with the
        // return button.
        LocalLevelGets mLocalLevelGets = new LocalLevelGets();

        //从本地读取
        string data = Config.GetString(Map.LocalLevelName);
        JsonData jdItem = JsonMapper.ToObject(data);
        mLocalLevelGets.golds = (int)jdItem["f_golds"];
        mLocalLevelGets.elixirs = (int)jdItem["f_elixirs"];
        mLocalLevelGets.equipInfo = "None";

        DotaTutorial.self.TotalGolds += mLocalLevelGets.golds;
        DotaTutorial.self.TotalElixirs += mLocalLevelGets.elixirs;

        string filePath = Application.dataPath;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filePath = Application.persistentDataPath;
        }
        StreamWriter sw = new StreamWriter(filePath + "/Barracks.txt");
        sw.Write(string.Empty);
        sw.Close();

        yield return null;

        ShowResultByNetwork(mLocalLevelGets);

        DotaTutorial.self.ShowBattleButton_Return();
    }

    

    /// <summary>
    /// 回放数据结构
    /// </summary>
    public class ReplayStruct
    {
        /// <summary>
        /// Holds one parsed recording entry: its four fields are the four underscore-separated
        /// parts of a record, in the same order.
        /// </summary>
        public int type;
        public int level;
        public int posIndex;
        public float time;
    }
    
    #region BattleResult

    /// <summary>
    /// 战斗结果
    /// </summary>
    public enum BattleResult
    {
        /// <summary>
        /// The numeric values are sent to the server as finishedMessage, so renumbering them
        /// changes what the server receives.
        /// </summary>
        None = 5999,               //无
        DestroyTown = 6000,            //摧毁城镇
        Destroy50Percent = 6001,       //摧毁50%
        TimeOut3Min = 6002,            //3分钟到
        SelfNoSoldier = 6003,          //自己的兵用完
        BossDead = 6005,                  //Boss死亡,胜利
    }


    #endregion
}
