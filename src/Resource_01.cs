/*
 * Drives an elixir-producing building whose stock the player collects. Start derives
 * ProductionSpeed from OutputPerHour and the showNum threshold. Update then adds one unit to
 * Storage every ProductionSpeed seconds while IsProduction holds, and reveals the collection
 * marker attached in Init once showNum is reached. Collection moves Storage into the player's
 * total through Map.StorageAdd, plays effects and reports the gain and the remainder. Upgrading
 * halts production until Button_FinishNow or ContructionFinish reloads the level stats and
 * restarts it. Unless isSaveLocal is set, these actions are also sent through Map.LogicConnection.
 */
using System.Text;
using LitJson;
using UnityEngine;

public class Resource_01 : ResourceBuilding
{
    /// <summary>
    /// Gates production in Update; cleared while upgrading and set again when construction
    /// finishes.
    /// </summary>
    public bool IsProduction { get; set; }

    /// <summary>
    /// Pooled marker attached in Init; it fades through collectionTweenColor, and its collider is
    /// enabled only while the marker is shown.
    /// </summary>
    GameObject collectionObj;
    WJ_TweenColor collectionTweenColor;
    tk2dSprite collectSprite;

    /// <summary>
    /// Local offset of the marker under the building.
    /// </summary>
    public Vector3 collectionPos;
    /// <summary>
    /// Base colour of the floating collected-amount label, which fades to zero alpha.
    /// </summary>
    public Color color_Label_num;

    /// <summary>
    /// Seconds accumulated toward the next unit.
    /// </summary>
    private float curTime;
    /// <summary>
    /// Storage needed before the marker appears; set by CalculateShowNum.
    /// </summary>
    private int showNum;

    void Start()
    {
        // ProductionSpeed must exist before Update uses it. Production starts only when the
        // building is not stopped, not upgrading, has no time left, and no LevelEditor.self is
        // present.
        CalculateProduction();
        IsProduction = !IsStopWork && !IsUpgrade && LeftUpgradeTime == 0 && LevelEditor.self == null ? true : false;
        CalculateShowNum();
    }

    void Update()
    {
        if (IsProduction)
        {
            // Subtracting ProductionSpeed instead of resetting carries leftover time forward, so
            // ProductionSpeed 3.6 and curTime 3.65 leaves 0.05 s. If OutputPerHour is 0, float
            // division makes ProductionSpeed infinite and nothing is produced.
            curTime += Time.deltaTime;
            if (curTime >= ProductionSpeed)
            {
                curTime -= ProductionSpeed;
                Storage++;
                Storage = Storage > MaxStorage ? MaxStorage : Storage;

                // The marker is offered only when Managers.self exists and the player is neither
                // buying nor moving a building.
                if (Storage >= showNum && Managers.self != null && !Managers.self.IsBuyBuildingMode && !Managers.self.IsMoveBuilding)
                {
                    ShowCollection();
                }
            }
        }
    }

    /// <summary>
    /// Builds the JSON object sent as "data" with an upgrade. Position, level and Storage are
    /// written as strings, the state flags as booleans.
    /// </summary>
    protected override StringBuilder SetMapInfoData()
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();

        writer.WritePropertyName("Raw");
        writer.Write(Raw.ToString());
        writer.WritePropertyName("Column");
        writer.Write(Column.ToString());
        writer.WritePropertyName("Level");
        writer.Write(Level.ToString());
        writer.WritePropertyName("IsFinish");
        writer.Write(IsConstructionFinish);
        writer.WritePropertyName("IsUpgrade");
        writer.Write(IsUpgrade);
        writer.WritePropertyName("IsConstructioning");
        writer.Write(IsConstructioning);
        writer.WritePropertyName("Storage");
        writer.Write(Storage.ToString());

        writer.WriteObjectEnd();

