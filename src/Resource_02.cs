/*
 * Runs a resource building that produces one unit into Storage every ProductionSpeed seconds, up
 * to MaxStorage. When Storage reaches showNum, a tappable collection icon fades in. Collection
 * moves Storage into the map totals and reports the result to the server unless isSaveLocal is
 * set. The upgrade and finish-now handlers pause or resume production and recompute the rates from
 * Config. Every server request refills the shared keyList/dataList/typeList, so each send must
 * clear them first.
 */
using LitJson;
using System.Text;
using UnityEngine;

public class Resource_02 : ResourceBuilding
{
	/// <summary>
	/// Pooled icon set up in Init: its first child holds the sprite and color tween cached below,
	/// and its collider decides whether the icon can be tapped.
	/// </summary>
	private GameObject collectionObj;
	private WJ_TweenColor collectionTweenColor;
	private tk2dSprite collectSprite;
	public Vector3 collectionPos;
	public Color color_Label_num;
	
	public bool IsProduction { get; set; }
	/// <summary>
	/// Seconds counted toward the next unit of production.
	/// </summary>
	private float curTime;

	void Start ()
	{
		CalculateProduction();
		// Production runs only when the building is not stopped, not upgrading, has no upgrade
		// time left, and no LevelEditor instance exists.
		IsProduction = !IsStopWork && !IsUpgrade && LeftUpgradeTime == 0 && LevelEditor.self == null ? true : false;
		CalculateShowNum();
	}

	void Update ()
	{
		if (IsProduction)
		{
			curTime += Time.deltaTime;

			// Subtracting rather than zeroing carries the leftover time forward: with
			// ProductionSpeed 5 and curTime reaching 5.3, one unit is added and 0.3 remains. At
			// most one unit is added per frame.
			if (curTime >= ProductionSpeed)
			{
				curTime -= ProductionSpeed;
				Storage++;
				Storage = Storage > MaxStorage ? MaxStorage : Storage;

				// The collection icon stays hidden while the player is buying or moving a
				// building. ShowCollection ignores repeat calls, so calling it on every later unit
				// does not restart the fade.
				if (Storage >= showNum && Managers.self != null && !Managers.self.IsBuyBuildingMode && !Managers.self.IsMoveBuilding)
				{
					ShowCollection();
				}
			}
		}
	}

	/// <summary>
	/// Serializes the grid position, level and Storage as strings and the three state flags as
	/// booleans. Button_Upgrade_Continue sends the result as the "data" field.
	/// </summary>
	protected override StringBuilder SetMapInfoData ()
	{
		StringBuilder stringBuilder = new StringBuilder();
		JsonWriter jsonWriter = new JsonWriter(stringBuilder);
		jsonWriter.WriteObjectStart();
		jsonWriter.WritePropertyName("Raw");
		jsonWriter.Write(Raw.ToString());
		jsonWriter.WritePropertyName("Column");
		jsonWriter.Write(Column.ToString());
		jsonWriter.WritePropertyName("Level");
		jsonWriter.Write(Level.ToString());
		jsonWriter.WritePropertyName("IsFinish");
		jsonWriter.Write(IsConstructionFinish);
		jsonWriter.WritePropertyName("IsUpgrade");
		jsonWriter.Write(IsUpgrade);
		jsonWriter.WritePropertyName("IsConstructioning");
		jsonWriter.Write(IsConstructioning);
		jsonWriter.WritePropertyName("Storage");
		jsonWriter.Write(Storage.ToString());
		jsonWriter.WriteObjectEnd();
		return stringBuilder;
	}

	public override void Init (int raw, int column, bool isBuild)
	{
		base.Init(raw, column, isBuild);
		collectionObj = ObjectPools.self.GetNeedObject("Collection_Gold");
		collectionObj.transform.parent = mTransform;
		collectionObj.name = "Collection_" + mTransform.name;
		collectionObj.transform.localPosition = collectionPos;
		// The icon starts fully transparent with its collider off, so it can neither be seen nor
		// tapped until ShowCollection runs.
		collectionObj.transform.GetChild(0).GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
		collectionObj.collider.enabled = false;
		collectionTweenColor = collectionObj.transform.GetChild(0).GetComponent<WJ_TweenColor>();
		collectSprite = collectionObj.transform.GetChild(0).GetComponent<tk2dSprite>();
	}

	public override void Button_FinishNow ()
	{
		// The gem price comes from the time left on the time bar. If the player cannot afford it,
		// the method returns before changing any state.
		int count = WJ_Math.CalculateTimeConvertGemsCount(timeBar.LeftFillTime);

		if (count > Map.TotalGems)
		{
			BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes12, Color.red);
			return;
		}

