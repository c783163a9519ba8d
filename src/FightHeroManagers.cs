/*
 * Keeps two static hero lists, the player's own and the defending side's, filled from server JSON
 * and shared by every caller. InitData and InitDataLocalLevel turn each hero's ID, level, star
 * level, uid, house object ID and equipment string into a HeroInfoEx and append it. Nothing is
 * replaced, so Clear must run before a fresh fill or the old heroes stay. The filled lists are
 * then handed to Map for display, copied into SoldierPanel's menu, or searched by hero name.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

public class FightHeroManagers : MonoBehaviour 
{
	/// <summary>
	/// 英雄组类型
	/// </summary>
	public enum HeroGroupType : byte
	{
		Self = 0,
		Defense = 1,
	}

	/// <summary>
	/// 缓存自己的英雄列表
	/// </summary>
    private static List<HeroInfoEx> allSelfHeroList = new List<HeroInfoEx>();
	/// <summary>
	/// 缓存防守方的英雄列表
	/// </summary>
    private static List<HeroInfoEx> allDefenseHeroList = new List<HeroInfoEx>();

	/// <summary>
	/// 属性 [接口]  ----< 获取自己的英雄列表 >----
	/// </summary>
	/// <value>自己的英雄列表.</value>
	public static List<HeroInfoEx> AllSelfHeroList
	{
		get 
		{
			return allSelfHeroList;
		}
	}

	/// <summary>
	/// 属性 [接口]  ----< 获取防守方的英雄列表 >----
	/// </summary>
	/// <value>防守方的英雄列表.</value>
	public static List<HeroInfoEx> AllDefenseHeroList
	{
		get 
		{
			return allDefenseHeroList; 
		}
	}

	/// <summary>
	/// 根据 输入的英雄组类型 初始化 相应的 ALL-Hero-List.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="type">英雄组类型.</param>
	public static void InitData(string data, HeroGroupType type)
	{
		// An empty string or the "NO_DATA" marker means this side has no heroes, and both lists
		// stay as they were.
		if(data == string.Empty || data == "NO_DATA") return;

		// The payload is an object whose "selectHeroData" member is an array of hero objects.
		JsonData jsonData = JsonMapper.ToObject<JsonData>(data);
		JsonData jsonData_1 = jsonData["selectHeroData"];

		HeroInfoEx tempHeroInfo = null;

		// At most five heroes are read. With 7 entries, count becomes 5, entries 0 to 4 are kept,
		// the rest are dropped, and the warning logs 7.
		int count = (jsonData_1.Count > 5 ? 5 : jsonData_1.Count);
		
		if(jsonData_1.Count > 5)
		{
			Debug.LogWarning("Line 44 ---< FightHeroManagers.cs >--- | Warning : Select hero's count > 5 ! | count : " + jsonData_1.Count);
		}

		for (int i = 0; i != count; i++) 
		{
			tempHeroInfo = new HeroInfoEx();
			// heroID holds the enum member's name. Enum.Parse matches it by name and throws if no
			// member matches, and the result is cast through byte to the enum.
			tempHeroInfo.id = (AllSoldierNames)(byte)Enum.Parse(typeof(AllSoldierNames), (string)jsonData_1[i]["heroID"]);
			tempHeroInfo.level = (int)jsonData_1[i]["lv"];
			tempHeroInfo.starLevel = (int)jsonData_1[i]["starLv"];

			tempHeroInfo.uid = (string)jsonData_1[i]["uid"];
			tempHeroInfo.houseObjectId = (string)jsonData_1[i]["houseObjectId"];
			
			tempHeroInfo.equipInfo = (string)jsonData_1[i]["equipmentID"];

			// Any type other than Self, which here can only be Defense, goes to the defense list.
			if(type == HeroGroupType.Self)
			{
				allSelfHeroList.Add(tempHeroInfo);
			}

			else
			{
				allDefenseHeroList.Add(tempHeroInfo);
			}
		}
	}

	/// <summary>
	/// 观察录像专用：根据 输入的英雄组数据 初始化 防守方的 ALL-Hero-List.
	/// </summary>
	/// <param name="dataList">Data.</param>
	public static void InitDataLocalLevel(List<string> dataList)
	{
		// Here each string is one bare hero object, not wrapped in "selectHeroData". There is no
		// five-hero cap, and every parsed hero goes to the defense list.
		if(dataList.Count == 0) return;

		JsonData jsonData;
		
		HeroInfoEx tempHeroInfo = null;

		int count = dataList.Count;

		for (int i = 0; i != count; i++) 
		{
			// Blank strings are skipped, so the list can gain fewer heroes than dataList has
			// entries.
			if(dataList[i].Equals(string.Empty))
			{
				continue;
			}

			jsonData = JsonMapper.ToObject<JsonData>(dataList[i]);

			tempHeroInfo = new HeroInfoEx();
			tempHeroInfo.id = (AllSoldierNames)(byte)Enum.Parse(typeof(AllSoldierNames), (string)jsonData["heroID"]);
			tempHeroInfo.level = (int)jsonData["lv"];
			tempHeroInfo.starLevel = (int)jsonData["starLv"];
			
			tempHeroInfo.uid = (string)jsonData["uid"];
			tempHeroInfo.houseObjectId = (string)jsonData["houseObjectId"];
			
			tempHeroInfo.equipInfo = (string)jsonData["equipmentID"];

			allDefenseHeroList.Add(tempHeroInfo);
		}
	}

	/// <summary>
	/// 初始化Defense的Hero图标 [Range(1,5)].
	/// </summary>
	public static void InitDefenseHero()
	{
		Map.ShowSelectHeroInHeroHouse(allDefenseHeroList);
	}

	/// <summary>
	/// 初始化自己的Hero图标 [Range(1,5)].
	/// </summary>
	public static void InitSelfHero()
	{
		Map.ShowSelectHeroInHeroHouse(allSelfHeroList);
    }

	/// <summary>
	/// Adds the hero to battle menu.
	/// </summary>
	public static void AddHeroToBattleMenu()
	{
		// Each own hero is appended to SoldierPanel's soldier list, with a count of 1 in its
		// parallel count list. Nothing is removed first, so a second call adds every hero again.
		int length = allSelfHeroList.Count;
		for(int i = 0; i != length; i++)
		{
			SoldierPanel.self.soldiersList.Add(allSelfHeroList[i]);
			SoldierPanel.self.soldiersCount.Add(1);
		}
	}

	/// <summary>
	/// 根据 输入的英雄名 获取自己的英雄列表中的位置，如果找不到该英雄，则返回 -1 .
	/// </summary>
	/// <returns>英雄位置索引.</returns>
	/// <param name="mHeroName">英雄名.</param>
	public static int GetSkillCardPosIndex(string mHeroName)
	{
		int length = allSelfHeroList.Count;
		
        for (int i = 0; i != length; i++)
		{
			// The hero's enum name must match mHeroName exactly, including case. The first match
			// wins, and its index follows the order in which the heroes were added.
			if(allSelfHeroList[i].id.ToString().Equals(mHeroName)) 

			{
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// 清除英雄列表数据 （ 可开放调用接口 ）
	/// </summary>
	public static void Clear()
	{
		// The properties return these same list objects, so callers holding them see them emptied
		// too.
		allSelfHeroList.Clear();
		allDefenseHeroList.Clear();
	}

	/// <summary>
	/// 输出一个英雄组列表的数据.
	/// </summary>
	/// <param name="tempHeroList">要输出的英雄列表数据.</param>
	public static void Output(List<HeroInfoEx> tempHeroList)
	{
		int length = tempHeroList.Count;
		
		// Concatenating the list prints its type name, not its contents; the loop below logs each
		// entry's fields.
		Debug.LogWarning("--------------------------- <" + tempHeroList + ".Info> ---------------------------");
		
		for (int i = 0; i != length; i++) 
		{
			Debug.Log("--------------------------- <" + tempHeroList + "[" + i + "] > ---------------------------");
			
			Debug.Log("id : " + tempHeroList[i].id);
			Debug.Log("level : " + tempHeroList[i].level);
			Debug.Log("starLevel : " + tempHeroList[i].starLevel);
			Debug.Log("uid : " + tempHeroList[i].uid);
			Debug.Log("houseObjectId : " + tempHeroList[i].houseObjectId);
			Debug.Log("equipInfo : " + tempHeroList[i].equipInfo);
			
			Debug.Log("--------------------------- < End > ---------------------------");
		}
		
		Debug.LogWarning("--------------------------- <" + tempHeroList + ".End> ---------------------------");
	}
}
