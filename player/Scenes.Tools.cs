using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Player
{
	/// <summary>The developers' scenes, each with a start of its own: the skill test, the level editor,
	/// the test scenes and the 2D Toolkit demos.</summary>
	public static partial class Scenes
	{
		static void Tools()
		{
			Add("Test4", Test4Scene);
			Add("Test6", Test6Scene);
			Add("Test_0", Test_0Scene);
			Add("Test_FirstPay", Test_FirstPayScene);
			Add("Test_JALVALIN", Test_JALVALINScene);
			Add("SkillEffectItem", SkillEffectItemScene);
			Add("tk2dDemoButtonController", tk2dDemoButtonScene);
			Add("tk2dDemoReloadController", tk2dDemoReloadScene);
			Add("First_SkillTest", FirstSkillTestScene);
			Add("Start_SkillTest", StartSkillTestScene);
			Add("Battle_SkillTest", BattleSkillTestScene);
			Add("Editor_Script", EditorScene);
			Add("LevelEditor", LevelEditorScene);
		}

		// ---------------------------------------------------------------- the skill test

		/// <summary>The skill test's boot: the tables, the pools, and the heroes picked (kept across its scenes).</summary>
		static void FirstSkillTestScene()
		{
			MainCamera();
			FileDataInit data = Script<FileDataInit>("FileDataInit");
			data.txtNames = Tables;
			Script<ObjectPools>("ObjectPools");
			Script<HeroData_SkillTest>("HeroData_SkillTest");
			Script<First_SkillTest>("First_SkillTest");
		}

		/// <summary>How many heroes the skill test offers: every hero (AllSoldierNames from Hero001).</summary>
		const int SkillTestHeroes = 24;

		/// <summary>Picking the heroes: a row of attackers and a row of defenders, each with its checkbox, star,
		/// level and skill button; the skill picker; Button_Next.</summary>
		static void StartSkillTestScene()
		{
			GameObject ui = UIRoot();
			Start_SkillTest start = Script<Start_SkillTest>(ui, "Start_SkillTest");
			GameObject root = start.gameObject;
			start.dontTouch = Child(root, "dontTouch", false);
			List<Button_SkillTest> attack = new List<Button_SkillTest>(), defense = new List<Button_SkillTest>();
			for (int i = 0; i < SkillTestHeroes; i++)
			{
				attack.Add(HeroButton(root, "Attack_" + i, "Button_Skill"));
				defense.Add(HeroButton(root, "Defense_" + i, "Button_Skill"));
			}
			start.attackList = attack.ToArray();
			start.defenseList = defense.ToArray();
			start.mInfo_SkillTest = Skills(root, "Button_Close");
			hidden.Add(start.mInfo_SkillTest.gameObject);
			Button(root, start, "Button_Next");
		}

		/// <summary>A hero's button: its name, star and level, a checkbox, and the button that sends handler.</summary>
		static Button_SkillTest HeroButton(GameObject parent, string name, string handler)
		{
			Button_SkillTest hero = Script<Button_SkillTest>(parent, name);
			hero.label_Name = Label(hero.gameObject, "label_Name");
			hero.label_StarLevel = Label(hero.gameObject, "label_StarLevel");
			hero.label_StarLevel.text = "1";
			hero.label_Level = Label(hero.gameObject, "label_Level");
			hero.label_Level.text = "1";
			hero.mCheckBox = Script<UICheckbox>(hero.gameObject, "mCheckBox");
			hero.mCheckBox.startsChecked = false;
			hero.mCheckBox.gameObject.AddComponent<BoxCollider>();
			Button(hero.gameObject, hero, handler);
			return hero;
		}

		/// <summary>The fight: the map with the defenders (SkillTest) and a button for each attacker.</summary>
		static void BattleSkillTestScene()
		{
			Camera map = Script<Camera>("camera_bigmap");
			SkillTest test = Script<SkillTest>("SkillTest");
			test.camera_bigmap = map;
			test.IsBattleMode = true;
			// Its map points stay: a tap on one puts the hero picked down there.
			test.isDebug = true;
			test.point = new GameObject("point");
			test.point.AddComponent<BoxCollider>();
			GameObject ui = UIRoot();
			// The village's panels it keeps references to stand switched off.
			GameObject village = Child(test.gameObject, "village", false);
			test.mShop = Script<Shop>(village, "mShop");
			test.mEmallPanel = Script<EmallPanel>(village, "mEmallPanel");
			test.mRecharge = Script<Recharge>(village, "mRecharge");
			test.mHeroRecreation = Script<HeroRecreation>(village, "mHeroRecreation");
			test.mAttackTipsPanel = Script<AttackTipsPanel>(village, "mAttackTipsPanel");
			test.mAccountInfo = Script<AccountInfo>(village, "mAccountInfo");
			DataSet();
			Script<PopupEffect>(ui, "PopupEffect");
			Script<LineRange>("LineRange");
			Script<BroadcastText>(ui, "BroadcastText");
			Script<Idle_Label>(ui, "Idle_Label");
			Script<ChineseNotes>("ChineseNotes");
			Script<SkillParent>("SkillParent");
			// The words a skill shows over its hero.
			Script<DataText>("DataText");
			// The dust of the Town its building raises.
			BuildingBrokenSet dust = Script<BuildingBrokenSet>("BuildingBrokenSet");
			dust.allScales = new[] { Vector3.one, Vector3.one * 2f, Vector3.one * 3f, Vector3.one * 4f, Vector3.one * 5f };
			Battle_SkillTest battle = Script<Battle_SkillTest>(ui, "Battle_SkillTest");
			battle.loadingObj = Child(battle.gameObject, "loadingObj");
			List<Button_SkillTest> heroes = new List<Button_SkillTest>();
			for (int i = 0; i < SkillTestHeroes; i++)
			{
				Button_SkillTest hero = HeroButton(battle.gameObject, "Hero_" + i, "PutDownHero");
				hidden.Add(hero.gameObject);
				heroes.Add(hero);
			}
			battle.allButton_SkillTestList = heroes.ToArray();
			Button(battle.gameObject, battle, "Button_PreviousScene");
		}

		// ---------------------------------------------------------------- the level editor

		/// <summary>The editor's start: a new level, or (the checkbox ticked) the level whose big number,
		/// difficulty and small number are typed.</summary>
		static void EditorScene()
		{
			// The editor works in the project's folder (Application.dataPath, the save folder here): its
			// Resources/Level holds the game's level files, and Resources.Load reads what is saved there.
			string levels = Path.Combine(Engine.SaveFolder, "Resources", "Level");
			Directory.CreateDirectory(levels);
			string own = Path.Combine(Engine.ResourcesFolder, "Level");
			if (Directory.Exists(own))
				foreach (string file in Directory.GetFiles(own))
					if (!File.Exists(Path.Combine(levels, Path.GetFileName(file)))) File.Copy(file, Path.Combine(levels, Path.GetFileName(file)));

			GameObject ui = UIRoot();
			Editor_Script editor = Script<Editor_Script>(ui, "Editor_Script");
			GameObject root = editor.gameObject;
			editor.dontTouch = Child(root, "dontTouch", false);
			editor.mCheck = Script<UICheckbox>(root, "mCheck");
			editor.mCheck.startsChecked = false;
			editor.mCheck.eventReceiver = root;
			editor.mCheck.functionName = "OnChangeCheck";
			hidden.Add(editor.mCheck.gameObject);
			editor.levelNumber = Child(root, "levelNumber", false);
			editor.label_big_number = Label(editor.levelNumber, "label_big_number");
			editor.label_big_difficulty = Label(editor.levelNumber, "label_big_difficulty");
			editor.label_small_number = Label(editor.levelNumber, "label_small_number");
			editor.buttonEnter = Button(root, editor, "Button_Enter");
			hidden.Add(editor.buttonEnter);
			editor.label_Warning = Label(root, "label_Warning");
			editor.warningText = "No such level";

			FileDataInit data = Script<FileDataInit>("FileDataInit");
			data.txtNames = Tables;
			Script<ObjectPools>("ObjectPools");
		}

		/// <summary>The editor: its map (LevelEditor, a copy of the village's manager) and its menu.</summary>
		static void LevelEditorScene()
		{
			Camera map = Script<Camera>("camera_bigmap");
			LevelEditor editor = Script<LevelEditor>("LevelEditor");
			editor.camera_bigmap = map;
			GameObject ui = UIRoot();
			DataSet();
			Script<LineRange>("LineRange");
			Script<PopupEffect>(ui, "PopupEffect");
			Script<BroadcastText>(ui, "BroadcastText");
			Script<ChineseNotes>("ChineseNotes");
			Button(ui, editor, "Button_Attack");
			BattleMenu battle = Script<BattleMenu>(ui, "BattleMenu");
			List<BattleButton> levels = new List<BattleButton>();
			for (int i = 0; i < 5; i++) levels.Add(Script<BattleButton>(battle.gameObject, "BattleButton_" + i));
			battle.allBattleButtons = levels.ToArray();
			battle.button_Attack = Child(battle.gameObject, "Button_Attack").transform;
			editor.battleMenu = battle.gameObject;
			hidden.Add(editor.battleMenu);
			editor.mShop = Script<Shop>(ui, "Shop");
			hidden.Add(editor.mShop.gameObject);

			LevelEditorMenu menu = Script<LevelEditorMenu>(ui, "LevelEditorMenu");
			GameObject root = menu.gameObject;
			menu.previousScene = "Editor_Script";
			menu.none_ch = "None";
			menu.have_ch = "Hero";
			menu.warning_Success = "Saved";
			menu.warning_Failed = "Not saved";
			menu.dontTouch = Child(root, "dontTouch", false);
			menu.label_Warning = Label(root, "label_Warning");
			menu.armyNameList = new[] { AllBuildingName.Army_01, AllBuildingName.Army_02, AllBuildingName.Army_03, AllBuildingName.Army_04, AllBuildingName.Army_05 };
			menu.defenseNameList = new[] { AllBuildingName.Defense_01, AllBuildingName.Defense_02, AllBuildingName.Defense_03,
				AllBuildingName.Defense_04, AllBuildingName.Defense_05, AllBuildingName.Defense_06 };
			menu.resourceNameList = new[] { AllBuildingName.Resource_01, AllBuildingName.Resource_02, AllBuildingName.Resource_03, AllBuildingName.Resource_04 };
			menu.decorateNameList = new[] { AllBuildingName.Decorate_01, AllBuildingName.Decorate_02, AllBuildingName.Decorate_03,
				AllBuildingName.Decorate_04, AllBuildingName.Decorate_05, AllBuildingName.Decorate_06 };
			List<AllBuildingName> obstacles = new List<AllBuildingName>();
			foreach (AllBuildingName name in Enum.GetValues(typeof(AllBuildingName))) if (name.ToString().StartsWith("Hinder")) obstacles.Add(name);
			menu.obstacleNameList = obstacles.ToArray();

			// Placing: the type, the number of that type and the level.
			menu.buildingType_PopList = Popup(root, "buildingType_PopList", menu, "OnSelectionChange_BuildingType", "None",
				"None", "Town", "WorkHouse", "Resource", "Army", "Defense", "Decorate", "Obstacle");
			menu.serialNumber_PopList = Popup(root, "serialNumber_PopList", menu, "OnSelectionChange_SerialNumber", "Town");
			menu.level_PopList = Popup(root, "level_PopList", menu, null, "1");
			menu.button_Ok = Button(root, menu, "Button_OK");
			hidden.Add(menu.serialNumber_PopList.gameObject);
			hidden.Add(menu.level_PopList.gameObject);
			hidden.Add(menu.button_Ok);
			foreach (string handler in new[] { "Button_ShowRange", "Button_HideRange", "Button_ShowSavePanel", "Button_Back" })
				Button(root, menu, handler);

			// The level's id, shown by the pop-up lists' labels.
			string[] numbers = new string[15];
			for (int i = 0; i < numbers.Length; i++) numbers[i] = (i + 1).ToString();
			menu.big_Number_PopList = Popup(root, "big_Number_PopList", menu, null, null, numbers);
			menu.big_Difficulty_PopList = Popup(root, "big_Difficulty_PopList", menu, null, null, "1", "2", "3");
			menu.small_Number_PopList = Popup(root, "small_Number_PopList", menu, null, null, "1", "2", "3", "4", "5");
			menu.label_big_number = menu.big_Number_PopList.textLabel = Label(menu.big_Number_PopList.gameObject, "label_big_number");
			menu.label_big_difficulty = menu.big_Difficulty_PopList.textLabel = Label(menu.big_Difficulty_PopList.gameObject, "label_big_difficulty");
			menu.label_small_number = menu.small_Number_PopList.textLabel = Label(menu.small_Number_PopList.gameObject, "label_small_number");
			menu.big_Number_PopList.selection = menu.big_Difficulty_PopList.selection = menu.small_Number_PopList.selection = "1";

			// The selected building: its level, or a hero house's hero.
			menu.setPanel = Child(root, "setPanel", false);
			menu.setBuildingLevel = Child(menu.setPanel, "setBuildingLevel");
			menu.label_Level_Reset = Label(menu.setBuildingLevel, "label_Level_Reset");
			Button(menu.setBuildingLevel, menu, "Button_OK_SetBuilding");
			Button(menu.setPanel, menu, "Button_Delete");
			menu.button_ShowHeroInfo = Button(menu.setPanel, menu, "Button_ShowHeroMenu");
			menu.label_HaveHero = Label(menu.setPanel, "label_HaveHero");
			menu.heroInfoPanel = Child(root, "heroInfoPanel");
			menu.label_HeroId = Label(menu.heroInfoPanel, "label_HeroId");
			menu.label_HeroLevel = Label(menu.heroInfoPanel, "label_HeroLevel");
			menu.label_HeroStarLevel = Label(menu.heroInfoPanel, "label_HeroStarLevel");
			menu.label_HeroSkillList = Label(menu.heroInfoPanel, "label_HeroSkillList");
			foreach (string handler in new[] { "Button_SetHeroSkill", "Button_SaveHeroInfo", "Button_Close_HeroPanel" })
				Button(menu.heroInfoPanel, menu, handler);
			menu.mInfo_SkillTest = Skills(root, "Button_LevelEditor_Close");
			menu.setSkillInfoPanel = menu.mInfo_SkillTest.gameObject;
			hidden.Add(menu.setSkillInfoPanel);

			menu.savePanel = Child(root, "savePanel", false);
			menu.label_LevelId = Label(menu.savePanel, "label_LevelId");
			Button(menu.savePanel, menu, "Button_SaveFile");
			Button(menu.savePanel, menu, "Button_Cancel");
		}

		/// <summary>A pop-up list whose choice sends handler to the script.</summary>
		static UIPopupList Popup(GameObject parent, string name, Component target, string handler, string selected, params string[] items)
		{
			UIPopupList list = Script<UIPopupList>(parent, name);
			list.items.AddRange(items);
			list.selection = selected;
			list.eventReceiver = target.gameObject;
			list.functionName = handler;
			return list;
		}

		/// <summary>The skill picker: a checkbox for each skill (Sk1001..), and its close button.</summary>
		static Info_SkillTest Skills(GameObject parent, string close)
		{
			Info_SkillTest info = Script<Info_SkillTest>(parent, "Info_SkillTest");
			List<Item_SkillTest> items = new List<Item_SkillTest>();
			foreach (AllSkillType skill in Enum.GetValues(typeof(AllSkillType)))
			{
				if (skill == AllSkillType.None || Type.GetType(skill.ToString() + ", Assembly-CSharp") == null) continue;
				Item_SkillTest item = Script<Item_SkillTest>(info.gameObject, "Item_" + items.Count);
				item.mCheck = item.gameObject.AddComponent<UICheckbox>();
				item.mCheck.startsChecked = false;
				item.gameObject.AddComponent<BoxCollider>();
				item.label = Label(item.gameObject, "label");
				items.Add(item);
			}
			info.allItemList = items.ToArray();
			Button(info.gameObject, info, close);
			return info;
		}

		// ---------------------------------------------------------------- test scenes

		/// <summary>The game's tables in Config as the scene awakes, loaded by the game's own FileDataInit: the
		/// test scenes that read them were run with the tables at hand (in the code's era Config kept them in
		/// PlayerPrefs, from an earlier run).</summary>
		static void TablesAtHand()
		{
			FileDataInit data = Script<FileDataInit>("FileDataInit");
			data.txtNames = Tables;
			Script<ObjectPools>("ObjectPools");
			Script<TablesLoader>("TablesLoader");
		}

		/// <summary>Runs FileDataInit.InitConfigInfo to its end as it awakes (after FileDataInit and ObjectPools).</summary>
		public class TablesLoader : MonoBehaviour
		{
			void Awake()
			{
				IEnumerator load = FileDataInit.self.InitConfigInfo();
				while (load.MoveNext()) { }
			}
		}

		/// <summary>The animation viewer: the unit's clips are named &lt;unit&gt;_1_&lt;action&gt;_&lt;direction&gt;,
		/// and the animation is named after the unit.</summary>
		static void Test4Scene()
		{
			MainCamera();
			Test4 test = Script<Test4>("Test4");
			test.mAnimation = Script<tk2dAnimatedSprite>(test.gameObject, "mAnimation");
			tk2dSpriteAnimation anim = Script<tk2dSpriteAnimation>(test.gameObject, "Hero001_Animation");
			List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
			foreach (string action in new[] { "Run", "Attack", "Stop" })
				foreach (string direction in new[] { "LeftTop", "Left", "LeftBottom", "Top", "Bottom" })
				{
					tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
					clip.name = "Hero001_1_" + action + "_" + direction;
					clips.Add(clip);
				}
			anim.clips = clips.ToArray();
			test.mAnimation.anim = anim;
			test.label_Action = Label(test.gameObject, "label_Action");
			test.label_Direction = Label(test.gameObject, "label_Direction");
			Button(test.gameObject, test, "Button_Play");
		}

		/// <summary>A sprite that a click switches between two collections (left button: the second).</summary>
		static void Test6Scene()
		{
			MainCamera();
			Test6 test = Script<Test6>("Test6");
			test.mCollectionData1 = Script<tk2dSpriteCollectionData>(test.gameObject, "mCollectionData1");
			test.mCollectionData2 = Script<tk2dSpriteCollectionData>(test.gameObject, "mCollectionData2");
			test.mSprite = Script<tk2dSprite>(test.gameObject, "mSprite");
			test.mSprite.collection = test.mCollectionData1;
		}

		/// <summary>The hero form, hero book and first pay buttons, with the panels they open.</summary>
		static void Test_0Scene()
		{
			GameObject ui = UIRoot();
			Test_0 test = Script<Test_0>(ui, "Test_0");
			Button(test.gameObject, test, "OnBtnHeroFormClick");
			Button(test.gameObject, test, "OnBtnHeroBookClick");
			Button(test.gameObject, test, "OnBtnFirstPayClick");
			Script<PopupEffect>(ui, "PopupEffect");
			Script<HeroBookScript>(ui, "HeroBookScript");
			Script<FirstPayForm>(ui, "FirstPayForm");
			CloudLoading clouds = Script<CloudLoading>("CloudLoading");
			clouds.root = Child(clouds.gameObject, "root");
		}

		/// <summary>A button that opens the first pay panel.</summary>
		static void Test_FirstPayScene()
		{
			GameObject ui = UIRoot();
			Script<Test_FirstPay>(ui, "Test_FirstPay").gameObject.AddComponent<BoxCollider>();
			Script<PopupEffect>(ui, "PopupEffect");
			Script<FirstPayForm>(ui, "FirstPayForm");
		}

		/// <summary>The JALVALIN panels: equipment, chests, hero recruiting and the battle menu, with their buttons.</summary>
		static void Test_JALVALINScene()
		{
			TablesAtHand();
			GameObject ui = UIRoot();
			Test_JALVALIN test = Script<Test_JALVALIN>(ui, "Test_JALVALIN");
			// The village's panels as the village has them (the equipment's items know the hero form).
			Script<FormHero>(ui, "FormHero");
			Script<FormHeroUpdate>(ui, "FormHeroUpdate");
			Script<ChooseHero>(ui, "ChooseHero");
			HeroForm(ui);
			EquipmentStrengthen strengthen = Script<EquipmentStrengthen>(ui, "EquipmentStrengthen");
			Strengthen(strengthen);
			test.m_EquipmentStrengthen = strengthen.gameObject;
			TreasureHunt hunt = Script<TreasureHunt>(ui, "TreasureHunt");
			Treasure(hunt);
			test.m_TreasureHunt = hunt.gameObject;
			HeroRecreation recreation = Script<HeroRecreation>(ui, "HeroRecreation");
			Recruit(recreation);
			test.m_HeroRecruited = recreation.gameObject;
			test.m_BattleMenu = AttackMenu(ui).gameObject;
			Label(ui, "LabelNumTest").gameObject.AddComponent<NumberChange>();
			foreach (string handler in new[] { "OnClickEquipment", "OnClickChests", "OnClickHero", "OnClickNumber", "OnClickBattle" })
				Button(test.gameObject, test, handler);
			Script<PopupEffect>(ui, "PopupEffect");
		}

		/// <summary>A skill card that plays the effect of the skill id typed into selectSkill when clicked.</summary>
		static void SkillEffectItemScene()
		{
			TablesAtHand();
			GameObject ui = UIRoot();
			SkillEffectItem item = Script<SkillEffectItem>(ui, "SkillEffectItem");
			item.gameObject.AddComponent<BoxCollider>();
			item.selectSkill = Label(ui, "selectSkill");
			// The card rises to its stop in a second, stays half a second and fades out by its second second.
			item.moveSpeed = 100f;
			item.mSkillRoot = item.transform;
			item.mSkillIcon = Script<UISprite>(item.gameObject, "mSkillIcon");
			item.mBackGround = Script<UISprite>(item.gameObject, "mBackGround");
			item.mSkillName = Label(item.gameObject, "mSkillName");
			foreach (Component part in new Component[] { item.mSkillIcon, item.mBackGround, item.mSkillName })
				part.gameObject.AddComponent<TweenColor>().enabled = false;
			item.mSkillName.gameObject.AddComponent<TweenScale>().enabled = false;
			// An effect for each skill (Sk1001 plays the first), shown while the card stops.
			List<GameObject> effects = new List<GameObject>();
			for (int i = 1; i <= 24; i++) effects.Add(Child(item.gameObject, "effect_" + i, false));
			item.mEffectList = effects.ToArray();
		}

		// ---------------------------------------------------------------- 2D Toolkit demos

		/// <summary>A spinning object with the demo's three buttons.</summary>
		static void tk2dDemoButtonScene()
		{
			MainCamera();
			tk2dDemoButtonController spinner = Script<tk2dDemoButtonController>("tk2dDemoButtonController");
			foreach (string handler in new[] { "SpinLeft", "SpinRight", "StopSpinning" })
				Button(spinner.gameObject, spinner, handler);
		}

		/// <summary>The demo restarter with its button, beside a spinner to restart.</summary>
		static void tk2dDemoReloadScene()
		{
			tk2dDemoButtonScene();
			tk2dDemoReloadController reload = Script<tk2dDemoReloadController>("tk2dDemoReloadController");
			Button(reload.gameObject, reload, "Reload");
		}
	}
}
