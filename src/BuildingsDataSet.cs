/*
 * Serves building and soldier configuration from lists filled in the Inspector, through a static
 * self reference set in Awake. Awake flattens each soldier's image-position entries into a
 * dictionary keyed "name_action_direction", and GetCurHumanImagePos reads it back with the same
 * key format. Building lookups scan their lists in order and return the first entry whose name
 * matches. Missing data is logged as a warning and answered with null, zero or a fallback value
 * rather than an exception, so callers must check results.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingsDataSet: MonoBehaviour
{	
	[HideInInspector]
	public static BuildingsDataSet self;

	[SerializeField]
	public List<BuildingData>	allBuildingsData = new List<BuildingData>();
	[SerializeField]
	public List<BuildingLawnRange> allBuildingLawnRangeList = new List<BuildingLawnRange>();
	[SerializeField]
	public List<SoldierData> allSoldierDataList = new List<SoldierData>();

	/// <summary>
	/// Filled only in Awake, so a position lookup made before this component's Awake returns
	/// Vector3.zero.
	/// </summary>
	private Dictionary<string,Vector3> allSoldiersDataDic = new Dictionary<string, Vector3>();
	
	void Awake()
	{
		/*加载配置，初始化相关数据*/
		self = this;

		Vector3 dicNum;
		string key = string.Empty;

		for (int this_soldierdata_list = 0;this_soldierdata_list != allSoldierDataList.Count; this_soldierdata_list++) 
		{
			for (int this_pos_Arr = 0; this_pos_Arr != allSoldierDataList[this_soldierdata_list].ImagePosArray.Length; this_pos_Arr++) {
				for(int this_Data_arr = 0;this_Data_arr != allSoldierDataList[this_soldierdata_list].ImagePosArray[this_pos_Arr].dataArray.Length; this_Data_arr++)
				{
					// The key joins the soldier name, action and direction with underscores, each
					// through ToString; a name A, action B and direction C give "A_B_C".
					key = allSoldierDataList[this_soldierdata_list].name.ToString() + "_" + allSoldierDataList[this_soldierdata_list].ImagePosArray[this_pos_Arr].action.ToString() + "_" + allSoldierDataList[this_soldierdata_list].ImagePosArray[this_pos_Arr].dataArray[this_Data_arr].direction.ToString();

					// A repeated key is logged and skipped, so the first entry in list order keeps
					// its position.
					if(allSoldiersDataDic.TryGetValue(key,out dicNum))
					{
						Debug.LogWarning("Line 99 ---< " + gameObject.name + " >--- | Error < key : " + key + " is exist in allSoldiersDataDic ! >");
					} else {
						allSoldiersDataDic.Add(key,allSoldierDataList[this_soldierdata_list].ImagePosArray[this_pos_Arr].dataArray[this_Data_arr].pos);
					}
				}
			}
		}
	}

	public BuildingDataItem GetTargetBuildingData(AllBuildingName typeName,int imageLevel)
	{
		for (int this_buildingsData = 0; this_buildingsData != allBuildingsData.Count; this_buildingsData++) 
		{
			if(typeName == allBuildingsData[this_buildingsData].name)
			{
				try{
					// Levels count from 1, so imageLevel 1 reads levelItems[0]. Zero, a negative
					// value or one past the end throws, and the catch logs it and returns null
					// without searching later entries.
					return allBuildingsData[this_buildingsData].levelItems[imageLevel - 1];
				}catch(Exception e){
					string except = e.ToString();
					Debug.LogError("Line 65 ---< " + gameObject.name + " >--- | (BuildingsDataSet.cs) | typeName : " + typeName + " | imageLevel : " + imageLevel + "\n Send Error : errorTxt : " + except );
					return null;
				}
			}
		}
		Debug.LogWarning("Line 129 ---< " + gameObject.name + " >--- | Error : Not find the target building's data !");
		return null;
	}

	public LawnRange GetCurBuildingLawnRange(AllBuildingName typeName)
	{
		for (int this_targetlawnRange = 0; this_targetlawnRange != allBuildingLawnRangeList.Count; this_targetlawnRange++) 
		{
			if(typeName == allBuildingLawnRangeList[this_targetlawnRange].name)
			{
				return allBuildingLawnRangeList[this_targetlawnRange].lawnRange;
			}
		}
		Debug.LogWarning("Line 140 ---< " + gameObject.name + " >--- | Error : Not find the target building's LawnRange data !");

		// With no matching entry the result is Area_1_1, which callers cannot tell apart from an
		// entry configured that way.
		return LawnRange.Area_1_1;
	}

	public int GetCurBuildingContinueBuyLawnRange(AllBuildingName typeName)
	{
		for (int this_targetlawnRange = 0; this_targetlawnRange != allBuildingLawnRangeList.Count; this_targetlawnRange++) 
		{
			if(typeName == allBuildingLawnRangeList[this_targetlawnRange].name)
			{
				// The enum's value is cast to byte and raised by one, so a range stored as 2
				// returns 3; a found entry gives at least 1, which keeps it apart from the
				// not-found 0.
				return (byte)allBuildingLawnRangeList[this_targetlawnRange].lawnRange + 1;
			}
		}
		Debug.LogWarning("Line 151 ---< " + gameObject.name + " >--- | Error : Not find the target building's LawnRange data !");
		
		return 0;
	}
	//得到单步行、战斗图片位置
	public Vector3 GetCurHumanImagePos(string typeName, string action,PlayAnimDirection animDir)
	{
		Vector3 humanImagePos = Vector3.zero;

		// On a miss TryGetValue leaves humanImagePos at Vector3.zero, and that is returned after
		// the warning.
		if(allSoldiersDataDic.TryGetValue(typeName + "_" + action + "_" + animDir.ToString(), out humanImagePos))
		{
			return humanImagePos;
		}else{
			Debug.LogWarning("Line 160 ---< " + gameObject.name + " >--- | Error : Not find the human's imagePos data ! | key : " + typeName + "_" + action + "_" + animDir.ToString());

			return humanImagePos;
		}	
	}

	public SoldierData GetCurHumanSoldierData(string typeName)
	{
		for (int this_soldierdata_list = 0;this_soldierdata_list != allSoldierDataList.Count; this_soldierdata_list++) 
		{
			// The comparison is case-sensitive string equality on the stored name's ToString, and
			// the first match wins.
			if(allSoldierDataList[this_soldierdata_list].name.ToString().Equals(typeName))
			{
				return allSoldierDataList[this_soldierdata_list];
			}
		}
		Debug.LogWarning("Line 171 ---< " + gameObject.name + " >--- | Error : Not find the human's SoldierData data ! | key : " + typeName);
		return null;
	}

	void Output()
	{
		foreach(string key in allSoldiersDataDic.Keys)
		{
			Debug.Log("key : "+key+ " | pos : "+allSoldiersDataDic[key]);
		}
	}
}