        return sb;
    }

    public override void Init(int raw, int column, bool isBuild)
    {
        // The base setup runs first, so mTransform is available for parenting the marker.
        base.Init(raw, column, isBuild);
        collectionObj = ObjectPools.self.GetNeedObject("Collection_Elixir");
        collectionObj.transform.parent = mTransform;
        collectionObj.name = "Collection_" + this.mTransform.name;
        collectionObj.transform.localPosition = collectionPos;
        // The marker starts invisible through zero alpha, with its collider disabled; the tween
        // and sprite come from its first child and are cached for ShowCollection and
        // HideCollection.
        collectionObj.transform.GetChild(0).GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        collectionObj.collider.enabled = false;

        collectionTweenColor = collectionObj.transform.GetChild(0).GetComponent<WJ_TweenColor>();
        collectSprite = collectionObj.transform.GetChild(0).GetComponent<tk2dSprite>();
    }

    public override void Button_FinishNow()
    {
        // The gem cost is derived from the time left on the bar; the method stops with a message
        // if the player lacks the gems.
        int count1 = WJ_Math.CalculateTimeConvertGemsCount(timeBar.LeftFillTime);
        if (count1 > Map.TotalGems)
        {
            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes12, Color.red);
            return;
        }

        Map.TotalGems -= count1;
        Map.RefreshMoney();

        // Records the spend for tracking under a key of building type and level.
        TrackingManager.self.GemsID = MType.ToString() + "_" + Level;
        TrackingManager.self.GemsCount = count1;

        StartCoroutine(PlayUpgradeAnim());

        if (timeObj != null && timeObj.active)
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
        // Only an upgrade raises Level and reloads stats. InitData reads the new level,
        // RefreshOutputPerHour recomputes the rate, and CalculateShowNum runs last because it uses
        // both Level and OutputPerHour.
        if (IsUpgrade)
        {
            IsUpgrade = false;
            IsConstructionFinish = true;
            Level++;
        
            InitData();
            RefreshOutputPerHour();
            CalculateShowNum();
            ReplaceBuildingImage();
        }
        // Upgrade and first build both end finished, with no time left and production restarted.
        LeftUpgradeTime = 0;
        IsConstructionFinish = true;

        SubmitData("timeToGemsReq", "Resource_01.Button_FinishNow()");
        IsProduction = true;

        // Also sends collectionResourceReq with the stored credentials and the object id.
        if (!isSaveLocal)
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

            keyList.Add("objectId");
            dataList.Add(ObjectId);
            typeList.Add(SubmitDataType.String);

            if (Map.LogicConnection != null)
            {
                Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "collectionResourceReq");
            }
            else
            {
                Debug.LogWarning("Line 248 ---< " + mTransform.name + " >--- | Map.LogicConnection == null !");
            }
        }
    }
    /// <summary>
    /// After the base finishing step, reloads the rate and threshold and restarts production, then
    /// sends the same collectionResourceReq as Button_FinishNow.
    /// </summary>
    public override void ContructionFinish()
    {
        base.ContructionFinish();
        RefreshOutputPerHour();
        CalculateShowNum();
        IsProduction = true;
        if (!isSaveLocal)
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

            keyList.Add("objectId");
            dataList.Add(ObjectId);
            typeList.Add(SubmitDataType.String);

            if (Map.LogicConnection != null)
            {
                Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "collectionResourceReq");
            }
            else
            {
                Debug.LogWarning("Line 205 ---< " + mTransform.name + " >--- | Map.LogicConnection == null !");
            }
        }
    }
    /// <summary>
    /// Reads the config for the current Level, not the next one, for example "Resource_01_2". It
    /// updates the rate and the cap, then ProductionSpeed.
    /// </summary>
    void RefreshOutputPerHour()
    {
        string json = Config.GetString(MType.ToString() + "_" + Level);
        JsonData jd = JsonMapper.ToObject<JsonData>(json);

        OutputPerHour = (short)(int)jd["rProductionRate"];
        MaxStorage = (int)jd["rStorageCapacity"];

        CalculateProduction();
    }

    /// <summary>
    /// Checks in order: town hall level, an idle worker, then cost. Each failure shows a message
    /// and returns. A cost shortfall opens the diamond tip panel with the costs and lefts filled in
    /// by CheckoutUpgradeCost. mWorkerInfo stored here is what Button_Upgrade_Continue uses, so
    /// that method expects a passing check first.
    /// </summary>
    public override void Button_Upgrade()
    {
        int townLevel = Map.TownLevel;
        int needMinTownLevel = GetTownLevelLimit();
        if (townLevel < needMinTownLevel)
        {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10207, needMinTownLevel), Color.red);
            return;
        }

        mWorkerInfo = Map.GetOneSleepWorker(this);
        if (!mWorkerInfo.isHaveIdleWorker)
        {
            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes15, Color.red);
            return;
        }

        int lefts = 0;
        int costs = 0;
        if (!CheckoutUpgradeCost(GetUpgradePrice(), ref lefts, ref costs))
        {
            if (ToolsManagers.self == null)
            {
                Debug.LogWarning("Line 179 ---< " + gameObject.name + " >--- | ToolsManagers.self == null !");
                return;
            }
            ToolsManagers.self.ShowDiamondTipPanel(costs, lefts, M_CoinType, DiamondTipOperator.Upgrade);
            return;
        }

        Button_Upgrade_Continue();
    }

    public override void Button_Upgrade_Continue()
    {
        if (MusicManagers.self != null)
        {
            MusicManagers.self.PlayWorkerSound();
        }

        // The worker found during the checks is taken and set to work on this building.
        M_WorkerHouse = mWorkerInfo.mWorkerHouse;
        M_WorkerHouse.Work(this);

        IsProduction = false;
        IsUpgrade = true;
        IsConstructionFinish = false;
        IsConstructioning = true;
        // The duration comes from the next level's config, because Level is not raised until the
        // upgrade finishes.
        UpgradeTime = GetUpgradeTime();
        LeftUpgradeTime = UpgradeTime;
        //进行升级
        if (ToolsManagers.self != null)
        {
            // The button list is shown with the gem price of finishing at once.
            ToolsManagers.self.PlayInit(btnTypeList_afterUpgrade, WJ_Math.CalculateTimeConvertGemsCount(LeftUpgradeTime).ToString());
        }
        InitTimeBar();

        ShowNameAndLevel();

        // Sends upgradeMapInfoReq with the SetMapInfoData JSON, the town hall level and the server
        // type code for MType.
        if (!isSaveLocal)
        {
            StringBuilder sb = SetMapInfoData();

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
            dataList.Add(Map.GUID);
            typeList.Add(SubmitDataType.String);

            keyList.Add("objectId");
            dataList.Add(ObjectId);
            typeList.Add(SubmitDataType.String);

            keyList.Add("data");
            dataList.Add(sb.ToString());
            typeList.Add(SubmitDataType.String);

            keyList.Add("flag");
            dataList.Add(Flag_Next);
            typeList.Add(SubmitDataType.String);

            keyList.Add("upgradeTime");
            dataList.Add(UpgradeTime.ToString());
            typeList.Add(SubmitDataType.Int);

            keyList.Add("townHallLevel");
            dataList.Add(Map.TownLevel.ToString());
            typeList.Add(SubmitDataType.Int);

            keyList.Add("type");
            dataList.Add(((byte)WJ_Math.CalculateServerNeedEnum(MType.ToString())).ToString());
            typeList.Add(SubmitDataType.Int);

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
    /// <summary>
    /// One unit every 3600 / OutputPerHour seconds: 1000 per hour gives 3.6 s.
    /// </summary>
    void CalculateProduction()
    {
        ProductionSpeed = 3600f / OutputPerHour;
    }

    /// <summary>
    /// Replaces Storage with the units made in productionTime seconds, truncated and capped. For
    /// example, 100 s at 3.6 s gives 27.
    /// </summary>
    public override void CalculateProductionStorage(int productionTime)
    {
        Storage = (int)(productionTime / ProductionSpeed);
        Storage = Storage > MaxStorage ? MaxStorage : Storage;
    }

    /// <summary>
    /// Does nothing below the threshold or when the marker is already shown. Otherwise it fades the
    /// marker's alpha from 0 to 1, keeping its colour, and enables the collider.
    /// </summary>
    public override void ShowCollection()
    {
        if (Storage < showNum)
        {
            return;
        }
        if (IsShowCollection)
        {
            return;
        }

        IsShowCollection = true;
        collectionTweenColor.from = new Color(collectSprite.color.r, collectSprite.color.g, collectSprite.color.b, 0);
        collectionTweenColor.to = new Color(collectSprite.color.r, collectSprite.color.g, collectSprite.color.b, 1);
        collectionTweenColor.Play(true);
        collectionObj.collider.enabled = true;
    }
    /// <summary>
    /// Sets the same 0-to-1 range, calls Play(false) and disables the collider; IsShowCollection is
    /// cleared so ShowCollection can run again.
    /// </summary>
    public override void HideCollection()
    {
        IsShowCollection = false;
        collectionTweenColor.from = new Color(collectSprite.color.r, collectSprite.color.g, collectSprite.color.b, 0);
        collectionTweenColor.to = new Color(collectSprite.color.r, collectSprite.color.g, collectSprite.color.b, 1);
        collectionTweenColor.Play(false);
        collectionObj.collider.enabled = false;
    }

    public override void Collection()
    {
        if (MusicManagers.self != null)
        {
            MusicManagers.self.PlayCollectElixirs();
        }
        else
        {
            Debug.LogWarning("Line 230 ---< " + mTransform.name + " >--- | Warning : MusicManagers.self == null !");
        }

        // The effect size comes from fill level. With MaxStorage 1000, 300 stored is above 10% and
        // at most 50%, so type 2.
        int type = 1;
        if (Storage <= MaxStorage * 0.1f)
        {
            type = 1;
        }
        else if (Storage > MaxStorage * 0.1f && Storage <= MaxStorage * 0.5f)
        {
            type = 2;
        }
        else if (Storage > MaxStorage * 0.5f)
        {
            type = 3;
        }

        StartCoroutine(PlayCollectEffect("ElixirCollect_" + type));

        // addElixirs keeps the amount before collecting, and StorageAdd's result becomes the
        // remaining Storage. Their difference is the amount gained: 300 stored with 50 left over
        // gives 250.
        int addElixirs = Storage;
        Storage = Map.StorageAdd(Storage, M_ProductionType);

        if (!isSaveLocal)
        {
            //添加资源
            keyList.Clear();
            dataList.Clear();
            typeList.Clear();

            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.String);

            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.String);

            keyList.Add("elixir");
            // Only the amount actually gained is reported, not the full stock.
            dataList.Add((addElixirs - Storage).ToString());
            typeList.Add(SubmitDataType.Int);

            if (Map.LogicConnection != null)
            {
                Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "addElixirReq");
            }
            else
            {
                Debug.LogWarning("Line 452 ---< " + mTransform.name + " >--- | Connection.self == null !");
            }

            // A second request reports what is left in the building.
            keyList.Clear();
            dataList.Clear();
            typeList.Clear();

            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.String);

            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.String);

            keyList.Add("objectId");
            dataList.Add(ObjectId);
            typeList.Add(SubmitDataType.String);

            keyList.Add("leftResourceCount");
            dataList.Add(Storage.ToString());
            typeList.Add(SubmitDataType.Int);

            if (Map.LogicConnection != null)
            {
                Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "collectionResourceReq");
            }
            else
            {
                Debug.LogWarning("Line 483 ---< " + mTransform.name + " >--- | Map.LogicConnection == null !");
            }
        }

        // The floating label appears only when something was gained, reusing a hidden "Label_Num"
        // if one is pooled.
        if (addElixirs - Storage > 0)
        {
            GameObject numObj;

            if (Map.HideObjPools.TryGetValue("Label_Num", out tempList) && tempList.Count > 0)
            {
                numObj = tempList[0];
                tempList.RemoveAt(0);
                numObj.active = true;
            }
            else
            {
                numObj = ObjectPools.self.GetNeedObject("Label_Num");
            }

            UILabel tempLabel = numObj.GetComponent<UILabel>();
            tempLabel.text = (addElixirs - Storage).ToString();

            TweenPosition tempTweenPosition = numObj.GetComponent<TweenPosition>();
            // The label rises from 1.5 to 5.5 above the building at z -700, with x offset by the
            // ObjectPools.self local x.
            tempTweenPosition.from = new Vector3(mTransform.position.x - ObjectPools.self.transform.localPosition.x, mTransform.position.y + 1.5f, -700f);
            tempTweenPosition.to = new Vector3(mTransform.position.x - ObjectPools.self.transform.localPosition.x, mTransform.position.y + 5.5f, -700f);
            TweenColorEx tempTweenColor = numObj.GetComponent<TweenColorEx>();
            tempTweenColor.from = color_Label_num;
            tempTweenColor.mid = color_Label_num;
            tempTweenColor.to = new Color(color_Label_num.r, color_Label_num.g, color_Label_num.b, 0);
            UIButtonTween tempTweenAnim = numObj.GetComponent<UIButtonTween>();
            tempTweenAnim.Play(true);
        }

        Map.RefreshMoney();
        // A leftover turns the marker red and keeps it visible; an empty building turns it white
        // and hides it.
        if (Storage > 0)
        {
            collectSprite.color = Color.red;
        }
        else
        {
            collectSprite.color = Color.white;
            HideCollection();
        }
    }

    private void CalculateShowNum()
    {
        // Integer threshold 50 * Level * OutputPerHour / 3600: level 2 at 1000 per hour gives
        // 100000 / 3600 = 27.
        showNum = (50 * Level * OutputPerHour) / 3600;
    }
}
