/*
 * Manages one structure placed on the square cell grid in Map.MapsInfos and keeps that grid, its
 * pooled visuals and the saved record of the structure in step with each other. Init pulls the
 * image, lawn highlights, shadow, confirm button, move arrows, life bar and optional time bar from
 * the pools, then snaps Raw/Column to a legal centre and checks whether the footprint is free.
 * While a structure is dragged, Select, Move and MoveFinish run in that order: MoveFinish either
 * commits the new cells or rolls back to preRaw/preColumn. Upgrades, instant finishing and
 * cancelling share the IsUpgrade/IsConstructioning/IsConstructionFinish/LeftUpgradeTime flags and
 * end in SubmitData. SubmitData sends key/value/type lists over Map.LogicConnection or rewrites
 * this object's line in a local text file.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Base class for every placeable structure. MType is parsed from the runtime class name, so each
/// concrete subclass must be named exactly like an AllBuildingName member; per-type data comes from
/// the virtual hooks (InitData, ChildInit, SetMapInfoData, GetUpgradeTime, GetUpgradePrice,
/// GetTownLevelLimit and the Button_ handlers).
/// </summary>
public class Building : CObject
{
    #region Field

    private const short maxDepth = 500;
    public BuildingRange mBuildingRange;
    /// <summary>
    /// Assigned in Init from BuildingsDataSet for MType; its Area_n_n value picks the size number n
    /// (1..5) that LimitMovingPos, CheckoutRawAndColumn, CheckPlace and the lawn methods work with.
    /// </summary>
    public LawnRange mLawnRange;
    /// <summary>
    /// Written into the M_BuildingType of the cells this structure owns, by SetRange, MoveFinish
    /// and Button_OK.
    /// </summary>
    public BuildingType buildingType;
    /// <summary>
    /// Toolbar buttons shown by Select when LeftUpgradeTime is 0; InitData cuts this list and
    /// btnTypeList_afterUpgrade down to Info alone in View mode.
    /// </summary>
    public List<ButtonName> btnTypeList = new List<ButtonName>();
    /// <summary>
    /// Toolbar buttons used while a construction or upgrade timer is running (LeftUpgradeTime above
    /// 0), and by Button_Upgrade_Continue when the upgrade starts.
    /// </summary>
    public List<ButtonName> btnTypeList_afterUpgrade = new List<ButtonName>();
    /// <summary>
    /// The list Select chose last and passed to ToolsManagers.PlayInit.
    /// </summary>
    protected List<ButtonName> tempBtnTypeList;
    protected GameObject buildingImage;
    protected tk2dSpriteCollectionData buildingImageCollectionData;
    /// <summary>
    /// Confirm button pulled from ObjectPools in Init and hidden by Button_OK; OnDisable reads its
    /// active state to decide whether to unsubscribe from the time bar.
    /// </summary>
    private GameObject button;
    private BuildingButton mBuildingButton;
    private GameObject lifeObj;
    private Life lifeScript;
    /// <summary>
    /// Fill sprite of the life bar; EnemyAttacks sets its fillAmount to Life / MaxLife.
    /// </summary>
    private UIFilledSprite lifeBar;
    /// <summary>
    /// Name-and-level label created once on the first ShowNameAndLevel call, then only shown and
    /// hidden again.
    /// </summary>
    private GameObject mBuildingNameAndLevelInfo;
    protected GameObject timeObj;
    /// <summary>
    /// Stays null until InitTimeBar runs; OnEnable, GetLeftConstructTime and Button_FinishNow read
    /// it.
    /// </summary>
    protected TimeBar timeBar;
    /// <summary>
    /// Footprint highlight shown while the drop position is free; lawn_red replaces it when
    /// CheckPlace finds an occupied cell. Both come from GetGameObject, so they can be the same
    /// instances other structures use.
    /// </summary>
    protected GameObject lawn;
    protected GameObject lawn_red;
    /// <summary>
    /// Ground sprite under the structure; never created for Defense_02, Defense_06 or Hinder_07 to
    /// Hinder_12, so each use checks it for null.
    /// </summary>
    protected GameObject lawnImage;
    protected GameObject shadow;
    protected tk2dSprite shadowImage;
    /// <summary>
    /// Created by InitTimeBar together with the time bar, and hidden again when construction ends
    /// or is cancelled.
    /// </summary>
    protected GameObject fenceObj;
    /// <summary>
    /// Move-arrow group from GetGameObject; the four transforms below are re-read from its Arrow
    /// component each time it is shown.
    /// </summary>
    protected GameObject moveArrow;
    private Transform leftArrow;
    private Transform rightArrow;
    private Transform topArrow;
    private Transform bottomArrow;
    protected Transform mTransform;
    private Building mBuilding;
    private TweenPositionEx tweenPos;
    protected WJ_TweenColor tweenColor;
    protected UIButtonTween uiTween;
    /// <summary>
    /// Last committed centre cell. MoveFinish moves back here when the drop is invalid, and only
    /// submits a move when Raw/Column differ from it.
    /// </summary>
    private byte preRaw;
    private byte preColumn;
    /// <summary>
    /// Backing field for IsCheck; CancelConstruction writes it directly, which skips the side
    /// effects of the setter.
    /// </summary>
    protected bool isCheck;
    /// <summary>
    /// Makes sure Battle.RefreshDamage is reported only once per destruction.
    /// </summary>
    private bool isDead;
    /// <summary>
    /// Set when the broken animation starts; from then on EnemyAttacks returns true at once and
    /// ignores further damage.
    /// </summary>
    private bool isPlayBroken;
    /// <summary>
    /// Set by Button_OK after a purchase is saved, so the next MoveFinish does not send a second
    /// updateMapInfoDataReq for the same placement; MoveFinish clears it.
    /// </summary>
    private bool isBuy;
    /// <summary>
    /// Set by DestroyDelay and CancelConstructionInLevelEditor; MoveFinish returns at once when it
    /// is set.
    /// </summary>
    protected bool isDestroy;
    /// <summary>
    /// Buffer that holds the non-empty lines of the local map file while SubmitData rewrites it.
    /// </summary>
    private List<string> readLines = new List<string>();
    [HideInInspector]
    public bool isSaveLocal = true;
    private Transform arrow_TutorialTrans;
    /// <summary>
    /// Taken from mAnimation.scale in Init when the image has an animated sprite, otherwise it
    /// stays Vector3.one.
    /// </summary>
    protected Vector3 originScale = Vector3.one;

    /// <summary>
    /// Scratch list shared by every HideObjPools lookup in this class. PlayUpgradeAnim assigns it
    /// again after its wait, so any other lookup that runs in the meantime leaves a different list
    /// in it.
    /// </summary>
    protected List<GameObject> tempList;
    /// <summary>
    /// Filled by Map.GetOneSleepWorker in Button_Upgrade and read by Button_Upgrade_Continue for
    /// the worker house.
    /// </summary>
    protected WorkerInfo mWorkerInfo = new WorkerInfo();
    /// <summary>
    /// Per-type, per-image-level layout data (image, shadow, button, life bar, time bar and fence
    /// positions and sizes), loaded in Init for ImageLevel.
    /// </summary>
    protected BuildingDataItem mBuildingDataItem;
    protected tk2dSprite mBuildingImageSprite;
    protected tk2dAnimatedSprite mAnimation;
    protected HideLifeBarManagers mHideLifeBarManagers;
    /// <summary>
    /// keyList, dataList and typeList are parallel: entry i of each describes one request field.
    /// They are cleared and refilled for each request in SubmitData and Button_Upgrade_Continue,
    /// and created in Awake before any use.
    /// </summary>
    protected List<string> keyList;
    protected List<string> dataList;
    protected List<SubmitDataType> typeList;

    #endregion

    #region Properties

    public BuildingType M_BuildingType
    {
        get;
        set;
    }

    /// <summary>
    /// Enum.Parse throws ArgumentException when the runtime class name is not a member of
    /// AllBuildingName, so every property and method that reads MType depends on that naming rule.
    /// </summary>
    public AllBuildingName MType
    {
        get { return (AllBuildingName)Enum.Parse(typeof(AllBuildingName), GetType().ToString()); }
    }

    public byte Level
    {
        get;
        set;
    }

    public int ImageLevel
    {
        // Defense_02 uses one image per level. Every other type groups ten levels per image: Level
        // 1..10 gives 1, 11..20 gives 2, and Level 0 also gives 1 because (0 - 1) / 10 truncates
        // to 0 in integer division.
        get { return (MType == AllBuildingName.Defense_02) ? Level : (Level - 1) / 10 + 1; }
    }

    public int Life
    {
        get;
        set;
    }

    public int MaxLife
    {
        get;
        set;
    }

    public int UpgradePrice
    {
        get;
        set;
    }

    public int UpgradeTime
    {
        get;
        set;
    }

    /// <summary>
    /// Seconds of construction or upgrade still pending; 0 means none. Init derives
    /// IsConstructionFinish from it, ReduceTime keeps it in step with the time bar, and Select
    /// picks the toolbar list from it.
    /// </summary>
    public int LeftUpgradeTime
    {
        get;
        set;
    }

    public byte MaxLevel
    {
        get;
        set;
    }

    public byte Count
    {
        get;
        set;
    }

    public byte MaxCount
    {
        get;
        set;
    }

    public CoinType M_CoinType
    {
        get;
        set;
    }

    public bool IsExist
    {
        get;
        set;
    }

    public bool IsCanSet
    {
        get;
        set;
    }

    public bool IsUpgrade
    {
        get;
        set;
    }

    /// <summary>
    /// Setting this also drives the global drag flags. Managers.IsMoveBuilding becomes true only
    /// when checked, outside View mode and for types whose name has no "Hinder"; LevelEditor gets
    /// the plain flag and hides its info panel on every assignment.
    /// </summary>
    public bool IsCheck
    {
        get
        {
            return isCheck;
        }
        set
        {
            isCheck = value;

            if (Managers.self != null)
            {
                Managers.self.IsMoveBuilding = (isCheck && Map.M_BattleMode != BattleMode.View && !MType.ToString().Contains("Hinder")) ?
                    true :
                    false;
            }

            if (LevelEditor.self != null)
            {
                LevelEditor.self.IsMoveBuilding = isCheck ? true : false;
                LevelEditor.self.HideBuildingInfo();
            }
        }
    }

    public BuildingRange M_BuildingRange
    {
        get { return mBuildingRange; }
    }

    public LawnRange M_LawnRange
    {
        get { return mLawnRange; }
    }

    public bool IsWall
    {
        get;
        set;
    }

    public bool IsConstructionFinish
    {
        get;
        set;
    }

    public bool IsConstructioning
    {
        get;
        set;
    }

    public bool IsStopWork
    {
        get;
        set;
    }

    public bool IsDecorate
    {
        get;
        set;
    }

    public bool IsObstacle
    {
        get;
        set;
    }

    public bool IsPitfall
    {
        get;
        set;
    }

    public WorkerHouse M_WorkerHouse
    {
        get;
        set;
    }

    public int GetLeftConstructTime
    {
        // Reads the remaining time straight from the bar; gives 0 before InitTimeBar has run.
        get { return (timeBar != null) ? timeBar.LeftFillTime : 0; }
    }

    public string Flag
    {
        get
        {
            // Record key of the form type_level, for example Army_03 at level 4 gives "Army_03_4";
            // WorkerHouse and any type whose name contains "Hinder" use the bare type name.
            return (MType == AllBuildingName.WorkerHouse || MType.ToString().Contains("Hinder")) ? MType.ToString() : MType.ToString() + "_" + Level;
        }
    }

    public string Flag_Next
    {
        get
        {
            // Key for the level after the current one, for example "Army_03_5" at level 4. Only
            // WorkerHouse drops the suffix here, so Hinder types do get one.
            return (MType == AllBuildingName.WorkerHouse) ? MType.ToString() : MType.ToString() + "_" + (Level + 1);
        }
    }

    public string BattleLifeUID
    {
        get;
        set;
    }

    public bool IsDestroy
    {
        get
        {
            return isDestroy;
        }
    }

    public string Submit_Type
    {
        get
        {
            // Numeric code WJ_Math assigns to the type name, sent as text.
            int temp = (int)WJ_Math.CalculateServerNeedEnum(MType.ToString());
            return temp.ToString();
        }
    }

    public string Submit_Data
    {
        get
        {
            // The same JSON state object that SubmitData puts in its "data" field.
            StringBuilder tempSB = SetMapInfoData();
            return tempSB.ToString();
        }
    }

    public string Submit_Name
    {
        get
        {
            // Object-name prefix up to and including the first '_', then a comma and the class
            // name: "12_Army_03" gives "12_,Army_03". A name without '_' gives IndexOf -1, so the
            // prefix is empty and the result starts with the comma.
            return mTransform.name.Substring(0, mTransform.name.IndexOf('_') + 1) + "," + GetType().ToString();
        }
    }
    #endregion

    #region Monobehaviour Functions

    /// <summary>
    /// Caches the transform and creates the request lists before any Init, Move or SubmitData call
    /// uses them.
    /// </summary>
    private void Awake()
    {
        mTransform = base.transform;

        IsExist = true;

        keyList = new List<string>();
        dataList = new List<string>();
        typeList = new List<SubmitDataType>();
    }

    /// <summary>
    /// Subscribes the time bar events again when the object is re-enabled; on the first enable
    /// timeBar is still null, and InitTimeBar does its own subscribing.
    /// </summary>
    private void OnEnable()
    {
        if (timeBar != null)
        {
            timeBar.MReduceTime += ReduceTime;
            timeBar.Finish += ContructionFinish;
        }
    }

    private void OnDisable()
    {
        // Unsubscribes only when the placement is valid and the confirm button is already hidden;
        // in any other state the handlers stay attached.
        if (IsCanSet && button != null && !button.active)
        {
            if (timeBar != null)
            {
                timeBar.MReduceTime -= ReduceTime;
                timeBar.Finish -= ContructionFinish;
            }
        }
    }

    #endregion Monobehaviour Functions End

    #region Default Functions

    /// <summary>
    /// Returns the Config string for the current type_level key; the callers in this class discard
    /// the value and call it for its View-mode side effect and for subclass overrides.
    /// </summary>
    public virtual string InitData()
    {
        if (Map.M_BattleMode == BattleMode.View)
        {
            btnTypeList.Clear();
            btnTypeList.Add(ButtonName.Info);

            btnTypeList_afterUpgrade.Clear();
            btnTypeList_afterUpgrade.Add(ButtonName.Info);
        }

        return Config.GetString(MType.ToString() + "_" + Level);
    }

    /// <summary>
    /// Empty hook that subclasses can override to use the string InitData returned.
    /// </summary>
    public virtual void AfterInitData(string data)
    {

    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    protected virtual void UpgradeData()
    {

    }

    /// <summary>
    /// Empty hook that subclasses override to refresh localized text.
    /// </summary>
    public virtual void ChangeLanguageText()
    {

    }

    #endregion Default Functions End

    #region Init Functions

    /// <summary>
    /// Builds the structure in a fixed order. The lawn range and data item come first because every
    /// visual reads them; the visuals follow, then the timer, then ChildInit. Raw/Column are
    /// snapped, clamped and placed last, and CheckPlace needs mBuildingButton, which the button
    /// step assigns. isBuild is true when loading a saved structure, which may resume a timer.
    /// </summary>
    public virtual void Init(int raw, int column, bool isBuild)
    {
        mLawnRange = BuildingsDataSet.self.GetCurBuildingLawnRange(MType);
        // Walls are recognized only by the Defense_02 class name; IsWall then switches SetRange,
        // MoveFinish and EnemyAttacks to the wall variants.
        IsWall = GetType().ToString() == "Defense_02" ? true : false;
        // A structure loaded with LeftUpgradeTime 0 counts as finished, even if its saved
        // IsConstructioning flag is still true; the block at the end of Init handles that
        // combination.
        IsConstructionFinish = (LeftUpgradeTime == 0) ? true : false;
        mBuildingDataItem = BuildingsDataSet.self.GetTargetBuildingData(MType, ImageLevel);

        #region Image

        // Each type has its own pooled image prefab named "<MType>_image".
        buildingImage = ObjectPools.self.GetNeedObject(MType.ToString() + "_image");
        buildingImage.transform.parent = mTransform;
        buildingImage.transform.localPosition = Vector3.zero;
        BuildingImage buildingImageScript = buildingImage.GetComponent<BuildingImage>();
        // The second argument is true outside battle mode and false in it.
        buildingImageScript.Init(gameObject.name,
                                 Map.IsBattleMode ? false : true,
                                 mBuildingDataItem.buildingImagePos,
                                 mBuildingDataItem.buildingImageScale);
        mBuildingImageSprite = buildingImageScript.mSprite;
        mAnimation = buildingImageScript.mAnimSprite;
        if (mAnimation != null)
        {
            originScale = mAnimation.scale;
        }
        // Swaps in the sprite collection for ImageLevel; for the types listed there it returns
        // without changing the image.
        ReplaceBuildingImage();
        uiTween = buildingImageScript.uiTween;
        tweenColor = buildingImageScript.tweenColor;

        #endregion

        #region Lawn
        // GetGameObject returns the first cached object for the key without removing it, so every
        // structure with the same lawn range gets the same highlight instance, moved under
        // whichever structure asked last.
        lawn = GetGameObject(mLawnRange.ToString());
        lawn.transform.parent = mTransform;
        // Local z of 1 puts the highlight one unit behind the structure image.
        lawn.transform.localPosition = Vector3.forward;
        if (!lawn.active)
        {
            lawn.SetActiveRecursively(true);
        }

        lawn_red = GetGameObject(mLawnRange.ToString() + "_red");
        lawn_red.transform.parent = mTransform;
        lawn_red.transform.localPosition = Vector3.forward;
        if (!lawn_red.active)
        {
            lawn_red.SetActiveRecursively(true);
        }
        #endregion

        #region Lawn Image

        // The excluded types are never given a ground lawn image, so lawnImage stays null for
        // them.
        if (GetType().ToString() != "Defense_02" && GetType().ToString() != "Defense_06" &&
            GetType().ToString() != "Hinder_07" && GetType().ToString() != "Hinder_08" && GetType().ToString() != "Hinder_09" &&
            GetType().ToString() != "Hinder_10" && GetType().ToString() != "Hinder_11" && GetType().ToString() != "Hinder_12"
            )
        {
            lawnImage = ObjectPools.self.GetNeedObject("Lawn_" + mLawnRange.ToString());
            lawnImage.transform.parent = mTransform;
            // Local z 401 keeps the ground sprite well behind the structure.
            lawnImage.transform.localPosition = new Vector3(0, 0, 401);
            if (Map.M_BattleMode == BattleMode.Level)
            {
                LawnItem tempLawnItem = lawnImage.GetComponent<LawnItem>();
                // In Level mode the ground sprite is switched to a "_y" sprite whose digit is the
                // lawn range's numeric value plus one.
                tempLawnItem.sprite.spriteId = tempLawnItem.sprite.GetSpriteIdByName("caodi00" + ((byte)M_LawnRange + 1) + "_y");
            }
        }
        #endregion

        #region Shadow

        // Army_03 always uses the Area_2_2 shadow; every other type uses the shadow for its own
        // lawn range.
        shadow = ObjectPools.self.GetNeedObject("Shadow_" + ((MType == AllBuildingName.Army_03) ? "Area_2_2" : mLawnRange.ToString()));
        shadow.transform.parent = mTransform;
        shadow.transform.localPosition = Vector3.zero;
        shadowImage = shadow.transform.GetChild(0).GetComponent<tk2dSprite>();
        shadowImage.transform.localPosition = mBuildingDataItem.shadowPos;
        shadowImage.scale = mBuildingDataItem.shadowScale;

        #endregion

        #region Button

        button = ObjectPools.self.GetNeedObject("Button");
        button.transform.parent = mTransform;
        button.transform.localPosition = mBuildingDataItem.buttonPos;
        mBuildingButton = button.GetComponent<BuildingButton>();
        mBuildingButton.UnLock();
        // In the tutorial this places the guide arrow over the OK button of the new structure.
        ShowTutorialArrow("Button_OK");

        #endregion

        #region MoveArrow

        moveArrow = GetGameObject("MoveArrow");
        moveArrow.transform.parent = mTransform;
        if (!moveArrow.active)
        {
            moveArrow.SetActiveRecursively(true);
        }

        // Cached so that SetArrowPos can place the four arrows without looking up the component
        // again.
        leftArrow = moveArrow.GetComponent<Arrow>().left;
        rightArrow = moveArrow.GetComponent<Arrow>().right;
        topArrow = moveArrow.GetComponent<Arrow>().top;
        bottomArrow = moveArrow.GetComponent<Arrow>().bottom;

        #endregion

        #region Life

        // A separate life-bar prefab is used while in battle mode.
        string path = (Map.IsBattleMode) ? "Life_Enemy" : "Life";
        lifeObj = ObjectPools.self.GetNeedObject(path);
        lifeObj.transform.parent = mTransform;
        lifeObj.transform.localPosition = mBuildingDataItem.lifeBarPos;
        lifeObj.transform.localScale = mBuildingDataItem.lifeBarSize;
        lifeScript = lifeObj.GetComponent<Life>();
        lifeBar = lifeScript.lifeBar;
        // Hidden until EnemyAttacks shows it on the first hit; its world z is forced to -500 on
        // the next statement, matching the structure depth.
        lifeObj.SetActiveRecursively(false);
        lifeObj.transform.position = new Vector3(
            lifeBar.transform.position.x,
            lifeBar.transform.position.y,
            -500
        );
        #endregion

        #region Count Down

        // A timer is only set up when loading a saved structure whose work is unfinished; for an
        // upgrade, UpgradeTime is recomputed from GetUpgradeTime for the current level before the
        // bar reads it.
        if (isBuild)
        {
            if (!IsConstructionFinish)
            {
                if (IsUpgrade)
                {
                    UpgradeTime = GetUpgradeTime();
                }

                InitTimeBar();
            }
        }
        #endregion

        // Subclass setup runs after the shared visuals exist but before the grid position is set.
        ChildInit();

        mHideLifeBarManagers = gameObject.AddComponent<HideLifeBarManagers>();
        mHideLifeBarManagers.Target = lifeScript;

        // The ints are cut to bytes, so callers must pass values from 0 to 255.
        Raw = (byte)raw;
        Column = (byte)column;
        // preRaw/preColumn are taken before LimitMovingPos and CheckoutRawAndColumn snap the
        // centre, so if snapping changes it, the next valid MoveFinish sees a changed position and
        // submits it.
        preRaw = Raw;
        preColumn = Column;
        LimitMovingPos();
        CheckoutRawAndColumn();
        // The grid index comes from WJ_Math.CalculateIndex(Raw, Column, Map.Columns); x and y come
        // from that cell and z is fixed at -500.
        mTransform.position = new Vector3(Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].Position.x,
            Map.MapsInfos[(int)WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].Position.y,
            -500
        );

        // Arrows sit at the size number (1..5) plus one cell from the centre; SetArrowPos adds the
        // one.
        switch (M_LawnRange)
        {
            case LawnRange.Area_1_1:
                SetArrowPos(1);
                break;
            case LawnRange.Area_2_2:
                SetArrowPos(2);
                break;
            case LawnRange.Area_3_3:
                SetArrowPos(3);
                break;
            case LawnRange.Area_4_4:
                SetArrowPos(4);
                break;
            case LawnRange.Area_5_5:
                SetArrowPos(5);
                break;
        }

        CheckPlace();

        #region Upgrad/Construction Finish While Launch Game
        // Handles work that ran out while the game was closed: IsConstructioning is still saved as
        // true but LeftUpgradeTime is 0. An upgrade raises Level, reloads data and reports
        // upgradeDoneMapInfoReq; a plain construction reports upgradeDoneMapInfoReq at once and
        // skips the level change and InitData.
        if (IsConstructioning && IsConstructionFinish)
        {
            StartCoroutine(PlayUpgradeAnim());

            if (M_WorkerHouse != null)
            {
                M_WorkerHouse.StopWork();
            }

            IsConstructionFinish = true;
            IsConstructioning = false;

            bool isContinue = true;
            if (IsUpgrade)
            {
                ++Level;
            }
            else
            {
                SubmitData("upgradeDoneMapInfoReq", "Init() | IsUpgrade == false !");

                isContinue = false;
            }

            if (isContinue)
            {
                InitData();

                LeftUpgradeTime = 0;
                IsConstructionFinish = true;
                if (IsUpgrade)
                {
                    IsUpgrade = false;

                    SubmitData("upgradeDoneMapInfoReq", "Init() | IsUpgrade == true !");
                }
            }
        }
        #endregion
    }

    protected virtual void ChildInit()
    {

    }

    /// <summary>
    /// Returns the first cached object for key, leaving it in the list; on a miss it fetches one
    /// from ObjectPools and caches it, so later calls with the same key return that same object.
    /// </summary>
    protected GameObject GetGameObject(string key)
    {
        if (Map.HideObjPools.TryGetValue(key, out tempList) && tempList.Count > 0)
        {
            // Get First Element
            return tempList[0];
        }

        GameObject tempObj = ObjectPools.self.GetNeedObject(key);
        RecycleGameObject(key, tempObj);

        return tempObj;
    }

    /// <summary>
    /// Appends to the per-key list in Map.HideObjPools, creating and registering the list on first
    /// use.
    /// </summary>
    private void RecycleGameObject(string key, GameObject reycleObj)
    {
        if (Map.HideObjPools.TryGetValue(key, out tempList))
        {
            tempList.Add(reycleObj);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(reycleObj);

            Map.HideObjPools.Add(key, tempList);
        }
    }

    #endregion Init Functions End

    #region Moving Functions

    /// <summary>
    /// Jumps to a grid cell: Raw/Column are read from cell index, snapped to the parity the size
    /// needs, clamped inside the border, and then the transform and placement check are updated.
    /// </summary>
    public void Move(int index)
    {
        Raw = Map.MapsInfos[index].Raw;
        Column = Map.MapsInfos[index].Column;
        LimitMovingPos();
        CheckoutRawAndColumn();
        mTransform.position = new Vector3(Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw, Column, Map.Columns)].Position.x,
                Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw,
                Column, Map.Columns)].Position.y,
                -500);

        CheckPlace();
    }

    /// <summary>
    /// Steps by two cells per factor, so the parity LimitMovingPos set up is kept and
    /// LimitMovingPos is not called again; the clamp and placement check still run.
    /// </summary>
    public void Move(int rawFactor, int columnFactor)
    {
        Raw = (byte)(Raw + rawFactor * 2);
        Column = (byte)(Column + columnFactor * 2);
        CheckoutRawAndColumn();
        mTransform.position = new Vector3(Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw, Column, Map.Columns)].Position.x,
                Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw,
                Column, Map.Columns)].Position.y,
                -500);

        CheckPlace();
    }

    /// <summary>
    /// Odd sizes (1, 3, 5) keep the centre on odd Raw/Column and even sizes (2, 4) on even ones.
    /// Area_3_3 at Raw 4 moves to 3, and Raw 0 moves up to 1; Area_2_2 at Raw 5 moves to 4.
    /// </summary>
    protected void LimitMovingPos()
    {
        switch (M_LawnRange)
        {
            case LawnRange.Area_1_1:
                if (Raw % 2 == 0)
                {
                    Raw = (byte)((Raw == 0) ? 1 : (Raw - 1));
                }
                if (Column % 2 == 0)
                {
                    Column = (byte)((Column == 0) ? 1 : (Column - 1));
                }
                break;
            case LawnRange.Area_2_2:
                if (Raw % 2 != 0)
                {
                    --Raw;
                }
                if (Column % 2 != 0)
                {
                    --Column;
                }
                break;
            case LawnRange.Area_3_3:
                if (Raw % 2 == 0)
                {
                    Raw = (byte)((Raw == 0) ? 1 : (Raw - 1));
                }
                if (Column % 2 == 0)
                {
                    Column = (byte)((Column == 0) ? 1 : (Column - 1));
                }
                break;
            case LawnRange.Area_4_4:
                if (Raw % 2 != 0)
                {
                    --Raw;
                }
                if (Column % 2 != 0)
                {
                    --Column;
                }
                break;
            case LawnRange.Area_5_5:
                if (Raw % 2 == 0)
                {
                    Raw = (byte)((Raw == 0) ? 1 : (Raw - 1));
                }
                if (Column % 2 == 0)
                {
                    Column = (byte)((Column == 0) ? 1 : (Column - 1));
                }
                break;
        }
    }

    /// <summary>
    /// Passes the size number 1..5 for the lawn range; a range outside the five cases leaves
    /// Raw/Column unchanged.
    /// </summary>
    protected void CheckoutRawAndColumn()
    {
        switch (M_LawnRange)
        {
            case LawnRange.Area_1_1:
                CheckoutRawAndColumn(1);
                break;
            case LawnRange.Area_2_2:
                CheckoutRawAndColumn(2);
                break;
            case LawnRange.Area_3_3:
                CheckoutRawAndColumn(3);
                break;
            case LawnRange.Area_4_4:
                CheckoutRawAndColumn(4);
                break;
            case LawnRange.Area_5_5:
                CheckoutRawAndColumn(5);
                break;
        }
    }

    /// <summary>
    /// Clamps the centre to [BorderWidth + offset, Raws - 1 - BorderWidth - offset] and the same
    /// for Column. With BorderWidth 2, offset 3 and Raws 44, Raw 4 becomes 5 and Raw 40 becomes 38.
    /// Virtual, so a subclass can change the bounds.
    /// </summary>
    protected virtual void CheckoutRawAndColumn(int offset)
    {
        Raw = (byte)((Raw <= Map.BorderWidth + offset) ? (Map.BorderWidth + offset) : Raw);
        Raw = (byte)((Raw >= (Map.Raws - 1 - Map.BorderWidth - offset)) ? (Map.Raws - 1 - Map.BorderWidth - offset) : Raw);
        Column = (byte)((Column <= Map.BorderWidth + offset) ? (Map.BorderWidth + offset) : Column);
        Column = (byte)((Column >= (Map.Columns - 1 - Map.BorderWidth - offset)) ? (Map.Columns - 1 - Map.BorderWidth - offset) : Column);
    }

    /// <summary>
    /// Passes the lawn size number 1..5; with any other range no check runs and IsCanSet keeps its
    /// old value.
    /// </summary>
    public void CheckPlace()
    {
        switch (M_LawnRange)
        {
            case LawnRange.Area_1_1:
                CheckPlace(1);
                break;
            case LawnRange.Area_2_2:
                CheckPlace(2);
                break;
            case LawnRange.Area_3_3:
                CheckPlace(3);
                break;
            case LawnRange.Area_4_4:
                CheckPlace(4);
                break;
            case LawnRange.Area_5_5:
                CheckPlace(5);
                break;
        }
    }

    /// <summary>
    /// Scans a square of side 2 * offset - 1 around the centre (offset 3 covers Raw-2..Raw+2). The
    /// first cell marked LawnState.Exist shows the red highlight, clears IsCanSet, locks the button
    /// and returns. If no cell is occupied, the green highlight is shown, the ground image and
    /// shadow are hidden while the structure is being dragged, and the button is unlocked.
    /// </summary>
    protected void CheckPlace(int offset)
    {
        // The highlights may have been released by another structure through the shared pool, so
        // they are fetched again when missing.
        if (lawn == null)
        {
            lawn = GetGameObject(mLawnRange.ToString());
        }

        if (lawn_red == null)
        {
            lawn_red = GetGameObject(mLawnRange.ToString() + "_red");
        }

        for (int raw = Raw - (offset - 1); raw <= Raw + (offset - 1); ++raw)
        {
            for (int column = Column - (offset - 1); column <= Column + (offset - 1); ++column)
            {
                if (Map.MapsInfos[(int)WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_LawnState == LawnState.Exist)
                {
                    lawn.SetActiveRecursively(false);
                    lawn_red.SetActiveRecursively(true);

                    IsCanSet = false;
                    mBuildingButton.Lock();

                    return;
                }
            }
        }

        lawn_red.SetActiveRecursively(false);
        lawn.SetActiveRecursively(true);
        if (lawnImage != null)
        {
            lawnImage.SetActiveRecursively(false);
        }
        if (shadow != null)
        {
            shadow.SetActiveRecursively(false);
        }
        IsCanSet = true;
        mBuildingButton.UnLock();
    }

    /// <summary>
    /// Handles the drop at the end of a drag. A valid spot commits Raw/Column to the grid; an
    /// invalid one restores the cells and position at preRaw/preColumn. Both paths then reset the
    /// life-bar depth, hide arrows and highlights, refresh the wall shape and toolbar, and in Level
    /// mode redraw the line range.
    /// </summary>
    public virtual void MoveFinish()
    {
        if (isDestroy)
        {
            return;
        }

        RecycleNameAndLevel();
        // Entries that are not ResourceBuilding fail the as-cast and are skipped.
        for (int i = 0; i != Map.ResourceBuildingList.Count; ++i)
        {
            if ((Map.ResourceBuildingList[i] as ResourceBuilding) != null)
            {
                (Map.ResourceBuildingList[i] as ResourceBuilding).ShowCollection();
            }
        }
        StopColorFlash();

        if (IsCanSet)
        {
            // The centre cell's own M_BuildingType is set here, and SetRange then writes the whole
            // ring.
            mTransform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].Position;
            Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].M_BuildingType = buildingType;
            SetRange();
            SetLawns();


            // A purchase already sent addMapInfoReq from Button_OK, so only later moves to a
            // different cell send updateMapInfoDataReq.
            if (!isBuy)
            {
                if (preRaw != Raw || preColumn != Column)
                {
                    SubmitData("updateMapInfoDataReq", "MoveFinish()");
                }
            }
            isBuy = false;

            preRaw = Raw;
            preColumn = Column;
            if (MusicManagers.self != null)
            {
                MusicManagers.self.PlayPutDown_OK();
            }
        }
        else
        {
            // Rollback writes the previous footprint back before Raw/Column are reset, since
            // SetLawnsInPreviousPos and SetPreviousRange read preRaw/preColumn.
            mTransform.position = Map.MapsInfos[(int)
                WJ_Math.CalculateIndex(
                preRaw,
                preColumn,
                Map.Columns)].Position;
            Map.MapsInfos[(int)
                WJ_Math.CalculateIndex(
                preRaw,
                preColumn,
                Map.Columns)].M_BuildingType = buildingType;
            SetLawnsInPreviousPos();
            SetPreviousRange();
            Raw = preRaw;
            Column = preColumn;
            if (MusicManagers.self != null)
            {
                MusicManagers.self.PlayPutDown_NO();
            }
        }

        // Keeps the life bar at the same x/y but forces it to the structure depth of -500 after
        // the move.
        lifeObj.transform.position = new Vector3(
            lifeBar.transform.position.x,
            lifeBar.transform.position.y,
            -500
        );
        HideMoveArrow();
        HideLawns();

        if (IsWall)
        {
            SetWall(true);
        }

        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.Play(false);
        }

        // Obstacles, decorations and pitfalls do not redraw the line range, and neither does
        // battle mode.
        if (Map.M_BattleMode == BattleMode.Level && !IsDecorate &&
            !IsObstacle && !IsPitfall &&
            Managers.self != null && !Map.IsBattleMode)
        {
            Managers.self.ShowLineRange();
        }
    }

    #endregion Moving Functions End

    #region Submit Data

    /// <summary>
    /// Persists this structure's state. View mode never saves. With isSaveLocal false and a
    /// non-empty operator it sends a request; otherwise it rewrites the local map file. operation
    /// is 1 only for cancelStructureAddReq and 0 for every other operator.
    /// </summary>
    public void SubmitData(string submitDataOperator, string methodName)
    {
        if (Map.M_BattleMode == BattleMode.View)
        {
            return;
        }

        int tempOperation = submitDataOperator == "cancelStructureAddReq" ? 1 : 0;
        // The request lists always start with userName, password (both from PlayerPrefs) and
        // objectId. uid and the JSON data are added for every operator except
        // cancelStructureAddReq, and type is then added as an INT.
        if (!isSaveLocal && submitDataOperator != string.Empty)
        {
            #region Design
            StringBuilder tempSubmitData = SetMapInfoData();

            keyList.Clear();
            dataList.Clear();
            typeList.Clear();
            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.STRING);
            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.STRING);
            keyList.Add("objectId");
            dataList.Add(ObjectId);
            typeList.Add(SubmitDataType.STRING);
            if (submitDataOperator != "cancelStructureAddReq")
            {
                keyList.Add("uid");
                dataList.Add(Map.GUID);
                typeList.Add(SubmitDataType.STRING);
                keyList.Add("data");
                dataList.Add(tempSubmitData.ToString());
                typeList.Add(SubmitDataType.STRING);
            }
            keyList.Add("type");
            dataList.Add(
                ((int)WJ_Math.CalculateServerNeedEnum(MType.ToString())).ToString()
            );
            typeList.Add(SubmitDataType.INT);
            // An upgrade cancel sends the next-level flag, matching the upgradeMapInfoReq that
            // Button_UpgradeContinue sent with Flag_Next when the upgrade began.
            if (submitDataOperator == "cancelStructureUpgradeReq")
            {
                keyList.Add("flag");
                dataList.Add(Flag_Next);
                typeList.Add(SubmitDataType.STRING);
                if (Map.LogicConnection != null)
                {
                    Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, submitDataOperator);
                }
                else
                {
                    Debug.LogWarning("Line 793 ---< " + mTransform.name + " >--- | Connection.self == null !");
                }

                return;
            }
            else
            {
                keyList.Add("flag");
                dataList.Add(Flag);
                typeList.Add(SubmitDataType.STRING);
            }

            // These operators and cancelStructureAddReq send only the fields collected so far plus
            // the current Flag.
            if (submitDataOperator == "updateMapInfoDataReq" ||
                submitDataOperator == "upgradeDoneMapInfoReq" || submitDataOperator == "timeToGemsReq")
            {
                if (Map.LogicConnection != null)
                {
                    Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, submitDataOperator);
                }
                else
                {
                    Debug.LogWarning("Line 774 ---< " + mTransform.name + " >--- | Connection.self == null !");
                }

                return;
            }
            else if (submitDataOperator == "cancelStructureAddReq")
            {
                if (Map.LogicConnection != null)
                {
                    Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, submitDataOperator);
                }
                else
                {
                    Debug.LogWarning("Line 793 ---< " + mTransform.name + " >--- | Connection.self == null !");
                }

                return;
            }

            // Every other operator (addMapInfoReq, addContinuedReq, upgradeContinuedReq in this
            // class) also sends operation, the Submit_Name-style name, upgradeTime, the town hall
            // level and a fixed resourceToGemsType of -1.
            keyList.Add("operation");
            dataList.Add(tempOperation.ToString());
            typeList.Add(SubmitDataType.INT);
            keyList.Add("name");
            dataList.Add(mTransform.name.Substring(0, mTransform.name.IndexOf('_') + 1) + "," +
                GetType().ToString());
            typeList.Add(SubmitDataType.STRING);
            keyList.Add("upgradeTime");
            dataList.Add(UpgradeTime.ToString());
            typeList.Add(SubmitDataType.INT);
            keyList.Add("townHallLevel");
            dataList.Add(Map.TownLevel.ToString());
            typeList.Add(SubmitDataType.INT);
            keyList.Add("resourceToGemsType");
            dataList.Add("-1");
            typeList.Add(SubmitDataType.INT);
            if (Map.LogicConnection != null)
            {
                Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, submitDataOperator);
            }
            else
            {
                Debug.LogWarning("Line 600 ---< " + mTransform.name + " >--- | Connection.self == null !");
            }
            #endregion
        }
        else
        {

            // The local record is a JSON object with uid, operation, flag, objectId, name, data
            // (the SetMapInfoData JSON as one string) and upgradeTime/leftUpgradeTime as strings;
            // the stored line is the object name followed directly by that JSON.
            StringBuilder tempSubmitData = SetMapInfoData();
            StringBuilder tempJsonData = new StringBuilder();
            JsonWriter tempJsonWriter = new JsonWriter(tempJsonData);
            tempJsonWriter.WriteObjectStart();

            tempJsonWriter.WritePropertyName("uid");
            tempJsonWriter.Write(Map.GUID);

            tempJsonWriter.WritePropertyName("operation");
            tempJsonWriter.Write(tempOperation);

            tempJsonWriter.WritePropertyName("flag");
            tempJsonWriter.Write(Flag);

            tempJsonWriter.WritePropertyName("objectId");
            tempJsonWriter.Write(ObjectId);

            tempJsonWriter.WritePropertyName("name");
            tempJsonWriter.Write(mTransform.name.Substring(0, mTransform.name.IndexOf('_') + 1) +
                "," +
                GetType().ToString());

            tempJsonWriter.WritePropertyName("data");
            tempJsonWriter.Write(tempSubmitData.ToString());
            tempJsonWriter.WritePropertyName("upgradeTime");
            tempJsonWriter.Write(UpgradeTime.ToString());

            tempJsonWriter.WritePropertyName("leftUpgradeTime");
            tempJsonWriter.Write(LeftUpgradeTime.ToString());

            tempJsonWriter.WriteObjectEnd();

            // A cancelled construction writes an empty string in place of its line; the next
            // rewrite skips empty lines when reading, so the entry is gone after that.
            string tempValue = submitDataOperator == "cancelStructureAddReq" ? string.Empty : mTransform.name + tempJsonData;

            // Desktop builds and the editor keep the map file in dataPath; iOS and Android use
            // persistentDataPath.
            string tempDir = Application.dataPath;
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.Android)
            {
                tempDir = Application.persistentDataPath;
            }

            bool isNeedAdd = true;
            readLines.Clear();
            // When the level editor is open, TempLevel.txt is rewritten instead of Map.txt.
            string tempMapName = LevelEditor.self == null ? "/Map.txt" : "/TempLevel.txt";
            // The file must already exist: File.OpenText throws FileNotFoundException when it does
            // not.
            using (StreamReader sr = File.OpenText(tempDir + tempMapName))
            {
                string tempStr;
                while ((tempStr = sr.ReadLine()) != null)
                {
                    if (tempStr == string.Empty)
                    {
                        continue;
                    }
                    readLines.Add(tempStr);
                }
            }

            using (StreamWriter sw = new StreamWriter(tempDir + tempMapName))
            {
                for (int i = 0; i < readLines.Count; ++i)
                {
                    // A line matches when its text before the first '{' equals this object's name,
                    // so "Name{...}" is replaced in place; when no line matches, the new record is
                    // appended at the end.
                    if (mTransform.name == readLines[i].Substring(0, readLines[i].IndexOf('{')))
                    {
                        readLines[i] = tempValue;
                        isNeedAdd = false;
                    }

                    sw.WriteLine(readLines[i]);
                }

                if (isNeedAdd || readLines.Count == 0)
                {
                    sw.WriteLine(tempValue);
                }
            }
        }
    }

    /// <summary>
    /// Builds the per-structure state JSON. Raw, Column and Level are written as strings and
    /// IsFinish and IsUpgrade as booleans, for example
    /// {"Raw":"5","Column":"7","Level":"2","IsFinish":true,"IsUpgrade":false}; IsConstructioning is
    /// added only for types outside the excluded list. Virtual so subclasses can add fields.
    /// </summary>
    protected virtual StringBuilder SetMapInfoData()
    {
        StringBuilder tempSubmitData = new StringBuilder();
        JsonWriter tempJson = new JsonWriter(tempSubmitData);

        tempJson.WriteObjectStart();

        tempJson.WritePropertyName("Raw");
        tempJson.Write(Raw.ToString());
        tempJson.WritePropertyName("Column");
        tempJson.Write(Column.ToString());
        tempJson.WritePropertyName("Level");
        tempJson.Write(Level.ToString());
        tempJson.WritePropertyName("IsFinish");
        tempJson.Write(IsConstructionFinish);
        tempJson.WritePropertyName("IsUpgrade");
        tempJson.Write(IsUpgrade);
        if (MType != AllBuildingName.WorkerHouse && MType != AllBuildingName.Army_04 && MType != AllBuildingName.Defense_02 && MType != AllBuildingName.Defense_06 &&
            !MType.ToString().Contains("Decorate") && !MType.ToString().Contains("Hinder"))
        {
            tempJson.WritePropertyName("IsConstructioning");
            tempJson.Write(IsConstructioning);
        }

        tempJson.WriteObjectEnd();

        return tempSubmitData;
    }

    #endregion  Submit Data End

    #region Button Interactive Functions

    /// <summary>
    /// Confirms a new placement; returns false and changes nothing when the spot is blocked. On
    /// success it commits the cells, hides the placement UI and, when isSaveData is set, gives the
    /// object a new ObjectId and saves it. isBuy is set so the following MoveFinish does not report
    /// the same position again.
    /// </summary>
    public virtual bool Button_OK(bool isSaveData)
    {
        if (!IsCanSet)
        {
            return false;
        }

        mTransform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].Position;
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].M_BuildingType = buildingType;
        SetLawns();
        SetRange();

        if (IsWall)
        {
            SetWall(true);
        }

        preRaw = Raw;
        preColumn = Column;

        button.SetActiveRecursively(false);
        moveArrow.SetActiveRecursively(false);
        HideLawns();
        if (lawnImage != null)
        {
            lawnImage.SetActiveRecursively(true);
        }

        // During the building tutorial, WorkerHouse and Army_04 advance the tutorial; any other
        // type just moves the guide arrow above the structure and pauses the tutorial timer.
        if (DotaTutorial.self != null && DotaTutorial.self.IsShowBuildingArrow)
        {
            if (MType == AllBuildingName.WorkerHouse || MType == AllBuildingName.Army_04)
            {
                HideTutorialArrow();
                DotaTutorial.self.ShowFinger();
                DotaTutorial.self.NextBuildingIndex();
                DotaTutorial.self.ContinueBuyBuilding();
                Map.RefreshMoney();
            }
            else
            {
                arrow_TutorialTrans.localPosition = new Vector3(0, 0, -450);
                DotaTutorial.self.PauseTime();
            }
        }

        if (isSaveData)
        {
            ObjectId = Map.getUUID();

            // With server saving, Hinder types are not submitted one by one; they are packed as
            // Flag!ObjectId!prefix,ClassName!json# and passed to Map.SetObstacleData.
            if (!isSaveLocal && MType.ToString().Contains("Hinder"))
            {
                StringBuilder tempSB = SetMapInfoData();

                string tempStr = Flag
                    + "!" + ObjectId + "!" + mTransform.name.Substring(0, mTransform.name.IndexOf('_') + 1) +
                    "," + GetType().ToString() +
                    "!" + tempSB.ToString() + "#";

                Map.SetObstacleData(tempStr);
            }
            else
            {
                // The timer has to exist before SubmitData so that a new unfinished structure
                // starts counting down right away.
                if (!IsConstructionFinish)
                {
                    InitTimeBar();
                }

                if (MType == AllBuildingName.Defense_02 || MType == AllBuildingName.Defense_06)
                {
                    SubmitData("addContinuedReq", "Button_OK()");
                }
                else
                {
                    SubmitData("addMapInfoReq", "Button_OK()");
                }
            }

            isBuy = true;
        }

        if (ToolsManagers.self != null)
        {
            TrackingManager.self.GemsID = MType.ToString() + "_" + Level;
            ToolsManagers.self.BuyBuildingCostGems();
        }

        return true;
    }

    /// <summary>
    /// Level-editor variant of Button_OK: it always saves, marks the structure finished with no
    /// time left, and skips the tutorial, timer and gem steps.
    /// </summary>
    public bool Button_OK_EditorMode()
    {
        if (!IsCanSet)
        {
            return false;
        }

        mTransform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].Position;
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].M_BuildingType = buildingType;
        SetLawns();
        SetRange();

        if (IsWall)
        {
            SetWall(true);
        }

        preRaw = Raw;
        preColumn = Column;

        button.SetActiveRecursively(false);
        moveArrow.SetActiveRecursively(false);
        HideLawns();
        if (lawnImage != null)
        {
            lawnImage.SetActiveRecursively(true);
        }

        ObjectId = Map.getUUID();
        IsConstructionFinish = true;
        LeftUpgradeTime = 0;
        if (MType == AllBuildingName.Defense_02 || MType == AllBuildingName.Defense_06)
        {
            SubmitData("addContinuedReq", "Button_OK()");
        }
        else
        {
            SubmitData("addMapInfoReq", "Button_OK()");
        }

        isBuy = true;
        return true;
    }

    /// <summary>
    /// Abandons an unconfirmed structure. Cells are released only if the last check found them
    /// free, then the first entry of the shared Button, MoveArrow and lawn-highlight pool lists is
    /// removed, and the object is destroyed.
    /// </summary>
    public void Button_Cancel()
    {
        if (IsCanSet)
        {
            ResetLawns(true);
            ResetRange();
        }
        IsCanSet = false;

        if (Map.HideObjPools.TryGetValue("Button", out tempList) && tempList.Count > 0)
        {
            tempList.RemoveAt(0);
            // Clears only the scratch field; the list itself stays registered in HideObjPools.
            tempList = null;
        }
        if (Map.HideObjPools.TryGetValue("MoveArrow", out tempList) && tempList.Count > 0)
        {
            tempList.RemoveAt(0);
            tempList = null;
        }
        if (Map.HideObjPools.TryGetValue(mLawnRange.ToString(), out tempList) && tempList.Count > 0)
        {
            tempList.RemoveAt(0);
            tempList = null;
        }
        if (Map.HideObjPools.TryGetValue(mLawnRange.ToString() + "_red", out tempList) && tempList.Count > 0)
        {
            tempList.RemoveAt(0);
            tempList = null;
        }
        Destroy(mTransform.gameObject);
    }

    /// <summary>
    /// Passes the lawn size number 1..5.
    /// </summary>
    public void SetLawns()
    {
        switch (M_LawnRange)
        {
            case LawnRange.Area_1_1:
                SetLawns(1);
                break;
            case LawnRange.Area_2_2:
                SetLawns(2);
                break;
            case LawnRange.Area_3_3:
                SetLawns(3);
                break;
            case LawnRange.Area_4_4:
                SetLawns(4);
                break;
            case LawnRange.Area_5_5:
                SetLawns(5);
                break;
        }
    }

    /// <summary>
    /// Marks the square of side 2 * offset - 1 as LawnState.Exist. Except for pitfalls and
    /// decorations it also bans soldier placement over a wider square of half-width offset + 2
    /// (offset alone for obstacles) and stores that square's corners on the centre cell. With
    /// offset 3 at (10, 10): footprint 8..12, ban and corners 5..15.
    /// </summary>
    protected void SetLawns(int offset)
    {
        for (int raw = Raw - (offset - 1); raw <= Raw + (offset - 1); ++raw)
        {
            for (int column = Column - (offset - 1); column <= Column + (offset - 1); ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_LawnState = LawnState.Exist;
            }
        }

        if (IsPitfall || IsDecorate)
        {
            return;
        }

        int tempOffetValue = IsObstacle ? 0 : 2;
        for (int raw = Raw - (offset + tempOffetValue); raw <= Raw + (offset + tempOffetValue); ++raw)
        {
            for (int column = Column - (offset + tempOffetValue); column <= Column + (offset + tempOffetValue); ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_PutSoldierState = PutSoldierState.No;
            }
        }

        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].M_DontPutArea.isDontPut = true;
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].M_DontPutArea.raw_leftTop = Raw - (offset + tempOffetValue);
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].M_DontPutArea.column_leftTop = Column - (offset + tempOffetValue);
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].M_DontPutArea.raw_rightBottom = Raw + (offset + tempOffetValue);
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].M_DontPutArea.column_rightBottom = Column + (offset + tempOffetValue);
    }

    /// <summary>
    /// Passes the lawn size number 1..5.
    /// </summary>
    protected void SetLawnsInPreviousPos()
    {
        switch (M_LawnRange)
        {
            case LawnRange.Area_1_1:
                SetLawnsInPreviousPos(1);
                break;
            case LawnRange.Area_2_2:
                SetLawnsInPreviousPos(2);
                break;
            case LawnRange.Area_3_3:
                SetLawnsInPreviousPos(3);
                break;
            case LawnRange.Area_4_4:
                SetLawnsInPreviousPos(4);
                break;
            case LawnRange.Area_5_5:
                SetLawnsInPreviousPos(5);
                break;
        }
    }

    /// <summary>
    /// Same marking as SetLawns(int) but centred on preRaw/preColumn; MoveFinish uses it to restore
    /// the last committed position after an invalid drop.
    /// </summary>
    protected void SetLawnsInPreviousPos(int offset)
    {
        for (int raw = preRaw - (offset - 1); raw <= preRaw + (offset - 1); ++raw)
        {
            for (int column = preColumn - (offset - 1); column <= preColumn + (offset - 1); ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_LawnState = LawnState.Exist;
            }
        }

        if (IsPitfall || IsDecorate)
        {
            return;
        }

        int tempOffetValue = IsObstacle ? 0 : 2;
        for (int raw = preRaw - (offset + tempOffetValue); raw <= preRaw + (offset + tempOffetValue); ++raw)
        {
            for (int column = preColumn - (offset + tempOffetValue); column <= preColumn + (offset + tempOffetValue); ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_PutSoldierState = PutSoldierState.No;
            }
        }

        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            preRaw,
            preColumn,
            Map.Columns)].M_DontPutArea.isDontPut = true;
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            preRaw,
            preColumn,
            Map.Columns)].M_DontPutArea.raw_leftTop = preRaw - (offset + tempOffetValue);
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            preRaw,
            preColumn,
            Map.Columns)].M_DontPutArea.column_leftTop = preColumn - (offset + tempOffetValue);
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            preRaw,
            preColumn,
            Map.Columns)].M_DontPutArea.raw_rightBottom = preRaw + (offset + tempOffetValue);
        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            preRaw,
            preColumn,
            Map.Columns)].M_DontPutArea.column_rightBottom = preColumn + (offset + tempOffetValue);
    }

    /// <summary>
    /// Passes the lawn size number 1..5; the flag is passed through unchanged.
    /// </summary>
    public void ResetLawns(bool isResetPutSoldierState)
    {
        switch (M_LawnRange)
        {
            case LawnRange.Area_1_1:
                ResetLawns(1, isResetPutSoldierState);
                break;
            case LawnRange.Area_2_2:
                ResetLawns(2, isResetPutSoldierState);
                break;
            case LawnRange.Area_3_3:
                ResetLawns(3, isResetPutSoldierState);
                break;
            case LawnRange.Area_4_4:
                ResetLawns(4, isResetPutSoldierState);
                break;
            case LawnRange.Area_5_5:
                ResetLawns(5, isResetPutSoldierState);
                break;
        }
    }

    /// <summary>
    /// Reverses SetLawns around Raw/Column: the footprint goes back to LawnState.Nothing. When
    /// isResetPutSoldierState is false (the destroyed-in-battle path), or for pitfalls and
    /// decorations, soldier states are left as they are; otherwise they become Yes again and the
    /// centre's isDontPut flag is cleared, while the stored corners keep their values.
    /// </summary>
    protected void ResetLawns(int offset, bool isResetPutSoldierState)
    {
        for (int raw = Raw - (offset - 1); raw <= Raw + (offset - 1); ++raw)
        {
            for (int column = Column - (offset - 1); column <= Column + (offset - 1); ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_LawnState = LawnState.Nothing;
            }
        }

        if (!isResetPutSoldierState ||
            IsPitfall || IsDecorate)
        {
            return;
        }

        int tempOffetValue = IsObstacle ? 0 : 2;
        for (int raw = Raw - (offset + tempOffetValue); raw <= Raw + (offset + tempOffetValue); ++raw)
        {
            for (int column = Column - (offset + tempOffetValue); column <= Column + (offset + tempOffetValue); ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_PutSoldierState = PutSoldierState.Yes;
            }
        }

        Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column,
            Map.Columns)].M_DontPutArea.isDontPut = false;
    }

    /// <summary>
    /// Hides both highlights and shows the ground image and shadow again, which CheckPlace hides
    /// while a free spot is being dragged over. The shadow test uses Unity's object-to-bool
    /// conversion, so a destroyed shadow counts as false.
    /// </summary>
    protected void HideLawns()
    {
        if (lawn == null)
        {
            lawn = GetGameObject(mLawnRange.ToString());
        }
        if (lawn_red == null)
        {
            lawn_red = GetGameObject(mLawnRange.ToString() + "_red");
        }
        lawn.SetActiveRecursively(false);
        lawn_red.SetActiveRecursively(false);
        if (lawnImage != null)
        {
            lawnImage.SetActiveRecursively(true);
        }

        if (shadow)
        {
            shadow.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Works from the building range, not the lawn range: Point and Area_1_1 give 0 and Area_n_n
    /// gives n - 1, so the blocked square has side 2 * offset + 1.
    /// </summary>
    public void SetRange()
    {
        switch (M_BuildingRange)
        {
            case BuildingRange.Point:
                SetRange(0);
                break;
            case BuildingRange.Area_1_1:
                SetRange(0);
                break;
            case BuildingRange.Area_2_2:
                SetRange(1);
                break;
            case BuildingRange.Area_3_3:
                SetRange(2);
                break;
            case BuildingRange.Area_4_4:
                SetRange(3);
                break;
            case BuildingRange.Area_5_5:
                SetRange(4);
                break;
        }
    }

    /// <summary>
    /// Closes the inner square (Wall state for walls) and deactivates each cell's map object. The
    /// ring one cell wider stores the building type (None for walls) and this structure as
    /// M_Building. Example: Area_3_3 gives offset 2, which closes 5x5 cells and assigns ownership
    /// over 7x7.
    /// </summary>
    protected void SetRange(int offset)
    {
        for (int raw = Raw - offset; raw <= Raw + offset; ++raw)
        {
            for (int column = Column - offset; column <= Column + offset; ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_CellState = IsWall ?
                    CellState.Wall : CellState.CLOSE;
                Map.SetInActiveObj(WJ_Math.CalculateIndex(raw, column, Map.Columns));
            }
        }

        for (int raw = Raw - offset - 1; raw <= Raw + offset + 1; ++raw)
        {
            for (int column = Column - offset - 1; column <= Column + offset + 1; ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_BuildingType = IsWall ?
                    BuildingType.None : buildingType;
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_Building = this;
            }
        }
    }

    /// <summary>
    /// Same mapping as SetRange, used for the rollback in MoveFinish.
    /// </summary>
    public void SetPreviousRange()
    {
        switch (M_BuildingRange)
        {
            case BuildingRange.Point:
                SetPreviousRange(0);
                break;
            case BuildingRange.Area_1_1:
                SetPreviousRange(0);
                break;
            case BuildingRange.Area_2_2:
                SetPreviousRange(1);
                break;
            case BuildingRange.Area_3_3:
                SetPreviousRange(2);
                break;
            case BuildingRange.Area_4_4:
                SetPreviousRange(3);
                break;
            case BuildingRange.Area_5_5:
                SetPreviousRange(4);
                break;
        }
    }

    /// <summary>
    /// SetRange(int) centred on preRaw/preColumn.
    /// </summary>
    private void SetPreviousRange(int offset)
    {
        for (int raw = preRaw - offset; raw <= preRaw + offset; ++raw)
        {
            for (int column = preColumn - offset; column <= preColumn + offset; ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_CellState = IsWall ?
                    CellState.Wall : CellState.CLOSE;
                Map.SetInActiveObj(WJ_Math.CalculateIndex(raw, column, Map.Columns));
            }
        }

        for (int raw = preRaw - offset - 1; raw <= preRaw + offset + 1; ++raw)
        {
            for (int column = preColumn - offset - 1; column <= preColumn + offset + 1; ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_BuildingType = IsWall ?
                    BuildingType.None : buildingType;
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_Building = this;
            }
        }
    }

    /// <summary>
    /// Same mapping from building range to offset as SetRange.
    /// </summary>
    public void ResetRange()
    {
        switch (M_BuildingRange)
        {
            case BuildingRange.Point:
                ResetRange(0);
                break;
            case BuildingRange.Area_1_1:
                ResetRange(0);
                break;
            case BuildingRange.Area_2_2:
                ResetRange(1);
                break;
            case BuildingRange.Area_3_3:
                ResetRange(2);
                break;
            case BuildingRange.Area_4_4:
                ResetRange(3);
                break;
            case BuildingRange.Area_5_5:
                ResetRange(4);
                break;
        }
    }

    /// <summary>
    /// Opens the inner square around Raw/Column and reactivates its map objects, but clears type
    /// and ownership around preRaw/preColumn; after a committed placement both centres are the
    /// same.
    /// </summary>
    private void ResetRange(int offset)
    {
        for (int raw = Raw - offset; raw <= Raw + offset; ++raw)
        {
            for (int column = Column - offset; column <= Column + offset; ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_CellState = CellState.OPEN;
                Map.SetActiveObj(WJ_Math.CalculateIndex(raw, column, Map.Columns));
            }
        }

        for (int raw = preRaw - offset - 1; raw <= preRaw + offset + 1; ++raw)
        {
            for (int column = preColumn - offset - 1; column <= preColumn + offset + 1; ++column)
            {
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_BuildingType = BuildingType.None;
                Map.MapsInfos[(int)
                    WJ_Math.CalculateIndex(
                    raw,
                    column,
                    Map.Columns)].M_Building = null;
            }
        }
    }

    /// <summary>
    /// Starts interaction with the structure: label, sound, bounce and colour flash, move arrows,
    /// highlights under this transform, and the toolbar. The centre cell's building type is cleared
    /// here and written back by MoveFinish or Button_OK.
    /// </summary>
    public virtual void Select()
    {
        ShowNameAndLevel();

        if (MusicManagers.self != null)
        {
            MusicManagers.self.PlaySelectBuilding();
        }

        // Outside the level editor every resource structure hides its collect indicator while one
        // structure is selected; MoveFinish shows them again.
        if (LevelEditor.self == null)
        {
            ResourceBuilding tempRB;
            for (int i = 0; i != Map.ResourceBuildingList.Count; ++i)
            {
                tempRB = Map.ResourceBuildingList[i] as ResourceBuilding;
                if (tempRB.IsShowCollection)
                {
                    tempRB.HideCollection();
                }
            }
        }

        SetBounce();
        SetColorFlash();
        // The level editor always shows move arrows; the game shows them only outside View mode
        // and for types whose name has no "Hinder", which matches the IsCheck drag rule.
        if (LevelEditor.self != null || (Map.M_BattleMode != BattleMode.View && !MType.ToString().Contains("Hinder")))
        {
            ShowMoveArrow();
        }

        if (lawn == null)
        {
            lawn = GetGameObject(mLawnRange.ToString());
        }
        if (lawn_red == null)
        {
            lawn_red = GetGameObject(mLawnRange.ToString() + "_red");
        }
        lawn.transform.parent = mTransform;
        lawn.transform.localPosition = Vector3.forward;
        lawn_red.transform.parent = mTransform;
        lawn_red.transform.localPosition = Vector3.forward;
        // Uses the lawn range's numeric value plus one as the size number.
        SetArrowPos((byte)M_LawnRange + 1);
        Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].M_BuildingType = BuildingType.None;

        tempBtnTypeList = (LeftUpgradeTime == 0) ?
            btnTypeList :
            btnTypeList_afterUpgrade;

        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.PlayInit(tempBtnTypeList);
            ToolsManagers.self.Play(true);
        }

        if (LineRange.self != null)
        {
            StartCoroutine(LineRange.self.HideLineRange());
        }
    }

    protected void ShowNameAndLevel()
    {
        // While upgrading, the label goes 0.8 above timeBarPos so it does not overlap the time bar
        // drawn there.
        Vector3 tempNewPos = IsUpgrade ?
            new Vector3(mBuildingDataItem.timeBarPos.x, mBuildingDataItem.timeBarPos.y + 0.8f, -1) :
            new Vector3(mBuildingDataItem.timeBarPos.x, mBuildingDataItem.timeBarPos.y, -1);

        if (mBuildingNameAndLevelInfo != null)
        {
            mBuildingNameAndLevelInfo.SetActiveRecursively(true);
        }
        else
        {
            mBuildingNameAndLevelInfo = ObjectPools.self.GetNeedObject("BuildingNameAndLevelInfo");
            mBuildingNameAndLevelInfo.transform.parent = mTransform;
        }

        mBuildingNameAndLevelInfo.transform.localPosition = tempNewPos;
        mBuildingNameAndLevelInfo.GetComponent<BuildingNameAndLevelInfo>().Init(Name, Level.ToString());
    }

    /// <summary>
    /// Hides the label but keeps it for the next ShowNameAndLevel.
    /// </summary>
    private void RecycleNameAndLevel()
    {
        if (mBuildingNameAndLevelInfo != null)
        {
            mBuildingNameAndLevelInfo.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Virtual so that types whose image has no colour tween can override it.
    /// </summary>
    protected virtual void SetColorFlash()
    {
        tweenColor.IsPlaying = true;
    }

    protected virtual void StopColorFlash()
    {
        tweenColor.IsPlaying = false;
    }

    protected void SetBounce()
    {
        PlayBounce(true);
    }

    /// <summary>
    /// Plays the button tween of the image; virtual for types that bounce differently.
    /// </summary>
    protected virtual void PlayBounce(bool flag)
    {
        uiTween.Play(flag);
    }

    /// <summary>
    /// The move-arrow group may be the shared pooled instance last used by another structure, so it
    /// is reparented, reset to the local origin and its arrow transforms are read again.
    /// </summary>
    protected void ShowMoveArrow()
    {
        if (moveArrow == null)
        {
            moveArrow = GetGameObject("MoveArrow");
        }

        moveArrow.transform.parent = mTransform;
        moveArrow.transform.localPosition = Vector3.zero;
        moveArrow.SetActiveRecursively(true);
        leftArrow = moveArrow.GetComponent<Arrow>().left;
        rightArrow = moveArrow.GetComponent<Arrow>().right;
        topArrow = moveArrow.GetComponent<Arrow>().top;
        bottomArrow = moveArrow.GetComponent<Arrow>().bottom;
    }

    protected void HideMoveArrow()
    {
        if (moveArrow == null)
        {
            moveArrow = GetGameObject("MoveArrow");
        }

        moveArrow.SetActiveRecursively(false);
    }

    /// <summary>
    /// Puts each arrow offset + 1 cells from the centre, left/right along Column and top/bottom
    /// along Raw, at z -499, one unit from the structure's -500. Size number 2 puts the arrows
    /// three cells away.
    /// </summary>
    protected void SetArrowPos(int offset)
    {
        ++offset;
        leftArrow.position = new Vector3(Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column - offset,
            Map.Columns)].Position.x,
            Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column - offset,
            Map.Columns)].Position.y,
            -499);

        rightArrow.position = new Vector3(Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column + offset,
            Map.Columns)].Position.x,
            Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw,
            Column + offset,
            Map.Columns)].Position.y,
            -499);

        topArrow.position = new Vector3(Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw - offset,
            Column,
            Map.Columns)].Position.x,
            Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw - offset,
            Column,
            Map.Columns)].Position.y,
            -499);

        bottomArrow.position = new Vector3(Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw + offset,
            Column,
            Map.Columns)].Position.x,
            Map.MapsInfos[(int)
            WJ_Math.CalculateIndex(
            Raw + offset,
            Column,
            Map.Columns)].Position.y,
            -499);
    }

    /// <summary>
    /// Applies damage and returns true when the structure is destroyed, either by this hit or
    /// earlier. Life is clamped at 0 and the bar shows Life / MaxLife, so 150 of 600 fills 0.25. At
    /// 0 the structure is switched off, its cells are released with soldier states left untouched,
    /// and the broken effect and damage report run once.
    /// </summary>
    public bool EnemyAttacks(int damage)
    {
        if (isPlayBroken)
        {
            return true;
        }

        if (MusicManagers.self != null &&
            !MusicManagers.self.IsPlayEffect)
        {
            MusicManagers.self.PlayAttackBuilding();
        }

        if (!lifeObj.active)
        {
            lifeObj.SetActiveRecursively(true);
        }
        // The manager is told to hide the life bar again automatically after the hit.
        if (mHideLifeBarManagers != null)
        {
            // Auto Hide Life Bar's Time
            mHideLifeBarManagers.IsHide = true;
        }

        Life -= damage;
        Life = (Life <= 0) ? 0 : Life;

        PlayResourcesLostEffect(damage);

        lifeBar.fillAmount = Life * 1f / MaxLife;
        if (Life == 0)
        {
            if (Camera_BigMap.self != null)
            {
                Camera_BigMap.self.Shake();
            }

            if (MusicManagers.self != null)
            {
                MusicManagers.self.PlayBuildingDead();
            }

            IsExist = false;

            if (MType == AllBuildingName.Army_04)
            {
                // Army_04 has its whole hierarchy turned off and then only the root GameObject
                // turned back on; the other types stay fully inactive.
                gameObject.SetActiveRecursively(false);
                gameObject.active = true;
            }
            else
            {
                gameObject.SetActiveRecursively(false);
            }

            // The ground image and shadow were turned off with the hierarchy above and are turned
            // on again here.
            if (lawnImage != null)
            {
                lawnImage.SetActiveRecursively(true);
            }
            if (shadow != null)
            {
                shadow.SetActiveRecursively(true);
            }

            ResetLawns(false);
            ResetRange();
            if (IsWall)
            {
                ResetWall();
            }

            #region Play Broken
            if (!isPlayBroken)
            {
                isPlayBroken = true;
                if (BuildingBrokenSet.self == null)
                {
                    Debug.LogWarning("Line 1258 ---< " + gameObject.name + " >--- | Warning : BuildingBrokenSet.self == null !");
                }
                else
                {
                    GameObject tempGO = ObjectPools.self.GetNeedObject("BuildingBroken");
                    tempGO.transform.parent = mTransform;
                    tempGO.transform.localPosition = Vector3.zero;
                    tempGO.transform.position = new Vector3(tempGO.transform.position.x, tempGO.transform.position.y, 0);
                    tempGO.GetComponent<tk2dAnimatedSprite>().Play();
                    // The effect scale is looked up from BuildingBrokenSet by the lawn range's
                    // numeric value.
                    tempGO.GetComponent<tk2dAnimatedSprite>().scale = BuildingBrokenSet.self.allScales[(int)(byte)M_LawnRange];
                }
            }
            #endregion

            // Walls are left out of the damage report, and isDead makes sure a structure is
            // counted at most once.
            if (!IsWall && !isDead && Battle.self != null)
            {
                isDead = true;
                Battle.self.RefreshDamage(MaxLife, BattleLifeUID);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Base wall hooks only log a message; wall subclasses override them. CheckoutIsWall,
    /// Button_OK, MoveFinish and EnemyAttacks call them for walls.
    /// </summary>
    public virtual void SetWall()
    {
        Debug.Log("Line 840 ---< Building.cs >--- | Method : SetWall()");
    }

    protected virtual void SetWall(bool isReset)
    {
        Debug.Log("Line 840 ---< Building.cs >--- | Method : SetWall(bool isReset)");
    }

    /// <summary>
    /// Refreshes the wall shape with isReset false; does nothing for types that are not walls.
    /// </summary>
    public void CheckoutIsWall()
    {
        if (IsWall)
        {
            SetWall(false);
        }
    }

    protected virtual void ResetWall()
    {
        Debug.Log("Line 840 ---< Building.cs >--- | Method : ResetWall()");
    }
    #endregion  Button Interactive Functions End

    #region Construction Functions

    /// <summary>
    /// Creates the countdown bar and fence for the current job. Events are subscribed before the
    /// bar starts filling, the bar takes UpgradeTime as total and LeftUpgradeTime as remaining
    /// time, sits at world z -300, and is hidden in battle mode while still counting.
    /// </summary>
    protected void InitTimeBar()
    {
        timeObj = ObjectPools.self.GetNeedObject("Time");
        timeObj.transform.parent = mTransform;
        timeBar = timeObj.GetComponent<TimeBar>();
        timeObj.transform.localPosition = mBuildingDataItem.timeBarPos;
        timeBar.barTransfrom.localScale = mBuildingDataItem.timeBarSize;
        timeBar.MReduceTime += ReduceTime;
        timeBar.Finish += ContructionFinish;
        timeBar.TotalFillTime = UpgradeTime;
        timeBar.LeftFillTime = LeftUpgradeTime;
        timeBar.IsFilling = true;
        timeBar.transform.position = new Vector3(
            timeBar.transform.position.x,
            timeBar.transform.position.y,
            -300
        );

        if (Map.IsBattleMode)
        {
            timeObj.SetActiveRecursively(false);
        }

        InitBuildingFence();
    }

    /// <summary>
    /// Fence sprite one unit toward the viewer, scaled by the data item for this image level.
    /// </summary>
    private void InitBuildingFence()
    {
        fenceObj = ObjectPools.self.GetNeedObject("BuildingFence");
        fenceObj.transform.parent = mTransform;
        fenceObj.transform.localPosition = Vector3.forward * -1;
        fenceObj.GetComponent<tk2dSprite>().scale = mBuildingDataItem.fenceBarSize;
    }

    /// <summary>
    /// Called by the time bar on each tick, so LeftUpgradeTime, and through it Select and
    /// SubmitData, always has the remaining time.
    /// </summary>
    public void ReduceTime(int leftTime)
    {
        LeftUpgradeTime = leftTime;
    }

    /// <summary>
    /// Handler for the time bar's Finish event. It frees the worker and fence; for an upgrade it
    /// raises Level and replaces the image before InitData reloads data for the new level. Then it
    /// clears the remaining time and reports upgradeDoneMapInfoReq.
    /// </summary>
    public virtual void ContructionFinish()
    {
        StartCoroutine(PlayUpgradeAnim());

        if (M_WorkerHouse != null)
        {
            M_WorkerHouse.StopWork();
        }
        if (fenceObj != null)
        {
            fenceObj.SetActiveRecursively(false);
        }

        IsConstructionFinish = true;
        IsConstructioning = false;
        if (IsUpgrade)
        {
            IsUpgrade = false;
            Level++;
            ReplaceBuildingImage();
        }

        InitData();

        LeftUpgradeTime = 0;
        IsConstructionFinish = true;
        SubmitData("upgradeDoneMapInfoReq", "ContructionFinish()");
    }

    public virtual void Button_Boost()
    {
    }

    public virtual void Button_Tools_Cancel()
    {
    }

    public virtual void Button_Clan()
    {
    }

    public virtual void Button_Collect()
    {
    }

    public virtual void Button_CreateSpells()
    {
    }

    /// <summary>
    /// Skips the remaining time for gems. The cost comes from
    /// WJ_Math.CalculateTimeConvertGemsCount(LeftFillTime); if the player has fewer gems a red
    /// message is shown and nothing changes. Otherwise the gems are deducted, the job finishes as
    /// in ContructionFinish, and timeToGemsReq is sent.
    /// </summary>
    public virtual void Button_FinishNow()
    {
        int tempNeedGems = WJ_Math.CalculateTimeConvertGemsCount(timeBar.LeftFillTime);
        if (tempNeedGems > Map.TotalGems)
        {
            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes12, Color.red);
            return;
        }
        Map.TotalGems -= tempNeedGems;
        Map.RefreshMoney();
        // Gem spending is recorded in TrackingManager only when saving to the server.
        if (!isSaveLocal)
        {
            TrackingManager.self.GemsID = MType.ToString() + "_" + Level;
            TrackingManager.self.GemsCount = tempNeedGems;
        }

        StartCoroutine(PlayUpgradeAnim());

        if (timeObj != null
            && timeObj.active)
        {
            timeObj.SetActiveRecursively(false);
        }
        if (M_WorkerHouse != null)
        {
            M_WorkerHouse.StopWork();
        }
        if (fenceObj != null)
        {
            fenceObj.SetActiveRecursively(false);
        }
        IsConstructioning = false;
        if (IsUpgrade)
        {
            IsUpgrade = false;
            IsConstructionFinish = true;
            ++Level;

            InitData();

            ReplaceBuildingImage();
        }
        LeftUpgradeTime = 0;
        IsConstructionFinish = true;

        SubmitData("timeToGemsReq", "Button_FinishNow()");
    }

    public virtual void Button_Info()
    {
    }

    /// <summary>
    /// Checks three gates in order: the town hall level against GetTownLevelLimit, a free worker,
    /// and then the resource cost. CheckoutUpgradeCost deducts the cost when it passes, so
    /// Button_Upgrade_Continue only runs after payment.
    /// </summary>
    public virtual void Button_Upgrade()
    {
        int tempTownHallLevel = Map.TownLevel;
        int tempTownLevelLimit = GetTownLevelLimit();
        if (tempTownHallLevel < tempTownLevelLimit)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10207, tempTownLevelLimit), Color.red);

            return;
        }

        mWorkerInfo = Map.GetOneSleepWorker(this);
        if (!mWorkerInfo.isHaveIdleWorker)
        {
            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes15, Color.red);
            return;
        }

        int leftCost = 0;
        int needResourceNum = 0;
        // On a shortfall the diamond panel gets the resources the player has and the amount
        // missing; cost 500 with 300 gold gives needResourceNum 300 and leftCost 200.
        if (!CheckoutUpgradeCost(GetUpgradePrice(), ref leftCost, ref needResourceNum))
        {
            if (ToolsManagers.self == null)
            {
                Debug.LogWarning("Line 1616 ---< " + gameObject.name + " >--- | ToolsManagers.self == null !");

                return;
            }
            ToolsManagers.self.ShowDiamondTipPanel(needResourceNum, leftCost, M_CoinType, DiamondTipOperator.Upgrade);

            return;
        }

        Button_Upgrade_Continue();
    }

    /// <summary>
    /// Starts the paid upgrade. Walls finish at once: Level goes up and upgradeContinuedReq is
    /// sent. Other types occupy a worker, start the timer with GetUpgradeTime, and in server mode
    /// send upgradeMapInfoReq with Flag_Next while Level stays unchanged until the timer ends. In
    /// local mode this path neither sends nor writes anything.
    /// </summary>
    public virtual void Button_Upgrade_Continue()
    {
        if (MusicManagers.self != null)
        {
            MusicManagers.self.PlayWorkerSound();
        }

        if (IsWall)
        {
            IsConstructionFinish = true;
            ++Level;

            InitData();

            LeftUpgradeTime = 0;
            IsConstructionFinish = true;

            SubmitData("upgradeContinuedReq", "Button_Upgrade()");
        }
        else
        {
            M_WorkerHouse = mWorkerInfo.mWorkerHouse;
            M_WorkerHouse.Work(this);
            Map.RefreshMoney();

            IsUpgrade = true;
            IsConstructionFinish = false;
            IsConstructioning = true;
            // GetUpgradeTime is read here, before any level change, so subclasses base it on the
            // current Level.
            UpgradeTime = GetUpgradeTime();
            LeftUpgradeTime = UpgradeTime;

            if (ToolsManagers.self != null)
            {
                ToolsManagers.self.PlayInit(btnTypeList_afterUpgrade,
                    WJ_Math.CalculateTimeConvertGemsCount(LeftUpgradeTime).ToString());
            }

            InitTimeBar();
            ShowNameAndLevel();

            if (!isSaveLocal)
            {
                StringBuilder tempSB = SetMapInfoData();

                keyList.Clear();
                dataList.Clear();
                typeList.Clear();
                keyList.Add("userName");
                dataList.Add(PlayerPrefs.GetString("CurUserName"));
                typeList.Add(SubmitDataType.STRING);
                keyList.Add("password");
                dataList.Add(PlayerPrefs.GetString("CurPassword"));
                typeList.Add(SubmitDataType.STRING);
                keyList.Add("uid");
                dataList.Add(Map.GUID);
                typeList.Add(SubmitDataType.STRING);
                keyList.Add("objectId");
                dataList.Add(ObjectId);
                typeList.Add(SubmitDataType.STRING);
                keyList.Add("data");
                dataList.Add(tempSB.ToString());
                typeList.Add(SubmitDataType.STRING);
                keyList.Add("flag");
                dataList.Add(Flag_Next);
                typeList.Add(SubmitDataType.STRING);
                keyList.Add("upgradeTime");
                dataList.Add(UpgradeTime.ToString());
                typeList.Add(SubmitDataType.INT);
                keyList.Add("townHallLevel");
                dataList.Add(Map.TownLevel.ToString());
                typeList.Add(SubmitDataType.INT);
                keyList.Add("type");
                dataList.Add(
                    ((int)WJ_Math.CalculateServerNeedEnum(MType.ToString())).ToString()
                );
                typeList.Add(SubmitDataType.INT);

                if (Map.LogicConnection != null)
                {
                    Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "upgradeMapInfoReq");
                }
                else
                {
                    Debug.LogWarning("Line 1656 ---< " + mTransform.name + " >--- | Connection.self == null !");
                }
            }
        }
    }

    public virtual void Button_RequestTroops()
    {
    }

    public virtual void Button_Remove()
    {
    }

    public virtual void Button_Research()
    {
    }

    public virtual void Button_Sell()
    {
    }

    public virtual void Button_SelectRaw()
    {
    }

    public virtual void Button_TrainTroops()
    {
    }

    /// <summary>
    /// Virtual; the base value is what a subclass gets when it does not override it.
    /// </summary>
    protected virtual int GetUpgradeTime()
    {
        return 10000000;
    }

    /// <summary>
    /// Checks and spends the upgrade cost for the structure's coin type. When short, it reports the
    /// missing amount and the player's stock through the ref parameters and returns false without
    /// deducting. Only Gold and Elixir are checked: any other CoinType returns true and deducts
    /// nothing.
    /// </summary>
    protected bool CheckoutUpgradeCost(int cost, ref int needCost, ref int needResourceNum)
    {
        if (M_CoinType == CoinType.Gold)
        {
            if (cost > Map.TotalGolds)
            {
                needCost = cost - Map.TotalGolds;
                needResourceNum = Map.TotalGolds;

                return false;
            }

            Map.StorageReduce(cost, ProductionType.Gold);
            Map.RefreshMoney();
        }
        else if (M_CoinType == CoinType.Elixir)
        {
            if (cost > Map.TotalElixirs)
            {
                needCost = cost - Map.TotalElixirs;
                needResourceNum = Map.TotalElixirs;

                return false;
            }

            Map.StorageReduce(cost, ProductionType.Elixir);
            Map.RefreshMoney();
        }

        return true;
    }

    /// <summary>
    /// Virtual; the base value is what a subclass gets when it does not override it.
    /// </summary>
    public virtual int GetUpgradePrice()
    {
        return 10000000;
    }

    /// <summary>
    /// Stops a running upgrade: it frees the worker, hides the fence and timer, clears the job
    /// flags, restores the normal toolbar and sends cancelStructureUpgradeReq. Level is unchanged
    /// because it only goes up when the job finishes.
    /// </summary>
    public virtual void CancelUpgrade()
    {
        if (M_WorkerHouse != null)
        {
            M_WorkerHouse.StopWork();
        }
        if (fenceObj != null)
        {
            fenceObj.SetActiveRecursively(false);
        }
        if (timeObj != null)
        {
            timeObj.SetActiveRecursively(false);
        }
        IsConstructionFinish = true;
        IsConstructioning = false;
        LeftUpgradeTime = 0;
        IsUpgrade = false;

        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.PlayInit(btnTypeList);
        }

        SubmitData("cancelStructureUpgradeReq", "CancelUpgrade()");
    }

    /// <summary>
    /// Cancels a structure that is still being built. Writing isCheck directly skips the IsCheck
    /// setter's side effects, so the move flags are cleared explicitly. cancelStructureAddReq is
    /// sent (locally this blanks the saved line), the structure is taken off the map list, and it
    /// is destroyed after a delay only in local mode.
    /// </summary>
    public virtual void CancelConstruction()
    {
        if (M_WorkerHouse != null)
        {
            M_WorkerHouse.StopWork();
        }
        if (fenceObj != null)
        {
            fenceObj.SetActiveRecursively(false);
        }
        if (timeObj != null)
        {
            timeObj.SetActiveRecursively(false);
        }
        IsConstructionFinish = true;
        IsConstructioning = false;
        LeftUpgradeTime = 0;
        IsUpgrade = false;
        isCheck = false;

        if (Managers.self != null)
        {
            Managers.self.IsMoveBuilding = false;
        }

        if (LevelEditor.self != null)
        {
            LevelEditor.self.IsMoveBuilding = false;
        }

        SubmitData("cancelStructureAddReq", "CancelConstruction()");

        if (Managers.self != null)
        {
            Map.RemoveBuildingInList(MType);
        }
        else if (LevelEditor.self != null)
        {
            // The level editor removes the entry at its currently selected index.
            Map.RemoveBuildingInList(MType, LevelEditor.self.SelectIndex);
        }

        if (isSaveLocal)
        {
            StartCoroutine(DestroyDelay());
        }
    }

    /// <summary>
    /// Level-editor cancel: it releases the footprint and sets isDestroy so MoveFinish ignores the
    /// structure, then deactivates the object rather than destroying it.
    /// </summary>
    public void CancelConstructionInLevelEditor()
    {
        if (M_WorkerHouse != null)
        {
            M_WorkerHouse.StopWork();
        }

        ResetLawns(true);

        if (fenceObj != null)
        {
            fenceObj.SetActiveRecursively(false);
        }
        if (timeObj != null)
        {
            timeObj.SetActiveRecursively(false);
        }
        IsConstructionFinish = true;
        IsConstructioning = false;
        LeftUpgradeTime = 0;
        IsUpgrade = false;
        isCheck = false;
        isDestroy = true;

        if (Managers.self != null)
        {
            Managers.self.IsMoveBuilding = false;
        }

        if (LevelEditor.self != null)
        {
            LevelEditor.self.IsMoveBuilding = false;
        }

        SubmitData("cancelStructureAddReq", "CancelConstructionInLevelEditor()");
        gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Public entry point for the delayed destroy; it needs an active object to run the coroutine.
    /// </summary>
    public void DestroyObj()
    {
        StartCoroutine(DestroyDelay());
    }

    /// <summary>
    /// Releases the footprint and sets isDestroy before the wait, so a MoveFinish during the 0.1 s
    /// returns at once. The shared move arrows and highlights are moved under the parent first,
    /// because destroying this GameObject also destroys its children.
    /// </summary>
    protected virtual IEnumerator DestroyDelay()
    {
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

        yield return new WaitForSeconds(0.1f);

        Destroy(gameObject);
    }

    /// <summary>
    /// Virtual; 1 means any town hall level allows the upgrade unless a subclass raises it.
    /// </summary>
    protected virtual int GetTownLevelLimit()
    {
        return 1;
    }

    /// <summary>
    /// Plays the upgrade effect for 0.8 s. It takes a hidden instance out of the pool list or
    /// fetches a new one, places it one unit in front of the image at twice the broken-effect
    /// scale, and afterwards returns it to the "BuildingUpgrade" list and deactivates it.
    /// </summary>
    protected IEnumerator PlayUpgradeAnim()
    {
        GameObject tempUpgradeObj;
        if (Map.HideObjPools.TryGetValue("BuildingUpgrade", out tempList) && tempList.Count > 0)
        {
            tempUpgradeObj = tempList[0];
            tempList.RemoveAt(0);

            tempUpgradeObj.transform.parent = mTransform;
            tempUpgradeObj.active = true;
            tempUpgradeObj.transform.localPosition = mBuildingDataItem.buildingImagePos + Vector3.forward * -1;
            tempUpgradeObj.GetComponent<tk2dAnimatedSprite>().scale = BuildingBrokenSet.self.allScales[(int)(byte)M_LawnRange] * 2;
            tempUpgradeObj.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            tempUpgradeObj = ObjectPools.self.GetNeedObject("BuildingUpgrade");
            tempUpgradeObj.transform.parent = mTransform;
            tempUpgradeObj.transform.localPosition = mBuildingDataItem.buildingImagePos + Vector3.forward * -1;
            tempUpgradeObj.GetComponent<tk2dAnimatedSprite>().scale = BuildingBrokenSet.self.allScales[(int)(byte)M_LawnRange] * 2;
            tempUpgradeObj.GetComponent<tk2dAnimatedSprite>().Play();
        }

        yield return new WaitForSeconds(0.8f);

        if (Map.HideObjPools.TryGetValue("BuildingUpgrade", out tempList))
        {
            tempList.Add(tempUpgradeObj);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(tempUpgradeObj);

            Map.HideObjPools.Add("BuildingUpgrade", tempList);
        }

        if (tempUpgradeObj != null)
        {
            tempUpgradeObj.active = false;
        }
    }

    /// <summary>
    /// Picks where a worker stands while building. Random.Range(0, 3) returns 0, 1 or 2, selecting
    /// the left, right or bottom cell, and the returned direction is the opposite side (left cell
    /// gives Right). For Area_3_3 (factor 4) at (10, 10): left (14, 6), right (6, 14), bottom (14,
    /// 14).
    /// </summary>
    public PlayAnimDirection GetWorkerBuiltPosition(ref byte raw, ref byte column)
    {
        PlayAnimDirection tempReturn = PlayAnimDirection.Bottom;
        int tempRandIndex = UnityEngine.Random.Range(0, 3);
        switch (tempRandIndex)
        {
            case 0:
                GetLeftBuiltPos(ref raw, ref column);
                tempReturn = PlayAnimDirection.Right;
                break;
            case 1:
                GetRightBuiltPos(ref raw, ref column);
                tempReturn = PlayAnimDirection.Left;
                break;
            case 2:
                GetBottomBuiltPos(ref raw, ref column);
                tempReturn = PlayAnimDirection.Top;
                break;
        }

        return tempReturn;
    }

    private void GetLeftBuiltPos(ref byte raw, ref byte column)
    {
        raw = (byte)(Raw + GetRangeFactor());
        column = (byte)(Column - GetRangeFactor());
    }

    private void GetRightBuiltPos(ref byte raw, ref byte column)
    {
        raw = (byte)(Raw - GetRangeFactor());
        column = (byte)(Column + GetRangeFactor());
    }

    private void GetBottomBuiltPos(ref byte raw, ref byte column)
    {
        raw = (byte)(Raw + GetRangeFactor());
        column = (byte)(Column + GetRangeFactor());
    }

    /// <summary>
    /// Distance from the centre to the worker's cell: Point and Area_1_1 give 2 and Area_n_n gives
    /// n + 1, one cell beyond the ownership ring SetRange writes; any other range gives 1.
    /// </summary>
    private int GetRangeFactor()
    {
        int tempReturn = 1;
        switch (M_BuildingRange)
        {
            case BuildingRange.Point:
                tempReturn = 2;
                break;
            case BuildingRange.Area_1_1:
                tempReturn = 2;
                break;
            case BuildingRange.Area_2_2:
                tempReturn = 3;
                break;
            case BuildingRange.Area_3_3:
                tempReturn = 4;
                break;
            case BuildingRange.Area_4_4:
                tempReturn = 5;
                break;
            case BuildingRange.Area_5_5:
                tempReturn = 6;
                break;
        }

        return tempReturn;
    }
    /// <summary>
    /// Empty hook that resource subclasses override to react to damage.
    /// </summary>
    protected virtual void PlayResourcesLostEffect(int damage)
    {

    }

    /// <summary>
    /// Empty hook for subclasses that store resources.
    /// </summary>
    public virtual void SetResourcesStorage(int storage)
    {
    }
    #endregion Construction Functions End

    /// <summary>
    /// Only runs while the tutorial shows building arrows. The guide arrow is created once and
    /// reused; "Button_OK" puts it over the OK sprite one unit in front of the button, "Select"
    /// puts it above the structure, and any other mode only shows it.
    /// </summary>
    public void ShowTutorialArrow(string mode)
    {
        if (DotaTutorial.self != null && DotaTutorial.self.IsShowBuildingArrow)
        {
            if (arrow_TutorialTrans != null)
            {
                arrow_TutorialTrans.gameObject.SetActiveRecursively(true);

                if (mode.Equals("Button_OK"))
                {
                    arrow_TutorialTrans.position = new Vector3(mBuildingButton.button_OK_Sprite.transform.position.x,
                        mBuildingButton.button_OK_Sprite.transform.position.y,
                        button.transform.position.z - 1);
                }
                else if (mode.Equals("Select"))
                {
                    arrow_TutorialTrans.localPosition = new Vector3(0, 0, -450);
                }
            }
            else
            {
                GameObject tempObj = ObjectPools.self.GetNeedObject("Arrow_Tutorial");

                arrow_TutorialTrans = tempObj.transform;
                arrow_TutorialTrans.parent = mTransform;

                if (mode.Equals("Button_OK"))
                {
                    arrow_TutorialTrans.position = new Vector3(mBuildingButton.button_OK_Sprite.transform.position.x,
                        mBuildingButton.button_OK_Sprite.transform.position.y,
                        button.transform.position.z - 1);
                }
                else if (mode.Equals("Select"))
                {
                    arrow_TutorialTrans.localPosition = new Vector3(0, 0, -450);
                }
            }
        }
    }

    public void HideTutorialArrow()
    {
        if (arrow_TutorialTrans != null)
        {
            arrow_TutorialTrans.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Loads the prefab at CollectionDatas/&lt;MType&gt;/&lt;MType&gt;_&lt;ImageLevel&gt;_data from
    /// Resources and returns its sprite collection.
    /// </summary>
    protected tk2dSpriteCollectionData GetCollectionData()
    {
        GameObject tempObj = Resources.Load(@"CollectionDatas/" + MType.ToString() + "/" + MType.ToString() + "_" + ImageLevel + "_data") as GameObject;

        return tempObj.GetComponent<tk2dSpriteCollectionData>();
    }

    /// <summary>
    /// Switches the image to the collection for the current ImageLevel. Walls, Army_04, Defense_06,
    /// WorkerHouse, decorations and Hinder types keep their image. Defense_01 and Defense_04 take
    /// the sprite found by "LeftBottom" and "0", and every other type takes the one found by "0".
    /// </summary>
    protected virtual void ReplaceBuildingImage()
    {
        if (MType == AllBuildingName.Defense_02 ||
            MType == AllBuildingName.Army_04 ||
            MType == AllBuildingName.Defense_06 ||
            MType == AllBuildingName.WorkerHouse ||
            MType.ToString().Contains("Decorate") ||
            MType.ToString().Contains("Hinder"))
        {
            return;
        }
        else if (MType == AllBuildingName.Defense_01 || MType == AllBuildingName.Defense_04)
        {
            buildingImageCollectionData = GetCollectionData();
            mBuildingImageSprite.SwitchCollectionAndSprite(buildingImageCollectionData,
                Map.GetIndexInTargetCollectionData(buildingImageCollectionData,
                "LeftBottom",
                "0"));
        }
        else if (MType == AllBuildingName.Resource_03 || MType == AllBuildingName.Resource_04)
        {
            buildingImageCollectionData = GetCollectionData();
            mBuildingImageSprite.SwitchCollectionAndSprite(buildingImageCollectionData,
                Map.GetIndexInTargetCollectionData(buildingImageCollectionData, "0"));
        }
        else
        {
            buildingImageCollectionData = GetCollectionData();
            mBuildingImageSprite.SwitchCollectionAndSprite(buildingImageCollectionData,
                Map.GetIndexInTargetCollectionData(buildingImageCollectionData, "0"));
        }
    }
}
