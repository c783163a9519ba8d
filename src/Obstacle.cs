/*
 * Handles obstacles: it loads clear price, clear time, coin type and localized text from a JSON
 * config entry keyed by the runtime type name, and removes the obstacle in two steps.
 * Button_Remove checks for an idle worker and requests payment; ContinueRemove runs only when the
 * payment success callback fires, hiding the obstacle and, unless saving locally, sending a
 * removal request to the server.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 障碍物
/// </summary>
public class Obstacle : Building
{
	/// <summary>
	/// 清除时间
	/// </summary>
	public short ClearTime{ get; set; }

	/// <summary>
	/// 消除价格
	/// </summary>
	public int ClearPrice{ get; set; }

	public override string InitData ()
	{
		if(Map.M_BattleMode == BattleMode.View)
		{
			btnTypeList.Clear();
			btnTypeList_afterUpgrade.Clear();
		}
		
		// The key is the concrete runtime type name, so each subclass such as Hinder_03 reads its
		// own entry rather than one shared by all obstacles.
		string jsonString = Config.GetString (this.GetType ().ToString ());
		JsonData dataReader = JsonMapper.ToObject<JsonData>(jsonString);
		
		ClearPrice = (int)dataReader["removePrice"];
		// removeTime is read as an int and then narrowed, so it must fit in a short's range.
		ClearTime = (short)(int)dataReader["removeTime"];
		
		M_CoinType = (CoinType)(byte)System.Enum.Parse (typeof(CoinType), 
		                                                (string)dataReader ["coinType"]);
		
		// Any language other than English uses the _ch fields.
		Description = Map.CurLanguage == Language.English ? (string)dataReader ["description_en"] : (string)dataReader ["description_ch"];
		Name = Map.CurLanguage == Language.English ? (string)dataReader["name_en"] : (string)dataReader["name_ch"];
		
		return jsonString;
	}

	/// <summary>
	/// 改变语言显示文本
	/// </summary>
	public override void ChangeLanguageText()
	{
		// Only Name and Description are refreshed here; price, time and coin type keep the values
		// InitData loaded.
		string jsonString = Config.GetString (this.GetType ().ToString ());
		JsonData dataReader = JsonMapper.ToObject<JsonData>(jsonString);
		
		Description = Map.CurLanguage == Language.English ? (string)dataReader ["description_en"] : (string)dataReader ["description_ch"];
		Name = Map.CurLanguage == Language.English ? (string)dataReader["name_en"] : (string)dataReader["name_ch"];
	}

	#region GALTEVIO 点击按钮回调
	/// <summary>
	/// 点击 取消按钮
	/// </summary>
	public override void Button_Tools_Cancel()
	{
		Debug.Log("Line 40 ---< " + mTransform.name + " >--- | Button_Tools_Cancel !");
	}
	
	/// <summary>
	/// 点击 清除按钮
	/// </summary>
	public override void Button_Remove()
	{
        WorkerInfo tempInfo=null;
        tempInfo = Map.GetOneSleepWorker(this);
        if (!tempInfo.isHaveIdleWorker)
        {
            BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes15, Color.red);
            return;
        }

        if (ToolsManagers.self!=null)
        {
            // The callback is attached before UseMoney so a success raised during that call still
            // reaches ContinueRemove; nothing is removed unless payment succeeds.
            ToolsManagers.self.SuccessCallBack+= ContinueRemove;
            ToolsManagers.self.UseMoney(ClearPrice, M_CoinType);
        }


	}

	/// <summary>
	/// 成功后继续执行移除操作
	/// </summary>
	void ContinueRemove()
	{
		// Unsubscribing first keeps a later, unrelated payment success from running this removal
		// again.
		ToolsManagers.self.SuccessCallBack -= ContinueRemove;
		
        gameObject.SetActiveRecursively(false);
        ResetLawns(false);
        ResetRange();
        isDestroy = true;

        if (Managers.self!=null)
        {
            Managers.self.CheckBuildingManager = null;
        }

		
		if(!isSaveLocal)
		{
			// The three lists are parallel, each key, its value and its type sharing one index;
			// they are cleared first because they are reused between requests.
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
			
			keyList.Add("flag");
			dataList.Add(Flag);
			typeList.Add(SubmitDataType.String);
			
			if(Map.LogicConnection != null)
			{
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "removeObstacleReq");
			}
			else
			{
				Debug.LogWarning("Line 89 ---< " + mTransform.name + " >--- | Connection.self == null !");
			}
		}
	}
	#endregion

	protected override void CheckoutRawAndColumn (int offset)
	{
		//加 障碍物自身宽度修正
		offset += 2;

		// Example: offset 0 becomes 2, so on a 40-row map Raw is clamped into 2..37; Column is
		// clamped the same way against Map.Columns.
		Raw = (byte)(Raw <= offset ? offset : Raw);
		Raw = (byte)(Raw >= Map.Raws - 1 - offset ? Map.Raws - 1 - offset : Raw);
		
		Column = (byte)(Column <= offset ? offset : Column);
		Column = (byte)(Column >= Map.Columns - 1 - offset ? Map.Columns - 1 - offset : Column);
	}
}
