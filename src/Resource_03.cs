/*
 * Runs a building that holds a Storage amount against its own MaxStorage, both saved to JSON as
 * strings and read back by AfterInitData. Button_FinishNow pays gems to end construction or an
 * upgrade at once. ShowStorageImageEffect switches the building sprite through five images as
 * storage fills.
 */
using LitJson;
using System.Text;
using UnityEngine;

public class Resource_03 : ResourceBuilding
{
	private int perFactor;
	private int imageIndex;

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
		jsonWriter.WritePropertyName("MaxStorage");
		jsonWriter.Write(MaxStorage.ToString());
		jsonWriter.WriteObjectEnd();
		return stringBuilder;
	}

	public override void AfterInitData (string data)
	{
		JsonData jd = JsonMapper.ToObject<JsonData>(data);
		// The values are parsed from strings because SetMapInfoData writes them with ToString.
		Storage = int.Parse((string)jd["Storage"]);
		MaxStorage = int.Parse((string)jd["MaxStorage"]);
	}

	public override void Button_FinishNow ()
	{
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
		
		// The level is incremented before InitData and ReplaceBuildingImage so both see the new
		// level.
		if (IsUpgrade)
		{
			IsUpgrade = false;
			IsConstructionFinish = true;
			Level++;
			InitData();
			ReplaceBuildingImage();
		}
		
		LeftUpgradeTime = 0;
		IsConstructionFinish = true;
		SubmitData("timeToGemsReq", "Resource_03.Button_FinishNow()");
		Map.RefreshMoney();
	}
	
	public override void ShowStorageImageEffect ()
	{
		// Each image stands for one fifth of capacity. With MaxStorage 1000, perFactor is 200, so
		// a Storage of 450 gives index 2, and a Storage of 1000 gives 5, which is capped at 4.
		perFactor = MaxStorage / 5;
		tempCount = Storage / perFactor;
		tempCount = tempCount > 4 ? 4 : tempCount;
		
		// The sprite changes only when the index changes. Because imageIndex starts at 0, an empty
		// building keeps its current image.
		if (tempCount != imageIndex)
		{
			imageIndex = tempCount;
			mBuildingImageSprite.SwitchCollectionAndSprite(buildingImageCollectionData,
			                                               Map.GetIndexInTargetCollectionData(buildingImageCollectionData, imageIndex.ToString()));
		}
	}
}
