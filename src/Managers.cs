/*
 * Drives the big-map scene through the static self. Awake builds or loads a 97×97 grid of map
 * points. The ReadAllOfTheMapPointInfo and ReadData coroutines then restore buildings, troops,
 * heroes and account data from local text files or server requests, and only at their end do they
 * clear dontTouch and IsStopBigmapOperator so input is accepted. Update turns touches into
 * panning, pinch zoom, building selection and dragging, and in battle into tap-or-hold soldier
 * placement through SetEnemyStartPos. Buildings pass through BuyBuilding, InstantiateBuilding and
 * ConfirmBuyBuilding into the Map category lists, and each object's name suffix is its list index,
 * which CheckBuildingForName parses back on a tap.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Managers.cs
/// 大地图总管理
/// 生成点
/// 生成人物，资源建筑，防守建筑
/// 检测所有的触控（地图放缩，移动，点击建筑）
/// 地图块的读写
/// 地图移动检测
/// 地图移动范围检测
/// </summary>
/// 

[AddComponentMenu("WJ_Script/Manager/Managers")]

public class Managers : MonoBehaviour 
{
	//地图块日常数量设置
    private const byte raws=97,columns=97;
    /// <summary>
    /// raws and columns give a 97×97 grid of 9409 points, built or loaded in
    /// ReadAllOfTheMapPointInfo. All three values are handed to Map.InitMapInfo together with the
    /// point lists.
    /// </summary>
    private const byte borderWidth=8;
    /// <summary>
    /// Copied into Map.CastleRaw and Map.CastleColumn just before Map.InitMapInfo runs.
    /// </summary>
    private const byte castleRaw=57,castleColumn=0;
	private const float  cellInterval=0.5f,cellIntervalSqt=0.25f;//两点之间的最大距离
	//地图放缩相关数据
	private const float cameraShowMaxMetersX = 78f;  //放缩地图时屏幕中显示的最大地图面积相对于相机X轴的米数
	/// <summary>
	/// Half of these two limits, 39 and 25.5, appears as literals in Awake and CalculateCheckRange.
	/// Their ratio, 78/51 ≈ 1.5294, is the aspect threshold Awake uses to pick cameraMaxSize.
	/// </summary>
	private const float cameraShowMaxMetersY = 51f;  //放缩地图时屏幕中显示的最大地图面积相对于相机Y轴的米数
	/// <summary>
	/// Used as the start size outside Level mode, as the lower bound CalculateCheckRange measures
	/// the pan range from, as the size the zoom bounce returns toward, and as the size set when the
	/// camera starts following a target.
	/// </summary>
	private const float cameraOriginSize = 5.5f;    //地图摄像机开始大小
	/// <summary>
	/// Lower clamp for pinch zoom and the slider. A pinch that ends exactly at this size starts the
	/// bounce back toward cameraOriginSize.
	/// </summary>
	private const float cameraMinSize = 4.5f;       //地图摄像机放缩最小限制
	private	const float checkFactor = 0.5f;     //宽高比因子，防止触控时touch超出屏幕范围
    //移动建筑相关数据
    private const int buildingMoveFactor=3; //建筑移动系数
    //移动建筑斜向阈值
    private const float moveCheckFactor0=0.5f;
    /// <summary>
    /// moveCheckFactor1 (1.5 world units) is the single-axis drag distance that MoveBuilding()
    /// needs before it steps a building diagonally on the grid.
    /// </summary>
    private const float moveCheckFactor1=1.5f;

	//地图信息本地存储
	private const string mapInfoPath = "/Resources/";
	/// <summary>
	/// Resources.Load uses only the file name, while SaveAllOfMapPointsInfo writes the same data to
	/// dataPath + /Resources/MapInfo.txt, so a saved file becomes the asset read when
	/// isGenerateMapPoint is off.
	/// </summary>
	private const string mapInfoFileName = "MapInfo";
	//总逻辑控制类
	[HideInInspector]
	public static Managers self;
	[HideInInspector]
	public List<Dweller> allDweller;//所有的居民
	//构建所有参数
	public float duration_armyMan = 0.2f;//士兵生成时间间隔
	public float waitDuration = 0.03f;  //等待时间间隔
	public float genericDwellerWaitTime = 1f;//居民等待时间
	public int maxDwellersCount = 10;           //最大居民数量
	/// <summary>
	/// How long a touch must stay down, without moving more than 15 pixels, before one-shot
	/// placement turns into continuous placement through IsSetEnemy.
	/// </summary>
	public float duration_operatorDelayTime = 0.5f;    //操作战斗延迟时间
	public Language mLanguage;//语言
	public AccountInfo mAccountInfo;
	public BattleMenu_JALVALIN mBattleMenu_JALVALIN;
	public GameObject point;    //点预设体
	public GameObject pointParent; //点的父物体
	public GameObject dwellerParent;    //居民父物体
	public GameObject enemyArmyManParent;    //敌军士兵父物体(玩家选择的)
    public Transform armyManParent; //士兵父物体（玩家的）
	public GameObject buildingParent;    //建筑父物体
	public Camera camera_bigmap;    //大地图摄像机
	public UISlider zoomBar;    //缩放进度条
	public UILabel label_DwellerCount,label_SoldierCount;  //居民数量,士兵数量(战斗状态)
	/// <summary>
	/// Active from Awake until the end of ReadData, so no UI click is taken while the scene is
	/// loading.
	/// </summary>
	public GameObject dontTouch;

	public GameObject battleMenu;//战斗界面

	public string backScene;   //战斗结束后退出回到的界面

	/// <summary>
	/// Holds the generated point objects only until their positions are sampled. Unless isDebug is
	/// set it is emptied again, and then SetActiveObj and the colour methods return at once.
	/// </summary>
	private List<GameObject> allObj;    //点池
	/// <summary>
	/// Set when a Town is read or bought. BuyBuilding refuses a second Town, and ReadData creates
	/// one when loading finishes without any.
	/// </summary>
	private bool isHaveTown = false;     //给刚开始进来时的碰撞检测排个序
	/// <summary>
	/// Recomputed in Awake as width / height. The 1.5 default only matters before Awake runs.
	/// </summary>
	private float screenRate = 1.5f;       
	/// <summary>
	/// Largest orthographic size pinch zoom and the slider allow. Awake derives it from the screen
	/// aspect ratio.
	/// </summary>
	private float cameraMaxSize;          //相机最大放缩参数
	/// <summary>
	/// allPoints holds world positions whose z carries a draw depth, and allPointsLocal holds the
	/// matching local positions. Both are indexed row * 97 + column and passed to Map.InitMapInfo.
	/// </summary>
	private List<Vector3> allPoints;    //地图块数据点
	private List<Vector3> allPointsLocal;    //地图块本地坐标
	private List<Transform> allPointTransform;  //所有的点的transform
	private Vector3 tempPointPos;   //点的临时坐标
	/// <summary>
	/// Top-left corner of the unrotated grid. Together with cellInterval it places row i, column j
	/// at (-24 + 0.5j, 24 - 0.5i).
	/// </summary>
	private float origin_x=-24;   //地图块x轴起始值
	private float origin_y=24;    //地图块y轴起始值
	/// <summary>
	/// These counters only make spawned object names unique. They are never decremented.
	/// </summary>
	private int heroCount = 0, dwellerCount = 0; //英雄数量+1 & 居民数量+1
	private int enemyArmyManCount = 0;     //敌方士兵数量
	/// <summary>
	/// Zero doubles as "nothing cached", so a soldier placed on cell 0 is never taken as the
	/// quick-repeat cell in SetEnemyStartPos.
	/// </summary>
	private int lastPosIndex = 0;//记录上次放置的位置，与当前是否距离太近（也即检测是否技能放置失败）

	public HeroRecreation mHeroRecreation;//招募系统
	public GameObject mHeroRecreationNotice;//英雄招募红点
	public EquipmentStrengthen mEquipmentStrengthen;//装备系统
	public GameObject mEquipmentBtn;
	public TreasureHunt mTreasureHunt;//宝箱系统
	public GameObject mTreasureHuntNotice;//宝箱红点
	public GameObject mTreasureBtn;
	public FirstPayForm mFirstPay;//首充礼包
	public RankFormScript mRankForm;//排行榜数据
	//2014/01/08
	private float curTime_armyMan;//当前时间
	private bool isGenericDweller;//是否生成下一个居民
	/// <summary>
	/// Absolute Time.time after which the next dweller may spawn. ResetDweller and Update push it
	/// forward by genericDwellerWaitTime.
	/// </summary>
	private float curTime_genericDweller;//当前时间
	private Vector3 tempEnemyPos;//临时的敌军生成点
	
	/// <summary>
	/// Armed on a battle touch that lands on the map. Update either fires it early on release,
	/// cancels it on a 15-pixel move, or turns it into IsSetEnemy when curTime_operatorDelayTime
	/// passes.
	/// </summary>
	private bool isOperatorDelayTime;//操作延迟时间
	private float curTime_operatorDelayTime;//当前时间
	/// <summary>
	/// Screen pixels, unlike the world-space begin positions below. The 15-pixel cancel test in
	/// Update compares against it.
	/// </summary>
	private Vector3 downMousePos;//鼠标按下时刻位置，用于识别按下瞬间是否有距离变化
	
	private Transform camera_bigmapTrans;   //大地图相机组指针
	private Vector3 originCameraMainPos;    //显示屏开始相机坐标
	private Vector3 pressOffset;   //按压偏移量
	/// <summary>
	/// Drag delta in Camera.main world units since the touch began. Update scales it by scaleRate
	/// before moving the map camera.
	/// </summary>
	private Vector3 tempMousePos;   //临时鼠标坐标点
	/// <summary>
	/// beginMousePos and beginCameraPos are both captured by Press on touch down. Panning always
	/// works from these two, so each frame's camera position is absolute rather than an accumulated
	/// step.
	/// </summary>
	private Vector3 beginMousePos;  //鼠标按下时坐标
	private Vector3 beginCameraPos; //相机组按下时的坐标
	private Vector3 preBeginMousePos; //上一个beginMousePos
	/// <summary>
	/// xRange, yRange and scaleRate are all written by CalculateCheckRange and read by
	/// Camera_bigmapPosCheck and the pan code. They must be recomputed after any size change.
	/// </summary>
	private float xRange;   //X轴范围
	private float yRange;   //Y轴范围
	private float scaleRate;//缩放系数
	/// <summary>
	/// True from Awake until ReadData finishes, and stays true during tutorial Init. While it is
	/// true, Update only runs the red-dot and camera-follow parts.
	/// </summary>
	public bool IsStopBigmapOperator {   //是否大地图停止操作
		get;
		set;
	}
	public bool IsReplayMode {  //是否处于Replay模式
		get;
		set;
	}
	/// <summary>
	/// Set by Press on touch down. Cleared on release, on the first two-finger frame, or when the
	/// drag leaves the Map collider, which stops panning.
	/// </summary>
	private bool isPress;   //是否被按下
	private string pointName;   //点的名称
	/// <summary>
	/// False on the first two-finger frame, when the baseline finger distance is recorded, and true
	/// afterwards until either finger ends.
	/// </summary>
	private bool isZoom;	//是否双指在放缩
	private float tempCamera_bigMapSize;	//临时的大地图摄像机大小
	private float beginTouchOffset; //开始双指偏移量
	private float curTouchOffset;   //当前双指偏移量
	private Vector3 tempCamera_bigMapPos;   //临时的大地图坐标

	/// <summary>
	/// Bounce-back state: factor_camera_bigmap runs from one frame's deltaTime up to 0.5 while the
	/// size blends from cameraMinSize toward cameraOriginSize.
	/// </summary>
	private bool isCamera_bigmapPlayBack;    //地图缩放是否在回弹
	private float factor_camera_bigmap;     //地图缩放回弹因子

	private RaycastHit hitUI;   //触屏接触到的UI
	private RaycastHit hitMap;  //触屏接触到的地图
	private RaycastHit hitMapDown;  //触屏按下点接收到的地图

	//建筑管理器指针 && 检测的对象指针
	private Building preCheckBuildingManager;//上一次进行检测的建筑管理器
	private Building checkBuildingManager;//需要检测的建筑管理器
	/// <summary>
	/// Transform of the building being bought or selected. The purchase paths read its position
	/// into preTempPos right after placement.
	/// </summary>
	private Transform checkBuildingTrans;//需要检测建筑的transform
	private GameObject curBulidingObj;//当前建筑物
	
	//自动缓慢生成相关
	private bool isStep;//是否一步一步去走（这样可以检查每一步碰撞是否合法）
	
	//放置建筑数据
	public bool IsMoveBuilding {	//是否正处于放置建筑状态
		get;
		set;
	}
	/// <summary>
	/// True from BuyBuilding until the purchase is confirmed or cancelled. While it is true, taps
	/// on other buildings do not change the selection.
	/// </summary>
	public bool IsBuyBuildingMode {
		get;
		set;	
	}
	public Building CheckBuildingManager {  //点击管理器
		get { return checkBuildingManager; }
		set { checkBuildingManager = value; }
	}

	public Building BuyBuildingManager {    //购买建筑管理器
		get { return buyBuildingManager; }
		set { buyBuildingManager = value; }
	}

	public int HeroCount {
		get { return heroCount; }
	}
	
	private Building buyBuildingManager;    //购买建筑管理器
	private Building tempBuyBuildingManager;//临时建筑管理器
	private AllBuildingName mBuyBuildingName;   //需要购买的建筑物名称
	/// <summary>
	/// Cell chosen for the next BuyBuilding. Modes that pick no position, such as Normal, keep
	/// whatever the previous purchase or ReadData left here.
	/// </summary>
	private int buildRaw, buildColumn;  //建筑占格子行列(放大10倍)
	/// <summary>
	/// Cell of the last confirmed purchase. ContinueBuyBuilding searches outward from it for the
	/// next free spot.
	/// </summary>
	private byte tempBuildRaw, tempBuildColumn; //临时放置建筑占格子行列(放大10倍)
	/// <summary>
	/// Name of the UI collider hit on touch down and on release. CheckHitUI runs a button only when
	/// both are the same.
	/// </summary>
	private string lastObj_UI, curObj_UI; //记录Up时判定的上一帧，当前帧UI，经过判定后会置空值，保证每次Up执行的单一性
	private Building tempBuildingManager;   //临时的建筑管理类
	private BuildMoveDirection mBuildMoveDirection;//建筑移动方向


	//编号记录
	private int index_town = 0, index_Defense = 0, index_Army = 0, index_Decorate = 0, index_Stone = 0, index_Wall = 0, index_Resource = 0, index_Pitfall = 0, index_WorkerHouse = 0;
	//战斗状态设置
	public bool IsSetEnemy
	{	//是否设置敌方
		get;
		set;
	}
	public bool IsEnemy_ReplayMode
	{	//是否处于回放敌方模式
		get;
		set;
	}
	public bool IsEnemyHero
	{   //判断Replay战斗中是否英雄死亡而创建防守方英雄的临时标记
		set;
		get;
	}
	//存储方式标记
	private bool isSaveLocal = true;
	public bool IsSaveLocal {
		get { return isSaveLocal; }
	}
	/// <summary>
	/// 生成建筑时所需的临时变量
	/// </summary>
	private GameObject tempBuildingObj;//临时建筑对象
	private string tempName, tempTag;   //临时对象检测的名称，临时Tag
	private int checkIndex;   //检测下标
	/// <summary>
	/// Last grid index the dragged building snapped to. Update calls MoveBuilding only when the new
	/// index differs.
	/// </summary>
	private int moveIndex = 0, lastMoveIndex = 0;//移动位置下标，检测其有没有被移动，没被移动不再重复赋值
	private Vector3 offsetPos;  //偏移坐标
	private Vector3 pressPos;   //按压点坐标
	private Vector3 tempPos;    //临时坐标
	/// <summary>
	/// Reference point for the 3-unit test in CompareMousePos. A move that starts near it drags the
	/// building; one that starts farther away pans the map.
	/// </summary>
	private Vector3 preTempPos; //上次的临时点
	private float tempSize; //临时的大地图摄像机大小
	/// <summary>
	/// Scratch list handed out by Map.HideObjPools for the "Layup" effect objects.
	/// </summary>
	private List<GameObject> tempList;//临时的将军池存储链表
	private GameObject tempSoldiers;//临时士兵
	//局部地图数据
	private bool isReadBarracksFinish;//兵营数据是否读取完成
	//英雄状态数据
	private bool isSelectHeroState = false;    //是否处于选择英雄状态
	//连续放置数据
	private BuildMoveDirection mPutDir;//放置方向
	/// <summary>
	/// Cell of the previous confirmed building. CalculationPutDir compares it with the new cell to
	/// get mPutDir for continued purchases.
	/// </summary>
	private byte preRaw, preColumn;//上次放置的行列
	//界面
	public Shop mShop;
	public GameObject mShopNotice;
	public EmallPanel mEmallPanel;
	public AttackTipsPanel mAttackTipsPanel;
	//当前选择的士兵或英雄
	public HeroInfoEx mHeroInfoEx;
	/// <summary>
	/// One flag per soldier enum value, set once SoldierPanel reports that type used up. Allocated
	/// with 36 entries only in battle mode.
	/// </summary>
	private bool[] mSoldiersCountIsEmpty;//各士兵数量是否为空
	public bool isDebug;
	public bool IsBattleMode;
	//防守方生成数据
	private int defenseArmyManCount;
	private bool isGenericDefenseSoldier;
	private float curTime_GenericDefenseSoldier;
	private float duration_GenericDefenseSoldier = 0.5f;
	private List<int> defenseSoldiersList = new List<int>();
	//点击判定对象
	private CheckObj lastObj = new CheckObj();
	private CheckObj curObj = new CheckObj();
	/// <summary>
	/// Makes the first soldier placed in battle also start the fight, send dwellers home and recall
	/// worker houses.
	/// </summary>
	private bool isFirst = true;//是否第一次放兵
	/// <summary>
	/// Chooses between building the point grid at runtime and loading it from the MapInfo asset.
	/// </summary>
	public bool isGenerateMapPoint = true;//是否生成地形点
	//提交数据
	protected List<string> keyList = new List<string>();
	protected List<string> dataList = new List<string>();
	protected List<SubmitDataType> typeList = new List<SubmitDataType>();
	public string nextSceneName = "Loading";
	/// <summary>
	/// One training entry restored by ReadTrainData: a soldier type value and how many are still
	/// queued.
	/// </summary>
	private class TrainQueueInfo {
		public int type;
		public int count;
	}

	/// <summary>
	/// Order matters here: the seed, persistence flag, singleton, lists and camera limits must all
	/// be ready before the loading coroutine starts at the end.
	/// </summary>
	void Awake()
	{
		// Only battles seed CRandom from Map.RandomSeed, so random draws during a fight follow the
		// stored seed.
		if (IsBattleMode) {   //通过播放游戏信息反编译成二进制信息，通过随机种子恢复随机值
			CRandom.InitSeed(Map.RandomSeed);
		}
		//读取本地存储参数
		isSaveLocal = PlayerPrefs.GetString("SaveLocal") == "Yes" ? true : false;
		//设置客户端使用的语言
        mLanguage = Map.GetSystemLanuage(Map.IsAutoGetLanuage);

		self = this;
		allDweller = new List<Dweller>();
		allPointTransform = new List<Transform>();
		camera_bigmapTrans = camera_bigmap.transform;
		allPoints = new List<Vector3>();
		allPointsLocal = new List<Vector3>();
		allObj = new List<GameObject>();
		//移动设置
		origin_x = -24;
		origin_y = 24;
		//放缩屏幕参数
		screenRate = (float)((float)(Screen.width) / (float)(Screen.height));
		// 1.5294118 is 78/51. Wider screens are limited by width, so 16:9 gives 39 / 1.778 ≈
		// 21.94; narrower ones such as 4:3 use 25.5.
		if (screenRate > 1.5294118f) {
			cameraMaxSize = 39/ screenRate;
		} else {
			cameraMaxSize = 25.5f;
		}
		// Level battles open fully zoomed out; every other mode starts at 5.5.
		camera_bigmap.orthographicSize = Map.M_BattleMode == BattleMode.Level ? cameraMaxSize : cameraOriginSize;//对摄像机大小进行放缩适配
		zoomBar.gameObject.SetActiveRecursively(false);
		//初始化战斗部队士兵数量判空
		if (IsBattleMode) {
			// Indexed by the byte value of AllSoldierNames, so those values must stay below 36.
			// GenericSoldiers and GenericHeros read it, which assumes battle mode.
			mSoldiersCountIsEmpty = new bool[36];
			for (int i = 0; i != mSoldiersCountIsEmpty.Length; i++) {
				mSoldiersCountIsEmpty[i] = false;
			}
		}
		//保持屏幕常亮
		Screen.sleepTimeout = -1;
		// Both guards stay on until the end of ReadData, which clears dontTouch and, outside
		// tutorial Init, IsStopBigmapOperator.
		dontTouch.active = true;    //mainlogi场景启动时不允许进行任何点击事件
		IsStopBigmapOperator = true;    //停止地图的所有操作
		// Starts the loading chain: grid points, then ReadData, which in turn starts the barracks
		// and training readers.
		StartCoroutine(ReadAllOfTheMapPointInfo()); //开始生成地图
	}

	/// <summary>
	/// Stops music and runs Map.Clear through ClearMapInfos whenever this component is disabled,
	/// including on scene unload.
	/// </summary>
	void OnDisable()
	{
		if (MusicManagers.self != null) {
			MusicManagers.self.Stop();
		}
		ClearMapInfos();
	}

	/// <summary>
	/// 切到后台超过60秒后回到开始界面
	/// </summary>
	/// <param name="pauseStatus">Pause status.</param>
	void OnApplicationPause(bool pauseStatus)
	{
		// Going to background stores the current time as a string. Returning compares it with now.
		if (pauseStatus) {
			PlayerPrefs.SetString("EnterBackgroundTime", DateTime.Now.ToString());
		} else {
			string enterBackgroundTime = PlayerPrefs.GetString("EnterBackgroundTime");
			DateTime enterTime;
			// A missing or unparsable stored time leaves the game where it was.
			if (!DateTime.TryParse(enterBackgroundTime, out enterTime)) {
				return;
			}
			// One second is 10,000,000 ticks, so 75 s away gives 750,000,000 / 10,000,000 = 75.
			int seconds = (int)((DateTime.Now - enterTime).Ticks / 10000000L);
			// More than 60 seconds away, and not inside a tutorial, drops the server connection
			// and reloads the StartGame scene.
			if (seconds > 60 && Map.M_TutorialStep == TutorialStep.None) {
				if (Map.LogicConnection != null) {
					Map.LogicConnection.Disconnect();
				}
				StopAllCoroutines();
				Application.LoadLevelAsync("StartGame");
			}
		}
	}

	//更新
	void Update()
	{
		//对红点显示的处理
        if (mShopNotice != null && mHeroRecreationNotice != null && mTreasureHunt != null && mShop != null
			&& Map.IsLoadFinishMark && mShopNotice.active) {
			// The red-dot section runs before the IsStopBigmapOperator return, so notices are
			// handled even while input is blocked. It only ever hides notices.
			if (!mHeroRecreation.GetHasFreeRecreatio() || Map.TutorialState == 1) {
				mHeroRecreationNotice.active = false;
			}
			if (!mTreasureHunt.GetHasFreeTreasure() || Map.TutorialState == 1) {
				mTreasureHuntNotice.active = false;
			}
			// Tutorial states 3 and 1 hide the treasure and equipment buttons. ReadData shows them
			// again when triggerTutorial is 3.
			if ((Map.TutorialState == 3||Map.TutorialState==1) ) {
				mTreasureBtn.SetActiveRecursively(false);
				mEquipmentBtn.SetActiveRecursively(false);
			}
			if (!mShop.HasNewBuildings() || Map.TutorialState == 1) {
				mShopNotice.active = false;
			}
		}
		//给摄像机加入一个跟随效果
		if (isFollow_Camera_Bigmap) {
			curTime_Camera_Bigmap += Time.deltaTime;
			// Only x and y follow the target; z is forced to 0 for the whole follow.
			camera_bigmapTrans.position = new Vector3(target_Follow.position.x+offset_Camera_Bigmap.x,target_Follow.position.y+offset_Camera_Bigmap.y,0);
			//是否到时
			if (curTime_Camera_Bigmap >= duration_Camera_Bigmap) {
				isFollow_Camera_Bigmap = false;
				curTime_Camera_Bigmap = 0f;
				FollowFinishOperator(followName);
			}
		}
		// Everything below needs the map loaded. Barracks submission, spawning and all touch
		// handling are held until ReadData releases this flag.
		if(IsStopBigmapOperator)
			return;
		//对兵营数据的Submit
		BarracksInfoSubmit();
		//防守方的循环生成对象
		if (isGenericDefenseSoldier) {
			// Subtracting the duration keeps leftover time, so spawns stay 0.5 s apart even at
			// uneven frame rates. Each tick takes the head type, spawns it on cell 0 and removes
			// it; an empty list ends the run.
			curTime_GenericDefenseSoldier += Time.deltaTime;
			if (curTime_GenericDefenseSoldier >= duration_GenericDefenseSoldier) {
				curTime_GenericDefenseSoldier -= duration_GenericDefenseSoldier;
				GenericSoldiersUseDefense((AllSoldierNames)(byte)defenseSoldiersList[0],0);
				defenseSoldiersList.RemoveAt(0);
				if (defenseSoldiersList.Count == 0) {
					isGenericDefenseSoldier = false;
				}
			}
		}
		//判断该显示哪个区域
		if (isCamera_bigmapPlayBack)
		{
			// Linear blend: at factor 0.2 the size is 4.5 × 0.8 + 5.5 × 0.2 = 4.7. The factor
			// grows 2 per second and stops at 0.5, so the size rises to just under 5.0 in about a
			// quarter second.
			camera_bigmap.orthographicSize = cameraMinSize * (1 - factor_camera_bigmap) + cameraOriginSize * factor_camera_bigmap;
			factor_camera_bigmap += Time.deltaTime * 2;
			if (factor_camera_bigmap >= 0.5f)
				isCamera_bigmapPlayBack = false;
		}
		//2014/01/08
		//主城界面添加小人
		if (isGenericDweller && Time.time > curTime_genericDweller) {
			// Checked once per genericDwellerWaitTime. When the list reaches maxDwellersCount,
			// generation stops until ResetDweller starts it again.
			curTime_genericDweller = Time.time + genericDwellerWaitTime;
			if (allDweller.Count  < maxDwellersCount) {
				GenericDweller();
			} else {
				isGenericDweller = false;
			}
		}
		//大地图操作实现
		if (!IsSetEnemy && isPress && !IsMoveBuilding) {	//如果按下后，怎么拖动都没问题（UI1）
			if (Input.touchCount == 1)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					// The UI camera is tested first. Only the full-screen collider named Map lets
					// the drag pan; touching any other UI collider ends the press.
					Ray mRayUI = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);                    
					if (Physics.Raycast(mRayUI, out hitUI,100f))
					{
                        
						if (hitUI.collider.name == "Map")
						{   //是否超出屏幕界限（范围2）
							// Delta is measured from the touch-down point, not the previous frame.
							// A 2-unit drag to the right with scaleRate 2 puts the camera 4 units
							// left of where it started.
							tempMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) - beginMousePos;
							//设置检测参数
							CalculateCheckRange();
							// The camera moves against the finger so the map appears to follow it.
							// scaleRate keeps the speed matched to the current zoom.
							camera_bigmapTrans.position = new Vector3(beginCameraPos.x - tempMousePos.x * scaleRate,
							                                          beginCameraPos.y - tempMousePos.y * scaleRate,//相机只改变水平以及垂直坐标
							                                          beginCameraPos.z);
							// The range must be recomputed before clamping because zoom may have
							// changed since the last drag.
							Camera_bigmapPosCheck();
						}
						else
						{
							isPress = false;
						}
					}
				}
			}
		}
		//双指放缩
		if (Input.touchCount > 1)
		{   //(UI1)
			// Scaling is relative to the distance and size recorded on the first two-finger frame,
			// not to the previous frame.
			if (isZoom)
			{
				curTouchOffset = Vector3.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position);
				// Spreading the fingers shrinks the size, which zooms in: starting at size 10,
				// fingers going from 200 to 400 pixels apart give 10 × 200 / 400 = 5.
				tempSize = tempCamera_bigMapSize * (beginTouchOffset / curTouchOffset);
				//双指缩小
				camera_bigmap.orthographicSize = tempSize= tempSize >= cameraMaxSize ? cameraMaxSize : tempSize;
				camera_bigmap.orthographicSize = tempSize= tempSize <= cameraMinSize ? cameraMinSize : tempSize;
				//设置检测参数
				CalculateCheckRange();
				//相机位移检测
				Camera_bigmapPosCheck();
			}
			else
			{
				// Records the baseline for the ratio above and drops the one-finger press, so the
				// map does not jump when one finger lifts.
				beginTouchOffset = Vector3.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position);
				tempCamera_bigMapSize = camera_bigmap.orthographicSize;
				isZoom = true;
				isPress = false;//意味着弹起来了，单点执行完事了，只是单纯的点一下
			}
			// Either finger ending or being cancelled finishes the pinch; the next two-finger
			// contact records a new baseline.
			if (Input.GetTouch(0).phase == TouchPhase.Ended ||
				Input.GetTouch(0).phase == TouchPhase.Canceled ||
				Input.GetTouch(1).phase == TouchPhase.Ended ||
				Input.GetTouch(1).phase == TouchPhase.Canceled)
			{    //多点触控取消的时候
				isZoom = false;
				//回弹效果
				if (camera_bigmap.orthographicSize == cameraMinSize)
				{
					// Only a pinch that stopped exactly on the lower clamp bounces back; any other
					// size stays as it is.
					isCamera_bigmapPlayBack = true;
					factor_camera_bigmap = Time.deltaTime;
				}
			}
		}
		if (Input.touchCount > 0) 
		{	//地图触摸点确立
			if (Input.GetTouch(0).phase == TouchPhase.Began) 
			{
				// pressPos is only needed when a building is selected or being bought, as the
				// start point for the step-wise MoveBuilding().
				if (checkBuildingTrans != null) 
				{
					pressPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
				}
			}
		}
		//判断管理器是否需要检测
		if (Input.touchCount>0)
		{//点击物体最后检测处(增加指针点击检测)
			// On touch down the UI and map objects under the finger are recorded, so the release
			// handlers can tell a tap from a drag.
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{	//布置new 检测标记
				Ray mRayUI = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);                
				if (Physics.Raycast(mRayUI, out hitUI,100f))
				{
					// Compared by name at release in CheckHitUI.
					lastObj_UI = hitUI.collider.gameObject.name;
				}
				Ray mRay = camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position);
				if (Physics.Raycast(mRay, out hitMap, 10000f))
				{
					// Building colliders sit on a child, so the parent is stored; CheckHitMap
					// stores the parent the same way, so the two can match.
					if (hitMap.collider.tag == "building")
					{	//这里是为了给我们方便点击屏障星星簇和魔法技能栏
						lastObj.Obj = hitMap.collider.transform.parent.gameObject;
						// The map camera position is stored too; CheckoutUpMessage rejects the tap
						// if the camera moved more than 0.5 units before release.
						lastObj.position = camera_bigmap.transform.position;
						//可以对防守方点击进行监测
						if(checkBuildingManager!=null&&hitMap.collider.name==checkBuildingManager.gameObject.name){
							checkBuildingManager.IsCheck = true;//防止帧率原因导致的判断问题
						}
					}else{
						lastObj.Obj = hitMap.collider.gameObject;
						lastObj.position = camera_bigmap.transform.position;//设置判定条件
						//如果不是点可能是人，敌我双点攻击启动转换
						mRayUI = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
						if (Physics.Raycast(mRayUI, out hitUI,100f))
						{
							// In battle, a touch on the map arms delayed placement: a release
							// before the deadline places one soldier, and holding past it starts
							// continuous placement.
							if (hitUI.collider.gameObject.name == "Map" && IsBattleMode)
							{	//the same judgment as up
								isOperatorDelayTime = true;
								curTime_operatorDelayTime = Time.time + duration_operatorDelayTime;
								downMousePos = Input.GetTouch(0).position;
							}
						}
					}
				}
				// Press records the begin positions and sets isPress for every touch down,
				// whatever was hit.
				Press();	//控制的对象是所有按下的物体
			}
		}
		
		if (Input.touchCount>0)
		{
			// Release ends panning and, outside battle, resolves what was tapped.
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				isPress = false;
				
				// Releasing before the 0.5 s deadline places exactly one soldier here.
				if (isOperatorDelayTime)
				{
					//把创建士兵放在最前面
					isOperatorDelayTime = false;
					SetEnemyStartPos();
				}
				// Release always ends continuous placement.
				IsSetEnemy = false;//取消敌方生成
					Ray mRayUI = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
					// In battle, taps do not select buildings or UI buttons; only the placement
					// logic above reacts.
					if (!IsBattleMode)   //战斗模式时不能点击建筑物
					{
						if (Physics.Raycast(mRayUI, out hitUI,100f))
						{
							if (hitUI.collider.name == "Map")
							{
								//可视化命中
								mRayUI = camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position);
								if (Physics.Raycast(mRayUI, out hitMap, 10000f))
								{
									// The map camera ray finds the building, button or other
									// object under the finger for CheckHitMap.
									CheckHitMap(hitMap);
								};                                
							}
							else 
							{
								//我直接检测了UIPanel,使用了Messenger机制通知消息
								if (hitUI.collider.tag == "toolsButton")
								{
									//标记curMouseDownObj为了执行拦截获取正确的点击对象
									curObj.Obj = hitUI.collider.gameObject;
									curObj.position = Camera.main.transform.position; ;//用了新的类处理该部分
									// curObj is set for consistency, but CheckHitUI matches by the
									// UI names recorded on touch down and release.
									CheckHitUI(hitUI);
								}
							}
						}
					}
			}
		}

		// Building-drag branch: it takes over one-finger moves while IsMoveBuilding is set.
		if (IsMoveBuilding && Input.touchCount == 1)
		{   //Move中Up需要判断
			//判断是否在地图内放置建筑
			if (Input.GetTouch(0).phase == TouchPhase.Moved) {
				Ray mRayUI = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if (Physics.Raycast(mRayUI, out hitUI,100f)){
					if(hitUI.collider.name == "Map"){
						mRayUI = camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position);//得到地图对象
						if (Physics.Raycast(mRayUI, out hitMapDown, 10000f)){
							// Moves that land on the OK or Cancel button of the building being
							// placed do not move it.
							if(hitMapDown.collider.tag != "button_ok" && hitMapDown.collider.tag != "button_cancel"){
								tempPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
								// A finger within 3 units of the last reference point counts as
								// dragging the building; farther away it pans the map instead.
								if (CompareMousePos(preTempPos,tempPos)){
									preTempPos = tempPos;
									// Snaps to the first grid point within 0.5 units. The building
									// moves only when that index changes, so small motion inside
									// one cell causes no work.
									if(CalculateBuildingMovePos(tempPos,out moveIndex)){
										if(lastMoveIndex != moveIndex){
											MoveBuilding(moveIndex);//根据Executionfile进行移动
											lastMoveIndex = moveIndex;
										}
									}
								}else{//不是建筑了
									mRayUI = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
									if (Physics.Raycast(mRayUI, out hitUI,100f)){
										if(hitUI.collider.name == "Map"){
											// This pan path reads Input.mousePosition, not the
											// touch position used by the normal pan above.
											tempMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - beginMousePos;
											//设置检测参数
											CalculateCheckRange();
											camera_bigmapTrans.position = new Vector3(beginCameraPos.x - tempMousePos.x * scaleRate, beginCameraPos.y - tempMousePos.y * scaleRate, beginCameraPos.z);
											Camera_bigmapPosCheck();
										}
									}else{
										isPress = false;
									}
								}
							}
						}
					}
				}
			}
		}
		//判断延时动作的打断条件
		if (Input.touchCount>0)
		{
			// Moving more than 15 pixels from the touch-down point cancels both pending and
			// continuous placement.
			if (Input.GetTouch(0).phase == TouchPhase.Moved && isOperatorDelayTime)
			{
				//在UI检测处检测isOperatorDelayTime是否等于false 
				if (Vector3.Distance(downMousePos,Input.GetTouch(0).position)>15f)
				{
					isOperatorDelayTime = false;
					IsSetEnemy = false;
				}
			}
		}
		//判断IsSetEenmy
		if(isOperatorDelayTime && Time.time > curTime_operatorDelayTime)
		{
			// Holding past the deadline starts continuous placement, which the block below repeats
			// every duration_armyMan.
			isOperatorDelayTime = false;
			IsSetEnemy = true;
		}
		//2013_5_31新加控制生成间隔
		if(IsSetEnemy)
		{
			// Each placement pushes the next allowed time forward by 0.2 s: holding 1.5 s places
			// at about 0.5, 0.7, 0.9, 1.1, 1.3 and 1.5 s, six units.
			if(Time.time >= curTime_armyMan){
				curTime_armyMan = Time.time + duration_armyMan;
				SetEnemyStartPos();
			}
		}

	}
	
	#region 生成人物生成
	/// <summary>
	/// 主界面生成小人
	/// </summary>
	void GenericDweller()
    {
        // Takes a pooled dweller, parks it 10000 units to the left of the parent, names it with a
        // running count and adds it to allDweller.
        GameObject temp = ObjectPools.self.GetNeedObject("Dweller");
		temp.transform.parent = dwellerParent.transform;
		temp.transform.localPosition= Vector3.left*10000;
		temp.name = "Dweller_" + (dwellerCount++);
		Dweller tempDweller = (Dweller)(temp.GetComponent<Dweller>());
		allDweller.Add(tempDweller);
    }
    /// <summary>
    /// 重新开始在主界面生成小人
    /// </summary>
    void ResetDweller()
    {
		// Restarts generation only while below the cap; the first dweller then comes one wait
		// period later.
		if (allDweller.Count < maxDwellersCount){
			isGenericDweller = true;
			curTime_genericDweller = Time.time + genericDwellerWaitTime;
		}
    }
	/// <summary>
	/// 生成Soldiers人物
	/// </summary>
	public void GenericSoldiers(AllSoldierNames mSoldiersName,int posIndex)
	{	//2014/01/05 
		// Places one attacking soldier on map cell posIndex. The first call in battle also starts
		// the fight. Afterwards the unit is registered in the enemy lists, the panel count is
		// updated and a Layup effect is shown on the cell.
		IsEnemyHero = false;
		//2014/03/20
		if (IsBattleMode) {
			// Runs only once per scene: dwellers go home, worker houses recall, and for
			// NetworkUser, Reveng and Level the Battle flags start the fight.
			if (isFirst) {
				isFirst = false;
				//让所有居民都退回去
				Button_BackToTown();
				//开始战斗
				if (Battle.self != null)
				{
					if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng || Map.M_BattleMode == BattleMode.Level)
					{
						Battle.self.IsAttackTime = true;
						Battle.self.IsPutDownSoldier = true;
						//开始战斗存储数据
						if (!isSaveLocal && Map.M_BattleMode != BattleMode.Level) {
							Battle.self.SubmitDataStartFight();
						}
					}
				}
				for (int i = 0; i < Map.WorkerHouseList.Count; i++) {
					(Map.WorkerHouseList[i] as WorkerHouse).GoBackToHouse();
				}
			}
		}
		//相关存储更改
		if (mSoldiersCountIsEmpty[(byte)mSoldiersName] == true) {
			// Once the panel has reported this type as used up, nothing is spawned; the
			// first-placement steps above still ran.
			return;
		}
		//2014/01/09 按规则修改 Resources.Load()方式加载
		tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
		tempSoldiers.transform.parent = enemyArmyManParent.transform;
		tempSoldiers.name = mSoldiersName + "_" + enemyArmyManCount++;
		//设置起始显示位置
		tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
		ArmyMan tempArmyMan = (ArmyMan)(tempSoldiers.GetComponent(System.Type.GetType(mSoldiersName.ToString())));
		// Units of type Soldiers_07 start in AddHeal status; all others start attacking.
		tempArmyMan.M_SoldierStatus = tempArmyMan.MType == "Soldiers_07" ? SoldierStatus.AddHeal : SoldierStatus.Attack;//改块，修改状态
		tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
		tempArmyMan.StartMovement();        //开始进入选择生成地点
		//生成光柱特效
		tempArmyMan.PlayPutDownEffect();//不用修改
		//写入录像
		if (Battle.self != null && Battle.self.IsNeedRecord) {
			// Records the soldier type, level and cell for the replay, only when Battle asks for
			// recording.
			Battle.self.SetVideoRecord((int)mSoldiersName, tempArmyMan.Level, posIndex);
		}
		//放到全局池中
		Map.AllEnemyArmyMan.Add(tempArmyMan);
		// Heroes are also filed by M_SelfType; a value outside the three cases reaches only
		// AllEnemyArmyMan.
		if (tempArmyMan.MType.Contains("Hero")) {
			switch (tempArmyMan.M_SelfType) {
			case FavoriteHeroType.Strength:
				Map.AllEnemyHero_Strength.Add(tempArmyMan);
				break;
			case FavoriteHeroType.Agility:
				Map.AllEnemyHero_Agility.Add(tempArmyMan);
				break;
			case FavoriteHeroType.Wit:
				Map.AllEnemyHero_Wit.Add(tempArmyMan);
				break;
			default:
				break;
			}
		}
		if (IsBattleMode) {
			if (SoldierPanel.self == null) {
				Debug.LogWarning("Line 1056 ---< " + gameObject.name + " >--- | SoldierPanel.self == null!");
			} else {
				// SetSoldiersCount reports whether this type is now used up; the flag makes the
				// next call for the type return early.
				mSoldiersCountIsEmpty[(byte)mSoldiersName] = SoldierPanel.self.SetSoldiersCount();
			}
		}
		if (DotaTutorial.self != null) {
			if (Map.M_TutorialStep == TutorialStep.Attack) {
				// In the Attack tutorial step, using up a type moves the tutorial on to the next
				// soldier.
				if (mSoldiersCountIsEmpty[(byte)mSoldiersName] == true) {
					DotaTutorial.self.SelectNextSoldier();
				}
			}
		}
		//使用层叠动画对象池
		if (Map.HideObjPools.TryGetValue("Layup",out tempList)) {//如果有
			if (tempList.Count > 0) {
				tempSoldiers = tempList[0];
				tempList.RemoveAt(0);
				tempSoldiers.SetActiveRecursively(true);
				tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
				(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
			} else {
				tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
				tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
				(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
			}
		} else {
			tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
			tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
			(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
		}
	}
	/// <summary>
	/// 生成带参数的Hero人物
	/// </summary>
	/// <param name="mSoldiersName">M_soldiers_ name.</param>
	/// <param name="starLevel">Star level.</param>
	/// <param name="level">Level.</param>
	/// <param name="uid">Uid.</param>
	/// <param name="equipInfo">Equip info.</param>
	public void GenericHeros(AllSoldierNames mSoldiersName, int starLevel, int level, string uid, string equipInfo,int posIndex)
	{
		// Same flow as GenericSoldiers, but the hero is built with star level, level, equipment
		// and UID, always attacks, is added to AllEnemyHero and is not written to the replay
		// record.
		IsEnemyHero = false;
		if (IsBattleMode) {
			if (isFirst) {
				isFirst = false;
				//让所有居民都退回去
				Button_BackToTown();
				//开始战斗
				if (Battle.self != null)
				{
					if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng || Map.M_BattleMode == BattleMode.Level)
					{
						Battle.self.IsAttackTime = true;
						Battle.self.IsPutDownSoldier = true;
						//开始战斗存储数据
						if (!isSaveLocal && Map.M_BattleMode != BattleMode.Level) {
							Battle.self.SubmitDataStartFight();
						}
					}
				}
				for (int i = 0; i < Map.WorkerHouseList.Count; i++) {
					(Map.WorkerHouseList[i] as WorkerHouse).GoBackToHouse();
				}
			}
		}
		if (mSoldiersCountIsEmpty[(byte)mSoldiersName] == true) {
			return;
		}
		tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
		tempSoldiers.transform.parent = enemyArmyManParent.transform;
		tempSoldiers.name = mSoldiersName + "_" + enemyArmyManCount++;
		tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
		ArmyMan tempArmyMan = (ArmyMan)(tempSoldiers.GetComponent(System.Type.GetType(mSoldiersName.ToString())));
		tempArmyMan.InitData(starLevel, level, equipInfo);  //存储数据
		tempArmyMan.UID = uid;
		tempArmyMan.M_SoldierStatus = SoldierStatus.Attack;
		tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
		tempArmyMan.StartMovement();        //开始进入选择生成地点
		tempArmyMan.PlayPutDownEffect();
		Map.AllEnemyArmyMan.Add(tempArmyMan);
		if (tempArmyMan.MType.Contains("Hero")) {
			switch (tempArmyMan.M_SelfType) {
			case FavoriteHeroType.Strength:
				Map.AllEnemyHero_Strength.Add(tempArmyMan);
				break;
			case FavoriteHeroType.Agility:
				Map.AllEnemyHero_Agility.Add(tempArmyMan);
				break;
			case FavoriteHeroType.Wit:
				Map.AllEnemyHero_Wit.Add(tempArmyMan);
				break;
			default:
				break;
			}
		}
		// Added to AllEnemyHero even when MType does not contain "Hero".
		Map.AllEnemyHero.Add(tempArmyMan);
		if (IsBattleMode) {
			if (SoldierPanel.self == null) {
				Debug.LogWarning("Line 1143 ---< " + gameObject.name + " >--- | SoldierPanel.self == null!");
			} else {
				mSoldiersCountIsEmpty[(byte)mSoldiersName] = SoldierPanel.self.SetSoldiersCount();
			}
		}
		if (DotaTutorial.self != null) {
			if (Map.M_TutorialStep == TutorialStep.Attack) {
				if (mSoldiersCountIsEmpty[(byte)mSoldiersName] == true) {
					DotaTutorial.self.SelectNextSoldier();
				}
			}
		}
		//使用层叠对象池
		if (Map.HideObjPools.TryGetValue("Layup",out tempList)) {//如果有
			if (tempList.Count > 0) {
				tempSoldiers = tempList[0];
				tempList.RemoveAt(0);
				tempSoldiers.SetActiveRecursively(true);
				tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
				(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
			} else {
				tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
				tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
				(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
			}
		} else {
			tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
			tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
			(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
		}
	}
	/// <summary>
	/// Spawns a defender on cell posIndex: pooled object named with the _Defense_ counter, Defense
	/// status (AddHeal for Soldiers_07), jump mode on, and registration in the defense lists;
	/// heroes also go into the type lists.
	/// </summary>
	public void GenericSoldiersUseDefense(AllSoldierNames mSoldiersName,int posIndex)
	{	//2014/01/05 
		// Clears the replay-defender flag and sets IsEnemyHero before spawning.
		IsEnemy_ReplayMode = false;
		IsEnemyHero = true;
		tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
		tempSoldiers.transform.parent = enemyArmyManParent.transform;
		tempSoldiers.name = mSoldiersName +"_Defense_" +  defenseArmyManCount++;
		//设置起始显示位置
		tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
		ArmyMan tempArmyMan = (ArmyMan)(tempSoldiers.GetComponent(System.Type.GetType(mSoldiersName.ToString())));
		tempArmyMan.M_SoldierStatus = tempArmyMan.MType == "Soldiers_07" ? SoldierStatus.AddHeal : SoldierStatus.Defense;;//改块，修改状态
		// OpenJumpMode is set only on defender spawns and on soldiers walking home from the finish
		// queue.
		tempArmyMan.OpenJumpMode = true;
		tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
		tempArmyMan.StartMovement();        //开始进入选择生成地点
		//放到全局池中
		Map.AllDefenseArmyMan.Add(tempArmyMan);
		if (tempArmyMan.MType.Contains("Hero")) {
			switch (tempArmyMan.M_SelfType) {
			case FavoriteHeroType.Strength:
				Map.AllDefenseHero_Strength.Add(tempArmyMan);
				break;
			case FavoriteHeroType.Agility:
				Map.AllDefenseHero_Agility.Add(tempArmyMan);
				break;
			case FavoriteHeroType.Wit:
				Map.AllDefenseHero_Wit.Add(tempArmyMan);
				break;
			default:
				break;
			}
			Map.AllDefenseHero.Add(tempArmyMan);
		}
	}
	/// <summary>
	/// Defense hero from equipment data. Unlike the soldier variant it always files the unit by
	/// M_SelfType and in AllDefenseHero, and links it to its hero flag building through
	/// CampHeroBuilding.
	/// </summary>
	public void GenericHerosUseDefense(AllSoldierNames mSoldiersName, int starLevel, int level, string uid, string equipInfo,Army_04 campHeroBuilding,int posIndex)
	{
		IsEnemy_ReplayMode = false;
		IsEnemyHero = true;
		tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
		tempSoldiers.transform.parent = enemyArmyManParent.transform;
		tempSoldiers.name = mSoldiersName + "_Defense_" + defenseArmyManCount++;
        //设置起始显示位置
		tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
		ArmyMan tempArmyMan = (ArmyMan)(tempSoldiers.GetComponent(System.Type.GetType(mSoldiersName.ToString())));
		tempArmyMan.InitData(starLevel, level, equipInfo);  //存储数据
		tempArmyMan.UID = uid;
		tempArmyMan.CampHeroBuilding = campHeroBuilding;
		// Filing happens before status and position are set; the unit reaches AllDefenseArmyMan
		// last.
		switch (tempArmyMan.M_SelfType) {
		case FavoriteHeroType.Strength:
			Map.AllDefenseHero_Strength.Add(tempArmyMan);
			break;
		case FavoriteHeroType.Agility:
			Map.AllDefenseHero_Agility.Add(tempArmyMan);
			break;
		case FavoriteHeroType.Wit:
			Map.AllDefenseHero_Wit.Add(tempArmyMan);
			break;
		default:
			break;
		}
		Map.AllDefenseHero.Add(tempArmyMan);
		tempArmyMan.M_SoldierStatus = SoldierStatus.Defense;//改块，修改状态
		tempArmyMan.OpenJumpMode = true;
		tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
		tempArmyMan.StartMovement();        //开始进入选择生成地点
		//放到全局池中
		Map.AllDefenseArmyMan.Add(tempArmyMan);
	}
	/// <summary>
	/// Overload that builds the hero from a skill list instead of an equipment string; otherwise it
	/// matches the method above.
	/// </summary>
	public void GenericHerosUseDefense(AllSoldierNames mSoldiersName, int starLevel, int level, string uid, Army_04 campHeroBuilding, List<AllSkillType> skillList,int posIndex)
	{
		IsEnemy_ReplayMode = false;
		IsEnemyHero = true;
		tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
		tempSoldiers.transform.parent = enemyArmyManParent.transform;
		tempSoldiers.name = mSoldiersName + "_Defense_" + defenseArmyManCount++;
        //设置起始显示位置
		tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
		ArmyMan tempArmyMan = (ArmyMan)(tempSoldiers.GetComponent(System.Type.GetType(mSoldiersName.ToString())));
		tempArmyMan.InitData(starLevel, level, skillList);  //存储数据
		tempArmyMan.UID = uid;
		tempArmyMan.CampHeroBuilding = campHeroBuilding;
		switch (tempArmyMan.M_SelfType) {
		case FavoriteHeroType.Strength:
			Map.AllDefenseHero_Strength.Add(tempArmyMan);
			break;
		case FavoriteHeroType.Agility:
			Map.AllDefenseHero_Agility.Add(tempArmyMan);
			break;
		case FavoriteHeroType.Wit:
			Map.AllDefenseHero_Wit.Add(tempArmyMan);
			break;
		default:
			break;
		}
		Map.AllDefenseHero.Add(tempArmyMan);
		tempArmyMan.M_SoldierStatus = SoldierStatus.Defense;//改块，修改状态
		tempArmyMan.OpenJumpMode = true;
		tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
		tempArmyMan.StartMovement();        //开始进入选择生成地点
		//放到全局池中
		Map.AllDefenseArmyMan.Add(tempArmyMan);
	}
	#endregion
	/// <summary>
	/// Tries each of the six obstacle names with enum values 38 to 43 once, buying one on a free
	/// random cell when Map finds one. It waits half a second between tries.
	/// </summary>
	IEnumerator GenericObstacleBuilding()
    {
        int randomRaw=0;
        int randomColumn=0;
        // The outer loop runs a single pass.
        for (int k = 0; k < 1; k++)
        {
            for (int i = 0; i < 6; i++)
            {
                // 38 + i walks the same 38–43 range that ConfirmBuyBuilding puts into HinderList.
                if (Map.GetCanUseRandomPos((AllBuildingName)(38 + i), ref randomRaw, ref randomColumn, GetRandomPosMode.Obstacle))
                {
                    BuyObstacleBuilding((AllBuildingName)(38 + i), randomRaw, randomColumn);
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
	/// <summary>
	/// 专门为Replay战斗设定的生成士兵方法
	/// </summary>
	public void GenericSoldiers_Replay(AllSoldierNames mSoldiersName,int posIndex){
		//2014/03/20
		if (IsBattleMode) {
			// Replay placement: the first unit only sets IsAttackTime, and in Replay mode only.
			// There is no used-up check, panel count or recording, because the units come from the
			// stored record.
			if (isFirst) {
				isFirst = false;
				//让所有居民功退回去
				Button_BackToTown();
				//开始战斗
				if (Battle.self != null)
				{
					if (Map.M_BattleMode == BattleMode.Replay)
					{
						Battle.self.IsAttackTime = true;    //敌方一放兵，居民就返回
					}
				}
				for (int i = 0; i < Map.WorkerHouseList.Count; i++) {
					(Map.WorkerHouseList[i] as WorkerHouse).GoBackToHouse();
				}
			}
		}
		//2014/01/09 按规则修该Resources.Load()方式加载
		tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
		tempSoldiers.transform.parent = enemyArmyManParent.transform;
		tempSoldiers.name = mSoldiersName + "_" + enemyArmyManCount++;
		//设置起始显示位置
		tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
		ArmyMan tempArmyMan = (ArmyMan)(tempSoldiers.GetComponent(System.Type.GetType(mSoldiersName.ToString())));
		tempArmyMan.M_SoldierStatus = tempArmyMan.MType == "Soldiers_07" ? SoldierStatus.AddHeal : SoldierStatus.Attack;//改块，修改状态
		tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
		tempArmyMan.StartMovement();        //开始进入选择生成地点
		//开始动画效果（对象）
		tempArmyMan.PlayPutDownEffect();//不用修改
		//放到全局池中
		Map.AllEnemyArmyMan.Add(tempArmyMan);
		//使用层叠
		if (Map.HideObjPools.TryGetValue("Layup",out tempList)) {//如果有
			if (tempList.Count > 0) {
				tempSoldiers = tempList[0];
				tempList.RemoveAt(0);
				tempSoldiers.SetActiveRecursively(true);
				tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
				(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
			} else {
				tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
				tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
				(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
			}
		} else {
			tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
			tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
			(tempSoldiers.GetComponent<Layup>()).IsPlay = true;
		}
	}
#region 敌军生成器
	/// <summary>
	/// 弹起释放鼠标时，开始设置起始士兵出现位置
	/// </summary>
	private bool SetEnemyStartPos()
	{	//设置起始点
		//检测不能发射的点
		if (IsReplayMode)
		{
			// Replay mode never places from touches. Otherwise the touch or mouse point is mapped
			// onto the grid, one soldier or hero is placed on the first free cell within 0.5
			// units, and true is returned only when something was placed.
			return false;
		}
		//获取按压点
		if (Input.touchCount > 0)
		{
			// The touch point is used when present, the mouse position otherwise, so the same
			// logic works in the editor.
			tempEnemyPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
		}
		else
		{
			tempEnemyPos = camera_bigmap.ScreenToWorldPoint(Input.mousePosition);
		}
		
		// Quick path: if the new point is still within 0.5 units of the last used cell, that cell
		// is tried first without scanning all 9409 points.
		if (lastPosIndex != 0)
		{
			// Comparing squared length with 0.25 means a distance of at most 0.5 units; the cell
			// position is flattened to z = 0 to match the world point.
			if ((new Vector3(Map.MapsInfos[lastPosIndex].Position.x,Map.MapsInfos[lastPosIndex].Position.y,0) - tempEnemyPos).sqrMagnitude <= cellIntervalSqt)
			{	//越界技能放置点检测（当该技能使用过，且出于冷却状态时）
                // While the tutorial blocks placement nothing is spawned here and control falls
                // through to the scan, which skips every cell for the same reason.
                if (DotaTutorial.self != null && DotaTutorial.self.IsStopSetSoldier)
                {   //根据教程来指定生成哪个士兵
                } else {
                    // Put-soldier state 0 marks a cell where units may be placed.
                    if ((byte)Map.MapsInfos[lastPosIndex].M_PutSoldierState == 0)
                    {	//检查可放置
						//2014.01.09 进行修改的部分
						if (mHeroInfoEx.id.ToString().Contains("Hero")) {
							GenericHeros(mHeroInfoEx.id, mHeroInfoEx.starLevel, mHeroInfoEx.level, mHeroInfoEx.uid, mHeroInfoEx.equipInfo,lastPosIndex);//士兵放置,在生成的时候判断显示效果（全部传进去）
						} else {
							GenericSoldiers(mHeroInfoEx.id,lastPosIndex);
						}
                        return true;
                    }
                    else
                    {
                        if (BroadcastText.self != null)
                        {   //没放置成功，需要在上次生成的技能点处声明一个提示
                            // A blocked cached cell shows the red notice and the line range, then
                            // the full scan below still runs.
                            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes14, Color.red);
                        }
                        if (LineRange.self != null)
                        {
                            StartCoroutine(LineRange.self.ShowLineRange());//防守方需要
                        }
                    }
                }
			}
		}
		//让敌人去选择进入点，可选取范围内的所有点
		for (int i = 0; i != Map.MapsInfos.Count; i++)
		{	//范围已经设置过了，可直接使用（这里需要应用平方计算）
            // Linear scan in index order; the first cell within 0.5 units decides the outcome. The
            // cell copies the touch's z so only x and y count.
            if ((new Vector3(Map.MapsInfos[i].Position.x,Map.MapsInfos[i].Position.y, tempEnemyPos.z) - tempEnemyPos).sqrMagnitude <= cellIntervalSqt)
			{
                if (DotaTutorial.self != null && DotaTutorial.self.IsStopSetSoldier)
                {   //根据教程来指定生成哪个士兵
                    continue;
                } else {
                    if ((byte)Map.MapsInfos[i].M_PutSoldierState == 0)
                    {	//检查可放置
						//2014.01.09 进行修改的部分
						if (mHeroInfoEx.id.ToString().Contains("Hero")) {
							GenericHeros(mHeroInfoEx.id, mHeroInfoEx.starLevel, mHeroInfoEx.level, mHeroInfoEx.uid, mHeroInfoEx.equipInfo,i);//士兵放置,在生成的时候判断显示效果（全部传进去）
						} else {
							GenericSoldiers(mHeroInfoEx.id,i);
						}
                        // Remembers the cell so the next placements from a held finger can skip
                        // the scan.
                        lastPosIndex = i;//记录技能释放点（下标）
                        return true;
                    }
                    else
                    {
                        if (BroadcastText.self != null)
                        {   //没放置成功，需要在上次生成的技能点处声明一个提示
                            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes14, Color.red);
                        }
                        if (LineRange.self != null)
                        {
                            StartCoroutine(LineRange.self.ShowLineRange());//防守方需要
                        }
                    }
					// The first close cell that is blocked ends the search after the notice; later
					// cells are not tried.
					break;	//找到了就退出循环了
                }
			}
		}
	    return false;
	}
	#endregion
	
	/// <summary>
	/// 通过比较两点之间的半径判断两点已经离的很近了，可以识别为同一点（但是两点可以有坐标上的区别）
	/// </summary>
	/// <returns><c>true</c>, if mouse position was compared, <c>false</c> otherwise.</returns>
	/// <param name="prePos">Pre position.</param>
	/// <param name="curPos">Current position.</param>
	private bool CompareMousePos(Vector3 prePos,Vector3 curPos){
		// True when the two points are within 3 world units in x and y, ignoring z.
		if(Vector2.Distance(new Vector2(prePos.x,prePos.y),new Vector2(curPos.x,curPos.y)) <= 3){
			return true;
		}else{
			return false;
		}
	}
	/// <summary>
	/// 购买建筑
	/// </summary>
	/// <param name="mBuildingName">M building name.</param>
	/// <param name="mode">Mode.</param>
	public void BuyBuilding(AllBuildingName mBuildingName, BuyBuildingMode mode)
	{
		// Creates a building for purchase and puts it into drag mode. It picks a start cell by
		// mode, takes a pooled object, gives it level 1 and a name whose suffix is its future list
		// index, and places it on the grid. The purchase is only committed later by
		// ConfirmBuyBuilding.
		if (mBuildingName == AllBuildingName.Null)
		{
			Debug.LogWarning("Line 1012 ---< Managers.cs >--- | Error : The buy building's name is not null !");
			return;
		}
		// A second Town is refused once one exists.
		if (mBuildingName == AllBuildingName.Town)
		{
			if (isHaveTown)
				return;
		}
		// Collection tips over resource buildings are hidden while placing; CheckHitMap shows them
		// again on OK or Cancel.
		for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
		{   //隐藏资源建筑上方的采集提示
			if ((Map.ResourceBuildingList[i] as ResourceBuilding).IsShowCollection)
			{
				(Map.ResourceBuildingList[i] as ResourceBuilding).HideCollection();
			}
		}
		// Default and ContinueBuy start under the camera centre, tutorial set-up and shop
		// purchases take a random free cell, and any other mode reuses the previous buildRaw and
		// buildColumn.
		if (mode == BuyBuildingMode.Default || mode == BuyBuildingMode.ContinueBuy)
		{
			SearchEmptyPlace(out buildRaw, out buildColumn);
		}
		else if (mode == BuyBuildingMode.Tutorial_InitBuilding)
		{   //初始化教程建筑，随机分配位置
			// The return value is not checked, so when no random cell is found the previous
			// coordinates stay.
			Map.GetCanUseRandomPos(mBuildingName, ref buildRaw, ref buildColumn, GetRandomPosMode.Building);
		}
		else if (mode == BuyBuildingMode.Shop || mode == BuyBuildingMode.Tutorial_Shop)
		{	//通过购买商城购买建筑物
			Map.GetCanUseRandomPos(mBuildingName, ref buildRaw, ref buildColumn, GetRandomPosMode.Building);
			Vector3 tempPos = Map.MapsInfos[(int)WJ_Math.CalculateIndex(buildRaw, buildColumn, Map.Columns)].Position;
			// Shop purchases move the camera onto the chosen cell, keeping the z the last press
			// recorded, and then clamp it to the allowed range.
			camera_bigmapTrans.position = new Vector3(tempPos.x, tempPos.y, beginCameraPos.z);
			Camera_bigmapPosCheck();    //跳转摄像机
		}
		// Must come before the lines below, which use buyBuildingManager and tempBuildingObj as
		// InstantiateBuilding leaves them.
		InstantiateBuilding(mBuildingName);
		IsBuyBuildingMode = true;
		IsMoveBuilding = true;
		// A new building always starts at level 1 before InitData loads its level data.
		buyBuildingManager.Level = 1;
		buyBuildingManager.InitData();
		mBuyBuildingName = mBuildingName;
		//允许重复
		if (mBuildingName == AllBuildingName.Defense_02)
		{
			// The suffix is the list count before the add, which equals the index
			// ConfirmBuyBuilding will give it: with 3 walls the new one is Wall_3 and lands at
			// WallsList[3], where CheckBuildingForName finds it again.
			tempBuildingObj.name = "Wall_" + Map.WallsList.Count;
		}
		else if (mBuildingName == AllBuildingName.Defense_06)
		{
			tempBuildingObj.name = "Pitfall_" + Map.PitfallList.Count;
			buyBuildingManager.IsPitfall = true;
		}
		else if (mBuildingName == AllBuildingName.Town)
		{
			tempBuildingObj.name = "Town_" + Map.TownList.Count;
		}
		else if(mBuildingName==AllBuildingName.WorkerHouse)
		{
            tempBuildingObj.name = "WorkerHouse_" + Map.WorkerHouseList.Count;
		}
		else if (mBuildingName.ToString().Contains("Defense"))
		{
			// The exact checks for Defense_02, Defense_06, Town and WorkerHouse must come before
			// the Contains tests, which would otherwise match them too.
			tempBuildingObj.name = "Defense_" + Map.DefenseBuildingList.Count;
		}
		else if (mBuildingName.ToString().Contains("Army"))
		{
			tempBuildingObj.name = "Army_" + Map.ArmyList.Count;
		}
		else if (mBuildingName.ToString().Contains("Resource"))
		{
			tempBuildingObj.name = "Resource_" + Map.ResourceBuildingList.Count;
		}
		else if (mBuildingName.ToString().Contains("Decorate"))
		{
			tempBuildingObj.name = "Decorate_" + Map.DecorateList.Count;
			buyBuildingManager.IsDecorate = true;
		}
		else if (mBuildingName.ToString().Contains("Hinder"))
		{
            // Obstacles are named with the Stone prefix, the name CheckBuildingForName looks up in
            // StoneList.
            tempBuildingObj.name = "Stone_" + Map.StoneList.Count;
			buyBuildingManager.IsObstacle = true;
		}
		
		// The last argument is false here and true in ReadData.
		buyBuildingManager.Init(buildRaw, buildColumn, false);
		// Makes the building's own position the reference for the 3-unit drag test, so the first
		// move on the new building drags it.
		preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0);
	}
    /// <summary>
    /// 购买障碍物建筑
    /// </summary>
    /// <param name="mBuildingName"></param>
    /// <param name="raw"></param>
    /// <param name="column"></param>
	public void BuyObstacleBuilding(AllBuildingName mBuildingName, int raw, int column)
    {   //参数与通过界面购买相同
		// Normal mode matches no position branch, so BuyBuilding keeps old coordinates; they are
		// overwritten right after.
		BuyBuilding(mBuildingName, BuyBuildingMode.Normal);
		buyBuildingManager.Raw = (byte)raw;
		buyBuildingManager.Column = (byte)column;
        buyBuildingManager.transform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(raw, column, Map.Columns)].Position;
		buyBuildingManager.CheckPlace();
		preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0);
		//以下是Confirm过程
		buyBuildingManager.isSaveLocal = isSaveLocal;//消灭坏的读档代码
		buyBuildingManager.IsConstructioning = false;
		if (buyBuildingManager.Button_OK(true) == true)
		{
			ConfirmBuyBuilding(mBuyBuildingName,buyBuildingManager);
			//存储放置位置
			mPutDir = CalculationPutDir(preRaw, preColumn, buyBuildingManager.Raw, buyBuildingManager.Column);
			preRaw = buyBuildingManager.Raw;
			preColumn = buyBuildingManager.Column;
			
			tempBuildRaw = buyBuildingManager.Raw;
			tempBuildColumn = buyBuildingManager.Column;
			
			buyBuildingManager = null;
			IsBuyBuildingMode = false;
			IsMoveBuilding = false;
		}
    }
	//==================================================================================================================
	//Function:	Instantiate Building
	//Description:	实例化建筑并且移动物体到初始地点 生成并且初始化购买建筑
	//Called By:void BuyBuilding
	//==================================================================================================================
	private void InstantiateBuilding(AllBuildingName mBuildingName)
	{
		// Starting a new purchase cancels any pending one, so only one building is ever in
		// purchase mode.
		if(buyBuildingManager != null)
			buyBuildingManager.Button_Cancel();
		
		// Any current selection is dropped and both selection fields are cleared.
		if (checkBuildingManager != null)
		{
			checkBuildingManager.IsCheck = false;
			checkBuildingManager.MoveFinish();
			checkBuildingManager = null;
			preCheckBuildingManager = null;
		}
		
		// The pool key is the enum name, and the same name is used below to find the component
		// type by reflection.
		tempBuildingObj = ObjectPools.self.GetNeedObject(mBuildingName.ToString());
		tempBuildingObj.transform.parent=buildingParent.transform;
		checkBuildingTrans = tempBuildingObj.transform;
		
		System.Type tempType = System.Type.GetType(mBuildingName.ToString());
		// The component must derive from Building. It also becomes tempBuildingManager, the object
		// MoveBuilding drags.
		buyBuildingManager = (Building)(tempBuildingObj.GetComponent(tempType));
		//使该物体处于可拖动状态
		//设置为上次建筑物
		tempBuildingManager = buyBuildingManager;
	}
	
	#region//确定建筑物购买并进行添加
	//==================================================================
	//Function:	ConfirmBuyBuilding
	//Description:	确定建筑物购买并进行添加到全局池
	//Prms:		AllBuildingName mBuildingName,Building buyBuildingManager
	//Return:	None
	//==================================================================
	private void ConfirmBuyBuilding(AllBuildingName mBuildingName,Building buyBuildingManager)
	{
		// Registers a committed building in the Map lists by type. Walls, pitfalls, decorations
		// and obstacles stay out of BuildingList, which is why TutorialFinishAsync walks those
		// lists separately.
		if (mBuildingName == AllBuildingName.Defense_02)
		{
			Map.WallsList.Add(buyBuildingManager);
		}
		else if (mBuildingName == AllBuildingName.Defense_06)
		{
			Map.PitfallList.Add(buyBuildingManager);
			// Pitfalls and defense buildings get IsDefense equal to IsBattleMode, so they act only
			// in battle.
			buyBuildingManager.IsPitfall = true;
			(buyBuildingManager as DefenseBuilding).IsDefense = IsBattleMode;
		}
		else if (mBuildingName == AllBuildingName.Town)
		{
			// Town is the only type added to TownList; Town storage code later reads TownList[0].
			Map.TownList.Add(buyBuildingManager);   //该表存储了行列坐标
			Map.BuildingList.Add(buyBuildingManager);
		}
		else if(mBuildingName == AllBuildingName.WorkerHouse)
		{
			Map.WorkerHouseList.Add(buyBuildingManager);
			Map.BuildingList.Add(buyBuildingManager);
			// Adding a worker house refreshes the money display.
			Map.RefreshMoney();
		}
		else if (mBuildingName == AllBuildingName.Army_03)
		{
			Map.ArmyList.Add(buyBuildingManager);
			Map.BuildingList.Add(buyBuildingManager);
			// Army_03 buildings are also camps in TotalHouse, whose free space decides where
			// trained soldiers go.
			Map.TotalHouse.Add(buyBuildingManager as Army_03);
		} else if (mBuildingName == AllBuildingName.Army_04) {
			Map.ArmyList.Add(buyBuildingManager);
			Map.BuildingList.Add(buyBuildingManager);
			// Army_04 buildings are the hero flags GenericHerosUseDefense links heroes to.
			Map.TotalHeroFlagList.Add(buyBuildingManager as Army_04);
		}
		else if (mBuildingName.ToString().Contains("Defense"))
		{
			// The generic Defense test comes after the exact Defense_02 and Defense_06 cases
			// above.
			Map.DefenseBuildingList.Add(buyBuildingManager);
			Map.BuildingList.Add(buyBuildingManager);
			(buyBuildingManager as DefenseBuilding).IsDefense = IsBattleMode;
		}
		else if (mBuildingName.ToString().Contains("Resource"))
		{
			Map.ResourceBuildingList.Add(buyBuildingManager);
			Map.BuildingList.Add(buyBuildingManager);
		}
		else if (mBuildingName.ToString().Contains("Army"))
		{
			Map.ArmyList.Add(buyBuildingManager);
			Map.BuildingList.Add(buyBuildingManager);
		}
		else if (mBuildingName.ToString().Contains("Decorate"))
		{
			Map.DecorateList.Add(buyBuildingManager);
			buyBuildingManager.IsDecorate = true;
		}
        else if (mBuildingName.ToString().Contains("Hinder"))
        {
            // Only enum values 38 to 43 enter HinderList, while every Hinder type enters
            // StoneList.
            if ((byte)mBuildingName >= 38 && (byte)mBuildingName <= 43) {
                Map.HinderList.Add(buyBuildingManager);
            }
            Map.StoneList.Add(buyBuildingManager);//初始化碰撞左下角点
			buyBuildingManager.IsObstacle = true;
		}
	}
	#endregion
	
	#region//检测空闲地块SearchEmptyPlace
	//-------------------------------------------------------
	//Function：SearchEmptyPlace()
	//Description：	检测空闲地块
	//Prms：Out mRaw,mColumn
	//	mRaw：	检测到的空闲地块的编号(行)
	//	mColumn：	检测到的空闲地块的编号(列)
	//Return:无
	//Calls:	CalculateBuildingMovePos
	//Called By:BuyBuilding
	//-------------------------------------------------------
	private void SearchEmptyPlace(out int raw, out int column)
	{
		// 45,45 is the fallback when no grid point lies within 0.5 units of the camera centre.
		raw = 45;
		column = 45;
		int index=0;
        // The camera centre is matched to the nearest grid point, so a new building appears in the
        // middle of the view.
        if (CalculateBuildingMovePos(camera_bigmapTrans.position,out index))
		{
			//设置行列号
			raw=Map.MapsInfos[index].Raw;
			column=Map.MapsInfos[index].Column;
		}
	}
	/// <summary>
	/// 检测空地，专门为ContinueBuy服务
	/// </summary>
	private void SearchEmptyPlace(ref byte raw, ref byte column,int space,int offset,BuildMoveDirection mDir)
	{	//raw,column为上一个的坐标
		// Finds the next free cell exactly space cells away from the previous one: mDir is tried
		// first, then Top, Bottom, Left and Right. Each candidate must be at least BorderWidth +
		// offset from the edge and have cell state 0. If none fits, raw and column stay unchanged.
		byte rawCrl = raw;
		byte columnCrl = column;
		//优先检测mDir方向
		switch (mDir) {
		case BuildMoveDirection.Top:
			// Top lowers the row. The bound is checked on the int expression before the byte value
			// is used.
			rawCrl = (byte)(raw - space);//改成 - 按照逆等轴方向生成（垂直方向）
			if (raw - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
				raw = rawCrl;
				column = columnCrl;
				return;
			}
			break;
		case BuildMoveDirection.Bottom:
			rawCrl = (byte)(raw + space);
			// Bottom adds rows; its limit is Map.Raws - 1 - BorderWidth - offset.
			if (rawCrl <= Map.Raws - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
				raw = rawCrl;
				column = columnCrl;
				return;
			}
			break;
		case BuildMoveDirection.Left:
			columnCrl = (byte)(column - space);
			// Left lowers the column, using the same int-before-byte bound as Top.
			if (column - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
				raw = rawCrl;
				column = columnCrl;
				return;
			}
			break;
		case BuildMoveDirection.Right:
			columnCrl = (byte)(column + space);
			// Right mirrors Bottom on the column axis.
			if (columnCrl <= Map.Columns - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
				raw = rawCrl;
				column = columnCrl;
				return;
			}
			break;
		default:
			break;
		}
		//再检测其他方向
		columnCrl = column;
		// Fallback order is fixed at Top, Bottom, Left, Right, starting from the original cell,
		// not from the failed candidate.
		rawCrl = (byte)(raw - space);//改成 - 按照逆等轴方向生成（垂直方向）
		if (raw - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
			raw = rawCrl;
			column = columnCrl;
			return;
		}
		rawCrl = (byte)(raw + space);
		if (rawCrl <= Map.Raws - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
			raw = rawCrl;
			column = columnCrl;
			return;
		}
		rawCrl = raw;
		columnCrl = (byte)(column - space);
		if (column - space >= Map.BorderWidth + offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
			raw = rawCrl;
			column = columnCrl;
			return;
		}
		columnCrl = (byte)(column + space);
		if (columnCrl <= Map.Columns - 1 - Map.BorderWidth - offset && (byte)Map.MapsInfos[(int)WJ_Math.CalculateIndex(rawCrl,columnCrl,Map.Columns)].M_CellState == 0) {
			raw = rawCrl;
			column = columnCrl;
			return;
		}
	}
	#endregion

	#region//移动建筑
	//----------------------------------------------------------------------
	//Funtion：MoveBuilding()
	//Description：移动建筑
	//Other:移动建筑方向为45度方向上下左右移动
	//------------------------------------------------------------------------
	private void MoveBuilding()
	{
		// Drag stepping: the move since pressPos needs 0.5 units on both axes for a straight grid
		// step, or 1.5 units on one axis for a diagonal step. Each step resets pressPos so the
		// next one needs a fresh distance.
		if (tempPos.x - pressPos.x >= cellInterval && tempPos.y - pressPos.y >= cellInterval)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.Top;
		}
		// The Top test stands alone. After it fires pressPos equals tempPos, so none of the
		// following tests can fire in the same call.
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
			// Single-axis thresholds are checked only when no two-axis case matched.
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
		{       //参数的改变直接影响对象的位置
			isStep = false;
			// Direction to Move arguments: LeftTop (-1,-1), Left (0,-1), LeftBottom (1,-1), Top
			// (-1,0), Bottom (1,0), RightTop (-1,1), Right (0,1), RightBottom (1,1).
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
				default:
					break;
			}
		}
	}
	/// <summary>
	/// 按位置移动建筑物
	/// </summary>
	/// <param name="index">Index.</param>
	private void MoveBuilding(int index){
		// Places the dragged building on the grid point with this index; Update passes the index
		// CalculateBuildingMovePos found.
		tempBuildingManager.Move(index);
	}
	#endregion

	#region __按压时刻记录初始条件
	//------------------------------------------------------------
	//Function:	Press()
	//Description:	按压时刻
	//CalledBy：	Update
	//------------------------------------------------------------
	private void Press()
	{
		// The begin point is in Camera.main world units, the same space the pan code converts
		// later touches into.
		if (Input.touchCount > 0)
		{
			beginMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
		}
		else
		{
			beginMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		// Captured together with beginMousePos, so panning is always relative to the state at
		// touch down.
		beginCameraPos = camera_bigmapTrans.position;

		isPress = true;
	}
	#endregion

	#region//检查范围CalculateCheckRange()
	//----------------------------------------------
	//Function：CalculateCheckRange()
	//Description:	计算检查范围
	//Call:None
	//CalledBy:Update
	//----------------------------------------------
	private void CalculateCheckRange()
	{
		// Ratio of the two cameras' sizes. A map size of 11 with a UI size of 5.5 gives 2, so a
		// drag moves the map camera twice as far.
		scaleRate = camera_bigmap.orthographicSize / Camera.main.orthographicSize;//该系数用来改变类似速度表示的灵敏度的问题

		//最小容许为cameraOriginSize的距离
		tempSize = camera_bigmap.orthographicSize < cameraOriginSize ? cameraOriginSize : camera_bigmap.orthographicSize;
		// Sizes below cameraOriginSize count as 5.5. At 5.5 and a 1.778 aspect, xRange = 39 - 9.78
		// = 29.22; at size 21.94, xRange is about 0, pinning x to the centre.
		xRange = Mathf.Abs(39f - (tempSize * screenRate));      //相机与边界的品宽差（39-size*屏幕比）
		// yRange at size 5.5 is 25.5 - 5.5 = 20, so the camera centre may go 20 units up or down.
		yRange = Mathf.Abs(25.5f - tempSize);       //相机与边界的品宽差（25.5-size）
	}
	#endregion

	#region//相机x,y范围检查设置Camera_bigmapPosCheck()
	//---------------------------------------------------------------
	//Function：Camera_bigmapPosCheck
	//Description:	相机范围检查设置
	//Prms:None
	//---------------------------------------------------------------
	private void Camera_bigmapPosCheck()
	{
		// Clamps the camera centre into [-xRange, xRange] × [-yRange, yRange]; z is never changed.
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
	/// <summary>
	/// 计算移动Position 专门为Move服务
	/// </summary>
	/// <returns><c>true</c>, if building move position was calculated, <c>false</c> otherwise.</returns>
	/// <param name="tempMousePos">Mouse position.</param>
	/// <param name="index">Index.</param>
	private bool CalculateBuildingMovePos(Vector3 tempMousePos,out int index){
		// Linear scan over all map cells. The first whose x,y lies strictly within 0.5 units
		// (squared < 0.25) wins.
		for (int i = 0; i != Map.MapsInfos.Count; i++) {
			if ((new Vector2(Map.MapsInfos[i].Position.x,Map.MapsInfos[i].Position.y) - new Vector2(tempMousePos.x,tempMousePos.y)).sqrMagnitude < cellIntervalSqt) {	//前面为临时的移动坐标
				index = i;
				return true;
			}
		}
		// -1 with false when the point is off the grid; callers only use the index on true.
		index = -1;
		return false;
	}
	#region//点击物体检测Span
	//-----------------------------------------------------------------------------
	//Function:	CheckHitMap
	//Description:	点击物体检测Span
	//Called By:Update
	//-----------------------------------------------------------------------------
	private void CheckHitMap(RaycastHit hit)
	{
		// Resolves a release on the map. It selects or deselects buildings, confirms or cancels a
		// pending purchase, collects resources, opens hero tools, or clears the selection on the
		// touch range. The first guard needs the same object under the finger, with the camera
		// still, at touch down and release.
		tempTag = hit.collider.tag;
		if (tempTag == "building")
		{	//这里是为了给我们方便点击屏障星星簇和魔法技能栏
			curObj.Obj = hit.collider.transform.parent.gameObject;
			curObj.position = camera_bigmap.transform.position;
		}
		else
		{
			curObj.Obj = hit.collider.gameObject;
			curObj.position = camera_bigmap.transform.position;//设置判定条件
		}
		// Selection runs only outside purchase mode, for a real tap, on a building collider.
		if (!IsBuyBuildingMode && CheckoutUpMessage(lastObj, curObj) && tempTag == "building")
		{
			tempName = hit.collider.name;
			// The name suffix after the last underscore is the list index: Wall_3 gives 3.
			// CheckBuildingForName also sets checkBuildingManager, and tempBuildingManager becomes
			// the object dragging will move.
			checkIndex = int.Parse((tempName.Substring(tempName.LastIndexOf('_') + 1)));
			tempBuildingManager = CheckBuildingForName(tempName, checkIndex);
			checkBuildingTrans = checkBuildingManager.transform;
			// Tapping the selected building again deselects it and clears every selection field.
			if (curBulidingObj != null && tempName == curBulidingObj.name)
			{   //再次点击当前对象，取消选中
				checkBuildingManager.IsCheck = false;
				checkBuildingManager.MoveFinish();
				checkBuildingManager = null;
				preCheckBuildingManager = null;    //点击两次都执行相同动作，造成着色器跳动变色
				curBulidingObj = null;
			}
			else
			{
				// A previously selected building is deselected unless it is the same one or has
				// been destroyed.
				if (preCheckBuildingManager != null && checkBuildingManager != preCheckBuildingManager && !preCheckBuildingManager.IsDestroy)
				{
					preCheckBuildingManager.IsCheck = false;
					preCheckBuildingManager.MoveFinish();
					preCheckBuildingManager = null;    //点击两次都执行相同动作，造成着色器跳动变色
				}
				//是否未执行教程的判定
				bool isContinue = true;
				// While the tutorial waits for a building choice, only the named type may be
				// selected, and choosing it resumes the tutorial.
				if (DotaTutorial.self != null && DotaTutorial.self.IsNeedSelectBuilding) {
					isContinue = DotaTutorial.self.CurBuildingName == checkBuildingManager.MType ? true : false;
					if (isContinue == true) {
						DotaTutorial.self.CancelPauseTime();
					}
				}
				if (isContinue)
				{
					// Selection shows the building's lawns, range, wall links and placement check.
					checkBuildingManager.IsCheck = true;
					checkBuildingManager.Select();
					checkBuildingManager.ResetLawns(true);
					checkBuildingManager.ResetRange();
					checkBuildingManager.CheckoutIsWall();
					checkBuildingManager.CheckPlace();
					curBulidingObj = checkBuildingManager.gameObject;
					preCheckBuildingManager = checkBuildingManager;
					// The tap point becomes the drag reference, so a move starting from it drags
					// the selected building.
					preTempPos = Input.touchCount > 0 ? camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position) : camera_bigmap.ScreenToWorldPoint(Input.mousePosition);
				}
			}
		}
		else
		{   //在相邻点第二次就能进到else里了
			// OK and Cancel belong to the building being purchased, and their handling ends this
			// method.
			if (CheckoutUpMessage(lastObj, curObj))
			{
				if (tempTag == "button_ok" || tempTag == "button_cancel")
				{
					for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
					{
						(Map.ResourceBuildingList[i] as ResourceBuilding).ShowCollection();//显示矿井上方的Collection资源
					}
					// Button colliders sit two levels under the building, so the grandparent name
					// is the building's name.
					tempName = hit.collider.transform.parent.parent.name;
					if (tempTag == "button_ok")
					{
						WorkerInfo tempWorkerInfo = new WorkerInfo();
						// The result replaces the new WorkerInfo created just above.
						tempWorkerInfo = Map.GetOneSleepWorker(buyBuildingManager);

						// Without an idle worker the purchase is cancelled and a notice shown,
						// with no cost taken.
						if (!tempWorkerInfo.isHaveIdleWorker) {
							buyBuildingManager.Button_Cancel();
							buyBuildingManager = null;
							IsBuyBuildingMode = false;
							IsMoveBuilding = false;
							BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes15, Color.red);
							return;
						}
						buyBuildingManager.isSaveLocal = isSaveLocal;//消灭坏的读档代码
						// A bought building starts under construction. Only when Button_OK accepts
						// the spot is the worker assigned, money taken and the building committed.
						buyBuildingManager.IsConstructioning = true;
						if (buyBuildingManager.Button_OK(true))
						{
							buyBuildingManager.M_WorkerHouse = tempWorkerInfo.mWorkerHouse;
							if (buyBuildingManager.M_WorkerHouse != null) {
								buyBuildingManager.M_WorkerHouse.Work(buyBuildingManager);
							}
							// Cost is taken before ConfirmBuyBuilding adds the building to the
							// lists.
							MoneyCost(buyBuildingManager);
							if (tempName.Contains("Town")) {
								isHaveTown = true;
							}
							ConfirmBuyBuilding(mBuyBuildingName, buyBuildingManager);
							//存储放置位置
							mPutDir = CalculationPutDir(preRaw, preColumn, buyBuildingManager.Raw, buyBuildingManager.Column);
							preRaw = buyBuildingManager.Raw;
							preColumn = buyBuildingManager.Column;
							
							tempBuildRaw = buyBuildingManager.Raw;
							tempBuildColumn = buyBuildingManager.Column;
							
							// Price and coin type are read before the manager reference is
							// cleared, for the continued-purchase checks below.
							int tempUpgradePrice = buyBuildingManager.UpgradePrice;
							CoinType tempCoin = buyBuildingManager.M_CoinType;
							buyBuildingManager = null;
							IsBuyBuildingMode = false;
							IsMoveBuilding = false;
							int needCost = 0;
							int needResourceNum = 0;
							// Only walls, pitfalls and decorations chain into another purchase of
							// the same type.
							if (mBuyBuildingName == AllBuildingName.Defense_02
							    || mBuyBuildingName == AllBuildingName.Defense_06
							    || mBuyBuildingName.ToString().Contains("Decorate"))
							{	//不同建筑物连续购买的位置检测
								//判断是否达到限制
								if (CheckoutBuyBuildingCount(mBuyBuildingName))
								{	//未达到限制
									// Under the count limit, an affordable next piece is placed at
									// once; otherwise the gem panel offers to cover the shortfall
									// and keeps the type in ContinueBuyType.
									if (CheckoutBuyBuildingCost(tempUpgradePrice, ref needCost, tempCoin, ref needResourceNum))
									{
										ContinueBuyBuilding(mBuyBuildingName);
									}
									else
									{
										ToolsManagers.self.ShowDiamondTipPanel(needResourceNum,needCost,tempCoin, DiamondTipOperator.ContinueBuy);
										ToolsManagers.self.ContinueBuyType = mBuyBuildingName;
									}
								}
								else
								{
									// At the count limit, the notice names the town level that
									// raises it, or gives a general notice when
									// GetBuildingUnlockLevel returns 0.
									if (GetBuildingUnlockLevel(mBuyBuildingName) != 0)
									{
										BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10866, GetBuildingUnlockLevel(mBuyBuildingName)), Color.red);
									}
									else
									{
										BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10865), Color.red);
									}
								}
							}
						}
					}
					else if (tempTag == "button_cancel")
					{
                        // The tutorial can lock Cancel; the purchase then stays open.
                        if (DotaTutorial.self != null && DotaTutorial.self.IsCloseCancelButton) {   //需要教程的返回按钮在一段时间内没法使用
                            return;
                        }
						buyBuildingManager.Button_Cancel();
						buyBuildingManager = null;
						IsBuyBuildingMode = false;
						IsMoveBuilding = false;
					}
					return;
				}
			}
			//生产与采集问题
			if (!IsBuyBuildingMode && !IsMoveBuilding && CheckoutUpMessage(lastObj, curObj)
				&& tempTag == "collection" && Map.M_BattleMode != BattleMode.View)
			{
				// Collection needs a tap outside purchase and drag mode and outside View mode, and
				// is refused while the tutorial waits for a building choice.
				bool isContinue = true;
				if (DotaTutorial.self != null && DotaTutorial.self.IsNeedSelectBuilding) {
					isContinue = false;
				}
				if (isContinue) {
					tempName = hit.collider.name;
					checkIndex = int.Parse((tempName.Substring(tempName.LastIndexOf('_') + 1)));
					tempBuildingManager = CheckBuildingForName(tempName, checkIndex);
					// The cast assumes a collection collider always belongs to a resource
					// building.
					ResourceBuilding tempBuilding = (ResourceBuilding)(tempBuildingManager);
					tempBuilding.Collection();
				}
			} else if (!IsBuyBuildingMode && !IsMoveBuilding && CheckoutUpMessage(lastObj, curObj)
			           && tempTag == "hero") {		//点击英雄出现选择界面
				ArmyMan mArmyMan = hit.collider.gameObject.GetComponent<ArmyMan>();
				// The hero's MType string is parsed back into its enum value to fill the tool
				// panel.
				AllSoldierNames mName = (AllSoldierNames)(AllSoldierNames)(byte)System.Enum.Parse(typeof(AllSoldierNames), mArmyMan.MType);
				ToolsManagers.self.CurSelectHero = mName;
				ToolsManagers.self.PlayInit(HeroRecover.self.GetHeroBtnList(mName), HeroRecover.self.GetPowerReconverNeedGems(mName).ToString());
				ToolsManagers.self.Play(true);
				isSelectHeroState = true;
			} else if (!IsBuyBuildingMode && CheckoutUpMessage(lastObj, curObj) && tempTag == "touchRange") {
				// Tapping the touch range clears a building selection first; only with no
				// selection does it close the hero tool panel.
				if (checkBuildingManager != null) {
					checkBuildingManager.IsCheck = false;
					checkBuildingManager.MoveFinish();
					checkBuildingManager = null;
					preCheckBuildingManager = null;
				}else if (isSelectHeroState) {
					isSelectHeroState = false;
					ToolsManagers.self.Play(false);
				}
			}
		}
	}
	#endregion
	/// <summary>
	/// 继续购买建筑物
	/// </summary>
	/// <param name="mBuildingName">M building name.</param>
	public void ContinueBuyBuilding(AllBuildingName mBuildingName)
	{
		// Places the next piece of a chain: BuyBuilding starts it under the camera, then it moves
		// 2 × lawn range cells from the last confirmed piece. With range 1, walls go 2 cells
		// apart, first in mPutDir; if no cell is free, it lands on the previous piece's cell.
		int tempBuildingLawnRange = BuildingsDataSet.self.GetCurBuildingContinueBuyLawnRange(mBuildingName);
		BuyBuilding(mBuildingName, BuyBuildingMode.ContinueBuy); //update
		//会有重复位置读写ContinueBuy的问题
		SearchEmptyPlace(ref tempBuildRaw, ref tempBuildColumn, tempBuildingLawnRange * 2,tempBuildingLawnRange,mPutDir); //连续建造Wall
		// Grid cell, world position and placement check are all updated, so the building, its
		// Raw/Column and the check agree.
		buyBuildingManager.Raw = tempBuildRaw;
		buyBuildingManager.Column = tempBuildColumn;
		buyBuildingManager.transform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(tempBuildRaw, tempBuildColumn, Map.Columns)].Position;
		buyBuildingManager.CheckPlace();
		preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0);
	}
	/// <summary>
	/// Finds a building by name part and list index and stores it in checkBuildingManager as well
	/// as returning it. Wall is tested before Defense so walls resolve to WallsList. A name
	/// matching none returns the previous checkBuildingManager.
	/// </summary>
	private Building CheckBuildingForName(string tempName,int checkIndex){
		if (tempName.Contains("Wall"))
		{
			checkBuildingManager = Map.WallsList[checkIndex];
		}
        else if (tempName.Contains("Stone"))
        {   //Obstacle同属于障碍物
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
	#region/检测点击的UI
	//2014/01/05UI,改变原有生成方式，以后将不去重新生成（先用一个工具类存着，点击建筑物时需要生成哪个按钮再取出来）
	/// <summary>
	/// 检查点击的UI菜单名称
	/// </summary>
	/// <param name="hit">Hit.</param>
	private void CheckHitUI(RaycastHit hit)
	{
		// Handles a release on a tool button. The button runs only when the name recorded at touch
		// down matches the release name. Every case except HeroRecover and HeroInfo acts on the
		// selected checkBuildingManager.
		curObj_UI = hit.collider.gameObject.name;
		// The string overload needs both names non-empty and equal.
		if (CheckoutUpMessage(lastObj_UI, curObj_UI))
		{
			// The tool panel is hidden before the chosen panel or action runs.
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
					ToolsManagers.self.CheckBuilding = checkBuildingManager;
					ToolsManagers.self.ShowRemoveObstaclePanel();
					break;
				case "Research":
					ToolsManagers.self.CheckBuilding = checkBuildingManager;
					ToolsManagers.self.ShowResearchPanel();
					break;
				case "Sell":
					ToolsManagers.self.CheckBuilding = checkBuildingManager;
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


#region 读取地图点信息ReadAllOfTheMapPointInfo()
	//2014/01/05 按照规则修改 properly
	IEnumerator ReadAllOfTheMapPointInfo()
	{
		// Generated path: create every point, let the rotated parents produce world positions,
		// sample them and drop the objects. Loaded path: read the same numbers from JSON. Either
		// way allPoints and allPointsLocal end in row-major order.
		if (isGenerateMapPoint) {	//生成到底
			int index = 0;
			for (int i = 0; i != raws; i++)
			{
				for (int j = 0; j != columns; j++)
				{
					// Each iteration creates one object. All 9409 exist only while positions are
					// sampled below.
					GameObject tempPoint = (GameObject)Instantiate(point);
					tempPoint.transform.parent = pointParent.transform;
					tempPoint.name = "Point_" + (index++);
					// Row i, column j is placed in world space at (-24 + 0.5j, 24 - 0.5i), so the
					// 97 columns span x from -24 to 24 before the parents are rotated.
					tempPoint.transform.localScale = new Vector3(0.2f, 0.2f, 0);
					//2014/03/30
					tempPoint.transform.position = new Vector3(origin_x + cellInterval * j, origin_y - cellInterval * i, 0);//直接使用localPosition会使父物体对子物体的缩放无效

					allPointTransform.Add(tempPoint.transform);

					allObj.Add(tempPoint);

					// index was already incremented, so the coroutine yields after points 500,
					// 1000 and so on, spreading the work over frames.
					if (index % 500 == 0)
					{
						yield return null;  //每500个点让出一帧
					}
				}
			}//生成一个顺序队列，对PointParent进行旋转
			// The outer parent tilts 45° around X and the point parent turns -45° around Z,
			// turning the square grid into the diamond map; world positions are read only after
			// this.
			pointParent.transform.parent.transform.localEulerAngles = new Vector3(45, 0, 0);
			pointParent.transform.localEulerAngles = new Vector3(0, 0, -45);
			
			//为所有的点设置一个深度
			for (int i = 0; i != allPointTransform.Count; i++)
			{
				// Depth is -(column + row): point index 200 is row 2, column 6, so z = -8. Cells
				// farther down the diamond get a more negative z.
				tempPointPos = new Vector3(allPointTransform[i].position.x, allPointTransform[i].position.y, -(i % columns + i / columns));
				
				allPoints.Add(tempPointPos);
				
				// The local position is kept as well; both lists go to Map.InitMapInfo.
				tempPointPos = allPointTransform[i].localPosition;
				
				allPointsLocal.Add(tempPointPos);
			}
			// With isDebug the point objects stay visible for the SetActiveObj and colour helpers.
			if (!isDebug) {	//调试模式下保留地形点
				for (int i = 0; i != allObj.Count; i++)
				{
					Destroy(allObj[i]);
					allObj[i] = null;
					
					// Destruction also yields every 500 objects.
					if (i % 500 == 0)
					{//每500个让出一帧
						yield return null;
					}
				}
				allObj.Clear();
			}
		} else {	//普通模式，没有生成地形图（加速加载）
			// This check only logs; loading below goes through Resources either way.
			if (!File.Exists(Application.dataPath + mapInfoPath + mapInfoFileName + ".txt")) {
				Debug.LogError("Line 350 ---< Managers.cs >--- | " + mapInfoPath + mapInfoFileName + ".txt" +" is not Exists !");
			}
			// The asset is parsed once and unloaded right after, with a yielded frame between the
			// steps.
			TextAsset textAsset = Resources.Load(mapInfoFileName) as TextAsset;
			yield return null;
			JsonData jd = JsonMapper.ToObject<JsonData>(textAsset.text);//解析成jdmap类型
			yield return null;
			Resources.UnloadAsset(textAsset);
			textAsset = null;
			yield return null;
			JsonData jdArray = jd["Data"];
            for (int i = 0; i != jdArray.Count; i++)
            {
                // Every coordinate is stored as a string, matching SaveAllOfMapPointsInfo, which
                // writes them with ToString.
                Vector3 tempPos = new Vector3(float.Parse((string)jdArray[i]["X"]), float.Parse((string)jdArray[i]["Y"]), float.Parse((string)jdArray[i]["Z"]));
                allPoints.Add(tempPos);
                tempPos = new Vector3(float.Parse((string)jdArray[i]["LX"]), float.Parse((string)jdArray[i]["LY"]), float.Parse((string)jdArray[i]["LZ"]));
                allPointsLocal.Add(tempPos);
				// Yields once every 500 points while filling the lists.
				if (i % 500 == 0) {
					yield return null;
				}
            }
		}
		//初始化主城地图块
		Map.CastleRaw = castleRaw;
        Map.CastleColumn = castleColumn;
		// From here on Map.MapsInfos holds the cells that all placement code indexes.
		Map.InitMapInfo(raws, columns, borderWidth, allPoints, allPointsLocal);//初始化地图块儿
		yield return null;
		//设置大地图背景切换
		if (Map.M_BattleMode == BattleMode.Self) {
			// Own town uses the Town background; Level battles use Pve for gold-goal levels and
			// Boss otherwise.
			BackgroundManagers.self.SetBackgroundMap(BackgroundMapMode.Town);
		} else if (Map.M_BattleMode == BattleMode.Level) {
			if (Map.M_LocalLevelWinMode == LocalLevelWinMode.Gold) {
				BackgroundManagers.self.SetBackgroundMap(BackgroundMapMode.Pve);
			} else {
				BackgroundManagers.self.SetBackgroundMap(BackgroundMapMode.Boss);
			}
		}
		yield return null;
		// The next stage is chained here, so ReadData always starts with the grid ready.
		StartCoroutine(ReadData());
	}
	#endregion
	#region 点击物体Up是否合法检测CheckoutUpMessage()
	//2014/01/05 按照规则修改 properly
	private bool CheckoutUpMessage(string lastObj,string curObj)
	{
		// True only for two equal, non-empty UI names.
		if (lastObj != string.Empty && curObj != string.Empty && lastObj == curObj) {
			lastObj = string.Empty;
			curObj = string.Empty;
			return true;
		} else {
			lastObj = string.Empty;
			curObj = string.Empty;
			return false;
		}
	}
	private bool CheckoutUpMessage(CheckObj lastObj,CheckObj curObj)
    {
		// A tap means the same object at touch down and release, with the camera moved at most 0.5
		// units in between. Both Obj references are set to null either way; positions stay.
		if (lastObj.Obj == curObj.Obj && Vector3.Distance(lastObj.position, curObj.position) <= 0.5f)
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
	/// 检查up 函数重载
	/// </summary>
	/// <returns><c>true</c>, if upmessage was checkouted, <c>false</c> otherwise.</returns>
	/// <param name="lastObj">Last object.</param>
	/// <param name="curObj">Current object.</param>
	/// <param name="distance">Distance.</param>
	public bool CheckoutUpMessage(CheckObj lastObj, CheckObj curObj,float distance)
	{
		// Same test as above with a caller-chosen camera distance.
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
	/// <summary>
	/// Pairs a hit object with the map camera position at the moment it was hit.
	/// </summary>
	public class CheckObj
	{
		public GameObject Obj;
		public Vector3 position;
	}
	//2014/01/05 按照规则修改 properly	
	IEnumerator ReadData()
	{	//用来读取地图的基本数据
        // Second loading stage. It restores buildings from a level file, the local Map.txt or the
        // server, and makes sure a Town exists. It then loads heroes, soldier levels, production,
        // barracks and account data, and finally unlocks input and starts music. Each server step
        // sends one request and polls its finish flag once per frame.
        string line = string.Empty;
		index_town=0;
		index_Defense = 0;
		index_Army = 0;
		index_Stone = 0;
		index_Wall = 0;
		index_Resource = 0;
		yield return null;
		// File reading is used for local saves and for Level battles; everything else asks the
		// server.
		if (isSaveLocal || (IsBattleMode && Map.M_BattleMode == BattleMode.Level)) {
			string tempFileName;
			if (IsBattleMode) {			//关卡信息读取
				// Level layouts are text assets under Resources/Level, named by
				// Map.LocalLevelName.
				tempFileName = "Level/" + Map.LocalLevelName;

				TextAsset tempTextAsset = Resources.Load(tempFileName) as TextAsset;
				string lineData=tempTextAsset.text;
				tempTextAsset = null;
				char[] splitCharArray = new char[2]{'\n','\r'};
				// Splitting on both \n and \r with empty entries removed handles either line
				// ending.
				string[] lineArray = lineData.Split(splitCharArray,StringSplitOptions.RemoveEmptyEntries);
				int operation = 0;//操作，是否为删除一个建筑物
				string lineHead=string.Empty;
				for (int i = 0; i != lineArray.Length; i++) {
					// Each line is a head ending at the first underscore, then JSON from the first
					// brace. Heads equal to "Hero" carry hero data; any other head carries a
					// building.
					lineHead = lineArray[i].Substring(0,lineArray[i].IndexOf('_'));
					lineArray[i]= lineArray[i].Substring(lineArray[i].IndexOf('{'));
					if (lineHead.Equals("Hero")) {	//英雄数据获取
						Map.SetLocalLevelHeroInfo(lineArray[i]);
						continue;
					} else {	//地图关卡数据获取
						JsonData jd = JsonMapper.ToObject<JsonData>(lineArray[i]);
						// operation 1 marks a deleted object, which is skipped.
						operation = (int)jd["operation"];
						if (operation == 1) {	//是删除一个对象就不读取该对象
							continue;
						}
						// Here leftUpgradeTime arrives as a string and is parsed; the server path
						// reads it as a number.
						ReadData((string)jd["name"],(string)jd["data"],int.Parse((string)jd["leftUpgradeTime"]),(string)jd["objectId"]);
						yield return null;
					}
				}
			} else {	//本地存储地图读取
				string path = Application.dataPath;
				// On Android and iPhone the save lives under persistentDataPath, elsewhere under
				// dataPath; the barracks and training files follow the same rule.
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
					path = Application.persistentDataPath;
				}
				tempFileName = "Map.txt";
				using (StreamReader sr = File.OpenText(path+ "/" + tempFileName))
				{
					int operation = 0;//操作，是否为删除一个建筑物
					string lineHead=string.Empty;
					// Same line format and skipping as the level file, with one frame yielded per
					// restored building.
					while ((line = sr.ReadLine()) != null)
					{
						if(line==string.Empty)
							continue;   
						lineHead = line.Substring(0,line.IndexOf('_'));
						line= line.Substring(line.IndexOf('{'));
						if (lineHead.Equals("Hero")) {	//英雄数据获取
							Map.SetLocalLevelHeroInfo(line);
							continue;
						} else {	//地图关卡数据获取
							JsonData jd = JsonMapper.ToObject<JsonData>(line);
							operation = (int)jd["operation"];
							if (operation == 1) {	//是删除一个对象就不读取该对象
								continue;
							}
							ReadData((string)jd["name"],(string)jd["data"],int.Parse((string)jd["leftUpgradeTime"]),(string)jd["objectId"]);
							yield return null;
						}
					}
				};
			}
		} else {
			if (Map.LogicConnection != null) {
				Map.IsLoadMapInfoFinish = false;
				Map.IsRequesting = true;
				// The request depends on the mode: random match, revenge target, replay id, a
				// visited player, or the player's own town. All use credentials and names kept in
				// PlayerPrefs and Map.
				if (IsBattleMode && Map.M_BattleMode == BattleMode.NetworkUser) {	//战斗状态且属于战斗匹配
					keyList.Clear();
					dataList.Clear();
					typeList.Clear();
					keyList.Add("userName");
					dataList.Add(PlayerPrefs.GetString("CurUserName"));
					typeList.Add(SubmitDataType.Type_String);
					keyList.Add("password");
					dataList.Add(PlayerPrefs.GetString("CurPassword"));
					typeList.Add(SubmitDataType.Type_String);
					keyList.Add("townHallLevel");
					dataList.Add(Map.TownLevel_Self.ToString());
					typeList.Add(SubmitDataType.Type_Int);
					Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"addRandomFightReq");
				} else if (IsBattleMode && Map.M_BattleMode == BattleMode.Reveng) {	//战斗状态且属于复仇
					keyList.Clear();
					dataList.Clear();
					typeList.Clear();
					keyList.Add("userName");
					dataList.Add(PlayerPrefs.GetString("CurUserName"));
					typeList.Add(SubmitDataType.Type_String);
					keyList.Add("attackedUserName");
					dataList.Add(Map.RevengUserName);
					typeList.Add(SubmitDataType.Type_String);
					Map.LogicConnection.EnemyUserName = Map.RevengUserName;
					Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"revengeFightReq");
				} else if (IsBattleMode && Map.M_BattleMode == BattleMode.Replay) {	//战斗状态且属于回放
					keyList.Clear();
					dataList.Clear();
					typeList.Clear();
					keyList.Add("userName");
					dataList.Add(Map.ReplayUserName);
					typeList.Add(SubmitDataType.Type_String);
					keyList.Add("attackedUserName");
					dataList.Add(PlayerPrefs.GetString("CurUserName"));
					typeList.Add(SubmitDataType.Type_String);
					keyList.Add("id");
					dataList.Add(Map.ReplayId.ToString());
					typeList.Add(SubmitDataType.Type_Int);
					Map.LogicConnection.EnemyUserName = Map.ReplayUserName;
					Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"replayReq");
				} else if (Map.M_BattleMode == BattleMode.View) {	//主城模式且为浏览模式
					Map.LogicConnection.SendMessageToSFX("userName",Map.VisitUserName,"mapInfoReq");
				} else {	//其他情况(主城模式)
					Map.LogicConnection.SendMessageToSFX("userName",PlayerPrefs.GetString("CurUserName"),"mapInfoReq");
				}
				
				// Waits until the finish flag turns true or the requesting flag is cleared
				// elsewhere.
				while (!Map.IsLoadMapInfoFinish) {	//读取到最后就调入下面的逻辑了
					if (!Map.IsRequesting) {
						break;
					}
					yield return null;
				}
				// IsRequesting still true means the wait ended through the finish flag; it is
				// cleared here and the three data parts are consumed.
				if (Map.IsRequesting) {//这个值处于变化中，判断是否超时等
					Map.IsRequesting = false;
					string data = string.Empty;
					// The map arrives in three parts; each is read once and then set to null on
					// the connection.
					for (int i = 0; i < 3; i++) {
						yield return null;
						switch (i) {
						case 0:
							data = Map.LogicConnection.MapInfoData_Part1;
							Map.LogicConnection.MapInfoData_Part1 = null;
							break;
						case 1:	//这句话完成了同时请求读取完成
							data = Map.LogicConnection.MapInfoData_Part2;
							Map.LogicConnection.MapInfoData_Part2 = null;
							break;
						case 2:
							data = Map.LogicConnection.MapInfoData_Part3;
							Map.LogicConnection.MapInfoData_Part3 = null;
							break;
						default:
							break;
						}
						// A part reading "NO_DATA" is skipped.
						if (data == "NO_DATA") {
							continue;
						}
						JsonData jd = JsonMapper.ToObject<JsonData>(data);
						JsonData jdArray = jd["data"];
						for (int j = 0; j != jdArray.Count; j++) {	//实例化地图上的所有对象
							// One building per frame, with the same fields as the local path.
							ReadData((string)jdArray[j]["name"],(string)jdArray[j]["data"],(int)jdArray[j]["leftUpgradeTime"],(string)jdArray[j]["objectId"]);
							yield return null;
						}
					}
				} else {
					Debug.LogWarning("Line 2423 ---< Managers.cs >--- | Warning : connection to the server is failed !");
					// On failure this stops every coroutine on the component, so the scene stays
					// behind dontTouch.
					StopAllCoroutines();	//超时就不要运行了
				}
			} else {
				Debug.LogWarning("Line 2429 ---< Managers.cs >--- | Connection.self == null !");
			}
		}
		//初始化教程游戏
		if (isSaveLocal && Map.M_TutorialStep == TutorialStep.Init) {
			// The Init tutorial step places its starting buildings through InitTutorialBuilding,
			// and this waits until isTutorialInitBuildingFinish turns true.
			DotaTutorial.self.Init();	//可直接点击教程界面进行教学
			//等待教程建筑物初始化完成
			while (!isTutorialInitBuildingFinish) {
				yield return null;
			}
		}
		//重置小人
		ResetDweller();
		yield return null;
		if (!isHaveTown)
        {	//查看到底有没有Town
			Debug.LogWarning("Line 2170 ---< " + gameObject.name + " >--- | Error : No town in the big map !");
			// If nothing loaded a Town, one is bought at the default spot and committed at once,
			// so the map always has TownList[0].
			BuyBuilding(AllBuildingName.Town, BuyBuildingMode.Default);
			buyBuildingManager.isSaveLocal = isSaveLocal;//消灭坏的读档代码
			if (buyBuildingManager.Button_OK(true))
			{
				isHaveTown = true;
				ConfirmBuyBuilding(mBuyBuildingName,buyBuildingManager);
				buyBuildingManager = null;
				IsBuyBuildingMode = false;
				IsMoveBuilding = false;
			}
			yield return null;
		}
		//范围显示
		if (IsBattleMode) {
			// Battles show the placement range as soon as buildings exist.
			if (LineRange.self != null) {
				StartCoroutine(LineRange.self.ShowLineRange());
				yield return null;
			}
		}
		//只需要在初始化主城读取主城资源
		//加载英雄数据，英雄等级
		if (!isSaveLocal && !IsBattleMode && Map.M_BattleMode == BattleMode.Self) {
                // Own town online loads the player's hero data into PlayerInfoForUI.
                keyList.Clear();
                dataList.Clear();
                typeList.Clear();
                keyList.Add("userName");
                dataList.Add(PlayerPrefs.GetString("CurUserName"));
				typeList.Add(SubmitDataType.Type_String);
				Map.IsDotaUserDataRequesting = true;
				Map.IsLoadDotaUserDataFinish = false;
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getDotaUserDataReq");
				//从Connection中读取
				while (!Map.IsLoadDotaUserDataFinish) {
					if (!Map.IsDotaUserDataRequesting) {
						break;
					}
					yield return null;
				}
				// The value is used even if the wait ended through the requesting flag.
				string tempDotaUserData = Map.DotaUserData;
				PlayerInfoForUI.GetSingleton().InitDotaUserData(tempDotaUserData);
        }
		//初始化教程游戏主城英雄
		if (isSaveLocal && Map.M_TutorialStep == TutorialStep.Init) {
			if (DotaTutorial.self != null) {
				PlayerInfoForUI.GetSingleton().InitDotaUserData(DotaTutorial.self.HeroData);
			}
		}
		//初始化攻击玩家与被攻击玩家的英雄等级数据
		if (!isSaveLocal && IsBattleMode && Map.M_BattleMode != BattleMode.Self) {
			// Online battles load the attacker's chosen heroes first, then, except in Level mode,
			// the defender's.
			keyList.Clear();
			dataList.Clear();
			typeList.Clear();
			keyList.Add("userName");
			dataList.Add(PlayerPrefs.GetString("CurUserName"));
			typeList.Add(SubmitDataType.Type_String);
			Map.IsDotaUserSelectHeroDataRequesting = true;
			Map.IsLoadDotaUserSelectHeroDataFinish = false;
			Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getSelectHeroInfoReq");
			//读取方法
			while (!Map.IsLoadDotaUserSelectHeroDataFinish) {
				if (!Map.IsDotaUserSelectHeroDataRequesting) {
					break;
				}
				yield return null;
			}
			string tempDotaSelectHeroData = Map.DotaSelectHeroData;
			if (!tempDotaSelectHeroData.Equals(string.Empty) && !tempDotaSelectHeroData.Equals("NO_DATA")) {
				JsonData jd = JsonMapper.ToObject<JsonData>(tempDotaSelectHeroData);
				JsonData jdArray = jd["selectHeroData"];
				// At most 5 chosen heroes get recovery times: 8 entries in the data still give 5.
				int count = jdArray.Count > 5 ? 5 : jdArray.Count;
				HeroRecover.self.RecoverTimeDic.Clear();
				for (int i = 0; i != count; i++) {
					HeroRecover.self.RecoverTimeDic.Add((AllSoldierNames)(byte)System.Enum.Parse(typeof(AllSoldierNames),(string)jdArray[i]["heroID"]),(int)jdArray[i]["reviverCD"]);
				}
			}
			//数据初始化，添加至UI
			FightHeroManagers.InitData(tempDotaSelectHeroData, FightHeroManagers.HeroGroupType.Self);
			// Heroes are added to the battle menu before the defender request starts.
			FightHeroManagers.AddHeroToBattleMenu();	//防止PreCulateFrame
			//请求读取战斗发起者数据
			if (Map.M_BattleMode != BattleMode.Level) {
				// The second request uses the opponent's name kept on the connection, and its data
				// becomes the defense heroes.
				keyList.Clear();
				dataList.Clear();
				typeList.Clear();
				keyList.Add("userName");
				dataList.Add(Map.LogicConnection.EnemyUserName);
				typeList.Add(SubmitDataType.Type_String);
				Map.IsDotaUserSelectHeroDataRequesting = true;
				Map.IsLoadDotaUserSelectHeroDataFinish = false;
				Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getSelectHeroInfoReq");
				//读取方法（请求完再读取可能会成功）
				while (!Map.IsLoadDotaUserSelectHeroDataFinish) {
					if (!Map.IsDotaUserSelectHeroDataRequesting) {
						break;
					}
					yield return null;
				}
				tempDotaSelectHeroData = Map.DotaSelectHeroData;
				//数据初始化，添加至Defense的数据中
				FightHeroManagers.InitData(tempDotaSelectHeroData, FightHeroManagers.HeroGroupType.Defense);
				FightHeroManagers.InitDefenseHero();	//使用目标玩家初始化防守方英雄数据
			}
		}
		//教程选用的是本地存储的英雄，不需要进行此项设置
		if (isSaveLocal && Map.M_TutorialStep == TutorialStep.Attack && Map.M_BattleMode == BattleMode.Level) {
			// The Attack tutorial uses the tutorial's stored hero selection instead of a request.
			string tempDotaSelectHeroData = DotaTutorial.self.SelectHeroData;
			//选择英雄信息 int CD时间 UI添加对象需要使用，数据准备提前
			JsonData jd = JsonMapper.ToObject<JsonData>(tempDotaSelectHeroData);
			JsonData jdArray = jd["selectHeroData"];
			int count = jdArray.Count > 5 ? 5 : jdArray.Count;
			HeroRecover.self.RecoverTimeDic.Clear();
			for (int i = 0; i != count; i++) {
				HeroRecover.self.RecoverTimeDic.Add((AllSoldierNames)(byte)System.Enum.Parse(typeof(AllSoldierNames),(string)jdArray[i]["heroID"]),(int)jdArray[i]["reviverCD"]);
			}
			//数据初始化，添加至UI
			FightHeroManagers.InitData(tempDotaSelectHeroData, FightHeroManagers.HeroGroupType.Self);
			FightHeroManagers.AddHeroToBattleMenu();	//添加在此处可防止PreCalculateFrame
		}
		//浏览对象时request自己的选择英雄数据
		if (!isSaveLocal && !IsBattleMode && Map.M_BattleMode == BattleMode.View) {
			// Visiting another town loads that player's chosen heroes as the self group.
			keyList.Clear();
			dataList.Clear();
			typeList.Clear();
			keyList.Add("userName");
			dataList.Add(Map.VisitUserName);
			typeList.Add(SubmitDataType.Type_String);
			Map.IsDotaUserSelectHeroDataRequesting = true;
			Map.IsLoadDotaUserSelectHeroDataFinish = false;
			Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getSelectHeroInfoReq");
			//读取方法
			while (!Map.IsLoadDotaUserSelectHeroDataFinish) {
				if (!Map.IsDotaUserSelectHeroDataRequesting) {
					break;
				}
				yield return null;
			}
			string tempDotaSelectHeroData = Map.DotaSelectHeroData;
			if (!tempDotaSelectHeroData.Equals(string.Empty) && !tempDotaSelectHeroData.Equals("NO_DATA")) {
				JsonData jd = JsonMapper.ToObject<JsonData>(tempDotaSelectHeroData);
				JsonData jdArray = jd["selectHeroData"];
				int count = jdArray.Count > 5 ? 5 : jdArray.Count;
				HeroRecover.self.RecoverTimeDic.Clear();
				for (int i = 0; i != count; i++) {
					HeroRecover.self.RecoverTimeDic.Add((AllSoldierNames)(byte)System.Enum.Parse(typeof(AllSoldierNames),(string)jdArray[i]["heroID"]),(int)jdArray[i]["reviverCD"]);
				}
			}
			FightHeroManagers.InitData(tempDotaSelectHeroData, FightHeroManagers.HeroGroupType.Self);
			FightHeroManagers.InitSelfHero();
		}
		//加载士兵升级等级
		if (!isSaveLocal) {
			//通过Battle Replay模式播放实时视频时，是不需要这句话的，减少了前幅度渲染时间
			if (Map.M_BattleMode != BattleMode.Replay) {
				// Replay skips the soldier-level request; every other online mode loads it for the
				// viewed or own account.
				keyList.Clear();
				dataList.Clear();
				typeList.Clear();
				keyList.Add("userName");
				dataList.Add(Map.M_BattleMode == BattleMode.View ? Map.VisitUserName : PlayerPrefs.GetString("CurUserName"));
				typeList.Add(SubmitDataType.Type_String);
				Map.IsDotaSoldierLevelDataRequesting = true;
				Map.IsLoadDotaSoldierLevelDataFinish = false;
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getSoldiersLevelReq");
				//从Connection中读取
				while (!Map.IsLoadDotaSoldierLevelDataFinish) {
					if (!Map.IsDotaSoldierLevelDataRequesting) {
						break;
					}
					yield return null;
				}
				// Own town and View use the MainLogic data format; NetworkUser, Reveng and Level
				// use Battle.
				string mode = "MainLogic";
				//战斗服务器和主城服务器需要数据格式一致
				if (Map.M_BattleMode == BattleMode.Self || Map.M_BattleMode == BattleMode.View) {
					mode = "MainLogic";
				} else if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng || Map.M_BattleMode == BattleMode.Level) {
					mode = "Battle";
				}
				Map.InitResearchData(Map.DotaSoldierLevelData,mode);
			}
		}
		//加载生产行为
		if (!isSaveLocal) {	//单机模式不需要加载生产行为
			// Production is loaded for own town, View and online attacks, for the account whose
			// map is shown.
			if (Map.M_BattleMode == BattleMode.Self || Map.M_BattleMode == BattleMode.View || Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng) {
				Map.IsLoadProductionInfoFinish = false;
				Map.IsProductionInfoRequesting = true;
				keyList.Clear();
				dataList.Clear();
				typeList.Clear();
				keyList.Add("userName");
				if (Map.M_BattleMode == BattleMode.Self) {
					dataList.Add(PlayerPrefs.GetString("CurUserName"));
				} else if (Map.M_BattleMode == BattleMode.View) {
					dataList.Add(Map.VisitUserName);
				} else if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng) {
					dataList.Add(Map.LogicConnection.EnemyUserName);
				}
				typeList.Add(SubmitDataType.Type_String);
				Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getResourceProduceReq");
				//判断是否读取完成（在其他的未超时之前阻塞到这里）
				while (!Map.IsLoadProductionInfoFinish) {
					if (!Map.IsProductionInfoRequesting) {
						break;
					}
					yield return null;
				}
				// Still requesting means the data arrived; it is consumed only then.
				if (Map.IsProductionInfoRequesting) {
					Map.IsProductionInfoRequesting = false;
					string data = Map.LogicConnection.ProductionInfoData;
					if(data != "NO_DATA")
					{
						JsonData jd = JsonMapper.ToObject<JsonData>(data);
						JsonData jdArray = jd["data"];
						List<string> productionObjectIdList = new List<string>();//临时的生产List
						List<int> productionTimeList = new List<int>();//临时的生产时间List
						//得到这整个链表
						for (int i = 0; i != jdArray.Count; i++)
						{	//生产资源列表
							productionObjectIdList.Add((string)jdArray[i]["objectId"]);
							productionTimeList.Add((int)jdArray[i]["collectionTime"]);
						}
						// Each production record is matched to a resource building by ObjectId.
						// Only finished buildings that are not upgrading get their stored
						// production computed, and the first match ends the inner search.
						for (int i = 0; i != productionObjectIdList.Count; i++)
						{   //所有mine的updateTime和objectId识别
							for (int j = 0; j != Map.ResourceBuildingList.Count; j++)
							{
								if (productionObjectIdList[i] == Map.ResourceBuildingList[j].ObjectId)//建筑对象存储数组
								{
									if (Map.ResourceBuildingList[j].IsConstructionFinish && !Map.ResourceBuildingList[j].IsUpgrade)
									{
										(Map.ResourceBuildingList[j] as ResourceBuilding).CalculateProductionStorage(productionTimeList[i]);
									}
									break;
								}
							}
						}
					}
				}
			}
		}
		//初始化战斗时的enemy部队

		if (IsBattleMode && Map.M_BattleMode == BattleMode.Level) {
			// Level battles take defense heroes from the hero lines read from the level file.
			FightHeroManagers.InitDataLocalLevel(Map.LocalLevelHeroInfoList);
			FightHeroManagers.InitDefenseHero();
		}
		//初始化兵营兵力
		isReadBarracksFinish = false;
		// Barracks data must be complete before camps and the soldier panel are used, so this
		// waits on isReadBarracksFinish.
		StartCoroutine(ReadBarracksData());
		//会在这里读取士兵分配对象
		while (!isReadBarracksFinish)
		{
			yield return null;
		}
		//加载兵的数据
		if (!IsBattleMode) {
			//战斗开始前给兵营添加数据
			for (int i = 0; i != Map.TotalHouse.Count; i++) {
				// Outside battle each camp works out its used space from what ReadBarracksData put
				// in CampInfo.
				Map.TotalHouse[i].InitCampSpace();
			}
		}
		//检测工人的占工情况
		for (int i = 0; i < Map.WorkerHouseList.Count; i++) {
			(Map.WorkerHouseList[i] as WorkerHouse).Checkout();
		}
		// Everything in this branch is for town modes; the else branch prepares battles.
		if (!IsBattleMode) {
			//刷新Town金币
			if(isSaveLocal){
				Map.RefreshMoney();
			}
			//开始加载战斗信息
			if(isSaveLocal && PlayerPrefs.GetString("Refresh")=="Y"){   //解决战斗后Town上金钱不正确的情况
				PlayerPrefs.SetString("Refresh","N");
				Map.StorageAdd(PlayerPrefs.GetInt("GetTotalGolds"),ProductionType.Gold);
				Map.StorageAdd(PlayerPrefs.GetInt("GetTotalElixirs"),ProductionType.Elixir);
				Map.StorageReduce(PlayerPrefs.GetInt("LostTotalGolds"), ProductionType.Gold);
				Map.RefreshMoney();
			}
			//读取账户信息
			if (!isSaveLocal && Map.M_BattleMode == BattleMode.View) {
                    // Visiting: loads the visited player's resources and profile; storages are
                    // zeroed first so the totals are not added twice.
                    keyList.Clear();
                    dataList.Clear();
                    typeList.Clear();
                    keyList.Add("userName");
                    dataList.Add(Map.VisitUserName); //平台账户系统取得账户数据
					typeList.Add(SubmitDataType.Type_String);

					Map.IsLoadUserArgumentInfoFinish=false;
					Map.IsUserArgumentRequesting=true;
					Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getVisitArgumentReq");

					// isContinue turns false when the request fails, which skips the update below.
					bool isContinue = true;
					while(!Map.IsLoadUserArgumentInfoFinish ){
						if(!Map.IsUserArgumentRequesting){
							isContinue = false;
							break;
						}
						yield return null;
					}
					if(isContinue){
						isContinue = false;
						string tempUserArgument=Map.LogicConnection.UserArgument;
						JsonData jdArray = JsonMapper.ToObject<JsonData>(tempUserArgument);
						JsonData jdItem=jdArray["data"];
						int golds=(int)jdItem[0]["gold"];
						int elixirs=(int)jdItem[0]["elixir"];
						Map.PlayerName = (string)jdItem[0]["nickname"];
						PlayerPrefs.SetInt("UserLevel",(int)jdItem[0]["level"]);
						PlayerPrefs.SetInt("CurExp",(int)jdItem[0]["exp"]);
						Map.TotalTrophys = (int)jdItem[0]["cup"];

						//有些数据是不能使用int型的，会超出类型范围
						ClearAllOfStorageData();
						// Server totals are added back into the cleared storages through
						// StorageAdd.
						Map.StorageAdd(golds,ProductionType.Gold);
						Map.StorageAdd(elixirs,ProductionType.Elixir);
						
						Map.RefreshMoney();
						MainMenu.self.RefreshPlayerName();
						MainMenu.self.RefreshMoney();
					}
            } else if (!isSaveLocal) {
                    // Own town online also loads gems, tutorial state and shield time along with
                    // resources and profile.
                    keyList.Clear();
                    dataList.Clear();
					typeList.Clear();
                    keyList.Add("userName");
                    dataList.Add(PlayerPrefs.GetString("CurUserName")); //平台账户系统取得账户数据
					typeList.Add(SubmitDataType.Type_String);
                    keyList.Add("password");
                    dataList.Add(PlayerPrefs.GetString("CurPassword"));
					typeList.Add(SubmitDataType.Type_String);
					Map.IsLoadUserArgumentInfoFinish=false;
					Map.IsUserArgumentRequesting=true;
					Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getUserArgumentReq");
					bool isContinue = true;
					while(!Map.IsLoadUserArgumentInfoFinish ){
						if(!Map.IsUserArgumentRequesting){
							isContinue = false;
							break;
						}
						yield return null;
					}
					if(isContinue){
						isContinue = false;
						string tempUserArgument=Map.LogicConnection.UserArgument;
						JsonData jdArray = JsonMapper.ToObject<JsonData>(tempUserArgument);
						JsonData jdItem=jdArray["data"];
						int golds=(int)jdItem[0]["gold"];	//金币数量及钻石数量
						int elixirs=(int)jdItem[0]["elixir"];
						int gems=(int)jdItem[0]["gems"];
						Map.PlayerName = (string)jdItem[0]["nickname"];
						PlayerPrefs.SetInt("UserLevel",(int)jdItem[0]["level"]);
						PlayerPrefs.SetInt("CurExp",(int)jdItem[0]["exp"]);
						Map.TotalTrophys = (int)jdItem[0]["cup"];
						Map.TutorialState = (int)jdItem[0]["freshman"];
						ShieldTime.self.Init((int)jdItem[0]["shield"]);
						//有些数据是不能使用int型的，会超出类型范围
						ClearAllOfStorageData();
						Map.StorageAdd(golds,ProductionType.Gold);
						Map.StorageAdd(elixirs,ProductionType.Elixir);
						
						Map.TotalGems = gems;
						//刷新UI部分
						Map.RefreshMoney();
						MainMenu.self.RefreshPlayerName();
						MainMenu.self.RefreshMoney();
					}
            }
		} else if (Battle.self != null) {//战斗状态读取目标玩家账户信息
			// Online attacks show the defender's resources, read from EnemyInfo on the connection,
			// except during a tutorial.
			if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Reveng) {
				if (Map.M_TutorialStep == TutorialStep.None) {
					string tempUserArgument = Map.LogicConnection.EnemyInfo;
					JsonData jdArray = JsonMapper.ToObject<JsonData>(tempUserArgument);
					JsonData jdItem = jdArray["data"];
					int golds = (int)jdItem[0]["gold"];
					int elixirs = (int)jdItem[0]["elixir"];
					Map.PlayerName = (string)jdItem[0]["nickname"];
					PlayerPrefs.SetInt("UserLevel", (int)jdItem[0]["level"]);
					//有些数据是不能使用int型的，会超出范围
					ClearAllOfStorageData();
					
					Map.StorageAdd(golds, ProductionType.Gold);
					Map.StorageAdd(elixirs, ProductionType.Elixir);
					Map.RefreshMoney();
				}
			}
			//只显示各种资源上下限，战斗时是不消耗资源滴
			for (int i = 0; i < Map.ResourceBuildingList.Count; i++) {
				(Map.ResourceBuildingList[i] as ResourceBuilding).InitBattleCanLostResources(Map.M_BattleMode == BattleMode.Level ? true : false);
			}
			//加载主城存储资源
			(Map.TownList[0] as Town).InitBattleCanLostResources();
			// Replay turns off touch placement through IsReplayMode; other battles set IsLeaveTime
			// instead.
			if (Map.M_BattleMode == BattleMode.Replay) {
				IsReplayMode = true;
			} else {
				Battle.self.IsLeaveTime = true;
			}
			Battle.self.Init();
		}
		yield return null;
		// Own town online loads stage data into the battle menu.
		if (!IsBattleMode && !isSaveLocal && Map.M_BattleMode != BattleMode.View) {
                keyList.Clear();
                dataList.Clear();
                typeList.Clear();
                keyList.Add("userName");
                dataList.Add(PlayerPrefs.GetString("CurUserName"));
                typeList.Add(SubmitDataType.Type_String);
                keyList.Add("password");
                dataList.Add(PlayerPrefs.GetString("CurPassword"));
                typeList.Add(SubmitDataType.Type_String);
				Map.IsLoadAllCheckPointInfoFinish = false;
				Map.IsAllCheckPointRequesting = true;
				Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getInternalStagesReq");
				bool isContinue = true;
				while(!Map.IsLoadAllCheckPointInfoFinish ){
					if(!Map.IsAllCheckPointRequesting){
						isContinue = false;
						break;
					}
					yield return null;
				}
				if(isContinue){
					mBattleMenu_JALVALIN.InitBattleDatas(Map.MLocalLevelInfo.bigLevelData, Map.MLocalLevelInfo.smallLevelData, Map.MLocalLevelInfo.hp, Map.MLocalLevelInfo.buyCount, Map.MLocalLevelInfo.recoverTime);
				}
        }
		//单机模式下的battle模式返回
		if (isSaveLocal && Map.M_TutorialStep == TutorialStep.Init) {
			// The tutorial's first scene fills the battle menu from tutorial data with 20 as the
			// hp argument and zeros for buy count and recovery time.
			mBattleMenu_JALVALIN.InitBattleDatas(DotaTutorial.self.BigLevelData, DotaTutorial.self.SmallLevelData, 20, 0, 0);
		}
		//卸载之前的图片数据
		Resources.UnloadUnusedAssets();
		yield return null;
		//允许进入的总开关
        dontTouch.active = false;
		//Tutorial教程的特殊
		if (Map.M_TutorialStep != TutorialStep.Init) {
			// Input stays blocked during tutorial Init; the tutorial unlocks it later.
			IsStopBigmapOperator = false;
		}

		//教程初始化回到主城时提示信息
		if (!isSaveLocal && Map.M_TutorialStep == TutorialStep.None && !IsBattleMode && Map.M_BattleMode != BattleMode.View  && PlayerPrefs.GetString("IsStartGame2") == "Yes") {
			// The one-time "IsStartGame2" flag shows the attack tips after a fresh start in own
			// town online.
			PlayerPrefs.SetString("IsStartGame2", string.Empty);
            mAttackTipsPanel.Checkout(Map.LogicConnection.EmallMessage);
		}
		if (isSaveLocal && Map.M_TutorialStep != TutorialStep.None) {
			ShieldTime.self.Init(0);
		}
		if (isSaveLocal && Map.M_TutorialStep == TutorialStep.Attack) {
			DotaTutorial.self.isLoadAttackSceneFinish = true;
		}
		if (MusicManagers.self != null) {
			if (IsBattleMode) {
				MusicManagers.self.PlayBattle();
			} else {
				MusicManagers.self.PlayVillage();
			}
		}
		//场景加载完毕
		Map.IsLoadFinish = true;
		// These flags mark the end of loading for other scripts; the red-dot code in Update waits
		// on IsLoadFinishMark.
		Map.IsLoadFinishMark = true;
		//播放视频信息
		if (!isSaveLocal)
		{
			// Replay playback starts only after the map and units are loaded.
			if (Battle.self != null && Map.M_BattleMode == BattleMode.Replay)
			{
				StartCoroutine(Battle.self.PlayVideo());
			}
		}
		//初始化兵营士兵数据
		//初始化兵营的生成士兵
		{
		    // Outside battle, local saves and View start camp production straight away. Own town
		    // online first reads the training queues, and ReadTrainSoldierData calls InitBarracks
		    // when done.
		    if (!IsBattleMode)
			{
				if (isSaveLocal) {
					InitBarracks();
				} else if (Map.M_BattleMode == BattleMode.View) {
					InitBarracks();
				} else {	//联网模式
							//读取士兵生产线并初始化兵营生产线
					StartCoroutine(ReadTrainSoldierData());
				}
			}
		}
		// Own town online also fills in random obstacles, up to Map.ObstacleCount.
		if (!isSaveLocal && Map.M_BattleMode == BattleMode.Self) {
			StartCoroutine(GenericObstacle(Map.ObstacleCount));//生成障碍物
		}
		//装备教程与关卡奖励
		if (!isSaveLocal && !IsBattleMode && Map.M_BattleMode == BattleMode.Self) {
			// triggerTutorial 3 starts the equipment tutorial and brings back the buttons Update
			// hid; 5 shows the level award. Both close the attack tips first.
			if (mBattleMenu_JALVALIN.triggerTutorial == 3) {
				if (mAttackTipsPanel.gameObject.active) {
					mAttackTipsPanel.gameObject.SetActiveRecursively(false);
				}
				StartCoroutine(DotaTutorial.self.ShowHeroEquipTutorial());
				mTreasureBtn.SetActiveRecursively(true);
				mEquipmentBtn.SetActiveRecursively(true);
			} else if (mBattleMenu_JALVALIN.triggerTutorial == 5) {
				if (mAttackTipsPanel.gameObject.active) {
					mAttackTipsPanel.gameObject.SetActiveRecursively(false);
				}
				StartCoroutine(DotaTutorial.self.ShowLevelAward());
			}
		}
	}

	#region 读取生产All信息ReadData()

	/// <summary>
	/// Rebuilds one stored building. The name splits at its first comma into the object name prefix
	/// and the type name that serves as pool key and component type. The JSON data gives cell,
	/// level and state.
	/// </summary>
	void ReadData(string name,string data,int leftUpgradeTime,string objectId)
	{
		string subName = name.Substring(0, name.IndexOf(','));
		string tempName = name.Substring(name.IndexOf(',') + 1);
		//生成实例
		tempBuildingObj = ObjectPools.self.GetNeedObject(tempName);
		tempBuildingObj.transform.parent = buildingParent.transform;
		buyBuildingManager = (Building)(tempBuildingObj.GetComponent(System.Type.GetType(tempName)));//System.Type.GetType 用字符串对比反射特性
		JsonData jdData = JsonMapper.ToObject<JsonData>(data);
		//赋值
		buildRaw = byte.Parse((string)jdData["Raw"]);
		buildColumn = byte.Parse((string)jdData["Column"]);
		//还原
		buyBuildingManager.Level = byte.Parse((string)jdData["Level"]);
		buyBuildingManager.IsConstructionFinish = (bool)jdData["IsFinish"];
		// Upgrade and construction state are restored only outside battle.
		if (!IsBattleMode) {
			buyBuildingManager.IsUpgrade = (bool)jdData["IsUpgrade"];

			// Worker houses, hero flags, walls, pitfalls, decorations and obstacles never restore
			// IsConstructioning.
			if (buyBuildingManager.MType != AllBuildingName.WorkerHouse 
			    && buyBuildingManager.MType != AllBuildingName.Army_04
			    && buyBuildingManager.MType!= AllBuildingName.Defense_02
			    && buyBuildingManager.MType!= AllBuildingName.Defense_06
			    && !buyBuildingManager.MType.ToString().Contains("Decorate")
			    && !buyBuildingManager.MType.ToString().Contains("Hinder"))
				buyBuildingManager.IsConstructioning = (bool)jdData["IsConstructioning"];
		}
		buyBuildingManager.ObjectId = objectId;
		buyBuildingManager.isSaveLocal = isSaveLocal;
		//如果正在升级和生产中则要继续完成建筑物的建立
		buyBuildingManager.InitData();//防止出现价格是0的Town对象
		buyBuildingManager.AfterInitData(data);
		
		buyBuildingManager.LeftUpgradeTime = leftUpgradeTime;
		// In battle, restored buildings stop working.
		buyBuildingManager.IsStopWork = IsBattleMode;
		
		// The parsed enum is what ConfirmBuyBuilding files the building under.
		mBuyBuildingName = (AllBuildingName)AllBuildingName.Parse(typeof(AllBuildingName),tempName);
		
		
		if (tempName.Equals("Defense_02"))
		{
			// Each counter gives the index the building takes in its list: the third wall read
			// gets suffix 2 and becomes WallsList[2], as long as the lists were empty when loading
			// began.
			tempBuildingObj.name = subName + index_Wall++;
		}
		else if (tempName.Equals("Defense_06"))
		{
			tempBuildingObj.name = subName + index_Pitfall++;
			buyBuildingManager.IsPitfall = true;
		}
		else if (tempName.Equals("Town"))
		{
			// Town uses index_town without incrementing, so every Town gets the same suffix.
			tempBuildingObj.name = subName + index_town;
		}
		else if(tempName==AllBuildingName.WorkerHouse.ToString())
		{
			tempBuildingObj.name = subName + index_WorkerHouse++;
		}
		else if (tempName.Contains("Defense"))
		{
			tempBuildingObj.name = subName + index_Defense++;
		}
		else if (tempName.Contains("Army"))
		{
			tempBuildingObj.name = subName + index_Army++;
		}
		else if (tempName.Contains("Resource"))
		{
			tempBuildingObj.name = subName + index_Resource++;
		}
		else if (tempName.Contains("Decorate"))
		{
			tempBuildingObj.name = subName + index_Decorate++;
			buyBuildingManager.IsDecorate = true;
		}
		else if (tempName.Contains("Hinder"))
		{
			tempBuildingObj.name = subName + index_Stone++;
			buyBuildingManager.IsObstacle = true;
		}
		// true marks a building read from storage, where BuyBuilding passes false.
		buyBuildingManager.Init(buildRaw, buildColumn, true);	//初始化读取建筑物
		
		// false presumably only marks the cells as occupied, without a new purchase.
		buyBuildingManager.Button_OK(false);//只是初始化数组中的元素为1进行检测碰撞使用
		
		
		if (tempName.Contains("Town"))
		{	//至多1个Town
			isHaveTown = true;
		}
		//改变对象池中的数据
		ConfirmBuyBuilding(mBuyBuildingName,buyBuildingManager);
		
		// The manager reference is cleared so the restored building is not treated as a pending
		// purchase.
		buyBuildingManager = null;
	}
	#endregion
	
	#region 新一轮的读取数据ReadBarracksData()(民间名称readToTotalHouse)
	//2014/01/05 按照规则修改 properly
	private int needCostGems_Barracks;
	/// <summary>
	/// Counts soldiers per camp. A local save has one Barracks.txt line per soldier; online there
	/// is one record per camp and type with an amount. In battle, counts are summed per type for
	/// the soldier panel; in town, they are added to the matching camp's CampInfo.
	/// </summary>
	IEnumerator ReadBarracksData()
	{
		string path = UnityEngine.Application.dataPath;
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			path = Application.persistentDataPath;
		}
		string line = string.Empty;
		int type = 0, tempValue = 0;
		string objectId = string.Empty;
		//记录各士兵数量
		Dictionary<int, int> soldiersInfo = new Dictionary<int, int>();
		// Each line is {type, objectId}, the format AddBarracksInfo appends, so each line adds
		// exactly one soldier.
		if (isSaveLocal) {
			using (StreamReader sr = File.OpenText(path + "/Barracks.txt"))
			{
				while ((line = sr.ReadLine()) != null)
				{
					if (line == string.Empty)
						continue;
					JsonData jd = JsonMapper.ToObject<JsonData>(line);
					type = (int)jd["type"];
					objectId = (string)jd["objectId"];
					// In battle, only the total per type matters, whatever camp a soldier is in.
					if (IsBattleMode) {
						if (soldiersInfo.TryGetValue(type, out tempValue)) {
							soldiersInfo[type]=++tempValue;
						} else {
							soldiersInfo.Add(type, 1);
						}
					} else {
						for (int i = 0; i != Map.TotalHouse.Count; i++) {
							if (Map.TotalHouse[i].ObjectId == objectId) {
								// The first camp with the matching ObjectId takes the soldier;
								// unmatched lines are dropped.
								if (Map.TotalHouse[i].CampInfo.TryGetValue(type, out tempValue)) {
									Map.TotalHouse[i].CampInfo[type]=++tempValue;
								} else {
									Map.TotalHouse[i].CampInfo.Add(type, 1);
								}
								break;
							}
						}
					}
				}
			}
		} else {
			if (Map.LogicConnection != null) {
				Map.IsLoadBarracksInfoFinish = false;
				Map.IsBarracksRequesting = true;
				Map.IsBarracksNoSoldiers = false;
				keyList.Clear();
				dataList.Clear();
				typeList.Clear();
				keyList.Add("userName");
				dataList.Add(Map.M_BattleMode == BattleMode.View ? Map.VisitUserName : PlayerPrefs.GetString("CurUserName"));
				typeList.Add(SubmitDataType.Type_String);
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "barracksReq");
				//判断是否读取完成（在其他的未超时之前阻塞到这里）
				while (!Map.IsLoadBarracksInfoFinish) {
					if (!Map.IsBarracksRequesting) {
						break;
					}
					if (Map.IsBarracksNoSoldiers) {
						break;
					}
					yield return null;
				}
				// Data is used only when still requesting and not flagged empty; an empty result
				// resets the flag for the next read.
				if (Map.IsBarracksRequesting && !Map.IsBarracksNoSoldiers) {
					Map.IsBarracksRequesting = false;
					string data = Map.LogicConnection.BarracksInfoData;
					Map.LogicConnection.BarracksInfoData = null;
					JsonData jd = JsonMapper.ToObject<JsonData>(data);
					JsonData jdArray = jd["data"];
					int solidersCount = 0;
					for (int i = 0; i != jdArray.Count; i++) {
						type = (int)jdArray[i]["enumId"];
						solidersCount = (int)jdArray[i]["amount"];
						// Records with the same type from several camps add up: 5 and 7 of type 2
						// give 12.
						objectId = (string)jdArray[i]["armyObjectId"];//所有的兵营id（按是否是同一个TYPE累加）
						if (IsBattleMode) {
							if (soldiersInfo.TryGetValue(type, out tempValue)) {
								soldiersInfo[type] = tempValue + solidersCount;
							} else {
								soldiersInfo.Add(type, solidersCount);
							}
							if (Battle.self != null) {	//优化改变
								// Battle keeps the per-camp amounts under "objectId_type".
								Battle.self.SoldierInfo.Add(objectId + "_" + type, solidersCount);
							}
						} else {
							for (int j = 0; j != Map.TotalHouse.Count; j++) {
								if (Map.TotalHouse[j].ObjectId == objectId) {
									if (Map.TotalHouse[j].CampInfo.TryGetValue(type, out tempValue)) {
										Map.TotalHouse[j].CampInfo[type] = tempValue + solidersCount;
									} else {
										Map.TotalHouse[j].CampInfo.Add(type, solidersCount);
									}
									break;
								}
							}
						}
						yield return null;
					}
				} else {
					Map.IsBarracksNoSoldiers = false;
				}
			} else{
				Debug.LogWarning("Line 2502 ---< Managers.cs >--- | Map.LogicConnection == null > < Connection.self == null !");
			}
		}
		yield return null;
		if (IsBattleMode) {//战斗模式，将士兵信息列表提供给UI菜单使部队类型显示
			if (Map.M_BattleMode == BattleMode.NetworkUser || Map.M_BattleMode == BattleMode.Level || Map.M_BattleMode == BattleMode.Reveng) {
				if (SoldierPanel.self == null) {
					Debug.LogWarning("Line 2185 ---< " + gameObject.name + " >--- | Warning : SoldierPanel.self == null !");
				} else {

					HeroInfoEx tempHeroInfoEx = null;
					// Only type values 0 to 8 reach the panel, in increasing order: counts {0: 12,
					// 3: 5} give two entries, type 0 first.
					for (int i = 0; i != 9; i++) {
						if (soldiersInfo.ContainsKey(i)) {
							tempHeroInfoEx = new HeroInfoEx();
							tempHeroInfoEx.id = (AllSoldierNames)(AllSoldierNames)(byte)i;
							SoldierPanel.self.soldiersList.Add(tempHeroInfoEx);
							SoldierPanel.self.soldiersCount.Add(soldiersInfo[i]);
						}
					}
					SoldierPanel.self.Init();
				}
			}
		}
		// Set last, after SoldierPanel.Init, which is what ReadData waits on.
		isReadBarracksFinish = true;	//需要等soldierPanel对象完成Init过程
	}
	#endregion

	/// <summary>
	/// Rebuilds one barracks training queue. Finished units are reserved in free camp space. The
	/// elapsed finishTime is replayed through the queue, and a TrainQueue object is then set up
	/// with the remaining entries and remaining time, sending the matching requests. tempHouse is
	/// shared by all queues in a load, so space one queue takes is gone for the next.
	/// </summary>
	void ReadTrainData(string objectName, JsonData jd,ref List<int> tempHouse)
	{   //不要设计大的生产容器，我们需要的是存储数据
		int finishTime = (int)jd["finishTime"];
		JsonData jdArray = jd["data"];
		// Online, data and finishData arrive as JSON text inside the record and are parsed again
		// unless they read "null".
		if (!isSaveLocal) {
			if (jdArray.ToString() != "null") {
				jdArray = JsonMapper.ToObject<JsonData>(jdArray.ToString());
			}
		}
		int totalTime = 0, tempValue = 0, curQueueId = 0, type = 0, needSpace = 0;
		//未完成的队列表
		string flag = (string)jd["operator"];
		List<TrainQueueInfo> tempQueue = new List<TrainQueueInfo>();
		if (flag == "Y") {//包含未完成的队列
			for (int i = 0; i < jdArray.Count; i++) {
				TrainQueueInfo mTrainQueueInfo = new TrainQueueInfo();
				mTrainQueueInfo.type = (int)jdArray[i]["type"];
				mTrainQueueInfo.count = (int)jdArray[i]["count"];
				tempQueue.Add(mTrainQueueInfo);
			}
		}
		// Finished units with no camp room go to missionQueue; the queue then holds them and
		// stops.
		List<int> missionQueue = new List<int>();
		string flag2 = (string)jd["operator2"];
		if (flag2 == "Y") {
			JsonData finishJdArray = jd["finishData"];
			if (!isSaveLocal) {
				if (finishJdArray.ToString() != "null") {
					finishJdArray = JsonMapper.ToObject<JsonData>(finishJdArray.ToString());
				}
			}
			for (int i = 0; i != finishJdArray.Count; i++) {
				tempValue = (int)finishJdArray[i]["type"];
				needSpace = int.Parse(Config.GetString(((AllSoldierNames)(byte)tempValue).ToString() + "_Space"));
				// CheckEmptySpace reserves the space in the first camp that fits.
				if (CheckEmptySpace(ref tempHouse,needSpace)) {
					Map.MTrainFinishQueue.Add(tempValue);
				} else {
					missionQueue.Add((int)finishJdArray[i]["type"]);
				}
			}
		}
		bool isBreak = false;
		// Replay runs only when every finished unit found room.
		if (flag == "Y" && missionQueue.Count == 0) {	//至少保证生成1个
			for (int i = 0; i < tempQueue.Count; i++) {
				type = tempQueue[i].type;
				totalTime = int.Parse(Config.GetString(((AllSoldierNames)(byte)type).ToString() + "_TrainTime"));
				needSpace = int.Parse(Config.GetString(((AllSoldierNames)(byte)type).ToString() + "_Space"));
				tempValue = tempQueue[i].count;
				for (int j = 1; j <= tempValue; j++) {
					if (CheckEmptySpace(ref tempHouse,needSpace)) { //该容器决定我们是否要完成这个对象
						// The first unit whose training time is more than the remaining finishTime
						// stays in training. With TrainTime 30, finishTime 75 and 3 queued, two
						// finish (75 → 45 → 15) and the third is left with 30 - 15 = 15 seconds.
						if (finishTime < totalTime) {	//对应的完成时间戳（即此阶段未完成）
							curQueueId = i;
							isBreak = true;
							break;
						}	//这样写才保证了当前的list顺序不变
						Map.MTrainFinishQueue.Add(type);
						finishTime -= totalTime;
						tempQueue[i].count--;
					} else {
						curQueueId = i;
						isBreak = true;
						// With no camp room, a finishTime above one unit's time becomes totalTime
						// - 20, so the queue shows 20 seconds left.
						finishTime = finishTime <= totalTime ? finishTime : (totalTime - 20);
						break;
					}
				}
				if (isBreak) {
					break;
				}
			}
		}
		// The queue object takes the barracks ObjectId as its name and is linked to the army
		// building with that ObjectId.
		GameObject tempObj = ObjectPools.self.GetNeedObject("TrainQueue");
		tempObj.name = objectName;
		TrainQueue mTrainQueue = tempObj.GetComponent<TrainQueue>();
		Building tempBuilding = null;
		for (int i = 0; i != Map.ArmyList.Count; i++) {
			if (Map.ArmyList[i].ObjectId == objectName) {
				tempBuilding = Map.ArmyList[i];
				break;
			}
		}
		// A queue with no matching building is logged and left unregistered.
		if (tempBuilding == null) {
			Debug.LogWarning("Line 2838 ---< " + gameObject.name + " >--- | Warning : tempBuilding == null !");
			return;
		}
		// Registered by ObjectId in TrainQueueDictonary and in TotalTrainQueue.
		mTrainQueue.MBuilding = tempBuilding as Army_01;
		Map.TrainQueueDictonary.Add(tempBuilding.ObjectId,mTrainQueue);
		Map.TotalTrainQueue.Add(mTrainQueue);
		int index = 0;
		int tType = 0;
		if (flag == "Y") {
			// tType is the type of the entry that stopped the replay. With no unfinished data it
			// stays 0 and curQueueId stays 0.
			tType = tempQueue[curQueueId].type;
			// Every entry with units left becomes one inner list holding the type once per unit:
			// {type 2, count 3} gives [2, 2, 2].
			for (int i = 0; i < tempQueue.Count; i++) {	//将所有未生产完的士兵重新加回生产队列，送到Army类型中
				if (tempQueue[i].count > 0) {
					List<int> tempInfo = new List<int>();
					mTrainQueue.MTrainQueue.Add(tempInfo);
					mTrainQueue.IsGenericSoldier = true;
					for (int j = 0; j < tempQueue[i].count; j++) {
						mTrainQueue.MTrainQueue[index].Add(tempQueue[i].type);
					}
					index++;
				}
			}
		}
		// Finished units still without room go into MTrainInfos in their original order.
		for (int i = 0; i < missionQueue.Count; i++) {
			mTrainQueue.MTrainInfos.Add(missionQueue[i]);
		}
		// Remaining time is that type's full training time minus the elapsed part still in
		// finishTime.
		totalTime = int.Parse(Config.GetString(((AllSoldierNames)(byte)tType).ToString() + "_TrainTime"));
		// A non-empty queue reports the finished units and resumes; an empty one updates the total
		// time and pauses.
		if (mTrainQueue.MTrainQueue.Count > 0) {
			mTrainQueue.LeftTrainTime = totalTime - finishTime;	//还剩下的生产时间
			mTrainQueue.IsModeTwo = true;//需要将剩余的时间派发给其他队列
			mTrainQueue.SubmitData("trainFinishReq","Managers.self.ReadTrainData()!");
			//结束暂停生产
			mTrainQueue.SubmitData("endPauseTrainQueueReq","Managers.self.ReadTrainData()!");
		} else {
			mTrainQueue.SubmitData("changeTotalTrainTimeReq","Managers.self.ReadTrainData()!");
			mTrainQueue.SubmitData("startPauseTrainQueueReq","Managers.self.ReadTrainData()!");
		}
		// Finished units waiting for room stop the queue.
		if (mTrainQueue.MTrainInfos.Count > 0) {
			mTrainQueue.IsStop = true;
		}
		mTrainQueue.HideProgressBar(false);
	}

	/// <summary>
	/// Appends type count times: (3, 2) adds 3, 3.
	/// </summary>
	private void SetMTrainFinishQueue(int type, int count) {
		for (int i = 0; i != count; i++) {
			Map.MTrainFinishQueue.Add(type);
		}
	}
	/// <summary>
	/// 检查是否有足够的空间生成数据
	/// </summary>
	/// <returns><c>true</c>, if empty space was checked, <c>false</c> otherwise.</returns>
	/// <param name="tempHouse">Temp house.</param>
	/// <param name="space">Space.</param>
	private bool CheckEmptySpace (ref List<int> tempHouse, int space) {
		// First fit: takes space from the first camp with enough room and reports success. [3, 10]
		// with space 5 becomes [3, 5]. The list is changed in place.
		for (int i = 0; i != tempHouse.Count; i++) {
			if (space <= tempHouse[i]) {
				tempHouse[i] -= space;
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// 清除存储数据
	/// </summary>
	private void ClearMapInfos ()
	{
		// Map.Clear runs when the component is disabled.
		Map.Clear();
	}

    /// <summary>
    /// The account menu is not offered in View mode.
    /// </summary>
    void Button_Account()
    {
		if(Map.M_BattleMode!=BattleMode.View)
        	mAccountInfo.ShowAccountMenu();
    }
	#region 保存地图信息SaveAllOfMapPointsInfo()
	//2014/01/05 按照规则修改 properly	
	/// <summary>
	/// 保存地图信息
	/// </summary>
	private void SaveAllOfMapPointsInfo()
	{
		//-------------------------Json数据类方式写入--------------------------
		StringBuilder stringBuilder = new StringBuilder();
		// Writes the current grid points as MapInfo.txt in the JSON form the loaded path of
		// ReadAllOfTheMapPointInfo reads: a Data array of X, Y, Z, LX, LY, LZ strings.
		JsonWriter jw = new JsonWriter(stringBuilder);
		jw.WriteObjectStart();
		jw.WritePropertyName("Data");
		jw.WriteArrayStart();
		int i;
		for (i = 0; i != allPoints.Count; i++)
		{
			jw.WriteObjectStart();
			jw.WritePropertyName("X");
			// X and Y are kept to three decimals; the other values use default formatting.
			jw.Write(allPoints[i].x.ToString("f3"));
			
			jw.WritePropertyName("Y");
			jw.Write(allPoints[i].y.ToString("f3"));
			
			jw.WritePropertyName("Z");
			jw.Write(allPoints[i].z.ToString());
			
			jw.WritePropertyName("LX");
			jw.Write(allPointsLocal[i].x.ToString());
			
			jw.WritePropertyName("LY");
			jw.Write(allPointsLocal[i].y.ToString());
			
			jw.WritePropertyName("LZ");
			jw.Write(allPointsLocal[i].z.ToString());
			
			jw.WriteObjectEnd();
		}
		jw.WriteArrayEnd();
		jw.WriteObjectEnd();
		// The path is fixed under dataPath/Resources and the file is replaced on each save.
		using (StreamWriter sw = new StreamWriter(Application.dataPath + "/Resources/MapInfo.txt"))
		{
			sw.Write(stringBuilder.ToString());
		}
		Debug.LogWarning("Line 403 ---< Managers.cs >--- | Save all of the map point info finish !");
	}
	#endregion
	
	//计算放置方向
	private BuildMoveDirection CalculationPutDir(int preRaw, int preColumn, int curRaw, int curColumn)
	{
		// Direction from the previous to the current cell: column down → Left, up → Right, row up
		// → Bottom, row down → Top. (50,50) to (50,52) gives Right.
		short checkColumn = (short)(curColumn - preColumn);
		short checkRaw = (short)(curRaw - preRaw);
		if (checkColumn < 0 && checkRaw == 0)
		{
			return BuildMoveDirection.Left;
		}
		else if (checkColumn > 0 && checkRaw == 0)
		{
			return BuildMoveDirection.Right;
		}
		else if (checkColumn == 0 && checkRaw > 0)
		{
			return BuildMoveDirection.Bottom;
		}
		else if (checkColumn == 0 && checkRaw < 0)
		{
			return BuildMoveDirection.Top;
		}
		// Diagonal moves and an unchanged cell fall back to Top.
		return BuildMoveDirection.Top;
	}
    /// <summary>
    /// 显示即将生成士兵点,在电脑上强制执行
    /// </summary>
    public void ShowLineRange()
    {
        // Shows lawns for every live building in the defense, pitfall, resource, army, town, wall
        // and worker-house lists, then starts the line range display.
        for (int i = 0; i != Map.DefenseBuildingList.Count; i++)
        {
            if (Map.DefenseBuildingList[i] != null && !Map.DefenseBuildingList[i].IsDestroy)
                Map.DefenseBuildingList[i].SetLawns();
        }
        for (int i = 0; i != Map.PitfallList.Count; i++)
        {
            if (Map.PitfallList[i] != null && !Map.PitfallList[i].IsDestroy)
                Map.PitfallList[i].SetLawns();
        }
        for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
        {
            if (Map.ResourceBuildingList[i] != null && !Map.ResourceBuildingList[i].IsDestroy)
                Map.ResourceBuildingList[i].SetLawns();
        }
        for (int i = 0; i != Map.ArmyList.Count; i++)
        {
            if (Map.ArmyList[i] != null && !Map.ArmyList[i].IsDestroy)
                Map.ArmyList[i].SetLawns();
        }
        for (int i = 0; i != Map.TownList.Count; i++)
        {
            if (Map.TownList[i] != null && !Map.TownList[i].IsDestroy)
                Map.TownList[i].SetLawns();
        }
        for (int i = 0; i != Map.WallsList.Count; i++)
        {
            if (Map.WallsList[i] != null && !Map.WallsList[i].IsDestroy)
                Map.WallsList[i].SetLawns();
        }
        for (int i = 0; i != Map.WorkerHouseList.Count; i++)
        {
            if (Map.WorkerHouseList[i] != null && !Map.WorkerHouseList[i].IsDestroy)
                Map.WorkerHouseList[i].SetLawns();
        }
		if (LineRange.self != null) {
			StartCoroutine(LineRange.self.ShowLineRange());
		}
    }
	
	/// <summary>
	/// 添加需要存储的兵营数据，当读档时需要使用此方法
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="objectId">Object identifier.</param>
	/// <param name="flag">Flag.</param>
	/// <param name="operatorion">Operatorion.</param>
	public void AddBarracksInfo(int index, string objectId, string flag, int operatorion,int needCostGems) {
		// Online, the change is queued, and BarracksInfoSubmit sends it 2 seconds after the most
		// recent call. Local saves append it to Barracks.txt at once.
		if (!isSaveLocal) {
			SaveBarracksSubmitInfo mInfo = new SaveBarracksSubmitInfo();
			mInfo.index = index;
			mInfo.objectId = objectId;
			mInfo.flag = flag;
			saveBarracksSubmitInfoList.Add(mInfo);
			// Operator and gem cost are overwritten on every call, so a batch carries the last
			// values.
			operator_Barracks = operatorion;
			needCostGems_Barracks = needCostGems;
			isSubmit_Barracks = true;
			// Resetting the timer on each call pushes the send back, so bursts of changes go out
			// together.
			curTime_Barracks = 0f;
		} else {
			// Writes one {type, objectId} line, the format ReadBarracksData counts as one soldier.
			StringBuilder sb = new StringBuilder();
			JsonWriter jw = new JsonWriter(sb);
			jw.WriteObjectStart();
			jw.WritePropertyName("type");
			jw.Write(index);
			jw.WritePropertyName("objectId");
			jw.Write(objectId);
			jw.WriteObjectEnd();
			string path = UnityEngine.Application.dataPath;
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				path = Application.persistentDataPath;
			}
				// true opens the file for appending, so earlier lines stay.
				using (StreamWriter sw = new StreamWriter(path + "/Barracks.txt", true)) {
					sw.WriteLine(sb.ToString());
				}
		}
	}
	/// <summary>
	/// Seconds of quiet after the last AddBarracksInfo before the queued changes are sent.
	/// </summary>
	private int duration_Barracks = 2;		//刷新时间
	private bool isSubmit_Barracks = false;
	private float curTime_Barracks = 0;
	private int operator_Barracks = 0;
	/// <summary>
	/// 批量提交兵营数据（主要用在战斗中的兵营数据存储）
	/// </summary>
	private List<SaveBarracksSubmitInfo> saveBarracksSubmitInfoList = new List<SaveBarracksSubmitInfo>();
	private void BarracksInfoSubmit() {
		// Sends the queued barracks changes once the delay has passed. A single change goes as
		// addSoldierReq; several go as one addBatchSoldierReq listing counts per camp and type.
		// The queue is cleared afterwards.
		if (isSubmit_Barracks) {
			curTime_Barracks += Time.deltaTime;
			if (curTime_Barracks >= duration_Barracks) {
				isSubmit_Barracks = false;
				curTime_Barracks = 0;
				keyList.Clear();
				dataList.Clear();
				typeList.Clear();
				keyList.Add("userName");
				dataList.Add(PlayerPrefs.GetString("CurUserName"));
				typeList.Add(SubmitDataType.Type_String);
				keyList.Add("password");
				dataList.Add(PlayerPrefs.GetString("CurPassword"));
				typeList.Add(SubmitDataType.Type_String);

				// Exactly one queued change is sent with its own enum id, camp id and flag.
				if (saveBarracksSubmitInfoList.Count > 0 && saveBarracksSubmitInfoList.Count == 1) {
					keyList.Add("enumId");
					dataList.Add(saveBarracksSubmitInfoList[0].index.ToString());
					typeList.Add(SubmitDataType.Type_Int);

					keyList.Add("armyObjectId");
					dataList.Add(saveBarracksSubmitInfoList[0].objectId);
					typeList.Add(SubmitDataType.Type_String);

					keyList.Add("flag");
					dataList.Add(saveBarracksSubmitInfoList[0].flag);
					typeList.Add(SubmitDataType.Type_String);

					if (Map.LogicConnection != null) {
						Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"addSoldierReq");
					} else {
						Debug.LogWarning("Line 3035 ---< " + gameObject.name + " >--- | Map.LogicConnection == null !");
					}
				} else {
					// Several changes are grouped: two of type 3 in camp A and one of type 1 in
					// camp B give "A:3:2,B:1:1,".
					Dictionary<string, int> mDictionary = new Dictionary<string, int>();
					SortByBarracksSubmitInfo(ref saveBarracksSubmitInfoList, ref mDictionary);
					string s = string.Empty;
					// Dictionary key order decides the order of the groups in the string.
					foreach (string item in mDictionary.Keys) {
						s += item + ":" + mDictionary[item] + ",";
					}
					keyList.Add("updateSoldierObjects");
					dataList.Add(s);
					typeList.Add(SubmitDataType.Type_String);

					keyList.Add("gems");
					dataList.Add(needCostGems_Barracks.ToString());
					typeList.Add(SubmitDataType.Type_Int);

					keyList.Add("operator");
					dataList.Add(operator_Barracks.ToString());
					typeList.Add(SubmitDataType.Type_Int);
					if (Map.LogicConnection != null) {
						Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"addBatchSoldierReq");
					} else {
						Debug.LogWarning("Line 3067 ---< " + gameObject.name + " >--- | Map.LogicConnection == null !");
					}
					mDictionary.Clear();
				}
				// Cleared after either request, so each change is sent only once.
				saveBarracksSubmitInfoList.Clear();
			}
		}
	}
	private void SortByBarracksSubmitInfo (ref List<SaveBarracksSubmitInfo> inList, ref Dictionary<string, int> outDictionary) {
		string tempString = string.Empty;
		int tempValue = 0;
		for (int i = 0; i != inList.Count; i++) {
			// Counts entries per "objectId:type"; the key format is the one the batch string
			// repeats.
			tempString = inList[i].objectId + ":" + inList[i].index;
			if (outDictionary.TryGetValue(tempString, out tempValue)) {
				outDictionary[tempString] = tempValue + 1;
			} else {
				outDictionary.Add(tempString, 1);
			}
		}
	}
	/// <summary>
	/// 检测付费是否合法
	/// </summary>
	/// <returns><c>true</c>, if buy building cost was checked, <c>false</c> otherwise.</returns>
	/// <param name="cost">Cost.</param>
	/// <param name="needCost">Need cost.</param>
	/// <param name="mCoinType">M coin type.</param>
	/// <param name="needResourceNum">Need resource number.</param>
	private bool CheckoutBuyBuildingCost(int cost, ref int needCost, CoinType mCoinType, ref int needResourceNum)
	{
		// False when gold or elixir is short. needCost is the shortfall and needResourceNum what
		// is held: cost 1000 with 800 gold gives 200 and 800. Any other coin type passes.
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
	//检查购买建筑是否达到上限
	private bool CheckoutBuyBuildingCount(AllBuildingName mBuildingName)
	{
		// True while the current count is below the maximum Map allows.
		int count = Map.GetBuildingCurrentCount(mBuildingName);
		int maxCount = Map.GetBuildingMaxCount(mBuildingName);
		return count < maxCount ? true : false;
	}
    ///<param name="buildingName">建筑名称</param>
    ///<returns>建筑解锁的等级，为0则已经解锁的或还未解锁</returns>
	private int GetBuildingUnlockLevel(AllBuildingName buildingName)
	{
		// Scans the Town_Limit_1 to Town_Limit_30 tables and returns the first level whose limit
		// for this building exceeds the current count. With 5 built and limits 2, 5, 8 it returns
		// 3; it returns 0 when no level raises the limit.
		int count = Map.GetBuildingCurrentCount(buildingName);
		for (int i = 1; i <= 30; i++)
		{
			string buildingLimitTable = Config.GetString("Town_Limit_" + i);
			JsonData jd = JsonMapper.ToObject<JsonData>(buildingLimitTable);
			if((int)jd[buildingName.ToString()]>count)
			{
				return i;
			}
		}
		return 0;
	}
	/// <summary>
	/// 清理所有的存储数据
	/// </summary>
	private void ClearAllOfStorageData(){
		// Zeroes the Resource_03 and Resource_04 storages and the Town's gold and elixir before
		// server totals are added back with StorageAdd; null entries are skipped.
		for (int i = 0;i != Map.ResourceBuildingList.Count; i++) {
			if (Map.ResourceBuildingList[i] == null)	//破损对象不能计入
				continue;
			if (Map.ResourceBuildingList[i].MType == AllBuildingName.Resource_03 || Map.ResourceBuildingList[i].MType == AllBuildingName.Resource_04) {
				(Map.ResourceBuildingList [i] as ResourceBuilding).Storage = 0;
			}
		}
		// Town storage is cleared only if a Town exists.
		if (Map.TownList.Count > 0) {
			 (Map.TownList[0] as Town).GoldStorage = 0;
			 (Map.TownList[0] as Town).ElixirStorage = 0;
		}
	}
	/// <summary>
	/// Clears the all of check point storage data.
	/// </summary>
	private void ClearAllOfCheckPointStorageData(){
		//清理黄金银行和圣水银行的存储量
		for (int i = 0;i != Map.ResourceBuildingList.Count; i++) {
			// Like ClearAllOfStorageData but zeroes every resource building's storage, not only
			// the two storage types.
			if (Map.ResourceBuildingList[i] == null)	//破损对象不能计入
				continue;
			(Map.ResourceBuildingList [i] as ResourceBuilding).Storage = 0;
		}
		if (Map.TownList.Count > 0) {
			(Map.TownList[0] as Town).GoldStorage = 0;
			(Map.TownList[0] as Town).ElixirStorage = 0;
		}
	}
	//2014/01/05 按照规则修改 properly
	IEnumerator ReadTrainSoldierData()
	{
		//读取此次共有多少对象
	    string line = string.Empty;	//兵营类型判断
		yield return null;
		// Reads training queues, local from TrainQueue.txt or online by request. It then moves
		// waiting finished units into camps and starts camp production.
		if (isSaveLocal) {
			string path = UnityEngine.Application.dataPath;
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				path = Application.persistentDataPath;
			}
			string tempFileName = "TrainQueue.txt";
			string headName = string.Empty;
			using (StreamReader sr = File.OpenText(path + "/" + tempFileName))
			{
				// Free space per camp is max minus used. The list is shared by every queue read
				// below.
				List<int> tempHouse = new List<int>();
				for (int i = 0; i != Map.TotalHouse.Count; i++) {	//总表
					tempHouse.Add(Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace);
				}
				JsonData jdItem = null;
				while ((line = sr.ReadLine()) != null)
				{
					if(line==string.Empty)
						continue;
					// Each line is the barracks ObjectId directly followed by the queue JSON.
					headName = line.Substring(0,line.IndexOf('{'));
					line= line.Substring(line.IndexOf('{'));
					jdItem = JsonMapper.ToObject<JsonData>(line);
					ReadTrainData(headName,jdItem,ref tempHouse);
					yield return null;
				}
			};
		} else {
			if (Map.LogicConnection != null) {
				Map.IsLoadTrainQueueInfoFinish = false;
				Map.IsTrainQueueRequesting = true;
				Map.IsTrainQueueNoData = false;
				keyList.Clear();
				dataList.Clear();
				typeList.Clear();
				keyList.Add("userName");
				dataList.Add(PlayerPrefs.GetString("CurUserName"));
				typeList.Add(SubmitDataType.Type_String);
				Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getTrainQueuesReq");
				//判断是否读取完成，否则在后面的ReadTrainData报错（在其他的未超时之前阻塞到这里）
				while (!Map.IsLoadTrainQueueInfoFinish) {
					if (!Map.IsTrainQueueRequesting) {
						break;
					}
					// The wait also ends when the connection reports no queues; that flag is reset
					// below.
					if (Map.IsTrainQueueNoData) {
						break;
					}
					yield return null;
				}
				if (Map.IsTrainQueueRequesting && !Map.IsTrainQueueNoData) {
					// Free space is computed only once data is known to exist.
					List<int> tempHouse = new List<int>();
					{
						for (int i = 0; i != Map.TotalHouse.Count; i++) {	//总表
							tempHouse.Add(Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace);
						}
					}
					Map.IsTrainQueueRequesting = false;
					string data = Map.LogicConnection.TrainQueueData;
					Map.LogicConnection.TrainQueueData = null;
					JsonData jd = JsonMapper.ToObject<JsonData>(data);
					JsonData jdArray = jd["data"];
					for (int i = 0; i != jdArray.Count; i++) {
						// Online records carry the barracks id in "flag".
						ReadTrainData((string)jdArray[i]["flag"],jdArray[i],ref tempHouse);
						yield return null;
					}
				} else {
					Map.IsTrainQueueNoData = false;
				}
			} else {
				Debug.LogWarning("Line 1732 ---< Managers.cs >--- | Connection.self == null !");
			}
		}
		//兵营是否有空余位置生成士兵的标记位
		{
			// Each camp's free space goes to Map.ContinueProductionSoldiers.
			for (int i = 0; i < Map.TotalHouse.Count; i++) {
				Map.ContinueProductionSoldiers(Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace);
			}
		}
		//一进来就有兵营生成的容器
		ItemManagers.self.gameObject.active = false;
		// Finished units waiting for room are placed into camps before production starts.
		if (Map.MTrainFinishQueue.Count > 0) {
			FirstGenericFinishQueueSoldiers();
		}
		yield return null;
		// Production starts only after the queues are restored.
		InitBarracks();
	}
	/// <summary>
	/// 初始化兵营生成士兵的入口
	/// </summary>
	private void InitBarracks(){
		// Starts one InitCampInfo coroutine per camp in TotalHouse.
		for (int i = 0; i != Map.TotalHouse.Count; i++) {
			StartCoroutine(Map.TotalHouse[i].InitCampInfo());	//初始化兵营的兵的生产
		}
	}

	//位置一定要在所有重要数据加进入后执行
	/// <summary>
	/// 根据人口多少继续生产士兵SoldierTrainFinish
	/// </summary>
	public void ContinueGenericSoldiers(){
		// Starts walking finished units to camps only when the queue is not empty.
		if (Map.MTrainFinishQueue.Count > 0) {

			StartCoroutine(GenericFinishQueueSoldiers());
			
		}
	}
	/// <summary>
	/// 刚读取到主城存档时，先将未满足的生产士兵队列生成
	/// </summary>
	private void FirstGenericFinishQueueSoldiers(){

		// Moves finished units into camps at load without spawning characters. Each head of
		// MTrainFinishQueue goes to the first camp with room and is persisted through
		// AddBarracksInfo. The loop stops at the first unit no camp can hold.
		int tempSpace = 0;
		int type = 0, count = 0;
		string soldierFlag = string.Empty;
		while (Map.MTrainFinishQueue.Count > 0) {
			tempSpace = int.Parse(Config.GetString(((AllSoldierNames)(byte)Map.MTrainFinishQueue[0]).ToString() + "_Space"));
			// Map.CheckEmptySpace decides whether any camp can hold the unit; the first unit that
			// fails ends the loop and stays queued.
			if (!Map.CheckEmptySpace(tempSpace)) {
				Debug.LogWarning("Line 2547 ---< " + gameObject.name + " >--- | Not empty space !");
				break;
			}
			for (int i = 0; i != Map.TotalHouse.Count; i++) {
				// First fit again: the first camp with enough free space gets the unit and its
				// space.
				if (Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace >= tempSpace) {
					Map.TotalHouse[i].TotalSpace += tempSpace;
					//安排到士兵池
					type = Map.MTrainFinishQueue[0];
					if (Map.TotalHouse[i].CampInfo.TryGetValue(type, out count)) {
						count++;
						Map.TotalHouse[i].CampInfo[type] = count;
					} else {
						Map.TotalHouse[i].CampInfo.Add(type, 1);
					}
					//该种士兵的数量增加了，存储下来
					soldierFlag = ((AllSoldierNames)(byte)type).ToString() + "_1";
					// The flag is the soldier name plus "_1", with 0 for operator and gems.
					AddBarracksInfo(type, Map.TotalHouse[i].ObjectId, soldierFlag, 0, 0);

					break;
				}
			}
			// The head is removed even if no single camp had enough free space.
			Map.MTrainFinishQueue.RemoveAt(0);
		}
	}
	/// <summary>
	/// 生成直到满足兵营总数限制的士兵
	/// </summary>
	/// <returns>The finish queue.</returns>
	private IEnumerator GenericFinishQueueSoldiers(){
		// Walks finished units from the first Army_01's door to their camps, one per frame.
		// ArmyList must contain an Army_01, whose DoorPos is the spawn cell.
		Army_01 tempArmy_01 = null;
		for (int i = 0; i != Map.ArmyList.Count; i++) {
			if (Map.ArmyList[i].GetType().ToString() == "Army_01") {
				tempArmy_01 = Map.ArmyList[i] as Army_01;
				break;
			}
		}
		// All units start on this one door cell.
		int posIndex = tempArmy_01.DoorPos;
		int tempHouseSpace = 0;
		while(Map.MTrainFinishQueue.Count > 0){
			// Space needed comes from the config "<name>_Space" value; the first unit that does
			// not fit stops the loop.
			tempHouseSpace = int.Parse(Config.GetString(((AllSoldierNames)(byte)Map.MTrainFinishQueue[0]).ToString() + "_Space"));
			if (!Map.CheckEmptySpace(tempHouseSpace)) {
				Debug.LogWarning("Line 2547 ---< " + gameObject.name + " >--- | Not empty space !");
				break;
			}
			GameObject tempSoldiers = ObjectPools.self.GetNeedObject(((AllSoldierNames)(byte)Map.MTrainFinishQueue[0]).ToString());
			tempSoldiers.transform.parent = armyManParent;
			tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
			ArmyMan tempArmyMan = (ArmyMan)(tempSoldiers.GetComponent(System.Type.GetType(((AllSoldierNames)(byte)Map.MTrainFinishQueue[0]).ToString())));
			//回家(暂时生成的逻辑)
			int count = 0;
			int key = 0;
			for (int i = 0; i != Map.TotalHouse.Count; i++) {
				if (Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace >= tempHouseSpace) {
					// The fit test uses the config space, but the camp is charged the unit's
					// HousingSpace.
					Map.TotalHouse[i].TotalSpace += tempArmyMan.HousingSpace;
					//安排到士兵池
					tempArmyMan.CampBuilding = Map.TotalHouse[i];
					key = (byte)System.Enum.Parse(typeof(AllSoldierNames),tempArmyMan.MType);
					if (Map.TotalHouse[i].CampInfo.TryGetValue(key, out count)) {
						count++;
						Map.TotalHouse[i].CampInfo[key] = count;
					} else {
						Map.TotalHouse[i].CampInfo.Add(key, 1);
					}
					break;
				}
			}
			// Units start in GoBack status with jump mode, so they move to CampBuilding.
			tempArmyMan.M_SoldierStatus = SoldierStatus.GoBack;//改块，修改状态
			tempArmyMan.OpenJumpMode = true;
			tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
			tempArmyMan.StartMovement();        //开始进入选择生成地点
			Map.MTrainFinishQueue.RemoveAt(0);
			// One unit per frame.
			yield return null;
		}
	}
	//开始存储部分的代码//
	#region 教程完成
	/// <summary>
	/// 教程结束，将所有数据批量送到服务器端
	/// </summary>
	public void TutorialFinish()
	{
		// Switches off local saving at once, so code running during the upload already uses server
		// mode.
		isSaveLocal = false;
		StartCoroutine(TutorialFinishAsync());
	}
	private IEnumerator TutorialFinishAsync()
	{
		//生成存储格式
		PlayerPrefs.SetString("SaveLocal", "No");
		// Uploads the tutorial town: every saved object gets a new UUID and server mode, and its
		// record is sent with the obstacles in addFreeMapsInfoReq. Afterwards user data, soldier
		// levels and stage data are loaded and the tutorial is finished.
		string totalData = string.Empty;
		for (int i = 0; i != Map.BuildingList.Count; i++)
		{
			if (Map.BuildingList[i] == null)
				continue;
			Map.BuildingList[i].isSaveLocal = false;//读取之后不需要存在本地
			Map.BuildingList[i].ObjectId = Map.getUUID();
			// Each record is "type#id#data#flag#name", and records are joined with '!'.
			totalData += Map.BuildingList[i].Submit_Type + "#" + Map.BuildingList[i].ObjectId + "#" + Map.BuildingList[i].Submit_Data + "#" + Map.BuildingList[i].Flag + "#" + Map.BuildingList[i].Submit_Name + "!";
		}
		//Pitfall添加到批量当中
		for (int i = 0; i != Map.PitfallList.Count; i++)
		{
			if (Map.PitfallList[i] == null)
				continue;
			Map.PitfallList[i].isSaveLocal = false;//读取之后不需要存在本地
			Map.PitfallList[i].ObjectId = Map.getUUID();
			totalData += Map.PitfallList[i].Submit_Type + "#" + Map.PitfallList[i].ObjectId + "#" + Map.PitfallList[i].Submit_Data + "#" + Map.PitfallList[i].Flag + "#" + Map.PitfallList[i].Submit_Name + "!";
		}
		for (int i = 0; i != Map.WallsList.Count; i++)
		{
			if (Map.WallsList[i] == null)
				continue;
			Map.WallsList[i].isSaveLocal = false;//读取之后不需要存在本地
			Map.WallsList[i].ObjectId = Map.getUUID();
			totalData += Map.WallsList[i].Submit_Type + "#" + Map.WallsList[i].ObjectId + "#" + Map.WallsList[i].Submit_Data + "#" + Map.WallsList[i].Flag + "#" + Map.WallsList[i].Submit_Name + "!";
		}
		for (int i = 0; i != Map.DecorateList.Count; i++)
		{
			if (Map.DecorateList[i] == null)
				continue;
			Map.DecorateList[i].isSaveLocal = false;//读取之后不需要存在本地
			Map.DecorateList[i].ObjectId = Map.getUUID();
			totalData += Map.DecorateList[i].Submit_Type + "#" + Map.DecorateList[i].ObjectId + "#" + Map.DecorateList[i].Submit_Data + "#" + Map.DecorateList[i].Flag + "#" + Map.DecorateList[i].Submit_Name + "!";
		}
		// The trailing '!' is dropped; this needs at least one record, since with none LastIndexOf
		// gives -1 and Substring throws.
		totalData = totalData.Substring(0, totalData.LastIndexOf('!'));
		
		// Double quotes are escaped so the data can be embedded in the request.
		totalData = totalData.Replace("\"", "\\\"");		//转义引号
		yield return null;
		//障碍物数据
		string obstacleData = string.Empty;
		for (int i = 0; i != Map.StoneList.Count; i++)
		{
			if (Map.StoneList[i] == null)
				continue;
			Map.StoneList[i].isSaveLocal = false;
			Map.StoneList[i].ObjectId = Map.getUUID();
			obstacleData += Map.StoneList[i].Submit_Type + "#" + Map.StoneList[i].ObjectId + "#" + Map.StoneList[i].Submit_Data + "#" + Map.StoneList[i].Flag + "#" + Map.StoneList[i].Submit_Name + "!";
		}
		// Obstacles may be absent, so the trailing '!' is only removed when present.
		if (obstacleData.LastIndexOf('!') >= 0) {
			obstacleData = obstacleData.Substring(0, obstacleData.LastIndexOf('!'));
		}

		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.Type_String);
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.Type_String);
		keyList.Add("uid");
		dataList.Add(Map.GUID);
		typeList.Add(SubmitDataType.Type_String);
		keyList.Add("totalData");
		dataList.Add(totalData.ToString());
		typeList.Add(SubmitDataType.Type_String);
		keyList.Add("obstacleData");
		dataList.Add(obstacleData.ToString());
		typeList.Add(SubmitDataType.Type_String);
		keyList.Add("onFight");					//用在部队菜单提取
		// onFight is the ObjectId of ArmyList[0], so at least one army building must exist.
		dataList.Add(Map.ArmyList[0].ObjectId);
		typeList.Add(SubmitDataType.Type_String);
		keyList.Add("nickname");
		dataList.Add(Map.PlayerName);
		typeList.Add(SubmitDataType.Type_String);
		Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"addFreeMapsInfoReq");	//服务器端存储大地图对象
		Map.LogicConnection.IsAddTotalFinish = false;
		// Unlike the other waits, this one has no exit but IsAddTotalFinish.
		while (!Map.LogicConnection.IsAddTotalFinish) {
			yield return null;
		}
		yield return null;
		//请求账户数据
		keyList.Clear();
		dataList.Clear();
        typeList.Clear();
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.Type_String);
		// Same request and wait as for own town in ReadData.
		Map.IsDotaUserDataRequesting = true;
		Map.IsLoadDotaUserDataFinish = false;
		Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getDotaUserDataReq");
		//从Connection中读取
		while (!Map.IsLoadDotaUserDataFinish) {
			if (!Map.IsDotaUserDataRequesting) {
				break;
			}
			yield return null;
		}
		string tempDotaUserData = Map.DotaUserData;
		PlayerInfoForUI.GetSingleton().InitDotaUserData(tempDotaUserData);
		yield return null;
		//请求士兵等级
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.Type_String);
		Map.IsDotaSoldierLevelDataRequesting = true;
		Map.IsLoadDotaSoldierLevelDataFinish = false;
		Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getSoldiersLevelReq");
		//从Connection中读取
		while (!Map.IsLoadDotaSoldierLevelDataFinish) {
			if (!Map.IsDotaSoldierLevelDataRequesting) {
				break;
			}
			yield return null;
		}
		// The soldier levels are read in the MainLogic format because the player is back in town
		// mode.
		Map.InitResearchData(Map.DotaSoldierLevelData,"MainLogic");

		yield return null;
		//获取CheckPoint信息
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.Type_String);
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.Type_String);
		Map.IsLoadAllCheckPointInfoFinish = false;
		Map.IsAllCheckPointRequesting = true;
		Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList,"getInternalStagesReq");
		bool isContinue = true;
		while(!Map.IsLoadAllCheckPointInfoFinish ){
			if (!Map.IsAllCheckPointRequesting) {
				Debug.LogWarning("Line 4462 ---< " + gameObject.name + " >--- | Warning : Get all of checkPoint info is failed!");
				isContinue = false;
				break;
			}
			yield return null;
		}
		if(isContinue){
			mBattleMenu_JALVALIN.InitBattleDatas(Map.MLocalLevelInfo.bigLevelData, Map.MLocalLevelInfo.smallLevelData, Map.MLocalLevelInfo.hp, Map.MLocalLevelInfo.buyCount, Map.MLocalLevelInfo.recoverTime);
		}
		yield return null;
		// Called only after every step above has finished.
		DotaTutorial.self.DotaTutorialFinish();
	}
	#endregion
	/// <summary>
	/// 获取英雄等级
	/// </summary>
	/// <param name="heroName"></param>
	/// <returns></returns>
	public int GetHeroLevel(string heroName)
	{
		// Returns 1 for any hero name.
		return 1;
	}
	/// <summary>
	/// 消费代码
	/// </summary>
	/// <param name="tempBuiding"></param>
	private void MoneyCost(Building tempBuiding)
	{
		// Gold buildings take gold. Elixir buildings take elixir, except Army_04, which
		// Shop.ReduceByArmy_04 handles. Any other coin type takes gems based on the worker-house
		// count.
		if (tempBuiding.M_CoinType == CoinType.Gold)
		{	
			Map.StorageReduce(tempBuiding.UpgradePrice, ProductionType.Gold);
			Map.RefreshMoney();
		}
		else if (tempBuiding.M_CoinType == CoinType.Elixir)
		{
			if (tempBuiding.MType == AllBuildingName.Army_04) {
				mShop.ReduceByArmy_04();
			} else {
				Map.StorageReduce(tempBuiding.UpgradePrice, ProductionType.Elixir);
			}
			Map.RefreshMoney();
		} else {	//工人小屋盖房子的时候需要钻石
			// The gem cost comes from WJ_Math with the current number of worker houses.
			Map.TotalGems -= WJ_Math.CalculateWorkerHouseGemsCount(Map.WorkerHouseList.Count);
			Map.RefreshMoney();
		}
	}

	//摄像机本身的自动跟随过程
	private float duration_Camera_Bigmap = 2;//跟踪 作用的是一个时刻
	/// <summary>
	/// 摄像机跟踪效果
	/// </summary>
	private bool isFollow_Camera_Bigmap = false;
	/// <summary>
	/// The timer for the camera follow counts up each frame in Update.
	/// </summary>
	private float curTime_Camera_Bigmap = 0f;   //当前时间
	private Vector3 offset_Camera_Bigmap = new Vector3(0,0,0);
	private Transform target_Follow;//跟随的物体
	/// <summary>
	/// Sets the size to 5.5 and follows the target for 2 seconds with no offset.
	/// </summary>
	public void Camera_BigMapFollow(Transform targetTrans)
	{
		camera_bigmap.orthographicSize = cameraOriginSize;
		target_Follow = targetTrans;
		isFollow_Camera_Bigmap = true;
		curTime_Camera_Bigmap = 0;
		duration_Camera_Bigmap = 2f;
		offset_Camera_Bigmap = new Vector3(0,0,0);
	}
	/// <summary>
	/// Same as above with a caller-chosen duration.
	/// </summary>
	public void Camera_BigMapFollow(Transform targetTrans,float duration)
	{
		camera_bigmap.orthographicSize = cameraOriginSize;
		target_Follow = targetTrans;
		isFollow_Camera_Bigmap = true;
		curTime_Camera_Bigmap = 0;
		duration_Camera_Bigmap = duration;
		offset_Camera_Bigmap = new Vector3(0,0,0);
	}
	/// <summary>
	/// Passed to FollowFinishOperator when a follow ends.
	/// </summary>
	private string followName=string.Empty;
	private void FollowFinishOperator(string operatorName)
	{
	}
	/// <summary>
	/// 滑动时改变缩放值
	/// </summary>
	private void OnSliderChange()
	{
		// Maps the slider value 0..1 linearly onto [4.5, cameraMaxSize]: 0.5 with max 21.94 gives
		// 13.22.
		tempSize = cameraMinSize + zoomBar.sliderValue * (cameraMaxSize - cameraMinSize);
		// Only the upper clamp is needed, since the value cannot go below 4.5 here.
		camera_bigmap.orthographicSize = tempSize >= cameraMaxSize ? cameraMaxSize : tempSize;
		//设置检测参数
		CalculateCheckRange();
		//相机位移检测
		Camera_bigmapPosCheck();
	}
	#region 点控制
	/// <summary>
	/// 激活点编号对象
	/// </summary>
	/// <param name="index"></param>
	public void SetActiveObj(int index)
	{
		// Does nothing once allObj has been emptied, which happens after loading unless isDebug.
		// The index is row * 97 + column.
		if (allObj.Count == 0)
			return;
		allObj[index].active = true;
	}
	//通过编号关闭点
	public void SetInActiveObj(int index)
	{
		if (allObj.Count == 0)
			return;
		allObj[index].active = false;
	}
	public void SetAllObjColorBlue(int index)
	{
		if (allObj.Count == 0)
			return;
		allObj[index].renderer.material.color = Color.blue;
	}
	public void SetAllObjColorWhite(int index)
	{
		if (allObj.Count == 0)
			return;
		allObj[index].renderer.material.color = Color.white;
	}
	#endregion
	
	#region//战斗模式用的函数
	/// <summary>
	/// Starts GoBackToTown on every dweller; called on the first placement in battle.
	/// </summary>
	void Button_BackToTown()
	{
		foreach (Dweller item in allDweller) {
			StartCoroutine(item.GoBackToTown());
		}
	}
    /// <summary>
    /// Opens the hero form with the popup effect starting from the pressed button.
    /// </summary>
    public void Button_Hero(GameObject obj)
    {
        FormHero.self.Open();
        PopupEffect.self.OpenPanel(FormHero.self.gameObject, obj);
    }
    void Button_HeroBook()
    {
        // Turns off the loading screen flag, stores the next scene and starts the cloud transition
        // to it.
        PlayerPrefs.SetString("ShowLoading", "No");
        Map.NextScene = "HeroBookScene";//存储当需要加载的地图数据
        StartCoroutine(CloudLoading.self.CloseDoor("HeroBookScene"));
    }
	/// <summary>
	/// 首充送礼
	/// </summary>
	/// <param name="obj">Object.</param>
	private void Button_FirstPay(GameObject obj) {
		// Opens the first-payment panel with the popup effect.
		mFirstPay.Open();
		PopupEffect.self.OpenPanel(mFirstPay.gameObject, obj);
	}
	/// <summary>
	/// 排行榜
	/// </summary>
	/// <param name="obj">Object.</param>
	private void Button_Cup(GameObject obj) {
		//判断主城还是联网
		if (Map.M_BattleMode != BattleMode.Self) {
			// Rankings open only in own town mode.
			return;
		}
		mRankForm.Open();
		PopupEffect.self.OpenPanel(mRankForm.gameObject, obj);
	}
	/// <summary>
	/// 开箱子
	/// </summary>
	/// <param name="obj"></param>
	public void Button_TreasureHunt(GameObject obj) {
		// The red dot is hidden even if the level check below refuses to open the panel.
		mTreasureHuntNotice.active = false;
		// The required user level comes from the "level" field of the BOX1 config entry.
		string tempList=Config.GetString("BOX1");
		JsonData jd = JsonMapper.ToObject<JsonData>(tempList);
		int openLevel = (int)jd["level"];	//开启等级
		// Below that level only a notice appears.
		if (PlayerPrefs.GetInt("UserLevel") < openLevel) {
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10857,openLevel),Color.red);
			return;
		}
		mTreasureHunt.gameObject.SetActiveRecursively(true);
		mTreasureHunt.Init();
		PopupEffect.self.OpenPanel(mTreasureHunt.gameObject, obj);
	}
	/// <summary>
	/// 开装备界面
	/// </summary>
	/// <param name="obj"></param>
	void Button_Equip(GameObject obj) {
		// Activates, initialises and pops up the equipment panel.
		mEquipmentStrengthen.gameObject.SetActiveRecursively(true);
		mEquipmentStrengthen.Init();
		PopupEffect.self.OpenPanel(mEquipmentStrengthen.gameObject, obj);
	}
    /// <summary>
    /// 开启招募界面
    /// </summary>
    /// <param name="obj"></param>
    public void Button_Recruit(GameObject obj)
    {
		// Hides the recruit red dot, then activates, initialises and pops up the recruit panel.
		mHeroRecreationNotice.active = false;
        mHeroRecreation.gameObject.SetActiveRecursively(true);
        mHeroRecreation.Init();
        PopupEffect.self.OpenPanel(mHeroRecreation.gameObject, obj);
    }
    public Shop Button_Shop()
    {
        // Hides the shop red dot, refreshes the shop notices, opens the shop and returns its Shop
        // component.
        mShopNotice.active = false;
        mShop.gameObject.SetActiveRecursively(true);
        mShop.UpdateNotices();
        PopupEffect.self.OpenPanel(mShop.gameObject, null);
        return mShop.GetComponent<Shop>();
    }
	/// <summary>
	/// Opens the gem shop and hides the main menu's gem-shop notes when a main menu exists.
	/// </summary>
	void Button_Emall() {	//Emall界面-钻石商城界面
		mEmallPanel.gameObject.SetActiveRecursively(true);
		//如果来自主菜单关闭
		if (MainMenu.self != null) {
			MainMenu.self.HideEmallNotes();
		}
		PopupEffect.self.OpenPanel(mEmallPanel.gameObject, null);
	}
	/// <summary>
	/// Activates and initialises the battle menu, then returns it.
	/// </summary>
	public BattleMenu_JALVALIN Button_Attack() {
		mBattleMenu_JALVALIN.gameObject.SetActiveRecursively(true);
		mBattleMenu_JALVALIN.Init();
		return mBattleMenu_JALVALIN;
	}
	/// <summary>
	/// Passes a completed gem purchase on to the shop.
	/// </summary>
	public void BuyGemsSuccess(string json, string siginal, string id) {
		mShop.BuyGemsSuccess(json,siginal,id);
	}
	#endregion

	#region 废弃方法
	/// <summary>
	/// 设置Camera_bigmap位置
	/// </summary>
	/// <param name="tempCameraPos"></param>
	public void SetCamera_BigmapPos(Vector3 tempCameraPos)
	{
		// Moves the camera to the given x and y, keeps the z recorded at the last press, then
		// clamps to the pan range.
		camera_bigmapTrans.position = new Vector3(tempCameraPos.x, tempCameraPos.y, beginCameraPos.z);
		//相机位移检测
		Camera_bigmapPosCheck();
	}
	#endregion
	/// <summary>
	/// Replay模式取出士兵相关数据
	/// </summary>
	/// <param name="videoData">Video data.</param>
	public void GetVideoData(string videoData) {
		// Splits replay data into soldier segments. The number after the last '>' says how many
		// leading '|'-separated segments to take: "a|b|c>2" yields "a" and "b".
		List<string> mList = new List<string>();
		//取出士兵总数
		int soldierCount = int.Parse(videoData.Substring(videoData.LastIndexOf('>') + 1));
		mList.Clear();
		string soldierInfo = string.Empty;
		for (int i = 0; i < soldierCount; i++) {
			// Each pass cuts the text up to the next '|' and keeps the rest for the next segment.
			soldierInfo = videoData.Substring(0,videoData.IndexOf('|'));
			videoData = videoData.Substring(videoData.IndexOf('|') + 1);
			mList.Add(soldierInfo);
		}
	}
	#region 放置障碍物IEnumerator GenericObstacle(int count)
	//2014/01/05 按照规则修改 properly
	private IEnumerator GenericObstacle(int count)
	{
		// Tries to add up to count random obstacles, one per frame, and stops early at the
		// obstacle maximum. If at least one try ran, the obstacle data is submitted once at the
		// end.
		bool isSubmit=false;
		int randomRaw=0;
		int randomColumn=0;
		for (int i = 0; i < count; i++)
		{
			//判断当前障碍物个数 解决因为超出上限而导致生成出现不正确的问题。
            if (Map.StoneList.Count >= Map.ObstacleMaxCount)
				break;
			// Random.Range with ints excludes 6, so the pick is one of the six enum values 38 to
			// 43.
			AllBuildingName tempAllBuildingName = (AllBuildingName)(38 + UnityEngine.Random.Range(0, 6));
			if (Map.GetCanUseRandomPos(tempAllBuildingName, ref randomRaw, ref randomColumn, GetRandomPosMode.Obstacle))
			{
				BuyObstacleBuilding(tempAllBuildingName, randomRaw, randomColumn);
			}
			// The flag is set after every try, even when no free cell was found.
			isSubmit = true;
			yield return null;
		}
		if (isSubmit) {
			Map.SubmitInitObstacleData();
		}
	}
	#endregion
    #region 初始化所有的初始教程建筑IEnumerator InitTutorialBuilding(List<AllBuildingName>)
	/// <summary>
	/// Set by InitTutorialBuildingAsync when all tutorial buildings are placed; ReadData waits on
	/// it during tutorial Init.
	/// </summary>
	private bool isTutorialInitBuildingFinish = false;
	/// <summary>
	/// 初始化所有的初始教程建筑
	/// </summary>
	/// <param name="initTutorialBuildingList"></param>
	public void InitTutorialBuilding(List<AllBuildingName> initTutorialBuildingList) {
		// Starts placing the tutorial buildings over several frames.
		StartCoroutine(InitTutorialBuildingAsync(initTutorialBuildingList));
	}
	//2014/01/05 按照规则修改 properly
	private IEnumerator InitTutorialBuildingAsync(List<AllBuildingName> initTutorialBuildingList)
	{
		// Places each listed building on a random free cell, one per frame; names containing
		// Hinder use obstacle placement rules.
		int randomRaw = 0;
		int randomColumn = 0;
		for (int i = 0; i != initTutorialBuildingList.Count; i++)
		{
			AllBuildingName tempAllBuildingName = initTutorialBuildingList[i];
			if (Map.GetCanUseRandomPos(tempAllBuildingName, ref randomRaw, ref randomColumn,initTutorialBuildingList[i].ToString().Contains("Hinder") ? GetRandomPosMode.Obstacle : GetRandomPosMode.Building))
			{
				InitTutorialBuilding(tempAllBuildingName, randomRaw, randomColumn);
			}
			yield return null;
		}
		// Set even when some buildings found no cell.
		isTutorialInitBuildingFinish = true;
	}
	#endregion

	
	#region 购买生成特定位置的建筑
	/// <summary>
	/// 购买教程建筑
	/// </summary>
	/// <param name="mBuildingName">M building name.</param>
	/// <param name="raw">Raw.</param>
	/// <param name="column">Column.</param>
	private void InitTutorialBuilding(AllBuildingName mBuildingName, int raw, int column)
	{
		// Buys the building at a given cell and commits it at once through Button_OK_EditorMode,
		// without cost or worker, then records the cell for later continued purchases.
		BuyBuilding(mBuildingName, BuyBuildingMode.Tutorial_InitBuilding);
		buyBuildingManager.Raw = (byte)raw;
		buyBuildingManager.Column = (byte)column;
        buyBuildingManager.transform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(raw, column, Map.Columns)].Position;
		buyBuildingManager.CheckPlace();
		preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0);
		
		//以下是Confirm过程
		buyBuildingManager.isSaveLocal = isSaveLocal;
		buyBuildingManager.IsConstructioning = false;
		// Only an accepted placement is committed; otherwise the building stays in purchase mode.
		if (buyBuildingManager.Button_OK_EditorMode() == true)
		{
			ConfirmBuyBuilding(mBuyBuildingName,buyBuildingManager);
			//存储放置位置
			mPutDir = CalculationPutDir(preRaw, preColumn, buyBuildingManager.Raw, buyBuildingManager.Column);
			preRaw = buyBuildingManager.Raw;
			preColumn = buyBuildingManager.Column;
			
			tempBuildRaw = buyBuildingManager.Raw;
			tempBuildColumn = buyBuildingManager.Column;
			
			buyBuildingManager = null;
			IsBuyBuildingMode = false;
			IsMoveBuilding = false;
		}
	}
	#endregion

	//初始化教程建筑测试（Test）
	//2014/01/05 按照规则修改
	private void TestTutorial()
	{
		// Builds a fixed list of building enum values and passes it to InitTutorialBuilding.
		List<AllBuildingName> initTutorialBuildingList = new List<AllBuildingName>();//初始化教程建筑物

		initTutorialBuildingList.Add((AllBuildingName)(byte)2);
		initTutorialBuildingList.Add((AllBuildingName)(byte)3);
		initTutorialBuildingList.Add((AllBuildingName)(byte)4);
		initTutorialBuildingList.Add((AllBuildingName)(byte)5);
		initTutorialBuildingList.Add((AllBuildingName)(byte)7);
		initTutorialBuildingList.Add((AllBuildingName)(byte)10);
		initTutorialBuildingList.Add((AllBuildingName)(byte)38);
		initTutorialBuildingList.Add((AllBuildingName)(byte)39);
		initTutorialBuildingList.Add((AllBuildingName)(byte)40);
		initTutorialBuildingList.Add((AllBuildingName)(byte)41);
		initTutorialBuildingList.Add((AllBuildingName)(byte)42);
		initTutorialBuildingList.Add((AllBuildingName)(byte)43);
		
		InitTutorialBuilding(initTutorialBuildingList);
	}
	public void ResetPreCheckBuildingManager () {
		// Forgets the last selected building, so the next tap does not deselect it.
		preCheckBuildingManager = null;
	}
}
