using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>The village's building jobs: the shop's building items, the tool buttons' panels (info and upgrade,
	/// gem tip, stop construction, sell, remove obstacle), and what the building prefabs hold (their tool lists,
	/// the place / cancel buttons, the collection bubbles, the name label).</summary>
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
			Broadcasts(ui.transform.Find("BroadcastText").GetComponent<BroadcastText>());
			BuildingPrefabs();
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

		/// <summary>A panel ToolsManagers opens and closes with its button tween: it starts hidden, and the end of
		/// its closing tells ToolsManagers (EndPlay), which then hides it and shows the tool buttons again. Its
		/// close button hides it.</summary>
		static UIButtonTween ToolPanel(GameObject panel, ToolsManagers tools)
		{
			UIButtonTween tween = panel.AddComponent<UIButtonTween>();
			tween.eventReceiver = tools.gameObject;
			tween.callWhenFinished = "EndPlay";
			TweenScale scale = panel.AddComponent<TweenScale>();
			scale.from = new Vector3(0.1f, 0.1f, 1f);
			scale.to = Vector3.one;
			scale.duration = 0.2f;
			scale.enabled = false;
			Button(panel, tools, "HidePanel");
			hidden.Add(panel);
			return tween;
		}

		static void ToolPanels(ToolsManagers tools, GameObject ui)
		{
			// Info and upgrade: the figures on the left, the upgrade's price, time and button on the right, and for
			// the Town the buildings its next level allows.
			InfosOrUpgradePanel info = ui.transform.Find("InfosOrUpgradePanel").GetComponent<InfosOrUpgradePanel>();
			tools.tween_infosPanel = ToolPanel(info.gameObject, tools);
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

			// Too little gold or elixir: the gems that pay the rest; not gems enough: to the shop's treasure.
			GameObject tip = Child(ui, "diamondTipPanel");
			tools.tween_diamondTipPanel = ToolPanel(tip, tools);
			tools.label_Title_DiamondTip = Label(tip, "label_Title_DiamondTip");
			tools.label_Text_DiamondTip = Label(tip, "label_Text_DiamondTip");
			tools.label_NeedGems = Label(tip, "label_NeedGems");
			Button(tip, tools, "Button_BuyGems");
			GameObject tip2 = Child(ui, "diamondTipPanel2");
			tools.tween_diamondTipPanel2 = ToolPanel(tip2, tools);
			Button(tip2, tools, "Button_EnterShop");

			GameObject stop = Child(ui, "stopConstructionPanel");
			tools.tween_StopConstructionPanel = ToolPanel(stop, tools);
			tools.label_Title_StopConstruction = Label(stop, "label_Title_StopConstruction");
			tools.label_Text_StopConstruction = Label(stop, "label_Text_StopConstruction");
			Button(stop, tools, "Button_Ok_StopConstruction");

			GameObject sell = Child(ui, "sellPanel");
			tools.tween_SellPanel = ToolPanel(sell, tools);
			tools.label_Title_Sell = Label(sell, "label_Title_Sell");
			tools.label_Text_Sell = Label(sell, "label_Text_Sell");
			Button(sell, tools, "Button_Ok_Sell");

			GameObject remove = Child(ui, "removeObstaclePanel");
			tools.tween_RemoveObstaclePanel = ToolPanel(remove, tools);
			tools.label_Title_RemoveObstacle = Label(remove, "label_Title_RemoveObstacle");
			tools.label_Cost_RemoveObstacle = Label(remove, "label_Cost_RemoveObstacle");
			tools.sprite_Icon_RemoveObstacle = Script<UISprite>(remove, "sprite_Icon_RemoveObstacle");
			Button(remove, tools, "Button_Ok_RemoveObstaclePanel");
		}

		/// <summary>The messages the village flashes (what was refused and why): copies of a label prefab that fade
		/// out and then wait in Idle_Label's pool (Label_Broadcast.Recycle) for the next message.</summary>
		static void Broadcasts(BroadcastText broadcast)
		{
			broadcast.labelsParent = broadcast.transform;
			broadcast.originScale = Vector3.one;
			GameObject label = Prefab("UI/label_Broadcast");
			broadcast.label_Broadcast = label;
			if (label.GetComponents<Label_Broadcast>().Length > 0) return;
			label.AddComponent<UILabel>();
			label.AddComponent<Label_Broadcast>();
			TweenColorEx fade = label.AddComponent<TweenColorEx>();
			fade.duration = 2f;
			fade.enabled = false;
			UIButtonTween tween = label.AddComponent<UIButtonTween>();
			tween.eventReceiver = label;
			tween.callWhenFinished = "Recycle";
		}

		/// <summary>The shop's building side: the category buttons, and the items a category is laid out in
		/// (Idle_ShopPools keeps them; a tap on an item, renamed Shop_&lt;building&gt;, buys it).</summary>
		static void ShopBuildings(Shop shop)
		{
			shop.titleButton = Child(shop.gameObject, "titleButton");
			Button(shop.titleButton, shop, "Button_Resources");
			Button(shop.titleButton, shop, "Button_Decorations");
			Button(shop.titleButton, shop, "Button_Army");
			Button(shop.titleButton, shop, "Button_Defenses");
			shop.button_Back = Button(shop.gameObject, shop, "Button_Back");
			shop.button_Close = Button(shop.gameObject, shop, "Button_Close");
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

		/// <summary>A pooled prefab (Resources/ObjectPools/&lt;path&gt;) as loaded, to give it what the prefab holds.</summary>
		static GameObject Prefab(string path)
		{
			return (GameObject)Resources.Load("ObjectPools/" + path);
		}

		/// <summary>A collider tagged as the code looks for it: on the prefab itself, or on its child of that name.</summary>
		static void PrefabCollider(string path, string child, string tag)
		{
			GameObject go = Prefab(path);
			if (child != null) go = go.transform.Find(child).gameObject;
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
			ButtonName[] collect = { ButtonName.Info, ButtonName.Upgrade, ButtonName.Collect };
			Tools("Town", upgrade, working);
			Tools("WorkerHouse", new[] { ButtonName.Info }, working);
			for (int i = 1; i <= 5; i++) Tools("Army_0" + i, upgrade, working);
			for (int i = 1; i <= 6; i++) Tools("Defense_0" + i, upgrade, working);
			Tools("Resource_01", collect, working);
			Tools("Resource_02", collect, working);
			Tools("Resource_03", upgrade, working);
			Tools("Resource_04", upgrade, working);
			for (int i = 1; i <= 6; i++) Tools("Decorate_0" + i, new[] { ButtonName.Info, ButtonName.Sell }, working);
			for (int i = 1; i <= 12; i++) Tools("Hinder_" + i.ToString("00"), new[] { ButtonName.Info, ButtonName.Remove }, working);

			// What the collectors make, and the bubble a tap collects from.
			Prefab("Buildings/Resource_01").GetComponent<ResourceBuilding>().mProductionType = ProductionType.Elixir;
			Prefab("Buildings/Resource_02").GetComponent<ResourceBuilding>().mProductionType = ProductionType.Gold;
			PrefabCollider("Effects/Collection_Elixir", null, "collection");
			PrefabCollider("Effects/Collection_Gold", null, "collection");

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
