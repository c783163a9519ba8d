/*
 * Runs a skill-test battle scene on a 97 by 97 isometric grid. At startup it builds or loads the
 * grid point positions, hands them to the static Map, makes sure a Town exists, spawns up to five
 * defending heroes and then unlocks input. Each frame, Update reads touches to pan and pinch-zoom
 * the map camera and to detect taps (the same object at touch start and end with little camera
 * movement). Taps select or place buildings, and in battle mode taps or long presses on the map
 * spawn the unit chosen through PutDownHero. Units, buildings and their lookup lists live in
 * static Map collections, and each building object's name ends in "_" plus its index in the
 * matching list, which is how a tapped object is traced back to its manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Scene singleton reached through self; its many fields carry state between Update frames, touch
/// phases and the startup coroutines, so a value written at touch start is often read again at
/// touch end.
/// </summary>
public class SkillTest : MonoBehaviour
{
    /// <summary>
    /// Interval in seconds between repeated placements while a long press keeps IsSetEnemy true;
    /// 0.2 allows five placement attempts per second.
    /// </summary>
    public float duration_armyMan = 0.2f;
    public float waitDuration = 0.03f;
    /// <summary>
    /// Seconds between dweller spawns while isGenericDweller is on; Update stops spawning once
    /// allDweller reaches maxDwellersCount.
    /// </summary>
    public float genericDwellerWaitTime = 1f;
    public int maxDwellersCount = 10;
    /// <summary>
    /// How long a finger must stay down on the map in battle mode before the press turns into
    /// continuous placement; lifting earlier counts as one tap placement.
    /// </summary>
    public float duration_operatorDelayTime = 0.5f;

    /// <summary>
    /// 屏幕比率.
    /// </summary>
    private float screenRate = 1.5f;

    /// <summary>
    /// Grid size in cells; the point generator lays out raws x columns = 9409 points, and the same
    /// values are passed to Map.InitMapInfo.
    /// </summary>
    private const byte raws = 97;
    private const byte columns = 97;

    /// <summary>
    /// Snapshot of a touched object plus the camera position at that moment; a pair of these, taken
    /// at touch start and touch end, decides whether a touch was a tap.
    /// </summary>
    public class CheckObj
    {
        public GameObject Obj;
        public Vector3 position;
    }

    /// <summary>
    /// lastObj is filled when a touch begins and curObj when it ends; CheckoutUpMessage compares
    /// them and nulls both Obj fields afterwards.
    /// </summary>
    private CheckObj lastObj = new CheckObj();
    private CheckObj curObj = new CheckObj();

    /// <summary>
    /// Cleared by the first soldier or hero placement in battle mode, which is the point where the
    /// attack is started and dwellers and workers are sent home.
    /// </summary>
    private bool isFirst = true;

    /// <summary>
    /// Local save data state or server.
    /// </summary>
    private bool isSaveLocal = true;

    /// <summary>
    /// While true, Update returns at once; Awake sets it and ReadData clears it after the town and
    /// defenders are in place, so no map input is processed during loading.
    /// </summary>
    public bool IsStopBigmapOperator { get; set; }

    public bool IsReplayMode { get; set; }

    public Building CheckBuildingManager
    {
        get
        {
            return checkBuildingManager;
        }
    }

    public int HeroCount
    {
        get
        {
            return heroCount;
        }
    }

    /// <summary>
    /// Border width in cells passed to Map.InitMapInfo; SearchEmptyPlace keeps chained placements
    /// at least Map.BorderWidth + offset cells from the grid edge.
    /// </summary>
    private const byte borderWidth = 8;

    /// <summary>
    /// Copied into Map.CastleRaw and Map.CastleColumn just before the map is initialised.
    /// </summary>
    private const byte castleRaw = 57;

    private const byte castleColumn = 0;

    /// <summary>
    /// Spacing in world units between neighbouring grid points; cellIntervalSqt is its square, so
    /// distance checks compare sqrMagnitude with 0.25 and avoid a square root, accepting points
    /// within 0.5 of a cell centre.
    /// </summary>
    private const float cellInterval = 0.5f;
    private const float cellIntervalSqt = 0.25f;

    /// <summary>
    /// 显示范围仅限于大地图的 156 x102(m) 的范围 | 显示的最大距离(m).
    /// </summary>
    private const float cameraShowMaxMetersX = 78;

    /// <summary>
    /// 显示范围仅限于大地图的 156 x102(m) 的范围 | 显示的最大距离(m).
    /// </summary>
    private const float cameraShowMaxMetersY = 51;

    /// <summary>
    /// 镜头显示最大视野 | 5.5f * 2 * 5.5f * 2 * 1.7777777 = 108.8888888.
    /// 本游戏镜头一直为宽屏幕比例.
    /// 所以此数值可以适用.
    /// </summary>
    private const float cameraOriginSize = 5.5f;

    /// <summary>
    /// 镜头显示最小视野.
    /// </summary>
    private const float cameraMinSize = 3;

    /// <summary>
    /// Largest distance the map camera may move between touch start and touch end for
    /// CheckoutUpMessage to still count the touch as a tap on the same object.
    /// </summary>
    private const float checkFactor = 0.5f;

    private const int buildingMoveFactor = 3;

    private const float moveCheckFactor0 = 0.5f;
    private const float moveCheckFactor1 = 1.5f;

    /// <summary>
    /// When true the grid points are created as objects and measured at startup; when false they
    /// are read from the MapInfo text resource.
    /// </summary>
    public bool isGenerateMapPoint = true;

    private const string mapInfoPath = "/Resources/";

    private const string mapInfoFileName = "MapInfo";

    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    [HideInInspector]
    public static SkillTest self;

    /// <summary>
    /// Dwellers created by GenericDweller; its count is compared with maxDwellersCount to stop
    /// spawning, and Button_BackToTown walks it.
    /// </summary>
    [HideInInspector]
    public List<Dweller> allDweller;

    public Language mLanguage;

    public AccountInfo mAccountInfo;

    /// <summary>
    /// The point.
    /// </summary>
    public GameObject point;

    /// <summary>
    /// The point parent.
    /// </summary>
    public GameObject pointParent;

    public GameObject boxPanel;

    public Recharge mRecharge;

    public GameObject dwellerParent;

    public GameObject enemyArmyManParent;

    public Transform armyManParent;

    public GameObject buildingParent;

    public Camera camera_bigmap;

    public UISlider zoomBar;

    public UILabel label_DwellerCount;

    public UILabel label_SoldierCount;

    /// <summary>
    /// 防止点击穿透的按钮.
    /// </summary>
    public GameObject dontTouch;

    public GameObject battleMenu;

    /// <summary>
    /// Temporary point objects from the grid generator; emptied after measurement unless isDebug is
    /// set, which is why the SetActiveObj family return early when it is empty.
    /// </summary>
    private List<GameObject> allObj;

    /// <summary>
    /// Set when a Town is confirmed; BuyBuilding refuses a second Town, and ReadData buys one
    /// automatically if it is still false.
    /// </summary>
    private bool isHaveTown;

    /// <summary>
    /// 计算地图的缩小最大值.
    /// </summary>
    private float cameraMaxSize;

    #region Variable of Map Point

    /// <summary>
    /// World positions of the grid points, with z holding a depth value; passed together with
    /// allPointsLocal to Map.InitMapInfo.
    /// </summary>
    private List<Vector3> allPoints;

    private List<Vector3> allPointsLocal;

    private List<Transform> allPointTransform;

    private Vector3 tempPointPos;

    #endregion

    #region Camera Layer

    public string backScene;

    #endregion

    #region Variable of Map

    /// <summary>
    /// 地图中需要移动的 X 值.
    /// </summary>
    private float origin_x;
    /// <summary>
    /// 地图中需要开始移动的  值.
    /// </summary>
    private float origin_y;

    #endregion

    #region Variable of Hero

    private int heroCount;

    public HeroRecreation mHeroRecreation;

    #endregion

    #region Variable of Enemy

    /// <summary>
    /// Enables the timed dweller spawn in Update; set by ResetDweller and cleared once the cap is
    /// reached.
    /// </summary>
    private bool isGenericDweller;

    private float curTime_genericDweller;

    private int dwellerCount;

    private int enemyArmyManCount;

    /// <summary>
    /// Cell index of the last placement found by the full scan in SetEnemyStartPos; 0 means none
    /// yet, so cell 0 never takes the fast path.
    /// </summary>
    private int lastPosIndex;

    private float curTime_genericArmyMan;

    private Vector3 tempEnemyPos;

    /// <summary>
    /// True between a battle-mode press on the map and the first of: release, a move of more than
    /// 15 pixels, or the deadline stored in curTime_operatorDelayTime.
    /// </summary>
    private bool isOperatorDelayTime;

    private float curTime_operatorDelayTime;

    /// <summary>
    /// Screen position of that press, used for the 15-pixel drag threshold.
    /// </summary>
    private Vector3 downMousePos;

    #endregion

    #region Variable of BigMap

    private Transform camera_bigmapTrans;

    private Vector3 originCameraMainPos;

    private Vector3 pressOffset;

    private Vector3 tempMousePos;

    /// <summary>
    /// Touch start in main-camera world space; pans move the camera by the finger's offset from
    /// this point, scaled by scaleRate, starting from beginCameraPos.
    /// </summary>
    private Vector3 beginMousePos;

    private Vector3 beginCameraPos;

    private Vector3 preBeginMousePos;

    //相机的拖拉移动范围.
    private float xRange;
    /// <summary>
    /// xRange and yRange are the half-extents within which the map camera centre may sit at the
    /// current zoom; CalculateCheckRange recomputes them and Camera_bigmapPosCheck enforces them.
    /// </summary>
    private float yRange;

    /// <summary>
    /// 计算相机移动比.
    /// </summary>
    private float scaleRate;

    /// <summary>
    /// True from a touch start until release, the start of a pinch, or a drag that leaves the Map
    /// collider; one-finger panning requires it.
    /// </summary>
    private bool isPress;

    #endregion

    #region Variable of Building

    private string pointName;

    /// <summary>
    /// True while a two-finger pinch is in progress; the first frame with two touches records the
    /// start distance and size in beginTouchOffset and tempCamera_bigMapSize.
    /// </summary>
    private bool isZoom;

    private float tempCamera_bigMapSize;

    private float beginTouchOffset;

    private float curTouchOffset;

    private Vector3 tempCamera_bigMapPos;

    /// <summary>
    /// Short zoom-out animation started when a pinch ends at the minimum size; factor_camera_bigmap
    /// is its progress.
    /// </summary>
    private bool isCamera_bigmapPlayBack;
    private float factor_camera_bigmap;

    private RaycastHit hitUI;
    private RaycastHit hitMap;
    private RaycastHit hitMapDown;

    //上一个建筑的管理器.
    private Building preCheckBuildingManager;
    //当前建筑的管理器.
    private Building checkBuildingManager;
    //当前建筑的物体.
    private Transform checkBuildingTrans;
    //当前建筑的实例 | 为当前建造的建筑进行确认取消操作的判断时添加的变量.
    //还可以防止重复建造物体.
    private GameObject curBulidingObj;

    /// <summary>
    /// Set by MoveBuilding() when a drag crosses a threshold and consumed in the same call.
    /// </summary>
    bool isStep;

    //购买建筑的管理器.
    private Building buyBuildingManager;
    //购买建筑的管理器的临时存储 | 用于继续购买时暂时存储.
    private Building tempBuyBuildingManager;
    //购买的建筑的名称.
    private AllBuildingName mBuyBuildingName;
    //购买的建筑的物体放置的位置 X 轴(raw).
    private byte buildRaw;
    //购买的建筑的物体放置的位置 Y 轴(column).
    private byte buildColumn;
    //购买的建筑的物体放置的位置的临时存储 X 轴(raw) | 用于继续购买时暂时存储.
    private byte tempBuildRaw;
    //购买的建筑的物体放置的位置的临时存储 Y 轴(column) | 用于继续购买时暂时存储.
    private byte tempBuildColumn;

    /// <summary>
    /// Names of the UI colliders hit at touch start and touch end; CheckHitUI only acts when they
    /// match.
    /// </summary>
    string lastObj_UI;
    string curObj_UI;


    //临时存储  用于  缓存  目前正在控制的管理器.
    private Building tempBuildingManager;
    //建造(移动)的物体的方向.
    BuildMoveDirection mBuildMoveDirection;

    /// <summary>
    /// Per-category counters that ReadData appends to loaded building names, so each name ends in
    /// the object's index in its Map list.
    /// </summary>
    int index_town;
    int index_Defense;
    int index_Army;
    int index_Decorate;
    int index_Wall;
    int index_Resource;
    int index_Pitfall;
    int index_WorkerHouse;

    #endregion

    #region Variable of Search Check Building

    private GameObject tempBuildingObj;

    private string tempName;

    private string tempTag;

    /// <summary>
    /// Index parsed from the text after the last '_' in a tapped object's name.
    /// </summary>
    private int checkIndex;

    private int moveIndex;

    /// <summary>
    /// Cell index the dragged building was last moved to; prevents calling Move again while the
    /// finger stays over the same cell.
    /// </summary>
    private int lastMoveIndex = 0;

    private Vector3 offsetPos;

    /// <summary>
    /// Reference point for MoveBuilding(); Update resets it at each touch start while a building is
    /// selected.
    /// </summary>
    private Vector3 pressPos;

    private Vector3 tempPos;

    /// <summary>
    /// Last drag position accepted as continuous; a new position more than 3 units away is treated
    /// as a camera pan instead of a building move.
    /// </summary>
    private Vector3 preTempPos;

    private float tempSize;

    List<GameObject> tempList;

    GameObject tempSoldiers;

    /// <summary>
    /// True while the hero tool panel opened by tapping a hero is showing; a tap on touchRange
    /// closes it.
    /// </summary>
    bool isSelectHeroState;

    #endregion

    #region Variable of Put Buiding

    //放置方向.
    private BuildMoveDirection mPutDir;
    /// <summary>
    /// Cell of the previous confirmed purchase; CalculationPutDir compares it with the new one to
    /// get mPutDir.
    /// </summary>
    private byte preRaw;
    private byte preColumn;

    #endregion

    #region Variable of Shop Layer

    public Shop mShop;

    public EmallPanel mEmallPanel;

    #endregion

    #region Variable of AttackTipsLayer

    public AttackTipsPanel mAttackTipsPanel;

    #endregion

    #region Variable of SkillTest

    [HideInInspector]
    public HeroInfoEx mHeroInfoEx;

    /// <summary>
    /// Test data of the hero button last passed to PutDownHero; heroes are only placed once this is
    /// set.
    /// </summary>
    private HeroData_SkillTest.HeroData_Test mHeroData_Test;

    #endregion

    /// <summary>
    /// Keeps the generated point objects alive so they can be shown, hidden or coloured.
    /// </summary>
    public bool isDebug = false;

    /// <summary>
    /// Read in Awake and in the spawn and building code; the soldier-empty flags array exists only
    /// when this is true at Awake.
    /// </summary>
    public bool IsBattleMode;

    /// <summary>
    /// One flag per soldier type, indexed by the numeric AllSoldierNames value and set from
    /// SoldierPanel after each placement; a true flag makes later placements of that type return
    /// early.
    /// </summary>
    private bool[] mSoldiersCountIsEmpty;

    private int defenseArmyManCount;

    /// <summary>
    /// Queue mode for defense soldiers: while true, Update spawns defenseSoldiersList[0] every
    /// duration_GenericDefenseSoldier seconds and removes it, stopping when the list is empty.
    /// </summary>
    private bool isGenericDefenseSoldier;

    private float curTime_GenericDefenseSoldier;

    private float duration_GenericDefenseSoldier = 0.5f;

    private List<int> defenseSoldiersList = new List<int>();

    private int operator_Barracks;

    private int needCostGems_Barracks;

    /// <summary>
    /// Keyed by hero id string; true means that hero may still be placed. SetEnemyStartPos reads it
    /// with the indexer, so the selected hero's key must exist.
    /// </summary>
    public Dictionary<string, bool> setHeroStateList = new Dictionary<string, bool>();

    protected List<string> keyList = new List<string>();

    protected List<string> dataList = new List<string>();

    protected List<SubmitDataType> typeList = new List<SubmitDataType>();

    public string nextSceneName = "Loading";

    void Awake()
    {
        // Replay mode seeds CRandom from the stored seed before anything else, so random results
        // repeat.
        if (Map.M_BattleMode == BattleMode.Replay)
        {
            CRandom.InitSeed(Map.RandomSeed);
        }

        isSaveLocal = true;
        mLanguage = Map.GetSystemLanuage(Map.IsAutoGetLanuage);
        self = this;

        allDweller = new List<Dweller>();
        // Replaces the shared static enemy list, dropping any units left from an earlier session.
        Map.AllEnemyArmyMan = new List<ArmyMan>();

        allPointTransform = new List<Transform>();
        camera_bigmapTrans = camera_bigmap.transform;

        allPoints = new List<Vector3>();
        allPointsLocal = new List<Vector3>();
        allObj = new List<GameObject>();

        // Top-left corner of the generated grid: the point at row i, column j is placed at (-24 +
        // 0.5j, 24 - 0.5i), so 97 columns span x from -24 to 24.
        origin_x = -24f;
        origin_y = 24f;

        // Replaces the 1.5 default with the real aspect ratio.
        screenRate = Screen.width * 1f / Screen.height;

        // Picks the largest allowed orthographic size. Screens wider than 156/102 are limited by
        // width: 1920x1080 gives a ratio of 1.7778 and a size of 39 / 1.7778 = 21.94. Narrower
        // screens are limited by height: 1024x768 gives 25.5.
        if (screenRate > 1.5294118f)//1.5294118 = 156/102
        { 
            cameraMaxSize = cameraShowMaxMetersX * 0.5f / screenRate;
        }
        else
        { 
            cameraMaxSize = cameraShowMaxMetersY * 0.5f;
        }

        // Every device starts at size 5.5.
        camera_bigmap.orthographicSize = cameraOriginSize;

        zoomBar.gameObject.SetActiveRecursively(false);

        if (IsBattleMode)
        {
            // 36 flags indexed by the numeric AllSoldierNames value; a value of 36 or more falls
            // outside the array.
            mSoldiersCountIsEmpty = new bool[36];
            for (int i = 0; i != mSoldiersCountIsEmpty.Length; i++)
            {
                mSoldiersCountIsEmpty[i] = false;
            }
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The blocker and IsStopBigmapOperator stay on until ReadData finishes, so the map ignores
        // input while points and buildings load.
        dontTouch.SetActive(true);
        IsStopBigmapOperator = true;//等待加载项读取完毕后解除该限制.

        // Starts the loading chain: this coroutine builds the grid and then starts ReadData.
        StartCoroutine(ReadAllOfTheMapPointInfo());

        // Default placement is Hero001 at star level 1, level 1 until PutDownHero replaces it.
        mHeroInfoEx = new HeroInfoEx();
        mHeroInfoEx.id = AllSoldierNames.Hero001;
        mHeroInfoEx.starLevel = 1;
        mHeroInfoEx.level = 1;
    }

    void OnDisable()
    {
        // Stops the music and empties the static Map data when the component is disabled.
        if (MusicManagers.self != null)
        { 
            MusicManagers.self.Stop();
        }

        ClearMapInfos();
    }

    /// <summary>
    /// Per-frame driver. The order matters: timed queues and animations run first, then panning,
    /// pinching, touch-start bookkeeping, touch-end tap handling and building drag, and the
    /// long-press timer runs last, so a release in this frame is seen before the timer can fire.
    /// </summary>
    void Update()
    {
        if (IsStopBigmapOperator)
        {
            return;
        }

        // Drains the defense queue at one soldier per 0.5 s; subtracting the interval instead of
        // zeroing keeps the cadence steady. These spawns always use cell index 0.
        if (isGenericDefenseSoldier)
        {
            curTime_GenericDefenseSoldier += Time.deltaTime;
            if (curTime_GenericDefenseSoldier >= duration_GenericDefenseSoldier)
            {
                curTime_GenericDefenseSoldier -= duration_GenericDefenseSoldier;
                GenericSoldiersUseDefense((AllSoldierNames)defenseSoldiersList[0], 0);
                defenseSoldiersList.RemoveAt(0);

                if (defenseSoldiersList.Count == 0)
                {
                    isGenericDefenseSoldier = false;
                }
            }
        }

        // Eases the size as 3 + factor; the factor grows by 2 per second and the animation stops
        // once it reaches 0.5, so over about a quarter second the view zooms out toward 3.5.
        if (isCamera_bigmapPlayBack)
        { 
            camera_bigmap.orthographicSize = cameraMinSize * (1 - factor_camera_bigmap) + (cameraMinSize + 1) * factor_camera_bigmap;
            factor_camera_bigmap += Time.deltaTime * 2;
            if (factor_camera_bigmap >= 0.5f)
            { 
                isCamera_bigmapPlayBack = false;
            }
        }

        // Spawns one dweller per genericDwellerWaitTime until maxDwellersCount exist, then
        // switches itself off.
        if (isGenericDweller && Time.time > curTime_genericDweller)
        {
            curTime_genericDweller = Time.time + genericDwellerWaitTime;

            if (allDweller.Count < maxDwellersCount)
            {
                GenericDweller();
            }
            else
            {
                isGenericDweller = false;
            }
        }

        // One-finger pan, only while pressed, not placing units and not dragging a building. The
        // camera moves opposite to the finger's offset from the press point, scaled by map-camera
        // size over main-camera size, and is then clamped. Leaving the Map collider ends the pan.
        if (!IsSetEnemy && isPress && !IsMoveBuilding && Input.touchCount == 1)
        { 
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            { 
                Ray ray = Camera.main.ScreenPointToRay(touch.position);
                if (Physics.Raycast(ray, out hitUI, 100))
                {
                    if (hitUI.collider.name == "Map")
                    {
                        tempMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) - beginMousePos;
                        CalculateCheckRange();
                        camera_bigmapTrans.position = new Vector3(beginCameraPos.x - tempMousePos.x * scaleRate, beginCameraPos.y - tempMousePos.y * scaleRate, beginCameraPos.z);
                        Camera_bigmapPosCheck();
                    }
                    else { 
                        isPress = false;
                    }
                }
            }
        }

        // Pinch zoom: the first frame saves the finger distance and size, and later frames scale
        // the size by start distance over current distance. Spreading the fingers from 200 to 400
        // pixels halves 5.5 to 2.75, which is clamped to 3. Starting a pinch cancels panning.
        if (Input.touchCount > 1)
        { 
            if (!isZoom)
            { 
                beginTouchOffset = Vector3.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position);
                tempCamera_bigMapSize = camera_bigmap.orthographicSize;
                isZoom = true;
                isPress = false;
            }
            else
            { 
                curTouchOffset = Vector3.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position);
                tempSize = tempCamera_bigMapSize * (beginTouchOffset / curTouchOffset);
                // Clamps the size to the range cameraMinSize to cameraMaxSize; tempSize is shared
                // with CalculateCheckRange, which overwrites it right after.
                camera_bigmap.orthographicSize = tempSize = tempSize >= cameraMaxSize ? cameraMaxSize : tempSize;
                camera_bigmap.orthographicSize = tempSize = tempSize <= cameraMinSize ? cameraMinSize : tempSize;
                CalculateCheckRange();
                Camera_bigmapPosCheck();
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended ||
                Input.GetTouch(0).phase == TouchPhase.Canceled ||
                Input.GetTouch(1).phase == TouchPhase.Ended ||
                Input.GetTouch(1).phase == TouchPhase.Canceled)
            {
                isZoom = false;

                // Releasing at exactly the minimum size starts the short zoom-out animation.
                if (camera_bigmap.orthographicSize == cameraMinSize)
                { 
                    isCamera_bigmapPlayBack = true;
                    factor_camera_bigmap = Time.deltaTime;
                }
            }
        }

        if (Input.touchCount > 0)
        {
            // With a building selected, the press point becomes the reference for the building
            // drag thresholds.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            { 
                if (checkBuildingTrans)
                {
                    //预览模式下的物体位移判断 | 
                    //用来确定 皮肤当前的位置而选择性的打开位置皮肤显示.
                    pressPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
                }
            }
        }

        if (Input.touchCount > 0)
        {
            // Touch start: records what was hit in the UI and on the map, so the touch end can
            // confirm a tap on the same object.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                #region 判断全局防止穿透

                Ray preRay = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                if (Physics.Raycast(preRay, out hitUI, 100))
                {
                    // Updated only on a hit; a miss keeps the previous name.
                    lastObj_UI = hitUI.collider.gameObject.name;
                }

                #endregion

                #region 判断大地图防止穿透

                preRay = camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position);
                if (Physics.Raycast(preRay, out hitMap, 10000f))
                {
                    // Building colliders are children, so the parent object identifies the
                    // building. Pressing the building that is already selected marks it checked
                    // again.
                    if (hitMap.collider.tag == "building")
                    {
                        lastObj.Obj = hitMap.collider.transform.parent.gameObject;
                        lastObj.position = camera_bigmap.transform.position;

                        if (checkBuildingManager != null && hitMap.collider.name == checkBuildingManager.gameObject.name)
                        {
                            checkBuildingManager.IsCheck = true;
                        }
                    }
                    else
                    {
                        // For a hit that is not a building: in battle mode, a press that also
                        // lands on the UI Map collider starts the long-press timer for continuous
                        // placement.
                        lastObj.Obj = hitMap.collider.gameObject;
                        lastObj.position = camera_bigmap.transform.position;

                        preRay = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                        if (Physics.Raycast(preRay, out hitUI, 100))
                        {
                            if (hitUI.collider.gameObject.name == "Map" && IsBattleMode)
                            {
                                isOperatorDelayTime = true;
                                curTime_operatorDelayTime = Time.time + duration_operatorDelayTime;
                                downMousePos = Input.GetTouch(0).position;
                            }
                        }
                    }
                }

                #endregion

                // Press stores the pan start positions on every touch start, whatever was hit.
                Press();
            } 
        }

        if (Input.touchCount > 0)
        {
            // Touch end: a pending long press that never reached its deadline becomes a single
            // placement, and continuous placement stops.
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            { 
                isPress = false;

                if (isOperatorDelayTime)
                {
                    isOperatorDelayTime = false;
                    SetEnemyStartPos();
                }

                IsSetEnemy = false;

                // Outside battle mode the release is handled as a tap, either on the map
                // (buildings, buttons, collections, heroes) or on a tool button.
                if (!IsBattleMode)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    if (Physics.Raycast(ray, out hitUI, 100))
                    {
                        if (hitUI.collider.name == "Map")
                        {
                            ray = camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position);
                            if (Physics.Raycast(ray, out hitMap, 10000f))
                            {
                                CheckHitMap(hitMap);
                            }
                        }
                        else if (hitUI.collider.tag == "toolsButton")
                        {
                            curObj.Obj = hitUI.collider.gameObject;
                            curObj.position = Camera.main.transform.position;

                            CheckHitUI(hitUI);
                        }
                    }
                }
            }
        }

        // Building drag during purchase or move. While the finger stays within 3 units of the last
        // accepted point, the building follows the cell under the finger, and Move is called only
        // when that cell changes. A jump further away pans the camera instead. Hits on the ok and
        // cancel buttons are left out, so pressing them does not move the building.
        if (IsMoveBuilding && Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                if (Physics.Raycast(ray, out hitUI, 100))
                {
                    if (hitUI.collider.name == "Map")
                    {
                        ray = camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position);
                        if (Physics.Raycast(ray, out hitMapDown, 10000f))
                        {
                            if (hitMapDown.collider.tag != "button_ok" && hitMapDown.collider.tag != "button_cancel")
                            {
                                tempPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
                                if (CompareMousePos(preTempPos, tempPos))
                                {
                                    preTempPos = tempPos;

                                    //计算建筑要移动到的位置.
                                    if (CalculateBuildingMovePos(tempPos, out moveIndex) && lastMoveIndex != moveIndex)
                                    {
                                        MoveBuilding(moveIndex);
                                        lastMoveIndex = moveIndex;
                                    }
                                }
                                else
                                {
                                    ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                                    if (Physics.Raycast(ray, out hitUI, 100))
                                    {
                                        if (hitUI.collider.name == "Map")
                                        {
                                            tempMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - beginMousePos;
                                            CalculateCheckRange();
                                            camera_bigmapTrans.position = new Vector3(beginCameraPos.x - tempMousePos.x * scaleRate, beginCameraPos.y - tempMousePos.y * scaleRate, beginCameraPos.z);
                                            Camera_bigmapPosCheck();
                                        }
                                    }
                                    else
                                    {
                                        isPress = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        if (Input.touchCount > 0)
        { 
            // Moving more than 15 screen pixels cancels the pending long press, so a drag never
            // turns into placement.
            if (Input.GetTouch(0).phase == TouchPhase.Moved && isOperatorDelayTime)
            { 
                if (Vector3.Distance(downMousePos, Input.GetTouch(0).position) > 15)
                { 
                    isOperatorDelayTime = false;

                    IsSetEnemy = false;
                }
            }
        }

        // Held past the deadline: switch to continuous placement.
        if (isOperatorDelayTime && Time.time > curTime_operatorDelayTime)
        { 
            isOperatorDelayTime = false;

            IsSetEnemy = true;
        }

        // Continuous placement every duration_armyMan seconds; the spot follows the finger because
        // SetEnemyStartPos reads the current touch.
        if (IsSetEnemy && Time.time >= curTime_genericArmyMan)
        { 
            curTime_genericArmyMan = Time.time + duration_armyMan;
            SetEnemyStartPos();
        }
    }

    #region DwellerState

    /// <summary>
    /// Takes a dweller from the pool, parks it 10000 units to the left under dwellerParent, names
    /// it with a running counter and records its Dweller component. The counter only grows, so
    /// names stay unique for the session.
    /// </summary>
    private void GenericDweller()
    {
        GameObject tempDweller = ObjectPools.self.GetNeedObject("Dweller");
        tempDweller.transform.parent = dwellerParent.transform;
        tempDweller.transform.localPosition = Vector3.left * 10000f;
        tempDweller.name = "Dweller_" + dwellerCount++;
        Dweller tempManager = tempDweller.GetComponent<Dweller>();

        allDweller.Add(tempManager);
    }

    /// <summary>
    /// Restarts the timed spawn in Update if below the cap; the first new dweller appears after one
    /// wait interval.
    /// </summary>
    private void ResetDweller()
    { 
        if (allDweller.Count < maxDwellersCount)
        {
            isGenericDweller = true;
            curTime_genericDweller = Time.time + genericDwellerWaitTime;
        }
    }

    #endregion

    #region EnemyMan

    /// <summary>
    /// Spawns an attacking soldier at grid cell posIndex. In battle mode the first call also starts
    /// the battle: dwellers head back, the battle flags are set for NetworkUser, Reveng and Level
    /// modes, a start is submitted when data is not saved locally outside Level mode, defenders
    /// start defending and worker houses recall their workers. Needs mSoldiersCountIsEmpty, which
    /// exists only when IsBattleMode was true at Awake.
    /// </summary>
    public void GenericSoldiers(AllSoldierNames mSoldiersName, int posIndex)
    {
        IsEnemyHero = false;

        if (IsBattleMode && isFirst)
        {
            isFirst = false;
            Button_BackToTown();

            if (Battle.self != null)
            {
                if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng || Map.M_BattleMode == BattleMode.Level)
                {
                    Battle.self.IsAttackTime = true;
                    Battle.self.IsPutDownSoldier = true;

                    if (!isSaveLocal && Map.M_BattleMode != BattleMode.Level)
                    {
                        Battle.self.SubmitDataStartFight();
                    }

                    for (int i = 0; i != Map.AllDefenseArmyMan.Count; i++)
                    {
                        Map.AllDefenseArmyMan[i].StartDefense();
                    }
                }
            }

            for (int i = 0; i < Map.WorkerHouseList.Count; i++)
            {
                (Map.WorkerHouseList[i] as WorkerHouse).GoBackToHouse();
            }
        }

        // Returns early once SoldierPanel has reported this type as used up.
        if (mSoldiersCountIsEmpty[(int)mSoldiersName])
        {
            return;
        }

        tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        tempSoldiers.transform.parent = enemyArmyManParent.transform;
        tempSoldiers.name = mSoldiersName.ToString() + "_" + enemyArmyManCount++;

        tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
        // The component is looked up by the type whose name equals the enum name, so each soldier
        // enum value needs a matching ArmyMan class and a pool entry of the same name.
        ArmyMan tempManager = tempSoldiers.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
        // A unit whose MType is "Soldiers_07" heals instead of attacking.
        tempManager.M_SoldierStatus = tempManager.MType == "Soldiers_07" ? SoldierStatus.AddHeal : SoldierStatus.Attack;
        tempManager.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        tempManager.StartMovement();
        tempManager.PlayPutDownEffect();

        Map.AllEnemyArmyMan.Add(tempManager);

        // Hero units are also sorted into per-attribute lists; any other attribute value joins
        // none of them.
        if (tempManager.MType.Contains("Hero"))
        {
            switch (tempManager.M_SelfType)
            {
                case FavoriteHeroType.Strength:
                    Map.AllEnemyHero_Strength.Add(tempManager);
                    break;
                case FavoriteHeroType.Agility:
                    Map.AllEnemyHero_Agility.Add(tempManager);
                    break;
                case FavoriteHeroType.Wit:
                    Map.AllEnemyHero_Wit.Add(tempManager);
                    break;
            }
        }

        if (IsBattleMode)
        {
            if (SoldierPanel.self == null)
            {
                Debug.LogWarning("Line 1056 ---< " + gameObject.name + " >--- | SoldierPanel.self == null!");
            }
            else
            {
                // SetSoldiersCount's return value becomes the empty flag, so the call that uses
                // the last unit blocks further placements of this type.
                mSoldiersCountIsEmpty[(int)mSoldiersName] = SoldierPanel.self.SetSoldiersCount();
            }
        }

        // Plays the put-down effect, reusing a hidden Layup object from Map.HideObjPools when one
        // is waiting and otherwise taking one from the pool.
        if (Map.HideObjPools.TryGetValue("Layup", out tempList))
        {
            if (tempList.Count > 0)
            {
                tempSoldiers = tempList[0];
                tempList.RemoveAt(0);
                tempSoldiers.SetActiveRecursively(true);
                tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
                tempSoldiers.GetComponent<Layup>().IsPlay = true;
            }
            else
            {
                tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
                tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
                tempSoldiers.GetComponent<Layup>().IsPlay = true;
            }
        }
        else
        {
            tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
            tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
            tempSoldiers.GetComponent<Layup>().IsPlay = true;
        }
    }

    /// <summary>
    /// Hero version of GenericSoldiers: the same battle start, empty check, spawn and effect, but
    /// the hero is initialised with star level, level and the "null" skill argument, gets the UID,
    /// always attacks and is always added to Map.AllEnemyHero.
    /// </summary>
    public void GenericHeros(AllSoldierNames mSoldiersName, int starLevel, int level, string uid, int posIndex)
    {
        IsEnemyHero = false;

        if (IsBattleMode && isFirst)
        {
            isFirst = false;
            Button_BackToTown();

            if (Battle.self != null)
            {
                if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng || Map.M_BattleMode == BattleMode.Level)
                {
                    Battle.self.IsAttackTime = true;
                    Battle.self.IsPutDownSoldier = true;

                    if (!isSaveLocal && Map.M_BattleMode != BattleMode.Level)
                    {
                        Battle.self.SubmitDataStartFight();
                    }

                    for (int i = 0; i != Map.AllDefenseArmyMan.Count; i++)
                    {
                        Map.AllDefenseArmyMan[i].StartDefense();
                    }
                }
            }

            for (int i = 0; i < Map.WorkerHouseList.Count; i++)
            {
                (Map.WorkerHouseList[i] as WorkerHouse).GoBackToHouse();
            }
        }

        if (mSoldiersCountIsEmpty[(int)mSoldiersName])
        {
            return;
        }

        tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        tempSoldiers.transform.parent = enemyArmyManParent.transform;
        tempSoldiers.name = mSoldiersName.ToString() + "_" + enemyArmyManCount++;

        tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
        ArmyMan tempManager = tempSoldiers.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
        tempManager.InitData(starLevel, level, "null");
        tempManager.UID = uid;
        tempManager.M_SoldierStatus = SoldierStatus.Attack;
        tempManager.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        tempManager.StartMovement();
        tempManager.PlayPutDownEffect();

        Map.AllEnemyArmyMan.Add(tempManager);

        if (tempManager.MType.Contains("Hero"))
        {
            switch (tempManager.M_SelfType)
            {
                case FavoriteHeroType.Strength:
                    Map.AllEnemyHero_Strength.Add(tempManager);
                    break;
                case FavoriteHeroType.Agility:
                    Map.AllEnemyHero_Agility.Add(tempManager);
                    break;
                case FavoriteHeroType.Wit:
                    Map.AllEnemyHero_Wit.Add(tempManager);
                    break;
            }
        }

        Map.AllEnemyHero.Add(tempManager);

        if (IsBattleMode)
        {
            if (SoldierPanel.self == null)
            {
                Debug.LogWarning("Line 1143 ---< " + gameObject.name + " >--- | SoldierPanel.self == null!");
            }
            else
            {
                mSoldiersCountIsEmpty[(int)mSoldiersName] = SoldierPanel.self.SetSoldiersCount();
            }
        }

        // During the tutorial's first step, using up this hero advances the tutorial.
        if (Tutorial.self != null && PlayerPrefs.GetInt("TutorialStep") == 0 && mSoldiersCountIsEmpty[(int)mSoldiersName])
        {
            Tutorial.self.Operator_Step1();
        }

        if (Map.HideObjPools.TryGetValue("Layup", out tempList))
        {
            if (tempList.Count > 0)
            {
                tempSoldiers = tempList[0];
                tempList.RemoveAt(0);
                tempSoldiers.SetActiveRecursively(true);
                tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
                tempSoldiers.GetComponent<Layup>().IsPlay = true;
            }
            else
            {
                tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
                tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
                tempSoldiers.GetComponent<Layup>().IsPlay = true;
            }
        }
        else
        {
            tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
            tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
            tempSoldiers.GetComponent<Layup>().IsPlay = true;
        }
    }

    /// <summary>
    /// Same as the overload above, except that the hero is initialised with an explicit skill list.
    /// </summary>
    public void GenericHeros(AllSoldierNames mSoldiersName, int starLevel, int level, string uid, List<AllSkillType> skillList, int posIndex)
    {
        IsEnemyHero = false;

        if (IsBattleMode && isFirst)
        {
            isFirst = false;
            Button_BackToTown();

            if (Battle.self != null)
            {
                if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng || Map.M_BattleMode == BattleMode.Level)
                {
                    Battle.self.IsAttackTime = true;
                    Battle.self.IsPutDownSoldier = true;

                    if (!isSaveLocal && Map.M_BattleMode != BattleMode.Level)
                    {
                        Battle.self.SubmitDataStartFight();
                    }

                    for (int i = 0; i != Map.AllDefenseArmyMan.Count; i++)
                    {
                        Map.AllDefenseArmyMan[i].StartDefense();
                    }
                }
            }

            for (int i = 0; i < Map.WorkerHouseList.Count; i++)
            {
                (Map.WorkerHouseList[i] as WorkerHouse).GoBackToHouse();
            }
        }

        if (mSoldiersCountIsEmpty[(int)mSoldiersName])
        {
            return;
        }

        tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        tempSoldiers.transform.parent = enemyArmyManParent.transform;
        tempSoldiers.name = mSoldiersName.ToString() + "_" + enemyArmyManCount++;

        tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
        ArmyMan tempManager = tempSoldiers.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
        tempManager.InitData(starLevel, level, skillList);
        tempManager.UID = uid;
        tempManager.M_SoldierStatus = SoldierStatus.Attack;
        tempManager.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        tempManager.StartMovement();
        tempManager.PlayPutDownEffect();

        Map.AllEnemyArmyMan.Add(tempManager);

        if (tempManager.MType.Contains("Hero"))
        {
            switch (tempManager.M_SelfType)
            {
                case FavoriteHeroType.Strength:
                    Map.AllEnemyHero_Strength.Add(tempManager);
                    break;
                case FavoriteHeroType.Agility:
                    Map.AllEnemyHero_Agility.Add(tempManager);
                    break;
                case FavoriteHeroType.Wit:
                    Map.AllEnemyHero_Wit.Add(tempManager);
                    break;
            }
        }

        Map.AllEnemyHero.Add(tempManager);

        if (IsBattleMode)
        {
            if (SoldierPanel.self == null)
            {
                Debug.LogWarning("Line 1143 ---< " + gameObject.name + " >--- | SoldierPanel.self == null!");
            }
            else
            {
                mSoldiersCountIsEmpty[(int)mSoldiersName] = SoldierPanel.self.SetSoldiersCount();
            }
        }

        if (Tutorial.self != null && PlayerPrefs.GetInt("TutorialStep") == 0 && mSoldiersCountIsEmpty[(int)mSoldiersName])
        {
            Tutorial.self.Operator_Step1();
        }

        if (Map.HideObjPools.TryGetValue("Layup", out tempList))
        {
            if (tempList.Count > 0)
            {
                tempSoldiers = tempList[0];
                tempList.RemoveAt(0);
                tempSoldiers.SetActiveRecursively(true);
                tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
                tempSoldiers.GetComponent<Layup>().IsPlay = true;
            }
            else
            {
                tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
                tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
                tempSoldiers.GetComponent<Layup>().IsPlay = true;
            }
        }
        else
        {
            tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
            tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
            tempSoldiers.GetComponent<Layup>().IsPlay = true;
        }
    }

    /// <summary>
    /// Spawns a defending soldier at posIndex: clears IsEnemy_ReplayMode, sets IsEnemyHero, names
    /// it with the separate defense counter and enables jump mode. Unlike the attacking path, it
    /// does not start the battle, check the empty flags or play the Layup effect.
    /// </summary>
    public void GenericSoldiersUseDefense(AllSoldierNames mSoldiersName, int posIndex)
    {
        IsEnemy_ReplayMode = false;

        IsEnemyHero = true;

        tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        tempSoldiers.transform.parent = enemyArmyManParent.transform;
        tempSoldiers.name = mSoldiersName.ToString() + "_Defense_" + defenseArmyManCount++;

        tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
        ArmyMan tempManager = tempSoldiers.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
        // "Soldiers_07" heals; other types defend.
        tempManager.M_SoldierStatus = tempManager.MType == "Soldiers_07" ? SoldierStatus.AddHeal : SoldierStatus.Defense;
        tempManager.OpenJumpMode = true;
        tempManager.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        tempManager.StartMovement();

        // Add This Army Man to List - Totoal Defense Soldiers.
        Map.AllDefenseArmyMan.Add(tempManager);

        // Only hero types join the defense hero lists.
        if (tempManager.MType.Contains("Hero"))
        {
            switch (tempManager.M_SelfType)
            {
                case FavoriteHeroType.Strength:
                    Map.AllDefenseHero_Strength.Add(tempManager);
                    break;
                case FavoriteHeroType.Agility:
                    Map.AllDefenseHero_Agility.Add(tempManager);
                    break;
                case FavoriteHeroType.Wit:
                    Map.AllDefenseHero_Wit.Add(tempManager);
                    break;
            }

            Map.AllDefenseHero.Add(tempManager);
        }
    }

    /// <summary>
    /// Defending hero spawn. The unit is always treated as a hero and joins the per-attribute list
    /// and AllDefenseHero before its status, jump mode and start cell are set.
    /// </summary>
    public void GenericHerosUseDefense(AllSoldierNames mSoldiersName, int starLevel, int level, string uid, int posIndex)
    {
        IsEnemy_ReplayMode = false;

        IsEnemyHero = true;

        tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        tempSoldiers.transform.parent = enemyArmyManParent.transform;
        tempSoldiers.name = mSoldiersName.ToString() + "_Defense_" + defenseArmyManCount++;

        tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
        ArmyMan tempManager = tempSoldiers.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
        tempManager.InitData(starLevel, level, "null");
        tempManager.UID = uid;

        // Add This Army Man to List - Totoal Defense Soldiers Hero.
        switch (tempManager.M_SelfType)
        {
            case FavoriteHeroType.Strength:
                Map.AllDefenseHero_Strength.Add(tempManager);
                break;
            case FavoriteHeroType.Agility:
                Map.AllDefenseHero_Agility.Add(tempManager);
                break;
            case FavoriteHeroType.Wit:
                Map.AllDefenseHero_Wit.Add(tempManager);
                break;
        }

        Map.AllDefenseHero.Add(tempManager);

        tempManager.M_SoldierStatus = SoldierStatus.Defense;
        tempManager.OpenJumpMode = true;
        tempManager.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        tempManager.StartMovement();

        Map.AllDefenseArmyMan.Add(tempManager);
    }

    /// <summary>
    /// Skill-list variant of the defending hero spawn; ReadData chooses it when the hero's skill
    /// string is not empty.
    /// </summary>
    public void GenericHerosUseDefense(AllSoldierNames mSoldiersName, int starLevel, int level, string uid, List<AllSkillType> skillList, int posIndex)
    {
        IsEnemy_ReplayMode = false;

        IsEnemyHero = true;

        tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        tempSoldiers.transform.parent = enemyArmyManParent.transform;
        tempSoldiers.name = mSoldiersName.ToString() + "_Defense_" + defenseArmyManCount++;

        tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
        ArmyMan tempManager = tempSoldiers.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
        tempManager.InitData(starLevel, level, skillList);
        tempManager.UID = uid;

        // Add This Army Man to List - Totoal Defense Soldiers Hero.
        switch (tempManager.M_SelfType)
        {
            case FavoriteHeroType.Strength:
                Map.AllDefenseHero_Strength.Add(tempManager);
                break;
            case FavoriteHeroType.Agility:
                Map.AllDefenseHero_Agility.Add(tempManager);
                break;
            case FavoriteHeroType.Wit:
                Map.AllDefenseHero_Wit.Add(tempManager);
                break;
        }

        Map.AllDefenseHero.Add(tempManager);

        tempManager.M_SoldierStatus = SoldierStatus.Defense;
        tempManager.OpenJumpMode = true;
        tempManager.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        tempManager.StartMovement();

        Map.AllDefenseArmyMan.Add(tempManager);
    }

    /// <summary>
    /// True while a long press places units continuously.
    /// </summary>
    public bool IsSetEnemy { get; set; }

    public bool IsEnemy_ReplayMode { get; set; }

    /// <summary>
    /// Set false by the attacking spawns and true by the defending spawns.
    /// </summary>
    public bool IsEnemyHero { get; set; }

    /// <summary>
    /// Turns the current touch, or the mouse, into a placement of the selected unit on an empty
    /// cell within 0.5 units. Returns true when an empty matching cell was found, even if no hero
    /// was spawned because it was already placed or no test data is set. Returns false in replay
    /// mode or when no cell matched. An occupied cell shows a broadcast message.
    /// </summary>
    private bool SetEnemyStartPos()
    {
        if (IsReplayMode)
        { 
            return false;
        }

        if (Input.touchCount > 0)
        {
            // World position of the finger under the map camera; its z is kept as the conversion
            // returns it.
            tempEnemyPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
        }
        else
        {
            tempEnemyPos = camera_bigmap.ScreenToWorldPoint(Input.mousePosition);
        }

        // 点击敌方出兵.不可点击于上次点击的位置相重合.
        if (lastPosIndex != 0)
        {
            // 修正 Z 坐标 防止点击到其他的建筑物 比如上次出现建筑瞬间影响出兵
            if ((new Vector3(Map.MapsInfos[lastPosIndex].Position.x, Map.MapsInfos[lastPosIndex].Position.y, 0f) - tempEnemyPos).sqrMagnitude <= cellIntervalSqt)
            {
                // Fast path: the last used cell is checked first, against a copy of the cell
                // position with z set to 0, so repeated placements on the same spot skip the full
                // scan.
                if (Map.MapsInfos[lastPosIndex].M_PutSoldierState == PutSoldierState.Empty)
                {
                    // 生成当前选中的武将单位
                    if (mHeroInfoEx.id.ToString().Contains("Hero")) 
                    {
                        // Each hero is placed at most once: its flag in setHeroStateList is
                        // cleared and the selection button hidden, and the skill overload is used
                        // when the test data carries a skill string.
                        if (mHeroData_Test != null && setHeroStateList[mHeroInfoEx.id.ToString()]) 
                        {
                            setHeroStateList[mHeroInfoEx.id.ToString()] = false;

                            checkButton_SkillTest.gameObject.SetActiveRecursively(false);
                            if (mHeroData_Test.skillStr.Equals(string.Empty))
                            { 
                                GenericHeros(mHeroInfoEx.id, mHeroInfoEx.starLevel, mHeroInfoEx.level, mHeroInfoEx.uid, lastPosIndex);
                            }
                            else
                            { 
                                GenericHeros(mHeroInfoEx.id, mHeroInfoEx.starLevel, mHeroInfoEx.level, mHeroInfoEx.uid, Map.DeserializationSkillType(mHeroData_Test.skillStr), lastPosIndex);
                            }
                        }
                    }
                    else 
                    { 
                        // Non-hero ids spawn a plain soldier on every call.
                        GenericSoldiers(mHeroInfoEx.id, lastPosIndex); 
                    }

                    // Returns true without updating lastPosIndex, which already points here.
                    return true;
                }

                if (BroadcastText.self != null)
                {
                    BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes14, Color.red);
                }
            }
        }

        // Full scan over every cell, comparing only x and y because the cell's z is replaced with
        // the touch z. The first cell in range decides: if empty it is used and remembered in
        // lastPosIndex; if occupied the broadcast is shown and the scan stops.
        for (int i = 0; i != Map.MapsInfos.Count; i++)
        {
            //计算鼠标位置与地图坐标差 | 判断出兵位置.
            // 修正 Z 坐标 防止点击到其他的建筑物 比如上次出现建筑瞬间影响出兵
            if ((new Vector3(Map.MapsInfos[i].Position.x, Map.MapsInfos[i].Position.y, tempEnemyPos.z) - tempEnemyPos).sqrMagnitude <= cellIntervalSqt)
            {
                if (Map.MapsInfos[i].M_PutSoldierState == PutSoldierState.Empty)
                {
                    //生成当前选中的武将单位
                    if (mHeroInfoEx.id.ToString().Contains("Hero"))
                    {
                        if (mHeroData_Test != null && setHeroStateList[mHeroInfoEx.id.ToString()])
                        {
                            setHeroStateList[mHeroInfoEx.id.ToString()] = false;

                            checkButton_SkillTest.gameObject.SetActiveRecursively(false);
                            if (mHeroData_Test.skillStr.Equals(string.Empty)) 
                            {
                                GenericHeros(mHeroInfoEx.id, mHeroInfoEx.starLevel, mHeroInfoEx.level, mHeroInfoEx.uid, i);
                            }
                            else 
                            { 
                                GenericHeros(mHeroInfoEx.id, mHeroInfoEx.starLevel, mHeroInfoEx.level, mHeroInfoEx.uid, Map.DeserializationSkillType(mHeroData_Test.skillStr), i);
                            }
                        }
                    }
                    else 
                    {
                        GenericSoldiers(mHeroInfoEx.id, i);
                    }

                    lastPosIndex = i;

                    return true;
                }
                else
                {
                    if (BroadcastText.self != null)
                    {
                        BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes14, Color.red);
                    }

                    break;
                }
            }
        }

        return false;
    }

    #endregion

    // 比较鼠标的位置 参数为 鼠标的上一次移动位置 和 鼠标的当前移动位置.
    private bool CompareMousePos(Vector3 prePos, Vector3 curPos)
    {
        // True when the two positions are at most 3 world units apart in x and y; Update uses it
        // to tell a continuous building drag from a jump that should pan the camera.
        if (Vector2.Distance(new Vector2(prePos.x, prePos.y), new Vector2(curPos.x, curPos.y)) <= 3)
        {
            return true;
        }

        return false;
    }

    #region Buy Buliding

    /// <summary>
    /// True while a purchased building is being positioned; it turns off one-finger panning so the
    /// building drag can take over.
    /// </summary>
    public bool IsMoveBuilding { get; set; }

    /// <summary>
    /// Blocks building selection and the other map taps until the purchase is confirmed or
    /// cancelled.
    /// </summary>
    public bool IsBuyBuildingMode { get; set; }

    /// <summary>
    /// Starts placing a new building: rejects Null and a second Town, hides resource collection
    /// icons, picks a start cell, creates the pooled instance, enters buy and move mode, sets level
    /// 1 and static data, and names the object. The name suffix is the current count of the list
    /// ConfirmBuyBuilding will add it to: with 3 walls listed, the new one is "Wall_3" and lands at
    /// index 3, which CheckBuildingForName later parses.
    /// </summary>
    public void BuyBuilding(AllBuildingName mBuildingName)
    {
        if (mBuildingName == AllBuildingName.Null)
        {
            Debug.LogWarning("Line 1012 ---< Managers.cs >--- | Error : The buy building's name is not null !");
            return;
        }

        if (mBuildingName == AllBuildingName.Town && isHaveTown)
        {
            return;
        }

        ResourceBuilding tempManager;
        for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
        {
            tempManager = Map.ResourceBuildingList[i] as ResourceBuilding;
            if (tempManager.IsShowCollection)
            {
                tempManager.HideCollection();
            }
        }

        tempManager = null;

        // The start cell is the one under the map camera centre, or 45,45 when no cell is close
        // enough.
        SearchEmptyPlace(out buildRaw, out buildColumn);


        InstantiateBuilding(mBuildingName);

        IsBuyBuildingMode = true;
        IsMoveBuilding = true;

        //升级建筑等级到 1 级.
        buyBuildingManager.Level = 1;
        //初始化所购买建筑 | 注意 : 此处的初始化数据是静态数据.
        //建筑开始修建后 即将开始的是  升级建设  的初始化
        //静态数据 绑定到对应的静态数据即可.
        buyBuildingManager.InitData();

        mBuyBuildingName = mBuildingName;

        // Defense_02 is named as a Wall and Defense_06 as a Pitfall because ConfirmBuyBuilding
        // puts them in WallsList and PitfallList; the other defense types share
        // DefenseBuildingList.
        switch (mBuildingName)
        {
            case AllBuildingName.Defense_01:
                tempBuildingObj.name = "Defense_" + Map.DefenseBuildingList.Count;
                break;
            case AllBuildingName.Defense_02:
                tempBuildingObj.name = "Wall_" + Map.WallsList.Count;

                break;
            case AllBuildingName.Defense_03:
                tempBuildingObj.name = "Defense_" + Map.DefenseBuildingList.Count;
                break;
            case AllBuildingName.Defense_04:
                tempBuildingObj.name = "Defense_" + Map.DefenseBuildingList.Count;
                break;
            case AllBuildingName.Defense_05:
                tempBuildingObj.name = "Defense_" + Map.DefenseBuildingList.Count;
                break;
            case AllBuildingName.Defense_06:
                tempBuildingObj.name = "Pitfall_" + Map.PitfallList.Count;
                break;
            case AllBuildingName.Decorate_01:
                tempBuildingObj.name = "Decorate_" + Map.DecorateList.Count;
                break;
            case AllBuildingName.Army_01:
                tempBuildingObj.name = "Army_" + Map.ArmyList.Count;
                break;
            case AllBuildingName.Army_02:
                tempBuildingObj.name = "Army_" + Map.ArmyList.Count;
                break;
            case AllBuildingName.Army_03:
                tempBuildingObj.name = "Army_" + Map.ArmyList.Count;
                break;
            case AllBuildingName.Army_04:
                tempBuildingObj.name = "Army_" + Map.ArmyList.Count;
                break;
            case AllBuildingName.Army_05:
                tempBuildingObj.name = "Army_" + Map.ArmyList.Count;
                break;
            case AllBuildingName.Resource_01:
                tempBuildingObj.name = "Resource_" + Map.ResourceBuildingList.Count;
                break;
            case AllBuildingName.Resource_02:
                tempBuildingObj.name = "Resource_" + Map.ResourceBuildingList.Count;
                break;
            case AllBuildingName.Resource_03:
                tempBuildingObj.name = "Resource_" + Map.ResourceBuildingList.Count;
                break;
            case AllBuildingName.Resource_04:
                tempBuildingObj.name = "Resource_" + Map.ResourceBuildingList.Count;
                break;
            case AllBuildingName.Town:
                tempBuildingObj.name = "Town_" + Map.TownList.Count;
                break;
            case AllBuildingName.WorkerHouse:
                tempBuildingObj.name = "WorkerHouse_" + Map.WorkerHouseList.Count;
                break;
        }

        // Places the building at the chosen cell; ReadData calls the same Init with true for
        // loaded data.
        buyBuildingManager.Init(buildRaw, buildColumn, false);
        //此时预设的位置和物体的位置不一定相符 需要重新初始化预设位置 以便于在 Update 中能及时检查到物体的位置信息
        preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0f);
    }

    /// <summary>
    /// 根据传递的建筑的名称生成对应的建筑的实例加入到场景中 | 为升级建造时替换掉物体并初始化数据时 验证了升级建造和新建造的验证.
    /// </summary>
    /// <param name="mBuildingName">建筑的名称.</param>
    private void InstantiateBuilding(AllBuildingName mBuildingName)
    {
        // Creates the purchase instance. Any purchase still in progress is cancelled and any
        // selected building is deselected first, so at most one building is being placed or
        // selected. The component is the type named like the enum value, and tempBuildingManager
        // points at it so drag moves act on the new building.
        if (buyBuildingManager != null)
        { 
            buyBuildingManager.Button_Cancel();
        }

        if (checkBuildingManager != null)
        {
            checkBuildingManager.IsCheck = false;
            checkBuildingManager.MoveFinish();
            checkBuildingManager = null;
            preCheckBuildingManager = null;
        }

        tempBuildingObj = ObjectPools.self.GetNeedObject(mBuildingName.ToString());
        tempBuildingObj.transform.parent = buildingParent.transform;

        checkBuildingTrans = tempBuildingObj.transform;

        Type tempType = Type.GetType(mBuildingName.ToString());
        buyBuildingManager = tempBuildingObj.GetComponent(tempType) as Building;

        tempBuildingManager = buyBuildingManager;
    }

    private void ConfirmBuyBuilding(AllBuildingName mBuildingName, Building buyBuildingManager)
    {
        // Registers a placed building in its category list. Walls, pitfalls and decorations are
        // not added to Map.BuildingList; defense buildings and pitfalls take IsDefense from
        // IsBattleMode, and Army_03 also goes into Map.TotalHouse. The categories must match the
        // naming in BuyBuilding and ReadData for the name-to-index lookup to work.
        switch (mBuildingName)
        {
            case AllBuildingName.Defense_01:
                Map.DefenseBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);
                (buyBuildingManager as DefenseBuilding).IsDefense = IsBattleMode;
                break;
            case AllBuildingName.Defense_02:
                Map.WallsList.Add(buyBuildingManager);
                break;
            case AllBuildingName.Defense_03:
                Map.DefenseBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);
                (buyBuildingManager as DefenseBuilding).IsDefense = IsBattleMode;
                break;
            case AllBuildingName.Defense_04:
                Map.DefenseBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);
                (buyBuildingManager as DefenseBuilding).IsDefense = IsBattleMode;
                break;
            case AllBuildingName.Defense_05:
                Map.DefenseBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);
                (buyBuildingManager as DefenseBuilding).IsDefense = IsBattleMode;
                break;
            case AllBuildingName.Defense_06:
                Map.PitfallList.Add(buyBuildingManager);
                (buyBuildingManager as DefenseBuilding).IsDefense = IsBattleMode;
                break;
            case AllBuildingName.Decorate_01:
                Map.DecorateList.Add(buyBuildingManager);
                break;
            case AllBuildingName.Army_01:
                Map.ArmyList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.Army_02:
                Map.ArmyList.Add(buyBuildingManager); 
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.Army_03:
                Map.ArmyList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);
                Map.TotalHouse.Add(buyBuildingManager as Army_03);
                break;
            case AllBuildingName.Army_04:
                Map.ArmyList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.Army_05:
                Map.ArmyList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.Resource_01:
                Map.ResourceBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);
                break;
            case AllBuildingName.Resource_02:
                Map.ResourceBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.Resource_03:
                Map.ResourceBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.Resource_04:
                Map.ResourceBuildingList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.Town:
                Map.TownList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
            case AllBuildingName.WorkerHouse:
                Map.WorkerHouseList.Add(buyBuildingManager);
                Map.BuildingList.Add(buyBuildingManager);

                break;
        }
    }

    /// <summary>
    /// 搜索空白的地方 | batter to detail search.
    /// </summary>
    private void SearchEmptyPlace(out byte raw, out byte column)
    {
        // Start cell used when the map camera centre is not near any grid point.
        raw = 45;
        column = 45;

        int index = 0;

        // Searches from the map camera's position, that is, the centre of the current view.
        if (CalculateBuildingMovePos(camera_bigmapTrans.position, out index))
        {
            raw = Map.MapsInfos[index].Raw;
            column = Map.MapsInfos[index].Column;
        }
    }

    /// <summary>
    /// 搜索空白的地方.
    /// </summary>
    /// <param name="raw">行.</param>
    /// <param name="column">列.</param>
    /// <param name="space">间隔的 Raw 或 Column (多少格之后开始搜索空白).</param>
    /// <param name="offset">偏移量.</param>
    /// <param name="mDir">方向（方向扩散）.</param>
    private void SearchEmptyPlace(ref byte raw, ref byte column, int space, int offset, BuildMoveDirection mDir)
    {
        // Moves raw and column by space cells, trying the preferred direction first and then Top,
        // Bottom, Left and Right; the first in-bounds Empty cell wins, and if none qualifies the
        // inputs are left unchanged. A cell is in bounds when it is at least Map.BorderWidth +
        // offset cells from the edge: with a border of 8, raw 20, space 2 and offset 1, Top checks
        // 18 against 9.
        byte tempRaw = raw;
        byte tempColumn = column;

        switch (mDir)
        {
            case BuildMoveDirection.Top:
                // The bound is tested on the int difference first, so a negative result fails
                // before the wrapped byte is used for the lookup.
                tempRaw = (byte)(raw - space);
                if (raw - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
                {
                    raw = tempRaw;
                    column = tempColumn;

                    return;
                }
                break;
            case BuildMoveDirection.Bottom:
                tempRaw = (byte)(raw + space);
                if (tempRaw <= Map.Raws - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
                {
                    raw = tempRaw;
                    column = tempColumn;

                    return;
                }
                break;
            case BuildMoveDirection.Left:
                tempColumn = (byte)(column - space);
                if (column - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
                {
                    raw = tempRaw;
                    column = tempColumn;

                    return;
                }
                break;
            case BuildMoveDirection.Right:
                tempColumn = (byte)(column + space);
                if (tempColumn <= Map.Columns - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
                {
                    raw = tempRaw;
                    column = tempColumn;

                    return;
                }
                break;
        }

        //Top
        tempColumn = column;
        // Each fallback resets the other axis, so every candidate is exactly space cells away in
        // one straight direction.
        tempRaw = (byte)(raw - space);
        if (raw - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
        {
            raw = tempRaw;
            column = tempColumn;

            return;
        }
        //Bottom
        tempRaw = (byte)(raw + space);
        if (tempRaw <= Map.Raws - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
        {
            raw = tempRaw;
            column = tempColumn;

            return;
        }
        //Left
        tempRaw = raw;
        tempColumn = (byte)(column - space);
        if (column - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
        {
            raw = tempRaw;
            column = tempColumn;

            return;
        }
        //Right
        tempColumn = (byte)(column + space);
        if (tempColumn <= Map.Columns - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState == (byte)CellState.Empty)
        {
            raw = tempRaw;
            column = tempColumn;

            return;
        }
    }

    /// <summary>
    /// Moves the building.
    /// </summary>
    private void MoveBuilding()
    {
        // Converts a drag since pressPos into one grid step. A diagonal screen drag of at least
        // 0.5 on both axes maps to a straight grid move (+0.6 x and +0.6 y is Top, Move(-1, 0)),
        // while 1.5 or more along one screen axis maps to a diagonal grid move. pressPos is reset
        // on each step, so a long drag steps repeatedly.
        if (tempPos.x - pressPos.x >= cellInterval && tempPos.y - pressPos.y >= cellInterval)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.Top;
        }
        if (tempPos.x - pressPos.x >= cellInterval && tempPos.y - pressPos.y <= -cellInterval)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.Right;
        }
        else if (tempPos.x - pressPos.x <= -cellInterval && tempPos.y - pressPos.y >= cellInterval)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.Left;
        }
        else if (tempPos.x - pressPos.x <= -cellInterval && tempPos.y - pressPos.y <= -cellInterval)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.Bottom;
        }
        else if (tempPos.x - pressPos.x >= moveCheckFactor1)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.RightTop;
        }
        else if (tempPos.x - pressPos.x <= -moveCheckFactor1)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.LeftBottom;
        }
        else if (tempPos.y - pressPos.y >= moveCheckFactor1)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.LeftTop;
        }
        else if (tempPos.y - pressPos.y <= -moveCheckFactor1)
        {
            pressPos = tempPos;
            isStep = true;
            mBuildMoveDirection = BuildMoveDirection.RightBottom;
        }

        if (isStep)
        {
            isStep = false;

            switch (mBuildMoveDirection)
            {
                case BuildMoveDirection.LeftTop:
                    tempBuildingManager.Move(-1, -1);
                    break;
                case BuildMoveDirection.Left:
                    tempBuildingManager.Move(0, -1);
                    break;
                case BuildMoveDirection.LeftBottom:
                    tempBuildingManager.Move(1, -1);
                    break;
                case BuildMoveDirection.Top:
                    tempBuildingManager.Move(-1, 0);
                    break;
                case BuildMoveDirection.Bottom:
                    tempBuildingManager.Move(1, 0);
                    break;
                case BuildMoveDirection.RightTop:
                    tempBuildingManager.Move(-1, 1);
                    break;
                case BuildMoveDirection.Right:
                    tempBuildingManager.Move(0, 1);
                    break;
                case BuildMoveDirection.RightBottom:
                    tempBuildingManager.Move(1, 1);
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the building under control straight to the cell at index; the drag handling in Update
    /// calls this.
    /// </summary>
    private void MoveBuilding(int index)
    {
        tempBuildingManager.Move(index);
    }

    #endregion

    #region Press

    /// <summary>
    /// Records where a touch started in main-camera world space and where the map camera was, so
    /// panning is an offset from this moment rather than an accumulation of per-frame moves.
    /// </summary>
    private void Press()
    {
        if (Input.touchCount > 0)
        {
            beginMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
        }
        else
        {
            beginMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        beginCameraPos = camera_bigmapTrans.position;

        isPress = true;
    }

    #endregion

    #region Calculate Check Range

    /// <summary>
    /// Recomputes the pan scale and the allowed camera range for the current zoom. The range is
    /// half the map extent minus half the view, using a size of at least 4: for size 5.5 on a
    /// 1.7778 screen, xRange = |39 - 9.78| = 29.22 and yRange = |25.5 - 5.5| = 20.
    /// </summary>
    private void CalculateCheckRange()
    {
        //计算当前范围的比值 => 缩放比值 * 屏幕比值
        scaleRate = camera_bigmap.orthographicSize / Camera.main.orthographicSize;

        //当视野很小时 默认的比值设置为 min
        tempSize = camera_bigmap.orthographicSize < cameraMinSize + 1 ? cameraMinSize + 1 : camera_bigmap.orthographicSize;

        xRange = Mathf.Abs(cameraShowMaxMetersX * 0.5f - tempSize * screenRate);
        yRange = Mathf.Abs(cameraShowMaxMetersY * 0.5f - tempSize);
    }

    #endregion

    #region Camera_bigMap Operator

    /// <summary>
    /// Clamps the map camera centre into -xRange to xRange and -yRange to yRange; callers run
    /// CalculateCheckRange first so the range matches the current size.
    /// </summary>
    private void Camera_bigmapPosCheck()
    {
        //Camera_bigmap 的操作限制.
        if (camera_bigmapTrans.position.x <= -xRange)
        {
            camera_bigmapTrans.position = new Vector3(-xRange, camera_bigmapTrans.position.y, camera_bigmapTrans.position.z);
        }
        if (camera_bigmapTrans.position.x >= xRange)
        {
            camera_bigmapTrans.position = new Vector3(xRange, camera_bigmapTrans.position.y, camera_bigmapTrans.position.z);
        }
        if (camera_bigmapTrans.position.y <= -yRange)
        {
            camera_bigmapTrans.position = new Vector3(camera_bigmapTrans.position.x, -yRange, camera_bigmapTrans.position.z);
        }
        if (camera_bigmapTrans.position.y >= yRange)
        {
            camera_bigmapTrans.position = new Vector3(camera_bigmapTrans.position.x, yRange, camera_bigmapTrans.position.z);
        }
    }

    #endregion

    #region About Moving

    /// <summary>
    /// 计算建筑移动到的位置.
    /// </summary>
    /// <param name="tempMousePos">鼠标临时位置.</param>
    /// <param name="index">Index.</param>
    private bool CalculateBuildingMovePos(Vector3 tempMousePos, out int index)
    {
        // Linear scan of all cells for the first whose x,y lies strictly within 0.5 of the point;
        // returns its index, or -1 and false. With 9409 cells this runs on every accepted drag
        // frame.
        for (int i = 0; i != Map.MapsInfos.Count; i++)
        {
            //计算鼠标位置与地图坐标差.
            if ((new Vector2(Map.MapsInfos[i].Position.x, Map.MapsInfos[i].Position.y) - new Vector2(tempMousePos.x, tempMousePos.y)).sqrMagnitude < cellIntervalSqt)
            {
                index = i;
                return true;
            }
        }

        index = -1;

        return false;
    }

    #endregion

    #region Check The BigMap's Building


    private static Dictionary<string, int> hr;

    private static Dictionary<string, int> hs;

    /// <summary>
    /// 检查碰撞到的对象的类型
    /// </summary>
    /// <param name="hit">RaycastHit.</param>
    private void CheckHitMap(RaycastHit hit)
    {
        // Handles a tap that ended on the map. Outside buy mode, a building tap selects the
        // building, or deselects it if it is already current. Otherwise the tap is checked in turn
        // for the purchase ok and cancel buttons, resource collection, hero selection and the
        // empty touch range.
        tempTag = hit.collider.tag;

        if (tempTag == "building")
        {

            curObj.Obj = hit.collider.transform.parent.gameObject;
            curObj.position = camera_bigmap.transform.position;
        }
        else
        {
            curObj.Obj = hit.collider.gameObject;
            curObj.position = camera_bigmap.transform.position;
        }

        // In buy mode the short-circuit skips both the tap test and selection.
        if (!IsBuyBuildingMode &&
            CheckoutUpMessage(lastObj, curObj) && tempTag == "building")
        {
            //检查类型.
            tempName = hit.collider.transform.parent.name;
            //取得对象索引值
            checkIndex = int.Parse(tempName.Substring(tempName.LastIndexOf('_') + 1));
            //取得管理器
            tempBuildingManager = CheckBuildingForName(tempName, checkIndex);

            // CheckBuildingForName has already stored the manager in checkBuildingManager, which
            // is read from here on.
            checkBuildingTrans = checkBuildingManager.transform;

            // Tapping the building that is already current toggles it off and clears all selection
            // state.
            if (curBulidingObj && tempName == curBulidingObj.name)
            {
                checkBuildingManager.IsCheck = false;
                checkBuildingManager.MoveFinish();
                checkBuildingManager = null;
                preCheckBuildingManager = null;

                curBulidingObj = null;
            }
            else
            {
                //取消上一个检查到的建筑的显示.
                if (preCheckBuildingManager != null && checkBuildingManager != preCheckBuildingManager)
                {
                    preCheckBuildingManager.IsCheck = false;
                    preCheckBuildingManager.MoveFinish();
                }

                bool isHouseIdle = true;

                if (isHouseIdle)
                {
                    //取得的建筑输入到 Check 值中
                    checkBuildingManager.IsCheck = true;

                    //调用建筑的 通过检查所做的方法
                    checkBuildingManager.Select();
                    checkBuildingManager.ResetLawns(true);
                    checkBuildingManager.ResetRange();
                    checkBuildingManager.CheckoutIsWall();

                    checkBuildingManager.CheckPlace();//检查坑兵或墙方法一定要写在 Building 的最后.

                    //存储当前检查到的建筑(防止反复进入或者存储取消建筑的临时处理操作).
                    curBulidingObj = checkBuildingManager.gameObject;

                    //用于检查防止越界操作建造.
                    preCheckBuildingManager = checkBuildingManager;

                    // The drag reference starts at the tap point, so a following drag within 3
                    // units moves this building.
                    preTempPos = Input.touchCount > 0 ? camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position) : camera_bigmap.ScreenToWorldPoint(Input.mousePosition);
                }
            }
        }
        else
        {
            // 检测放置建筑时的按钮确认操作.
            if (CheckoutUpMessage(lastObj, curObj))
            {
                if (tempTag == "button_ok" || tempTag == "button_cancel")
                {
                    for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
                    {
                        (Map.ResourceBuildingList[i] as ResourceBuilding).ShowCollection();
                    }

                    // The ok and cancel colliders sit two levels below the building object, so the
                    // grandparent's name identifies the building.
                    tempName = hit.collider.transform.parent.parent.name;

                    if (tempTag == "button_ok")
                    {
                        // Construction needs an idle worker; without one, the purchase is
                        // cancelled and Notes15 is broadcast.
                        WorkerInfo workerInfo = new WorkerInfo();
                        workerInfo = Map.GetOneSleepWorker(buyBuildingManager);

                        if (!workerInfo.isHaveIdleWorker)
                        {
                            buyBuildingManager.Button_Cancel();
                            buyBuildingManager = null;

                            IsBuyBuildingMode = false;
                            IsMoveBuilding = false;

                            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes15, Color.red);
                            return;
                        }

                        buyBuildingManager.isSaveLocal = isSaveLocal;
                        buyBuildingManager.IsConstructioning = true;

                        // The worker is assigned, the Town recorded and the building registered
                        // only when Button_OK(true) succeeds.
                        if (buyBuildingManager.Button_OK(true))//去除 宝箱生成操作.
                        {
                            buyBuildingManager.M_WorkerHouse = workerInfo.mWorkerHouse;
                            if (buyBuildingManager.M_WorkerHouse != null)
                            {
                                buyBuildingManager.M_WorkerHouse.Work(buyBuildingManager);
                            }

                            if (tempName.Contains("Town"))
                            {
                                isHaveTown = true;
                            }

                            ConfirmBuyBuilding(mBuyBuildingName, buyBuildingManager);
                            // The direction from the previous confirmed purchase to this one
                            // guides where a chained purchase looks next: (20,28) then (20,30)
                            // gives Right.
                            mPutDir = CalculationPutDir(preRaw, preColumn, buyBuildingManager.Raw, buyBuildingManager.Column);

                            preRaw = buyBuildingManager.Raw;
                            preColumn = buyBuildingManager.Column;

                            tempBuildRaw = buyBuildingManager.Raw;
                            tempBuildColumn = buyBuildingManager.Column;

                            // Price and coin type are read before the manager reference is
                            // dropped.
                            int cost = buyBuildingManager.UpgradePrice;
                            CoinType mCoinType = buyBuildingManager.M_CoinType;
                            buyBuildingManager = null;
                            IsBuyBuildingMode = false;
                            IsMoveBuilding = false;

                            int needCost = 0;
                            int needResourceNum = 0;
                            //同时建造 多个单体单位
                            if (mBuyBuildingName == AllBuildingName.Defense_02)
                            {
                                // Wall chaining: if the count limit allows and resources cover the
                                // price, the next wall is started beside this one. If it is not
                                // affordable, the tip panel shows the shortfall and remembers the
                                // type to continue with. At the limit, Notes4 is broadcast.
                                if (CheckoutBuyBuildingCount(mBuyBuildingName))
                                {
                                    if (CheckoutBuyBuildingCost(cost, ref needCost, mCoinType, ref needResourceNum))
                                    {
                                        ContinueBuyDefense_02();
                                    }
                                    else
                                    {
                                        //show the buy tips
                                        ToolsManagers.self.ShowDiamondTipPanel(needResourceNum, needCost, mCoinType, DiamondTipOperator.ContinueBuy);
                                        ToolsManagers.self.ContinueBuyType = mBuyBuildingName;
                                    }
                                }
                                else
                                {
                                    BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes4, Color.red);
                                }
                            }
                            //同时建造 多个单体单位
                            else if (mBuyBuildingName == AllBuildingName.Defense_06)
                            {
                                // Pitfalls chain in the same way as walls.
                                if (CheckoutBuyBuildingCount(mBuyBuildingName))
                                {
                                    if (CheckoutBuyBuildingCost(cost, ref needCost, mCoinType, ref needResourceNum))
                                    {
                                        ContinueBuyDefense_06();
                                    }
                                    else
                                    {
                                        //show the buy tips
                                        ToolsManagers.self.ShowDiamondTipPanel(needResourceNum, needCost, mCoinType, DiamondTipOperator.ContinueBuy);
                                        ToolsManagers.self.ContinueBuyType = mBuyBuildingName;
                                    }
                                      
                                }
                                else
                                {
                                    BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes4, Color.red);
                                }
                            }
                        }
                    }
                    else if (tempTag == "button_cancel")
                    {
                        // Cancel discards the purchase and leaves buy and move modes.
                        buyBuildingManager.Button_Cancel();
                        buyBuildingManager = null;

                        IsBuyBuildingMode = false;
                        IsMoveBuilding = false;
                    }

                    return;
                }
            }

            // Collection taps are ignored while buying or moving and in View mode; here the
            // collider's own name carries the index.
            if (!IsBuyBuildingMode && !IsMoveBuilding && CheckoutUpMessage(lastObj, curObj) && tempTag == "collection" && Map.M_BattleMode != BattleMode.View)
            {
                bool test = true;
                if (test)
                {
                    //检查类型.
                    tempName = hit.collider.name;
                    //取得对象索引值
                    checkIndex = int.Parse(tempName.Substring(tempName.LastIndexOf('_') + 1));
                    //取得管理器
                    tempBuildingManager = CheckBuildingForName(tempName, checkIndex);

                    ResourceBuilding mManager = tempBuildingManager as ResourceBuilding;

                    mManager.Collection();
                }
            }
            else if (!IsBuyBuildingMode && !IsMoveBuilding && CheckoutUpMessage(lastObj, curObj) && tempTag == "hero")
            {
                // The hero's MType string is parsed as an AllSoldierNames name, so it must match
                // an enum member.
                ArmyMan hero = hit.collider.gameObject.GetComponent<ArmyMan>();
                AllSoldierNames mType = (AllSoldierNames)(byte)System.Enum.Parse(typeof(AllSoldierNames), hero.MType);
                ToolsManagers.self.CurSelectHero = mType;
                ToolsManagers.self.PlayInit(HeroRecover.self.GetHeroBtnList(mType), HeroRecover.self.GetPowerReconverNeedGems(mType).ToString());
                ToolsManagers.self.Play(true);

                isSelectHeroState = true;
            }
            else if (!IsBuyBuildingMode && CheckoutUpMessage(lastObj, curObj) && tempTag == "touchRange")
            {
                // A tap on empty ground first clears a building selection; only when none exists
                // does it close the hero panel.
                if (checkBuildingManager != null)
                {
                    checkBuildingManager.IsCheck = false;
                    checkBuildingManager.MoveFinish();

                    checkBuildingManager = null;
                    preCheckBuildingManager = null;
                }
                else if (isSelectHeroState)
                {
                    isSelectHeroState = false;
                    ToolsManagers.self.Play(false);
                }
            }
        }
    }

    /// <summary>
    /// Starts the next wall in a chain: a normal purchase, then the cell is moved 2 cells from the
    /// last confirmed wall in mPutDir (or a fallback direction), keeping 1 extra cell from the
    /// border. With the last wall at (20,30) and mPutDir Right, (20,32) is tried first. The cell is
    /// written to the manager and transform directly, then CheckPlace and the drag reference are
    /// refreshed.
    /// </summary>
    public void ContinueBuyDefense_02()
    {
        BuyBuilding(AllBuildingName.Defense_02);
        SearchEmptyPlace(ref tempBuildRaw, ref tempBuildColumn, 2, 1, mPutDir);

        buyBuildingManager.Raw = tempBuildRaw;
        buyBuildingManager.Column = tempBuildColumn;
        buyBuildingManager.transform.position = Map.MapsInfos[WJ_Math.CalculateIndex(tempBuildRaw, tempBuildColumn, Map.Columns)].Position;
        buyBuildingManager.CheckPlace();
        preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0f);  
    }

    /// <summary>
    /// Same chaining, with a step of 4 cells and a border margin of 2.
    /// </summary>
    public void ContinueBuyDefense_03()
    {
        BuyBuilding(AllBuildingName.Defense_03);
        SearchEmptyPlace(ref tempBuildRaw, ref tempBuildColumn, 4, 2, mPutDir);

        buyBuildingManager.Raw = tempBuildRaw;
        buyBuildingManager.Column = tempBuildColumn;
        buyBuildingManager.transform.position = Map.MapsInfos[WJ_Math.CalculateIndex(tempBuildRaw, tempBuildColumn, Map.Columns)].Position;
        buyBuildingManager.CheckPlace();
        preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0f);  
    }

    /// <summary>
    /// Pitfall chaining, with the same step and margin as walls.
    /// </summary>
    public void ContinueBuyDefense_06()
    {
        BuyBuilding(AllBuildingName.Defense_06);
        SearchEmptyPlace(ref tempBuildRaw, ref tempBuildColumn, 2, 1, mPutDir);

        buyBuildingManager.Raw = tempBuildRaw;
        buyBuildingManager.Column = tempBuildColumn;
        buyBuildingManager.transform.position = Map.MapsInfos[WJ_Math.CalculateIndex(tempBuildRaw, tempBuildColumn, Map.Columns)].Position;
        buyBuildingManager.CheckPlace();
        preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0f);  
    }

    /// <summary>
    /// Maps a name to its manager by substring tests in a fixed order and indexes the matching list
    /// with the parsed suffix; a name that contains several keys takes the first match. The result
    /// is also stored in checkBuildingManager. A name matching none returns the previous
    /// checkBuildingManager. The index must be in range, which holds when names were built from
    /// list counts.
    /// </summary>
    private Building CheckBuildingForName(string tempName, int checkIndex)
    {
        if (tempName.Contains("Wall"))
        {
            checkBuildingManager = Map.WallsList[checkIndex];
        }
        else if (tempName.Contains("Hinder"))
        {
            checkBuildingManager = Map.StoneList[checkIndex];
        }
        else if (tempName.Contains("Decorate"))
        {
            checkBuildingManager = Map.DecorateList[checkIndex];
        }
        else if (tempName.Contains("Defense"))
        {
            checkBuildingManager = Map.DefenseBuildingList[checkIndex];
        }
        else if (tempName.Contains("Pitfall"))
        {
            checkBuildingManager = Map.PitfallList[checkIndex];
        }
        else if (tempName.Contains("Army"))
        {
            checkBuildingManager = Map.ArmyList[checkIndex];
        }
        else if (tempName.Contains("Resource"))
        {
            checkBuildingManager = Map.ResourceBuildingList[checkIndex];
        }
        else if (tempName.Contains("Town"))
        {
            checkBuildingManager = Map.TownList[checkIndex];
        }
        else if (tempName.Contains("WorkerHouse"))
        {
            checkBuildingManager = Map.WorkerHouseList[checkIndex];
        }

        return checkBuildingManager;
    }

    #endregion

    #region Check Hit UI

    /// <summary>
    /// 检查 Raycast 相应的 UI 按钮.
    /// </summary>
    /// <param name="hit">Hit.</param>
    private void CheckHitUI(RaycastHit hit)
    {
        // Acts only when the touch started and ended on the same named UI collider; it then closes
        // the tools panel and dispatches on the button name. Most buttons act on
        // checkBuildingManager, so a building must be selected; unknown names do nothing.
        curObj_UI = hit.collider.gameObject.name;
        //预览状态下的点击操作.
        if (CheckoutUpMessage(lastObj_UI, curObj_UI))
        {
            ToolsManagers.self.Play(false);

            tempName = hit.collider.name;

            switch (tempName)
            {
                case "Boost":
                    checkBuildingManager.Button_Boost();
                    break;

                case "Cancel":
                    ToolsManagers.self.CheckBuilding = checkBuildingManager;
                    checkBuildingManager.Button_Tools_Cancel();
                    ToolsManagers.self.ShowStopConstructionPanel();
                    break;
                case "Clan":
                    checkBuildingManager.Button_Clan();
                    break;
                case "Collect":
                    checkBuildingManager.Button_Collect();
                    break;
                case "Create_Spells":
                    checkBuildingManager.Button_CreateSpells();
                    break;
                case "Finish_Now":
                    checkBuildingManager.Button_FinishNow();
                    break;
                case "HeroRecover":
                    ToolsManagers.self.ShowHeroRecoverPanel();
                    break;
                case "Info":
                    ToolsManagers.self.CheckBuilding = checkBuildingManager;
                    checkBuildingManager.Button_Info();
                    ToolsManagers.self.ShowInfosPanel();
                    break;
                case "HeroInfo":
                    ToolsManagers.self.ShowHeroInfosPanel();
                    break;
                case "Upgrade":
                    ToolsManagers.self.CheckBuilding = checkBuildingManager;
                    ToolsManagers.self.ShowUpgradePanel();
                    break;
                case "Request_Troops":
                    checkBuildingManager.Button_RequestTroops();
                    break;
                case "Remove":
                    checkBuildingManager.Button_Remove();
                    break;
                case "Research":
                    checkBuildingManager.Button_Research();
                    break;
                case "Sell":
                    checkBuildingManager.Button_Sell();

                    ToolsManagers.self.ShowSellPanel();
                    break;
                case "Select_Raw":
                    checkBuildingManager.Button_SelectRaw();
                    break;
                case "Train_Troops":
                    ToolsManagers.self.ShowTrainTroopsPanel(checkBuildingManager);
                    break;
                default:
                    break;
            }
        }
    }
    #endregion

    #region Read All Of The Map Point Info

    private IEnumerator ReadAllOfTheMapPointInfo()
    {
        // Generated mode builds the 9409 point objects row by row, yielding every 500 so loading
        // is spread over frames.
        if (isGenerateMapPoint)
        {
            //Read the point info by creating the game object.
            int index = 0;
            for (int i = 0; i != raws; i++)
            {
                for (int j = 0; j != columns; j++)
                {
                    GameObject tempPoint = Instantiate(point) as GameObject;
                    tempPoint.transform.parent = pointParent.transform;
                    tempPoint.name = "Point_" + index++;

                    tempPoint.transform.localScale = new Vector3(0.2f, 0.2f, 0f);
                    // Row i moves down and column j moves right in 0.5 steps from (-24, 24); the
                    // grid is still flat and unrotated at this point.
                    tempPoint.transform.position = new Vector3(origin_x + cellInterval * j, origin_y - cellInterval * i, 0f);

                    allPointTransform.Add(tempPoint.transform);

                    allObj.Add(tempPoint);

                    if (index % 500 == 0)
                    {
                        yield return null;
                    }

                }
            }

            // Tilting the outer parent 45 degrees about X and turning the point parent -45 degrees
            // about Z turns the square grid into an isometric diamond; world positions are read
            // only after this.
            pointParent.transform.parent.transform.localEulerAngles = new Vector3(45f, 0, 0);
            pointParent.transform.localEulerAngles = new Vector3(0, 0, -45f);

            for (int i = 0; i != allPointTransform.Count; i++)
            {
                // z stores -(column + row) for the 97-wide grid, so cells further down and right
                // get smaller z: index 98 is row 1, column 1 and gets -2.
                tempPointPos = new Vector3(allPointTransform[i].position.x, allPointTransform[i].position.y, -(i % columns + i / raws));
                allPoints.Add(tempPointPos);

                tempPointPos = allPointTransform[i].localPosition;
                allPointsLocal.Add(tempPointPos);
            }

            // Outside debug mode the point objects are only needed for their positions, so they
            // are destroyed, again in batches of 500, and allObj ends empty.
            if (!isDebug)
            { 
                for (int i = 0; i != allObj.Count; i++)
                {
                    Destroy(allObj[i]);
                    allObj[i] = null;

                    if (i % 500 == 0)
                    {
                        yield return null;
                    }
                }
                allObj.Clear();
            }
        }
        else
        {
            //read the point info from the local text file.

            if (!System.IO.File.Exists(Application.dataPath + "/Resources/MapInfo.txt"))
            {
                Debug.LogError("Line 350 ---< Managers.cs >--- | /Resources/MapInfo.txt is not Exists !");
            }

            // Loaded through Resources by name without extension. Each Data entry stores X, Y, Z
            // and LX, LY, LZ as strings, which are parsed into the world and local point lists.
            TextAsset textAsset = Resources.Load(mapInfoFileName) as TextAsset;

            yield return null;

            JsonData jd = JsonMapper.ToObject<JsonData>(textAsset.text);

            yield return null;

            Resources.UnloadAsset(textAsset);
            textAsset = null;

            yield return null;

            JsonData jdArray = jd["Data"];

            for (int i = 0; i != jdArray.Count; i++)
            {
                Vector3 tempPos = new Vector3(float.Parse((string)jdArray[i]["X"]), float.Parse((string)jdArray[i]["Y"]), float.Parse((string)jdArray[i]["Z"]));
                allPoints.Add(tempPos);

                tempPos = new Vector3(float.Parse((string)jdArray[i]["LX"]), float.Parse((string)jdArray[i]["LY"]), float.Parse((string)jdArray[i]["LZ"]));
                allPointsLocal.Add(tempPos);

                // Yields every 500 entries to keep frames responsive.
                if (i % 500 == 0)
                {
                    yield return null;
                }
            }
        }

        // Map settings are written before InitMapInfo; ReadData then continues the startup chain.
        Map.CastleRaw = castleRaw;
        Map.CastleColumn = castleColumn;

        Map.InitMapInfo(raws, columns, borderWidth, allPoints, allPointsLocal);

        yield return null;

        StartCoroutine(ReadData());
    }

    #endregion

    #region About Check UpMessage

    /// <summary>
    /// 检查 UpMessage.
    /// </summary>
    /// <param name="lastObj">Last object.</param>
    /// <param name="curObj">Current object.</param>
    private bool CheckoutUpMessage(string lastObj, string curObj)
    {
        // True only when both names are non-empty and equal, meaning the touch started and ended
        // on the same UI object.
        if (lastObj != string.Empty && curObj != string.Empty && lastObj == curObj)
        {
            lastObj = string.Empty;
            curObj = string.Empty;

            return true;
        }
        else
        {
            lastObj = string.Empty;
            curObj = string.Empty;

            return false;
        }
    }

    /// <summary>
    /// Tap test for map objects: the same object at start and end, with the map camera moved at
    /// most checkFactor (0.5). Both Obj fields are nulled whatever the result.
    /// </summary>
    private bool CheckoutUpMessage(CheckObj lastObj, CheckObj curObj)
    {
        if (lastObj.Obj == curObj.Obj && Vector3.Distance(lastObj.position, curObj.position) <= checkFactor)
        {
            lastObj.Obj = null;
            curObj.Obj = null;

            return true;
        }
        else
        {
            lastObj.Obj = null;
            curObj.Obj = null;

            return false;
        }
    }

    /// <summary>
    /// Same test, with the caller's tolerance in place of checkFactor.
    /// </summary>
    public bool CheckoutUpMessage(CheckObj lastObj, CheckObj curObj, float distance)
    {
        if (lastObj.Obj == curObj.Obj && Vector3.Distance(lastObj.position, curObj.position) <= distance)
        {
            lastObj.Obj = null;
            curObj.Obj = null;

            return true;
        }
        else
        {
            lastObj.Obj = null;
            curObj.Obj = null;

            return false;
        }
    }

    #endregion

    #region Read Local Text Data And Save Data

    public bool IsSaveLocal
    { 
        get
        { 
            return isSaveLocal;
        }
    }

    /// <summary>
    /// Second startup stage. Without a town, one is bought, confirmed, finished instantly and
    /// released. Then input is unlocked, Map.IsLoadFinish is set, and each defense hero from
    /// HeroData_SkillTest is spawned at one of five fixed cells, one per frame, before the loading
    /// screen is hidden. The five cells allow at most five list entries.
    /// </summary>
    private IEnumerator ReadData()
    {
        if (!isHaveTown)
        {
            Debug.LogWarning("Line 2170 ---< " + gameObject.name + " >--- | Error : No town in the big map !");

            BuyBuilding(AllBuildingName.Town);

            //the buyBuildingManager shouldn't be null if the buy was successed on here.
            buyBuildingManager.isSaveLocal = isSaveLocal;
            if (buyBuildingManager.Button_OK(true))//去除 宝箱生成操作.
            {
                isHaveTown = true;

                ConfirmBuyBuilding(mBuyBuildingName, buyBuildingManager);

                yield return null;

                // Finishing waits one frame after confirmation.
                buyBuildingManager.Button_FinishNow();
                buyBuildingManager = null;
                IsBuyBuildingMode = false;
                IsMoveBuilding = false;
            }

            yield return null;
        }

        dontTouch.SetActive(false);

        IsStopBigmapOperator = false;//解除主界面的禁止触摸.
        Map.IsLoadFinish = true;// Finished all init in each state.

        int[] posIndexArray = new int[5];

        // Five fixed defender cells, turned into flat indexes by WJ_Math.CalculateIndex.
        posIndexArray[0] = WJ_Math.CalculateIndex(30, 30, Map.Columns);
        posIndexArray[1] = WJ_Math.CalculateIndex(30, 45, Map.Columns);
        posIndexArray[2] = WJ_Math.CalculateIndex(30, 60, Map.Columns);
        posIndexArray[3] = WJ_Math.CalculateIndex(60, 30, Map.Columns);
        posIndexArray[4] = WJ_Math.CalculateIndex(60, 60, Map.Columns);

        for (int i = 0; i != HeroData_SkillTest.self.defenseHeroInfoList.Count; i++)
        { 
            if (HeroData_SkillTest.self.defenseHeroInfoList[i].skillStr.Equals(string.Empty))
            {
                // Each defender gets the UID "Defense_" plus its list index; the skill overload is
                // used when its skill string is not empty.
                GenericHerosUseDefense(HeroData_SkillTest.self.defenseHeroInfoList[i].name, HeroData_SkillTest.self.defenseHeroInfoList[i].starLevel, HeroData_SkillTest.self.defenseHeroInfoList[i].level, ("Defense_" + i), posIndexArray[i]);
            }
            else 
            { 
                GenericHerosUseDefense(HeroData_SkillTest.self.defenseHeroInfoList[i].name, HeroData_SkillTest.self.defenseHeroInfoList[i].starLevel, HeroData_SkillTest.self.defenseHeroInfoList[i].level, ("Defense_" + i), Map.DeserializationSkillType(HeroData_SkillTest.self.defenseHeroInfoList[i].skillStr), posIndexArray[i]);
            }

            yield return null;
        }

        Battle_SkillTest.self.HideLoadingObj();
    }

    /// <summary>
    /// Recreates one saved building. name holds a name prefix and a building type split at the
    /// first comma: for "Army_,Army_01" the object becomes "Army_" plus the next Army counter. data
    /// is JSON with Raw, Column and Level as strings and IsFinish as a boolean, plus IsUpgrade and
    /// IsConstructioning outside battle mode.
    /// </summary>
    private void ReadData(string name, string data, int leftUpgradeTime, string objectId)
    {
        string tempName = name.Substring(0, name.IndexOf(','));
        string tempBuildName = name.Substring(name.IndexOf(',') + 1);

        tempBuildingObj = ObjectPools.self.GetNeedObject(tempBuildName);
        tempBuildingObj.transform.parent = buildingParent.transform;

        Type tempType = Type.GetType(tempBuildName);
        buyBuildingManager = tempBuildingObj.GetComponent(tempType) as Building;

        JsonData jsonData = JsonMapper.ToObject<JsonData>(data);

        buildRaw = byte.Parse((string)jsonData["Raw"]);
        buildColumn = byte.Parse((string)jsonData["Column"]);

        buyBuildingManager.Level = byte.Parse((string)jsonData["Level"]);
        buyBuildingManager.IsConstructionFinish = (bool)jsonData["IsFinish"];

        if (!IsBattleMode)
        {
            buyBuildingManager.IsUpgrade = (bool)jsonData["IsUpgrade"];

            // Worker houses, walls and pitfalls do not read IsConstructioning.
            if (buyBuildingManager.MType != AllBuildingName.WorkerHouse && buyBuildingManager.MType != AllBuildingName.Defense_02 && buyBuildingManager.MType != AllBuildingName.Defense_06)
            {
                buyBuildingManager.IsConstructioning = (bool)jsonData["IsConstructioning"];
            }
        }

        buyBuildingManager.ObjectId = objectId;
        buyBuildingManager.isSaveLocal = isSaveLocal;
        buyBuildingManager.InitData();

        buyBuildingManager.AfterInitData(data);

        buyBuildingManager.LeftUpgradeTime = leftUpgradeTime;

        // Buildings stop working in battle mode.
        buyBuildingManager.IsStopWork = IsBattleMode;

        // The counters must line up with the lists ConfirmBuyBuilding fills, so name suffixes
        // equal list indexes; Town uses index_town without advancing it.
        switch (tempBuildName)
        {
            case "Town":
                mBuyBuildingName = AllBuildingName.Town;
                tempBuildingObj.name = tempName + index_town;
                break;
            case "Defense_01":
                mBuyBuildingName = AllBuildingName.Defense_01;
                tempBuildingObj.name = tempName + index_Defense++;
                break;
            case "Defense_02":
                mBuyBuildingName = AllBuildingName.Defense_02;
                tempBuildingObj.name = tempName + index_Wall++;
                break;
            case "Defense_03":
                mBuyBuildingName = AllBuildingName.Defense_03;
                tempBuildingObj.name = tempName + index_Defense++;
                break;
            case "Defense_04":
                mBuyBuildingName = AllBuildingName.Defense_04;
                tempBuildingObj.name = tempName + index_Defense++;
                break;
            case "Defense_05":
                mBuyBuildingName = AllBuildingName.Defense_05;
                tempBuildingObj.name = tempName + index_Defense++;
                break;
            case "Defense_06":
                mBuyBuildingName = AllBuildingName.Defense_06;
                tempBuildingObj.name = tempName + index_Pitfall++;
                break;
            case "Army_01":
                mBuyBuildingName = AllBuildingName.Army_01;
                tempBuildingObj.name = tempName + index_Army++;
                break;
            case "Army_02":
                mBuyBuildingName = AllBuildingName.Army_02;
                tempBuildingObj.name = tempName + index_Army++;
                break;
            case "Army_03":
                mBuyBuildingName = AllBuildingName.Army_03;
                tempBuildingObj.name = tempName + index_Army++;

                break;
            case "Army_04":
                mBuyBuildingName = AllBuildingName.Army_04;
                tempBuildingObj.name = tempName + index_Army++;

                break;
            case "Army_05":
                mBuyBuildingName = AllBuildingName.Army_05;
                tempBuildingObj.name = tempName + index_Army++;

                break;
            case "Resource_01":
                mBuyBuildingName = AllBuildingName.Resource_01;
                tempBuildingObj.name = tempName + index_Resource++;
                break;
            case "Resource_02":
                mBuyBuildingName = AllBuildingName.Resource_02;
                tempBuildingObj.name = tempName + index_Resource++;
                break;
            case "Resource_03":
                mBuyBuildingName = AllBuildingName.Resource_03;
                tempBuildingObj.name = tempName + index_Resource++;
                break;
            case "Resource_04":
                mBuyBuildingName = AllBuildingName.Resource_04;
                tempBuildingObj.name = tempName + index_Resource++;
                break;
            case "Decorate_01":
                mBuyBuildingName = AllBuildingName.Decorate_01;
                tempBuildingObj.name = tempName + index_Decorate++;
                break;
            case "WorkerHouse":
                mBuyBuildingName = AllBuildingName.WorkerHouse;
                tempBuildingObj.name = tempName + index_WorkerHouse++;
                break;
        }

        // Init with true and Button_OK(false) restore the building at its saved cell; it is then
        // registered the same way as a purchase.
        buyBuildingManager.Init(buildRaw, buildColumn, true);
        buyBuildingManager.Button_OK(false);

        if (tempBuildName.Contains("Town"))
        {
            isHaveTown = true;
        }

        ConfirmBuyBuilding(mBuyBuildingName, buyBuildingManager);

        buyBuildingManager = null;
    }

    /// <summary>
    /// SkillTest disable时会调用 | Clear大厅地图数据.
    /// </summary>
    private void ClearMapInfos()
    {
        // Map is used through static members, so its data is emptied here when the component is
        // disabled.
        Map.Clear();
    }

    /// <summary>
    /// Calculations the put dir.
    /// </summary>
    /// <returns>The put dir.</returns>
    /// <param name="preRaw">Pre raw.</param>
    /// <param name="preColumn">Pre column.</param>
    /// <param name="curRaw">Current raw.</param>
    /// <param name="curColumn">Current column.</param>
    private BuildMoveDirection CalculationPutDir(int preRaw, int preColumn, int curRaw, int curColumn)
    {
        // Only straight moves are recognised: the same row with a column change gives Left or
        // Right, and the same column with a row change gives Bottom or Top. A diagonal move or no
        // move returns Top. (20,28) to (20,30) gives offsetColumn 2, so Right.
        short offsetColumn = (short)(curColumn - preColumn);
        short offsetRaw = (short)(curRaw - preRaw);

        if (offsetColumn < 0 && offsetRaw == 0)
        {
            return BuildMoveDirection.Left;
        }
        if (offsetColumn > 0 && offsetRaw == 0)
        {
            return BuildMoveDirection.Right;
        }
        if (offsetColumn == 0 && offsetRaw > 0)
        {
            return BuildMoveDirection.Bottom;
        }
        if (offsetColumn == 0 && offsetRaw < 0)
        {
            return BuildMoveDirection.Top;
        }

        return BuildMoveDirection.Top;
    }

    #endregion

    public void ShowLineRange()
    {
        // Asks every live building in each category to set its lawns, skipping null or destroyed
        // entries, then starts the LineRange display coroutine if that component exists.
        for (int i = 0; i != Map.DefenseBuildingList.Count; i++)
        {
            if (Map.DefenseBuildingList[i] != null && !Map.DefenseBuildingList[i].IsDestroy)
            {
                Map.DefenseBuildingList[i].SetLawns();
            }
        }

        for (int i = 0; i != Map.PitfallList.Count; i++)
        {
            if (Map.PitfallList[i] != null && !Map.PitfallList[i].IsDestroy)
            {
                Map.PitfallList[i].SetLawns();
            }
        }

        for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
        {
            if (Map.ResourceBuildingList[i] != null && !Map.ResourceBuildingList[i].IsDestroy)
            {

                Map.ResourceBuildingList[i].SetLawns();
            }
        }

        for (int i = 0; i != Map.ArmyList.Count; i++)
        {
            if (Map.ArmyList[i] != null && !Map.ArmyList[i].IsDestroy)
            {
                Map.ArmyList[i].SetLawns();
            }
        }

        for (int i = 0; i != Map.TownList.Count; i++)
        {
            if (Map.TownList[i] != null && !Map.TownList[i].IsDestroy)
            {
                Map.TownList[i].SetLawns();
            }
        }

        for (int i = 0; i != Map.WallsList.Count; i++)
        {
            if (Map.WallsList[i] != null && !Map.WallsList[i].IsDestroy)
            {
                Map.WallsList[i].SetLawns();
            }
        }

        for (int i = 0; i != Map.WorkerHouseList.Count; i++)
        {
            if (Map.WorkerHouseList[i] != null && !Map.WorkerHouseList[i].IsDestroy)
            {
                Map.WorkerHouseList[i].SetLawns();
            }
        }

        if (LineRange.self != null)
        {
            StartCoroutine(LineRange.self.ShowLineRange());
        }


    }

    #region Buy Building Operator

    private bool CheckoutBuyBuildingCost(int cost, ref int needCost, CoinType mCoinType, ref int needResourceNum)
    {
        // Checks gold or elixir against the price. On a shortfall it reports the missing amount
        // and what the player holds: cost 1000 with 600 gold sets needCost to 400 and
        // needResourceNum to 600 and returns false. Other coin types always pass and leave the ref
        // values untouched.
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
    /// True while the current count of this type is strictly below its maximum.
    /// </summary>
    private bool CheckoutBuyBuildingCount(AllBuildingName mBuildingName)
    {
        int curCount = Map.GetBuildingCurrentCount(mBuildingName);
        int maxCount = Map.GetBuildingMaxCount(mBuildingName);

        return curCount < maxCount ? true : false;
    }

    #endregion

    #region About Army Man

    //检查是否所有的敌人都已经死亡.
    public bool CheckoutAllEnemyIsDead()
    {
        // True when every enemy is dead, including when the list is empty.
        for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
        {
            if (!Map.AllEnemyArmyMan[i].IsDead)
            {
                return false;
            }
        }

        return true;
    }

    #endregion

    #region Zoom Operate

    /// <summary>
    /// Raises the slider change event.
    /// </summary>
    private void OnSliderChange()
    {
        // Maps the slider value linearly onto the zoom range, with 0 giving 3 and 1 giving
        // cameraMaxSize: 0.5 with a maximum of 21.94 gives 12.47. The pan range and clamp are then
        // refreshed.
        tempSize = cameraMinSize + zoomBar.sliderValue * (cameraMaxSize - cameraMinSize);
        camera_bigmap.orthographicSize = tempSize >= cameraMaxSize ? cameraMaxSize : tempSize;

        CalculateCheckRange();
        Camera_bigmapPosCheck();
    }
    #endregion





    #region SkillTest

    /// <summary>
    /// The point-object helpers act only when the generated objects were kept (generated points
    /// with isDebug); otherwise allObj is empty and they return. index is a flat point index.
    /// </summary>
    public void SetActiveObj(int index)
    {
        if (allObj.Count == 0)
        { 
            return;
        }

        allObj[index].SetActive(true);
    }

    public void SetInActiveObj(int index)
    {
        if (allObj.Count == 0)
        { 
            return;
        }

        allObj[index].SetActive(false);
    }

    public void SetAllObjColorBlue(int index)
    {
        if (allObj.Count == 0)
        {
            return;
        }

        allObj[index].renderer.material.color = Color.blue;
    }

    public void SetAllObjColorWhite(int index)
    {
        if (allObj.Count == 0)
        {
            return;
        }

        allObj[index].renderer.material.color = Color.white;
    }

    /// <summary>
    /// Starts a GoBackToTown coroutine on this component for each dweller; the first battle
    /// placement calls it.
    /// </summary>
    private void Button_BackToTown()
    {
        foreach (Dweller dweller in allDweller)
        { 
            StartCoroutine(dweller.GoBackToTown());
        }
    }

    private Button_SkillTest checkButton_SkillTest;

    /// <summary>
    /// Selects the unit the next placement spawns: stores the button so it can be hidden after its
    /// hero is placed, and copies the test data's id, star level and level into mHeroInfoEx.
    /// </summary>
    public void PutDownHero(Button_SkillTest tempButton_SkillTest)
    {
        checkButton_SkillTest = tempButton_SkillTest;
        mHeroData_Test = tempButton_SkillTest.mHeroData_Test;
        this.mHeroInfoEx.id = mHeroData_Test.name;
        this.mHeroInfoEx.starLevel = mHeroData_Test.starLevel;
        this.mHeroInfoEx.level = mHeroData_Test.level;
    }

    #endregion
}
