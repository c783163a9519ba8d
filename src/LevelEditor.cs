using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using LitJson;


/// <summary>
/// class that used to spawn all of the map's points and manage the buildings, dwellers and soldiers of the level editor.
/// </summary>
public class LevelEditor : MonoBehaviour
{
	private const byte raws = 97;				//map's row
	private const byte columns = 97;			//map's column
	private const byte borderWidth = 8;			//width of the border of map
	private const byte castleRaw = 57;			// raw of the map's castle
	private const byte castleColumn = 0;		// column of the map's castle
	private const float cellInterval = 0.5f;	//distance between two cells
	private const float cellIntervalSqt = 0.25f;//square of cell interval length
	
	private const float cameraShowMaxMetersX = 78f;//the max length of the width of the camera show map
	private const float cameraShowMaxMetersY = 51f;//the max length of the height of the camera show map 
	private const float cameraOriginSize = 8f;	//the init value of the camera's size
	private const float cameraMinSize = 4f;		//the min value of the camera's size
	private const float checkFactor = 0.5f;		//coefficient (System error compensation value)
	private const int buildingMoveFactor = 3;	//factor of building move
	
	private const float moveCheckFactor0 = 0.5f;//move check factor 0
	private const float moveCheckFactor1 = 1.5f;//move check factor 1

	private const string mapInfoPath = "/Resources/";
	private const string mapInfoFileName = "MapInfo";

	[HideInInspector]
	public static LevelEditor self;
	
	//all dweller manager
	[HideInInspector]
	public List<Dweller> allDweller = null;
	[HideInInspector]
	public List<ArmyMan> allEnemyArmyMan = null;
	
	public Language mLanguage;
	public AccountInfo mAccountInfo = null;

	//point object
	public GameObject point = null;
	//point parent object
	public GameObject pointParent = null;
	//box panel for Treasure
	public GameObject boxPanel = null;
	//parent of dweller
	public GameObject dwellerParent = null;
	//parent of enemy army man
	public GameObject enemyArmyManParent = null;
	//parent of soldiers
	public Transform armyManParent = null;
	//building parent
	public GameObject buildingParent = null;
	//camera for show big map
	public Camera camera_bigmap = null;
	//camera bigmap's size with zoom scale
	public UISlider zoomBar = null;
	
	//UI label for dweller's count
	public UILabel label_DwellerCount = null;
	//UI label for soldier's count
	public UILabel label_SoldierCount = null;
	
	//panle
	public GameObject dontTouch = null;
	public GameObject battleMenu = null;

	//store back scene name
	public string backScene = null;

	//all objects for points' script
	private List<GameObject> allObj = null;

	//true for is have a town
	public bool isHaveTown = false;

	//the max size of the camera
	private float cameraMaxSize;

	//the list of all points' postion for BIG WORLD
	private  List<Vector3> allPoints = null;

	//the list of all points' postion for SMALL WORLD
	private  List<Vector3> allPointsLocal = null;

	//the list of all points' tranform for BIG WORLD
	private List<Transform> allPointTransform = null;

	//temp postion for  point's (BIG WORLD) position
	private Vector3 tempPointPos = Vector3.zero;

	//base raw's position for points with the transform is down's left corner in editor
	private float origin_x;

	//base column's position for points with the transform is down's left corner in editor
	private float origin_y;

	//true is generate a new dweller
	private bool isGenericDweller = false;

	//time for check of generic times for each time
	private float curTime_genericDweller = 0;

	//wait time between two time generic dweller
	public float genericDwellerWaitTime = 1f;

	//max count of dwellers with the town
	public int maxDwellersCount = 10;

	//count for name of dweller
	private int dwellerCount = 0;

	//count of enemy army men
	private int enemyArmyManCount = 0;

	//the index of the last postion in all map's points
	private int lastPosIndex = 0;

	//time for check of time interval between two time enemy's soldiers generic
	private float curTime_genericArmyMan = 0;

	//wait time between enemy's soldiers
	public float duration_armyMan = 0.2f;

	public float waitDuration = 0.03f;

	//for temp enemy's army man's postion
	private Vector3 tempEnemyPos = Vector3.zero;

	//true is operator mode's time is current
	private bool isOperatorDelayTime = false;

	//duration of operator mode's time time
	public float duration_operatorDelayTime = 0.5f;

	//time for check of delay time for operator
	private float curTime_operatorDelayTime = 0f;

	//true is stop operator for bigmap
	public bool IsStopBigmapOperator { get; set; }

	//true is move a building
	public bool IsMoveBuilding { get; set; }

	//true is put the enemy's soldiers
	public bool IsSetEnemy { get; set; }

	//mouse's position while mouse down
	private Vector3 downMousePos = Vector3.zero;

	//the transform of a camera camera_bigmap
	private Transform camera_bigmapTrans = null;

	//original postion of main camera
	private Vector3 originCameraMainPos = Vector3.zero;

	//the differences between mouse's position and center
	private Vector3 pressOffset = Vector3.zero;
	
	//the temp mouse's postion
	private Vector3 tempMousePos = Vector3.zero;

	//mouse's position while press
	private Vector3 beginMousePos = Vector3.zero;

	//camera_bigmap's position while press
	private Vector3 beginCameraPos = Vector3.zero;

	private Vector3 preBeginMousePos = Vector3.zero;

	//motion range of camera_bigmap on x direction using for judge of camera's editor
	private float xRange = 0;

	//motion range of camera_bigmap on y direction using for judge of camera's editor
	private float yRange = 0;

	//the scale of camera_bigmap and main camera using for judge of camera's editor
	private float scaleRate = 0;

	//rate of the screen's width and height
	private float screenRate = 1.5f;

	//true is is press
	private bool isPress = false;

	//name of the nearest point
	private string pointName = string.Empty;
	private LevelEditor.CheckObj lastObj = new LevelEditor.CheckObj();
	private LevelEditor.CheckObj curObj = new LevelEditor.CheckObj();

	//true is the first soldier of the battle
	private bool isFirst = true;

	//if press 2 fingers to zoom in or out
	private bool isZoom = false;

	//temp size for judge of the camera's size
	private float tempCamera_bigMapSize = 0;

	//begin touch offset for zoom in or zoom out
	private float beginTouchOffset = 0;

	//cur touch offset for zoom in or zoom out
	private float curTouchOffset = 0;

	//temp postion of the camera_bigmap
	private Vector3 tempCamera_bigMapPos = Vector3.zero;

	//whether that the is playback
	private bool isCamera_bigmapPlayBack = false;

	//coefficient for camera_bigmap playback
	private float factor_camera_bigmap = 0;

	//whether need save map's info into the local device
	//if true save info localy,otherwise save to net
	private bool isSaveLocal = true;
	public bool IsSaveLocal { get { return isSaveLocal; } }

	//store back level file name
	public string nextSceneName = "Loading";

	//generated the map's point
	public bool isGenerateMapPoint = true;

	//temp ray for check ui
	private RaycastHit hitUI = new RaycastHit();
	//temp ray for check map
	private RaycastHit hitMap = new RaycastHit();
	//temp ray for check map
	private RaycastHit hitMapDown = new RaycastHit();

	//pre check building's manager
	private Building preCheckBuildingManager = null;
	//current check building's manager
	private Building checkBuildingManager = null;

	private Transform checkBuildingTrans = null;

	private GameObject curBulidingObj = null;
	public Building CheckBuildingManager { get { return checkBuildingManager; } }

	private bool isStep = false;

	//current buy's building 
	private Building buyBuildingManager = null;
	public Building BuyBuildingManager { get { return buyBuildingManager; } }

	//temp buy's building (is only for temp md)
	private Building tempBuyBuildingManager = null;

	//whether that current operator is buy a building 
	public bool IsBuyBuildingMode { get; set; }

	//index of the selected building
	public int SelectIndex { get; set; }

	//current buy building's name
	private AllBuildingName mBuyBuildingName;

	//buildRaw
	private byte buildRaw = 0x00;

	//buildLine
	private byte buildColumn = 0x00;

	//tempBuildRaw
	private byte tempBuildRaw = 0x00;

	//tempBuildLine
	private byte tempBuildColumn = 0x00;

	//level of the building to continue buy
	private int tempContinueBuyBuildingLevel = 1;

	//store last UI
	private string lastObj_UI = string.Empty;

	//store current UI
	private string curObj_UI = string.Empty;
	
	private Building tempBuildingManager = null;

	//current build building's directiong of move
	private BuildMoveDirection mBuildMoveDirection;

	//the number of the town
	private int index_town = 0;

	//the number of the defense
	private int index_Defense = 0;

	//the number of the army
	private int index_Army = 0;

	//the number of the decorate
	private int index_Decorate = 0;

	//the number of the stone
	private int index_Stone = 0;

	//the number of the wall
	private int index_Wall = 0;

	//the number of the resource
	private int index_Resource = 0;
	
	//the number of the pitfall
	private int index_Pitfall = 0;

	//the number of the worker house
	private int index_WorkerHouse = 0;
	
	private GameObject tempBuildingObj = null;

	//name of the building
	private string tempName = string.Empty;

	private string tempTag = string.Empty;
	
	//index for the build that check
	private int checkIndex = 0;

	//index for the build that check
	private int moveIndex = 0;
	//index of last move
	private int lastMoveIndex = 0;

	//press building's postion
	private Vector3 offsetPos = Vector3.zero;

	//press mouse's postion
	private Vector3 pressPos = Vector3.zero;
	
	private Vector3 tempPos = Vector3.zero;
	
	//store mouse's position
	private Vector3 preTempPos = Vector3.zero;

	//the range's size for ray check
	private float tempSize = 0f;

	//hidden objects of the pool
	private List<GameObject> tempList = null;

	//store soldiers
	private GameObject tempSoldiers = null;

	//buildign put directiong
	private BuildMoveDirection mPutDir;

	private byte preRaw = 0x00;

	private byte preColumn = 0x00;

	//shop panel
	public Shop mShop = null;

	//true is keep the map's points
	public bool isDebug = false;

	//true is battle mode
	public bool IsBattleMode = false;

	/// <summary>
	/// the barracks info
	/// </summary>
	#region
	//the original duration for Barracks' submit
	private int duration_Barracks = 2;
	
	//true is submmit
	private bool isSubmit_Barracks = false;
	
	//time for check of Barracks data submit
	private float curTime_Barracks = 0;
	
	//store submit info
	private List<SaveBarracksSubmitInfo> saveBarracksSubmitInfoList = new List<SaveBarracksSubmitInfo>();
	
	//the number of operator
	private int operator_Barracks = 0;
	
	//the number of needCostGems
	private int needCostGems_Barracks = 0;
	#endregion

	//submit data's keys, values and types
	protected List<string> keyList = new List<string>();
	protected List<string> dataList = new List<string>();
	protected List<SubmitDataType> typeList = new List<SubmitDataType>();

	/// <summary>
	/// the camera bigmap info
	/// </summary>
	#region
	//true is follow the target's position
	private bool isFollow_Camera_Bigmap = false;
	
	//follwing duration
	private float duration_Camera_Bigmap = 2f;
	
	//time for camera_Bigmap follow
	private float curTime_Camera_Bigmap = 0f;
	
	//need follow offset position
	private Vector3 offset_Camera_Bigmap = Vector3.zero;
	
	//need follw target position
	private string followName = string.Empty;
	private Transform target_Follow = null;
	#endregion

	/// <summary>
	/// all of the soldiers
	/// </summary>
	#region
	//all of the soldiers names
	[HideInInspector]
	public AllSoldierNames mAllSoldierNames;
	
	//true is soldiers' count is empty
	private bool[] mSoldiersCountIsEmpty = null;
	#endregion
	
	private static Dictionary<string, int> hk;

