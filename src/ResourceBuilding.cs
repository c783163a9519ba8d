/*
 * Adds stored-resource bookkeeping to Building for buildings that produce or hold a resource.
 * Level stats come from a JSON config string. During a battle the building gives up a capped share
 * of its Storage as it takes damage. InitBattleCanLostResources has to run before damage arrives,
 * because it sets the MaxCanLostStorage and CanLostLeftStorage budget that PlayResourcesLostEffect
 * and ResourcesLost draw down. Each hit credits the lost amount to the Battle.self totals. A
 * pooled collect animation plays only while none is already running, guarded by isPlayEffect.
 * Collection, display and production hooks are empty virtuals that subclasses such as Resource_01
 * fill in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

public class ResourceBuilding : Building
{
    /// <summary>
    /// Read through M_ProductionType; Resource_01.Collection passes it to Map.StorageAdd.
    /// </summary>
    public ProductionType mProductionType;
    /// <summary>
    /// Becomes true when PlayResourcesLostEffect starts an effect, and is cleared by
    /// PlayCollectEffect after its 0.85 s wait, so a battle shows one loss effect at a time.
    /// </summary>
    bool isPlayEffect;
    /// <summary>
    /// Amount taken on the latest hit; only ResourcesLost reads it.
    /// </summary>
    int lostResource;
    /// <summary>
    /// Running total credited to Battle.self; once it reaches MaxCanLostStorage no further credit
    /// is added, though Storage still drops.
    /// </summary>
    int curLostStorage;
    /// <summary>
    /// Out target for TryGetValue on GetProductResourceList.
    /// </summary>
    protected int tempCount;
    /// <summary>
    /// Effect objects shown by PlayCollectEffect; all are deactivated together when a coroutine's
    /// wait ends.
    /// </summary>
    List<GameObject> collectAnimList = new List<GameObject>();

    public ProductionType M_ProductionType { get { return mProductionType; } }
    /// <summary>
    /// Seconds needed to produce one unit; Resource_01 sets it to 3600 / OutputPerHour.
    /// </summary>
    public float ProductionSpeed { get; set; }
    public int Storage { get; set; }
    public int MaxStorage { get; set; }

    /// <summary>
    /// Battle budget still available to lose; counts down from MaxCanLostStorage.
    /// </summary>
    public int CanLostLeftStorage { get; set; }
    public int MaxCanLostStorage { get; set; }

    public int BoostCost { get; set; }
    public byte NeedTownLevel { get; set; }
    public bool IsShowCollection { get; set; }

    public short OutputPerHour { get; set; }

    //Override Function
    public override string InitData()
    {
        // Parses the base JSON for the current level and copies its r-prefixed fields into the
        // stats; the string is returned unchanged to the caller.
        string jsonData = base.InitData();
        JsonData json = JsonMapper.ToObject<JsonData>(jsonData);

        Life = (int)json["rHealth"];
        BoostCost = (int)json["rBoostCost"];
        OutputPerHour = (short)(int)json["rProductionRate"];
        MaxStorage = (int)json["rStorageCapacity"];
        NeedTownLevel = (byte)(int)json["rTownHallLevel"];
        UpgradePrice = (int)json["rUpgradePrice"];
        UpgradeTime = (int)json["rUpgradeTime"];
        // The currency is stored as an enum name, so the text "Elixir" yields CoinType.Elixir;
        // Enum.Parse throws on a name CoinType does not define.
        M_CoinType = (CoinType)(byte)System.Enum.Parse(typeof(CoinType), (string)json["rCurrencies"]);
        // Any language other than English falls back to the Chinese fields.
        Description = Map.CurLanguage == Language.English ? (string)json["rDescribe"] : (string)json["rChinese"];
        Name = Map.CurLanguage == Language.English ? (string)json["rName"] : (string)json["rChineseName"];

        // Starts at full health; MaxLife is later the divisor for the damage fractions in battle.
        MaxLife = Life;

        LeftUpgradeTime = UpgradeTime;
        // An upgrade time of 0 means the building counts as already built.
        IsConstructionFinish = LeftUpgradeTime == 0 ? true : false;

        // At the maximum level the first Upgrade entry is removed from the buttons; the break
        // stops after that one removal, so the shifting indices never matter.
        if (Level == Map.GetBuildingMaxLevel(MType))
        {
            for (int i = 0; i != btnTypeList.Count; i++)
            {
                if (btnTypeList[i] == ButtonName.Upgrade)
                {
                    btnTypeList.RemoveAt(i);
                    break;
                }
            }
        }

        return jsonData;
    }

    /// <summary>
    /// Re-reads the base JSON only to refresh Name and Description for the current language; no
    /// other stats change.
    /// </summary>
    public override void ChangeLanguageText()
    {
        string jsonData = base.InitData();
        JsonData json = JsonMapper.ToObject<JsonData>(jsonData);
        Description = Map.CurLanguage == Language.English ? (string)json["rDescribe"] : (string)json["rChinese"];
        Name = Map.CurLanguage == Language.English ? (string)json["rName"] : (string)json["rChineseName"];
    }

    /// <summary>
    /// The key is the runtime class name plus the next level, so a Resource_01 at level 3 reads
    /// "Resource_01_4".
    /// </summary>
    public override int GetUpgradePrice()
    {
        string jsonData = Config.GetString(this.GetType().ToString() + "_" + (Level + 1));
        JsonData json = JsonMapper.ToObject<JsonData>(jsonData);

        return (int)json["rUpgradePrice"];
    }
    /// <summary>
    /// Same next-level lookup as GetUpgradePrice, returning the required town hall level.
    /// </summary>
    protected override int GetTownLevelLimit()
    {
        string jsonData = Config.GetString(this.GetType().ToString() + "_" + (Level + 1));
        JsonData json = JsonMapper.ToObject<JsonData>(jsonData);

        return (int)json["rTownHallLevel"];
    }
    protected override int GetUpgradeTime()
    {
        string jsonData = Config.GetString(GetType().ToString() + "_" + (Level + 1));
        JsonData json = JsonMapper.ToObject<JsonData>(jsonData);
        return (int)json["rUpgradeTime"];
    }

    /// <summary>
    /// Sets how much Storage can be lost in battle. With isLevel, all of it is at stake. Otherwise
    /// Resource_01 and Resource_02 expose half and any other type a quarter, truncated: Storage
    /// 1000 gives 500 or 250.
    /// </summary>
    public void InitBattleCanLostResources(bool isLevel)
    {
        if (isLevel)
        {
            MaxCanLostStorage = Storage;
            CanLostLeftStorage = MaxCanLostStorage;
        }
        else
        {
            MaxCanLostStorage = (MType == AllBuildingName.Resource_01 || MType == AllBuildingName.Resource_02) ? (int)(Storage * 0.5f) : (int)(Storage * 0.25f);
            CanLostLeftStorage = MaxCanLostStorage;
        }
    }

    protected override void PlayResourcesLostEffect(int damage)
    {
        // Clamping keeps damage / MaxLife within (0, 1], so a zero hit still counts as one point.
        damage = Mathf.Clamp(damage, 1, MaxLife);
        if (CanLostLeftStorage > 0 && !isPlayEffect)
        {
            isPlayEffect = true;
            int type = 1;
            // The effect size comes from the hit fraction: up to 10% gives 1, up to 50% gives 2,
            // above that 3. With MaxLife 400, damage 150 (37.5%) picks type 2.
            if (damage <= MaxLife * 0.1f)
            {
                type = 1;
            }
            else if (damage > MaxLife * 0.1f && damage <= MaxLife * 0.5f)
            {
                type = 2;
            }
            else if (damage > MaxLife * 0.5f)
            {
                type = 3;
            }

            // Resource_01 and Resource_03 use elixir effect names and every other type uses gold
            // ones, for example "GoldCollect_2".
            string tempStr = (MType == AllBuildingName.Resource_01 || MType == AllBuildingName.Resource_03) ? "ElixirCollect_" : "GoldCollect_";
            StartCoroutine(PlayCollectEffect(tempStr + type));
        }
        // The loss is applied on every hit, even when the effect is skipped because one is already
        // playing.
        ResourcesLost(damage);
    }
    private void ResourcesLost(int damage)
    {
        // The loss is proportional to the hit. With MaxCanLostStorage 500, damage 40 and MaxLife
        // 400, round(50) = 50. It is then raised to at least 1 and capped at what remains.
        lostResource = Mathf.RoundToInt(MaxCanLostStorage * damage * 1f / MaxLife);
        lostResource = Mathf.Min(Mathf.Max(lostResource, 1), CanLostLeftStorage);
        // A destroying hit hands over the whole remainder, so rounding never leaves part of the
        // budget behind.
        if (Life <= 0)
        {
            lostResource = CanLostLeftStorage;
            CanLostLeftStorage = 0;
        }
        else
        {
            CanLostLeftStorage -= lostResource;
        }

        Storage -= lostResource;
        // Storage never goes below zero, even if it was lowered since the budget was set.
        Storage = Storage < 0 ? 0 : Storage;

        // On the elixir path the amount is added to GetElixirs and subtracted from
        // TotalGetElixirs. Resource_01 also records it per ObjectId, while Resource_03 adds it to
        // GetCollectElixirs.
        if (MType == AllBuildingName.Resource_01 || MType == AllBuildingName.Resource_03)
        {
            if (curLostStorage < MaxCanLostStorage)
            {
                curLostStorage += lostResource;
                Battle.self.GetElixirs += lostResource;
                Battle.self.TotalGetElixirs -= lostResource;

                if (MType == AllBuildingName.Resource_01)
                {
                    // Accumulates per building, adding the entry on its first loss.
                    if (Battle.self.GetProductResourceList.TryGetValue(ObjectId, out tempCount))
                    {
                        Battle.self.GetProductResourceList[ObjectId] = tempCount + lostResource;
                    }
                    else
                    {
                        Battle.self.GetProductResourceList.Add(ObjectId, lostResource);
                    }
                }
                else
                {
                    Battle.self.GetCollectElixirs += lostResource;
                }
            }
        }
        else
        {
            // The gold path mirrors the elixir one: Resource_02 records per ObjectId and other
            // types add to GetCollectGolds.
            if (curLostStorage < MaxCanLostStorage)
            {
                curLostStorage += lostResource;
                Battle.self.GetGolds += lostResource;
                Battle.self.TotalGetGolds -= lostResource;

                if (MType == AllBuildingName.Resource_02)
                {
                    if (Battle.self.GetProductResourceList.TryGetValue(ObjectId, out tempCount))
                    {
                        Battle.self.GetProductResourceList[ObjectId] = tempCount + lostResource;
                    }
                    else
                    {
                        Battle.self.GetProductResourceList.Add(ObjectId, lostResource);
                    }
                }
                else
                {
                    Battle.self.GetCollectGolds += lostResource;
                }
            }
        }

        // Totals are refreshed after every hit, not once at the end.
        Battle.self.RefreshMoney();
    }

    /// <summary>
    /// Hooks left empty here; Resource_01 overrides Collection, ShowCollection and HideCollection.
    /// </summary>
    public virtual void Collection()
    {
    }
    public virtual void ShowCollection()
    {
    }
    public virtual void HideCollection()
    {
    }

    public override void Button_Boost()
    {
        Debug.Log("Line 79 ---< " + mTransform.name + " >--- | Button_Boost !");
    }
    public override void Button_Tools_Cancel()
    {
        Debug.Log("Line 83 ---< " + mTransform.name + " >--- | Button_Tools_Cancel !");
    }
    /// <summary>
    /// Collecting by button runs the same path as any other Collection call.
    /// </summary>
    public override void Button_Collect()
    {
        Collection();
    }
    public override void Button_Info()
    {
    }

    /// <summary>
    /// Shows a pooled animation above the building for 0.85 s, then returns it to Map.HideObjPools
    /// under effectName. The first hidden instance is reused if there is one; otherwise
    /// ObjectPools.self supplies one. Gold effects sit higher (y 1.5) than elixir ones (y 0.15).
    /// </summary>
    protected IEnumerator PlayCollectEffect(string effectName)
    {
        Vector3 tempPos = effectName.Contains("Gold") ? new Vector3(0, 1.5f, -0.1f) : new Vector3(0, 0.15f, -0.1f);
        GameObject collectAnim;
        // tempList is not declared in this method, so it is reassigned here and again after the
        // wait.
        if (Map.HideObjPools.TryGetValue(effectName, out tempList) && tempList.Count > 0)
        {
            collectAnim = tempList[0];
            tempList.RemoveAt(0);
            collectAnim.active = true;
            collectAnim.transform.position = mTransform.position + tempPos;
            collectAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            collectAnim = ObjectPools.self.GetNeedObject(effectName);
            collectAnim.transform.position = mTransform.position + tempPos;
            collectAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        collectAnimList.Add(collectAnim);

        // The sound follows M_CoinType, not the effect name.
        if (M_CoinType == CoinType.Elixir)
        {
            MusicManagers.self.PlayCollectElixirs();
        }
        else
        {
            MusicManagers.self.PlayCollectGolds();
        }

        // After the wait the instance is put back for reuse; the pool list is created on the first
        // return of this effect name.
        yield return new WaitForSeconds(0.85f);
        if (Map.HideObjPools.TryGetValue(effectName, out tempList))
        {
            tempList.Add(collectAnim);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(collectAnim);
            Map.HideObjPools.Add(effectName, tempList);
        }

        // Hides every listed effect, then clears the list and the isPlayEffect guard.
        for (int i = 0; i < collectAnimList.Count; i++)
        {
            collectAnimList[i].active = false;
        }
        collectAnimList.Clear();
        isPlayEffect = false;
    }

    /// <summary>
    /// Caps the given value at MaxStorage; there is no lower bound.
    /// </summary>
    public override void SetResourcesStorage(int storage)
    {
        Storage = storage;
        Storage = Storage > MaxStorage ? MaxStorage : Storage;
    }

    public virtual void CalculateProductionStorage(int productionTime)
    {
    }

    public virtual void ShowStorageImageEffect()
    {
    }
}
