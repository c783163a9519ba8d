/*
 * Holds the client's copy of one player's heroes, equipment, fight lineup and PVE stage progress
 * in a single lazily created shared instance, filled from server JSON and changed by UI actions.
 * InitDotaUserData clears everything, reads slot limits, and writes cooldowns and free recruit
 * counts to PlayerPrefs. It then builds heroes before equipment, because each piece of equipment
 * links itself into its owner hero's slots. Actions such as equipping, expanding slots, selling
 * and devouring change the local maps first, then send a request assembled in the shared keyList,
 * dataList and typeList buffers when a logic connection exists. Lineup position changes are
 * collected in a cache and sent together by SubmitCacheFightMessage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The constructor is private, so the only instance comes from GetSingleton.
/// </summary>
public class PlayerInfoForUI
{
    /// <summary>
    /// Each slot expansion adds 5 unless ExtendCount is changed; ClearDotaPlayerInfo does not reset
    /// it.
    /// </summary>
    private PlayerInfoForUI(){ ExtendCount = 5; }

    /// <summary>
    /// Stays null until GetSingleton first runs; the static GetHeroInfoByHouseId reads it directly,
    /// so GetSingleton must have been called before that.
    /// </summary>
    private static PlayerInfoForUI self = null;

    public int MaxFightHeroNum { get; set; }        // 最大出战英雄个数
    /// <summary>
    /// Read from the lineup list itself, like the other Cur counts from their maps, so these counts
    /// always match the collections.
    /// </summary>
    public int CurFightHeroNum {
        get { return mFightHeroList.Count; }
    }
    public int MaxHeroNum { get; set; }             // 最大英雄个数
    public int CurHeroNum {
        get { return heroInfoMap.Count; }
    }
    public int MaxEquipmentNum { get; set; }        // 最大装备个数
    public int CurEquipmentNum {
        get { return equipmentInfoMap.Count; }
    }
    public int ExtendCount { get; set; }            // 单次扩展个数
    public int FreeHuntCD { get; set; }             // 免费巡猎剩余CD时间（服务器自动更新）
    public int FirstPayState { get; set; }          // 是否完成首冲评价的状态：0 未完成 1 完成未领取 2 领取奖励

    /// <summary>
    /// Creates the instance on the first call and returns the same one on every later call.
    /// </summary>
    public static PlayerInfoForUI GetSingleton()
    {
        if(self == null) {
            self = new PlayerInfoForUI();
        }
        return self;
    }

    // 清空玩家信息
    public void ClearDotaPlayerInfo()
    {
        // Resets limits and state to zero and empties every collection, including the pending
        // lineup cache; ExtendCount and the PlayerPrefs cooldown keys are left as they are.
        MaxFightHeroNum = 0;
        MaxHeroNum = 0;
        MaxEquipmentNum = 0;
        FreeHuntCD = 0;
        FirstPayState = 0;

        mFightHeroList.Clear();
        heroInfoMap.Clear();
        equipmentInfoMap.Clear();

        pveBattleMap.Clear();
        pveSmallBattleMap.Clear();

        cacheHeroFightMessage.Clear();
    }

    #region 玩家信息
    /// <summary>
    /// Expects a JSON object whose "userData" array supplies the first element's limits and
    /// cooldowns, plus "heroData" and "equipData" entries.
    /// </summary>
    public void InitDotaUserData(string userData)
    {
        // An empty string returns before clearing, so the previous data stays in place.
        if(string.IsNullOrEmpty(userData)) return;

        // Everything is cleared before parsing, so if a later cast or lookup throws, the instance
        // is left partly filled.
        ClearDotaPlayerInfo();

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject<LitJson.JsonData>(userData);
        LitJson.JsonData userDataJD = jd["userData"];
        // The lineup limit comes from Map's unlocked count, not from the server data.
        MaxFightHeroNum = Map.UnlockHeroFlagCount;
        MaxHeroNum = (int)userDataJD[0]["heroSlotNum"];
        MaxEquipmentNum = (int)userDataJD[0]["equipmentSlotNum"];
        // The time is read once, so all four cooldowns share the same local start string,
        // formatted with the current culture, and each is stored under its own Begin key.
        string now = DateTime.Now.ToString();
        PlayerPrefs.SetString("TreasureHuntCDBegin", now);
        PlayerPrefs.SetInt("TreasureHuntCD", (int)userDataJD[0]["freeHuntCD"]);
        PlayerPrefs.SetString("HeroRecruiedCDBegin_1", now);
        PlayerPrefs.SetInt("HeroRecruiedCD_1", (int)userDataJD[0]["recruitHeroCD1"]);
        PlayerPrefs.SetString("HeroRecruiedCDBegin_2", now);
        PlayerPrefs.SetInt("HeroRecruiedCD_2", (int)userDataJD[0]["recruitHeroCD2"]);
        PlayerPrefs.SetString("HeroRecruiedCDBegin_3", now);
        PlayerPrefs.SetInt("HeroRecruiedCD_3", (int)userDataJD[0]["recruitHeroCD3"]);
        string heroRecruiedFreeTimesStr = Config.GetString("RC1");
        LitJson.JsonData o = LitJson.JsonMapper.ToObject<LitJson.JsonData>(heroRecruiedFreeTimesStr);
        // Free recruits left are the configured freeNum minus those already used; for example,
        // freeNum 3 and type1FreeTimes 1 store 2.
        PlayerPrefs.SetInt("HeroRecruiedFreeTimes", (int)o["freeNum"] - (int)userDataJD[0]["type1FreeTimes"]);
        FirstPayState = (int)userDataJD[0]["firstPayState"];
        // State 2 means the reward was already taken, so the first-pay button is hidden.
        if(FirstPayState == 2) {
            FirstPayForm.self.HideBtnParent();
        }

        // Heroes must load here, before the loop below, because InitDotaHeroData fills
        // mFightHeroList, which that loop reads.
        if(!jd["heroData"].Equals("null")) InitDotaHeroData(jd["heroData"]);

        // Builds one HeroInfoEx per lineup hero so Map can place it in its hero house; equipInfo
        // is set to the literal text "null".
        List<HeroInfoEx> battleHeroList = new List<HeroInfoEx>();
        HeroInfoEx hie;
        for (int i = 0; i < mFightHeroList.Count; i++) 
        {
            HeroInfoForUI hiui = GetSingleton().GetHeroInfo(mFightHeroList[i]);
            if(hiui == null) continue;

            hie = new HeroInfoEx();
            // The hero name must match an AllSoldierNames member name, or Enum.Parse throws; the
            // value is passed through byte before the cast.
            hie.id = (AllSoldierNames)(byte)Enum.Parse(typeof(AllSoldierNames), hiui.name);
            hie.level = hiui.curLevel;
            hie.starLevel = hiui.starLevel;
            hie.uid = mFightHeroList[i];
            hie.equipInfo = "null";
            hie.houseObjectId = hiui.onFight;
            battleHeroList.Add(hie);
        }
        Map.ShowSelectHeroInHeroHouse(battleHeroList);

        // Equipment comes last because InitDotaEquipmentData finds owner heroes through
        // GetHeroInfo.
        if(!jd["equipData"].Equals("null")) InitDotaEquipmentData(jd["equipData"]);
    }

    public void InitDotaHeroData(LitJson.JsonData jdItem)
    {
        // Rebuilds the hero map and lineup from scratch; a JSON null leaves both untouched.
        if(jdItem.ToString().Equals("null")) return;

        heroInfoMap.Clear();
        mFightHeroList.Clear();

        HeroInfoForUI hiui;
        string heroUID = string.Empty;
        
        for (int i = 0; i < jdItem.Count; i++) 
        {
            hiui = new HeroInfoForUI();
            heroUID = (string)jdItem[i]["uid"];
            hiui.name = (string)jdItem[i]["heroID"];
            hiui.starLevel = (int)jdItem[i]["starLv"];
            hiui.curLevel = (int)jdItem[i]["lv"];
            hiui.starExp = (int)jdItem[i]["starExp"];
            hiui.levelExp = (int)jdItem[i]["exp"];
            hiui.onFight = (string)jdItem[i]["onFight"];
            int cdLeft = (int)jdItem[i]["reviverCD"];
            // Only a positive remaining revive time sets a timer; zero or a negative value leaves
            // it unset.
            if(cdLeft > 0) hiui.SetReviverTime(cdLeft);
            hiui.UpdateProp();

            // The config key is the hero name, an underscore and the star level, so star 3 gives a
            // key ending in "_3"; a hero without a config entry is dropped completely, from both
            // the map and the lineup.
            string heroConfigStr = Config.GetString(hiui.name + "_" + hiui.starLevel);
            if(!string.IsNullOrEmpty(heroConfigStr)) {
                LitJson.JsonData heroConfigJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(heroConfigStr);
                
                hiui.type = (int)heroConfigJD["type"];      // 1：近战 2：远程 3：超远程
                hiui.maxLevel = (int)heroConfigJD["topLevel"];
                // dps is the base value plus the float growth times (level - 1), with the product
                // truncated. For example, perDamage 100, lvupPerDamage "2.5" and level 5 give 100
                // + 10 = 110. hp uses the same formula with integer growth.
                hiui.dps = (int)heroConfigJD["perDamage"] + (int)(float.Parse((string)heroConfigJD["lvupPerDamage"], CultureInfo.InvariantCulture) * (hiui.curLevel - 1));
                hiui.hp = (int)heroConfigJD["health"] + (int)heroConfigJD["lvupHealth"] * (hiui.curLevel - 1);
                hiui.attackType = (int)heroConfigJD["attackType"];
                hiui.favoriteHeroType = (int)heroConfigJD["favoriteHeroType"];
                hiui.favoriteTarget = (string)heroConfigJD["favoriteTarget"];

                hiui.skillList.Add((string)heroConfigJD["skill_1"]);
                hiui.skillList.Add((string)heroConfigJD["skill_2"]);
                hiui.skillList.Add((string)heroConfigJD["skill_3"]);
                hiui.skillList.Add((string)heroConfigJD["skill_4"]);

                hiui.uid = heroUID;
                // Dictionary.Add throws if the server sends the same uid twice.
                heroInfoMap.Add(heroUID, hiui);     // 加入英雄列表

                // onFight holds a house id, or "NONE" or empty when off the lineup. AddToFightList
                // still enforces the limit and unique names, so an extra or same-name hero keeps
                // its onFight value but stays out of the lineup, and a red broadcast is shown.
                if(!string.IsNullOrEmpty(hiui.onFight) && !hiui.onFight.Equals("NONE")) {
                    AddToFightList(heroUID);        // 上阵英雄
                }
            }
        }
    }

    public void InitDotaEquipmentData(LitJson.JsonData jdItem)
    {
        // Rebuilds the equipment map; heroes must already be loaded for owner links to form.
        if(jdItem.ToString().Equals("null")) return;

        equipmentInfoMap.Clear();

        EquipmentInfoForUI eiui;
        string equipmentUID = string.Empty;

        for (int i = 0; i < jdItem.Count; i++) 
        {
            eiui = new EquipmentInfoForUI();
            equipmentUID = (string)jdItem[i]["uid"];
            eiui.name = (string)jdItem[i]["equipmentID"];
            eiui.level = (int)jdItem[i]["lv"];
            eiui.masterUID = (string)jdItem[i]["masterUID"];
            // The item goes into the owner's first empty slot. If the owner is unknown or has no
            // empty slot, the item keeps its masterUID but no hero lists it.
            if(!string.IsNullOrEmpty(eiui.masterUID)) {
                HeroInfoForUI hiui = GetHeroInfo(eiui.masterUID);
                if(hiui != null) {
                    for (int j = 0; j < hiui.equipments.Length; j++) {
                        if(string.IsNullOrEmpty(hiui.equipments[j])) {
                            hiui.equipments[j] = equipmentUID;
                            break;
                        }
                    }
                }
            }
            eiui.InitEquipmentInfo();

            // Add throws on a duplicate equipment uid.
            equipmentInfoMap.Add(equipmentUID, eiui);
        }
    }
    
    // 接收到首冲评价奖品
    public void OnReceiveAwardData(string result)
    {
        // Expects "heroUIDList" and "equipUIDList" arrays; the resource part comes from local
        // config, not from this message.
        if(string.IsNullOrEmpty(result)) return;

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject<LitJson.JsonData>(result);

        // 添加英雄
        AddAwardHeros(jd["heroUIDList"]);
        
        // 添加装备
        AddAwardEquips(jd["equipUIDList"]); 

        // 添加资源
        AddAwardResource();

        // The state is set to 2 locally before the form closes, matching the value
        // InitDotaUserData checks to hide the button.
        FirstPayState = 2;
        BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10571), Color.green);
        MainMenu.self.HideLoading();
        FirstPayForm.self.Close();
        FirstPayForm.self.HideBtnParent();
    }
    
    /// <summary>
    /// Uids already in the map are skipped. New heroes start at level 1 with zero experience and
    /// off the lineup. They are not added to the lineup here.
    /// </summary>
    public void AddAwardHeros(LitJson.JsonData jdItem)
    {
        HeroInfoForUI hiui;
        string heroUID = string.Empty;
        string heroId = string.Empty;

        for (int i = 0; i < jdItem.Count; i++) 
        {
            hiui = new HeroInfoForUI();
            heroUID = (string)jdItem[i]["uid"];
            if(heroInfoMap.ContainsKey(heroUID)) continue;

            heroId = (string)jdItem[i]["configID"];
            // configID must split into exactly two parts: "abc_2" gives name "abc" and star 2,
            // while "a_b_2" is skipped. int.Parse throws if the second part is not a number.
            string[] arr = heroId.Split(new char[]{'_'});       // 拆分配置ID(xxx_x)
        
            if(arr.Length != 2) continue;
        
            hiui.uid = heroUID;
            hiui.name = arr[0];
            hiui.starLevel = int.Parse(arr[1]);
            hiui.curLevel = 1;
            hiui.starExp = 0;
            hiui.levelExp = 0;
            hiui.onFight = "NONE";
            hiui.SetReviverTime(0);
            hiui.UpdateProp();

            // The whole configID is used as the key, in the same name_star form that
            // InitDotaHeroData builds.
            string heroConfigStr = Config.GetString(heroId);
            if(!string.IsNullOrEmpty(heroConfigStr)) {
                LitJson.JsonData heroConfigJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(heroConfigStr);
                
                hiui.type = (int)heroConfigJD["type"];      // 1：近战 2：远程 3：超远程
                hiui.maxLevel = (int)heroConfigJD["topLevel"];
                // With curLevel 1, the growth terms are multiplied by 0, so dps and hp equal the
                // base values.
                hiui.dps = (int)heroConfigJD["perDamage"] + (int)(float.Parse((string)heroConfigJD["lvupPerDamage"], CultureInfo.InvariantCulture) * (hiui.curLevel - 1));
                hiui.hp = (int)heroConfigJD["health"] + (int)heroConfigJD["lvupHealth"] * (hiui.curLevel - 1);
                hiui.attackType = (int)heroConfigJD["attackType"];
                hiui.favoriteHeroType = (int)heroConfigJD["favoriteHeroType"];
                hiui.favoriteTarget = (string)heroConfigJD["favoriteTarget"];

                hiui.skillList.Add((string)heroConfigJD["skill_1"]);
                hiui.skillList.Add((string)heroConfigJD["skill_2"]);
                hiui.skillList.Add((string)heroConfigJD["skill_3"]);
                hiui.skillList.Add((string)heroConfigJD["skill_4"]);

                // The hero is not added if its config entry is missing.
                heroInfoMap.Add(heroUID, hiui);     // 加入英雄列表
            }
        }
    }

    /// <summary>
    /// Skips known uids; new items start at level 1 with no owner, and the whole configID becomes
    /// the name without being split.
    /// </summary>
    public void AddAwardEquips(LitJson.JsonData jdItem)
    {
        EquipmentInfoForUI eiui;
        string equipmentUID = string.Empty;

        for (int i = 0; i < jdItem.Count; i++) 
        {
            eiui = new EquipmentInfoForUI();
            equipmentUID = (string)jdItem[i]["uid"];
            if(equipmentInfoMap.ContainsKey(equipmentUID)) continue;

            eiui.name = (string)jdItem[i]["configID"];
            eiui.level = 1;
            eiui.masterUID = string.Empty;
            eiui.InitEquipmentInfo();

            equipmentInfoMap.Add(equipmentUID, eiui);
        }
    }

    private void AddAwardResource()
    {
        // Reads the reward amounts from the "Award_001" config entry and does nothing if it is
        // missing.
        string awardConfigStr = Config.GetString("Award_001");
        if(string.IsNullOrEmpty(awardConfigStr)) return;

        LitJson.JsonData awardConfigJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(awardConfigStr);

        int gems = (int)awardConfigJD["gems"];
        int golds = (int)awardConfigJD["golds"];
        int elixirs = (int)awardConfigJD["elixirs"];
        
        // Only positive amounts are added: gems go straight onto Map.TotalGems, while gold and
        // elixir go through StorageAdd. RefreshMoney runs even when all three are zero.
        if(gems > 0) Map.TotalGems += gems;
        if(golds > 0) Map.StorageAdd(golds, ProductionType.Gold);
        if(elixirs > 0) Map.StorageAdd(elixirs, ProductionType.Elixir);

        Map.RefreshMoney();
    }
    #endregion

    #region 玩家实时数据
    public HeroInfoForUI GetHeroInfo(string heroUID)
    {
        // Returns null for a null, empty or unknown uid, so callers check for null instead of
        // catching an exception.
        if(string.IsNullOrEmpty(heroUID) || !heroInfoMap.ContainsKey(heroUID)) { return null; }
        return heroInfoMap[heroUID];
    }

    /// <summary>
    /// Scans the lineup for the first hero whose onFight equals houseId and copies its id, levels,
    /// uid and house into the HeroInfoEx; returns null when none match.
    /// </summary>
    public static HeroInfoEx GetHeroInfoByHouseId(string houseId)
    {
        HeroInfoEx hiui = new HeroInfoEx();
        List<string> fightHeros = self.GetFightHeroList();
        if(fightHeros == null) { return null; }

        HeroInfoForUI tmpData;

        for (int i = 0; i < fightHeros.Count; i++) 
        {
            tmpData = self.GetHeroInfo(fightHeros[i]);
            if(tmpData != null && tmpData.onFight.Equals(houseId))  {
                hiui.id = (AllSoldierNames)(byte)Enum.Parse(typeof(AllSoldierNames), tmpData.name);
                hiui.level = tmpData.curLevel;
                hiui.starLevel = tmpData.starLevel;
                hiui.uid = fightHeros[i];
                hiui.houseObjectId = tmpData.onFight;
                return hiui;
            }
        }

        return null;
    }

    public EquipmentInfoForUI GetEquipmentInfo(string equipmentUID)
    {
        // Same null-for-missing rule as GetHeroInfo.
        if(string.IsNullOrEmpty(equipmentUID) || !equipmentInfoMap.ContainsKey(equipmentUID)) { return null; }
        return equipmentInfoMap[equipmentUID];
    }

    /// <summary>
    /// Checks run in this order: arguments, existence, item already owned, a free slot on the hero,
    /// then the level limit. Only when all pass are the hero and item linked both ways and request
    /// op 1 sent. The result is true even without a connection, because local state has already
    /// changed.
    /// </summary>
    public bool PutOnEquipment(string heroUID, string equipmentUID)
    {
        if(string.IsNullOrEmpty(heroUID) || string.IsNullOrEmpty(equipmentUID)) { return false; }
        if(!heroInfoMap.ContainsKey(heroUID) || !equipmentInfoMap.ContainsKey(equipmentUID)) { return false; }
        HeroInfoForUI hiui = heroInfoMap[heroUID];
        EquipmentInfoForUI eiui = equipmentInfoMap[equipmentUID];
        if(eiui.masterUID.Length > 0) {
            Debug.Log("already be equipped");
            return false;
        }
        int putOnSlot = -1;         // 可装备的空位编号
        for (int i = 0; i < hiui.equipments.Length; i++) {
            // A slot counts as free when its string is empty, and the lowest free index is used.
            if(hiui.equipments[i].Length == 0) {
                putOnSlot = i;
                break;
            } 
        }
        if(putOnSlot < 0) {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10549), Color.red);
            return false;
        }
        // The item is refused only when its levelLimit is above the hero's level; limit 10 at
        // level 10 is allowed.
        if(eiui.levelLimit > hiui.curLevel) {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10550), Color.red);
            return false;
        }

        hiui.equipments[putOnSlot] = equipmentUID;
        eiui.masterUID = heroUID;

        // The shared buffers are cleared before each message so fields from an earlier request are
        // not carried over.
        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.SFS_STRING);
        keyList.Add("heroUID"); dataList.Add(heroUID); typeList.Add(SubmitDataType.SFS_STRING);
        keyList.Add("equipmentUID"); dataList.Add(equipmentUID); typeList.Add(SubmitDataType.SFS_STRING);
        // op "1" means put on and "2" means take off in GetOffEquipment; the value is held as a
        // string but sent typed as SFS_INT.
        keyList.Add("op"); dataList.Add("1"); typeList.Add(SubmitDataType.SFS_INT);
        if(Map.LogicConnection != null) Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "changeEquipmentReq");

        return true;
    }
    
    /// <summary>
    /// Finds the slot holding this uid, clears both the slot and the item's owner, and sends op 2.
    /// Returns false if the hero does not hold the item, which includes the case of an empty-string
    /// uid.
    /// </summary>
    public bool GetOffEquipment(string heroUID, string equipmentUID)
    {
        if(string.IsNullOrEmpty(heroUID) || string.IsNullOrEmpty(equipmentUID)) { return false; }
        if(!heroInfoMap.ContainsKey(heroUID) || !equipmentInfoMap.ContainsKey(equipmentUID)) { return false; }
        HeroInfoForUI hiui = heroInfoMap[heroUID];
        EquipmentInfoForUI eiui = equipmentInfoMap[equipmentUID];
        
        for (int i = 0; i < hiui.equipments.Length; i++) {
            if(hiui.equipments[i].Equals(equipmentUID)) {
                hiui.equipments[i] = string.Empty;
                eiui.masterUID = string.Empty;

                keyList.Clear();
                dataList.Clear();
                typeList.Clear();
                keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.SFS_STRING);
                keyList.Add("heroUID"); dataList.Add(heroUID); typeList.Add(SubmitDataType.SFS_STRING);
                keyList.Add("equipmentUID"); dataList.Add(equipmentUID); typeList.Add(SubmitDataType.SFS_STRING);
                keyList.Add("op"); dataList.Add("2"); typeList.Add(SubmitDataType.SFS_INT);
                if(Map.LogicConnection != null) Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "changeEquipmentReq");

                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Refuses when the lineup is full (for example, a limit of 3 with 3 entries) or when a hero
    /// with the same name is already listed. The same uid added twice is refused too, since it
    /// matches its own name.
    /// </summary>
    public bool AddToFightList(string heroUID)
    {
        if(mFightHeroList.Count >= Map.UnlockHeroFlagCount) {
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10545), Color.red);
            return false;
        }

        HeroInfoForUI addHeroInfo = GetHeroInfo(heroUID);
        if(addHeroInfo == null) { return false; }

        HeroInfoForUI tmpHeroInfo = null;
        for (int i = 0; i < mFightHeroList.Count; i++) {
            tmpHeroInfo = GetHeroInfo(mFightHeroList[i]);
            if(tmpHeroInfo == null) continue;
            if(tmpHeroInfo.name.Equals(addHeroInfo.name)) {
                BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10546), Color.red);
                return false;
            }
        }
        mFightHeroList.Add(heroUID);

        return true;
    }

    /// <summary>
    /// Returns the live list, so changes made by the caller change the lineup.
    /// </summary>
    public List<string> GetFightHeroList()
    {
        return mFightHeroList;
    }

    /// <summary>
    /// "NONE" is cached for the uid even if it was not in the lineup; the return value reports
    /// whether it was removed.
    /// </summary>
    public bool RemoveFromFightList(string heroUID)
    {
        UpdateCacheFightMessage(heroUID, "NONE");
        return mFightHeroList.Remove(heroUID);
    }
    #endregion

    // 扩展空间相关
    #region 英雄空间
    // 扩展英雄空间
    public int CanExtendHeroSlot()
    {
        // The key is the target capacity: MaxHeroNum 20 with ExtendCount 5 looks up "HeroSlot_25".
        // Returns -1 when the entry is missing, -2 when gems are short, and otherwise the price,
        // which can be 0.
        string extendSlotStr = Config.GetString("HeroSlot_" + (MaxHeroNum + ExtendCount));
        if(string.IsNullOrEmpty(extendSlotStr)) { return -1; }

        LitJson.JsonData extendSlotJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(extendSlotStr);
        int needGems = (int)extendSlotJD["price"];
        if(needGems > Map.TotalGems) { return -2; }
        
        return needGems;
    }

    /// <summary>
    /// Repeats the CanExtendHeroSlot checks, then deducts gems, raises the limit, updates the hero
    /// form and sends expandSlotReq with type 1.
    /// </summary>
    public bool ExtendHeroSlot()
    {
        string extendSlotStr = Config.GetString("HeroSlot_" + (MaxHeroNum + ExtendCount));
        if(string.IsNullOrEmpty(extendSlotStr)) { return false; }

        LitJson.JsonData extendSlotJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(extendSlotStr);
        int needGems = (int)extendSlotJD["price"];
        if(needGems > Map.TotalGems) { return false; }

        Map.TotalGems -= needGems;          // 扣钻石
        Map.RefreshMoney();
        MaxHeroNum += ExtendCount;          // 增加上限数值
        FormHero.self.ExtendHeroSlot();     // 英雄界面更新

        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.SFS_STRING);
        keyList.Add("type"); dataList.Add("1"); typeList.Add(SubmitDataType.SFS_INT);
        if(Map.LogicConnection != null) Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "expandSlotReq");

        return true;
    }
    #endregion

    #region 装备空间
    // 扩展装备空间
    public int CanExtendEquipmentSlot()
    {
        // Same scheme as the hero slots, using the "Slot_" prefix; for example, MaxEquipmentNum 30
        // looks up "Slot_35".
        string extendSlotStr = Config.GetString("Slot_" + (MaxEquipmentNum + ExtendCount));
        if(string.IsNullOrEmpty(extendSlotStr)) { return -1; }

        LitJson.JsonData extendSlotJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(extendSlotStr);
        int needGems = (int)extendSlotJD["price"];
        if(needGems > Map.TotalGems) { return -2; }

        return needGems;
    }

    public bool ExtendEquipmentSlot()
    {
        // Sends type 2, so the server can tell this from a hero slot expansion.
        string extendSlotStr = Config.GetString("Slot_" + (MaxEquipmentNum + ExtendCount));
        if(string.IsNullOrEmpty(extendSlotStr)) { return false; }

        LitJson.JsonData extendSlotJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(extendSlotStr);
        int needGems = (int)extendSlotJD["price"];
        if(needGems > Map.TotalGems) { return false; }

        Map.TotalGems -= needGems;              // 扣钻石
        Map.RefreshMoney();
        MaxEquipmentNum += ExtendCount;         // 增加上限数值
        FormHero.self.ExtendEquipmentSlot();    // 装备界面更新

        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.SFS_STRING);
        keyList.Add("type"); dataList.Add("2"); typeList.Add(SubmitDataType.SFS_INT);
        if(Map.LogicConnection != null) Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "expandSlotReq");

        return true;
    }
    #endregion

    // 吞噬相关
    #region 卖英雄
    public bool SaleHero(string heroUID)
    {
        // Takes off the items in the first three slots, where empty slots make GetOffEquipment
        // return false without sending anything, then removes the hero from the lineup and the
        // map. No currency or sale message is handled here.
        if(string.IsNullOrEmpty(heroUID) || !heroInfoMap.ContainsKey(heroUID)) { return false; }
        
        HeroInfoForUI hiui = heroInfoMap[heroUID];
        
        GetOffEquipment(heroUID, hiui.equipments[0]);
        GetOffEquipment(heroUID, hiui.equipments[1]);
        GetOffEquipment(heroUID, hiui.equipments[2]);
        mFightHeroList.Remove(heroUID);     // 下阵

        return heroInfoMap.Remove(heroUID);
    }
    #endregion

    #region 卖装备
    /// <summary>
    /// Detaches the item from its owner if it has one; an empty masterUID makes GetOffEquipment
    /// return false. It then credits the sell price as gold, announces the amount, sends
    /// sellEquipmentReq and removes the item.
    /// </summary>
    public bool SaleEquipment(string equipmentUID)
    { 
        if(string.IsNullOrEmpty(equipmentUID)) { return false; }
        if(!equipmentInfoMap.ContainsKey(equipmentUID)) { return false; }
        
        EquipmentInfoForUI eiui = equipmentInfoMap[equipmentUID];
        string masterHeroUID = eiui.masterUID;
        GetOffEquipment(masterHeroUID, equipmentUID);

        int sellPrice = eiui.GetSellPrice();
        Map.StorageAdd(sellPrice, ProductionType.Gold);
        Map.RefreshMoney();
        BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10548, sellPrice), Color.green);

        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.SFS_STRING);
        keyList.Add("uid"); dataList.Add(equipmentUID); typeList.Add(SubmitDataType.SFS_STRING);
        if(Map.LogicConnection != null) Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "sellEquipmentReq");

        return equipmentInfoMap.Remove(equipmentUID);
    }
    #endregion

    #region 吞噬英雄
    /// <summary>
    /// Adds up the addProp values whose key equals propName across the hero's slots; slot uids not
    /// found in the equipment map, such as empty ones, are skipped. Returns 0 for an unknown hero.
    /// </summary>
    public int GetHeroAddProp(string heroUID, string propName)
    {
        HeroInfoForUI hiui;
        if(!heroInfoMap.TryGetValue(heroUID, out hiui)) { return 0; }
        EquipmentInfoForUI eiui;
        int addPropValue = 0;
        int len = hiui.equipments.Length;
        for (int i = 0; i < len; i++) {
            if(!equipmentInfoMap.TryGetValue(hiui.equipments[i], out eiui)) { continue; }
            foreach(string key in eiui.addProp.Keys) {
                if(key.Equals(propName)) {
                    addPropValue += eiui.addProp[key];
                }
            }
        }
        return addPropValue;
    }

    // 吞噬英雄
    public int DevourHero(string mainHeroUID, List<string> targetList)
    {
        // Nothing happens for an empty main uid or an empty target list.
        int targetNum = targetList.Count;
        if(string.IsNullOrEmpty(mainHeroUID) || targetNum == 0) { return 0; }

        string uidStr = string.Empty;
        int totalExp = 0;
        for (int i = 0; i < targetNum; i++) 
        {
            // Experience must be computed before the target is removed, because getDevourHeroExp
            // looks the target up in the map; a target on the lineup gives 0 but is still removed.
            totalExp += getDevourHeroExp(mainHeroUID, targetList[i]);       // 统计获得的星能点数
            clearHeroEquipment(targetList[i]);      // 清掉英雄装备
            heroInfoMap.Remove(targetList[i]);      // 移除英雄
            mFightHeroList.Remove(targetList[i]);   // 下阵
            // The uids are joined with commas and no trailing comma, for example "a,b,c".
            uidStr += targetList[i];                // 记录uid(用于发送数据)
            if(i != targetNum - 1) uidStr += ",";   // 最后一个无需加分隔符
        }
        
        HeroInfoForUI hiui = GetHeroInfo(mainHeroUID);
        // If the main hero is missing, for example because it was among its own targets, the
        // targets are already gone and 0 is returned.
        if(hiui == null) return 0; 
        // The request is sent only when AddStarExp returns true, but totalExp is returned either
        // way.
        if(hiui.AddStarExp(totalExp)) {
            keyList.Clear();
            dataList.Clear();
            typeList.Clear();
            keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.SFS_STRING);
            keyList.Add("heroUID"); dataList.Add(mainHeroUID); typeList.Add(SubmitDataType.SFS_STRING);
            keyList.Add("targetList"); dataList.Add(uidStr); typeList.Add(SubmitDataType.SFS_STRING);
            if(Map.LogicConnection != null) Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "devourHeroReq");
        }

        return totalExp;
    }

    // 统计吞噬英雄所获得的星能点数
    public int getDevourHeroExp(string mainHeroUID, string targetUID)
    {
        // Returns 0 if either hero is missing, if the target's onFight is set to anything other
        // than "NONE", or if the target's config entry is missing.
        HeroInfoForUI mainHeroInfo = GetHeroInfo(mainHeroUID);
        HeroInfoForUI targetHeroInfo = GetHeroInfo(targetUID);
        if(mainHeroInfo == null || targetHeroInfo == null) { return 0; }
        if(!string.IsNullOrEmpty(targetHeroInfo.onFight) && !targetHeroInfo.onFight.Equals("NONE")) { 
            return 0; 
        }

        int totalExp = targetHeroInfo.starExp;      // 英雄当前升星经验值(最高可获取的经验值)
        // 加成处理
        string heroConfigStr = Config.GetString(targetHeroInfo.name + "_" + targetHeroInfo.starLevel);
        if(string.IsNullOrEmpty(heroConfigStr)) { return 0; }
        LitJson.JsonData heroConfigJD = LitJson.JsonMapper.ToObject<LitJson.JsonData>(heroConfigStr);
        // The gain is the target's starExp plus its config eat_exp_Lvp. For example, 50 + 30 = 80;
        // a same-name target gives ceil(96.0) = 96, and 81 gives ceil(97.2) = 98.
        int eatLvp = totalExp + (int)heroConfigJD["eat_exp_Lvp"];
        if(mainHeroInfo.name.Equals(targetHeroInfo.name)) { 
            eatLvp = (int)Mathf.Ceil(eatLvp * 1.2f);    // +20%（向上取整）
        }
        
        return eatLvp;
    }

    // 清空英雄装备
    private bool clearHeroEquipment(string heroUID)
    {
        // Only each item's masterUID is cleared; the hero's slot array is left as it is, because
        // the hero is removed right after this in DevourHero.
        HeroInfoForUI hiui = GetHeroInfo(heroUID);
        if(hiui == null) { return false; }

        EquipmentInfoForUI eiui = null;
        for (int i = 0; i < hiui.equipments.Length; i++) {
            if(string.IsNullOrEmpty(hiui.equipments[i])) continue;
            eiui = GetEquipmentInfo(hiui.equipments[i]);
            if(eiui == null) continue;
            eiui.masterUID = string.Empty;                  // 装备脱卸
        }
        return true;
    }
    #endregion

    #region 阵亡复活
    // 获取出战英雄的总阵亡时间（复活用）
    public static int GetTotalReviverTime()
    {
        // Counts every hero in the map, not only the lineup. The sum is in ticks and truncated to
        // whole seconds, so two heroes with 30 s and 45.5 s left give 75. reviverTime is parsed
        // with the current culture.
        long totalReviverTime = 0;      // 秒
        foreach (var item in GetSingleton().heroInfoMap.Values)
        {
            if(item == null) continue;
            if(string.IsNullOrEmpty(item.reviverTime)) continue;

            long deadEndTicks = (DateTime.Parse(item.reviverTime) - DateTime.Now).Ticks;
            if(deadEndTicks > 0) {
                totalReviverTime += deadEndTicks;
            }
        }
        return (int)(totalReviverTime / TimeSpan.TicksPerSecond);
    }

    // 英雄一起复活(通过复活界面进行的复活(PopupForm_Reviver))
    public static void ReviverAllHero()
    {
        // Clears all timers locally, then sends the Reviver message only when connected and the
        // tutorial is over. It uses its own lists, so the shared buffers are left untouched.
        foreach (var item in GetSingleton().heroInfoMap.Values)
        {
            if(item == null) continue;
            item.reviverTime = string.Empty;
        }
        
        List<string> keys = new List<string>();
        List<string> datas = new List<string>();
        List<SubmitDataType> types = new List<SubmitDataType>();
        keys.Add("userName"); datas.Add(PlayerPrefs.GetString("CurUserName")); types.Add(SubmitDataType.SFS_STRING);
        keys.Add("subMsg"); datas.Add(((int)HeroFightMessage.Reviver).ToString()); types.Add(SubmitDataType.SFS_INT);
        if(Map.LogicConnection != null && Map.M_TutorialStep == TutorialStep.Over) 
            Map.LogicConnection.SendMessageToSFX(keys, datas, types, "updateHeroInfoReq");
    }
    #endregion

    #region 英雄状态更新
    // 更新缓存上阵英雄列表
    public void UpdateCacheFightMessage(string heroUID, string onFight)
    {
        // The latest value per uid replaces any earlier one, so only the last change is sent.
        cacheHeroFightMessage[heroUID] = onFight;
    }

    // 清空英雄上阵缓存列表
    public void ClearCacheFightMessage()
    {
        cacheHeroFightMessage.Clear();
    }

    // 提交缓存上阵英雄列表
    public bool SubmitCacheFightMessage()
    {
        // Returns false when the cache is empty.
        if(cacheHeroFightMessage.Count == 0) return false;

        string paramsData = string.Empty;
        string tmpOnFight = string.Empty;
        foreach (string item in cacheHeroFightMessage.Keys)
        {
            tmpOnFight = cacheHeroFightMessage[item];
            if(heroInfoMap.ContainsKey(item)) {
                // A "uid,position;" pair is added only for cached heroes still in the map, and an
                // empty position becomes "NONE".
                paramsData += item + "," + (string.IsNullOrEmpty(tmpOnFight) ? "NONE" : tmpOnFight) + ";";
            }
        }
        if(paramsData.Length == 0) return false;
        // Drops the final ';', turning "000,NONE;111,Z2;" into "000,NONE;111,Z2".
        paramsData = paramsData.Substring(0, paramsData.Length - 1);        // 000,NONE;111,Z2;(末尾有;)

        keyList.Clear();
        dataList.Clear();
        typeList.Clear();
        keyList.Add("userName"); dataList.Add(PlayerPrefs.GetString("CurUserName")); typeList.Add(SubmitDataType.SFS_STRING);
        keyList.Add("subMsg"); dataList.Add(((int)HeroFightMessage.UpdateState).ToString()); typeList.Add(SubmitDataType.SFS_INT);
        keyList.Add("paramList"); dataList.Add(paramsData); typeList.Add(SubmitDataType.SFS_STRING);
        // The result is true even when nothing is sent because of the tutorial or a missing
        // connection; the cache is not cleared here, only in ClearCacheFightMessage.
        if(Map.LogicConnection != null && Map.M_TutorialStep == TutorialStep.Over) 
            Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "updateHeroInfoReq");

        return true;
    }
    #endregion

    #region 初始化所有关卡信息
    /// <summary>
    /// Replaces all stage entries: canOpen 0 means open, and award 1 means the reward was taken.
    /// Each stage's table is parsed from the config entry under its id, and a duplicate id makes
    /// Add throw.
    /// </summary>
    public void InitPveBattleData(string data)
    {
        pveBattleMap.Clear();

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject<LitJson.JsonData>(data);
        LitJson.JsonData battleListJD = jd["data"];
        for (int i = 0; i < battleListJD.Count; i++) {
            PVEBattleInfoForUI pbi = new PVEBattleInfoForUI();
            pbi.id = (string)battleListJD[i]["id"];
            pbi.openLevel = (string)battleListJD[i]["openLevelId"];
            pbi.isOpen = ( (int)battleListJD[i]["canOpen"] == 0 ? true : false);
            pbi.getReward = ( (int)battleListJD[i]["award"] == 1 ? true : false);
            string tableDataStr = Config.GetString(pbi.id);
            pbi.jd = LitJson.JsonMapper.ToObject<LitJson.JsonData>(tableDataStr);
            
            pveBattleMap.Add(pbi.id, pbi);
        }
    }
    #endregion

    #region 初始化所有小关卡信息
    /// <summary>
    /// Replaces all small-stage entries; isFirst is true when the server sends 0, and a duplicate
    /// id throws.
    /// </summary>
    public void InitPveSmallBattleData(string data)
    {
        pveSmallBattleMap.Clear();

        LitJson.JsonData jd = LitJson.JsonMapper.ToObject<LitJson.JsonData>(data);
        LitJson.JsonData battleListJD = jd["data"];
        for (int i = 0; i < battleListJD.Count; i++) {
            PVESmallBattleInfoForUI psbi = new PVESmallBattleInfoForUI();
            psbi.id = (string)battleListJD[i]["id"];
            psbi.percent = (int)battleListJD[i]["percent"];
            psbi.isFirst = ( (int)battleListJD[i]["isFirst"] == 0 ? true : false);

            pveSmallBattleMap.Add(psbi.id, psbi);
        }
    }
    #endregion

    // 是否有英雄已死（主要用于主界面Title下复活按钮的闪烁提示）
    public static bool HasHeroDie()
    {
        // True when the remaining revive time adds up to at least one second; a total under a
        // second truncates to 0.
        if(GetTotalReviverTime() > 0) return true;
        else return false;
    }

    /// <summary>
    /// Holds hero uids in the order they were added and is limited by Map.UnlockHeroFlagCount
    /// through AddToFightList.
    /// </summary>
    private List<string> mFightHeroList = new List<string>();           // 上阵英雄列表
    public Dictionary<string, HeroInfoForUI> heroInfoMap = new Dictionary<string, HeroInfoForUI>();
    public Dictionary<string, EquipmentInfoForUI> equipmentInfoMap = new Dictionary<string, EquipmentInfoForUI>();
    public Dictionary<string, PVEBattleInfoForUI> pveBattleMap = new Dictionary<string, PVEBattleInfoForUI>();
    public Dictionary<string, PVESmallBattleInfoForUI> pveSmallBattleMap = new Dictionary<string, PVESmallBattleInfoForUI>();

    /// <summary>
    /// Shared request buffers reused by every send; each sender clears and refills them just before
    /// SendMessageToSFX.
    /// </summary>
    public List<string> keyList = new List<string>();
    public List<string> dataList = new List<string>();
    public List<SubmitDataType> typeList = new List<SubmitDataType>();

    /// <summary>
    /// Maps a hero uid to its pending onFight value until SubmitCacheFightMessage sends it.
    /// </summary>
    private Dictionary<string, string> cacheHeroFightMessage = new Dictionary<string, string>();
}

#region 小关卡信息(玩家使用)
public class PVESmallBattleInfoForUI
{
    public string id;
    public int percent;
    public bool isFirst;

    /// <summary>
    /// Integer division by 33 turns percent into stars: 0–32 gives 0, 33–65 gives 1, 66–98 gives 2,
    /// and 99–100 gives 3.
    /// </summary>
    public int GetStars() {
        return percent / 33; 
    }
}
#endregion
