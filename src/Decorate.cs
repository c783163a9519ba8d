/*
 * Loads a decoration's price, count limit, currency and localized text from its level 1 config
 * entry, without calling Building.InitData. In View mode it clears both button lists, so the
 * decoration offers no tools. Selling clears the move flags and sends a sale request unless the
 * building is saved locally. It then resets the lawns and deactivates the object.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 装饰物类
/// </summary>
public class Decorate : Building
{
    #region 方法
    /// <summary>
    /// 装饰物类
    /// </summary>
    public override string InitData()
    {
        // 如果是BattleMode战斗模式 装饰物物体变为不可点击状态（模拟器的装饰物状态）
        if (Map.M_BattleMode == BattleMode.View)
        {
            btnTypeList.Clear();
            btnTypeList_afterUpgrade.Clear();
        }

        // Decorations read a single config record whatever their level, such as "Decorate_03_1".
        string result = Config.GetString(GetType().ToString() + "_1");

        JsonData jd = JsonMapper.ToObject<JsonData>(result);

        UpgradePrice = (int)jd["dPrice"];
        MaxCount = (byte)(int)jd["dAvaiable"];

        M_CoinType = (CoinType)System.Enum.Parse(typeof(CoinType), (string)jd["dCurrencies"]);

        Description = Map.CurLanguage == Language.English ? (string)jd["dDescribe"] : (string)jd["dChinese"];
        Name = Map.CurLanguage == Language.English ? (string)jd["dName"] : (string)jd["dChineseName"];

        return result;
    }

    public override void ChangeLanguageText()
    {
        string result = Config.GetString(GetType().ToString() + "_1");

        JsonData jd = JsonMapper.ToObject<JsonData>(result);

        Description = Map.CurLanguage == Language.English ? (string)jd["dDescribe"] : (string)jd["dChinese"];
        Name = Map.CurLanguage == Language.English ? (string)jd["dName"] : (string)jd["dChineseName"];
    }

    /// <summary>
    /// 按钮  Sell
    /// </summary>
    public override void Button_Sell()
    {
        isCheck = false;

        if (Managers.self != null)
        {
            Managers.self.IsMoveBuilding = false;
        }

        if (LevelEditor.self != null)
        {
            LevelEditor.self.IsMoveBuilding = false;
        }

        // The three lists are parallel: each Add to keyList is matched at the same index in
        // dataList and typeList.
        if (!isSaveLocal)
        {
            keyList.Clear();
            dataList.Clear();
            typeList.Clear();

            keyList.Add("userName");
            dataList.Add(PlayerPrefs.GetString("CurUserName"));
            typeList.Add(SubmitDataType.简单String);

            keyList.Add("password");
            dataList.Add(PlayerPrefs.GetString("CurPassword"));
            typeList.Add(SubmitDataType.简单String);

            keyList.Add("objectId");
            dataList.Add(ObjectId);
            typeList.Add(SubmitDataType.简单String);

            keyList.Add("flag");
            dataList.Add(Flag);
            typeList.Add(SubmitDataType.简单String);

            if (Map.LogicConnection != null)
            {
                Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "saleDecorateReq");
            }

            else
            {
                Debug.LogWarning("Line 79 ---< " + mTransform.name + " >--- | Connection.self == null !");
            }
        }

        // Runs whether or not a request was sent.
        ResetLawns(true);
        isDestroy = true;
        gameObject.SetActiveRecursively(false);
    }
    #endregion
}
