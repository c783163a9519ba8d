/*
 * Holds one stage entry, with its id, open level and status flags, and reads display values from
 * its JSON record jd, which must be set before any getter is called.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PVEBattleInfoForUI
{
	public string id;
	public string openLevel;
	
	public bool isOpen;
	public bool getReward;

	//all data in stage data json
	public JsonData jd;
	
	public PVEBattleInfoForUI()
	{

	}

	public string GetName()
	{
        // A system language value of 0 picks name_ch; any other value picks name_en.
        return ((int)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0 ? (string)jd["name_ch"] : (string)jd["name_en"]);
	}

	public int GetMaxDifficulty()
	{
		return (int)jd["maxDifficulty"];
	}

	public Dictionary<string, int> GetRewardList()
	{
		Dictionary<string, int> rewardList = new Dictionary<string, int>();
		// Only nonzero amounts are added, so a stage with golds 0 and exp 50 yields only exp_big
		// mapped to 50.
		if((int)jd["golds"] != 0)
		{
			rewardList.Add("coin_small", (int)jd["golds"]);
		}

		if((int)jd["elixirs"] != 0)
		{
			rewardList.Add("elixir_small", (int)jd["elixirs"]);
		}

		if((int)jd["gems"] != 0)
		{
			rewardList.Add("gem_small", (int)jd["gems"]);
		}

		if((int)jd["exp"] != 0)
		{
			rewardList.Add("exp_big", (int)jd["exp"]);
		}

		return rewardList;
	}

	public string GetEquipment1(int index)
	{
		// Only indexes 1 and 2 are read, as equip_1 and equip_2; any other index gives "None".
		if(index > 2 || index < 1)
		{
			return "None";
		}

		string key = "equip_" + index.ToString();
		return (string)jd[key];
	}
}
