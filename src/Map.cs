/*
 * Keeps the game's shared state in static members of one class: the grid of map cells, placed
 * buildings sorted into per-type lists, troop housing and training queues, attacker and defender
 * unit lists, soldier research progress, load and request flags, and currency counts saved in
 * PlayerPrefs. The resource getters, StorageAdd and StorageReduce work on two kinds of storage:
 * the town, which is the first entry of TownList, and the storage buildings in
 * ResourceBuildingList. New resources fill the town first, and only the overflow is spread evenly
 * over the storage buildings. Server requests share three parallel lists of keys, values and
 * types; each request clears them, fills them and passes them to LogicConnection, and keeps its
 * callback in a static field. InitMapInfo must run before MapsInfos and the random placement
 * search can be used, and Clear empties the lists and caches so a new map can be loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.Text;

public class Map
{
    /// <summary>
    /// Per-category building lists. Several code paths null a slot instead of removing it, so that
    /// other indexes stay valid (see the index overload of RemoveBuildingInList), so most loops
    /// over these lists skip null entries. The property setters below replace the list instances,
    /// while Clear empties whatever instances the fields hold at that moment.
    /// </summary>
    private static System.Collections.Generic.List<MapCellInfo> mapInfoList = new List<MapCellInfo>();
    private static System.Collections.Generic.List<Building> workerHouseList = new List<Building>();
    private static System.Collections.Generic.List<Building> wallsList = new List<Building>();
    private static System.Collections.Generic.List<Building> hinderList = new List<Building>();
	private static System.Collections.Generic.List<Building> stoneList = new List<Building>();
    private static System.Collections.Generic.List<Building> armyList = new List<Building>();
    private static System.Collections.Generic.List<Building> townList = new List<Building>();
    private static System.Collections.Generic.List<Building> pitfallList = new List<Building>();
    private static System.Collections.Generic.List<Building> decorateList = new List<Building>();
    private static System.Collections.Generic.List<Building> buildingList = new List<Building>();
    private static System.Collections.Generic.List<Building> defenseBuildingList = new List<Building>();
    private static System.Collections.Generic.List<Building> resourceBuildingList = new List<Building>();

    // 记录所有英雄级的敌人
    private static System.Collections.Generic.List<ArmyMan> allEnemyHero = new List<ArmyMan>();
    // 记录所有敌人
    private static System.Collections.Generic.List<ArmyMan> allEnemyArmyMan = new List<ArmyMan>();
    // 记录所有敌人的英雄级（力量）
    private static System.Collections.Generic.List<ArmyMan> allEnemyHero_Strength = new List<ArmyMan>();
    // 记录所有敌人的英雄级（敏捷）
    private static System.Collections.Generic.List<ArmyMan> allEnemyHero_Agility = new List<ArmyMan>();
    // 记录所有敌人的英雄级（智力）
    private static System.Collections.Generic.List<ArmyMan> allEnemyHero_Wit = new List<ArmyMan>();
    // 记录所有防守方英雄
    private static System.Collections.Generic.List<ArmyMan> allDefenseHero = new List<ArmyMan>();
    // 记录所有防守方
    private static System.Collections.Generic.List<ArmyMan> allDefenseArmyMan = new List<ArmyMan>();
    // 记录所有防守方的英雄级（力量）
    private static System.Collections.Generic.List<ArmyMan> allDefenseHero_Strength = new List<ArmyMan>();
    // 记录所有防守方的英雄级（敏捷）
    private static System.Collections.Generic.List<ArmyMan> allDefenseHero_Agility = new List<ArmyMan>();
    // 记录所有防守方的英雄级（智力）
    private static System.Collections.Generic.List<ArmyMan> allDefenseHero_Wit = new List<ArmyMan>();

    /// <summary>
    /// Heroes collected by DelayReleaseHeros. They are destroyed in one batch when the list grows
    /// past ten.
    /// </summary>
    private static System.Collections.Generic.List<ArmyMan> delayReleaseHerosList = new List<ArmyMan>();

    /// <summary>
    /// Troop housing buildings. LeftHouseSpace, CheckEmptySpace and CheckoutSoldiersCount read
    /// capacity and occupancy from these entries.
    /// </summary>
    private static System.Collections.Generic.List<Army_03> totalHouse = new List<Army_03>();
    /// <summary>
    /// Hero slot buildings. Its count is UnlockHeroFlagCount, and SetSelectHeroHouseInfo matches
    /// selected heroes to these entries through ObjectId.
    /// </summary>
    private static System.Collections.Generic.List<Army_04> totalHeroFlagList = new List<Army_04>();
    /// <summary>
    /// Training queues. ContinueProductionSoldiers moves soldiers from the head of each queue into
    /// MTrainFinishQueue while housing space allows.
    /// </summary>
    private static System.Collections.Generic.List<TrainQueue> totalTrainQueue = new List<TrainQueue>();

    //存储所有对象池里面的东西的隐藏原始坐标
    private static System.Collections.Generic.Dictionary<string, List<GameObject>> hideObjPools = new Dictionary<string, List<GameObject>>();
    // 存储所有声音资源的隐藏原始坐标
    private static System.Collections.Generic.Dictionary<string, AudioClip> hideSoundClipPools = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Cached town reference. Every resource getter and StorageAdd overwrite it with TownList[0],
    /// so it only reflects the last call that assigned it.
    /// </summary>
    private static Town mTown;
    /// <summary>
    /// Soldier ids, as ints, whose training ContinueProductionSoldiers has completed, in the order
    /// they were released from the queues.
    /// </summary>
    private static System.Collections.Generic.List<int> mTrainFinishQueue = new List<int>();
    private static System.Collections.Generic.Dictionary<string, TrainQueue> trainQueueDictonary = new Dictionary<string, TrainQueue>();

    private static System.Collections.Generic.List<string> localLevelHeroInfoList = new List<string>(); // 本地关卡英雄数据列表
    /// <summary>
    /// SetObstacleData appends to this string and never replaces it. SubmitInitObstacleData sends
    /// the whole accumulated text, and only Clear resets it to empty.
    /// </summary>
    private static string obstacleData = string.Empty; // 记录上传的障碍物数据

    private static int tutorialState = 0; // 标记新手引导环节有无需要引导的阻碍

    /// <summary>
    /// Number of heroes last placed by ShowSelectHeroInHeroHouse or SetSelectHeroHouseInfo.
    /// SetSelectHeroHouseInfo compares against it to decide whether equipment must be requested
    /// again.
    /// </summary>
    private static int curSelectHeroCount = 0;
    /// <summary>
    /// 英雄神殿最多有几个坑位
    /// </summary>
    public static int HEROFLAGMAXCOUNT = 5;
    public static LocalLevelInfo MLocalLevelInfo
    {
        get
        {
            return mLocalLevelInfo;
        }
        set
        {
            mLocalLevelInfo = value;
        }
    }
    private static LocalLevelInfo mLocalLevelInfo = new LocalLevelInfo();

    public static LocalLevelGets MLocalLevelGets
    {
        get
        {
            return mLocalLevelGets;
        }
        set
        {
            mLocalLevelGets = value;
        }
    }
    private static LocalLevelGets mLocalLevelGets = new LocalLevelGets();

    public static LocalLevelWinMode M_LocalLevelWinMode
    {
        get
        {
            return mLocalLevelWinMode;
        }
        set
        {
            mLocalLevelWinMode = value;
        }
    }
    private static LocalLevelWinMode mLocalLevelWinMode = LocalLevelWinMode.Normal;

    /// <summary>
    /// Returns null rather than an empty list before InitMapInfo has filled the grid, and logs an
    /// error when it does. Callers that index into it, such as GetCanUseRandomPos and
    /// CheckFourPoint, therefore need the map to be initialised first.
    /// </summary>
    public static List<MapCellInfo> MapsInfos
    {
        get
        {
            if (mapInfoList.Count == 0)
            {
                Debug.LogError("Line 17 ---< Map.cs >--- | The GetMapsInfo.Count == 0!");
                return null;
            }
            return mapInfoList;
        }
    }

    /// <summary>
    /// The list properties hand out the live list objects, so callers add and remove entries
    /// directly. Assigning through a setter swaps the instance, and Clear later empties the new
    /// one.
    /// </summary>
    public static List<Building> BuildingList
    {
        get
        {
            return buildingList;
        }
        set
        {
            buildingList = value;
        }
    }
    public static List<Building> DefenseBuildingList
    {
        get
        {
            return defenseBuildingList;
        }
        set
        {
            defenseBuildingList = value;
        }
    }
    public static List<Building> ResourceBuildingList
    {
        get
        {
            return resourceBuildingList;
        }
        set
        {
            resourceBuildingList = value;
        }
    }
    public static List<Building> WallsList
    {
        get
        {
            return wallsList;
        }
        set
        {
            wallsList = value;
        }
    }
    public static List<Building> WorkerHouseList
    {
        get
        {
            return workerHouseList;
        }
        set
        {
            workerHouseList = value;
        }
    }
    // 获取当前空闲建筑工人（建造小屋）
    public static int GetCurEmptyWorkerCount
    {
        get
        {
            // Counts the worker houses whose IsWorking is false. The cast assumes that every entry
            // in workerHouseList is a WorkerHouse; any other type would make the cast return null
            // and throw on IsWorking.
            int tempCount = 0;
            for (int i = 0; i < workerHouseList.Count; ++i)
            {
                if (!(workerHouseList[i] as WorkerHouse).IsWorking)
                {
                    tempCount += 1;
                }
            }
            return tempCount;
        }
    }
    public static List<Building> HinderList
    {
        get
        {
            return hinderList;
        }
        set
        {
            hinderList = value;
        }
    }
	public static List<Building> StoneList
    {
        get
        {
            return stoneList;
        }
        set
        {
            stoneList = value;
        }
    }
    public static List<Building> DecorateList
    {
        get
        {
            return decorateList;
        }
        set
        {
            decorateList = value;
        }
    }
    public static List<Building> PitfallList
    {
        get
        {
            return pitfallList;
        }
        set
        {
            pitfallList = value;
        }
    }
    public static List<Building> ArmyList
    {
        get
        {
            return armyList;
        }
        set
        {
            armyList = value;
        }
    }
    public static List<Building> TownList
    {
        get
        {
            return townList;
        }
        set
        {
            townList = value;
        }
    }
    public static Dictionary<string, List<GameObject>> HideObjPools
    {
        get
        {
            return hideObjPools;
        }
        set
        {
            hideObjPools = value;
        }
    }
    public static Dictionary<string, AudioClip> HideSoundClipPools
    {
        get
        {
            return hideSoundClipPools;
        }
        set
        {
            hideSoundClipPools = value;
        }
    }
    public static List<int> MTrainFinishQueue
    {
        get
        {
            return mTrainFinishQueue;
        }
        set
        {
            mTrainFinishQueue = value;
        }
    }
    public static List<Army_03> TotalHouse
    {
        get
        {
            return totalHouse;
        }
        set
        {
            totalHouse = value;
        }
    }
    public static List<Army_04> TotalHeroFlagList
    {
        get
        {
            return totalHeroFlagList;
        }
        set
        {
            totalHeroFlagList = value;
        }
    }
    public static List<TrainQueue> TotalTrainQueue
    {
        get
        {
            return totalTrainQueue;
        }
        set
        {
            totalTrainQueue = value;
        }
    }
    public static Dictionary<string, TrainQueue> TrainQueueDictonary
    {
        get
        {
            return trainQueueDictonary;
        }
        set
        {
            trainQueueDictonary = value;
        }
    }
    /// <summary>
    /// Read-only access. Entries are added only through SetLocalLevelHeroInfo and removed by
    /// ResetLocalLevelHeroInfoList or Clear.
    /// </summary>
    public static List<string> LocalLevelHeroInfoList { get { return localLevelHeroInfoList; } }

    // 全局hero的英雄级
    public static List<ArmyMan> AllEnemyHero
    {
        get
        {
            return allEnemyHero;
        }
        set
        {
            allEnemyHero = value;
        }
    }

    // 全局敌人
    public static List<ArmyMan> AllEnemyArmyMan
    {
        get
        {
            return allEnemyArmyMan;
        }
        set
        {
            allEnemyArmyMan = value;
        }
    }

    // 全局hero的英雄级(力量)
    public static List<ArmyMan> AllEnemyHero_Strength
    {
        get
        {
            return allEnemyHero_Strength;
        }
        set
        {
            allEnemyHero_Strength = value;
        }
    }
    // 全局hero的英雄级(敏捷)
    public static List<ArmyMan> AllEnemyHero_Agility
    {
        get
        {
            return allEnemyHero_Agility;
        }
        set
        {
            allEnemyHero_Agility = value;
        }
    }
    // 全局hero的英雄级(智力)
    public static List<ArmyMan> AllEnemyHero_Wit
    {
        get
        {
            return allEnemyHero_Wit;
        }
        set
        {
            allEnemyHero_Wit = value;
        }
    }

    // 全局防守方英雄
    public static List<ArmyMan> AllDefenseHero
    {
        get
        {
            return allDefenseHero;
        }
        set
        {
            allDefenseHero = value;
        }
    }


    // 全局防守方
    public static List<ArmyMan> AllDefenseArmyMan
    {
        get
        {
            return allDefenseArmyMan;
        }
        set
        {
            allDefenseArmyMan = value;
        }
    }

    // 全局防守方英雄级(力量)
    public static List<ArmyMan> AllDefenseHero_Strength
    {
        get
        {
            return allDefenseHero_Strength;
        }
        set
        {
            allDefenseHero_Strength = value;
        }
    }
    // 全局防守方英雄级(敏捷)
    public static List<ArmyMan> AllDefenseHero_Agility
    {
        get
        {
            return allDefenseHero_Agility;
        }
        set
        {
            allDefenseHero_Agility = value;
        }
    }
    // 全局防守方英雄级(智力)
    public static List<ArmyMan> AllDefenseHero_Wit
    {
        get
        {
            return allDefenseHero_Wit;
        }
        set
        {
            allDefenseHero_Wit = value;
        }
    }

    /// <summary>
    /// Two server connections. The request methods in this class send only through LogicConnection
    /// and log a warning, without sending, when it is null.
    /// </summary>
    public static Connection AccountConnection { get; set; }
    public static Connection LogicConnection { get; set; }
    /// <summary>
    /// Equals the number of hero slot buildings currently registered, not a configured maximum;
    /// GetBuildingMaxCount applies the unlock limits.
    /// </summary>
    public static int UnlockHeroFlagCount { get { return totalHeroFlagList.Count; } }
    public static int ObstacleMaxCount
    {
        get
        {
            return obstacleMaxCount;
        }
    }
	public static string PlayerName
	{
		get
		{
			return playerName;
		}
		set
		{
			playerName = value;
		}
	}
    public static byte CastleRaw { get; set; }
    public static byte CastleColumn { get; set; }
    public static string UserName { get; set; }
    /// <summary>
    /// Grid dimensions are stored as bytes, so InitMapInfo truncates values above 255 when it casts
    /// them.
    /// </summary>
    public static byte Raws { get; set; }
    public static byte Columns { get; set; }
    public static byte BorderWidth { get; set; }
    public static TutorialStep M_TutorialStep { get; set; }
    /// <summary>
    /// Sums free capacity over the housing buildings in TotalHouse. For example, houses with
    /// MaxTotalSpace 20 and 30 holding 15 and 10 give 5 + 20 = 25. A level-1 house that is neither
    /// finished nor upgrading contributes nothing.
    /// </summary>
    public static int LeftHouseSpace
    {
        get
        {
            if (TotalHouse.Count == 0)
            {
                return 0;
            }
            int totalLeftSpace = 0;
            for (int i = 0; i != TotalHouse.Count; ++i)
            {
                // This test appears throughout the class. A building that is at level 1, is not
                // yet constructed and is not upgrading is still being built for the first time, so
                // its capacity is ignored. A higher-level building that is under upgrade still
                // counts.
                if (TotalHouse[i].Level == 1 && !TotalHouse[i].IsUpgrade && !TotalHouse[i].IsConstructionFinish)
                {
                    continue;
                }
                totalLeftSpace += TotalHouse[i].MaxTotalSpace - TotalHouse[i].TotalSpace;
            }
            return totalLeftSpace;
        }
    }
    /// <summary>
    /// Read-only view of curSelectHeroCount. Only the two hero placement methods update it.
    /// </summary>
    public static int CurSelectHeroCount { get { return curSelectHeroCount; } }

    public static string IOSDeviceToken { get; set; }
    public static string LocalLevelName { get; set; }
    /// <summary>
    /// Load and request flags that other code sets and polls. Clear resets none of them except
    /// IsLoadFinishMark, so they carry over between maps unless reset elsewhere.
    /// </summary>
    public static bool IsLoadMapInfoFinish { get; set; }
    public static bool IsRequesting { get; set; }
    public static bool IsLoadGuestExistStateFinish { get; set; }
    public static bool IsLoadProductionInfoFinish { get; set; }
    public static bool IsProductionInfoRequesting { get; set; }
    public static bool IsLoadUserArgumentInfoFinish { get; set; }
    public static bool IsUserArgumentRequesting { get; set; }
    public static bool IsLoadDotaUserDataFinish { get; set; }
    public static bool IsDotaUserDataRequesting { get; set; }
    public static bool IsLoadDotaUserSelectHeroDataFinish { get; set; }
    public static bool IsDotaUserSelectHeroDataRequesting { get; set; }
    public static bool IsLoadDotaSoldierLevelDataFinish { get; set; }
    public static bool IsDotaSoldierLevelDataRequesting { get; set; }
    public static bool IsLoadCheckPointInfoFinish { get; set; }
    public static bool IsCheckPointRequesting { get; set; }
    public static bool IsLoadAllCheckPointInfoFinish { get; set; }
    public static bool IsAllCheckPointRequesting { get; set; }
    public static bool IsLoadBarracksInfoFinish { get; set; }
    public static bool IsBarracksRequesting { get; set; }
    public static bool IsBarracksNoSoldiers { get; set; }
    public static bool IsLoadHeroReqFinish { get; set; }
    public static bool IsHeroRequesting { get; set; }
    public static bool IsLoadHeroRecoverReqFinish { get; set; }
    public static bool IsHeroRecoverRequesting { get; set; }
    public static bool IsLoadTrainQueueInfoFinish { get; set; }
    public static bool IsTrainQueueRequesting { get; set; }
    public static bool IsTrainQueueNoData { get; set; }
    public static bool IsLoadEmallInfoFinish { get; set; }
    public static bool IsConnectToServerSuccess { get; set; }
    public static bool IsConnectToServerSuccess_Account { get; set; }
    public static bool IsConnectToServerSuccess_Logic { get; set; }
    public static bool IsGetGuestUserName { get; set; }
    public static bool IsLoginSuccess { get; set; }
    public static bool IsAccountError { get; set; }
    public static bool IsGuestBindAccountSuccess { get; set; }
    public static bool IsAccountRegisterSuccess { get; set; }
    public static bool IsAccountRegisterError { get; set; }
    public static bool IsGuestBindAccountError { get; set; }
    public static bool IsFromStartGame { get; set; }
    public static bool IsAccountLogin { get; set; }
    public static string RequestErrorText { get; set; }
    public static int RequestErrorID { get; set; }
    public static bool IsAutoGetLanuage { get; set; }
    public static bool IsLoadFinish { get; set; }
    public static bool IsLoadFinishMark { get; set; }

    public static string GuestOriginUserName { get; set; }
    public static string GuestNewUserName { get; set; }
	public static string RevengUserName
	{
		get;
		set;
	}
	public static string ReplayUserName
	{
		get;
		set;
	}
    public static string VisitUserName { get; set; }

    public static string HeroRecoverInfo { get; set; }
    public static string DotaUserData { get; set; }
    public static string DotaSelectHeroData { get; set; }
    public static string DotaSoldierLevelData { get; set; }
    public static int ObstacleCount { get; set; }
    public static int ReplayId { get; set; }
    public static string ReplayBattleInfo { get; set; }

    public static string OrderID { get; set; }
    public static string BuyID { get; set; }
    public static string PurchaseID { get; set; }
    public static int BuyGemsCount { get; set; }
    public static string NextScene { get; set; }
    /// <summary>
    /// Prefers the language held by Managers.self and falls back to LevelEditor.self. When neither
    /// exists it logs a warning and returns Chinese as the default.
    /// </summary>
    public static Language CurLanguage
    {
        get
        {
            if (Managers.self != null)
            {
                return Managers.self.mLanguage;
            }
            else if (LevelEditor.self != null)
            {
                return LevelEditor.self.mLanguage;
            }
            Debug.LogWarning("Line 471 ---< Map.cs >--- | CurLanguage == default !");
            return Language.Chinese;
        }
    }
    /// <summary>
    /// Reports false whenever Managers.self is absent, for example when only the level editor is
    /// running.
    /// </summary>
    public static bool IsBattleMode
    {
        get
        {
            if (Managers.self != null)
            {
                return Managers.self.IsBattleMode;
            }
            return false;
        }
    }
    public static int TutorialState { get { return tutorialState; } set { tutorialState = value; } }

    /// <summary>
    /// Gold in the town plus the Storage of each Resource_04 building, skipping null slots and
    /// buildings still under first construction. TownList must hold at least one entry, because
    /// TownList[0] is read without a check.
    /// </summary>
    public static int TotalGolds
    {
        get
        {
            mTown = TownList[0] as Town;
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null)
                {
                    if (ResourceBuildingList[i].MType == AllBuildingName.Resource_04)
                    {
                        Resource_04 tempResource_04 = ResourceBuildingList[i] as Resource_04;
                        if (!tempResource_04.IsConstructionFinish && tempResource_04.Level == 1 && !tempResource_04.IsUpgrade)
                        {
                            continue;
                        }
                        temp += tempResource_04.Storage;
                    }
                }
            }
            return mTown.GoldStorage + temp;
        }
    }
    /// <summary>
    /// Capacity counterpart of TotalGolds. It adds MaxStorage instead of Storage, with the same
    /// town requirement and the same filters.
    /// </summary>
    public static int MaxTotalGolds
    {
        get
        {
            mTown = TownList[0] as Town;
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null)
                {
                    if (ResourceBuildingList[i].MType == AllBuildingName.Resource_04)
                    {
                        Resource_04 tempResource_04 = ResourceBuildingList[i] as Resource_04;
                        if (!tempResource_04.IsConstructionFinish && tempResource_04.Level == 1 && !tempResource_04.IsUpgrade)
                        {
                            continue;
                        }
                        temp += tempResource_04.MaxStorage;
                    }
                }
            }
            return mTown.MaxGoldStorage + temp;
        }
    }

    /// <summary>
    /// Elixir in the town plus the Storage of each counted Resource_03 building. The null check and
    /// the type test share a single condition here, unlike the gold getter.
    /// </summary>
    public static int TotalElixirs
    {
        get
        {
            mTown = TownList[0] as Town;
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null && ResourceBuildingList[i].MType == AllBuildingName.Resource_03)
                {
                    Resource_03 tempResource_03 = ResourceBuildingList[i] as Resource_03;
                    if (!tempResource_03.IsConstructionFinish && tempResource_03.Level == 1 && !tempResource_03.IsUpgrade)
                    {
                        continue;
                    }
                    temp += tempResource_03.Storage;
                }
            }
            return mTown.ElixirStorage + temp;
        }
    }
    /// <summary>
    /// Capacity counterpart of TotalElixirs, built from MaxElixirStorage and each counted
    /// Resource_03 building's MaxStorage.
    /// </summary>
    public static int MaxTotalElixirs
    {
        get
        {
            mTown = TownList[0] as Town;
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null && ResourceBuildingList[i].MType == AllBuildingName.Resource_03)
                {
                    Resource_03 tempResource_03 = ResourceBuildingList[i] as Resource_03;
                    if (!tempResource_03.IsConstructionFinish && tempResource_03.Level == 1 && !tempResource_03.IsUpgrade)
                    {
                        continue;
                    }
                    temp += tempResource_03.MaxStorage;
                }
            }
            return mTown.MaxElixirStorage + temp;
        }
    }

    /// <summary>
    /// Sums MaxCanLostStorage over the counted Resource_02 buildings only. The town is not read, so
    /// this getter works even when TownList is empty.
    /// </summary>
    public static int TotalIdleGolds
    {
        get
        {
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null && ResourceBuildingList[i].MType == AllBuildingName.Resource_02)
                {
                    Resource_02 tempResource_02 = ResourceBuildingList[i] as Resource_02;
                    if (!tempResource_02.IsConstructionFinish && tempResource_02.Level == 1 && !tempResource_02.IsUpgrade)
                    {
                        continue;
                    }
                    temp += tempResource_02.MaxCanLostStorage;
                }
            }
            return temp;
        }
    }
    /// <summary>
    /// Same as TotalIdleGolds but over Resource_01 buildings, again without any town contribution.
    /// </summary>
    public static int TotalIdleElixirs
    {
        get
        {
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null && ResourceBuildingList[i].MType == AllBuildingName.Resource_01)
                {
                    Resource_01 tempResource_01 = ResourceBuildingList[i] as Resource_01;
                    if (!tempResource_01.IsConstructionFinish && tempResource_01.Level == 1 && !tempResource_01.IsUpgrade)
                    {
                        continue;
                    }
                    temp += tempResource_01.MaxCanLostStorage;
                }
            }
            return temp;
        }
    }

    /// <summary>
    /// Town MaxCanLostGoldStorage plus MaxCanLostStorage of the counted Resource_04 buildings.
    /// Requires a town entry, like TotalGolds.
    /// </summary>
    public static int TotalCanGetGolds
    {
        get
        {
            mTown = TownList[0] as Town;
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null)
                {
                    if (ResourceBuildingList[i].MType == AllBuildingName.Resource_04)
                    {
                        Resource_04 tempResource_04 = ResourceBuildingList[i] as Resource_04;
                        if (!tempResource_04.IsConstructionFinish && tempResource_04.Level == 1 && !tempResource_04.IsUpgrade)
                        {
                            continue;
                        }
                        temp += tempResource_04.MaxCanLostStorage;
                    }
                }
            }
            return mTown.MaxCanLostGoldStorage + temp;
        }
    }
    /// <summary>
    /// Town MaxCanLostElixirStorage plus MaxCanLostStorage of the counted Resource_03 buildings.
    /// </summary>
    public static int TotalCanGetElixirs
    {
        get
        {
            mTown = TownList[0] as Town;
            int temp = 0;
            for (int i = 0; i != ResourceBuildingList.Count; ++i)
            {
                if (ResourceBuildingList[i] != null && ResourceBuildingList[i].MType == AllBuildingName.Resource_03)
                {
                    Resource_03 tempResource_03 = ResourceBuildingList[i] as Resource_03;
                    if (!tempResource_03.IsConstructionFinish && tempResource_03.Level == 1 && !tempResource_03.IsUpgrade)
                    {
                        continue;
                    }
                    temp += tempResource_03.MaxCanLostStorage;
                }
            }
            return mTown.MaxCanLostElixirStorage + temp;
        }
    }

    /// <summary>
    /// Stored only in PlayerPrefs under "TotalGems", with 0 when the key is missing. Every read and
    /// write goes straight to PlayerPrefs, so the value persists across sessions without a cache.
    /// </summary>
    public static int TotalGems
    {
        get
        {
            return PlayerPrefs.GetInt("TotalGems", 0);
        }
        set
        {
            PlayerPrefs.SetInt("TotalGems", value);
        }
    }
    /// <summary>
    /// Saved in PlayerPrefs. A negative saved value reads back as 0, but the setter stores whatever
    /// it is given.
    /// </summary>
    public static int TotalTrophys
    {
        get
        {
            int temp = PlayerPrefs.GetInt("TotalTrophys", 0);
            temp = temp < 0 ? 0 : temp;
            return temp;
        }
        set
        {
            PlayerPrefs.SetInt("TotalTrophys", value);
        }
    }

    /// <summary>
    /// Level of the first town entry. When no town is registered it logs a warning and returns 1,
    /// so GetBuildingMaxCount still finds a "Town_Limit_1" config entry.
    /// </summary>
    public static byte TownLevel
    {
        get
        {
            if (townList.Count > 0)
            {
                return townList[0].Level;
            }
            else
            {
                Debug.LogWarning("Line 443 ---< Map.cs >--- | Warning : Map.townList.Count == 0 !");
            }
            return 1;
        }
    }
    /// <summary>
    /// Plain stored value, separate from TownLevel; nothing in this class reads or writes it.
    /// </summary>
    public static byte TownLevel_Self { get; set; }

    // 获取兵营最大解锁个数
    public static int BarracksUnlockNum
    {
        get
        {
            // Starts at 1 and takes the highest UnlockNum among the Army_01 buildings. With none
            // registered, or all lower, the result stays 1.
            int tempCount = 1;
            for (int i = 0; i != armyList.Count; ++i)
            {
                if (armyList[i].MType == AllBuildingName.Army_01)
                {
                    ArmyBuilding tempArmyBuilding = armyList[i] as ArmyBuilding;
                    if (tempCount < tempArmyBuilding.UnlockNum)
                    {
                        tempCount = tempArmyBuilding.UnlockNum;
                    }
                }
            }
            return tempCount;
        }
    }

    public static BattleMode M_BattleMode
    {
        get;
        set;
    }

    /// <summary>
    /// Constant seed value; nothing in this class passes it to a random generator.
    /// </summary>
    public static int RandomSeed
    {
        get
        {
            return 1000;
        }
    }

    // 获取所有储量建筑中等级最高的建筑等级值
    public static int GetMaxResource_02Level
    {
        get
        {
            // Highest level among the Resource_02 entries. Returns 0 when there are none. Entries
            // are not null-checked here, so the list must hold no null slots.
            int tempValue = 0;
            for (int i = 0; i < resourceBuildingList.Count; ++i)
            {
                if (resourceBuildingList[i].MType == AllBuildingName.Resource_02 && resourceBuildingList[i].Level > tempValue)
                {
                    tempValue = resourceBuildingList[i].Level;
                }
            }
            return tempValue;
        }
    }

    // 保存所有兵种等级的词典  id - level
    private static System.Collections.Generic.Dictionary<string, string> mSoldiersLevelDic = new Dictionary<string, string>();
    /// <summary>
    /// Soldier id to level, both stored as strings. Filled by InitResearchData, raised by
    /// SetSingleSoldiersLevelUp and read through GetSingleSoldiersLevel, which parses the level.
    /// </summary>
    public static Dictionary<string, string> M_SoldiersLevelDic
    {
        get
        {
            return mSoldiersLevelDic;
        }
    }

    private static System.Collections.Generic.List<ResearchBar> soldierResearchBarList = new List<ResearchBar>();
    /// <summary>
    /// Research progress bars created by InitResearchData. ResearchFinish_Manual works on entry 0,
    /// and ResearchFinish empties the list.
    /// </summary>
    public static List<ResearchBar> SoldierResearchBarList
    {
        get
        {
            return soldierResearchBarList;
        }
    }

    /// <summary>
    /// "None" means no research is running. InitResearchData also treats an empty string as idle,
    /// and ResearchFinish writes "None" back.
    /// </summary>
    private static string curReserachSoldierId = "None";
    public static string CurReserachSoldierId
    {
        get
        {
            return curReserachSoldierId;
        }
    }
    /// <summary>
    /// Seconds or ticks remaining, as received from the server or SetResearchTime. The bar's own
    /// countdown is separate and this field is not advanced here.
    /// </summary>
    private static int soldierLeftResearchTime = 0;
    public static int SoldierLeftResearchTime
    {
        get
        {
            return soldierLeftResearchTime;
        }
    }

    /// <summary>
    /// Device identifier from Unity. Sent as "uid" in several requests below.
    /// </summary>
    public static string GUID
    {
        get
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    private static int cellIntervalInTheory = 2; //相邻方块的理论高度差
    /// <summary>
    /// Half-width of the square around the placement centre that GetCanUseRandomPos keeps free: 10
    /// cells for obstacles and 6 for buildings.
    /// </summary>
    private static int notSetArea_Obstacle = 10;
    private static int notSetArea_Building = 6;
    /// <summary>
    /// Builds the grid row by row, so the cell at row i, column j is stored at position i * Columns
    /// + j. pos and localPos must each hold at least Raws * Columns entries in the same order. The
    /// list is appended to and not cleared here, so Clear has to run before the grid is rebuilt.
    /// </summary>
    public static void InitMapInfo(int tempRaws, int tempColumns, int tempBorderWidth, List<Vector3> pos, List<Vector3> localPos)
    {
        Raws = (byte)tempRaws;
        Columns = (byte)tempColumns;
        BorderWidth = (byte)tempBorderWidth;
        // A short counter, so the grid can hold at most 32767 cells before the index overflows.
        short tempIndex = 0;
        for (byte i = 0; i != Raws; ++i)
        {
            for (byte j = 0; j != Columns; ++j)
            {
                MapCellInfo tempMapCellInfo = new MapCellInfo();
                tempMapCellInfo.Raw = i;
                tempMapCellInfo.Column = j;
                tempMapCellInfo.Position = pos[tempIndex];
                tempMapCellInfo.LocalPosition = localPos[tempIndex++];
                tempMapCellInfo.M_DontPutArea = new DontPutArea();
                mapInfoList.Add(tempMapCellInfo);
            }
        }
    }
    /// <summary>
    /// Sets the state of one cell through the same index calculation the placement search uses.
    /// Throws if the map is not initialised or the cell lies outside it.
    /// </summary>
    public static void SetSingleMapsInfo(int raw, int column, CellState tempCellState)
    {
        mapInfoList[(int)WJ_Math.CalculateIndex(raw, column, Columns)].M_CellState = tempCellState;
    }

    /// <summary>
    /// Empties the shared collections with Clear() rather than replacing them, so references handed
    /// out earlier see empty lists. It also resets the obstacle text, the research state and the
    /// cached town. Connections, user names and most flags are left untouched.
    /// </summary>
    public static void Clear()
    {
        mapInfoList.Clear();
        wallsList.Clear();
        hinderList.Clear();
		stoneList.Clear();
        armyList.Clear();
        townList.Clear();
        workerHouseList.Clear();
        pitfallList.Clear();
        decorateList.Clear();
        buildingList.Clear();
        defenseBuildingList.Clear();
        resourceBuildingList.Clear();
        totalHouse.Clear();
        mSoldiersLevelDic.Clear();
        totalHeroFlagList.Clear();
        totalTrainQueue.Clear();
        hideObjPools.Clear();
        hideSoundClipPools.Clear();
        trainQueueDictonary.Clear();
        mTrainFinishQueue.Clear();
        localLevelHeroInfoList.Clear();
        allEnemyArmyMan.Clear();
        allDefenseArmyMan.Clear();
        soldierResearchBarList.Clear();
        delayReleaseHerosList.Clear();
        allEnemyHero.Clear();
        allEnemyHero_Strength.Clear();
        allEnemyHero_Agility.Clear();
        allEnemyHero_Wit.Clear();
        allDefenseHero.Clear();
        allDefenseHero_Strength.Clear();
        allDefenseHero_Agility.Clear();
        allDefenseHero_Wit.Clear();

        // The request scratch lists are emptied too, although each request clears them again
        // before use.
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();

        // Drops the shared scratch reference. A later GetBuildingCurrentCount or
        // RemoveBuildingInList call must hit one of its branches, or it would dereference null.
        tempBuildingList = null;
        mTown = null;

        obstacleData = string.Empty;
        IsLoadFinishMark = false;

        curReserachSoldierId = "None";
        soldierLeftResearchTime = 0;
        FightHeroManagers.Clear();
    }

    /// <summary>
    /// Adds resources and returns the amount that did not fit. Gold fills the town first, then the
    /// counted Resource_04 buildings; any other type fills town elixir, then Resource_03 buildings.
    /// Without a town it returns the full count unchanged.
    /// </summary>
    public static int StorageAdd(int count, ProductionType type)
    {
        if (townList.Count == 0)
        {
            Debug.LogError("Line 206 ---< Map.cs >--- | error : townList == 0 !");
            return count;
        }
        mTown = townList[0] as Town;
        if (type == ProductionType.Golds)
        {
            // Town first. With GoldStorage 900, MaxGoldStorage 1000 and count 500, the town is
            // topped to 1000 and 400 carries over. A count that fits leaves count at 0 and returns
            // at once.
            if (mTown.GoldStorage + count >= mTown.MaxGoldStorage)
            {
                count = mTown.GoldStorage + count - mTown.MaxGoldStorage;
                mTown.GoldStorage = mTown.MaxGoldStorage;
            }
            else
            {
                mTown.GoldStorage += count;
                count = 0;
            }
            if (count == 0)
            {
                return count;
            }
            // Collects the storage buildings eligible to take the overflow. Unbuilt level-1
            // buildings are excluded, as in TotalGolds.
            List<Resource_04> goldStorageList = new List<Resource_04>();
            for (int i = 0; i != resourceBuildingList.Count; ++i)
            {
                if (resourceBuildingList[i] != null && resourceBuildingList[i].MType == AllBuildingName.Resource_04)
                {
                    if (!resourceBuildingList[i].IsConstructionFinish && resourceBuildingList[i].Level == 1 && !resourceBuildingList[i].IsUpgrade)
                    {
                        continue;
                    }
                    goldStorageList.Add(resourceBuildingList[i] as Resource_04);
                }
            }
            if (goldStorageList.Count == 0)
            {
                Debug.LogWarning("line 232 ---< Map.cs >--- | error : goldStorageList.Count == 0 !");
                return count;
            }
            // Total free room across the collected buildings. If it is smaller than the overflow,
            // every building is filled and the rest is returned. With rooms 50 and 300 and count
            // 400, both fill and 50 is returned.
            int tempCount = 0;
            for (int i = 0; i != goldStorageList.Count; ++i)
            {
                tempCount += goldStorageList[i].MaxStorage - goldStorageList[i].Storage;
            }
            if (tempCount < count)
            {
                for (int i = 0; i != goldStorageList.Count; ++i)
                {
                    goldStorageList[i].Storage = goldStorageList[i].MaxStorage;
                }
                count -= tempCount;
                return count;
            }
            // Even split. With rooms 50 and 300 and count 200, the average is 100: the first
            // building takes only 50 and records 50 as shortfall, and the second takes 100. The
            // storage effect plays on each building.
            int average = count / goldStorageList.Count;
            int lessThanCount = 0;
            for (int i = 0; i != goldStorageList.Count; ++i)
            {
                if (average > goldStorageList[i].MaxStorage - goldStorageList[i].Storage)
                {
                    lessThanCount += average - goldStorageList[i].MaxStorage + goldStorageList[i].Storage;
                    goldStorageList[i].Storage = goldStorageList[i].MaxStorage;
                }
                else
                {
                    goldStorageList[i].Storage += average;
                }
                goldStorageList[i].ShowStorageImageEffect();
            }
            // Spreads the division remainder plus the shortfall over the buildings in order.
            // Continuing the example, 0 + 50 goes to the first building with more than 50 room,
            // which is the second (200 left), and the method returns 0.
            average = (count % goldStorageList.Count) + lessThanCount;
            for (int i = 0; i != goldStorageList.Count; ++i)
            {
                if (goldStorageList[i].MaxStorage - goldStorageList[i].Storage > average)
                {
                    goldStorageList[i].Storage += average;
                    count = 0;
                    return count;
                }
                average -= goldStorageList[i].MaxStorage - goldStorageList[i].Storage;
                goldStorageList[i].Storage = goldStorageList[i].MaxStorage;
            }
        }
        else
        {
            // Elixir path. Same steps as the gold branch but over town elixir and Resource_03
            // buildings; it returns the overflow silently when no building qualifies.
            if (mTown.ElixirStorage + count >= mTown.MaxElixirStorage)
            {
                count = mTown.ElixirStorage + count - mTown.MaxElixirStorage;
                mTown.ElixirStorage = mTown.MaxElixirStorage;
            }
            else
            {
                mTown.ElixirStorage += count;
                count = 0;
            }
            if (count == 0)
            {
                return count;
            }
            List<Resource_03> elixirStorageList = new List<Resource_03>();
            for (int i = 0; i != resourceBuildingList.Count; ++i)
            {
                if (resourceBuildingList[i] != null && resourceBuildingList[i].MType == AllBuildingName.Resource_03)
                {
                    if (!resourceBuildingList[i].IsConstructionFinish && resourceBuildingList[i].Level == 1 && !resourceBuildingList[i].IsUpgrade)
                    {
                        continue;
                    }
                    elixirStorageList.Add(resourceBuildingList[i] as Resource_03);
                }
            }
            if (elixirStorageList.Count == 0)
            {
                return count;
            }
            int tempCount = 0;
            for (int i = 0; i != elixirStorageList.Count; ++i)
            {
                tempCount += elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage;
            }
            if (tempCount < count)
            {
                for (int i = 0; i != elixirStorageList.Count; ++i)
                {
                    elixirStorageList[i].Storage = elixirStorageList[i].MaxStorage;
                }
                count -= tempCount;
                return count;
            }
            int average = count / elixirStorageList.Count;
            int lessThanCount = 0;
            for (int i = 0; i != elixirStorageList.Count; ++i)
            {
                if (average > elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage)
                {
                    lessThanCount += average - elixirStorageList[i].MaxStorage + elixirStorageList[i].Storage;
                    elixirStorageList[i].Storage = elixirStorageList[i].MaxStorage;
                }
                else
                {
                    elixirStorageList[i].Storage += average;
                }
                elixirStorageList[i].ShowStorageImageEffect();
            }
            average = (count % elixirStorageList.Count) + lessThanCount;
            for (int i = 0; i != elixirStorageList.Count; ++i)
            {
                if (elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage > average)
                {
                    elixirStorageList[i].Storage += average;
                    count = 0;
                    return count;
                }
                average -= elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage;
                elixirStorageList[i].Storage = elixirStorageList[i].MaxStorage;
            }
        }
        return count;
    }
    /// <summary>
    /// Variant of StorageAdd whose overflow pool also includes Resource_02 buildings (for gold) or
    /// Resource_01 buildings (for elixir), alongside the storage types. The town step and the
    /// distribution steps are identical.
    /// </summary>
    public static int StorageAdd2(int count, ProductionType type)
    {
        if (townList.Count == 0)
        {
            Debug.LogError("Line 206 ---< Map.cs >--- | error : townList == 0 !");
            return count;
        }
        mTown = townList[0] as Town;
        if (type == ProductionType.Golds)
        {
            if (mTown.GoldStorage + count >= mTown.MaxGoldStorage)
            {
                count = mTown.GoldStorage + count - mTown.MaxGoldStorage;
                mTown.GoldStorage = mTown.MaxGoldStorage;
            }
            else
            {
                mTown.GoldStorage += count;
                count = 0;
            }
            if (count == 0)
            {
                return count;
            }
            List<ResourceBuilding> goldStorageList = new List<ResourceBuilding>();
            for (int i = 0; i != resourceBuildingList.Count; ++i)
            {
                // No null check before MType here, so resourceBuildingList must hold no nulled
                // slots when this method runs.
                if (resourceBuildingList[i].MType == AllBuildingName.Resource_02 || resourceBuildingList[i].MType == AllBuildingName.Resource_04)
                {
                    if (!resourceBuildingList[i].IsConstructionFinish && resourceBuildingList[i].Level == 1 && !resourceBuildingList[i].IsUpgrade)
                    {
                        continue;
                    }
                    goldStorageList.Add(resourceBuildingList[i] as ResourceBuilding);
                }
            }
            if (goldStorageList.Count == 0)
            {
                Debug.LogWarning("line 232 ---< Map.cs >--- | error : goldStorageList.Count == 0 !");
                return count;
            }
            int tempCount = 0;
            for (int i = 0; i != goldStorageList.Count; ++i)
            {
                tempCount += goldStorageList[i].MaxStorage - goldStorageList[i].Storage;
            }
            if (tempCount < count)
            {
                for (int i = 0; i != goldStorageList.Count; ++i)
                {
                    goldStorageList[i].Storage = goldStorageList[i].MaxStorage;
                }
                count -= tempCount;
                return count;
            }
            int average = count / goldStorageList.Count;
            int lessThanCount = 0;
            for (int i = 0; i != goldStorageList.Count; ++i)
            {
                if (average > goldStorageList[i].MaxStorage - goldStorageList[i].Storage)
                {
                    lessThanCount += average - goldStorageList[i].MaxStorage + goldStorageList[i].Storage;
                    goldStorageList[i].Storage = goldStorageList[i].MaxStorage;
                }
                else
                {
                    goldStorageList[i].Storage += average;
                }
                goldStorageList[i].ShowStorageImageEffect();
            }
            average = (count % goldStorageList.Count) + lessThanCount;
            for (int i = 0; i != goldStorageList.Count; ++i)
            {
                if (goldStorageList[i].MaxStorage - goldStorageList[i].Storage > average)
                {
                    goldStorageList[i].Storage += average;
                    count = 0;
                    return count;
                }
                average -= goldStorageList[i].MaxStorage - goldStorageList[i].Storage;
                goldStorageList[i].Storage = goldStorageList[i].MaxStorage;
            }
        }
        else
        {
            if (mTown.ElixirStorage + count >= mTown.MaxElixirStorage)
            {
                count = mTown.ElixirStorage + count - mTown.MaxElixirStorage;
                mTown.ElixirStorage = mTown.MaxElixirStorage;
            }
            else
            {
                mTown.ElixirStorage += count;
                count = 0;
            }
            if (count == 0)
            {
                return count;
            }
            List<ResourceBuilding> elixirStorageList = new List<ResourceBuilding>();
            for (int i = 0; i != resourceBuildingList.Count; ++i)
            {
                if (resourceBuildingList[i].MType == AllBuildingName.Resource_01 || resourceBuildingList[i].MType == AllBuildingName.Resource_03)
                {
                    if (!resourceBuildingList[i].IsConstructionFinish && resourceBuildingList[i].Level == 1 && !resourceBuildingList[i].IsUpgrade)
                    {
                        continue;
                    }
                    elixirStorageList.Add(resourceBuildingList[i] as ResourceBuilding);
                }
            }
            if (elixirStorageList.Count == 0)
            {
                return count;
            }
            int tempCount = 0;
            for (int i = 0; i != elixirStorageList.Count; ++i)
            {
                tempCount += elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage;
            }
            if (tempCount < count)
            {
                for (int i = 0; i != elixirStorageList.Count; ++i)
                {
                    elixirStorageList[i].Storage = elixirStorageList[i].MaxStorage;
                }
                count -= tempCount;
                return count;
            }
            int average = count / elixirStorageList.Count;
            int lessThanCount = 0;
            for (int i = 0; i != elixirStorageList.Count; ++i)
            {
                if (average > elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage)
                {
                    lessThanCount += average - elixirStorageList[i].MaxStorage + elixirStorageList[i].Storage;
                    elixirStorageList[i].Storage = elixirStorageList[i].MaxStorage;
                }
                else
                {
                    elixirStorageList[i].Storage += average;
                }
                elixirStorageList[i].ShowStorageImageEffect();
            }
            average = (count % elixirStorageList.Count) + lessThanCount;
            for (int i = 0; i != elixirStorageList.Count; ++i)
            {
                if (elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage > average)
                {
                    elixirStorageList[i].Storage += average;
                    count = 0;
                    return count;
                }
                average -= elixirStorageList[i].MaxStorage - elixirStorageList[i].Storage;
                elixirStorageList[i].Storage = elixirStorageList[i].MaxStorage;
            }
        }
        return count;
    }
    /// <summary>
    /// Rebuilds storage instead of subtracting from each building. For gold, with a total of 1200
    /// and count 300, every gold store is zeroed and 900 is re-added through StorageAdd, so the
    /// town refills first and the rest is spread evenly.
    /// </summary>
    public static void StorageReduce(int count, ProductionType type)
    {
        if (type == ProductionType.Golds)
        {
            count = TotalGolds - count;
            ClearAllOfGoldsStorageData();
        }
        else if (type == ProductionType.Elixir)
        {
            count = TotalElixirs - count;
            ClearAllOfElixirsStorageData();
        }
        // A request larger than the total leaves nothing stored rather than a negative amount.
        count = count < 0 ? 0 : count;
        StorageAdd(count, type);
    }
    /// <summary>
    /// Zeroes every Resource_04 entry, including buildings still under first construction, and the
    /// town's gold if a town exists.
    /// </summary>
    private static void ClearAllOfGoldsStorageData()
    {
        for (int i = 0; i != ResourceBuildingList.Count; ++i)
        {
			if (ResourceBuildingList[i] == null)
			{
				continue;
			}
			
            if (ResourceBuildingList[i].MType == AllBuildingName.Resource_04)
            {
                ResourceBuilding tempResource_04 = ResourceBuildingList[i] as ResourceBuilding;
                tempResource_04.Storage = 0;
            }
        }
        if (TownList.Count > 0)
        {
            Town tempTown = TownList[0] as Town;
            tempTown.GoldStorage = 0;
        }
    }
    /// <summary>
    /// Elixir counterpart: zeroes Resource_03 storage and the town's ElixirStorage.
    /// </summary>
    private static void ClearAllOfElixirsStorageData()
    {
        for (int i = 0; i != ResourceBuildingList.Count; ++i)
        {
			if (ResourceBuildingList[i] == null)
			{
				continue;
			}
			
            if (ResourceBuildingList[i].MType == AllBuildingName.Resource_03)
            {
                ResourceBuilding tempResource_03 = ResourceBuildingList[i] as ResourceBuilding;
                tempResource_03.Storage = 0;
            }
        }
        if (TownList.Count > 0)
        {
            Town tempTown = TownList[0] as Town;
            tempTown.ElixirStorage = 0;
        }
    }
    /// <summary>
    /// Does nothing when the main menu is absent, such as in the editor or outside the menu scene.
    /// </summary>
    public static void RefreshMoney()
    {
        if (MainMenu.self != null)
        {
            MainMenu.self.RefreshMoney();
        }
    }

	/// <summary>
	/// Decides whether a build on target can start. Building a WorkerHouse needs no idle worker.
	/// For the other types, the loop returns as soon as it finds an idle worker house: walls,
	/// Army_04, Defense_06, Decorate and Hinder types get a null house, and any other type gets
	/// that house. If no house is idle, the result is false.
	/// </summary>
	public static WorkerInfo GetOneSleepWorker(Building target)
    {
		WorkerInfo tempWorkerInfo = new WorkerInfo();
        // WorkerHouse targets succeed even when every worker is busy.
        if (target.MType == AllBuildingName.WorkerHouse)
		{
			tempWorkerInfo.isHaveIdleWorker = true;
            tempWorkerInfo.mWorkerHouse = null;
            return tempWorkerInfo;
		}
        for (int i = 0; i != workerHouseList.Count; ++i)
        {
            WorkerHouse tempWorkerHouse = workerHouseList[i] as WorkerHouse;
            if (!tempWorkerHouse.IsWorking)
            {
                // 若是建造墙壁、障碍物、坑、装饰物、英雄神殿则不需要使用工人
                if (target.MType == AllBuildingName.Defense_02 ||
                    target.MType == AllBuildingName.Army_04 ||
                    target.MType == AllBuildingName.Defense_06 ||
                    target.MType.ToString().Contains("Decorate") ||
                    target.MType.ToString().Contains("Hinder"))
                {
                    tempWorkerInfo.isHaveIdleWorker = true;
                    tempWorkerInfo.mWorkerHouse = null;
                    return tempWorkerInfo;
                }
				
				tempWorkerInfo.isHaveIdleWorker = true;
                tempWorkerInfo.mWorkerHouse = tempWorkerHouse;
                return tempWorkerInfo;
            }
        }
		
		// Reached when the list is empty or every house is working. This includes the no-worker
		// types, because their check sits inside the idle branch.
		tempWorkerInfo.isHaveIdleWorker = false;
        tempWorkerInfo.mWorkerHouse = null;
		return tempWorkerInfo;
    }

    /// <summary>
    /// Moves soldiers from the head of each training queue into MTrainFinishQueue while emptySpace
    /// covers their housing cost. With 5 free and costs 2, 2, 3 in one queue, the first two leave,
    /// 1 remains, and the 3 waits; the next queue is tried with the 1. Leftover space switches all
    /// queues to continuous production.
    /// </summary>
    public static void ContinueProductionSoldiers(int emptySpace)
    {
        int tempReduceNum = 0;
        for (int i = 0; i != totalTrainQueue.Count; ++i)
        {
            while (totalTrainQueue[i].MTrainInfos.Count > 0)
            {
                // Housing cost comes from config key "<soldier name>_Space", formed by casting the
                // queued int to AllSoldierNames, and is parsed as an int. A missing or non-numeric
                // value throws.
                tempReduceNum = int.Parse(Config.GetString((AllSoldierNames)totalTrainQueue[i].MTrainInfos[0] + "_Space"));
                if (emptySpace >= tempReduceNum)
                {
                    emptySpace -= tempReduceNum;
                    MTrainFinishQueue.Add(totalTrainQueue[i].MTrainInfos[0]);
                    totalTrainQueue[i].MTrainInfos.RemoveAt(0);
                    if (totalTrainQueue[i].MTrainInfos.Count == 0)
                    {
                        totalTrainQueue[i].IsModeTwo = false;
                    }
                    if (totalTrainQueue[i].MTrainInfos.Count == 0)
                    {
                        totalTrainQueue[i].IsStop = false;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        if (emptySpace > 0)
        {
            ContinueProductionSoldiers(true);
        }
    }
    /// <summary>
    /// Sets both IsContiuneProduction and IsGenericSoldier on every queue to the same value.
    /// </summary>
    public static void ContinueProductionSoldiers(bool isContiuneProduction)
    {
        for (int i = 0; i != totalTrainQueue.Count; ++i)
        {
            totalTrainQueue[i].IsContiuneProduction = isContiuneProduction;
            totalTrainQueue[i].IsGenericSoldier = isContiuneProduction;
        }
    }
    /// <summary>
    /// True only when the total free space covers the need and at least one single house has that
    /// much room on its own. For example, two houses with 3 free each pass the total for 5 but fail
    /// the per-house test. The per-house loop does not skip unfinished houses the way
    /// LeftHouseSpace does.
    /// </summary>
    public static bool CheckEmptySpace(int tempHouseSpace)
    {
        if (LeftHouseSpace < tempHouseSpace)
        {
            return false;
        }
        else
        {
            for (int i = 0; i != TotalHouse.Count; ++i)
            {
                if (TotalHouse[i].MaxTotalSpace - TotalHouse[i].TotalSpace >= tempHouseSpace)
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Returns 1 for every skill type; the argument is not read.
    /// </summary>
    public static int GetTheSkillLevel(AllSkillType skillType)
    {
        return 1;
    }
    /// <summary>
    /// Parses comma-terminated enum names such as "A,B,". Only text followed by a comma becomes an
    /// entry, so anything after the last comma is ignored, and an unknown name makes Enum.Parse
    /// throw.
    /// </summary>
    public static List<AllSkillType> DeserializationSkillType(string skillTypeStr)
    {
        string tempStr = string.Empty;
        List<AllSkillType> tempSkillTypeList = new List<AllSkillType>();
        while (skillTypeStr.Contains(","))
        {
            tempStr = skillTypeStr.Substring(0, skillTypeStr.IndexOf(','));
            tempSkillTypeList.Add((AllSkillType)System.Enum.Parse(typeof(AllSkillType), tempStr));
            skillTypeStr = skillTypeStr.Substring(skillTypeStr.IndexOf(',') + 1);
        }
        return tempSkillTypeList;
    }
    /// <summary>
    /// Parses entries of the form "id_level," and splits each one at its last underscore, so ids
    /// may contain underscores: "x_y_3," gives id "x_y" and level 3. A null value, an empty string
    /// or the literal "null" yields an empty list. As with skill types, the text after the final
    /// comma is dropped.
    /// </summary>
    public static List<EquipInfo> DeserializationEquipInfo(string equipInfoStr)
    {
        List<EquipInfo> tempEquipInfoList = new List<EquipInfo>();
        if (equipInfoStr == null || equipInfoStr.Equals(string.Empty) || equipInfoStr.Equals("null"))
        {
            return tempEquipInfoList;
        }
        string tempStr = string.Empty;
        while (equipInfoStr.Contains(","))
        {
            tempStr = equipInfoStr.Substring(0, equipInfoStr.IndexOf(','));
            EquipInfo tempEquipInfo = new EquipInfo();
            tempEquipInfo.id = tempStr.Substring(0, tempStr.LastIndexOf('_'));
            tempEquipInfo.level = int.Parse(tempStr.Substring(tempStr.LastIndexOf('_') + 1));
            equipInfoStr = equipInfoStr.Substring(equipInfoStr.IndexOf(',') + 1);
            tempEquipInfoList.Add(tempEquipInfo);
        }
        return tempEquipInfoList;
    }

    /// <summary>
    /// Counts live buildings of one type. WorkerHouse, walls and hero slots return their list
    /// sizes, and the town is always 1. Other names choose a list by the word in the enum name and
    /// skip null or destroyed entries. The name must contain Defense, Army, Resource, Decorate or
    /// Hinder, or the shared scratch list is reused from the previous call.
    /// </summary>
    public static int GetBuildingCurrentCount(AllBuildingName mBuildingName)
    {
        if (mBuildingName == AllBuildingName.WorkerHouse)
        {
            return WorkerHouseList.Count;
        }
        if (mBuildingName == AllBuildingName.Defense_02)
        {
            return WallsList.Count;
        }
        if (mBuildingName == AllBuildingName.Town)
        {
            return 1;
        }
        if (mBuildingName == AllBuildingName.Army_04)
        {
            return TotalHeroFlagList.Count;
        }
        // Hinder names are counted in StoneList, not HinderList.
        if (mBuildingName.ToString().Contains("Defense"))
        {
            tempBuildingList = DefenseBuildingList;
        }
        else if (mBuildingName.ToString().Contains("Army"))
        {
            tempBuildingList = ArmyList;
        }
        else if (mBuildingName.ToString().Contains("Resource"))
        {
            tempBuildingList = ResourceBuildingList;
        }
        else if (mBuildingName.ToString().Contains("Decorate"))
        {
            tempBuildingList = DecorateList;
        }
        else if (mBuildingName.ToString().Contains("Hinder"))
        {
            tempBuildingList = StoneList;
        }
        int tempValue = 0;
        for (int i = 0; i != tempBuildingList.Count; ++i)
        {
			if (tempBuildingList[i] != null && tempBuildingList[i].MType == mBuildingName && !tempBuildingList[i].IsDestroy)
            {
                tempValue += 1;
            }
        }
        // Defense_06 also contains "Defense", so the loop above counts it in DefenseBuildingList
        // first; this block discards that result and recounts in PitfallList.
        if (mBuildingName == AllBuildingName.Defense_06)
        {
            tempValue = 0;
            for (int i = 0; i != PitfallList.Count; ++i)
            {
                if (PitfallList[i] != null && PitfallList[i].MType == mBuildingName && !PitfallList[i].IsDestroy)
                {
                    tempValue += 1;
                }
            }
        }
        return tempValue;
    }

    /// <summary>
    /// Shared scratch reference set by GetBuildingCurrentCount and both RemoveBuildingInList
    /// overloads. It points at one of the live lists, so writes through it change that list.
    /// </summary>
    private static List<Building> tempBuildingList;
    /// <summary>
    /// The town limit is 1. Hero slots unlock one at a time up to HEROFLAGMAXCOUNT. Every other
    /// type reads its cap from the JSON object under "Town_Limit_&lt;TownLevel&gt;", keyed by the
    /// building enum name; a missing key or entry throws.
    /// </summary>
    public static int GetBuildingMaxCount(AllBuildingName mBuildingName)
    {
        if (mBuildingName == AllBuildingName.Town)
        {
            return 1;
        }
        if (mBuildingName == AllBuildingName.Army_04)
        {
            int userLevel = PlayerPrefs.GetInt("UserLevel");
            int tempCurrentCount = GetBuildingCurrentCount(mBuildingName);
            if (tempCurrentCount >= HEROFLAGMAXCOUNT)
            {
                return HEROFLAGMAXCOUNT;
            }
            // Looks up the unlock level for the next slot. With 2 slots built and
            // "Army_04_Unlock_3" giving unlockLevel 10, a saved UserLevel of 12 returns 3, while a
            // level of 8 returns 2.
            string jsonStr = Config.GetString("Army_04_Unlock_" + (tempCurrentCount + 1));
            JsonData jsonData = JsonMapper.ToObject<JsonData>(jsonStr);
            int needUserLevel = (int)jsonData["unlockLevel"];
            return userLevel >= needUserLevel ? tempCurrentCount + 1 : tempCurrentCount;
        }
        string jsonStr_2 = Config.GetString("Town_Limit_" + TownLevel);
        JsonData jsonData_2 = JsonMapper.ToObject<JsonData>(jsonStr_2);
        return (int)jsonData_2[mBuildingName.ToString()];
    }

    /// <summary>
    /// Removes the last entry of the list chosen by the name's category word. Only Defense, Army
    /// and Resource are handled; any other name uses the scratch list from the previous call. The
    /// list must not be empty.
    /// </summary>
    public static void RemoveBuildingInList(AllBuildingName mBuildingName)
    {
        if (mBuildingName.ToString().Contains("Defense"))
        {
            tempBuildingList = DefenseBuildingList;
        }

        else if (mBuildingName.ToString().Contains("Army"))
        {
            tempBuildingList = ArmyList;
        }

        else if (mBuildingName.ToString().Contains("Resource"))
        {
            tempBuildingList = ResourceBuildingList;
        }
        tempBuildingList.RemoveAt(tempBuildingList.Count - 1);
    }
    /// <summary>
    /// Nulls the slot instead of removing it, so the indexes of the other buildings stay valid;
    /// this is why most loops skip nulls. Special-case lists are checked before the category words,
    /// because Defense_02 and Defense_06 also contain "Defense".
    /// </summary>
    public static void RemoveBuildingInList(AllBuildingName mBuildingName, int index)
    {
        if (mBuildingName == AllBuildingName.Defense_06)
        {
            tempBuildingList = PitfallList;
        }
        else if (mBuildingName == AllBuildingName.Defense_02)
        {
            tempBuildingList = WallsList;
        }
        else if (mBuildingName == AllBuildingName.WorkerHouse)
        {
            tempBuildingList = WorkerHouseList;
        }
        else if (mBuildingName == AllBuildingName.Town)
        {
            tempBuildingList = TownList;
        }
        else if (mBuildingName.ToString().Contains("Defense"))
        {
            tempBuildingList = DefenseBuildingList;
        }
        else if (mBuildingName.ToString().Contains("Army"))
        {
            tempBuildingList = ArmyList;
        }
        else if (mBuildingName.ToString().Contains("Resource"))
        {
            tempBuildingList = ResourceBuildingList;
        }
        else if (mBuildingName.ToString().Contains("Decorate"))
        {
            tempBuildingList = DecorateList;
        }
        else if (mBuildingName.ToString().Contains("Hinder"))
        {
            tempBuildingList = StoneList;
        }
        tempBuildingList[index] = null;
    }

    /// <summary>
    /// Finds the first sprite whose name ends in "_" + endName and returns its index. If none
    /// matches, it logs a warning and returns 0, which callers cannot tell apart from a real match
    /// at index 0.
    /// </summary>
    public static int GetIndexInTargetCollectionData(tk2dSpriteCollectionData targetData, string endName)
    {
        for (int i = 0; i != targetData.spriteDefinitions.Length; ++i)
        {
            if (endName.Equals(targetData.spriteDefinitions[i].name.Substring(targetData.spriteDefinitions[i].name.LastIndexOf('_') + 1)))
            {
                return i;
            }
        }
        Debug.LogWarning("Line 2045 ---< Map.cs >--- | Method : GetIndexInTargetCollectionData() is get failed !");
        return 0;
    }
    /// <summary>
    /// Matches sprites named like "prefix_dir_end", comparing the second-to-last segment with
    /// directName and the last with endName: "a_left_3" matches ("left", "3"). Empty names are
    /// skipped, but a non-empty name with no underscore makes Substring throw.
    /// </summary>
    public static int GetIndexInTargetCollectionData(tk2dSpriteCollectionData targetData, string directName, string endName)
    {
        string tempStr = string.Empty;
        for (int i = 0; i != targetData.spriteDefinitions.Length; ++i)
        {
            tempStr = targetData.spriteDefinitions[i].name;
            if (tempStr.Equals(string.Empty))
            {
                continue;
            }
            // Cuts off the last segment, then keeps the text after the new last underscore, which
            // isolates the direction part.
            tempStr = tempStr.Substring(0, tempStr.LastIndexOf('_'));
            tempStr = tempStr.Substring(tempStr.LastIndexOf('_') + 1);
            if (tempStr.Equals(directName) && endName.Equals(targetData.spriteDefinitions[i].name.Substring(targetData.spriteDefinitions[i].name.LastIndexOf('_') + 1)))
            {
                return i;
            }
        }
        Debug.LogWarning("Line 2060 ---< Map.cs >--- | Method : GetIndexInTargetCollectionData() is get failed ! | directName : " + directName + " | endName : " + endName);
        return 0;
    }

    /// <summary>
    /// True as soon as any housing building holds at least one unit of occupied space; false for an
    /// empty housing list.
    /// </summary>
    public static bool CheckoutSoldiersCount()
    {
        for (int i = 0; i != TotalHouse.Count; ++i)
        {
            if (TotalHouse[i].TotalSpace > 0)
            {
                return true;
            }
        }
        return false;
    }

    // 获取建筑物的最高等级限制
    public static int GetBuildingMaxLevel(AllBuildingName mBuildingName)
    {
        // Fixed caps: one level for worker houses, hero slots and Defense_06, nine for walls, and
        // thirty for everything else.
        if (mBuildingName == AllBuildingName.WorkerHouse ||
            mBuildingName == AllBuildingName.Army_04 ||
            mBuildingName == AllBuildingName.Defense_06)
        {
            return 1;
        }
        if (mBuildingName == AllBuildingName.Defense_02)
        {
            return 9;
        }
        return 30;
    }

    // 在英雄神殿显示已选择的英雄
    public static void ShowSelectHeroInHeroHouse(List<HeroInfoEx> selectHeroList)
    {
        // Shows each selected hero on the slot whose ObjectId equals its houseObjectId, numbered
        // by selection order from 1. Heroes with no matching slot are not shown, and previously
        // shown heroes are not hidden here.
        curSelectHeroCount = selectHeroList.Count;
        for (int i = 0; i != selectHeroList.Count; ++i)
        {
            for (int j = 0; j != totalHeroFlagList.Count; ++j)
            {
                if (selectHeroList[i].houseObjectId.Equals(totalHeroFlagList[j].ObjectId))
                {
                    totalHeroFlagList[j].ShowSelectHero(selectHeroList[i].id, selectHeroList[i].starLevel, selectHeroList[i].level, selectHeroList[i].uid, selectHeroList[i].equipInfo, i + 1);
                }
            }
        }
    }

    // 设置要上阵英雄的实际英雄神殿位置
    public static bool SetSelectHeroHouseInfo(ref List<HeroInfoEx> selectHeroList)
    {
        // Only the first min(selected, slots) heroes are placed. The copied slot list shrinks as
        // slots are claimed, so each slot serves at most one hero.
        int tempCount = selectHeroList.Count < totalHeroFlagList.Count ? selectHeroList.Count : totalHeroFlagList.Count;
        int tempNextCount = 0;
        List<Army_04> tempHeroFlagList = new List<Army_04>();
        for (int i = 0; i != totalHeroFlagList.Count; ++i)
        {
            tempHeroFlagList.Add(totalHeroFlagList[i]);
        }
        bool isCanNotFind = false;
        // A hero whose saved slot is still free claims it; isCanNotFind is set true in that case.
        // Otherwise the hero is given the first unclaimed slot, its houseObjectId is rewritten and
        // the hero is shown there. This needs an unclaimed slot to remain.
        for (int i = 0; i != tempCount; ++i)
        {
            isCanNotFind = false;
            for (int j = 0; j < tempHeroFlagList.Count; j++)
            {
                if (selectHeroList[i].houseObjectId.Equals(tempHeroFlagList[j].ObjectId))
                {
                    tempHeroFlagList.RemoveAt(j);
                    tempNextCount++;
                    isCanNotFind = true;
                }
            }
            if (!isCanNotFind)
            {
                selectHeroList[i].houseObjectId = tempHeroFlagList[0].ObjectId;
                tempHeroFlagList[0].ShowSelectHero(selectHeroList[i].id, selectHeroList[i].starLevel, selectHeroList[i].level, selectHeroList[i].uid, selectHeroList[i].equipInfo, i + 1);
                tempHeroFlagList.RemoveAt(0);
            }
        }
        // Slots left unclaimed after placement hide whatever hero they showed before.
        for (int i = 0; i != tempHeroFlagList.Count; ++i)
        {
            tempHeroFlagList[i].HideSelectHero();
        }
        // Asks for an equipment request when the number of selected heroes changed since the last
        // placement, or when any placed hero had to move to a different slot.
        bool isRequestEquip = curSelectHeroCount != selectHeroList.Count || tempNextCount != tempCount ? true : false;
        curSelectHeroCount = selectHeroList.Count;
        return isRequestEquip;
    }

    // 检查是否所有敌人都已经死亡
    public static bool CheckoutAllEnemyIsDead()
    {
        // Returns true when the enemy list is empty as well as when every entry is dead.
        for (int i = 0; i != allEnemyArmyMan.Count; ++i)
        {
            if (!allEnemyArmyMan[i].IsDead)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Heroes are not destroyed one by one. The eleventh addition triggers DestroySelf on all of
    /// them, in insertion order, and empties the list, so up to ten stay alive until then.
    /// </summary>
    public static void DelayReleaseHeros(ArmyMan hero)
    {
        delayReleaseHerosList.Add(hero);
        if (delayReleaseHerosList.Count > 10)
        {
            while (delayReleaseHerosList.Count > 0)
            {
                delayReleaseHerosList[0].DestroySelf();
                delayReleaseHerosList[0] = null;
                delayReleaseHerosList.RemoveAt(0);
            }
        }
    }

    // 存储本地关卡英雄数据
    public static void SetLocalLevelHeroInfo(string signleLocalHeroData)
    {
        // Appends without checking for duplicates; ResetLocalLevelHeroInfoList or Clear empties
        // the list.
        localLevelHeroInfoList.Add(signleLocalHeroData);
    }
    public static void ResetLocalLevelHeroInfoList()
    {
        localLevelHeroInfoList.Clear();
    }

    // 保存障碍物数据
    public static void SetObstacleData(string data)
    {
        // Concatenates raw text. Any separators between pieces must already be part of data,
        // because nothing is inserted here.
        obstacleData += data;
    }

    // 上传障碍物数据
    public static void SubmitInitObstacleData()
    {
        // Sends the accumulated obstacle text with the saved user name, password and device id as
        // "addObstacleReq". keyList, dataList and typeList must stay the same length and order,
        // which is why each key is followed by its value and type.
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName");
        dataList.Add(PlayerPrefs.GetString("CurUserName"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("password");
        dataList.Add(PlayerPrefs.GetString("CurPassword"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("uid");
        dataList.Add(GUID);
        typeList.Add(SubmitDataType.String);
        keyList.Add("obstacleData");
        dataList.Add(obstacleData);
        typeList.Add(SubmitDataType.String);
        // With no logic connection the request is dropped after a warning; obstacleData is kept
        // for a later attempt.
        if (LogicConnection != null)
        {
            LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "addObstacleReq");
        }
        else
        {
            Debug.LogWarning("Line 2148 ---< Map.cs >--- | Connection.self == null !");
        }
    }

    // 更新进度
    public delegate void UpdateBigInternalReq_CallBack(string equipUid1, string equipUid2);
    /// <summary>
    /// Holds only the latest callback. A second UpdateBigInternalReq issued before a reply replaces
    /// the first caller's callback.
    /// </summary>
    public static Map.UpdateBigInternalReq_CallBack MUpdateBigInternalReq_CallBack;
    /// <summary>
    /// Stores the callback, then sends user name, password, device id and parentId as
    /// "updateBigInternalReq". The callback is stored even when the connection is missing and
    /// nothing is sent.
    /// </summary>
    public static void UpdateBigInternalReq(string bigLevelId, UpdateBigInternalReq_CallBack callBack)
    {
        MUpdateBigInternalReq_CallBack = callBack;
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName");
        dataList.Add(PlayerPrefs.GetString("CurUserName"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("password");
        dataList.Add(PlayerPrefs.GetString("CurPassword"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("uid");
        dataList.Add(GUID);
        typeList.Add(SubmitDataType.String);
        keyList.Add("parentId");
        dataList.Add(bigLevelId);
        typeList.Add(SubmitDataType.String);
        if (LogicConnection != null)
        {
            LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "updateBigInternalReq");
        }
        else
        {
            Debug.LogWarning("Line 2186 ---< Map.cs >--- | Map.LogicConnection == null !");
        }
    }

    // 前往进度关卡
    public delegate void OpenBigInternalReq_CallBack();
    public static Map.OpenBigInternalReq_CallBack MOpenBigInternalReq_CallBack;
    /// <summary>
    /// Same credential fields as the request above, without the device id. The message name depends
    /// on openMode: Gems sends the gems variant, and any other mode sends the Sns variant.
    /// </summary>
    public static void OpenBigInternalReq(string bigLevelId, OpenBigLevelMode openMode, OpenBigInternalReq_CallBack callBack)
    {
        MOpenBigInternalReq_CallBack = callBack;
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName");
        dataList.Add(PlayerPrefs.GetString("CurUserName"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("password");
        dataList.Add(PlayerPrefs.GetString("CurPassword"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("parentId");
        dataList.Add(bigLevelId);
        typeList.Add(SubmitDataType.String);
        if (LogicConnection != null)
        {
            LogicConnection.SendMessageToSFX(keyList, dataList, typeList, openMode == OpenBigLevelMode.Gems ? "updateBiginternalByGemsReq" : "updateBiginternalBySnsReq");
        }
        else
        {
            Debug.LogWarning("Line 2223 ---< Map.cs >--- | Map.LogicConnection == null !");
        }
    }

    // 获取当前进度状态
    public delegate void GetInternalStageHPStatusReq_CallBack(int leftHp);
    public static Map.GetInternalStageHPStatusReq_CallBack MGetInternalStageHPStatusReq_CallBack;
    /// <summary>
    /// Requests the remaining HP of one stage by smallId; the reply is expected to reach
    /// MGetInternalStageHPStatusReq_CallBack with that value.
    /// </summary>
    public static void GetInternalStageHPStatusReq(string smallLevelId, Map.GetInternalStageHPStatusReq_CallBack callBack)
    {
        MGetInternalStageHPStatusReq_CallBack = callBack;
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName");
        dataList.Add(PlayerPrefs.GetString("CurUserName"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("password");
        dataList.Add(PlayerPrefs.GetString("CurPassword"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("smallId");
        dataList.Add(smallLevelId);
        typeList.Add(SubmitDataType.String);
        if (LogicConnection != null)
        {
            LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getInternalStageHPStatusReq");
        }
        else
        {
            Debug.LogWarning("Line 2259 ---< Map.cs >--- | Map.LogicConnection == null !");
        }
    }

    // 使用宝石回复进度
    public delegate void UpdateInternalStageHpByGemsReq_CallBack();
    public static Map.UpdateInternalStageHpByGemsReq_CallBack MUpdateInternalStageHpByGemsReq_CallBack;
    /// <summary>
    /// Sends only user name and password; no stage id is included, so the server must infer the
    /// stage from the account.
    /// </summary>
    public static void UpdateInternalStageHpByGemsReq(UpdateInternalStageHpByGemsReq_CallBack callBack)
    {
        MUpdateInternalStageHpByGemsReq_CallBack = callBack;
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName");
        dataList.Add(PlayerPrefs.GetString("CurUserName"));
        typeList.Add(SubmitDataType.String);
        keyList.Add("password");
        dataList.Add(PlayerPrefs.GetString("CurPassword"));
        typeList.Add(SubmitDataType.String);
        if (LogicConnection != null)
        {
            LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "updateInternalStageHpByGemsReq");
        }
        else
        {
            Debug.LogWarning("Line 2277 ---< Map.cs >--- | Map.LogicConnection == null !");
        }
    }

    // 初始化兵种升级数据
    public static void InitResearchData(string data, string mode)
    {
        // Reads the current research id and remaining time, then fills the level map from two
        // comma lists paired by position, e.g. levelKey "a,b," with levelValue "3,1," gives a→3
        // and b→1. Ids already in the map keep their level, and valueArray must be at least as
        // long as keyArray.
        JsonData infoList = JsonMapper.ToObject<JsonData>(data);
        curReserachSoldierId = (string)infoList["curResearchId"];
        soldierLeftResearchTime = (int)infoList["researchTime"];
        string key = (string)infoList["levelKey"];
        char[] toRemoveChar = { ',' };
        string[] keyArray = key.Split(toRemoveChar, System.StringSplitOptions.RemoveEmptyEntries);
        key = (string)infoList["levelValue"];
        string[] valueArray = key.Split(toRemoveChar, System.StringSplitOptions.RemoveEmptyEntries);
        string tempValue = "1";
        for (int i = 0; i != keyArray.Length; ++i)
        {
            if (!mSoldiersLevelDic.TryGetValue(keyArray[i], out tempValue))
            {
                mSoldiersLevelDic.Add(keyArray[i], valueArray[i]);
            }
        }

        // A progress bar is built only outside "Battle" mode and only while research is running.
        if (mode != "Battle" && curReserachSoldierId != string.Empty && curReserachSoldierId != "None")
        {
            string tempStr = Config.GetString(curReserachSoldierId + "_" + GetSingleSoldiersLevel(curReserachSoldierId));
            JsonData tempJsonData = JsonMapper.ToObject<JsonData>(tempStr);
            int tempTotalResearchTime = (int)tempJsonData["spUpgradeTime"];
            // The total time for the current level comes from the config entry "<id>_<level>"
            // under "spUpgradeTime". A remaining time larger than the total is rejected with an
            // error before any bar is created.
            if (tempTotalResearchTime < soldierLeftResearchTime)
            {
                Debug.LogError("Line 2418 ---< Map.cs >--- | Error : Map.InitResearchData(string data) | totalResearchTime < soldierLeftResearchTime !");
                return;
            }
            // The bar is taken from the pool before the Army_02 building is looked up. If no such
            // building exists, the method returns with the bar detached from any building.
            GameObject tempResearchBar = ObjectPools.self.GetNeedObject("ResearchBar");
            Building tempArmyBuilding = null;
            if (!GetResearchBuilding(ref tempArmyBuilding))
            {
                return;
            }
            tempResearchBar.transform.parent = tempArmyBuilding.transform;
            // Positions the bar with the level-1 Army_02 life bar offset, whatever the building's
            // actual level.
            tempResearchBar.transform.localPosition = BuildingsDataSet.self.GetTargetBuildingData(AllBuildingName.Army_02, 1).lifeBarPos;
            ResearchBar tempResearchScript = tempResearchBar.GetComponent<ResearchBar>();
            // Connects the bar's timer events to the bar's own handlers before the fill starts, so
            // the countdown can report progress and completion.
            tempResearchScript.mTimeBar.MReduceTime += tempResearchScript.ReduceTime;
            tempResearchScript.mTimeBar.Finish += tempResearchScript.Finish;
            tempResearchScript.mTimeBar.TotalFillTime = tempTotalResearchTime;
            tempResearchScript.mTimeBar.LeftFillTime = soldierLeftResearchTime;
            tempResearchScript.mTimeBar.IsFilling = true;
            tempResearchScript.icon.spriteName = "Icon_" + curReserachSoldierId;
            soldierResearchBarList.Add(tempResearchScript);
        }
    }
    /// <summary>
    /// Used when research starts fresh: the total and the remaining time are both researchTime, so
    /// the bar begins with the full duration left. Bar creation follows the same steps as the
    /// string overload.
    /// </summary>
    public static void InitResearchData(string soldierId, int researchTime)
    {
        curReserachSoldierId = soldierId;
        soldierLeftResearchTime = researchTime;
        GameObject tempResearchBar = ObjectPools.self.GetNeedObject("ResearchBar");
        Building tempArmyBuilding = null;
        if (!GetResearchBuilding(ref tempArmyBuilding))
        {
            return;
        }
        tempResearchBar.transform.parent = tempArmyBuilding.transform;
        tempResearchBar.transform.localPosition = BuildingsDataSet.self.GetTargetBuildingData(AllBuildingName.Army_02, 1).lifeBarPos;
        ResearchBar tempResearchScript = tempResearchBar.GetComponent<ResearchBar>();
        tempResearchScript.mTimeBar.MReduceTime += tempResearchScript.ReduceTime;
        tempResearchScript.mTimeBar.Finish += tempResearchScript.Finish;
        tempResearchScript.mTimeBar.TotalFillTime = researchTime;
        tempResearchScript.mTimeBar.LeftFillTime = soldierLeftResearchTime;
        tempResearchScript.mTimeBar.IsFilling = true;
        tempResearchScript.icon.spriteName = "Icon_" + curReserachSoldierId;
        soldierResearchBarList.Add(tempResearchScript);
    }
    /// <summary>
    /// Unknown ids count as level 1; a stored value that is not an integer makes int.Parse throw.
    /// </summary>
    public static int GetSingleSoldiersLevel(string id)
    {
        string tempStr = "1";
        if (mSoldiersLevelDic.TryGetValue(id, out tempStr))
        {
            return int.Parse(tempStr);
        }
        return 1;
    }
    /// <summary>
    /// Raises a known id by one; an unknown id, implicitly at level 1, is stored as "2".
    /// </summary>
    private static void SetSingleSoldiersLevelUp(string id)
    {
        string tempStr = "1";
        if (mSoldiersLevelDic.TryGetValue(id, out tempStr))
        {
            mSoldiersLevelDic[id] = (int.Parse(tempStr) + 1).ToString();
            return;
        }
        mSoldiersLevelDic.Add(id, "2");
    }

    /// <summary>
    /// Picks the first Army_02 entry in armyList; it returns false and leaves tempBuilding
    /// unchanged when there is none.
    /// </summary>
    private static bool GetResearchBuilding(ref Building tempBuilding)
    {
        for (int i = 0; i != armyList.Count; ++i)
        {
            if (armyList[i].MType == AllBuildingName.Army_02)
            {
                tempBuilding = armyList[i];
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Updates only the stored remaining time; the progress bar's own timer is not touched.
    /// </summary>
    public static void SetResearchTime(int researchTime)
    {
        soldierLeftResearchTime = researchTime;
    }

    /// <summary>
    /// Stops and resets the first bar's timer, deactivates the bar and then calls its Finish
    /// handler. soldierResearchBarList must hold at least one bar.
    /// </summary>
    public static void ResearchFinish_Manual()
    {
        soldierResearchBarList[0].mTimeBar.IsFilling = false;
        soldierResearchBarList[0].mTimeBar.Reset();
        soldierResearchBarList[0].gameObject.SetActiveRecursively(false);
        soldierResearchBarList[0].Finish();
    }
    /// <summary>
    /// Raises the researched soldier's level, marks research idle and drops the bar references. A
    /// warning is logged if more than one bar was tracked.
    /// </summary>
    public static void ResearchFinish()
    {
        SetSingleSoldiersLevelUp(curReserachSoldierId);
        curReserachSoldierId = "None";
        soldierLeftResearchTime = 0;
        if (soldierResearchBarList.Count > 1)
        {
            Debug.LogWarning("Line 2575 ---< Map.cs >--- | Warning : Method < ResearchFinish() > soldierResearchBarList.cout : " + soldierResearchBarList.Count + " !");
        }
        soldierResearchBarList.Clear();
    }

    /// <summary>
    /// Read-only through ObstacleMaxCount; nothing in this class compares it with ObstacleCount.
    /// </summary>
    private static int obstacleMaxCount = 20;
    /// <summary>
    /// Default value returned by PlayerName until the setter assigns another.
    /// </summary>
    private static string playerName = "GALTEVIO";

    /// <summary>
    /// Shared parameter lists for every server request in this class. Each request clears and
    /// refills all three, so two requests must not be built at the same time.
    /// </summary>
    private static System.Collections.Generic.List<string> keyList = new List<string>();
    private static System.Collections.Generic.List<string> dataList = new List<string>();
    private static System.Collections.Generic.List<SubmitDataType> typeList = new List<SubmitDataType>();

    // 显示技能字样
    public static void ShowSkillTitle(Vector3 titlePos, string text, Color mColor)
    {
        // Shows the text 2.2 units above the given position, leaving x and z unchanged.
        DataText.self.ShowText(new Vector3(titlePos.x, titlePos.y + 2.2f, titlePos.z), text, mColor);
    }

    // 播放技能卡播放技能特效
    public static void ShowSkillCardEffects(int posIndex, string skillId)
    {
        // Forwards straight to UISkillEffect with the same slot index and skill id.
        UISkillEffect.ShowUIEffect(posIndex, skillId);
    }

    // 获取随机格子（返回值："true" 存在格子， "false" 不存在格子）
    public static bool GetCanUseRandomPos(AllBuildingName typeName, ref int randomRaw, ref int randomColumn, GetRandomPosMode mode)
    {
        // Searches square rings around a centre for a free cell that can hold a building of the
        // given size, returning it through the ref arguments. Obstacles use rings in random order
        // and buildings use them in order. Returns false when every ring has been drawn without a
        // fit.
        int centerRaw = Raws / 2, centerColumn = Columns / 2;
        int lawnRange = 0;
        // Odd footprints centre on cell 47 and even ones on 48, and lawnRange is the half-size
        // passed to CheckFourPoint. Any other range keeps the map centre and a lawnRange of 0.
        switch (BuildingsDataSet.self.GetCurBuildingLawnRange(typeName))
        {
            case LawnRange.Area_1_1:
                {
                    centerRaw = 47; centerColumn = 47;
                    lawnRange = 1;
                }
                break;
            case LawnRange.Area_2_2:
                {
                    centerRaw = 48; centerColumn = 48;
                    lawnRange = 2;
                }
                break;
            case LawnRange.Area_3_3:
                {
                    centerRaw = 47; centerColumn = 47;
                    lawnRange = 3;
                }
                break;
            case LawnRange.Area_4_4:
                {
                    centerRaw = 48; centerColumn = 48;
                    lawnRange = 4;
                }
                break;
            case LawnRange.Area_5_5:
                {
                    centerRaw = 47; centerColumn = 47;
                    lawnRange = 5;
                }
                break;
            default:
                break;
        }
        // Square of half-width notSetArea around the centre that is never offered. With an
        // obstacle at centre 48 it spans rows and columns 38 to 58.
        int notSetArea = mode == GetRandomPosMode.Obstacle ? notSetArea_Obstacle : notSetArea_Building;
        int leftRaw = centerRaw - notSetArea;
        int rightRaw = centerRaw + notSetArea;
        int leftColumn = centerColumn - notSetArea;
        int rightColumn = centerColumn + notSetArea;
        // Despite the names, curRaw and curColumn hold the top and bottom rows of a ring, and
        // curMinRaw and curMaxRaw hold its left and right columns.
        int curRaw = leftRaw;
        int curColumn = rightRaw;
        int curMinRaw = leftColumn;
        int curMaxRaw = rightColumn;
        List<int> tempRaws = new List<int>();
        List<int> tempColumns = new List<int>();
        int tempBestInValue = mode == GetRandomPosMode.Obstacle ? 1 : 8; // 按照正常物件大小（2*2）来算
        int tempIntelValue = cellIntervalInTheory + tempBestInValue;
        // Number of rings. For an obstacle with Area_2_2: leftRaw 38 and spacing 2 + 1 give (38 -
        // 2 - 3) / 2 = 16 rings. For a building with Area_3_3: leftRaw 41 and spacing 2 + 8 give
        // (41 - 3 - 10) / 2 = 14 rings.
        int tempCount = ((leftRaw - lawnRange - tempIntelValue) / 2);
        List<int> tempParam = new List<int>();
        for (int i = 0; i < tempCount; ++i)
        {
            tempParam.Add(i + 1);
        }
        while (tempParam.Count > 0)
        {
            tempRaws.Clear();
            tempColumns.Clear(); // 每循环一圈，临时列表需清空
            int param = mode == GetRandomPosMode.Obstacle ? UnityEngine.Random.Range(0, tempParam.Count) : 0; // 若是障碍物则需要跳跃摆放，否则从外到内摆放
            // Ring k lies 2k cells beyond the free square. For centre 48 with exclusion 10, ring 1
            // uses rows 36 and 60 and columns 36 to 60. Because buildings always take entry 0,
            // they try the rings in the order 1, 2, 3, moving outward.
            curRaw = leftRaw - cellIntervalInTheory * tempParam[param];
            curColumn = rightRaw + cellIntervalInTheory * tempParam[param];
            curMinRaw = leftColumn - cellIntervalInTheory * tempParam[param];
            curMaxRaw = rightColumn + cellIntervalInTheory * tempParam[param];
            tempParam.RemoveAt(param);
            // 保存的坐标点是左、右边的格子
            for (int i = curMinRaw; i <= curMaxRaw; i += cellIntervalInTheory)
            {
                tempRaws.Add(curRaw);
                tempColumns.Add(i);
                tempRaws.Add(curColumn);
                tempColumns.Add(i);
            }
            // 保存的坐标点一半是上、一半是下的格子
            for (int i = curRaw + cellIntervalInTheory; i < curColumn; i += cellIntervalInTheory)
            {
                tempRaws.Add(i);
                tempColumns.Add(curMinRaw);
                tempRaws.Add(i);
                tempColumns.Add(curMaxRaw);
            }

            // Each pass draws a random candidate on the ring. A rejected candidate is removed from
            // both parallel lists, so it is not drawn again in this ring.
            for (int i = 0; i < tempRaws.Count; ++i)
            {
                param = UnityEngine.Random.Range(0, tempRaws.Count);
                // A candidate is accepted when its own cell has no lawn and the square around it,
                // checked by CheckFourPoint, has no cell marked Exist.
                if (MapsInfos[(int)WJ_Math.CalculateIndex(tempRaws[param], tempColumns[param], Columns)].M_LawnState == LawnState.Not
                    && CheckFourPoint(tempRaws[param], tempColumns[param], lawnRange))
                {
                    randomRaw = tempRaws[param];
                    randomColumn = tempColumns[param];
                    return true;
                }
                else
                {
                    tempRaws.RemoveAt(param);
                    tempColumns.RemoveAt(param);
                }
            }
        }
        return false;
    }

    // 检测四个角的可放下区域,检测区域大小是由物件的中心点向四周扩散
    // border代表物件的格子中心，与对应建筑的LawLevel有关"范围大小"
    private static bool CheckFourPoint(int checkRaw, int checkColumn, int border)
    {
        // Checks the (2 * border + 1)² cells centred on the point; border 2 checks a 5 × 5 block
        // of 25 cells. Any cell marked Exist rejects the spot, and border 0 checks the point
        // alone.
        for (int i = checkRaw - border; i <= checkRaw + border; ++i)
        {
            for (int j = checkColumn - border; j <= checkColumn + border; ++j)
            {
                if (MapsInfos[(int)WJ_Math.CalculateIndex(i, j, Columns)].M_LawnState == LawnState.Exist)
                {
                    return false;
                }
            }
        }
        return true;
    }

    // 激活游戏物体
    public static void SetActiveObj(int index)
    {
        // Forwards to Managers when present, otherwise to the level editor. With neither present,
        // nothing happens.
        if (Managers.self != null)
        {
            Managers.self.SetActiveObj(index);
        }
        else if (LevelEditor.self != null)
        {
            LevelEditor.self.SetActiveObj(index);
        }
    }
    // 失活游戏物体
    public static void SetInActiveObj(int index)
    {
        if (Managers.self != null)
        {
            Managers.self.SetInActiveObj(index);
        }
        else if (LevelEditor.self != null)
        {
            LevelEditor.self.SetInActiveObj(index);
        }
    }

    // 获取谷歌平台支付的物品ID
    public static string GetGoogleID(AllBuildingName mTreasureName)
    {
        // Maps the five ba000x names to fixed store product ids; any other name returns an empty
        // string.
        string tempStr = string.Empty;
        switch (mTreasureName)
        {
            case AllBuildingName.ba0001:
                tempStr = "cocmagicbone300";
                break;
            case AllBuildingName.ba0002:
                tempStr = "cocmagicbone301";
                break;
            case AllBuildingName.ba0003:
                tempStr = "cocmagicbone302";
                break;
            case AllBuildingName.ba0004:
                tempStr = "cocmagicbone303";
                break;
            case AllBuildingName.ba0005:
                tempStr = "cocmagicbone305";
                break;
            default:
                break;
        }
        return tempStr;
    }
    /// <summary>
    /// Sends the purchase proof with user name and password as "treasureReq". gems and
    /// resourceCount are always sent as the text "0" and marked Int.
    /// </summary>
    public static void SubmitSuccessByGooglePay(string productId, string orginalJson, string siginal, string flag)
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
        keyList.Add("ProductId");
        dataList.Add(productId);
        typeList.Add(SubmitDataType.String);
        keyList.Add("gems");
        dataList.Add("0");
        typeList.Add(SubmitDataType.Int);
        keyList.Add("resourceCount");
        dataList.Add("0");
        typeList.Add(SubmitDataType.Int);
        keyList.Add("orginalJson");
        dataList.Add(orginalJson);
        typeList.Add(SubmitDataType.String);
        keyList.Add("siginal");
        dataList.Add(siginal);
        typeList.Add(SubmitDataType.String);
        keyList.Add("flag");
        dataList.Add(flag);
        typeList.Add(SubmitDataType.String);
        if (LogicConnection != null)
        {
            LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "treasureReq");
        }
        else
        {
            Debug.LogWarning("Line 2889 ---< Map.cs >--- | Map.LogicConnection == null !");
        }
    }

    /// <summary>
    /// Logs the response fields and hides the loading UI. firstPayState 1 sets the player's
    /// first-pay flag. result 100 adds BuyGemsCount to the saved TotalGems, refreshes the money
    /// display and shows UI10871 in green; 101 shows UI10872 in red; other results change nothing
    /// more. MainMenu.self must exist.
    /// </summary>
    public static void AndroidPayResponseFromMyServer(string transactionId, string developUserName, int status, int result, int firstPayState)
    {
        Debug.Log("---------------------------- < IOSPay.Respones.Debug > ----------------------------");
        Debug.Log("transactionId : " + transactionId);
        Debug.Log("developUserName : " + developUserName);
        Debug.Log("status : " + status);
        Debug.Log("result : " + result);
        Debug.Log("firstPayState : " + firstPayState);
        Debug.Log("---------------------------- < IOSPay.Respones.Debug > ----------------------------");
        MainMenu.self.HideLoading();
        if (firstPayState == 1)
        {
            PlayerInfoForUI.GetSingleton().FirstPayState = 1;
        }
        if (result == 101)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10872), Color.red);
        }
        else if (result == 100)
        {
            TotalGems += BuyGemsCount;
            RefreshMoney();
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10871), Color.green);
        }
    }

    /// <summary>
    /// Sends the signed receipt text with user name and password as "appleBuyGemsReq"; the gem
    /// count is not part of the request.
    /// </summary>
    public static void SubmitSuccessByIOSPay(string base64SignKey)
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
        keyList.Add("base64Sign");
        dataList.Add(base64SignKey);
        typeList.Add(SubmitDataType.String);
        if (LogicConnection != null)
        {
            LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "appleBuyGemsReq");
        }
        else
        {
            Debug.LogWarning("Line 2889 ---< Map.cs >--- | Map.LogicConnection == null !");
        }
    }
    /// <summary>
    /// Same handling as AndroidPayResponseFromMyServer: BuyGemsCount, set before the purchase, is
    /// what gets credited on result 100.
    /// </summary>
    public static void IOSPayResponseFromMyServer(string transactionId, string developUserName, int status, int result, int firstPayState)
    {
        Debug.Log("---------------------------- < IOSPay.Respones.Debug > ----------------------------");
        Debug.Log("transactionId : " + transactionId);
        Debug.Log("developUserName : " + developUserName);
        Debug.Log("status : " + status);
        Debug.Log("result : " + result);
        Debug.Log("firstPayState : " + firstPayState);
        Debug.Log("---------------------------- < IOSPay.Respones.Debug > ----------------------------");
        MainMenu.self.HideLoading();
        if (firstPayState == 1)
        {
            PlayerInfoForUI.GetSingleton().FirstPayState = 1;
        }
        if (result == 101)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10872), Color.red);
        }
        else if (result == 100)
        {
            TotalGems += BuyGemsCount;
            RefreshMoney();
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10871), Color.green);
        }
    }
    /// <summary>
    /// Saved under the "Lanuage" key as the enum's integer value, which GetSystemLanuage reads
    /// back.
    /// </summary>
    public static void SetSystemLanuage(Language mLanguage)
    {
        PlayerPrefs.SetInt("Lanuage", (int)mLanguage);
    }
    public static Language GetSystemLanuage(bool isAuto)
    {
        // Automatic mode maps the device language name "Chinese" to Chinese and every other
        // language to English.
        if (isAuto)
        {
            string temp = Application.systemLanguage.ToString();
            Language tempLan = temp == "Chinese" ? Language.Chinese : Language.English;
            return tempLan;
        }
        // The stored value defaults to 1 when the key is missing and is clamped into 0..1, so
        // out-of-range saves still give a valid enum value.
        int tempValue = PlayerPrefs.GetInt("Lanuage", 1);
        tempValue = Mathf.Clamp(tempValue, 0, 1);
        return (Language)tempValue;
    }

    // 自定义生成UUID
    public static string getUUID()
    {
        // The "N" format gives 32 hexadecimal digits without hyphens, and a new value is produced
        // on every call.
        return System.Guid.NewGuid().ToString("N");
    }
}
