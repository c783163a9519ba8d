/*
 * Runs one barracks' soldier training queue and keeps it saved. mTrainQueue holds ordered groups:
 * the code reads each group's first entry as the soldier type and its length as the count.
 * mTrainInfos holds types that finished training but found no housing. Update starts the head
 * soldier on two time bars, the local progressBar and the building's productionTimeBar.
 * progressBar's Finish event calls ProductionFinish, which places the soldier through
 * GenericSoldiers, dequeues it and calls SubmitData. SubmitData either rewrites this object's line
 * in TrainQueue.txt or sends the state to the server, where changeTotalTrainTimeReq waits two
 * seconds in Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using LitJson;

// ====================================================================================================================
/// <summary>
/// Train soldiers production line.
/// </summary>
public class TrainQueue : MonoBehaviour
{
    /// <summary>
    /// Callback for a soldier that has finished training.
    /// </summary>
    [HideInInspector]
    public delegate void DoSomething(AllSoldierNames mSoldiername, bool isSave);

    /// <summary>
    /// Finish : raised when a soldier has finished training.
    /// </summary>
    [HideInInspector]
    public event DoSomething Finish;


    #region -- Varables --
    //soldiers parent
    public Transform armyManParent;
    //position of the progress bar in fan
    public Transform originParent_progressBar;
    //position of the progress bar in temple
    public Transform tempParent_progressBar;
    //progress bar
    public GameObject progressBarObj;


    /// <summary>
    /// Its MReduceTime and Finish events drive ReduceTime and ProductionFinish once OnEnable hooks
    /// them. Update reads IsFilling with no null check, so this must be assigned.
    /// </summary>
    public TimeBar2 progressBar;


    //save all of sending soldiers
    protected List<string> keyList = new List<string>();
    /// <summary>
    /// keyList, dataList and typeList are parallel: entry i of each forms one field for
    /// SendMessageToSFX. Every sender clears them and refills them in the same order.
    /// </summary>
    protected List<string> dataList = new List<string>();
    protected List<SubmitDataType> typeList = new List<SubmitDataType>();

    #endregion

    #region -- Properites --

    /// <summary>
    /// TrainQueue : Train Queue
    /// </summary>
    private List<List<int>> mTrainQueue = new List<List<int>>();
    /// <summary>
    /// Index 0 is the group being trained. Example: [[3,3],[5]] means two soldiers of type 3, then
    /// one of type 5.
    /// </summary>
    public List<List<int>> MTrainQueue
    {
        set { mTrainQueue = value; }
        get { return mTrainQueue; }
    }

    /// <summary>
    /// TrainInfos : Train-Finish info Array
    /// </summary>
    private List<int> mTrainInfos = new List<int>();
    /// <summary>
    /// Holds one entry per soldier that finished but could not be housed. These entries count
    /// toward CurTrainSpace and CurTrainCount and are written as finishData.
    /// </summary>
    public List<int> MTrainInfos
    {
        set { mTrainInfos = value; }
        get { return mTrainInfos; }
    }

    /// <summary>
    /// Army_01 : Barracks building class
    /// </summary>
    private Army_01 mBuilding;
    /// <summary>
    /// Assigning subscribes to the building's productionTimeBar events, so the value must not be
    /// null.
    /// </summary>
    public Army_01 MBuilding
    {
        set
        {
            mBuilding = value;
            MBuilding.productionTimeBar.MReduceTime += ProductionReduceTime;
            MBuilding.productionTimeBar.Finish += ProductionFinish_BigMap;

        }
        get { return mBuilding; }
    }

    /// <summary>
    /// TotalCostElixirs : For Submit CostElixirs after update TrainQueue was completed immediately --Valid only when using local save mode
    /// </summary>
    public int TotalCostElixirs { set; get; }

    /// <summary>
    /// TotalGetElixirs : For Submit GetElixirs after update TrainQueue was completed immediately --Valid only when using local save mode
    /// </summary>
    public int TotalGetElixirs { set; get; }


    /// <summary>
    /// IsCostElixirs : Are any cost elixirs? -- Valid only when using local save mode
    /// </summary>
    public bool IsCostElixirs { set; get; }

    /// <summary>
    /// IsReturnElixirs: Are any returned elixirs?  -- Valid only when using local save mode
    /// </summary>
    public bool IsReturnElixirs { set; get; }

    /// <summary>
    /// Get Max Train Space.
    /// </summary>
    public int MaxTrainSpace
    {
        get 
        {
            if (mBuilding != null)
            {
                return mBuilding.MaxTrainCount;
            }
            
            // Without a building, no training space is available.
            return 0;
        }
    }

    /// <summary>
    /// Get CurTrainSpace
    /// </summary>
    public int CurTrainSpace
    {
        get
        {
            int mTrainSpace = 0;
            for (int i = 0; i < mTrainQueue.Count; i++)
            {
                // Config holds "<Type>_Space" as text, parsed as an int and multiplied by the
                // group size. Example: three soldiers with space 1, plus one waiting soldier with
                // space 5, gives 3 + 5 = 8. A non-numeric entry makes int.Parse throw.
                mTrainSpace += int.Parse(Config.GetString(((AllSoldierNames)mTrainQueue[i][0]).ToString() + "_Space")) * mTrainQueue[i].Count;
            }
            for (int i = 0; i < mTrainInfos.Count; i++)
            {
                mTrainSpace += int.Parse(Config.GetString(((AllSoldierNames)mTrainInfos[i]).ToString() + "_Space"));
            }

            return mTrainSpace;
        }
    }

    /// <summary>
    /// Get CurTrainCount
    /// </summary>
    public int CurTrainCount
    {
        get
        {
            int mTrainCount = 0;
            for (int i = 0; i < mTrainQueue.Count; i++)
            {
                // Counts every queued soldier, plus one per waiting entry in mTrainInfos.
                mTrainCount += mTrainQueue[i].Count;
            }
            if (mTrainInfos.Count > 0)
            {
                mTrainCount += mTrainInfos.Count;
            }

            return mTrainCount;
        }
    }

    /// <summary>
    /// IsContiuneProduction : Can continue production soldier or not.
    /// </summary>
    public bool IsContiuneProduction { set; get; }

    /// <summary>
    /// IsGenericSoldier : For production next soldier
    /// </summary>
    public bool IsGenericSoldier { set; get; }


    /// <summary>
    /// IsSendFinish : Send the finish message to Managers or not.
    /// </summary>
    public bool IsSendFinish { set; get; }

    /// <summary>
    /// IsModeTwo : IsModeTwo = IsReconnection = IsLoadLocalData
    /// </summary>
    public bool IsModeTwo { set; get; }

    /// <summary>
    /// IsStop : For ItemManagers.save().
    /// </summary>
    public bool IsStop { set; get; }

    /// <summary>
    /// LeftTrainTime : Finish time of currently train.
    /// </summary>
    public int LeftTrainTime { set; get; }

    /// <summary>
    /// TotalTrainTime: For ItemButtonData.cs button is maximum, you need to reduce the rest of estimated time for training
    /// </summary>
    public int TotalTrainTime { set; get; }

    #endregion


    #region -- Local varables --
    /// <summary>
    /// Cached in Awake. Its name is the record key in TrainQueue.txt and the "flag" field sent to
    /// the server.
    /// </summary>
    private Transform mTransform;
    /// <summary>
    /// Scratch buffer holding the save file's lines while this object's line is replaced.
    /// </summary>
    private List<string> readLines = new List<string>();

    /// <summary>
    /// Last remaining time reported by progressBar through ReduceTime. SubmitData uses it to
    /// compute finishTime.
    /// </summary>
    private int leftTime;
    /// <summary>
    /// leftTime : TrainQueue leftTime.
    /// </summary>
    public int LeftTime
    {
        set { leftTime = value; }
        get { return leftTime; }
    }
    #endregion


    #region -- Private or Protected methods --
    private void Awake()
    {
        mTransform = transform;

        // this is the only time we need to find ArmyManParent.
        armyManParent = GameObject.FindGameObjectWithTag("ArmyManParent").transform;

        //this is the only time find ProgressBarPosTrans.
        tempParent_progressBar = ToolsManagers.self.ProgressBarPosTrans;
    }

    /// <summary>
    /// Pairs with OnDisable, so a disabled queue receives no bar callbacks.
    /// </summary>
    private void OnEnable()
    {
        if (progressBar != null)
        {
            progressBar.MReduceTime += ReduceTime;
            progressBar.Finish += ProductionFinish;
        }

        if (MBuilding != null)
        {
            MBuilding.productionTimeBar.MReduceTime += ProductionReduceTime;
            MBuilding.productionTimeBar.Finish += ProductionFinish_BigMap;
        }
    }

    private void OnDisable()
    {
        if (progressBar != null)
        {
            progressBar.MReduceTime -= ReduceTime;
            progressBar.Finish -= ProductionFinish;
        }

        if (MBuilding != null)
        {
            MBuilding.productionTimeBar.MReduceTime -= ProductionReduceTime;
            MBuilding.productionTimeBar.Finish -= ProductionFinish_BigMap;
        }
    }

    private void Start()
    {
        // A queue that already holds groups at start, such as loaded data, flags a pending start
        // so Update begins training on the first frame.
        IsGenericSoldier = mTrainQueue.Count == 0 ? false : true;
    }


    /// <summary>
    /// Debounce timer for changeTotalTrainTimeReq. Each request resets it, so requests at t=0 and
    /// t=1.5 collapse into one send at about t=3.5.
    /// </summary>
    private float curTime_DelaySubmit = 0.0f;
    private float duration_DelaySubmit = 2.0f;
    private bool isDelaySubmit = false;
    private void Update()
    {

        // Clearing IsGenericSoldier first makes this a one-shot start. It fires again only after
        // ProductionFinish sets the flag.
        if (IsContiuneProduction && IsGenericSoldier && !progressBar.IsFilling)
        {
            IsGenericSoldier = false;

            if (mTrainQueue.Count != 0)
            {
                // ProductionSoldiers must run before ProductionSoldiers_BigMap, because the latter
                // clears IsModeTwo and the former would then ignore LeftTrainTime. IsSendFinish
                // doubles as isShow, choosing which anchor the bar sits on.
                ProductionSoldiers((AllSoldierNames)mTrainQueue[0][0], IsSendFinish);
                ProductionSoldiers_BigMap((AllSoldierNames)mTrainQueue[0][0]);
            }
            else
            {
                IsGenericSoldier = false;
            }
        }

        if (isDelaySubmit)
        {
            curTime_DelaySubmit += Time.deltaTime;

            if (curTime_DelaySubmit >= duration_DelaySubmit)
            {
                isDelaySubmit = false;
                curTime_DelaySubmit = 0.0f;

                keyList.Clear();
                dataList.Clear();
                typeList.Clear();

                // Every request here starts with the credentials stored in PlayerPrefs.
                keyList.Add("userName");
                dataList.Add(PlayerPrefs.GetString("CurUserName"));
                typeList.Add(SubmitDataType.STRING);

                keyList.Add("password");
                dataList.Add(PlayerPrefs.GetString("CurPassword"));
                typeList.Add(SubmitDataType.STRING);


                // Sends the elixir total gathered while the timer ran and zeroes it, so the next
                // window starts from 0.
                if (IsCostElixirs)
                {
                    IsCostElixirs = false;
                    keyList.Add("elixir");
                    dataList.Add(TotalCostElixirs.ToString());
                    typeList.Add(SubmitDataType.INT);
                    TotalCostElixirs = 0;
                    Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "removeElixirReq");
                }

                if (IsReturnElixirs)
                {
                    IsReturnElixirs = false;
                    keyList.Add("elixir");
                    dataList.Add(TotalGetElixirs.ToString());
                    typeList.Add(SubmitDataType.INT);
                    TotalGetElixirs = 0;
                    Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "addElixirReq");
                }

                // SubmitDataToServer clears the three lists and rebuilds them, so the elixir
                // fields above are not part of this request.
                SubmitDataToServer("changeTotalTrainTimeReq");
            }
        }
    }

    /// <summary>
    /// Will call back when time pass event is occurred.
    /// </summary>
    /// <param name="leftTime"></param>
	public void ReduceTime(int leftTime)
    {
        this.leftTime = leftTime;
        if (ItemManagers.self == null)
        {
            Debug.LogWarning("Line 163 ---< " + gameObject.name + " >--- | Warning : ItemManagers.self == null !");
            return;
        }
        
        // Refreshes the item panel only while it is active. The time is stored above either way.
        if (ItemManagers.self.gameObject.active)
            ItemManagers.self.RefreshShowData();
    }

    /// <summary>
    /// Will call back when time pass event is occurred.
    /// </summary>
    /// <param name="leftTime"></param>
    public void ProductionReduceTime(int leftTime)
    {
    }

    /// <summary>
    /// Will call back when time out event is occurred.
    /// </summary>
    public void ProductionFinish()
    {
        //Can you don't add soldier or not?
        if (!IsContiuneProduction)
            return;

        // Lets Update start the next soldier on the following frame.
        IsGenericSoldier = true;

        if (progressBar != null)
            progressBar.Reset();


        // Reads mTrainQueue[0][0], so the queue must be non-empty when the bar finishes. On
        // failure, GenericSoldiers has also cleared IsContiuneProduction, so Update starts nothing
        // further. The type goes to mTrainInfos to wait for housing.
        if (GenericSoldiers((AllSoldierNames)mTrainQueue[0][0], MBuilding.DoorPos))
        {
            if (IsSendFinish)
                Finish((AllSoldierNames)mTrainQueue[0][0], true);
        }
        else
        {
            mTrainInfos.Add(mTrainQueue[0][0]);
            IsStop = true;

            if (IsSendFinish)
            {
                Finish((AllSoldierNames)mTrainQueue[0][0], true);
                ItemManagers.self.Stop(IsStop);
                HideProgressBar(false);
            }
        }


        // Only this branch dequeues. When IsSendFinish is true, the queue is left unchanged here,
        // and the bar is moved back to the temple anchor only if groups remain and no soldier is
        // waiting.
        if (!IsSendFinish)
        {
            // Removes one soldier from the head group and drops the group once it is empty.
            // Example: [[3,3],[5]] becomes [[3],[5]], then [[5]].
            mTrainQueue[0].RemoveAt(0);
            if (mTrainQueue[0].Count == 0)
            {
                mTrainQueue.RemoveAt(0);
            }

            if (mTrainQueue.Count == 0)
            {
                mTrainQueue.Clear();
            }
        }
        else
        {
            if (mTrainQueue.Count > 0 && mTrainInfos.Count == 0)
                HideProgressBar(true);
        }

        // Always reports the finish. Once the queue is empty, a pause request is sent as well.
        SubmitData("trainFinishReq", "ProductionFinish");

        if (mTrainQueue.Count == 0)
        {
            //save all of sending soldiers
            SubmitData("startPauseTrainQueueReq", "ProductionFinish");
        }
    }


    public void ProductionFinish_BigMap()
    {
        // Only resets the building bar. Spawning and dequeuing happen in ProductionFinish.
        if (mTrainQueue.Count == 0 || IsContiuneProduction == false)
            return;

        if (mBuilding != null)
        {
            mBuilding.productionTimeBar.Reset();
        }


    }




    /// <summary>
    /// Generic soldiers
    /// </summary>
    private bool GenericSoldiers(AllSoldierNames mSoldiersName, int posIndex)
    {
        // The soldier's housing space, read from config as in CurTrainSpace.
        int mTempSpace = int.Parse(Config.GetString(mSoldiersName.ToString() + "_Space"));

        // With no map space, production halts and nothing is spawned.
        if (!Map.CheckEmptySpace(mTempSpace))
        {
            IsContiuneProduction = false;
            return false;
        }

        // Takes a pooled object and places it on the map cell given by posIndex, the building's
        // door.
        GameObject mSoldier = ObjectPools.self.GetNeedObject(mSoldiersName.ToString());
        mSoldier.transform.parent = armyManParent;
        mSoldier.transform.position = Map.MapsInfos[posIndex].Position;

        // Finds the component whose type name equals the enum name.
        ArmyMan mArmyMan = mSoldier.GetComponent(System.Type.GetType(mSoldiersName.ToString())) as ArmyMan;

        int mTotalHaveSpace = 0;
        int mCurrentHousingSoldierIndex = 0;

        // The first camp with at least mTempSpace free takes the soldier. Its TotalSpace grows by
        // HousingSpace, and its per-type count in CampInfo goes up by one, or starts at 1.
        // Example: a camp with max 20 and total 17 fits space 3 and ends at total 20.
        for (int k = 0; k != Map.TotalHouse.Count; k++)
        {
            if (Map.TotalHouse[k].MaxTotalSpace - Map.TotalHouse[k].TotalSpace >= mTempSpace)
            {
                Map.TotalHouse[k].TotalSpace += mArmyMan.HousingSpace;
                mArmyMan.CampBuilding = Map.TotalHouse[k];

                mCurrentHousingSoldierIndex 
                    = (byte)System.Enum.Parse(typeof(AllSoldierNames), mArmyMan.MType);

                if (Map.TotalHouse[k].CampInfo.TryGetValue(
                    mCurrentHousingSoldierIndex, out mTotalHaveSpace))
                {
                    mTotalHaveSpace++;
                    Map.TotalHouse[k].CampInfo[mCurrentHousingSoldierIndex] = mTotalHaveSpace;;
                }
                else
                {
                    Map.TotalHouse[k].CampInfo.Add(mCurrentHousingSoldierIndex, 1);
                }
                break;
            }
        }

        // The soldier then walks from the door cell to its camp.
        mArmyMan.M_SoldierStatus = SoldierStatus.GoBack;
        mArmyMan.OpenJumpMode = true;
        mArmyMan.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
        mArmyMan.StartMovement();

        // Records one soldier of this type in the chosen camp.
        Managers.self.AddBarracksInfo((byte)mSoldiersName, mArmyMan.CampBuilding.ObjectId, mSoldiersName.ToString() + "_1", 1, 0);
        return true;
    }


    /// <summary>
    /// Stop produce this soldier.
    /// </summary>
	public void Reset()
    {
        // Stops both bars and hides the building's bar, and returns the local bar to its original
        // anchor.
        if (progressBar != null)
        {
            progressBar.IsFilling = false;
            progressBar.Reset();

            HideProgressBar(false);
        }

        if (mBuilding != null)
        {
            mBuilding.productionTimeBar.IsFilling = false;
            mBuilding.productionTimeBar.Reset();
            mBuilding.productionBar.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Hide or Show progress bar
    /// </summary>
    public void HideProgressBar(bool isShow)
    {
        if (this.progressBarObj == null)
        {
            Debug.LogWarning("Line 294 ---< " + gameObject.name + " >--- | Warning : progressBarObj == null !");
            return;
        }

        // The bar is deactivated before reparenting and reactivated after, with local position and
        // scale reset, so it sits exactly on the new anchor. isShow true means the temple anchor
        // and false means the original one. Either way the bar ends active.
        progressBarObj.SetActiveRecursively(false);

        progressBarObj.transform.parent = isShow ? tempParent_progressBar : originParent_progressBar;
        progressBarObj.transform.localPosition = Vector3.zero;
        progressBarObj.transform.localScale = Vector3.one;

        progressBarObj.SetActiveRecursively(true);
    }


    private void ProductionSoldiers_BigMap(AllSoldierNames mSoldierName) 
    {
        if (mBuilding == null) 
        {
            Debug.LogWarning("Line 336 ---< " + gameObject.name + " >--- | Warning : mBuilding == null ! ");
            return;
        }

        // Restarts the building bar and shows the head type's icon.
        mBuilding.productionTimeBar.Reset();
        MBuilding.productionBar.gameObject.SetActiveRecursively(true);
        MBuilding.productionBar.icon.spriteName = "Icon_" + mSoldierName.ToString();
        
        MBuilding.productionTimeBar.TotalFillTime = 
            int.Parse(Config.GetString(mSoldierName.ToString() + "_TrainTime"));
        
        // After a resume (IsModeTwo), the bar continues from LeftTrainTime, otherwise from the
        // full time. Example: a train time of 20 and LeftTrainTime of 7 give total 20 and left 7.
        MBuilding.productionTimeBar.LeftFillTime = IsModeTwo ?
            LeftTrainTime : int.Parse(Config.GetString(mSoldierName.ToString() + "_TrainTime"));
        
        MBuilding.productionTimeBar.IsFilling = true;
        // Cleared here so only the first soldier after a resume uses LeftTrainTime.
        IsModeTwo = false;
    }

    /// <summary>
    /// Add soldier to train queue;
    /// </summary>
    private void ProductionSoldiers(AllSoldierNames mSoldierName, bool isShow)
    {
        // Places the bar before it starts filling.
        HideProgressBar(isShow);

        progressBar.TotalFillTime = int.Parse(Config.GetString(mSoldierName.ToString() 
            + "_TrainTime"));

        progressBar.LeftFillTime = IsModeTwo 
            ? LeftTrainTime : int.Parse(Config.GetString(mSoldierName.ToString() 
            + "_TrainTime"));

        progressBar.IsFilling = true;
    }

    /// <summary>
    /// invoke from somers -- ItemManagers.cs
    /// </summary>
    public void FinishNow()
    {
        // Stops both bars first, so neither raises its finish callback while the queue is drained.
        Reset();
        StartCoroutine(GenericSoldiersByNow());
    }

    /// <summary>
    /// Generic soldiers : by finish now;
    /// 
    /// Invoke when user push "finsh now" button.
    /// </summary>
    private IEnumerator GenericSoldiersByNow()
    {

        if (progressBar != null)
        {
            progressBar.Reset();
        }

        // Stops Update from starting bars while the loop runs.
        IsGenericSoldier = false;

        int index = 0;

        // Uses the same per-soldier steps as ProductionFinish. The loop ends when the queue
        // empties or GenericSoldiers clears IsContiuneProduction for lack of space.
        while (mTrainQueue.Count > 0)
        {
            index++;
            if (!IsContiuneProduction)
                break;

            if (GenericSoldiers((AllSoldierNames)mTrainQueue[0][0], MBuilding.DoorPos))
            {
                if (IsSendFinish)
                    Finish((AllSoldierNames)mTrainQueue[0][0], true);
            }
            else
            {
                mTrainInfos.Add(mTrainQueue[0][0]);
                IsStop = true;

                if (IsSendFinish)
                {
                    Finish((AllSoldierNames)mTrainQueue[0][0], true);
                    ItemManagers.self.Stop(IsStop);
                    HideProgressBar(false);
                }
            }


            if (!IsSendFinish)
            {
                mTrainQueue[0].RemoveAt(0);
                if (mTrainQueue[0].Count == 0)
                {
                    mTrainQueue.RemoveAt(0);
                }

                if (mTrainQueue.Count == 0)
                {
                    mTrainQueue.Clear();
                }
            }

            // Yields after every second soldier to spread the spawning over frames. Example: five
            // soldiers yield after the second and the fourth.
            if (index % 2 == 0)
            {
                yield return 1;
            }
        }

        //submit mTrainInfos-data to server.
        SubmitData("trainFinishReq", "GenericSoldiersByNow()");
        // Lets a frame pass between the two submits.
        yield return 2;

        //save all of sending soldiers
        SubmitData("startPauseTrainQueueReq", "GenericSoldiersByNow()");
    }
    #endregion

    #region -- Public methods --
    public void SubmitData(string operatorName, string methodName)
    {
        // Calls tagged with this exact method name skip the local file and take only the server
        // path.
        if (methodName != "Managers.self.ReadTrainData()!")
        {
            // In local-save mode, or with an empty operator name, the state is written to
            // TrainQueue.txt instead of being sent.
            if (Managers.self.IsSaveLocal || operatorName == string.Empty)
            {
                StringBuilder builder = new StringBuilder();
                JsonWriter w = new JsonWriter(builder);

                w.WriteObjectStart();

                w.WritePropertyName("operator");
                // "operator" and "operator2" say whether queued and waiting soldiers exist. When a
                // list is empty, its data field below is the string "null", not a JSON null.
                w.Write(mTrainQueue.Count > 0 ? "Y" : "N");

                w.WritePropertyName("operator2");
                w.Write(mTrainInfos.Count > 0 ? "Y" : "N");


                #region -- Write Train-queue data --
                //Write Train-queue data.
                if (mTrainQueue.Count > 0)
                {
                    w.WritePropertyName("data");
                    w.WriteArrayStart();
                    for (int i = 0; i != mTrainQueue.Count; i++)
                    {
                        w.WriteObjectStart();
                        w.WritePropertyName("type");
                        w.Write(mTrainQueue[i][0]);
                        w.WritePropertyName("count");
                        w.Write(mTrainQueue[i].Count);
                        w.WriteObjectEnd();
                    }
                    w.WriteArrayEnd();
                }
                else
                {
                    w.WritePropertyName("data");
                    w.Write("null");
                }
                #endregion

                #region -- // Write Train-finish data --
                if (mTrainInfos.Count > 0)
                {
                    w.WritePropertyName("finishData");
                    w.WriteArrayStart();
                    for (int i = 0; i != mTrainInfos.Count; i++)
                    {
                        w.WriteObjectStart();
                        w.WritePropertyName("type");
                        w.Write(mTrainInfos[i]);
                        w.WriteObjectEnd();
                    }
                    w.WriteArrayEnd();
                }
                else
                {
                    w.WritePropertyName("finishData");
                    w.Write("null");
                }
                #endregion

                //Write totalTrainTime.
                int totalTrainTime = 0;
                int finishTime = 0;

                int tempTotalTrainTime = 0;
                int trainTimeFirstItem = 0;
                // totalTrainTime is the sum over all groups of train time times count, including
                // the soldier in progress. trainTimeFirstItem is the head group's single-soldier
                // time.
                for (int i = 0; i < mTrainQueue.Count; i++)
                {
                    tempTotalTrainTime = int.Parse(Config.GetString(((AllSoldierNames)mTrainQueue[i][0]).ToString() + "_TrainTime"));
                    tempTotalTrainTime *= mTrainQueue[i].Count;
                    totalTrainTime += tempTotalTrainTime;

                    if (i == 0)
                    {
                        trainTimeFirstItem = int.Parse(Config.GetString(((AllSoldierNames)mTrainQueue[i][0]).ToString() + "_TrainTime"));
                    }
                }

                // finishTime is the time already spent on the current soldier, forced to 0 while
                // soldiers are waiting and clamped at 0. Example: a train time of 20 with leftTime
                // 7 gives 13.
                finishTime = mTrainInfos.Count > 0 ? 0 : trainTimeFirstItem - leftTime;
                finishTime = finishTime < 0 ? 0 : finishTime;
                finishTime = finishTime < 0 ? 0 : finishTime;
                w.WritePropertyName("totalTrainTime");
                w.Write(totalTrainTime);
                w.WritePropertyName("finishTime");
                w.Write(finishTime);

                w.WriteObjectEnd();




                // Editor and desktop use dataPath. Android and iOS use persistentDataPath.
                string fileDirPath = Application.dataPath;
                if (Application.platform == RuntimePlatform.Android || 
                    Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    fileDirPath = Application.persistentDataPath;
                }


                //Update game data to file
                bool mIsAddNew = true;
                readLines.Clear();

                string line;
                // File.OpenText throws if the file is missing, so TrainQueue.txt must already
                // exist.
                StreamReader theReader = File.OpenText(fileDirPath + "/TrainQueue.txt");
                using (theReader)
                {
                    // Blank lines are skipped and so are dropped when the file is rewritten.
                    do
                    {
                        line = theReader.ReadLine();
                        if (line != null)
                        {
                            if (line == string.Empty) 
                                continue;

                            readLines.Add(line);
                        }
                    }
                    while (line != null);
                }
                using (StreamWriter theWriter = new StreamWriter(fileDirPath + "/TrainQueue.txt"))
                {
                    for (int i = 0; i < readLines.Count; i++)
                    {
                        // Each line is the owner's name followed directly by its JSON. The key is
                        // the text before the first '{', so every line must contain one, or
                        // Substring throws. A matching line is replaced in place.
                        if (mTransform.name == readLines[i].Substring(0, readLines[i].IndexOf('{')))
                        {
                            readLines[i] = mTransform.name + builder.ToString();
                            mIsAddNew = false;
                        }
                        theWriter.WriteLine(readLines[i]);
                    }
                    // With no matching line, this object's record is appended.
                    if (mIsAddNew || readLines.Count == 0)
                        theWriter.WriteLine(mTransform.name + builder.ToString());
                }
            }
            else
            {
                if (Managers.self.IsSaveLocal == false)
                {
                    // Train-time changes are debounced through Update. Other requests go straight
                    // out.
                    if (operatorName == "changeTotalTrainTimeReq")
                    {
                        isDelaySubmit = true;
                        curTime_DelaySubmit = 0.0f;
                    }
                    else
                    {
                        SubmitDataToServer(operatorName);
                    }
                    
                }
            }
        }
        else
        {

            if (Managers.self.IsSaveLocal == false)
            {
                if (operatorName == "changeTotalTrainTimeReq")
                {
                    isDelaySubmit = true;
                    curTime_DelaySubmit = 0.0f;
                }
                else
                {
                    SubmitDataToServer(operatorName);
                }
            }
        }
    }

    //save all of sending soldiers
    private void SubmitDataToServer(string operatorName) 
    {
        // Fields are credentials, the flag (this object's name), operator, operator2, data,
        // finishData and totalTrainTime. Unlike the local file, there is no finishTime.
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();


        #region ###Write user info###
        keyList.Add("userName");
        dataList.Add(PlayerPrefs.GetString("CurUserName"));
        typeList.Add(SubmitDataType.STRING);

        keyList.Add("password");
        dataList.Add(PlayerPrefs.GetString("CurPassword"));
        typeList.Add(SubmitDataType.STRING);

        keyList.Add("flag");
        dataList.Add(mTransform.name);
        typeList.Add(SubmitDataType.STRING);
        #endregion
        #region ###Write operator###
        keyList.Add("operator");
        dataList.Add(mTrainQueue.Count > 0 ? "Y" : "N");
        typeList.Add(SubmitDataType.STRING);
        #endregion
        #region ###Write operator2###
        keyList.Add("operator2");
        dataList.Add(mTrainInfos.Count > 0 ? "Y" : "N");
        typeList.Add(SubmitDataType.STRING);
        #endregion
        #region ###Write data###
        //Write Train-queue data.
        string mDataStr = string.Empty;
        // Same {type, count} array as the local file, sent as a JSON string, or "null" when empty.
        if (mTrainQueue.Count > 0)
        {
            StringBuilder builder = new StringBuilder();
            JsonWriter w = new JsonWriter(builder);
            w.WriteArrayStart();

            for (int i = 0; i != mTrainQueue.Count; i++)
            {
                w.WriteObjectStart();
                w.WritePropertyName("type");
                w.Write(mTrainQueue[i][0]);
                w.WritePropertyName("count");
                w.Write(mTrainQueue[i].Count);
                w.WriteObjectEnd();
            }

            w.WriteArrayEnd();
            mDataStr = builder.ToString();
        }
        else
        {
            mDataStr = "null";
        }

        keyList.Add("data");
        dataList.Add(mDataStr);
        typeList.Add(SubmitDataType.STRING);
        #endregion
        #region ###Write data2###
        //Write Train-finish data.
        string mDataStr2 = string.Empty;
        if (MTrainInfos.Count > 0)
        {
            StringBuilder builder = new StringBuilder();
            JsonWriter w = new JsonWriter(builder);
            w.WriteArrayStart();

            for (int i = 0; i != MTrainInfos.Count; i++)
            {
                w.WriteObjectStart();
                w.WritePropertyName("type");
                w.Write(MTrainInfos[i]);
                w.WriteObjectEnd();
            }

            w.WriteArrayEnd();
            mDataStr2 = builder.ToString();
        }
        else
        {
            mDataStr2 = "null";
        }
        keyList.Add("finishData");
        dataList.Add(mDataStr2);
        typeList.Add(SubmitDataType.STRING);
        #endregion

        //Write totalTrainTime.
        int mTotalTrainTime = 0;
        int mTempTotalTrainTime = 0;
        // Same total as in SubmitData: per-soldier time times count for each group.
        for (int i = 0; i < mTrainQueue.Count; i++)
        {
            mTempTotalTrainTime = int.Parse(Config.GetString(((AllSoldierNames)mTrainQueue[i][0]).ToString() + "_TrainTime"));
            mTempTotalTrainTime *= mTrainQueue[i].Count;
            mTotalTrainTime += mTempTotalTrainTime;
        }


        keyList.Add("totalTrainTime");
        dataList.Add(mTotalTrainTime.ToString());
        typeList.Add(SubmitDataType.INT);

        // operatorName is the request name the server receives.
        Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, operatorName);
    }
    #endregion
}
