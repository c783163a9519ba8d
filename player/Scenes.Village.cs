using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>The village's building jobs: the shop's building items, the tool buttons' panels (info and upgrade,
	/// stop construction, sell, remove obstacle), and what the building prefabs hold (their tool lists and ranges, the place /
	/// cancel buttons, the collection bubbles, the name label).</summary>
	public static partial class Scenes
	{
		static void Village(Managers managers, MainMenu menu, ToolsManagers tools, Shop shop)
		{
			GameObject ui = tools.transform.parent.gameObject;
			// The menu's shop button, and the builder count's "+" that buys a builder's hut.
			menu.shopBtn = Button(menu.gameObject, managers, "Button_Shop").transform;
			Button(menu.gameObject, menu, "BuyBuilder");
			ShopBuildings(shop);
			ToolPanels(tools, ui);
			// The size of the dust a building's upgrade or damage raises, by the ground it covers (LawnRange).
			BuildingBrokenSet dust = Script<BuildingBrokenSet>("BuildingBrokenSet");
			dust.allScales = new[] { Vector3.one, Vector3.one * 2f, Vector3.one * 3f, Vector3.one * 4f, Vector3.one * 5f };
		}

		/// <summary>The builders' hammering, which they play as a soldier's attack (Worker.Working).</summary>
		static void VillageSounds(MusicManagers music)
		{
			SoldierSound worker = new SoldierSound();
			worker.name = AllSoldierNames.Worker;
			worker.clipName_Attack = "Worker_Attack";
			worker.clipName_Dead = "Worker_Dead";
			worker.volume = 1;
			List<SoldierSound> sounds = new List<SoldierSound>(music.mSoldierSoundArray ?? new SoldierSound[0]);
			sounds.Add(worker);
			music.mSoldierSoundArray = sounds.ToArray();
		}

		/// <summary>A tool panel (see Panel) that starts hidden, with its close button.</summary>
		static GameObject ToolPanel(ToolsManagers tools, string name)
		{
			GameObject panel = Panel(tools.gameObject, name, tools).gameObject;
			Button(panel, tools, "HidePanel");
			hidden.Add(panel);
			return panel;
		}

		static void ToolPanels(ToolsManagers tools, GameObject ui)
		{
			// Info and upgrade: the figures on the left, the upgrade's price, time and button on the right, and for
			// the Town the buildings its next level allows.
			InfosOrUpgradePanel info = ui.transform.Find("InfosOrUpgradePanel").GetComponent<InfosOrUpgradePanel>();
			tools.tween_infosPanel = Tween(info.gameObject, tools);
			Button(info.gameObject, tools, "HidePanel");
			hidden.Add(info.gameObject);
			info.leftArea = Child(info.gameObject, "leftArea");
			info.btn_Upgrade = Button(info.leftArea, tools, "Button_Upgrade");
			info.label_UpgradePrice = Label(info.leftArea, "label_UpgradePrice");
			info.label_UpgradeTime = Label(info.leftArea, "label_UpgradeTime");
			info.label_UpgradeIcon = Script<UISprite>(info.leftArea, "label_UpgradeIcon");
			DragPanel unlocks = ui.transform.Find("DragPanel").GetComponent<DragPanel>();
			unlocks.transform.parent = info.leftArea.transform;
			unlocks.allBuildingArray = new[] { AllBuildingName.Army_01, AllBuildingName.Army_02, AllBuildingName.Army_03,
				AllBuildingName.Army_05, AllBuildingName.Defense_01, AllBuildingName.Defense_02, AllBuildingName.Defense_03,
				AllBuildingName.Defense_04, AllBuildingName.Defense_05, AllBuildingName.Defense_06, AllBuildingName.Resource_01,
				AllBuildingName.Resource_02, AllBuildingName.Resource_03, AllBuildingName.Resource_04 };
			info.dragPanel = unlocks.gameObject;
			// The tiles the unlock list is made of: the pool starts with one, and DragPanel copies it.
			Idle_ViewInfo tiles = Script<Idle_ViewInfo>(ui, "Idle_ViewInfo");
			Item_ViewInfo tile = Script<Item_ViewInfo>(tiles.gameObject, "Item_ViewInfo");
			tile.icon = Script<UISprite>(Child(tile.gameObject, "frame"), "icon");
			hidden.Add(tile.gameObject);

			GameObject stop = ToolPanel(tools, "stopConstructionPanel");
			tools.tween_StopConstructionPanel = stop.GetComponent<UIButtonTween>();
			tools.label_Title_StopConstruction = Label(stop, "label_Title_StopConstruction");
			tools.label_Text_StopConstruction = Label(stop, "label_Text_StopConstruction");
			Button(stop, tools, "Button_Ok_StopConstruction");

			GameObject sell = ToolPanel(tools, "sellPanel");
			tools.tween_SellPanel = sell.GetComponent<UIButtonTween>();
			tools.label_Title_Sell = Label(sell, "label_Title_Sell");
			tools.label_Text_Sell = Label(sell, "label_Text_Sell");
			Button(sell, tools, "Button_Ok_Sell");

			GameObject remove = ToolPanel(tools, "removeObstaclePanel");
			tools.tween_RemoveObstaclePanel = remove.GetComponent<UIButtonTween>();
			tools.label_Title_RemoveObstacle = Label(remove, "label_Title_RemoveObstacle");
			tools.label_Cost_RemoveObstacle = Label(remove, "label_Cost_RemoveObstacle");
			tools.sprite_Icon_RemoveObstacle = Script<UISprite>(remove, "sprite_Icon_RemoveObstacle");
			Button(remove, tools, "Button_Ok_RemoveObstaclePanel");
		}

		/// <summary>The shop's building side: the category buttons, and the items a category is laid out in
		/// (Idle_ShopPools keeps them; a tap on an item, renamed Shop_&lt;building&gt;, buys it).</summary>
		static void ShopBuildings(Shop shop)
		{
			if (shop.titleButton == null) shop.titleButton = Child(shop.gameObject, "titleButton");
			Button(shop.titleButton, shop, "Button_Resources");
			Button(shop.titleButton, shop, "Button_Decorations");
			Button(shop.titleButton, shop, "Button_Army");
			Button(shop.titleButton, shop, "Button_Defenses");
			if (shop.button_Back == null) shop.button_Back = Button(shop.gameObject, shop, "Button_Back");
			if (shop.button_Close == null) shop.button_Close = Button(shop.gameObject, shop, "Button_Close");
			shop.shopParent = Child(shop.gameObject, "shopParent").transform;
			Idle_ShopPools pool = Script<Idle_ShopPools>(shop.transform.parent.gameObject, "Idle_ShopPools");
			shop.originShopParent = pool.transform;
			for (int i = 0; i < 6; i++)
			{
				Shop_Item item = Script<Shop_Item>(pool.gameObject, "Shop_Item_" + i);
				item.gameObject.AddComponent<BoxCollider>();
				item.gameObject.AddComponent<TweenRotationEx>().enabled = false;
				item.label_Name = Label(item.gameObject, "label_Name");
				item.label_Price = Label(item.gameObject, "label_Price");
				item.label_Count = Label(item.gameObject, "label_Count");
				item.label_Time = Label(item.gameObject, "label_Time");
				hidden.Add(item.gameObject);
			}
		}

		/// <summary>Adds to what a prefab holds, after what others give it.</summary>
		static void PrefabValues(string name, Action<GameObject> build)
		{
			Action<GameObject> before;
			Engine.Prefabs[name] = Engine.Prefabs.TryGetValue(name, out before) ? before + build : build;
		}

		/// <summary>The tool buttons a selected building shows (Managers.CheckHitUI handles each), and while it is
		/// being built or upgraded: information, and the work's cancel and finish-now.</summary>
		static void BuildingTools(string building, params ButtonName[] buttons)
		{
			PrefabValues(building, delegate(GameObject go) {
				Building b = go.GetComponent<Building>();
				b.btnTypeList = new List<ButtonName>(buttons);
				b.btnTypeList_afterUpgrade = new List<ButtonName> { ButtonName.Info, ButtonName.Cancel, ButtonName.Finish_Now };
			});
		}

		/// <summary>A collider tagged as the code looks for it: on the prefab itself, or on its part of that name.</summary>
		static void TaggedCollider(string prefab, string part, string tag)
		{
			PrefabValues(prefab, delegate(GameObject go) {
				if (part != null) go = go.transform.Find(part).gameObject;
				go.tag = tag;
				go.AddComponent<BoxCollider>();
			});
		}

		/// <summary>What the village's building prefabs hold (the army's barracks, laboratory and camp are the army's).</summary>
		static void BuildingPrefabs()
		{
			BuildingTools("Town", ButtonName.Info, ButtonName.Upgrade);
			BuildingTools("WorkerHouse", ButtonName.Info);
			BuildingTools("Army_04", ButtonName.Info, ButtonName.Upgrade);
			BuildingTools("Army_05", ButtonName.Info, ButtonName.Upgrade);
			for (int i = 1; i <= 6; i++) BuildingTools("Defense_0" + i, ButtonName.Info, ButtonName.Upgrade);
			BuildingTools("Resource_01", ButtonName.Info, ButtonName.Upgrade, ButtonName.Collect);
			BuildingTools("Resource_02", ButtonName.Info, ButtonName.Upgrade, ButtonName.Collect);
			BuildingTools("Resource_03", ButtonName.Info, ButtonName.Upgrade);
			BuildingTools("Resource_04", ButtonName.Info, ButtonName.Upgrade);
			for (int i = 1; i <= 6; i++) BuildingTools("Decorate_0" + i, ButtonName.Info, ButtonName.Sell);
			for (int i = 1; i <= 12; i++) BuildingTools("Hinder_" + i.ToString("00"), ButtonName.Info, ButtonName.Remove);
			// The cells a building closes (Building.SetRange), beside which walkers stop: its footprint, at most 3x3, the
			// most that the troops' attack cells take (ArmyMan.SetSoldierAttackPos) and that leaves the villagers' start
			// (Dweller: the Town's column + 3) open.
			foreach (AllBuildingName name in Enum.GetValues(typeof(AllBuildingName)))
			{
				BuildingRange range = (BuildingRange)Math.Min((int)LawnOf(name) + 1, (int)BuildingRange.Area_3_3);
				PrefabValues(name.ToString(), delegate(GameObject go) { go.GetComponent<Building>().mBuildingRange = range; });
			}

			// What the collectors make, and the bubble a tap collects from.
			PrefabValues("Resource_01", delegate(GameObject go) { go.GetComponent<ResourceBuilding>().mProductionType = ProductionType.Elixir; });
			PrefabValues("Resource_02", delegate(GameObject go) { go.GetComponent<ResourceBuilding>().mProductionType = ProductionType.Gold; });
			TaggedCollider("Collection_Elixir", null, "collection");
			TaggedCollider("Collection_Gold", null, "collection");

			// The place / cancel buttons over a building being placed: Managers.CheckHitMap takes the building
			// from the collider's grandparent.
			TaggedCollider("Button", "button_ok", "button_ok");
			TaggedCollider("Button", "button_cancel", "button_cancel");
			PrefabValues("BuildingNameAndLevelInfo", delegate(GameObject go) {
				BuildingNameAndLevelInfo info = go.GetComponent<BuildingNameAndLevelInfo>();
				info.levelName_en = "Level";
				info.levelName_ch = "级";
			});
		}
	}
}
