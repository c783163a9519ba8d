/*
 * Holds a town centre's stats, loaded from JSON config for its level, and its gold and elixir
 * stores, which are saved to and restored from map JSON. In battle, InitBattleCanLostResources
 * snapshots the stores as the most that can be lost, and each hit goes through
 * PlayResourcesLostEffect to ResourcesLost. ResourcesLost moves a share of the stores,
 * proportional to the damage, into the Battle counters. PlayCollectEffect shows a gold and an
 * elixir animation, taken from Map.HideObjPools or the object pool. After 0.85 seconds it returns
 * both to HideObjPools, and isPlayEffect keeps to one such pair at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using LitJson;





/// <summary>
/// 城镇中心 脚本
/// </summary>
public class Town : Building
{
	
    public int MaxGoldStorage { get; set; }			//最大的金币Cang Chu总量
    public int MaxElixirStorage { get; set; }		//最大的药水Cang Chu总量

    public int GoldStorage { get; set; }			//现有的金币Cang Chu量
    public int ElixirStorage { get; set; }			//现有的药水Cang Chu量

    /// <summary>
    /// Remaining amounts that can still be taken this battle; the Max values are the snapshot taken
    /// at battle start.
    /// </summary>
    public int CanLostLeftGoldStorage { get; set; }		    //可损失的剩余金币Cang Chu量
    public int CanLostLeftElixirStorage { get; set; }		//可损失的剩余药水Cang Chu量
    public int MaxCanLostGoldStorage { get; set; }		    //可损失的最大金币Cang Chu量
    public int MaxCanLostElixirStorage { get; set; }		//可损失的最大药水Cang Chu量

    /// <summary>
    /// True while a collect effect is playing, so further hits skip the animation but still lose
    /// resources.
    /// </summary>
    private bool isPlayEffect = false;
    private int lostResource = 0;
    /// <summary>
    /// Running totals already credited to Battle, compared against the Max snapshots.
    /// </summary>
    private int curLostGolds = 0;
    private int curLostElixirs = 0;
    private List<GameObject> collectAnimList = new List<GameObject>();

    /// <summary>
    /// The base method returns this level's config JSON; cCurrencies is parsed by enum name into
    /// CoinType, and name and description follow the current language.
    /// </summary>
    public override string InitData()
    {
        string data = base.InitData();

        JsonData mapConfig = JsonMapper.ToObject<JsonData>(data);

        this.Life = (int)mapConfig["cHealth"];
        this.UpgradePrice = (int)mapConfig["cUpgradePrice"];
        this.UpgradeTime = (int)mapConfig["cUpgradeTime"];
        this.MaxGoldStorage = (int)mapConfig["cStorageGoldCapacity"];
        this.MaxElixirStorage = (int)mapConfig["cStorageElixirCapacity"];
        this.M_CoinType = (CoinType)(byte)System.Enum.Parse(typeof(CoinType), (string)mapConfig["cCurrencies"]);
        this.Name = Map.CurLanguage == Language.English ? (string)mapConfig["cName"] : (string)mapConfig["cChineseName"];
        this.Description = Map.CurLanguage == Language.English ? (string)mapConfig["cDescribe"] : (string)mapConfig["cChinese"];

        // A new instance starts at full health, and counts as finished when its upgrade time is
        // zero.
        this.MaxLife = this.Life;
        this.LeftUpgradeTime = this.UpgradeTime;
        this.IsConstructionFinish = LeftUpgradeTime == 0 ? true : false;

        // At the top level the Upgrade button is removed; only its first occurrence is taken out.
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

        return data;
    }

    /// <summary>
    /// Re-reads the same config only to refresh the language-dependent text.
    /// </summary>
    public override void ChangeLanguageText()
    {
        string data = base.InitData();

        JsonData mapConfig = JsonMapper.ToObject<JsonData>(data);
        this.Name = Map.CurLanguage == Language.English ? (string)mapConfig["cName"] : (string)mapConfig["cChineseName"];
        this.Description = Map.CurLanguage == Language.English ? (string)mapConfig["cDescribe"] : (string)mapConfig["cChinese"];
    }

    /// <summary>
    /// The config key is the type name, "_" and the next level, e.g. Level 2 reads "Town_3".
    /// </summary>
    public override int GetUpgradePrice()
    {
        string data = Config.GetString(this.GetType().ToString() + "_" + (Level + 1));
        JsonData mapConfig = JsonMapper.ToObject<JsonData>(data);
        return (int)mapConfig["cUpgradePrice"];
    }

    protected override int GetUpgradeTime()
    {
        string data = Config.GetString(this.GetType().ToString() + "_" + (Level + 1));
        JsonData mapConfig = JsonMapper.ToObject<JsonData>(data);
        return (int)mapConfig["cUpgradeTime"];
    }

    /// <summary>
    /// Numbers are written as strings; AfterInitData reads the storage values back with int.Parse,
    /// so the two must keep the same format.
    /// </summary>
    protected override StringBuilder SetMapInfoData()
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();

        writer.WritePropertyName("Raw"); writer.Write(this.Raw.ToString());
        writer.WritePropertyName("Column"); writer.Write(this.Column.ToString());
        writer.WritePropertyName("Level"); writer.Write(this.Level.ToString());
        writer.WritePropertyName("IsFinish"); writer.Write(this.IsConstructionFinish);
        writer.WritePropertyName("IsUpgrade"); writer.Write(this.IsUpgrade);
        writer.WritePropertyName("IsConstructioning"); writer.Write(this.IsConstructioning);
        writer.WritePropertyName("GoldStorage"); writer.Write(this.GoldStorage.ToString());
        writer.WritePropertyName("ElixirStorage"); writer.Write(this.ElixirStorage.ToString());

        writer.WriteObjectEnd();

        return sb;
    }

    /// <summary>
    /// Restores only the two storage amounts from the saved map data.
    /// </summary>
    public override void AfterInitData(string data)
    {
        JsonData mapInfo = JsonMapper.ToObject<JsonData>(data);
        GoldStorage = int.Parse((string)mapInfo["GoldStorage"]);
        ElixirStorage = int.Parse((string)mapInfo["ElixirStorage"]);
    }

    public override void Button_Boost()
    {
        Debug.Log("Line 68 ---< " + mTransform.name + " >--- | Button_Boost !");
    }

    public override void Button_Tools_Cancel()
    {
        Debug.Log("Line 72 ---< " + mTransform.name + " >--- | Button_Tools_Cancel !");
    }

    public override void Button_Info() { }

    /// <summary>
    /// The whole current store can be lost in the battle, and nothing has been lost yet at this
    /// point.
    /// </summary>
    public void InitBattleCanLostResources()
    {
        MaxCanLostGoldStorage = GoldStorage;
        MaxCanLostElixirStorage = ElixirStorage;

        CanLostLeftGoldStorage = MaxCanLostGoldStorage;
        CanLostLeftElixirStorage = MaxCanLostElixirStorage;
    }

    /// <summary>
    /// Damage is clamped to 1..MaxLife. With MaxLife 1000, damage up to 100 gives effect level 1,
    /// 101 to 500 level 2, and above 500 level 3. Resources are lost on every call, even when no
    /// effect starts.
    /// </summary>
    protected override void PlayResourcesLostEffect(int damage)
    {
        damage = Mathf.Clamp(damage, 1, MaxLife);

        if (CanLostLeftGoldStorage > 0 || CanLostLeftElixirStorage > 0)
        {
            if (!isPlayEffect)
            {
                isPlayEffect = true;
                int effectLevel = 1;
                if (damage <= MaxLife * 0.1f)
                {
                    effectLevel = 1;
                }
                else if (damage > MaxLife * 0.1f && damage <= MaxLife * 0.5f)
                {
                    effectLevel = 2;
                }
                else if (damage > MaxLife * 0.5f)
                {
                    effectLevel = 3;
                }

                StartCoroutine(PlayCollectEffect(effectLevel));
            }
        }

        ResourcesLost(damage);
    }

    private void ResourcesLost(int damage)
    {
        // The loss is the damage's share of the snapshot, e.g. 5000 gold, 100 damage and MaxLife
        // 1000 give 500. It is rounded, raised to at least 1, then capped at what is left.
        lostResource = Mathf.RoundToInt(MaxCanLostGoldStorage * damage * 1.0f / MaxLife);
        // The lower bound of 1 applies only while something is left, so a drained store yields
        // 0.
        lostResource = Mathf.Min(Mathf.Max(lostResource, 1), CanLostLeftGoldStorage);

        // A destroyed town gives up everything that is left, whatever the computed share.
        if(this.Life <= 0)
        {
            lostResource = CanLostLeftGoldStorage;
            CanLostLeftGoldStorage = 0;
        }
        else
        {
            CanLostLeftGoldStorage -= lostResource;
        }

        GoldStorage -= lostResource;
        GoldStorage = GoldStorage < 0 ? 0 : GoldStorage;

        // The attacker is credited only while the running total is below the snapshot: gained and
        // collected amounts rise, and the total counter falls by the same amount.
        if(curLostGolds < MaxCanLostGoldStorage)
        {
            curLostGolds += lostResource;
            Battle.self.GetGolds += lostResource;
            Battle.self.TotalGetGolds -= lostResource;
            Battle.self.GetCollectGolds += lostResource; 
        }

        // Elixir follows the same rules as gold, using its own snapshot and remainder.
        lostResource = Mathf.RoundToInt(MaxCanLostElixirStorage * damage * 1.0f / MaxLife);

        lostResource = Mathf.Min(Mathf.Max(lostResource, 1), CanLostLeftElixirStorage);

        if(this.Life <= 0)
        {
            lostResource = CanLostLeftElixirStorage;
            CanLostLeftElixirStorage = 0;
        }
        else
        {
            CanLostLeftElixirStorage -= lostResource;
        }

        ElixirStorage -= lostResource;
        ElixirStorage = ElixirStorage < 0 ? 0 : ElixirStorage;

        if (curLostElixirs < MaxCanLostElixirStorage)
        {
            curLostElixirs += lostResource;
            Battle.self.GetElixirs += lostResource;
            Battle.self.TotalGetElixirs -= lostResource;
            Battle.self.GetCollectElixirs += lostResource;
        }

        if(Battle.self != null)
        {
            Battle.self.RefreshMoney();
        }
    }

    /// <summary>
    /// Offsets place the gold animation above the building and the elixir animation near its base.
    /// A hidden instance for this level is reused when one exists; otherwise the object pool
    /// supplies one.
    /// </summary>
    protected IEnumerator PlayCollectEffect(int effectLevel)
    {
        Vector3 tempGoldPos = new Vector3(0.0f, 2.5f, -0.1f);
        Vector3 tempElixirPos = new Vector3(0.3f, 0.25f, -0.1f);

        GameObject goldAnim;
        if (Map.HideObjPools.TryGetValue("GoldCollect_" + effectLevel, out tempList) && tempList.Count > 0)
        {
            goldAnim = tempList[0];
            tempList.RemoveAt(0);
            goldAnim.SetActive(true);
            goldAnim.transform.position = mTransform.position + tempGoldPos;
            goldAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            goldAnim = ObjectPools.self.GetNeedObject("GoldCollect_" + effectLevel);
            goldAnim.transform.position = mTransform.position + tempGoldPos;

            goldAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }

        collectAnimList.Add(goldAnim);

        MusicManagers.self.PlayCollectElixirs();
        MusicManagers.self.PlayCollectGolds();

        GameObject elixirAnim;
        if (Map.HideObjPools.TryGetValue("ElixirCollect_" + effectLevel, out tempList) && tempList.Count > 0)
        {
            elixirAnim = tempList[0];
            tempList.RemoveAt(0); 
            elixirAnim.SetActive(true);
            elixirAnim.transform.position = mTransform.position + tempElixirPos;
            elixirAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }
        else
        {
            elixirAnim = ObjectPools.self.GetNeedObject("ElixirCollect_" + effectLevel);
            elixirAnim.transform.position = mTransform.position + tempElixirPos;
            elixirAnim.GetComponent<tk2dAnimatedSprite>().Play();
        }

        collectAnimList.Add(elixirAnim);

        // After 0.85 seconds both objects go back to HideObjPools, creating the list for the key
        // when it is missing. Every listed animation is then hidden, and a new effect is allowed.
        yield return new WaitForSeconds(0.85f);

        if (Map.HideObjPools.TryGetValue("GoldCollect_" + effectLevel, out tempList))
        {
            tempList.Add(goldAnim);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(goldAnim);
            Map.HideObjPools.Add("GoldCollect_" + effectLevel, tempList);
        }

        if (Map.HideObjPools.TryGetValue("ElixirCollect_" + effectLevel, out tempList))
        {
            tempList.Add(elixirAnim);
        }
        else
        {
            tempList = new List<GameObject>();
            tempList.Add(elixirAnim);
            Map.HideObjPools.Add("ElixirCollect_" + effectLevel, tempList);
        }

        for(int i=0; i<collectAnimList.Count; i++)
        {
            collectAnimList[i].SetActive(false);
        }
        collectAnimList.Clear();

        isPlayEffect = false;
    }

    /// <summary>
    /// Both stores get the same value, each capped at its own maximum, e.g. 8000 with maxima 5000
    /// and 10000 gives 5000 gold and 8000 elixir.
    /// </summary>
    public override void SetResourcesStorage(int storage)
    {
        GoldStorage = storage;
        ElixirStorage = storage;

        GoldStorage = GoldStorage > MaxGoldStorage ? MaxGoldStorage : GoldStorage;
        ElixirStorage = ElixirStorage > MaxElixirStorage ? MaxElixirStorage : ElixirStorage;
    } 
}
