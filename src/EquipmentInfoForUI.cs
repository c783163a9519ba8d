/*
 * Holds one equipment item's UI-side data and derives its stats and coin costs from JSON config
 * text. The entry keyed by name supplies quality, level cap, price, base stats and per-level
 * growth, and entries keyed EqCost_ plus a level supply per-step upgrade costs. InitEquipmentInfo
 * loads the static fields and then fills addProp for the current level, and LevelUpEquipment
 * refreshes addProp after a level change. The cost and preview methods re-read and re-parse the
 * config on every call and change no state.
 */
using UnityEngine;
using LitJson;
using System.Globalization;
public class EquipmentInfoForUI
{
    public string name;  //名称，对应名称表，作为ID
    public int starLevel;  //星级
    public int level;  //初始等级
    public int levelLimit; //升级上限
    public int initialPrice; //初始价格
    public string photo;  //图片UV
    public string masterUID;  //归属英雄
    public string desID;  //装配位置

    /// <summary>
    /// Only the keys hp and dps are written, by UpdateAddProp; HeroInfoForUI.GetHeroAddProp sums
    /// these values across a hero's equipped items.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, int> addProp;//添加属性值

    public EquipmentInfoForUI()
    {
        this.addProp = new System.Collections.Generic.Dictionary<string, int>();
        // Placeholder image name that stays if InitEquipmentInfo finds no config text for name;
        // otherwise it is replaced by name.
        this.photo = "Orc Armor - Shoulders";
    }

    public void InitEquipmentInfo()
    {
        string contentTxt = Config.GetString(this.name);
        // With no config entry the method stops before parsing, leaving star level, cap, price and
        // addProp untouched.
        if (string.IsNullOrEmpty(contentTxt))
        {
            return;
        }
        JsonData jsEquip = JsonMapper.ToObject<JsonData>(contentTxt);
        this.starLevel = (int)jsEquip["quality"];
        this.levelLimit = (int)jsEquip["level"];
        this.initialPrice = (int)jsEquip["price"];
        this.photo = this.name;
        // UpdateAddProp uses whatever level is already set, since this method does not assign
        // level itself.
        UpdateAddProp();
    }

    public void LevelUpEquipment(int lv)
    {
        this.level = lv;
        UpdateAddProp();
    }
    /// <summary>
    /// 更新属性
    /// </summary>
    private void UpdateAddProp()
    {
        string contentTxt = Config.GetString(this.name);
        JsonData jsEquip = JsonMapper.ToObject<JsonData>(contentTxt);
        this.addProp["hp"] = (int)jsEquip["health"] + (this.level - 1) * (int)jsEquip["health_Lvp"];
        // The per-level damage string is truncated to an int before multiplying, so damage 10 and
        // damage_Lvp 2.7 at level 4 give 10 + 3 * 2 = 16, not 18.
        this.addProp["dps"] = (int)jsEquip["damage"] + (int)(this.level - 1) * (int)float.Parse((string)jsEquip["damage_Lvp"], CultureInfo.InvariantCulture);
    }

    public System.Collections.Generic.Dictionary<string, int> GetAddPropFromLevel(int lv)
    {
        // Builds a fresh dictionary with the same formulas as UpdateAddProp for any level and
        // leaves addProp unchanged.
        System.Collections.Generic.Dictionary<string, int> ret = new System.Collections.Generic.Dictionary<string, int>();
        string contentTxt = Config.GetString(this.name);
        JsonData jsEquip = JsonMapper.ToObject<JsonData>(contentTxt);
        ret.Add("hp", (int)jsEquip["health"] + (lv - 1) * (int)jsEquip["health_Lvp"]);
        ret.Add("dps", (int)jsEquip["damage"] + (lv - 1) * (int)float.Parse((string)jsEquip["damage_Lvp"], CultureInfo.InvariantCulture));
        return ret;

    }

    public string GetEquipmentName()
    {
        string contentTxt = Config.GetString(this.name);
        JsonData jd = JsonMapper.ToObject<JsonData>(contentTxt);
        string newName = string.Empty;
        // Languages other than Chinese and English fall through and yield an empty name.
        switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage))
        {
            case Language.Chinese: newName = (string)jd["name_ch"]; break;
            case Language.English: newName = (string)jd["name_en"]; break;
        }
        return newName.Trim();
    }

    /// <summary>
    /// 得到升级所需的钱数
    /// </summary>
    /// <param name="form">当前等级</param>
    /// <param name="to">升级到的等级</param>
    /// <param name="factor">是否按系数折算</param>
    /// <returns></returns>
    public int GetLevelUpEquipmentCoin(int form, int to, bool factor = false)
    {
        int cost = 0;
        string contentTxt = Config.GetString(this.name);
        JsonData jsEquip = JsonMapper.ToObject<JsonData>(contentTxt);
        string factorValue = (string)jsEquip["factor_coin"];
        float factor_coin = float.Parse(factorValue, CultureInfo.InvariantCulture);
        // Sums steps form through to - 1, truncating each step, so form >= to yields 0. Example:
        // factor_coin 1.5, count 200 and, with factor true, a step factor of 50 give 1.5 * 200 * 2
        // = 600 for that step.
        for (int i = form; i < to; i++)
        {
            contentTxt = Config.GetString("EqCost_" + i);
            JsonData jsEquCost = JsonMapper.ToObject<JsonData>(contentTxt);
            float factor_cccc = factor ? 100f / (int)jsEquCost["factor"] : 1;
            cost += (int)(factor_coin * (int)jsEquCost["count"] * factor_cccc);
        }
        return cost;
    }

    /// <summary>
    /// 得到玩家输入的金额后要升级到的级别
    /// </summary>
    /// <param name="coin"></param>
    /// <param name="to"></param>
    /// <param name="factor"></param>
    /// <returns></returns>
    public int GetEquipmentTargetLevel(int coin, int to, bool factor)
    {
        // Example: level 3, to 6, each step costing 100 and coin 250 give running costs 100, 200,
        // then 300 at i = 5, so 5 is returned.
        int tarLevel = Mathf.Max(this.level, to);
        int cost = 0;
        string contentTxt = Config.GetString(this.name);
        JsonData jsEquip = JsonMapper.ToObject<JsonData>(contentTxt);
        string factorValue = (string)jsEquip["factor_coin"];
        float factor_coin = float.Parse(factorValue, CultureInfo.InvariantCulture);
        for (int i = this.level; i < to; i++)
        {
            contentTxt = Config.GetString("EqCost_" + i);
            JsonData jsEquCost = JsonMapper.ToObject<JsonData>(contentTxt);
            float factor_cccc = factor ? 100f / (int)jsEquCost["factor"] : 1;
            cost += (int)(factor_coin * (int)jsEquCost["count"] * factor_cccc);
            // Returns the first level whose cumulative cost exceeds the coins; if everything is
            // affordable, to is returned.
            if (cost > coin)
            {
                tarLevel = i;
                break;
            }
        }
        return tarLevel;
    }

    public int GetSellPrice()
    {
        int price = this.initialPrice;
        // Adds the raw count of each upgrade step below the current level, without factor_coin,
        // and stops at the first missing EqCost entry. Example: initialPrice 100 at level 3 with
        // counts 50 and 80 gives 230.
        for (int i = 1; i < this.level; i++)
        {
            string contentTxt = Config.GetString("EqCost_" + i);
            if (string.IsNullOrEmpty(contentTxt))
            {
                break;
            }
            JsonData jsEquCost = JsonMapper.ToObject<JsonData>(contentTxt);
            price += (int)jsEquCost["count"];
        }
        return price;
    }
}
