/*
 * Holds one hero's UI-side state and keeps its derived numbers in step with JSON config text keyed
 * by hero name plus star level, and by HeroLevel_ plus level. AddStarExp and AddLevelExp raise
 * star level or level, and after each change UpdateProp recomputes damage, health and both
 * experience thresholds from the config. Static helpers find a hero through the PlayerInfoForUI
 * singleton and change it in place. Some of them then send the change as parallel name, value and
 * type lists, but only once the tutorial is done and a connection exists. Revive timers are kept
 * as local date-time strings in reviverTime.
 */
using UnityEngine;
using LitJson;
using System.Globalization;

public class HeroInfoForUI
{
    /// <summary>
    /// 唯一标识号
    /// </summary>
    public string uid;
    public string name;  //英雄名
    public int type;  //英雄种类
    public int starLevel;  //初始星级
    public int curLevel;  //初始级别
    public int maxLevel;  //英雄的等级上限，根据星级改变
    public int levelExp;  //英雄升级的经验
    public int upLevelExp;  //升级所需的经验
    public int starExp;
    public int upStarExp;  //升星所需的经验
    public int dps;   //攻击力
    public int hp;      //生命力
    public int favoriteHeroType;  //攻击类型，僵尸类，人类
    public string favoriteTarget;  //目标类型，近距离等
    public int attackType;  //暴击，爆炸等
    public System.Collections.Generic.List<string> skillList;  //技能，对应技能表
    public string[] equipments;  //配备，默认3个
    public string photo;  //头像UV
    public string onFight;  //是否上阵
    /// <summary>
    /// Written by SetReviverTime as a local date-time string and cleared to empty by ReviverHero.
    /// </summary>
    public string reviverTime; //复活间隔时间

    public HeroInfoForUI()
    {
        this.skillList = new System.Collections.Generic.List<string>();
        this.equipments = new string[3] { string.Empty, string.Empty, string.Empty };
        this.photo = "Orc Armor - Shoulders";

    }

    public HeroInfoForUI Clone()
    {
        // MemberwiseClone is shallow: the copy shares skillList and the equipments array with the
        // original, so editing either through the clone changes both.
        return (HeroInfoForUI)this.MemberwiseClone();
    }


    /// <summary>
    /// 升星所消耗的经验
    /// </summary>
    /// <param name="heroID"></param>
    /// <param name="starLevel"></param>
    /// <returns></returns>
    public static int GetUpStarLevelExp(string heroID, int starLevel)
    {
        string contentTxt = Config.GetString(heroID + "_" + starLevel);
        JsonData jsonData = JsonMapper.ToObject<JsonData>(contentTxt);
        // Reads the same per-star entry and field that UpdateProp uses to set upStarExp.
        return (int)jsonData["star_exp_Lvp"];
    }

    /// <summary>
    /// 升星
    /// </summary>
    /// <param name="expValue">增加的升星经验</param>
    /// <returns></returns>
    public bool AddStarExp(int expValue)
    {
        // Star level is capped at 5; a non-positive amount or a maxed hero returns false with
        // nothing changed.
        if (expValue <= 0 || this.starLevel == 5)
        {
            return false;
        }
        this.starExp += expValue;
        int upCount = 0;
        // upStarExp is the threshold for the current star, so UpdateProp inside the loop loads the
        // next star's threshold before the next check. Example: star 2 with upStarExp 100 and 250
        // added gives star 3 with 150 left; if star 3 needs 200, the loop stops there.
        while (this.starExp >= this.upStarExp && this.starLevel < 5)
        {
            upCount += 1;
            this.starLevel += 1;
            if (this.starLevel == 5)
            {
                // At the cap the experience is pinned to a full bar, and the loop condition then
                // ends the loop.
                this.starExp = this.upStarExp;
                continue;
            }
            this.starExp -= this.upStarExp;
            UpdateProp();
        }
        //升星后应该更新属性
        if (upCount > 0)
        {
            // Needed because reaching the cap skips the in-loop UpdateProp, so the last star's
            // damage, health and threshold are set here.
            UpdateProp();
        }

        // True means experience was added, not necessarily that the star level rose.
        return true;
    }