	void Awake()
	{
		// dontTouch blocks input while loading; ReadData hides it again once Map.IsLoadFinish is
		// set.
		dontTouch.active = true;
		isSaveLocal = true;
		mLanguage = Map.GetSystemLanuage(Map.IsAutoGetLanuage);
		self = this;
		allDweller = new List<Dweller>();
		allEnemyArmyMan = new List<ArmyMan>();
		allPointTransform = new List<Transform>();

		camera_bigmapTrans = camera_bigmap.transform;
		allPoints = new List<Vector3>();
		allPointsLocal = new List<Vector3>();

		allObj = new List<GameObject>();
		
		//generate all objs
		origin_x = -24f;
		origin_y = 24f;
		
		// Width to height ratio of the screen, used to fit the zoom limit to the 78 by 51 visible
		// map area.
		screenRate = Screen.width * 1f / Screen.height;
		// On screens wider than 78:51 the width limits the view, so the max half-height is 78 /
		// rate / 2. For example, a 16:9 screen (rate about 1.78) gives about 21.9. Narrower
		// screens are limited by height, giving 25.5.
		if (screenRate > (78f / 51))
		{
			cameraMaxSize = (78f / screenRate) / 2;
		}
		else
		{
			cameraMaxSize = 51f / 2;
		}

		camera_bigmap.orthographicSize = cameraOriginSize;

		zoomBar.gameObject.SetActiveRecursively(false);

		//init
		if (IsBattleMode)
		{
			// Twelve slots, indexed by (byte)AllSoldierNames in GenericSoldiers; this is only
			// allocated in battle mode, so those index reads depend on IsBattleMode.
			mSoldiersCountIsEmpty = new bool[12];
			for (int i = 0; i != mSoldiersCountIsEmpty.Length; i++) 
			{ mSoldiersCountIsEmpty[i] = false; }
		}
		
		//read all of the map's points
		StartCoroutine(ReadAllOfTheMapPointInfo());
	}

	void OnDisable()
	{
		ClearMapInfos();
	}

