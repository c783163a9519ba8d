/*
 * Builds every scene of the game in code. Register clears the engine's scene, asset-folder and
 * prefab tables, then stores one build delegate per scene name; the engine runs a delegate when
 * that scene loads. Each build creates root objects carrying the game scripts and fills their
 * inspector fields. It also adds buttons whose UIButtonMessage sends a named handler to the
 * script's object. Objects made with Child(..., false) are collected in the shared hidden list and
 * switched off only after the whole build has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>The scenes the game loads, each as the game scripts that live in it, with the inspector
	/// values the code needs and does not default, and the buttons a person clicks (UIButtonMessage to the
	/// script's handler). What a scene would also hold (panels, labels, art) is filled by the engine's
	/// placeholders.</summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Clearing the three tables first means a repeated call, as each Session.Start makes,
		/// replaces what an earlier call registered instead of adding to it.
		/// </summary>
		public static void Register(Session session)
		{
			// The First scene's delegate captures this Options object, so its fields are read when
			// that scene is built, not when Register runs.
			Options o = session.Options;
			Engine.Scenes.Clear();
			Engine.AssetFolders.Clear();
			Engine.Prefabs.Clear();
			// Each entry maps a folder name to the type of asset loaded from that folder.
			Engine.AssetFolders["ObjectPools"] = typeof(GameObject);
			Engine.AssetFolders["CollectionDatas"] = typeof(GameObject);
			Engine.AssetFolders["Musics"] = typeof(AudioClip);
			Engine.AssetFolders["Images"] = typeof(Texture2D);
			Engine.AssetFolders["Image_JALVALIN"] = typeof(Texture2D);
			Engine.AssetFolders["Background"] = typeof(Texture2D);

			// First is the only scene here that needs the options, so it is wrapped in a delegate;
			// the other builders take no arguments and are passed as they are.
			Add("First", delegate { FirstScene(o); });
			Add("StartGame", StartGameScene);
			Add("Loading", LoadingScene);
			Add("MainLogic", MainLogicScene);
			Tools();
			Add("Battle", BattleScene);
			Add("HeroBookScene", HeroBookScene);
			BattlePrefabs();
			ArmyPrefabs();
			BuildingPrefabs();
		}

		/// <summary>Objects a scene holds inactive: they and what they hold start switched off.</summary>
		static readonly List<GameObject> hidden = new List<GameObject>();

		/// <summary>
		/// The delegate runs three steps in order: clear hidden, build, then switch off. Because
		/// the switch-off comes last, an object marked hidden still gets children afterwards and
		/// they start off too. For example, upgradePanel is marked hidden before Button_Ok_Upgrade
		/// is put under it, and both end up inactive.
		/// </summary>
		static void Add(string name, Action build)
		{
			Engine.Scenes[name] = delegate {
				// hidden is static and shared by every scene, so clearing it keeps the previous
				// build's objects out of this one.
				hidden.Clear();
				build();
				// SetActiveRecursively also turns off everything created under each marked object,
				// including children added after it was marked.
				foreach (GameObject go in hidden) go.SetActiveRecursively(false);
			};
		}

		// ---------------------------------------------------------------- helpers

		static T Script<T>(string name) where T : Component
		{
			// Creates a new parentless object at the scene's root and returns the script added to
			// it.
			return new GameObject(name).AddComponent<T>();
		}

		static T Script<T>(GameObject parent, string name) where T : Component
		{
			// Same as the one-argument overload, but the new object sits under parent.
			return Child(parent, name).AddComponent<T>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			// Parenting puts the object in the hierarchy path that GameObject.Find and
			// Session.Describe use, such as "First/upgradePanel".
			go.transform.parent = parent.transform;
			return go;
		}

		static GameObject Child(GameObject parent, string name, bool active)
		{
			GameObject go = Child(parent, name);
			// The object is only recorded here; Add deactivates it once the build finishes.
			if (!active) hidden.Add(go);
			return go;
		}

		/// <summary>A button under parent that sends handler to the script's object when clicked.</summary>
		static GameObject Button(GameObject parent, Component target, string handler)
		{
			// The object takes the handler's name, so a typed command can find it by that name,
			// for example "Button_Exit_Ok".
			GameObject go = Child(parent, handler);
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target.gameObject;
			message.functionName = handler;
			// NGUI delivers touches and clicks to a widget only through a collider.
			go.AddComponent<BoxCollider>();
			return go;
		}

		static UILabel Label(GameObject parent, string name)
		{
			return Script<UILabel>(parent, name);
		}

		static void MainCamera()
		{
			Camera camera = Script<Camera>("Main Camera");
			// The MainCamera tag is what makes this camera Camera.main.
			camera.tag = "MainCamera";
		}

		/// <summary>NGUI's root with its camera (Camera.main) and, behind the panels, the "Map" backdrop that
		/// takes the touches meant for the map; the panels go under the camera.</summary>
		static GameObject UIRoot()
		{
			// UIRoot's own object has no parent; the camera is created as its child, and the
			// returned camera object is the parent for the panels.
			Camera camera = Script<Camera>(Script<UIRoot>("UI Root").gameObject, "Camera");
			camera.tag = "MainCamera";
			camera.orthographicSize = 1f;
			Child(camera.gameObject, "Map").AddComponent<BoxCollider>();
			return camera.gameObject;
		}

		// ---------------------------------------------------------------- First

		/// <summary>The JsonData tables FileDataInit loads, each with the field that keys its rows.</summary>
		static readonly string[] Tables = { "Buildings,id", "Limits,id", "Soldiers,id", "Exp,id", "Recruit,id", "PVE,id", "LoadingTips,id", "Heroes,id", "Tutorial,id" };

		static void FirstScene(Options o)
		{
			MainCamera();
			First first = Script<First>("First");
			// isSaveLocal is the inverse of Online; Online defaults to false, so saving is local
			// unless it is set.
			first.isSaveLocal = !o.Online;
			first.upgradePanel = Child(first.gameObject, "upgradePanel", false);
			Button(first.upgradePanel, first, "Button_Ok_Upgrade");

			FileDataInit data = Script<FileDataInit>("FileDataInit");
			data.txtNames = Tables;
			Script<ObjectPools>("ObjectPools");

			// Both connections dial the same address and port. They differ only in connectionType
			// and in isConnectionServer, which is true for the account connection alone.
			Connection account = Script<Connection>("AccountConnection");
			account.connectionType = Connection.ConnectionType.Account;
			account.isConnectionServer = true;
			account.serverURL = o.ServerAddress;
			account.serverPort = o.ServerPort;
			Connection logic = Script<Connection>("LogicConnection");
			logic.connectionType = Connection.ConnectionType.Logic;
			logic.isConnectionServer = false;
			logic.serverURL = o.ServerAddress;
			logic.serverPort = o.ServerPort;

			MusicManagers music = Script<MusicManagers>("MusicManagers");
			// The music manager's object gets an AudioSource before the battle and village sound
			// lists are filled.
			music.gameObject.AddComponent<AudioSource>();
			BattleSounds(music);
			VillageSounds(music);
			Script<TrackingManager>("TrackingManager");

			DebugManager debug = Script<DebugManager>("DebugManager");
			debug.root = debug.gameObject;
			// dontTouch, warningPanel and exitNotePanel start inactive, together with the label
			// and buttons later built inside them.
			debug.dontTouch = Child(debug.gameObject, "dontTouch", false);
			debug.warningPanel = Child(debug.gameObject, "warningPanel", false);
			debug.label_Text = Label(debug.warningPanel, "label_Text");
			Button(debug.warningPanel, debug, "Button_Ok_Warning");
			debug.exitNotePanel = Child(debug.gameObject, "exitNotePanel", false);
			Button(debug.exitNotePanel, debug, "Button_Exit_Ok");
			Button(debug.exitNotePanel, debug, "Button_Exit_Cancel");
			Script<DataText>(debug.gameObject, "DataText");

			CloudLoading clouds = Script<CloudLoading>("CloudLoading");
			// root is an ordinary active child, unlike the hidden panels above.
			clouds.root = Child(clouds.gameObject, "root");
		}

		// ---------------------------------------------------------------- StartGame

		static void StartGameScene()
		{
			MainCamera();
			StartGame start = Script<StartGame>("StartGame");
			GameObject root = start.gameObject;
			// This string must match a scene name registered through Add, here the "Loading" entry
			// in Register.
			start.nextScene = "Loading";
			// Only dontTouch, threePanel and loginWait start off; firstPanel and secondPanel are
			// active at load.
			start.dontTouch = Child(root, "dontTouch", false);

			start.firstPanel = Child(root, "firstPanel");
			Button(start.firstPanel, start, "Button_GetGuestUserName");
			Button(start.firstPanel, start, "Button_SignIn_FirstPanel");
			start.label_Warning_firstPanel = Label(start.firstPanel, "label_Warning_firstPanel");

			start.secondPanel = Child(root, "secondPanel");
			start.label_UserName = Label(start.secondPanel, "label_UserName");
			start.label_Password = Label(start.secondPanel, "label_Password");
			start.secondPanel_Button = Child(start.secondPanel, "secondPanel_Button");
			// The sign-in and cancel buttons are kept in fields so the script can reach them;
			// Button_Register is only wired to its handler.
			start.button_SignIn = Button(start.secondPanel_Button, start, "Button_SignIn_SecondPanel");
			start.button_Cancel = Button(start.secondPanel_Button, start, "Button_Cancel");
			Button(start.secondPanel_Button, start, "Button_Register");
			start.secondPanel_AutoSignIn = Child(start.secondPanel, "secondPanel_AutoSignIn");
			start.secondPanel_AutoSignIn_Cancel = Button(start.secondPanel_AutoSignIn, start, "Button_Cancel_AutoSignIn");
			start.secondPanel_warningObj = Child(start.secondPanel, "secondPanel_warningObj");
			start.label_Warning_UserName_secondPanel = Label(start.secondPanel_warningObj, "label_Warning_UserName_secondPanel");
			start.label_Warning_Password_secondPanel = Label(start.secondPanel_warningObj, "label_Warning_Password_secondPanel");
			start.label_Warning_secondPanel = Label(start.secondPanel_warningObj, "label_Warning_secondPanel");
			start.loginWait = Child(start.secondPanel, "loginWait", false);

			start.threePanel = Child(root, "threePanel", false);
			start.label_UserName_threePanel = Label(start.threePanel, "label_UserName_threePanel");
			start.label_Password_threePanel = Label(start.threePanel, "label_Password_threePanel");
			start.label_Password_Again_threePanel = Label(start.threePanel, "label_Password_Again_threePanel");
			start.threePanel_Checkbox = Script<UICheckbox>(start.threePanel, "threePanel_Checkbox");
			Button(start.threePanel, start, "Button_OK");
			Button(start.threePanel, start, "Button_Back");
			start.threePanel_warningObj = Child(start.threePanel, "threePanel_warningObj");
			start.label_Warning_UserName_threePanel = Label(start.threePanel_warningObj, "label_Warning_UserName_threePanel");
			start.label_Warning_Password_threePanel = Label(start.threePanel_warningObj, "label_Warning_Password_threePanel");
			start.label_Warning_Password_Again_threePanel = Label(start.threePanel_warningObj, "label_Warning_Password_Again_threePanel");
			start.label_Warning_threePanel = Label(start.threePanel_warningObj, "label_Warning_threePanel");

			// The tutorial overlay that goes on into the village with the player.
			start.root_Tutorial = new GameObject("root_Tutorial");
			// root_Tutorial has no parent, so it sits at the scene root rather than under
			// StartGame.
			Tutorial(start.root_Tutorial);
		}

		// ---------------------------------------------------------------- Loading

		static void LoadingScene()
		{
			LoadingMenu menu = Script<LoadingMenu>("LoadingMenu");
			// root points at the menu's own object, and the AudioListener is added there and kept
			// in a field.
			menu.root = menu.gameObject;
			menu.mAudioListener = menu.gameObject.AddComponent<AudioListener>();
			Script<Loading>(menu.gameObject, "Loading");
			AttackWait wait = Script<AttackWait>(menu.gameObject, "AttackWait");
			// childPanel starts inactive, while AttackWait's own object stays active.
			wait.childPanel = Child(wait.gameObject, "childPanel", false);
		}

		// ---------------------------------------------------------------- MainLogic

		/// <summary>The village: the map manager and the panels of the village's menus.</summary>
		static void MainLogicScene()
		{
			// The map camera is created untagged. The NGUI camera from UIRoot carries the
			// MainCamera tag, so in this scene Camera.main is the UI camera.
			Camera map = Script<Camera>("camera_bigmap");
			Managers managers = Script<Managers>("Managers");
			GameObject ui = UIRoot();
			managers.camera_bigmap = map;
			// The same Managers script is set to village mode here.
			managers.IsBattleMode = false;
			DataSet();
			Script<PopupEffect>(ui, "PopupEffect");
			Script<LineRange>("LineRange");
			MainMenu menu = Script<MainMenu>(ui, "MainMenu");
			Button(menu.gameObject, managers, "Button_Account");
			ToolsManagers tools = Script<ToolsManagers>(ui, "ToolsManagers");
			// The building's tool buttons (renamed after the tool they show when a building is selected).
			List<Transform> toolButtons = new List<Transform>();
			// Six buttons are made, and btnObjPools keeps them in creation order, toolButton_0 to
			// toolButton_5. Each one gets the toolsButton tag, a collider and the two behaviours.
			for (int i = 0; i < 6; i++)
			{
				GameObject button = Child(tools.gameObject, "toolButton_" + i);
				button.tag = "toolsButton";
				button.AddComponent<BoxCollider>();
				button.AddComponent<ButtonItemEx>();
				button.AddComponent<TweenPositionEx>();
				toolButtons.Add(button.transform);
			}
			tools.btnObjPools = toolButtons.ToArray();
			Script<InfosOrUpgradePanel>(ui, "InfosOrUpgradePanel");
			Script<DragPanel>(ui, "DragPanel");
			Script<ItemManagers>(ui, "ItemManagers");
			Script<ResearchUI>(ui, "ResearchUI");
			Script<SoldiersInfo>(ui, "SoldiersInfo");
			Shop shop = Script<Shop>(ui, "Shop");
			// This is set directly rather than through hidden, so only the Shop object itself is
			// switched off, immediately and before the build ends.
			shop.gameObject.active = false;
			// The lists hold 4 resources, 6 decorations, 5 army buildings plus WorkerHouse, and 6
			// defenses.
			shop.resourcesNameList = new[] { AllBuildingName.Resource_01, AllBuildingName.Resource_02, AllBuildingName.Resource_03, AllBuildingName.Resource_04 };
			shop.decorationsNameList = new[] { AllBuildingName.Decorate_01, AllBuildingName.Decorate_02, AllBuildingName.Decorate_03,
				AllBuildingName.Decorate_04, AllBuildingName.Decorate_05, AllBuildingName.Decorate_06 };
			shop.armyNameList = new[] { AllBuildingName.Army_01, AllBuildingName.Army_02, AllBuildingName.Army_03, AllBuildingName.Army_04,
				AllBuildingName.Army_05, AllBuildingName.WorkerHouse };
			shop.defensesNameList = new[] { AllBuildingName.Defense_01, AllBuildingName.Defense_02, AllBuildingName.Defense_03,
				AllBuildingName.Defense_04, AllBuildingName.Defense_05, AllBuildingName.Defense_06 };
			Script<DiamondTipPanel>(ui, "DiamondTipPanel");
			Script<ShieldTime>(ui, "ShieldTime");
			Account(Script<AccountInfo>(ui, "AccountInfo"));
			AttackMenus(ui, managers, menu);
			Script<FormHero>(ui, "FormHero");
			Script<FormHeroUpdate>(ui, "FormHeroUpdate");
			Script<ChooseHero>(ui, "ChooseHero");
			Script<HeroRecreation>(ui, "HeroRecreation");
			Script<EquipmentStrengthen>(ui, "EquipmentStrengthen");
			Script<TreasureHunt>(ui, "TreasureHunt");
			Script<FirstPayForm>(ui, "FirstPayForm");
			Script<Recharge>(ui, "Recharge");
			Script<HeroRecover>(ui, "HeroRecover");
			Script<CommonNotice>(ui, "CommonNotice");
			Script<BroadcastText>(ui, "BroadcastText");
			Script<ChineseNotes>("ChineseNotes");
			Script<BackgroundManagers>("BackgroundManagers");
			Script<Camera_BigMap>("Camera_BigMap");
			Army(ui, managers, tools);
			Heroes(ui, managers, menu);
			Village(managers, menu, tools, shop);
			Purchases(ui, managers, menu, tools);
		}

		/// <summary>The account panel: a guest binds an account; a signed-in player sees the account and logs out.</summary>
		static void Account(AccountInfo account)
		{
			// threePanel is hidden, so registerPanel, accountPanel and the log-out objects under
			// it all start inactive.
			account.threePanel = Child(account.gameObject, "threePanel", false);
			account.registerPanel = Child(account.threePanel, "registerPanel");
			account.label_UserName_threePanel = Label(account.registerPanel, "label_UserName_threePanel");
			account.label_Password_threePanel = Label(account.registerPanel, "label_Password_threePanel");
			account.label_Password_Again_threePanel = Label(account.registerPanel, "label_Password_Again_threePanel");
			Button(account.registerPanel, account, "Button_OK");
			account.threePanel_warningObj = Child(account.registerPanel, "threePanel_warningObj");
			account.label_Warning_UserName_threePanel = Label(account.threePanel_warningObj, "label_Warning_UserName_threePanel");
			account.label_Warning_Password_threePanel = Label(account.threePanel_warningObj, "label_Warning_Password_threePanel");
			account.label_Warning_Password_Again_threePanel = Label(account.threePanel_warningObj, "label_Warning_Password_Again_threePanel");
			// Unlike the three warning labels above, this one sits directly under registerPanel,
			// outside threePanel_warningObj.
			account.label_Warning_threePanel = Label(account.registerPanel, "label_Warning_threePanel");
			account.accountPanel = Child(account.threePanel, "accountPanel");
			account.label_account_info = Label(account.accountPanel, "label_account_info");
			account.threePanel_Button_LogOut = Button(account.threePanel, account, "Button_LogOut");
			account.threePanel_logOutObj = Child(account.threePanel, "threePanel_logOutObj");
			Button(account.threePanel_logOutObj, account, "Button_OK_LogOut");
			Button(account.threePanel_logOutObj, account, "Button_Cancel_LogOut");
			Button(account.threePanel, account, "Button_Back");
		}

		/// <summary>What each building and soldier looks like at each image level, and the ground it covers.</summary>
		static void DataSet()
		{
			BuildingsDataSet set = Script<BuildingsDataSet>("BuildingsDataSet");
			// Every AllBuildingName value is visited in declaration order, and each kept value
			// adds one entry to both allBuildingsData and allBuildingLawnRangeList.
			foreach (AllBuildingName name in Enum.GetValues(typeof(AllBuildingName)))
			{
				string n = name.ToString();
				// Null is skipped, as are names starting with "ba" or "Protective", so they get
				// neither data nor a lawn range.
				if (name == AllBuildingName.Null || n.StartsWith("ba") || n.StartsWith("Protective")) continue;
				BuildingData data = new BuildingData();
				data.name = name;
				// Defense_02 gets 9 level items and every other building 3. For example, Town gets
				// items 0 to 2.
				data.levelItems = new BuildingDataItem[name == AllBuildingName.Defense_02 ? 9 : 3];
				for (int i = 0; i < data.levelItems.Length; i++)
				{
					BuildingDataItem item = new BuildingDataItem();
					// Every scale and bar size starts at Vector3.one.
					item.buildingImageScale = Vector3.one;
					item.shadowScale = Vector3.one;
					item.lifeBarSize = Vector3.one;
					item.timeBarSize = Vector3.one;
					item.fenceBarSize = Vector3.one;
					data.levelItems[i] = item;
				}
				set.allBuildingsData.Add(data);
				BuildingLawnRange lawn = new BuildingLawnRange();
				lawn.name = name;
				lawn.lawnRange = LawnOf(name);
				set.allBuildingLawnRangeList.Add(lawn);
			}
			// Soldier data is added to the same BuildingsDataSet after all the buildings.
			SoldiersDataSet(set);
		}

		/// <summary>The ground a building covers: the town 4x4, a builder's hut 2x2, walls, traps and
		/// decorations 1x1, rocks 2x2 and small rocks 1x1, other buildings 3x3.</summary>
		static LawnRange LawnOf(AllBuildingName name)
		{
			string n = name.ToString();
			// Army_03 is 4x4 as well, not only the town.
			if (name == AllBuildingName.Town || name == AllBuildingName.Army_03) return LawnRange.Area_4_4;
			if (name == AllBuildingName.WorkerHouse) return LawnRange.Area_2_2;
			// Defense_02, Defense_06 and every name starting with "Decorate" take one cell.
			if (name == AllBuildingName.Defense_02 || name == AllBuildingName.Defense_06 || n.StartsWith("Decorate")) return LawnRange.Area_1_1;
			// This relies on enum order: Hinder values declared up to and including Hinder_06 are
			// 2x2, and any declared after it are 1x1.
			if (n.StartsWith("Hinder")) return name <= AllBuildingName.Hinder_06 ? LawnRange.Area_2_2 : LawnRange.Area_1_1;
			// Everything not matched above, for example Defense_01 or Resource_01, covers 3x3.
			return LawnRange.Area_3_3;
		}
	}
}