    /// <summary>
    /// 增加经验值
    /// </summary>
    /// <param name="expValue"></param>
    /// <returns></returns>
    public bool AddLevelExp(int expValue)
    {
        if (expValue <= 0 || this.maxLevel == this.curLevel)
        {
            return false;
        }
        this.levelExp += expValue;
        int upCount = 0;
        // Mirrors AddStarExp with maxLevel as the cap; UpdateProp inside the loop refreshes
        // upLevelExp from HeroLevel_ for the new level.
        while (this.levelExp >= this.upLevelExp && this.curLevel < this.maxLevel)
        {
            upCount += 1;
            this.curLevel += 1;
            if (this.curLevel == this.maxLevel)
            {
                this.levelExp = this.upLevelExp;
                continue;
            }
            this.levelExp -= this.upLevelExp;
            this.UpdateProp();
        }
        //升级后应该更新属性
        if (upCount > 0)
        {
            // Also covers reaching maxLevel, where the loop skips its own UpdateProp.
            UpdateProp();
        }
        return true;
    } 

    /// <summary>
    /// 通过uid得到角色的引用直接操作
    /// </summary>
    /// <param name="heroUID"></param>
    /// <param name="expValue"></param>
    /// <returns></returns>
    public static bool AddLevelExp(string heroUID, int expValue)
    {
        if (string.IsNullOrEmpty(heroUID) || expValue <= 0)
        {
            return false;
        }
        HeroInfoForUI heroInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(heroUID);
        if (heroInfo == null)
        {
            return false;
        }
        // The local change happens first; the message carries the added amount rather than the new
        // level, and its three lists stay aligned by index.
        if (heroInfo.AddLevelExp(expValue))
        {
            System.Collections.Generic.List<string> paraNames = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> paraValues = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<SubmitDataType> paraTypes = new System.Collections.Generic.List<SubmitDataType>();
            paraNames.Add("userName");
            paraValues.Add(PlayerPrefs.GetString("CurUserName"));
            paraTypes.Add(SubmitDataType.SFS_TEXT);
            paraNames.Add("subMsg");
            paraValues.Add(((int)SendMsgType.UPDATE_HERO_INFO_REQ).ToString());
            paraTypes.Add(SubmitDataType.SFS_INT);
            paraNames.Add("heroUID");
            paraValues.Add(heroUID);
            paraTypes.Add(SubmitDataType.SFS_TEXT);
            paraNames.Add("value");
            paraValues.Add(expValue.ToString());
            paraTypes.Add(SubmitDataType.SFS_INT);
            // Offline or during the tutorial nothing is sent, yet the method still returns true
            // with the local change kept.
            if (Map.LogicConnection != null && (int)Map.M_TutorialStep == (int)TutorialStep.TUTORIAL_DONE)
            {
                Map.LogicConnection.SendMessageToSFX(paraNames, paraValues, paraTypes, "updateHeroInfoReq");
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 升级（攻击，血）
    /// perDamage，lvupPerDamage，health，lvupHealth，star_exp_Lvp
    /// </summary>
    public void UpdateProp()
    {
        //角色的攻击力和血的公式
        string contentTxt = Config.GetString(this.name + "_" + this.starLevel);
        JsonData jsonData;
        if (!string.IsNullOrEmpty(contentTxt))
        {
            jsonData = JsonMapper.ToObject<JsonData>(contentTxt);
            // The per-level damage is multiplied before truncating: perDamage 20, lvupPerDamage
            // 1.5 and level 5 give 20 + (int)(1.5 * 4) = 26. With no config entry, damage, health
            // and upStarExp keep their old values.
            this.dps = (int)jsonData["perDamage"] + (int)(float.Parse((string)jsonData["lvupPerDamage"], CultureInfo.InvariantCulture) * (this.curLevel - 1));
            this.hp = (int)jsonData["health"] + (int)jsonData["lvupHealth"] * (this.curLevel - 1);
            this.upStarExp = (int)jsonData["star_exp_Lvp"];
        }

        //角色当前等级下的经验计算
        if (this.curLevel == this.maxLevel)
        {
            contentTxt = Config.GetString("HeroLevel_" + (this.curLevel - 1));
        }
        else
        {
            contentTxt = Config.GetString("HeroLevel_" + this.curLevel);
        }
        if (!string.IsNullOrEmpty(contentTxt))
        {
            jsonData = JsonMapper.ToObject<JsonData>(contentTxt);
            this.upLevelExp = (int)jsonData["exp"];
            if (this.curLevel == this.maxLevel)
            {
                this.levelExp = this.upLevelExp;
            }
        }
    }

    public string GetHeroName()
    {
        string heroConfigValue = Config.GetString(this.name + "_" + this.starLevel);
        if (!string.IsNullOrEmpty(heroConfigValue))
        {
            JsonData jd = JsonMapper.ToObject<JsonData>(heroConfigValue);
            string newName = string.Empty;
            // Languages other than Chinese and English fall through and yield an empty name.
            switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage))
            {
                case Language.Chinese: newName = (string)jd["chineseName"]; break;
                case Language.English: newName = (string)jd["englishName"]; break;
            }
            return newName.Trim();
        }
        return string.Empty;
    }    

    /// <summary>
    /// 得到装备添加的属性
    /// </summary>
    /// <param name="propName">属性名称</param>
    /// <returns></returns>
    public int GetHeroAddProp(string propName)
    {
        EquipmentInfoForUI equInfoForUI;
        int addProp = 0;
        int length = this.equipments.Length;
        for (int i = 0; i < length; i++)
        {
            // Slots that are empty or that name items missing from the player's equipment map are
            // skipped.
            if (!PlayerInfoForUI.GetSingleton().equipmentInfoMap.TryGetValue(this.equipments[i], out equInfoForUI))
            {
                continue;
            }
            // The key scan adds at most one value per item, the one stored under propName, such as
            // hp or dps.
            foreach (string s in equInfoForUI.addProp.Keys)
            {
                if (s.Equals(propName))
                {
                    addProp += equInfoForUI.addProp[s];
                }
            }
        }
        return addProp;
    }
    /// <summary>
    /// 设置复活时间
    /// </summary>
    /// <param name="reviverCD"></param>
    /// <returns></returns>
    public bool SetReviverTime(int reviverCD)
    {
        if (reviverCD <= 0)
        {
            return false;
        }
        // One extra second is added, so a cooldown of 30 stores a time 31 seconds from now,
        // formatted by DateTime.ToString in the current culture.
        this.reviverTime = System.DateTime.Now.AddSeconds(reviverCD + 1).ToString();
        return true;
    }
    /// <summary>
    /// 复活英雄，玩家有自己已经获得的英雄
    /// uid
    /// userName
    /// subMsg
    /// reviverCD 为0时，reviverTime会被设为空
    /// </summary>
    /// <param name="heroUID"></param>
    /// <returns></returns>
    public static bool ReviverHero(string heroUID)
    {
        HeroInfoForUI heroInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(heroUID);
        if (heroInfo == null)
        {
            return false;
        }
        // Clears the timer locally before messaging; the request uses the freeze message type with
        // reviverCD 0, and true is returned whenever the hero exists, whether or not anything is
        // sent.
        heroInfo.reviverTime = string.Empty;
        System.Collections.Generic.List<string> paraNames = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> paraValues = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<SubmitDataType> paraTypes = new System.Collections.Generic.List<SubmitDataType>();
        paraNames.Add("userName");
        paraValues.Add(PlayerPrefs.GetString("CurUserName"));
        paraTypes.Add(SubmitDataType.SFS_TEXT);
        paraNames.Add("subMsg");
        paraValues.Add(((int)SendMsgType.FREEZE_HERO_REQ).ToString());
        paraTypes.Add(SubmitDataType.SFS_INT);
        paraNames.Add("heroUID");
        paraValues.Add(heroUID);
        paraTypes.Add(SubmitDataType.SFS_TEXT);
        paraNames.Add("reviverCD");
        paraValues.Add("0");
        paraTypes.Add(SubmitDataType.SFS_INT);
        if (Map.LogicConnection != null && (int)Map.M_TutorialStep == (int)TutorialStep.TUTORIAL_DONE)
        {
            Map.LogicConnection.SendMessageToSFX(paraNames, paraValues, paraTypes, "updateHeroInfoReq");
        }
        return true;
    }
    /// <summary>
    /// 在一局结束后冻结英雄，设置复活时间
    /// </summary>
    /// <param name="uidString"></param>
    public static void FreezeHeros(string uidString)
    {
        if (string.IsNullOrEmpty(uidString))
        {
            return;
        }
        // Expects comma-separated uids; unknown uids, heroes without a config entry and
        // non-positive cooldowns are skipped.
        string[] arrayUid = uidString.Split(',');
        HeroInfoForUI heroInfoForUI=null;
        JsonData juJsonData=null; 
        for (int i = 0; i < arrayUid.Length; i++)
        {
            heroInfoForUI = PlayerInfoForUI.GetSingleton().GetHeroInfo(arrayUid[i]);
            if (heroInfoForUI == null)
            {
                continue;
            }
            string contentTxt = Config.GetString(heroInfoForUI.name + "_" + heroInfoForUI.starLevel);
            if (string.IsNullOrEmpty(contentTxt))
            {
                continue;
            }
            juJsonData = JsonMapper.ToObject<JsonData>(contentTxt);
            // Cooldown scales with level: coolFactor 6 at level 10 gives 60 seconds. Only the
            // local timer is set and no message is sent.
            int reviverCD = (int)juJsonData["coolFactor"] * heroInfoForUI.curLevel;
            if (reviverCD <= 0)
            {
                continue;
            }
            heroInfoForUI.SetReviverTime(reviverCD);
         }
    }
}