	void Update()
	{
		//camera_bigmap follow the target
		if (isFollow_Camera_Bigmap)
		{
			// The camera follows the target's XY each frame for duration_Camera_Bigmap seconds,
			// with z forced to 0, then FollowFinishOperator runs once.
			curTime_Camera_Bigmap += Time.deltaTime;
			camera_bigmapTrans.position = new Vector3(
				target_Follow.position.x + offset_Camera_Bigmap.x,
				target_Follow.position.y + offset_Camera_Bigmap.y, 0f);
			if (curTime_Camera_Bigmap >= duration_Camera_Bigmap)
			{
				isFollow_Camera_Bigmap = false;
				curTime_Camera_Bigmap = 0f;
				FollowFinishOperator(followName);
			}
		}

		// Everything below, including barracks submission and all touch handling, is skipped while
		// this flag is set; the follow above still runs.
		if (IsStopBigmapOperator)
		{ return; }

		BarracksInfoSubmit();

		//play back the camera's size after zoom in to the min size
		if (isCamera_bigmapPlayBack)
		{
			// The factor goes from 0 to 1 over half a second (deltaTime * 2), lerping the size
			// from cameraMinSize 4 back up to 5 after a pinch has reached the minimum.
			camera_bigmap.orthographicSize = cameraMinSize * (1f - factor_camera_bigmap) + 5f * factor_camera_bigmap;
			factor_camera_bigmap += Time.deltaTime * 2f;
			if (factor_camera_bigmap >= 0.999f)
			{ isCamera_bigmapPlayBack = false; }
		}

		// A press held on the map for duration_operatorDelayTime in battle mode turns on
		// continuous soldier placing, one soldier every duration_armyMan seconds.
		if (isOperatorDelayTime && Time.time > curTime_operatorDelayTime)
		{
			isOperatorDelayTime = false;
			IsSetEnemy = true;
		}

		if (IsSetEnemy && Time.time >= curTime_genericArmyMan)
		{
			curTime_genericArmyMan = Time.time + duration_armyMan;
			SetEnemyStartPos();
		}

		if (isGenericDweller && Time.time > curTime_genericDweller)
		{
			curTime_genericDweller = Time.time + genericDwellerWaitTime;
			// Checked on each tick rather than at the start, so generation stops once the list
			// reaches maxDwellersCount.
			if (allDweller.Count < maxDwellersCount)
				GenericDweller();
			else
				isGenericDweller = false;
		}

		//drag the camera_bigmap with one finger
		if (!IsSetEnemy && isPress && !IsMoveBuilding && Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hitUI, 100f))
				{
					if (hitUI.collider.name == "Map")
					{
						// Drag delta is measured in main-camera world units, then scaled by
						// scaleRate into bigmap units, and the bigmap moves the opposite way so
						// the map follows the finger.
						tempMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) - beginMousePos;
						CalculateCheckRange();
						camera_bigmapTrans.position = new Vector3(beginCameraPos.x - tempMousePos.x * scaleRate, beginCameraPos.y - tempMousePos.y * scaleRate, beginCameraPos.z);
						Camera_bigmapPosCheck();
					}
					else
					{
						// A drag that leaves the "Map" UI collider ends the pan until the next
						// touch begins.
						isPress = false;
					}
				}
			}
		}

		//zoom the camera_bigmap with two fingers
		if (Input.touchCount > 1)
		{
			if (isZoom)
			{
				curTouchOffset = Vector3.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position);
				// Zoom is the size at pinch start scaled by start distance over current distance;
				// spreading the fingers to twice the distance halves the size, zooming in. It is
				// then clamped to [cameraMinSize, cameraMaxSize].
				tempSize = tempCamera_bigMapSize * (beginTouchOffset / curTouchOffset);
				camera_bigmap.orthographicSize = tempSize = tempSize >= cameraMaxSize ? cameraMaxSize : tempSize;
				camera_bigmap.orthographicSize = tempSize = tempSize <= cameraMinSize ? cameraMinSize : tempSize;
				CalculateCheckRange();
				Camera_bigmapPosCheck();
			}
			else
			{
				// First multi-touch frame only records the baseline, and cancels any one-finger
				// pan so the two gestures do not combine.
				beginTouchOffset = Vector3.Distance(Input.GetTouch(1).position, Input.GetTouch(0).position);
				tempCamera_bigMapSize = camera_bigmap.orthographicSize;
				isZoom = true;
				isPress = false;
			}

			if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled ||
				Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled)
			{
				isZoom = false;
				// Exact equality works because the clamp above assigns cameraMinSize itself; a
				// pinch that ends at the minimum starts the spring back to 5.
				if (camera_bigmap.orthographicSize == cameraMinSize)
				{
					isCamera_bigmapPlayBack = true;
					factor_camera_bigmap = Time.deltaTime;
				}
			}
		}

		//touch down
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hitUI, 100f))
			{
				lastObj_UI = hitUI.collider.gameObject.name;
			}

			if (Physics.Raycast(camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position), out hitMap, 10000f))
			{
				if (hitMap.collider.tag == "building")
				{
					// Building colliders sit on a child, so the parent object is stored;
					// CheckHitMap uses the same parent rule so the down and up objects can match.
					lastObj.Obj = hitMap.collider.transform.parent.gameObject;
					// The camera position is stored on touch down and compared on touch up, so a
					// tap that panned the map more than checkFactor is not treated as a click.
					lastObj.position = camera_bigmap.transform.position;
					if (checkBuildingManager != null && hitMap.collider.name == checkBuildingManager.gameObject.name)
					{
						checkBuildingManager.IsCheck = true;
					}
				}
				else
				{
					lastObj.Obj = hitMap.collider.gameObject;
					lastObj.position = camera_bigmap.transform.position;

					//put the soldiers after the delay time in battle mode
					if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hitUI, 100f) &&
						hitUI.collider.gameObject.name == "Map" && IsBattleMode)
					{
						isOperatorDelayTime = true;
						curTime_operatorDelayTime = Time.time + duration_operatorDelayTime;
						downMousePos = Input.GetTouch(0).position;
					}
				}
			}
			Press();
		}

		//cancel putting the soldiers if the finger moves too far
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved && isOperatorDelayTime)
		{
			// Movement over 15 pixels before the hold delay ends cancels placing, so the touch is
			// treated as a pan.
			if (Vector3.Distance(downMousePos, Input.GetTouch(0).position) > 15f)
			{
				isOperatorDelayTime = false;
				IsSetEnemy = false;
			}
		}

		//touch up
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
		{
			isPress = false;
			if (isOperatorDelayTime)
			{
				isOperatorDelayTime = false;
				SetEnemyStartPos();
			}
			IsSetEnemy = false;

			if (!IsBattleMode)
			{
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hitUI, 100f))
				{
					if (hitUI.collider.name == "Map")
					{
						if (Physics.Raycast(camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position), out hitMap, 10000f))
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

		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && checkBuildingTrans)
		{
			pressPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
		}

		//move the building
		if (IsMoveBuilding && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hitUI, 100f) && hitUI.collider.name == "Map")
			{
				if (Physics.Raycast(camera_bigmap.ScreenPointToRay(Input.GetTouch(0).position), out hitMapDown, 10000f) &&
					hitMapDown.collider.tag != "button_ok" && hitMapDown.collider.tag != "button_cancel")
				{
					tempPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
					// Finger movement within 3 units of the last point drags the building; a
					// larger jump pans the camera instead.
					if (CompareMousePos(preTempPos, tempPos))
					{
						preTempPos = tempPos;
						// Snaps only when the finger lies within half a cell of a grid point and
						// that point differs from the last one, so the building does not move
						// again on the same cell.
						if (CalculateBuildingMovePos(tempPos, out moveIndex) && lastMoveIndex != moveIndex)
						{
							MoveBuilding(moveIndex);
							lastMoveIndex = moveIndex;
						}
					}
					else
					{
						if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hitUI, 100f))
						{
							if (hitUI.collider.name == "Map")
							{
								// This branch reads Input.mousePosition rather than the touch
								// position.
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

	//generic a dweller in the town
	private void GenericDweller()
	{
		GameObject tempDweller = ObjectPools.self.GetNeedObject("Dweller");
		tempDweller.transform.parent = dwellerParent.transform;
		// Pooled dwellers are parked far off-screen until their own script places them.
		tempDweller.transform.localPosition = Vector3.left * 10000f;
		// Post-increment: names run Dweller_0, Dweller_1 and so on, and the label then shows the
		// new count.
		tempDweller.name = "Dweller_" + dwellerCount++;

		Dweller dweller = tempDweller.GetComponent<Dweller>();
		allDweller.Add(dweller);

		label_DwellerCount.text = "Dweller's Count : " + dwellerCount.ToString();
	}

	//start to generic dwellers again
	private void ResetDweller()
	{
		if (allDweller.Count < maxDwellersCount)
		{
			isGenericDweller = true;
			curTime_genericDweller = Time.time + genericDwellerWaitTime;
		}
	}

	/// <summary>
	/// as soldiers' operator for Bigmap
	/// </summary>
	#region
	private void GenericSoldiers(AllSoldierNames mSoldiersName, int posIndex)
	{
		//the first soldier of the battle
		if (IsBattleMode && isFirst)
		{
			isFirst = false;
			
			//recall all of the town's dweller
			Button_BackToTown();
			
			if (Battle.self != null)
			    Battle.self.IsAttackTime = true;

			for (int i = 0; i < Map.WorkerHouseList.Count; i++) {
				(Map.WorkerHouseList[i] as WorkerHouse).GoBackToHouse();
			}
		}
		
		// Once a soldier type runs out, further taps do nothing for that type.
		if (mSoldiersCountIsEmpty[(byte)mSoldiersName])
		{ return; }
		
		//from object pools
		tempSoldiers = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());

		tempSoldiers.transform.parent = enemyArmyManParent.transform;
		tempSoldiers.name = mSoldiersName.ToString() + "_" + enemyArmyManCount++;
		tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;

		// Type.GetType with the enum name requires a component class named exactly like each
		// AllSoldierNames value.
		ArmyMan tempArmyMan = tempSoldiers.GetComponent(Type.GetType(mSoldiersName.ToString())) as ArmyMan;
		if (tempArmyMan.MType == "Soldiers_07")
			tempArmyMan.M_SoldierStatus = SoldierStatus.AddHeal;
		else
			tempArmyMan.M_SoldierStatus = SoldierStatus.Attack;
		tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);

		tempArmyMan.StartMovement();
		
		allEnemyArmyMan.Add(tempArmyMan);
		
		//check the this kind's soldier is hava or not
		if (IsBattleMode)
		{
			if (SoldierPanel.self == null)
			{
				UnityEngine.Debug.LogWarning("Line 827 ---< " + gameObject.name + " >--- | SoldierPanel.self == null!");
			}
			else
			{
				mSoldiersCountIsEmpty[(byte)mSoldiersName] = SoldierPanel.self.SetSoldiersCount();
			}
		}
		
		// The Layup effect is reused from the hidden pool when one is there, otherwise it comes
		// from the object pool.
		if (Map.HideObjPools.TryGetValue("Layup", out tempList) && tempList.Count > 0)
		{
			tempSoldiers = tempList[0];
			tempList.RemoveAt(0);
			
			tempSoldiers.SetActiveRecursively(true);
			tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
			
			Layup tempLayup = tempSoldiers.GetComponent<Layup>();
			tempLayup.IsPlay = true;
		}
		else
		{
			tempSoldiers = ObjectPools.self.GetNeedObject("Layup");
			tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
			tempSoldiers.GetComponent<Layup>().IsPlay = true;
		}
		label_SoldierCount.text = "Soldier's Count : " + enemyArmyManCount.ToString(); 
	}

	//True is acheck current touch if is in the map's grid
	private bool SetEnemyStartPos()
	{
		if (Input.touchCount > 0)
			tempEnemyPos = camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position);
		else
			tempEnemyPos = camera_bigmap.ScreenToWorldPoint(Input.mousePosition);
		
		// Index 0 doubles as "no last cell", so cell 0 is never fast-tracked here and always goes
		// through the full scan.
		if (lastPosIndex != 0)
		{
			// Checks the previous cell first, so continuous placing on the same spot skips the
			// linear scan over all cells.
			if ((new Vector3(Map.MapsInfos[lastPosIndex].Position.x, Map.MapsInfos[lastPosIndex].Position.y, 0) - tempEnemyPos).sqrMagnitude <= cellIntervalSqt)
			{
				if (Map.MapsInfos[lastPosIndex].M_PutSoldierState == PutSoldierState.Yes)
				{
					GenericSoldiers(mAllSoldierNames, lastPosIndex);
					return true;
				}
				else
				{
					if (BroadcastText.self != null)
						BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes14, Color.red);
				}
			}
		}
		
		for (int i = 0; i != Map.MapsInfos.Count; i++)
		{
			// cellIntervalSqt is 0.25, which means a touch counts for a cell within 0.5 units of
			// its centre. The scan stops at the first match, whether or not a soldier may be
			// placed there.
			if ((new Vector3(Map.MapsInfos[i].Position.x, Map.MapsInfos[i].Position.y, tempEnemyPos.z) - tempEnemyPos).sqrMagnitude <= cellIntervalSqt)
			{
				if (Map.MapsInfos[i].M_PutSoldierState == PutSoldierState.Yes)
				{
					GenericSoldiers(mAllSoldierNames, i);
					lastPosIndex = i;
					return true;
				}
				else
				{
					if (BroadcastText.self != null)
						BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes14, Color.red);
					
					// The first matching cell decides; neighbouring cells that are also in range
					// are not tried.
					break;
				}
			}
		}
		
		return false;
	}
	#endregion
	
	//true is the two positions are near
	private bool CompareMousePos(Vector3 prePos, Vector3 curPos)
	{
		if (Vector2.Distance(new Vector2(prePos.x, prePos.y), new Vector2(curPos.x, curPos.y)) <= 3f)
		{
			return true;
		}
		return false;
	}
	
	//buy a building:to show the edit memu
	public void BuyBuilding(AllBuildingName mBuildingName, int level)
	{
		// Both the no-name case and a second Town are rejected before anything is spawned.
		if (mBuildingName == AllBuildingName.Null)
		{
			UnityEngine.Debug.LogWarning("Line 1012 ---< Managers.cs >--- | Error : The buy building's name is not null !");
			return;
		}

		if (mBuildingName == AllBuildingName.Town && isHaveTown)
		{
			return;
		}

		//search empty space
		SearchEmptyPlace(out buildRaw, out buildColumn);

		InstantiateBuilding(mBuildingName);
		IsBuyBuildingMode = true;
		IsMoveBuilding = true;
		// The level must be set before InitData, which runs right after.
		buyBuildingManager.Level = (byte)level;
		tempContinueBuyBuildingLevel = (byte)level;
		buyBuildingManager.InitData();
		
		mBuyBuildingName = mBuildingName;

		// Names are prefix plus the current list count, and CheckBuildingForName later parses that
		// suffix as a list index. This only holds while list entries are never removed.
		if (mBuildingName == AllBuildingName.Defense_02)
		{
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
		else if (mBuildingName == AllBuildingName.WorkerHouse)
		{
			tempBuildingObj.name = "WorkerHouse_" + Map.WorkerHouseList.Count;
		}
		else if (mBuildingName.ToString().Contains("Defense"))
		{ 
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
			tempBuildingObj.name = "Stone_" + Map.StoneList.Count;			
			buyBuildingManager.IsObstacle = true; 
		}
		
		//init
		buyBuildingManager.Init(buildRaw, buildColumn, false);
		
		//the preTempPos
		preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0);
	}

	/// <summary>
	/// instantiate the building
	/// </summary>
	/// <param name="mBuildingName"></param>
	private void InstantiateBuilding(AllBuildingName mBuildingName)
	{
		// Only one buy can be in progress: a pending purchase is cancelled and any selected
		// building is deselected first.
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
		
		//instantiate
		tempBuildingObj = ObjectPools.self.GetNeedObject(mBuildingName.ToString());
		tempBuildingObj.transform.parent = buildingParent.transform;

		//init the private fiels
		checkBuildingTrans = tempBuildingObj.transform;

		//init
		Type tempScriptsName = Type.GetType(mBuildingName.ToString());
		// Requires a component class named exactly like the AllBuildingName value.
		buyBuildingManager = tempBuildingObj.GetComponent(tempScriptsName) as Building;

		//temp buildinManager
		tempBuildingManager = buyBuildingManager;
	}

	/// <summary>
	/// confirm building was buyed
	/// </summary>
	private void ConfirmBuyBuilding(AllBuildingName mBuildingName, Building buyBuildingManager)
	{
		if (mBuildingName == AllBuildingName.Defense_02)
		{
			Map.WallsList.Add(buyBuildingManager);
		}
		else
		{
			if (mBuildingName == AllBuildingName.Defense_06)
			{
				Map.PitfallList.Add(buyBuildingManager);
				buyBuildingManager.IsPitfall = true;
				
				DefenseBuilding db = buyBuildingManager as DefenseBuilding;
				// Defense buildings only defend in battle mode.
				db.IsDefense = IsBattleMode;
			}
			else if (mBuildingName == AllBuildingName.Town)
			{
				Map.TownList.Add(buyBuildingManager);
				Map.BuildingList.Add(buyBuildingManager);
			}
			else if (mBuildingName == AllBuildingName.WorkerHouse)
			{
				Map.WorkerHouseList.Add(buyBuildingManager);
				Map.BuildingList.Add(buyBuildingManager);
			}
			else if (mBuildingName == AllBuildingName.Army_03)
			{
				Map.ArmyList.Add(buyBuildingManager);
				Map.BuildingList.Add(buyBuildingManager);

				Map.TotalHouse.Add(buyBuildingManager as Army_03);
			}
			else if (mBuildingName == AllBuildingName.Army_04)
			{
				Map.ArmyList.Add(buyBuildingManager);
				Map.BuildingList.Add(buyBuildingManager);

				Map.TotalHeroFlagList.Add(buyBuildingManager as Army_04);
			}
			else if (mBuildingName.ToString().Contains("Defense"))
			{
				Map.DefenseBuildingList.Add(buyBuildingManager);
				Map.BuildingList.Add(buyBuildingManager);
				
				DefenseBuilding db = buyBuildingManager as DefenseBuilding;
				db.IsDefense = IsBattleMode;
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
				Map.StoneList.Add(buyBuildingManager);
				buyBuildingManager.IsObstacle = true;
			}	
		}
	}
	
	/// <summary>
	/// search empty place to buy
	/// </summary>
	/// <param name="raw"></param>
	/// <param name="column"></param>
	private void SearchEmptyPlace(out byte raw, out byte column)
	{
		raw = 45;
		column = 45;
		int index = 0;
		if (CalculateBuildingMovePos(camera_bigmapTrans.position, out index))
		{
			raw = Map.MapsInfos[index].Raw;
			column = Map.MapsInfos[index].Column;
		}
	}


	/// <summary>
	/// search empty space for country's new building
	/// </summary>
	/// <param name="raw"></param>
	/// <param name="column"></param>
	/// <param name="space"></param>
	/// <param name="offset"></param>
	/// <param name="mDir"></param>
	private void SearchEmptyPlace(ref byte raw, ref byte column, int space, int offset, BuildMoveDirection mDir)
	{
		byte tempRaw = raw;
		byte tempColumn = column;
		switch(mDir)
		{
			//place build on the top of the old
			case BuildMoveDirection.Top:
				// The casts to byte wrap on underflow; for example 3 - 8 becomes 251, so the
				// lower bound test is made on the int difference before the cast is used.
				tempRaw = (byte)(raw - space);
				if (raw - space >= (Map.BorderWidth + offset)
				    && ((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
				{
					raw = tempRaw;
					column = tempColumn;
					return;
				}
				break;
			//place build on the bottom of the old
			case (BuildMoveDirection.Bottom):
				tempRaw = (byte)(raw + space);
				if (tempRaw <= Map.Raws - 1 - Map.BorderWidth - offset
				    && ((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
				{
					raw = tempRaw;
					column = tempColumn;
					return;
				}
				break;
			//place build on the left of the old
			case BuildMoveDirection.Left:
				tempColumn = (byte)(column - space);
				if (column - space >= Map.BorderWidth + offset
				    && ((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
				{
					raw = tempRaw;
					column = tempColumn;
					return;
				}
				break;
			//place build on the right of the old
			case BuildMoveDirection.Right:
				tempColumn = (byte)(column + space);
				if (tempColumn <= Map.Columns - 1 - Map.BorderWidth - offset
				    && ((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
				{
					raw = tempRaw;
					column = tempColumn;
					return;
				}
				break;
		}

		//search the top, bottom, left and right of the old
		tempColumn = column;
		tempRaw = (byte)(raw - space);
		if (raw - space >= Map.BorderWidth + offset &&
			((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
		{
			raw = tempRaw;
			column = tempColumn;
			return;
		}

		tempRaw = (byte)(raw + space);
		if (tempRaw <= Map.Raws - 1 - Map.BorderWidth - offset &&
			((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
		{
			raw = tempRaw;
			column = tempColumn;
			return;
		}
		
		tempRaw = raw;
		tempColumn = (byte)(column - space);
		if (column - space >= Map.BorderWidth + offset &&
			((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
		{
			raw = tempRaw;
			column = tempColumn;
			return;
		}

		tempColumn = (byte)(column + space);
		if (tempColumn <= Map.Columns - 1 - Map.BorderWidth - offset &&
			((CellState)Map.MapsInfos[WJ_Math.CalculateIndex(tempRaw, tempColumn, Map.Columns)].M_CellState) == CellState.None)
		{
			raw = tempRaw;
			column = tempColumn;
		}
	}

	/// <summary>
	/// move status for building in edit menu
	/// </summary>
	private void MoveBuilding()
	{
		// The Top test is a separate if, so a diagonal step from it can be overridden by Right in
		// the else-chain below; the last match wins.
		if ((tempPos.x - pressPos.x) >= cellInterval && (tempPos.y - pressPos.y) >= cellInterval)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.Top;
		}
		if ((tempPos.x - pressPos.x) >= cellInterval && (tempPos.y - pressPos.y) <= -cellInterval)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.Right;
		}
		else if ((tempPos.x - pressPos.x) <= -cellInterval && (tempPos.y - pressPos.y) >= cellInterval)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.Left;
		}
		else if ((tempPos.x - pressPos.x) <= -cellInterval && (tempPos.y - pressPos.y) <= -cellInterval)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.Bottom;
		}
		else if ((tempPos.x - pressPos.x) >= moveCheckFactor1)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.RightTop;
		}
		else if ((tempPos.x - pressPos.x) <= -moveCheckFactor1)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.LeftBottom;
		}
		else if ((tempPos.y - pressPos.y) >= moveCheckFactor1)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.LeftTop;
		}
		else if ((tempPos.y - pressPos.y) <= -moveCheckFactor1)
		{
			pressPos = tempPos;
			isStep = true;
			mBuildMoveDirection = BuildMoveDirection.RightBottom;
		}
		
		// A step moves one cell in the grid: Top and Bottom change the row, Left and Right change
		// the column, and the diagonals change both.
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
	private void MoveBuilding(int index)
	{
		tempBuildingManager.Move(index);
	}
	
	private void Press()
	{
		if (Input.touchCount > 0)
			beginMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
		else
			beginMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		beginCameraPos = camera_bigmapTrans.position;
		
		isPress = true;
	}
	
	private void CalculateCheckRange()
	{
		// Ratio of bigmap to UI camera sizes; it converts a drag in UI space into bigmap space.
		scaleRate = camera_bigmap.orthographicSize / Camera.main.orthographicSize;
		
		// The size is clamped to at least 5 so the pan range is based on the post-spring size. The
		// half extents are subtracted from the map's half size; for example, size 8 on a 1.5
		// screen gives xRange = |39 - 12| = 27 and yRange = |25.5 - 8| = 17.5.
		tempSize = camera_bigmap.orthographicSize < 5f ? 5f : camera_bigmap.orthographicSize;
		xRange = Mathf.Abs(cameraShowMaxMetersX / 2 - tempSize * screenRate);
		yRange = Mathf.Abs(cameraShowMaxMetersY / 2 - tempSize);
	}

	//keep the camera_bigmap inside the check range
	private void Camera_bigmapPosCheck()
	{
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
	
	/// <summary>
	/// search the nearest position around the temp mouse postions 
	/// </summary>
	private bool CalculateBuildingMovePos(Vector3 tempMousePos, out int index)
	{
		//find the nearest position around the temp mouse postions 
		for (int i = 0; i != Map.MapsInfos.Count; i++)
		{
			// The first point within 0.5 units wins, not the nearest one, so the result depends on
			// list order when points lie close together.
			if ((new Vector2(Map.MapsInfos[i].Position.x, Map.MapsInfos[i].Position.y) - new Vector2(tempMousePos.x, tempMousePos.y)).sqrMagnitude < cellIntervalSqt)
			{
				index = i;
				return true;
			}
		}

		index = -1;
		return false;
	}
	
	private void CheckHitMap(RaycastHit hit)
	{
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
		
		//judge if the click operate is finish
		if (!IsBuyBuildingMode && CheckoutUpMessage(lastObj, curObj) && tempTag == "building")
		{
			tempName = hit.collider.name;
			// The number after the last '_' in the collider name is used as the index into the
			// matching Map list.
			checkIndex = int.Parse(tempName.Substring(tempName.LastIndexOf('_') + 1));

			SelectIndex = checkIndex;

			// This also sets checkBuildingManager as a side effect, which the next line reads.
			tempBuildingManager = CheckBuildingForName(tempName, checkIndex);
			checkBuildingTrans = checkBuildingManager.transform;
			
			// Tapping the selected building again deselects it.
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
				if (preCheckBuildingManager != null && checkBuildingManager != preCheckBuildingManager)
				{
					preCheckBuildingManager.IsCheck = false;
					preCheckBuildingManager.MoveFinish();
				}

				checkBuildingManager.IsCheck = true;
				checkBuildingManager.Select();
				LevelEditorMenu.self.ShowBuildingInfo(checkBuildingManager);

				checkBuildingManager.ResetLawns(true);
				checkBuildingManager.ResetRange();
				checkBuildingManager.CheckoutIsWall();
				checkBuildingManager.CheckPlace();
				
				curBulidingObj = checkBuildingManager.gameObject;
				preCheckBuildingManager = checkBuildingManager;
				
				preTempPos = (Input.touchCount > 0) ? camera_bigmap.ScreenToWorldPoint(Input.GetTouch(0).position) : camera_bigmap.ScreenToWorldPoint(Input.mousePosition);
			}
		}
		//is the mouse's up the ok button or the cancel button
		else if (CheckoutUpMessage(lastObj, curObj) && (tempTag == "button_ok" || tempTag == "button_cancel"))
		{
			// The ok and cancel buttons sit two levels under the building, so their grandparent's
			// name is the building name.
			tempName = hit.collider.transform.parent.parent.name;
			if (tempTag == "button_ok")
			{
				buyBuildingManager.isSaveLocal = isSaveLocal;
				buyBuildingManager.IsConstructioning = false;
				// Registration, the next-placement direction and the reset happen only when the
				// building accepts the spot.
				if (buyBuildingManager.Button_OK_EditorMode())
				{
					//init
					if (tempName.Contains("Town"))
					{ 
						isHaveTown = true;
					}
					
					//add to the bulidng list
					ConfirmBuyBuilding(mBuyBuildingName, buyBuildingManager);
					
					// The direction from the last placed to this placed building is reused to lay
					// out the next one in a line.
					mPutDir = CalculationPutDir(preRaw, preColumn, buyBuildingManager.Raw, buyBuildingManager.Column);
					preRaw = buyBuildingManager.Raw;
					preColumn = buyBuildingManager.Column;
					tempBuildRaw = buyBuildingManager.Raw;
					tempBuildColumn = buyBuildingManager.Column;
					
					//reset
					buyBuildingManager = null;
					IsBuyBuildingMode = false;
					IsMoveBuilding = false;

					//if buy defense_02,defense_06,decorate building
					if (mBuyBuildingName == AllBuildingName.Defense_02 || 
					    mBuyBuildingName == AllBuildingName.Defense_06 || 
					    mBuyBuildingName.ToString().Contains("Decorate") ||
					    mBuyBuildingName.ToString().Contains("Hinder"))
					{
						// Walls, pitfalls, decorations and obstacles chain straight into the next
						// purchase of the same kind.
						ContinueBuyBuilding(mBuyBuildingName);
					}
				}
			}
			else if (tempTag == "button_cancel")
			{
				buyBuildingManager.Button_Cancel();
				
				//reset
				buyBuildingManager = null;
				IsBuyBuildingMode = false;
				IsMoveBuilding = false;
			}
		}
		else
		{
			if (!IsBuyBuildingMode && CheckoutUpMessage(lastObj, curObj) && tempTag == "touchRange" && checkBuildingManager != null)
			{
				checkBuildingManager.IsCheck = false;
				checkBuildingManager.MoveFinish();
				checkBuildingManager = null;
				preCheckBuildingManager = null;
			}
		}
	}

	/// <summary>
	/// continue buy a building
	/// </summary>
	/// <param name="mBuildingName"></param>
	public void ContinueBuyBuilding(AllBuildingName mBuildingName)
	{
		int space = BuildingsDataSet.self.
			GetCurBuildingContinueBuyLawnRange(mBuildingName);
		
		BuyBuilding(mBuildingName, tempContinueBuyBuildingLevel);
		// Steps two lawn-ranges from the last placed building, keeping one range clear of the
		// border.
		SearchEmptyPlace(ref tempBuildRaw, ref tempBuildColumn, space * 2, space, mPutDir);
		buyBuildingManager.Raw = tempBuildRaw;
		buyBuildingManager.Column = tempBuildColumn;
		buyBuildingManager.transform.position = Map.MapsInfos[
			WJ_Math.CalculateIndex(tempBuildRaw, tempBuildColumn, Map.Columns)].Position;
		buyBuildingManager.CheckPlace();
		preTempPos = new Vector3(checkBuildingTrans.position.x, checkBuildingTrans.position.y, 0);
	}
	
	/// <summary>
	/// check building for name
	/// </summary>
	/// <param name="tempName">building's name</param>
	/// <param name="checkIndex">building's index with the list</param>
	/// <returns>return checkBuildingManager</returns>
	private Building CheckBuildingForName(string tempName, int checkIndex)
	{
		// The Contains order matters: "Wall" and "Stone" are tested before "Defense". Pitfalls are
		// named "Pitfall_" by BuyBuilding but "Defense_06"-style names could be caught by the
		// "Defense" branch first.
		if (tempName.Contains("Wall"))
		{ 
			checkBuildingManager = Map.WallsList[checkIndex]; 
		}
		else if (tempName.Contains("Stone"))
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
		// If no prefix matches, the previously selected building is returned unchanged.
		return checkBuildingManager;
	}

	//the tools buttons of the checked building
	private void CheckHitUI(RaycastHit hit)
	{
		curObj_UI = hit.collider.gameObject.name;
		if (CheckoutUpMessage(lastObj_UI, curObj_UI))
		{
			if (checkBuildingManager == null)
			{
				label_SoldierCount.text = "Line 1504 ---< Managers.cs >--- | checkBuildingManager == null";
				return;
			}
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
				case "Info":
					ToolsManagers.self.CheckBuilding = checkBuildingManager;
					checkBuildingManager.Button_Info();
					ToolsManagers.self.ShowInfosPanel();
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
			}
		}
	}
	
	//generate or read all of the map's points, then init the map
	private IEnumerator ReadAllOfTheMapPointInfo()
	{
		//init
		GameObject tempPoint = Instantiate(point) as GameObject;
		// A throwaway point instance is created before the first yield; in the generate branch it
		// is overwritten by the first grid point, so only that first instance stays outside
		// pointParent and allObj.
		yield return 2;
		
		if (isGenerateMapPoint)
		{
			int index = 0;
			// Outer loop walks grid rows downward (y falls by cellInterval per i), inner loop
			// walks columns rightward, so point index = i * columns + j. With 97 by 97 that is
			// 9409 points, named Point_0 to Point_9408.
			for (int i = 0; i != columns; i++)
			{
				for (int j = 0; j != raws; j++)
				{
					tempPoint = Instantiate(point) as GameObject;
					tempPoint.transform.parent = pointParent.transform;
					tempPoint.name = "Point_" + index++;

					tempPoint.transform.localScale = new Vector3(0.2f, 0.2f, 0);
					// origin_x and origin_y are set to -24 and 24 in Awake; 96 steps of 0.5 span
					// exactly 48 units, so the grid covers -24 to 24 on both axes before rotation.
					tempPoint.transform.position = new Vector3(origin_x + cellInterval * j, origin_y - cellInterval * i, 0f);
					
					allPointTransform.Add(tempPoint.transform);
					
					allObj.Add(tempPoint);

					// Yields every 500 points so spawning the 9409 points spreads over about 19
					// frames instead of stalling one frame.
					if (index % 500 == 0)
					{ yield return 1; }
				}
			}
			
			//rotate the points to the map's angle
			pointParent.transform.parent.transform.localEulerAngles = new Vector3(45f, 0f, 0f);
			pointParent.transform.localEulerAngles = new Vector3(0f, 0f, -45f);
			
			for (int i = 0; i != allPointTransform.Count; i++)
			{
				// Z becomes -(column + row) for index i, e.g. i = 98 gives column 1, row 1, z =
				// -2, so cells further down and right sit nearer the camera. This depends on raws
				// equal to columns, since i % columns and i / columns are used for both.
				tempPointPos = new Vector3(allPointTransform[i].position.x, allPointTransform[i].position.y, -(i % columns + i / columns));
				allPoints.Add(tempPointPos);
				// The local position is taken before the points are destroyed, so the local and
				// world lists stay index-aligned one to one.
				tempPointPos = allPointTransform[i].localPosition;
				allPointsLocal.Add(tempPointPos);
			}
			
			//destroy obj when all objects are generated
			if (!isDebug)
			{
				for (int i = 0; i != allObj.Count; i++)
				{
					Destroy(allObj[i]);
					allObj[i] = null;
					// Yields on i = 0, 500, 1000 and so on; the first yield happens right after
					// the first destroy.
					if (i % 500 == 0)
					{ yield return 1; }
				}
				allObj.Clear();
			}
		}
		else
		{
			// Only logs when the file is missing; Resources.Load below still runs and textAsset
			// would then be null.
			if (!File.Exists(Application.dataPath + "/Resources/" + mapInfoFileName + ".txt"))
			{
				UnityEngine.Debug.LogError("Line 350 ---< Managers.cs >--- | /Resources/MapInfo.txt is not Exists !");
			}
			
			TextAsset textAsset = Resources.Load(mapInfoFileName) as TextAsset;
			yield return 1;
			
			JsonData jd = JsonMapper.ToObject(textAsset.text);
			yield return 1;
			
			Resources.UnloadAsset(textAsset);
			textAsset = null;
			yield return 1;
			
			// Expects a top-level "Data" array whose entries hold X, Y, Z, LX, LY, LZ as strings,
			// the same shape SaveAllOfMapPointsInfo writes.
			JsonData jdArray = jd["Data"];
			
			for (int i = 0; i != jdArray.Count; i++)
			{
				Vector3 tempPos = new Vector3(
					float.Parse((string)jdArray[i]["X"]),
					float.Parse((string)jdArray[i]["Y"]),
					float.Parse((string)jdArray[i]["Z"]));
				allPoints.Add(tempPos);
				
				tempPos = new Vector3(
					float.Parse((string)jdArray[i]["LX"]),
					float.Parse((string)jdArray[i]["LY"]),
					float.Parse((string)jdArray[i]["LZ"]));
				allPointsLocal.Add(tempPos);
				
				if (i % 500 == 0)
				{ yield return 1; }
			}
		}

		Map.CastleRaw = castleRaw;
		Map.CastleColumn = castleColumn;
		
		// The literal 97, 97, 8 matches raws, columns and borderWidth; they have to change
		// together.
		Map.InitMapInfo(97, 97, 8, allPoints, allPointsLocal);
		
		yield return 1;
		
		// Building data is read only after Map.InitMapInfo, because placing a building indexes
		// Map.MapsInfos.
		StartCoroutine(ReadData());
	}
	
	/// <summary>
	/// when the mouse else is up the obj that make mouse down's obj
	/// </summary>
	/// <param name="lastObj"></param>
	/// <returns></returns>
	private bool CheckoutUpMessage(string lastObj, string curObj)
	{
		// Reassigning the parameters here only changes local copies; the caller's strings are not
		// cleared.
		if (lastObj != string.Empty && curObj != string.Empty && lastObj == curObj) 
		{
			lastObj = string.Empty;
			curObj = string.Empty;
			return true;
		}
		
		lastObj = string.Empty;
		curObj = string.Empty;
		return false;
	}

	/// <summary>
	/// when the mouse else is up the obj that make mouse down's obj
	/// </summary>
	/// <param name="lastObj"></param>
	/// <returns></returns>
	private bool CheckoutUpMessage(LevelEditor.CheckObj lastObj, LevelEditor.CheckObj curObj)
	{
		// Clears Obj on the shared CheckObj instances, so every down/up pair is evaluated once.
		if (lastObj.Obj == curObj.Obj && Vector3.Distance(lastObj.position, curObj.position) <= checkFactor)
		{
			lastObj.Obj = null;
			curObj.Obj = null;
			return true;
		}
		
		lastObj.Obj = null;
		curObj.Obj = null;
		return false;
	}
	
	/// <summary>
	/// check out up message with distance
	/// </summary>
	/// <param name="lastObj"></param>
	/// <param name="curObj"></param>
	/// <param name="distance"></param>
	/// <returns></returns>
	public bool CheckoutUpMessage(LevelEditor.CheckObj lastObj, LevelEditor.CheckObj curObj, float distance)
	{
		if (lastObj.Obj == curObj.Obj && Vector3.Distance(lastObj.position, curObj.position) <= distance)
		{
			lastObj.Obj = null;
			curObj.Obj = null;
			return true;
		}
		
		lastObj.Obj = null;
		curObj.Obj = null;
		return false;
	}
	
	//read map buildings's info
	private IEnumerator ReadData()
	{
		string line = string.Empty;
		index_town = 0;
		index_Defense = 0;
		index_Army = 0;
		index_Stone = 0;
		index_Wall = 0;
		index_Resource = 0;
		
		yield return 5;
		if (isSaveLocal)
		{
			string path = Application.dataPath;
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.Android)
			{
				path = Application.persistentDataPath;
			}
			
			string tempFileName = "/TempLevel.txt";
			using (StreamReader sr = File.OpenText(path + tempFileName))
			{
				int operation = 0;
				string lineHead = string.Empty;
				while ((line = sr.ReadLine()) != null)
				{
					if (line == string.Empty) { continue; }
					// A line is "<head>_...{json}". A "Hero" head goes to the hero loader, and
					// other lines are parsed as building JSON.
					lineHead = line.Substring(0, line.IndexOf('_'));
					line = line.Substring(line.IndexOf('{'));
					
					if (lineHead.Equals("Hero"))
					{
						Map.SetLocalLevelHeroInfo(line);
						continue;
					}
					
					LitJson.JsonData jd = LitJson.JsonMapper.ToObject(line);
					operation = (int)jd["operation"];
					// Records with operation 1 are skipped.
					if (operation == 1) { continue; }
					
					//string name, string data, int leftUpgradeTime, string objectId
					ReadData((string)jd["name"],
					         (string)jd["data"],
					         int.Parse((string)jd["leftUpgradeTime"]),
					         (string)jd["objectId"]);
					yield return 1;
				}
			}
		}
		
		yield return new WaitForSeconds(0.1f);
		ReadLocalLevelHeroInfo();
		
		yield return 1;
		Map.IsLoadFinish = true;
		dontTouch.active = false;
	}
	
	//generate one building
	private void ReadData(string name, string data, int leftUpgradeTime, string objectId)
	{
		// name is "<classname>,<scriptName>"; classname becomes the GameObject name prefix and
		// scriptName picks the pool object and component type.
		string classname = name.Substring(0, name.IndexOf(','));
		string scriptName = name.Substring(name.IndexOf(',') + 1);
		
		tempBuildingObj = ObjectPools.self.GetNeedObject(scriptName);
		tempBuildingObj.transform.parent = buildingParent.transform;
		buyBuildingManager = tempBuildingObj.GetComponent(Type.GetType(scriptName)) as Building;
		
		JsonData jd = JsonMapper.ToObject(data);
		
		buildRaw = byte.Parse((string)jd["Raw"]);
		buildColumn = byte.Parse((string)jd["Column"]);
		buyBuildingManager.Level = byte.Parse((string)jd["Level"]);
		
		buyBuildingManager.IsConstructionFinish = (bool)jd["IsFinish"];

		if (!IsBattleMode)
		{
			buyBuildingManager.IsUpgrade = (bool)jd["IsUpgrade"];
			// These types do not read IsConstructioning from the saved data.
			if (buyBuildingManager.MType != AllBuildingName.WorkerHouse &&
				buyBuildingManager.MType != AllBuildingName.Army_04 &&
				buyBuildingManager.MType != AllBuildingName.Defense_02 &&
				buyBuildingManager.MType != AllBuildingName.Defense_06 &&
				!buyBuildingManager.MType.ToString().Contains("Decorate") &&
				!buyBuildingManager.MType.ToString().Contains("Hinder"))
			{
				buyBuildingManager.IsConstructioning = (bool)jd["IsConstructioning"];
			}
		}
		
		buyBuildingManager.ObjectId = objectId;
		buyBuildingManager.isSaveLocal = isSaveLocal;
		buyBuildingManager.InitData();
		buyBuildingManager.AfterInitData(data);
		buyBuildingManager.LeftUpgradeTime = leftUpgradeTime;
		
		buyBuildingManager.IsStopWork = IsBattleMode;
		
		mBuyBuildingName = (AllBuildingName)
			System.Enum.Parse(typeof(AllBuildingName), scriptName);
		if (scriptName.Equals(AllBuildingName.Defense_02.ToString()))
		{
			tempBuildingObj.name = classname + index_Wall++;
		}
		else if (scriptName.Equals(AllBuildingName.Defense_06.ToString()))
		{
			tempBuildingObj.name = classname + index_Pitfall++;
			buyBuildingManager.IsPitfall = true;
		}
		else if (scriptName.Equals(AllBuildingName.Town.ToString()))
		{
			// The Town index is not incremented, so each town gets suffix 0, matching the
			// single-town rule.
			tempBuildingObj.name = classname + index_town;
		}
		else if (scriptName.Equals(AllBuildingName.WorkerHouse.ToString()))
		{
			tempBuildingObj.name = classname + index_WorkerHouse++;
		}
		else if (scriptName.Contains("Defense"))
		{
			tempBuildingObj.name = classname + index_Defense++;			
		}
		else if (scriptName.Contains("Army"))
		{
			tempBuildingObj.name = classname + index_Army++;
		}
		else if (scriptName.Contains("Resource"))
		{
			tempBuildingObj.name = classname + index_Resource++;
		}
		else if (scriptName.Contains("Decorate"))
		{
			tempBuildingObj.name = classname + index_Decorate++;
			buyBuildingManager.IsDecorate = true;
		}
		else if (scriptName.Contains("Hinder"))
		{
			tempBuildingObj.name = classname + index_Stone++;
			buyBuildingManager.IsObstacle = true;
		}

		// Init goes before Button_OK and list registration; the true argument marks a building
		// loaded from data rather than bought.
		buyBuildingManager.Init(buildRaw, buildColumn, true);
		buyBuildingManager.Button_OK(false);
		if (scriptName.Contains("Town"))
		{ 
			isHaveTown = true;
		}
		ConfirmBuyBuilding(mBuyBuildingName, buyBuildingManager);
		
		buyBuildingManager = null;
	}
	
	/// <summary>
	/// this function can analysis the barrack's info
	/// </summary>
	/// <returns></returns>
	private IEnumerator ReadBarracksData()
	{
		string path = Application.dataPath;
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android)
		{
			path = Application.persistentDataPath;
		}
		
		string line = string.Empty;
		int type = 0;
		int tempValue = 0;
		string objectId = string.Empty;
		Dictionary<int, int> soldiersInfo = new Dictionary<int, int>();
		
		#region
		if (isSaveLocal)
		{
			using (StreamReader sr = File.OpenText(path + "/Barracks.txt"))
			{
				while ((line = sr.ReadLine()) != null)
				{ 
					if (line == string.Empty) { continue; }
					
					LitJson.JsonData jd = LitJson.JsonMapper.ToObject(line);
					type = (int)jd["type"];
					objectId = (string)jd["objectId"];
					
					//judge if is battle mode
					if (IsBattleMode)
					{
						if (soldiersInfo.TryGetValue(type, out tempValue))
						{
							// Each local line counts as one soldier of that type.
							soldiersInfo[type] = ++tempValue;
						}
						else
						{
							soldiersInfo.Add(type, 1);
						}
					}
					else
					{
						for (int i = 0; i != Map.TotalHouse.Count; i++)
						{
							if (Map.TotalHouse[i].ObjectId == objectId)
							{
								if (Map.TotalHouse[i].CampInfo.TryGetValue(type, out tempValue))
								{
									Map.TotalHouse[i].CampInfo[type] = ++tempValue;
								}
								else
								{
									Map.TotalHouse[i].CampInfo.Add(type, 1);
								}
								
								break;
							}
						}
					}
				}
			}
		}
		else if (Map.LogicConnection != null)
		{
			Map.IsLoadBarracksInfoFinish = false;
			Map.IsBarracksRequesting = true;
			Map.IsBarracksNoSoldiers = false;

			keyList.Clear();
			dataList.Clear();
			typeList.Clear();
			keyList.Add("userName");
			dataList.Add(PlayerPrefs.GetString("CurUserName"));
			typeList.Add(SubmitDataType.String);
			keyList.Add("password");
			dataList.Add(PlayerPrefs.GetString("CurPassword"));
			typeList.Add(SubmitDataType.String);
			
			Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "barracksReq");
			// Waits frame by frame until the reply flag is set; a cleared request flag or a "no
			// soldiers" reply ends the wait early.
			while (!Map.IsLoadBarracksInfoFinish)
			{
				if (!Map.IsBarracksRequesting)
				{
					break;
				}
				if (Map.IsBarracksNoSoldiers)
				{
					break;
				}
				yield return 1;
			}
			if (Map.IsBarracksRequesting && !Map.IsBarracksNoSoldiers)
			{
				Map.IsBarracksRequesting = false;
				string data = Map.LogicConnection.BarracksInfoData;
				Map.LogicConnection.BarracksInfoData = null;
				
				LitJson.JsonData jd = LitJson.JsonMapper.ToObject(data);	
				LitJson.JsonData jdArray = jd["data"];
				
				int solidersCount = 0;
				for (int i = 0; i != jdArray.Count; i++)
				{
					type = (int)jdArray[i]["enumId"];
					solidersCount = (int)jdArray[i]["amount"];
					objectId = (string)jdArray[i]["armyObjectId"];
					
					if (IsBattleMode)
					{
						if (soldiersInfo.TryGetValue(type, out tempValue))
						{
							soldiersInfo[type] = tempValue + solidersCount;
						}
						else
						{
							soldiersInfo.Add(type, solidersCount);
						}
						
						if (Battle.self != null)
							Battle.self.SoldierInfo.Add(objectId + "_" + type, solidersCount);
					}
					else
					{
						for (int j = 0; j != Map.TotalHouse.Count; j++)
						{
							if (Map.TotalHouse[j].ObjectId == objectId)
							{
								if (Map.TotalHouse[j].CampInfo.TryGetValue(type, out tempValue))
								{
									Map.TotalHouse[j].CampInfo[type] = tempValue + solidersCount;
								}
								else
								{
									Map.TotalHouse[j].CampInfo.Add(type, solidersCount);
								}
								
								break;
							}
						}
					}
					yield return null;
				}
			}
			else
			{
				Map.IsBarracksNoSoldiers = false;
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("Line 2502 ---< Managers.cs >--- | Map.LogicConnection == null > < Connection.self == null !");
		}
		#endregion

		yield return 1;
	}

	private void ReadTrainData(string objectName, LitJson.JsonData jd, ref List<int> tempHouse)
	{
		//deduce time
		int deduceTime = (int)jd["finishTime"];
		
		LitJson.JsonData jdArray = jd["data"];
		// Server replies carry the queue as a JSON string that must be parsed a second time,
		// unless it is "null".
		if ((!isSaveLocal) && jdArray.ToString() != "null")
		{ jdArray = LitJson.JsonMapper.ToObject(jdArray.ToString()); }

		int tempTrainTime = 0;			//train time
		int tempCount = 0;				//total train count
		int tempSpace = 0;				//housing space
		int tempKey = 0;				//dictionary key
		List<TrainQueueInfo> trainQueueInfoList = new List<TrainQueueInfo>();

		string tempOperator = (string)jd["operator"];
		if (tempOperator == "Y")
		{
			//add trainQueue
			for (int i = 0; i < jdArray.Count; i++)
			{
				TrainQueueInfo tempInfo = new TrainQueueInfo();
				tempInfo.type = (int)jdArray[i]["type"];
				tempInfo.count = (int)jdArray[i]["count"];
				trainQueueInfoList.Add(tempInfo);
			}
		}
		
		List<int> tempTrainFinishQueue = new List<int>();
		string tempOperatorFinish = (string)jd["operator2"];
		if (tempOperatorFinish == "Y")
		{
			//add trainFinishQueue
			JsonData jdTrainFinishQueueArray = jd["finishData"];

			if ((!isSaveLocal) && jdTrainFinishQueueArray.ToString() != "null")
			{ jdTrainFinishQueueArray = LitJson.JsonMapper.ToObject(jdTrainFinishQueueArray.ToString()); }
			
			for (int trainFinishIndex = 0; trainFinishIndex != jdTrainFinishQueueArray.Count; trainFinishIndex++)
			{
				tempKey = (int)jdTrainFinishQueueArray[trainFinishIndex]["type"];	//soldier's type
				tempSpace = int.Parse(Config.GetString(((AllSoldierNames)tempKey).ToString() + "_Space")) ; //housing space
				
				// Finished soldiers go straight to the finish queue while camp space remains; the
				// rest stay with this train queue.
				if (CheckEmptySpace(ref tempHouse, tempSpace))
				{ Map.MTrainFinishQueue.Add(tempKey); }
				else
				{				
					tempTrainFinishQueue.Add((int)jdTrainFinishQueueArray[trainFinishIndex]["type"]);		
				}
				
			}
		}
		
		bool isBreak = false;
		int indexTrain = 0;	//train queue index

		//if nullify the trainqueue
		if ((tempOperator == "Y") && tempTrainFinishQueue.Count == 0)
		{
			//traverse TrainQueue
			for (int i = 0; i < trainQueueInfoList.Count; i++)
			{
				tempKey = trainQueueInfoList[i].type;	//soldier's type
				tempTrainTime = int.Parse(Config.GetString(((AllSoldierNames)tempKey).ToString() + "_TrainTime"));
				tempSpace =  int.Parse(Config.GetString(((AllSoldierNames)tempKey).ToString() + "_Space")); //housing space
				tempCount = trainQueueInfoList[i].count;
				
				//traverse train counts
				for (int j = 1; j <= tempCount; j++)
				{
					if (CheckEmptySpace(ref tempHouse, tempSpace))
					{
						if (deduceTime < tempTrainTime)
						{
							indexTrain = i;
							isBreak = true;
							break;
						}
						Map.MTrainFinishQueue.Add(tempKey);
						deduceTime -= tempTrainTime;
						trainQueueInfoList[i].count--;
					}
					else
					{
						indexTrain = i;
						isBreak = true;
						// When the camps fill, leftover time is capped just below one unit's train
						// time, so that unit is not counted as finished.
						deduceTime = (deduceTime <= tempTrainTime) ? deduceTime : tempTrainTime - 20;
						break;
					}
				}
				if (isBreak)
				{ break; }
			}
		}
	   
		GameObject tempTrainQueueObj = ObjectPools.self.GetNeedObject("TrainQueue");
		tempTrainQueueObj.name = objectName;
		TrainQueue tempTrainQueueManager = tempTrainQueueObj.GetComponent<TrainQueue>();
		
		Building tempBuilding = null;

		for (int i = 0; i != Map.ArmyList.Count; i++)
		{
			if (Map.ArmyList[i].ObjectId == objectName)
			{ tempBuilding = Map.ArmyList[i]; }
		}
		
		if (tempBuilding == null)
		{ 
			UnityEngine.Debug.LogWarning("Line 2838 ---< " + gameObject.name + " >--- | Warning : tempBuilding == null !");
			return; 
		}
		
		tempTrainQueueManager.MBuilding = tempBuilding as Army_01;
		
		Map.TrainQueueDictonary.Add(tempBuilding.ObjectId, tempTrainQueueManager);
		Map.TotalTrainQueue.Add(tempTrainQueueManager);
		
		int iTemp = 0;
		int tempType = 0;

		if (tempOperator == "Y")
		{
			// indexTrain stays 0 unless a break happened, so tempType is the first queue entry's
			// type in that case.
			tempType = trainQueueInfoList[indexTrain].type;
			//add soldier's count
			iTemp = 0;
			for (int m = 0; m < trainQueueInfoList.Count; m++)
			{
				if (trainQueueInfoList[m].count > 0)
				{
					List<int> tempInfo = new List<int>();
					
					tempTrainQueueManager.MTrainQueue.Add(tempInfo);
					tempTrainQueueManager.IsGenericSoldier = true;

					for (int n = 0; n < trainQueueInfoList[m].count; n++)
					{
						tempTrainQueueManager.MTrainQueue[iTemp].Add(trainQueueInfoList[m].type);
					}
					iTemp++;
				}
			}
		}
		//add train finish queue
		for (int i = 0; i < tempTrainFinishQueue.Count; i++)
		{
			tempTrainQueueManager.MTrainInfos.Add(tempTrainFinishQueue[i]);
		}
		
		// When there is no queue, tempType is 0, so soldier type 0's train time is read here.
		tempTrainTime = int.Parse(Config.GetString(((AllSoldierNames)tempType).ToString() + "_TrainTime"));
		if (tempTrainQueueManager.MTrainQueue.Count > 0)
		{
			// The remaining time for the current unit is its train time minus the time already
			// spent on it.
			tempTrainQueueManager.LeftTrainTime = tempTrainTime - deduceTime;
			tempTrainQueueManager.IsModeTwo = true;
			tempTrainQueueManager.SubmitData("trainFinishReq", "Managers.self.ReadTrainData()!");
			tempTrainQueueManager.SubmitData("endPauseTrainQueueReq", "Managers.self.ReadTrainData()!");
		}
		else
		{
			tempTrainQueueManager.SubmitData("startPauseTrainQueueReq", "Managers.self.ReadTrainData()!");
		}
		
		if (tempTrainQueueManager.MTrainInfos.Count > 0)
		{
			tempTrainQueueManager.IsStop = true;
		}

		tempTrainQueueManager.HideProgressBar(false);
	}
	
	//add the soldiers to the train finish queue
	private void SetMTrainFinishQueue(int type, int count)
	{
		for (int i = 0; i != count; i++)
		{ Map.MTrainFinishQueue.Add(type); }
	}
	
	/// <summary>
	/// modular check if there is space for the soldier
	/// </summary>
	/// <param name="tempHouse"></param>
	/// <param name="space"></param>
	/// <returns></returns>
	private bool CheckEmptySpace(ref List<int> tempHouse, int space)
	{
		for (int i = 0; i != tempHouse.Count; i++)
		{
			// First fit: space is taken from the first camp with enough room, and tempHouse is
			// drawn down in place across all queues being read.
			if (space <= tempHouse[i])
			{
				tempHouse[i] -= space;
				return true;
			}
		}
		return false;
	}
	
	//clear all map's info
	private void ClearMapInfos()
	{
		Map.Clear();
	}
	
	//show the account menu
	private void Button_Account()
	{
		mAccountInfo.ShowAccountMenu();
	}
	
	//save map's points
	private void SaveAllOfMapPointsInfo()
	{
		//Create Json
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);

		writer.WriteObjectStart();
		writer.WritePropertyName("Data");
		writer.WriteArrayStart();
		
		for (int i = 0; i != allPoints.Count; i++)
		{
			writer.WriteObjectStart();

			writer.WritePropertyName("X");
			// X and Y are written with three decimals; the other fields use the default float
			// text.
			writer.Write(allPoints[i].x.ToString("f3"));
			writer.WritePropertyName("Y");
			writer.Write(allPoints[i].y.ToString("f3"));
			writer.WritePropertyName("Z");
			writer.Write(allPoints[i].z.ToString());

			writer.WritePropertyName("LX");
			writer.Write(allPointsLocal[i].x.ToString());
			writer.WritePropertyName("LY");
			writer.Write(allPointsLocal[i].y.ToString());
			writer.WritePropertyName("LZ");
			writer.Write(allPointsLocal[i].z.ToString());

			writer.WriteObjectEnd();
		}
		
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
		
		using (StreamWriter outfile = new StreamWriter(Application.dataPath + mapInfoPath + mapInfoFileName + ".txt"))
		{
			outfile.Write(sb.ToString());
		}
		
		UnityEngine.Debug.LogWarning("Line 403 ---< Managers.cs >--- | Save all of the map point info finish !");
	}
	
	/// <summary>
	/// calculation dirction
	/// </summary>
	/// <param name="preRaw"></param>
	/// <param name="preColumn"></param>
	/// <param name="curRaw"></param>
	/// <param name="curColumn"></param>
	/// <returns></returns>
	private BuildMoveDirection CalculationPutDir(int preRaw, int preColumn, int curRaw, int curColumn)
	{
		short tempColumn = (short)(curColumn - preColumn);
		short tempRaw = (short)(curRaw - preRaw);
		
		if (tempColumn < 0 && tempRaw == 0)
		{ return BuildMoveDirection.Left; }
		if (tempColumn > 0 && tempRaw == 0)
		{ return BuildMoveDirection.Right; }
		if (tempColumn == 0 && tempRaw > 0)
		{ return BuildMoveDirection.Bottom; }
		if (tempColumn == 0 && tempRaw < 0)
		{ return BuildMoveDirection.Top; }
		// Diagonal moves and no moves both give Top.
		return BuildMoveDirection.Top;
	}
	
	//show the lawns and the line range of all buildings
	public void ShowLineRange()
	{
		//DefenseBuilding
		for (int i = 0; i != Map.DefenseBuildingList.Count; i++)
		{
			if (Map.DefenseBuildingList[i] != null && !Map.DefenseBuildingList[i].IsDestroy)
			{ Map.DefenseBuildingList[i].SetLawns(); }
		}
		//PitfallList
		for (int i = 0; i != Map.PitfallList.Count; i++)
		{
			if (Map.PitfallList[i] != null && !Map.PitfallList[i].IsDestroy)
			{ Map.PitfallList[i].SetLawns(); }
		}
		//ResourceBuildingList
		for (int i = 0; i != Map.ResourceBuildingList.Count; i++)
		{
			if (Map.ResourceBuildingList[i] != null && !Map.ResourceBuildingList[i].IsDestroy)
			{ Map.ResourceBuildingList[i].SetLawns(); }
		}
		//ArmyList
		for (int i = 0; i != Map.ArmyList.Count; i++)
		{
			if (Map.ArmyList[i] != null && !Map.ArmyList[i].IsDestroy)
			{ Map.ArmyList[i].SetLawns(); }
		}
		//TownList
		for (int i = 0; i != Map.TownList.Count; i++)
		{
			if (Map.TownList[i] != null && !Map.TownList[i].IsDestroy)
			{ Map.TownList[i].SetLawns(); }
		}
		//WallsList
		for (int i = 0; i != Map.WallsList.Count; i++)
		{
			if (Map.WallsList[i] != null && !Map.WallsList[i].IsDestroy)
			{ Map.WallsList[i].SetLawns(); }
		}
		//WorkerHouseList
		for (int i = 0; i != Map.WorkerHouseList.Count; i++)
		{
			if (Map.WorkerHouseList[i] != null && !Map.WorkerHouseList[i].IsDestroy)
			{ Map.WorkerHouseList[i].SetLawns(); }
		}
		if (LineRange.self != null)
		{ StartCoroutine(LineRange.self.ShowLineRange()); }
	}
	
	/// <summary>
	/// Add Barracks' Info
	/// </summary>
	/// <param name="index"></param>
	/// <param name="objectId"></param>
	/// <param name="flag"></param>
	/// <param name="operatorion"></param>
	/// <param name="needCostGems"></param>
	#region
	public void AddBarracksInfo(int index, string objectId, string flag, int operatorion, int needCostGems)
	{
		// Online changes are batched: each call restarts the two-second timer, so a quick run of
		// calls goes out as one request.
		if (!isSaveLocal)
		{
			SaveBarracksSubmitInfo saveBarracksSubmitInfo = new SaveBarracksSubmitInfo();
			saveBarracksSubmitInfo.index = index;
			saveBarracksSubmitInfo.objectId = objectId;
			saveBarracksSubmitInfo.flag = flag;
			saveBarracksSubmitInfoList.Add(saveBarracksSubmitInfo);
			
			operator_Barracks = operatorion;
			
			needCostGems_Barracks = needCostGems;
			
			isSubmit_Barracks = true;
			curTime_Barracks = 0;
			
			return;
		}
		
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		writer.WriteObjectStart();
		writer.WritePropertyName("type");
		writer.Write(index);
		writer.WritePropertyName("objectId");
		writer.Write(objectId);
		writer.WriteObjectEnd();
		
		string path = Application.dataPath;
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android)
		{
			path = Application.persistentDataPath;
		}

		using (StreamWriter outfile = new StreamWriter(path + "/Barracks.txt", true))
		{
			outfile.WriteLine(sb.ToString());
		}
	}
	
	private void BarracksInfoSubmit()
	{
		if (isSubmit_Barracks)
		{
			curTime_Barracks += Time.deltaTime;		
			if (curTime_Barracks >= duration_Barracks)
			{
				isSubmit_Barracks = false;
				curTime_Barracks = 0;

				keyList.Clear();
				dataList.Clear();
				typeList.Clear();
				keyList.Add("userName");
				dataList.Add(PlayerPrefs.GetString("CurUserName"));
				typeList.Add(SubmitDataType.String);
				keyList.Add("password");
				dataList.Add(PlayerPrefs.GetString("CurPassword"));
				typeList.Add(SubmitDataType.String);
				
				// A single change uses addSoldierReq. Several changes are grouped per
				// "objectId:type" key and sent as "objectId:type:count," entries in
				// addBatchSoldierReq, with the gem and operator values from the last call.
				if (saveBarracksSubmitInfoList.Count > 0 && saveBarracksSubmitInfoList.Count == 1)
				{					
					keyList.Add("enumId");
					dataList.Add(saveBarracksSubmitInfoList[0].index.ToString());
					typeList.Add(SubmitDataType.Int);
					keyList.Add("armyObjectId");
					dataList.Add(saveBarracksSubmitInfoList[0].objectId);
					typeList.Add(SubmitDataType.String);
					keyList.Add("flag");
					dataList.Add(saveBarracksSubmitInfoList[0].flag);
					typeList.Add(SubmitDataType.String);
					
					if (Map.LogicConnection != null)
					{
						Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "addSoldierReq");
					}
					else
					{
						UnityEngine.Debug.LogWarning("Line 3035 ---< " + gameObject.name + " >--- | Map.LogicConnection == null !");
					}
				}
				else
				{
					Dictionary<string, int> tempDict = new Dictionary<string, int>();
					SortByBarracksSubmitInfo(ref saveBarracksSubmitInfoList, ref tempDict);
					
					string updateSoldierObjects = string.Empty;
					foreach (string keyStr in tempDict.Keys)
					{
						updateSoldierObjects += keyStr + ":" + tempDict[keyStr] + ",";
					}
					
					keyList.Add("updateSoldierObjects");
					dataList.Add(updateSoldierObjects);
					typeList.Add(SubmitDataType.String);
					
					keyList.Add("gems");
					dataList.Add(needCostGems_Barracks.ToString());
					typeList.Add(SubmitDataType.Int);
					
					keyList.Add("operator");
					dataList.Add(operator_Barracks.ToString());
					typeList.Add(SubmitDataType.Int);
					
					if (Map.LogicConnection != null)
					{
						Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "addBatchSoldierReq");
					}
					else
					{
						UnityEngine.Debug.LogWarning("Line 3067 ---< " + gameObject.name + " >--- | Map.LogicConnection == null !");
					}
					
					tempDict.Clear();
				}
				
				saveBarracksSubmitInfoList.Clear();
			}
		}
	}
	#endregion
	
	private void SortByBarracksSubmitInfo(ref List<SaveBarracksSubmitInfo> inList, ref Dictionary<string, int> outDictionary)
	{
		string key = string.Empty;
		int tempCount = 0;
		for (int i = 0; i != inList.Count; i++)
		{
			key = inList[i].objectId + ":" + inList[i].index;
			if (outDictionary.TryGetValue(key, out tempCount))
			{
				//Add one
				outDictionary[key] = ++tempCount;
			}
			else
			{
				outDictionary.Add(key, 1);
			}
		}
	}

	/// <summary>
	/// check out buy building with "costType"
	/// </summary>
	/// <param name="cost"></param>
	/// <param name="needCost"></param>
	/// <param name="mCoinType"></param>
	/// <param name="needResourceNum"></param>
	/// <returns></returns>
	private bool CheckoutBuyBuildingCost(int cost, ref int needCost, CoinType mCoinType, ref int needResourceNum)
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
	/// to judge if the count of the buy building upper than the max count
	/// </summary>
	/// <param name="mBuildingName"></param>
	/// <returns></returns>
	private bool CheckoutBuyBuildingCount(AllBuildingName mBuildingName)
	{
		int buildingBuyCount = Map.GetBuildingCurrentCount(mBuildingName);
		int buidingMaxCount = Map.GetBuildingMaxCount(mBuildingName);
		
		if (buildingBuyCount < buidingMaxCount)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// this function can analysis the trainqueue's info
	/// </summary>
	/// <returns></returns>
	private IEnumerator ReadTrainSoldierData()
	{
		string line = string.Empty;
		yield return 1;
		if (isSaveLocal)
		{
			string path = Application.dataPath;
			
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
			    Application.platform == RuntimePlatform.Android)
			{
				path = Application.persistentDataPath;
			}

			string tempFileName = "/TrainQueue.txt";
			
			string headName = string.Empty;//headName = objectName
			LitJson.JsonData jdItem;
			using (StreamReader sr = File.OpenText(path + tempFileName))
			{
				List<int> tempHouse = new List<int>();
				for (int i = 0; i != Map.TotalHouse.Count; i++)
				{
					// Free space per camp is computed once and shared by every queue read below,
					// so earlier queues fill camps first.
					tempHouse.Add(Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace);
				}
				
				while ((line = sr.ReadLine()) != null)
				{
					if (line == string.Empty) { continue; }
					
					//object name
					headName = line.Substring(0, line.IndexOf('{'));
					line = line.Substring(line.IndexOf('{'));
					jdItem = JsonMapper.ToObject(line);
					
					ReadTrainData(headName, jdItem, ref tempHouse);
					yield return 1;
				}
			}
		}
		else if (Map.LogicConnection != null)
		{
			Map.IsLoadTrainQueueInfoFinish = false;
			Map.IsTrainQueueRequesting = true;
			Map.IsTrainQueueNoData = false;
			
			keyList.Clear();
			dataList.Clear();
			typeList.Clear();
			keyList.Add("userName");
			dataList.Add(PlayerPrefs.GetString("CurUserName"));
			typeList.Add(SubmitDataType.String);
			keyList.Add("password");
			dataList.Add(PlayerPrefs.GetString("CurPassword"));
			typeList.Add(SubmitDataType.String);
			
			//request data
			Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getTrainQueuesReq");
			
			//wait for the data
			while (!Map.IsLoadTrainQueueInfoFinish)
			{
				if (!Map.IsTrainQueueRequesting)
				{
					break;
				}
				if (Map.IsTrainQueueNoData)
				{
					break;
				}
				yield return 1;
			}
			if (Map.IsTrainQueueRequesting && !Map.IsTrainQueueNoData)
			{
				List<int> tempHouse = new List<int>();
				for (int j = 0; j != Map.TotalHouse.Count; j++)
				{
					tempHouse.Add(Map.TotalHouse[j].MaxTotalSpace - Map.TotalHouse[j].TotalSpace);
				}
				
				Map.IsTrainQueueRequesting = false;
				string data = Map.LogicConnection.TrainQueueData;
				Map.LogicConnection.TrainQueueData = null;
				
				LitJson.JsonData jd = LitJson.JsonMapper.ToObject(data);	
				LitJson.JsonData jdArray = jd["data"];

				for (int i = 0; i != jdArray.Count; i++)
				{
					//string objectName
					ReadTrainData((string)jdArray[i]["flag"], jdArray[i], ref tempHouse);
					yield return 1;
				}
			}
			else
			{
				Map.IsTrainQueueNoData = false;
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("Line 1732 ---< Managers.cs >--- | Connection.self == null !");
		}

		for (int i = 0; i < Map.TotalHouse.Count; i++)
		{
			Map.ContinueProductionSoldiers(Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace);
		}

		ItemManagers.self.gameObject.active = false;
		if (Map.MTrainFinishQueue.Count > 0)
		{
			FirstGenericFinishQueueSoldiers();
		}
		
		yield return 1;
		InitBarracks();
	}
	
	private void InitBarracks()
	{
		for (int i = 0; i != Map.TotalHouse.Count; i++)
		{
			StartCoroutine(Map.TotalHouse[i].InitCampInfo());
		}
	}
	
	/// <summary>
	/// generic finish queue.
	/// </summary>
	public void ContinueGenericSoldiers()
	{
		if (Map.MTrainFinishQueue.Count > 0)
		{
			StartCoroutine(GenericFinishQueueSoldiers());
		}
	}
	
	//put the finish queue's soldiers into the camps
	private void FirstGenericFinishQueueSoldiers()
	{
		int tempHouseSpace = 0;	//temp housing space
		int tempValue = 0;		//temp value
		int tempType = 0;		//the soldier's type
		string tempFlag = string.Empty;
		
		// Each queued soldier goes into the first camp with room, and the change is also written
		// out through AddBarracksInfo. The loop stops when no camp has space.
		while (Map.MTrainFinishQueue.Count > 0)	
		{
			tempHouseSpace = int.Parse(Config.GetString(((AllSoldierNames)Map.MTrainFinishQueue[0]).ToString() + "_Space"));	//calculate soldier's housing space
			
			//check if exsit the empty space for the train queue
			if (!Map.CheckEmptySpace(tempHouseSpace))
			{
				UnityEngine.Debug.LogWarning("Line 2547 ---< " + gameObject.name + " >--- | Not empty space !");
				break;
			}
			
			for (int i = 0; i != Map.TotalHouse.Count; i++)
			{
				if (Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace >= tempHouseSpace)
				{
					Map.TotalHouse[i].TotalSpace += tempHouseSpace;	

					tempType = Map.MTrainFinishQueue[0];
					if (Map.TotalHouse[i].CampInfo.TryGetValue(tempType, out tempValue))
					{
						tempValue++;
						Map.TotalHouse[i].CampInfo[tempType] = tempValue;
					}
					else
					{
						Map.TotalHouse[i].CampInfo.Add(tempType, 1);
					}

					tempFlag = ((AllSoldierNames)tempType).ToString() + "_1";
					AddBarracksInfo(tempType, Map.TotalHouse[i].ObjectId, tempFlag, 0, 0);
					
					break;
				}
			}
			
			Map.MTrainFinishQueue.RemoveAt(0);
		}
	}
	
	private IEnumerator GenericFinishQueueSoldiers()
	{
		//the position of the old soldiers being born
		Army_01 tempArmy_01 = null;
		for (int i = 0; i != Map.ArmyList.Count; i++)
		{
			if (Map.ArmyList[i].GetType().ToString() == "Army_01")
			{
				tempArmy_01 = Map.ArmyList[i] as Army_01;
				break;
			}
		}
		// This needs at least one Army_01; new soldiers appear at its door cell.
		int posIndex = tempArmy_01.DoorPos;
		
		//temp housing space
		int tempHouseSpace = 0;

		while (Map.MTrainFinishQueue.Count > 0)	
		{
			tempHouseSpace = int.Parse(Config.GetString(((AllSoldierNames)Map.MTrainFinishQueue[0]).ToString() + "_Space"));	//calculate soldier's housing space
			
			//check if exsit the empty space for the train queue
			if (!Map.CheckEmptySpace(tempHouseSpace))
			{
				UnityEngine.Debug.LogWarning("Line 2547 ---< " + gameObject.name + " >--- | Not empty space !");
				break;
			}
			
			//from object pools
			GameObject tempSoldiers = ObjectPools.self.GetNeedObject(((AllSoldierNames)Map.MTrainFinishQueue[0]).ToString());
			tempSoldiers.transform.parent = armyManParent;
			tempSoldiers.transform.position = Map.MapsInfos[posIndex].Position;
			
			ArmyMan tempArmyMan = tempSoldiers.GetComponent(Type.GetType(((AllSoldierNames)Map.MTrainFinishQueue[0]).ToString())) as ArmyMan;
			
			int tempValue = 0;
			int key = 0;	//soldier's type
			for (int i = 0; i != Map.TotalHouse.Count; i++)
			{
				if (Map.TotalHouse[i].MaxTotalSpace - Map.TotalHouse[i].TotalSpace >= tempHouseSpace)
				{
					Map.TotalHouse[i].TotalSpace += tempArmyMan.HousingSpace;	//add to the building's total housing space

					//TrainQueue for the soldier's related housing building
					tempArmyMan.CampBuilding = Map.TotalHouse[i];
				
					key = (byte)Enum.Parse(typeof(AllSoldierNames), tempArmyMan.MType);
					if (Map.TotalHouse[i].CampInfo.TryGetValue(key, out tempValue))
					{
						tempValue++;
						Map.TotalHouse[i].CampInfo[key] = tempValue;
					}
					else
					{
						Map.TotalHouse[i].CampInfo.Add(key, 1);
					}
				
					break;
				}
			}
			
			//GoBackSolider
			tempArmyMan.M_SoldierStatus = SoldierStatus.GoBack;
			tempArmyMan.OpenJumpMode = true;
			tempArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
			
			tempArmyMan.StartMovement();
			
			//remove from queue
			Map.MTrainFinishQueue.RemoveAt(0);
			
			yield return 1;
		}
	}
	
	//show can lost resource in the resource's building and save to store
	public void ShowCanLostTotalResources(ref int goldStorage, ref int elixirStorage)
	{
		goldStorage = 0;
		elixirStorage = 0;
		
		//resource building
		for (int i = 0; i < Map.ResourceBuildingList.Count; i++)
		{
			if (Map.ResourceBuildingList[i] == null) { continue;}
			
			ResourceBuilding _resource = Map.ResourceBuildingList[i] as ResourceBuilding;
			
			if (_resource.MType == AllBuildingName.Resource_01)
			{
				// Resource_01 and Resource_02 contribute half their storage, and Resource_03 and
				// Resource_04 a quarter, plus the full town storage.
				elixirStorage += (int)(_resource.Storage * 0.5f);
			}
			else if (_resource.MType == AllBuildingName.Resource_02)
			{
				goldStorage += (int)(_resource.Storage * 0.5f);
			}
			else if (_resource.MType == AllBuildingName.Resource_03)
			{
				elixirStorage += (int)(_resource.Storage * 0.25f);
			}
			else if (_resource.MType == AllBuildingName.Resource_04)
			{
				goldStorage += (int)(_resource.Storage * 0.25f);
			}
		}
		
		//town hall
		if (Map.TownList.Count > 0)
		{
			Town town = Map.TownList[0] as Town;
			goldStorage += town.GoldStorage;
			elixirStorage += town.ElixirStorage;
		}
	}

	//show total resource in the resource's building and the store
	public void ShowTotalResources(ref int goldStorage, ref int elixirStorage)
	{
		goldStorage = 0;
		elixirStorage = 0;
		
		//resource building
		for (int i = 0; i < Map.ResourceBuildingList.Count; i++)
		{
			if (Map.ResourceBuildingList[i] == null) { continue;}

			ResourceBuilding _resource = Map.ResourceBuildingList[i] as ResourceBuilding;
			
			if (_resource.MType == AllBuildingName.Resource_01)
			{
				elixirStorage = elixirStorage + _resource.Storage;
			}
			else if (_resource.MType == AllBuildingName.Resource_02)
			{
				goldStorage = goldStorage + _resource.Storage;
			}
			else if (_resource.MType == AllBuildingName.Resource_03)
			{
				elixirStorage = elixirStorage + _resource.Storage;
			}
			else if (_resource.MType == AllBuildingName.Resource_04)
			{
				goldStorage = goldStorage + _resource.Storage;
			}
		}
		
		//town hall
		if (Map.TownList.Count > 0)
		{
			Town town = Map.TownList[0] as Town;
			goldStorage = goldStorage + town.GoldStorage;
			elixirStorage = elixirStorage + town.ElixirStorage;
		}
	}
	
	/// <summary>
	/// check if the enenmy soldiers are all dead
	/// </summary>
	public bool CheckoutAllEnemyIsDead()
	{
		for (int i = 0; i != allEnemyArmyMan.Count; i++)
		{
			if (!allEnemyArmyMan[i].IsDead)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// money cost
	/// </summary>
	/// <param name="tempBuiding"></param>
	private void MoneyCost(Building tempBuiding)
	{
		if (tempBuiding.M_CoinType == CoinType.Gold)
		{
			Map.StorageReduce(tempBuiding.UpgradePrice, ProductionType.Gold);
			Map.RefreshMoney();
		}
		else if (tempBuiding.M_CoinType == CoinType.Elixir)
		{
			Map.StorageReduce(tempBuiding.UpgradePrice, ProductionType.Elixir);
			Map.RefreshMoney();
		}
		else
		{
			// The non-gold, non-elixir cost is in gems, based on the worker house count rather
			// than UpgradePrice.
			Map.TotalGems -= WJ_Math.CalculateWorkerHouseGemsCount(Map.WorkerHouseList.Count);
			Map.RefreshMoney();
		}
	}
	
	#region camera_bigmap's follow
	/// <summary>
	/// follow a target
	/// </summary>
	/// <param name="targetTrans"></param>
	public void Camera_BigMapFollow(Transform targetTrans)
	{
		camera_bigmap.orthographicSize = 8f;
		
		target_Follow = targetTrans;
		isFollow_Camera_Bigmap = true;
		curTime_Camera_Bigmap = 0;
		duration_Camera_Bigmap = 2f;
		offset_Camera_Bigmap = new Vector3(0, 0, 0);
	}
	
	/// <summary>
	/// follow a target
	/// </summary>
	/// <param name="targetTrans"></param>
	/// <param name="duration"></param>
	public void Camera_BigMapFollow(Transform targetTrans, float duration)
	{
		camera_bigmap.orthographicSize = 8f;
		
		target_Follow = targetTrans;
		isFollow_Camera_Bigmap = true;
		curTime_Camera_Bigmap = 0;
		duration_Camera_Bigmap = duration;
		offset_Camera_Bigmap = new Vector3(0, 0, 0);
	}
	
	//called when the camera_bigmap finish following
	public void FollowFinishOperator(string operatorName)
	{
		if (operatorName == "Hero")
		{
			Tutorial.self.IsTime_Tween = false;
			Tutorial.self.Num_Step = 0;
			Tutorial.self.Init();
		}
	}
	#endregion
	
	//show the shop
	public Shop Button_Shop()
	{
		mShop.gameObject.SetActiveRecursively(true);
		return mShop.GetComponent<Shop>();
	}
	private void Button_Treasure()
	{
		boxPanel.SetActiveRecursively(true);
	}
	
	//zoom the camera_bigmap with the slider
	private void OnSliderChange()
	{
		// The slider maps linearly from 0 to cameraMinSize and from 1 to cameraMaxSize.
		tempSize = cameraMinSize + zoomBar.sliderValue * (cameraMaxSize - cameraMinSize);
		camera_bigmap.orthographicSize = tempSize >= cameraMaxSize ? cameraMaxSize : tempSize;
		
		CalculateCheckRange();
		Camera_bigmapPosCheck();
	}
	
	/// <summary>
	/// the behavior for the point ->
	///		SetActiveObj
	///		SetInActiveObj
	///		SetAllObjColorBlue
	///		SetAllObjColorWhite
	/// </summary>
	public void SetActiveObj(int index)
	{
		// allObj is emptied after the points are built unless isDebug is set, so these calls do
		// nothing outside debug mode.
		if (allObj.Count == 0) { return; }
		allObj[index].active = true;
	}
	public void SetInActiveObj(int index)
	{
		if (allObj.Count == 0) { return; }
		allObj[index].active = false;
	}
	public void SetAllObjColorBlue(int index)
	{
		if (allObj.Count == 0) { return; }
		allObj[index].renderer.material.color = Color.blue;
	}
	public void SetAllObjColorWhite(int index)
	{
		if (allObj.Count == 0) { return; }
		allObj[index].renderer.material.color = Color.white;
	}
	
	//recall dweller to town
	private void Button_BackToTown()
	{
		foreach (Dweller dweller in allDweller)
		{
			StartCoroutine(dweller.GoBackToTown());
		}
	}
	
	//show the battle menu
	public void Button_Attack()
	{
		battleMenu.SetActiveRecursively(true);
	}
	
	//hide the building's info
	public void HideBuildingInfo()
	{
		LevelEditorMenu.self.HideBuildingInfo();
	}

	//read all of the hero's info from local to level editor
	private void ReadLocalLevelHeroInfo()
	{
		LevelEditorMenu.self.ReadLocalLevelHeroInfo(Map.LocalLevelHeroInfoList);
		Map.ResetLocalLevelHeroInfoList();
	}

	//store the soldier's info for one trainqueue
	private class TrainQueueInfo
	{
		public int type;
		public int count;
	}
	
	//store check's info
	public class CheckObj
	{
		public GameObject Obj;
		public Vector3 position;
	}
}