		Map.TotalGems -= count;
		Map.RefreshMoney();
		TrackingManager.self.GemsID = MType.ToString() + "_" + Level;
		TrackingManager.self.GemsCount = count;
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

		// The level must be incremented before InitData, RefreshOutputPerHour and
		// CalculateShowNum, because all three read the new Level.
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

		LeftUpgradeTime = 0;
		IsConstructionFinish = true;
		SubmitData("timeToGemsReq", "Resource_02.Button_FinishNow()");
		IsProduction = true;

		if (! isSaveLocal)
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
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, LogicCallback.collectionResourceReq.ToString());
			}
			else
			{
				Debug.LogWarning("Line 205 ---< " + mTransform.name + " >--- | Map.LogicConnection == null !");
			}
		}
	}
	
	public override void ContructionFinish ()
	{
		base.ContructionFinish();
		RefreshOutputPerHour();
		CalculateShowNum();
		IsProduction = true;

		if (! isSaveLocal)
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
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, LogicCallback.collectionResourceReq.ToString());
			}
			else
			{
				Debug.LogWarning("Line 248 ---< " + mTransform.name + " >--- | Map.LogicConnection == null !");
			}
		}
	}

	private void RefreshOutputPerHour ()
	{
		// Loads the stats for this type and level from a JSON config entry, then recomputes
		// ProductionSpeed so the new rate takes effect on the next Update.
		string jsonStr = Config.GetString(MType.ToString() + "_" + Level);
		JsonData jd = JsonMapper.ToObject<JsonData>(jsonStr);
		OutputPerHour = (short)(int)jd["rProductionRate"];
		MaxStorage = (int)jd["rStorageCapacity"];
		CalculateProduction();
	}
	
	public override void Button_Upgrade ()
	{
		int townHallLevel = Map.TownLevel;
		int townLevelLimit = GetTownLevelLimit();
		
		if (townHallLevel < townLevelLimit)
		{
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10207, townLevelLimit), Color.red);
			return;
		}
		
		// The chosen worker is kept in mWorkerInfo because Button_Upgrade_Continue, which may run
		// later from the diamond tip panel, reads its house from there.
		mWorkerInfo = Map.GetOneSleepWorker(this);
		
		if (! mWorkerInfo.isHaveIdleWorker)
		{
			BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes15, Color.red);
			return;
		}

		int ownCoin = 0;
		int needCoin = 0;

		// CheckoutUpgradeCost fills needCoin and ownCoin through ref, and the panel shows both
		// when the player is short.
		if (! CheckoutUpgradeCost(GetUpgradePrice(), ref needCoin, ref ownCoin))
		{
			if (ToolsManagers.self == null)
			{
				Debug.LogWarning("Line 178 ---< " + gameObject.name + " >--- | ToolsManagers.self == null !");
				return;
			}

			ToolsManagers.self.ShowDiamondTipPanel(ownCoin, needCoin, M_CoinType, DiamondTipOperator.Upgrade);
			return;
		}

		Button_Upgrade_Continue();
	}

	public override void Button_Upgrade_Continue ()
	{
		if (MusicManagers.self != null)
		{
			MusicManagers.self.PlayWorkerSound();
		}

		M_WorkerHouse = mWorkerInfo.mWorkerHouse;
		M_WorkerHouse.Work(this);
		// Production stops for the whole upgrade. Button_FinishNow sets IsProduction back to true.
		IsProduction = false;
		IsUpgrade = true;
		IsConstructionFinish = false;
		IsConstructioning = true;
		UpgradeTime = GetUpgradeTime();
		LeftUpgradeTime = UpgradeTime;
		
		if (ToolsManagers.self != null)
		{
			ToolsManagers.self.PlayInit(btnTypeList_afterUpgrade, WJ_Math.CalculateTimeConvertGemsCount(LeftUpgradeTime).ToString());
		}
		
		InitTimeBar();
		ShowNameAndLevel();

		if (! isSaveLocal)
		{
			// This runs after the flags above are set, so the JSON sent to the server already
			// carries IsUpgrade and IsConstructioning as true.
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
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, LogicCallback.upgradeMapInfoReq.ToString());
			}
			else
			{
				Debug.LogWarning("Line 1656 ---< " + mTransform.name + " >--- | Connection.self == null !");
			}
		}
	}
	#region production

	private void CalculateProduction ()
	{
		// Seconds per unit. For example, an OutputPerHour of 720 gives 3600 / 720 = 5 seconds.
		ProductionSpeed = 3600f / OutputPerHour;
	}
	
	public override void CalculateProductionStorage (int productionTime)
	{
		// Converts elapsed time into stored units, truncating and capping. For example, 100
		// seconds at 5 seconds per unit gives 20, which is then capped at MaxStorage.
		Storage = (int)(productionTime / ProductionSpeed);
		Storage = Storage > MaxStorage ? MaxStorage : Storage;
	}
	#endregion

	public override void ShowCollection ()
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

	public override void HideCollection ()
	{
		IsShowCollection = false;

		collectionTweenColor.from = new Color(collectSprite.color.r, collectSprite.color.g, collectSprite.color.b, 0);
		collectionTweenColor.to = new Color(collectSprite.color.r, collectSprite.color.g, collectSprite.color.b, 1);
		// Plays the same alpha-0-to-1 tween in reverse to fade the icon out, and disables the
		// collider so it can no longer be tapped.
		collectionTweenColor.Play(false);
		collectionObj.collider.enabled = false;
	}

	public override void Collection ()
	{
		if (MusicManagers.self != null)
		{
			MusicManagers.self.PlayCollectGolds();
		}
		else
		{
			Debug.LogWarning("Line 230 ---< " + mTransform.name + " >--- | Warning : MusicManagers.self == null !");
		}
		
		int golds;

		// The size of the effect follows how full storage is. With MaxStorage 1000, a Storage of
		// 100 gives 1, 300 gives 2 and 600 gives 3.
		if (Storage <= (MaxStorage * 0.1f))
		{
			golds = 1;
		}
		else if (Storage > (MaxStorage * 0.1f) && Storage <= (MaxStorage * 0.5f))
		{
			golds = 2;
		}
		else if (Storage > (MaxStorage * 0.5f))
		{
			golds = 3;
		}
		else
		{
			golds = 1;
		}

		StartCoroutine(PlayCollectEffect("GoldCollect_" + golds));

		int tempStorage = Storage;
		// The return value becomes the remaining Storage, so tempStorage minus Storage is the
		// amount actually moved. That amount is sent as "gold" and shown on the floating label.
		Storage = Map.StorageAdd(Storage, M_ProductionType);
		
		if (! isSaveLocal)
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
			keyList.Add("gold");
			dataList.Add((tempStorage - Storage).ToString());
			typeList.Add(SubmitDataType.Int);
			
			if (Map.LogicConnection != null)
			{
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "addGoldReq");
			}
			else
			{
				Debug.LogWarning("Line 460 ---< " + mTransform.name + " >--- | Connection.self == null !");
			}
			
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
				Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, LogicCallback.collectionResourceReq.ToString());
			}
			else
			{
				Debug.LogWarning("Line 491 ---< " + mTransform.name + " >--- | Map.LogicConnection == null !");
			}
		}

		if (tempStorage - Storage > 0)
		{
			GameObject obj;
			
			// The label is reused from the map's hidden pool when one is available, and otherwise
			// taken from ObjectPools.
			if (Map.HideObjPools.TryGetValue(CollectionType.Label_Num.ToString(), out tempList) && tempList.Count > 0)
			{
				obj = tempList[0];
				tempList.RemoveAt(0);
				obj.active = true;
			}
			else
			{
				obj = ObjectPools.self.GetNeedObject(CollectionType.Label_Num.ToString());
			}
			
			UILabel label = obj.GetComponent<UILabel>();
			label.text = (tempStorage - Storage).ToString();
			TweenPosition tp = obj.GetComponent<TweenPosition>();
			// The label rises four units, from 1.5 to 5.5 above the building, while its color
			// fades to alpha 0. The x position is offset by the pool root's local x.
			tp.from = new Vector3(mTransform.position.x - ObjectPools.self.transform.localPosition.x, mTransform.position.y + 1.5f, -700);
			tp.to = new Vector3(mTransform.position.x - ObjectPools.self.transform.localPosition.x, mTransform.position.y + 5.5f, -700);
			TweenColorEx tce = obj.GetComponent<TweenColorEx>();
			tce.from = color_Label_num;
			tce.mid = color_Label_num;
			tce.to = new Color(color_Label_num.r, color_Label_num.g, color_Label_num.b, 0);
			UIButtonTween bt = obj.GetComponent<UIButtonTween>();
			bt.Play(true);
		}
		
		Map.RefreshMoney();

		// If anything is left over, the icon stays visible and turns red. Only a full collection
		// hides it.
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

	private int showNum;
	private void CalculateShowNum ()
	{
		// Integer math gives roughly the output of 50 × Level seconds. For example, Level 2 at 720
		// per hour gives 50 × 2 × 720 / 3600 = 20 units.
		showNum = (50 * Level * OutputPerHour) / 3600;
	}
}
