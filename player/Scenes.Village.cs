using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>The village's building jobs: the shop's building items, the map's tool buttons and panels, and
	/// what the building prefabs hold (their tool lists, the place / cancel buttons, the name label).</summary>
	public static partial class Scenes
	{
		static void Village(Managers managers, GameObject ui)
		{
			BuildingPrefabs();
		}

		/// <summary>A pooled prefab (Resources/ObjectPools/&lt;path&gt;) as loaded, to give it what the prefab holds.</summary>
		static GameObject Prefab(string path)
		{
			return (GameObject)Resources.Load("ObjectPools/" + path);
		}

		/// <summary>The prefab's child with this name, a collider tagged as the code looks for it.</summary>
		static void PrefabCollider(string path, string child, string tag)
		{
			GameObject go = Prefab(path).transform.Find(child).gameObject;
			if (go.tag == tag) return;
			go.tag = tag;
			go.AddComponent<BoxCollider>();
		}

		/// <summary>The tool buttons a selected building shows (Managers.CheckHitUI handles each), before and while
		/// it is being built or upgraded.</summary>
		static void Tools(string building, ButtonName[] idle, ButtonName[] working)
		{
			Building b = Prefab("Buildings/" + building).GetComponent<Building>();
			b.btnTypeList = new List<ButtonName>(idle);
			b.btnTypeList_afterUpgrade = new List<ButtonName>(working);
		}

		static void BuildingPrefabs()
		{
			ButtonName[] working = { ButtonName.Info, ButtonName.Cancel, ButtonName.Finish_Now };
			ButtonName[] upgrade = { ButtonName.Info, ButtonName.Upgrade };
			Tools("Town", upgrade, working);
			Tools("WorkerHouse", new[] { ButtonName.Info }, working);
			Tools("Army_01", upgrade, working);
			Tools("Army_03", upgrade, working);
			Tools("Resource_01", new[] { ButtonName.Info, ButtonName.Upgrade, ButtonName.Collect }, working);
			Tools("Resource_02", new[] { ButtonName.Info, ButtonName.Upgrade, ButtonName.Collect }, working);
			for (int i = 1; i <= 6; i++) Tools("Hinder_0" + i, new[] { ButtonName.Info, ButtonName.Remove }, working);

			// The place / cancel buttons over a building being placed: Managers.CheckHitMap takes the building
			// from the collider's grandparent.
			PrefabCollider("UI/Button", "button_ok", "button_ok");
			PrefabCollider("UI/Button", "button_cancel", "button_cancel");
			BuildingNameAndLevelInfo info = Prefab("UI/BuildingNameAndLevelInfo").GetComponent<BuildingNameAndLevelInfo>();
			info.levelName_en = "Level";
			info.levelName_ch = "级";
		}
	}
}
