using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// ---------------------------------------------------------------- Battle

		/// <summary>The battle: the map manager in battle mode (its map points stay as the places a tap
		/// puts troops down), the battle's panels and the troop cards, under the UI root.</summary>
		static void BattleScene()
		{
			Camera map = Script<Camera>("camera_bigmap");
			Managers managers = Script<Managers>("Managers");
			GameObject ui = UIRoot();
			managers.camera_bigmap = map;
			managers.IsBattleMode = true;
			managers.isDebug = true;
			managers.point = new GameObject("point");
			managers.point.AddComponent<BoxCollider>();
			// The village's panels are not in a battle: they stand switched off.
			GameObject village = Child(managers.gameObject, "village", false);
			managers.mShop = Script<Shop>(village, "mShop");
			managers.mHeroRecreation = Script<HeroRecreation>(village, "mHeroRecreation");
			managers.mEquipmentStrengthen = Script<EquipmentStrengthen>(village, "mEquipmentStrengthen");
			managers.mTreasureHunt = Script<TreasureHunt>(village, "mTreasureHunt");
			managers.mFirstPay = Script<FirstPayForm>(village, "mFirstPay");
			managers.mRankForm = Script<RankFormScript>(village, "mRankForm");
			managers.mEmallPanel = Script<EmallPanel>(village, "mEmallPanel");
			managers.mAttackTipsPanel = Script<AttackTipsPanel>(village, "mAttackTipsPanel");
			managers.mBattleMenu_JALVALIN = Script<BattleMenu_JALVALIN>(village, "mBattleMenu_JALVALIN");
			managers.mAccountInfo = Script<AccountInfo>(village, "mAccountInfo");
			DataSet();
			Script<PopupEffect>(ui, "PopupEffect");
			Script<LineRange>("LineRange");
			Script<BroadcastText>(ui, "BroadcastText");
			Script<Idle_Label>(ui, "Idle_Label");
			Script<ChineseNotes>("ChineseNotes");
			Script<BackgroundManagers>("BackgroundManagers");
			Script<HeroRecover>(ui, "HeroRecover");
			Script<SkillParent>("SkillParent");
			Script<UISkillEffect>(ui, "UISkillEffect");

			// The troop cards wake before the battle, which switches their panel off in a replay.
			GameObject root = Child(ui, "Battle");
			GameObject panel = Child(root, "panel");
			SoldierPanel soldiers = Script<SoldierPanel>(panel, "SoldierPanel");
			soldiers.soldiersParent = Script<UIPanel>(soldiers.gameObject, "soldiersParent").transform;
			soldiers.heroRecoverPanel = Child(soldiers.gameObject, "heroRecoverPanel", false);
			Cards(Script<Idle_SoldierPools>(root, "Idle_SoldierPools").gameObject, 14);
			Battle battle = root.AddComponent<Battle>();
			battle.dontTouch = Child(root, "dontTouch", false);
			battle.dontTouch_Battle = Child(root, "dontTouch_Battle", false);
			battle.warningPanel = Child(root, "warningPanel", false);

			// The attack: who is attacked, the loot, the clock, the damage and the stars, and the troop cards.
			battle.panel = panel;
			battle.topLeftArea = Child(battle.panel, "topLeftArea");
			battle.label_Name = Label(battle.topLeftArea, "label_Name");
			battle.label_Level = Label(battle.topLeftArea, "label_Level");
			battle.label_Golds_Get = Label(battle.topLeftArea, "label_Golds_Get");
			battle.label_Elixirs_Get = Label(battle.topLeftArea, "label_Elixirs_Get");
			battle.label_Trophys_Get = Label(battle.topLeftArea, "label_Trophys_Get");
			battle.label_Trophys_Lost = Label(battle.topLeftArea, "label_Trophys_Lost");
			battle.label_Cost = Label(battle.topLeftArea, "label_Cost");
			battle.button_Next = Button(battle.topLeftArea, battle, "Button_Next");
			battle.button_End = Button(battle.panel, battle, "Button_End");
			battle.label_Time = Label(battle.panel, "label_Time");
			battle.label_Golds_Panel = Label(battle.panel, "label_Golds_Panel");
			battle.label_Elixirs_Panel = Label(battle.panel, "label_Elixirs_Panel");
			battle.label_Gems_Panel = Label(battle.panel, "label_Gems_Panel");
			battle.gold_progress = Script<UIFilledSprite>(battle.panel, "gold_progress");
			battle.elixir_progress = Script<UIFilledSprite>(battle.panel, "elixir_progress");
			battle.mDamageRoot = Child(battle.panel, "mDamageRoot");
			battle.label_DamagePercent = Label(battle.mDamageRoot, "label_DamagePercent");
			battle.allStars = Sprites(battle.mDamageRoot, "star_", 3);

			battle.quitTipsPanel = Child(root, "quitTipsPanel", false);
			Button(battle.quitTipsPanel, battle, "Button_Ok_QuitTips");
			Button(battle.quitTipsPanel, battle, "Button_Cancel_QuitTips");

			// The score: the result, the stars, the loot, the trophies and the troops lost.
			battle.panel_Score = Child(root, "panel_Score", false);
			battle.resultText = Label(battle.panel_Score, "resultText");
			battle.label_DamggePercent2 = Label(battle.panel_Score, "label_DamggePercent2");
			battle.label_Golds = Label(battle.panel_Score, "label_Golds");
			battle.label_Elixirs = Label(battle.panel_Score, "label_Elixirs");
			battle.CupRoot = Child(battle.panel_Score, "CupRoot");
			battle.label_Trophys = Label(battle.CupRoot, "label_Trophys");
			battle.allStars_Score = Sprites(battle.panel_Score, "star_Score_", 3);
			battle.EquipRoot = Child(battle.panel_Score, "EquipRoot");
			battle.equipIcon = Script<UISprite>(battle.EquipRoot, "equipIcon");
			battle.equipName = Label(battle.EquipRoot, "equipName");
			battle.soldiersParent = Child(battle.panel_Score, "soldiersParent").transform;
			Button(battle.panel_Score, battle, "Button_End");

			// The replay: its clock, damage and stars, the speed, and at its end watch again or go home.
			battle.panel_Replay = Child(root, "panel_Replay", false);
			battle.label_Time_Replay = Label(battle.panel_Replay, "label_Time_Replay");
			battle.label_DamagePercent_Replay = Label(battle.panel_Replay, "label_DamagePercent_Replay");
			battle.allStars_Replay = Sprites(battle.panel_Replay, "star_Replay_", 3);
			battle.label_SpeedUp = Label(battle.panel_Replay, "label_SpeedUp");
			Button(battle.panel_Replay, battle, "Button_SpeedUp");
			Button(battle.panel_Replay, battle, "Button_End_Replay");
			battle.panel_Replay_End = Child(root, "panel_Replay_End", false);
			Button(battle.panel_Replay_End, battle, "Button_Replay");
			Button(battle.panel_Replay_End, battle, "Button_End_Replay");
		}

		/// <summary>The sound of each soldier's and hero's attack, skill and fall, and of each defence's shot, by name.</summary>
		static void BattleSounds(MusicManagers music)
		{
			List<SoldierSound> soldiers = new List<SoldierSound>();
			List<HeroSound> heroes = new List<HeroSound>();
			foreach (AllSoldierNames name in Enum.GetValues(typeof(AllSoldierNames)))
			{
				if (name >= AllSoldierNames.Hero001)
				{
					HeroSound hero = new HeroSound();
					hero.name = name;
					hero.clipName_Attack = name + "_Attack";
					hero.clipName_Skill = name + "_Skill";
					hero.clipName_Dead = name + "_Dead";
					heroes.Add(hero);
					continue;
				}
				SoldierSound soldier = new SoldierSound();
				soldier.name = name;
				soldier.clipName_Attack = name + "_Attack";
				soldier.clipName_Dead = name + "_Dead";
				soldiers.Add(soldier);
			}
			music.mSoldierSoundArray = soldiers.ToArray();
			music.mHeroSoundArray = heroes.ToArray();
			List<DefenseBuildingSound> defences = new List<DefenseBuildingSound>();
			for (AllBuildingName name = AllBuildingName.Defense_01; name <= AllBuildingName.Defense_06; name++)
			{
				DefenseBuildingSound defence = new DefenseBuildingSound();
				defence.name = name;
				defence.clipName_Attack = name + "_Attack";
				defences.Add(defence);
			}
			music.mDefenseBuildingSoundArray = defences.ToArray();
		}

		/// <summary>What the battle's prefabs hold that their scripts read: a cannon's sixteen muzzles, one a
		/// direction it turns to, the attack log's row, how a skill reaches its target and its name shows.</summary>
		static void BattlePrefabs()
		{
			Engine.Prefabs["Item_Emall"] = AttackRow;
			Engine.Prefabs["Defense_01"] = delegate(GameObject go) {
				Transform[] points = new Transform[16];
				for (int i = 0; i < points.Length; i++) points[i] = go.transform.Find("firePoint_" + i);
				go.GetComponent<Rotate_DefenseBuilding>().firePoints = points;
			};
			// A skill thrown at its target (its Sk10NN_Effect ball flies there) rather than used where the hero stands.
			for (AllSkillType skill = AllSkillType.Sk1001; skill <= AllSkillType.Sk1024; skill++)
				if (typeof(Ball).IsAssignableFrom(Engine.FindComponentType(skill + "_Effect")))
					Engine.Prefabs[skill.ToString()] = delegate(GameObject go) { go.GetComponent<Skill>().mSkillType = Skill.SkillType.Fly; };
			// A skill's name rises over the hero who used it (Map.ShowSkillTitle) and goes back to DataText's pool.
			Engine.Prefabs["TextItem"] = delegate(GameObject go) {
				TextItem item = go.GetComponent<TextItem>();
				item.mTweenPos = go.AddComponent<TweenPosition>();
				item.mTweenPos.enabled = false;
				item.mTweenPos.eventReceiver = go;
				item.mTweenPos.callWhenFinished = "PlayEnd";
				item.mTweenScaleEx = go.AddComponent<TweenScaleEx>();
				item.mTweenScaleEx.enabled = false;
				item.mTweenToggle = go.AddComponent<UIButtonTween>();
				item.mTweenToggle.resetOnPlay = true;
			};
		}

		// ---------------------------------------------------------------- the village's way to battle

		/// <summary>The village's attack menu (PVE maps and PVP search), the attack log and its tips, the
		/// leaderboard, and the menu buttons that open them, visit and come back.</summary>
		static void AttackMenus(GameObject ui, Managers managers, MainMenu menu)
		{
			// Where a camp's troops stand (Army_03 finds it by its tag).
			if (managers.armyManParent == null)
			{
				managers.armyManParent = Child(managers.gameObject, "armyManParent").transform;
				managers.armyManParent.gameObject.tag = "ArmyManParent";
			}
			if (menu.leftBottomArea == null) menu.leftBottomArea = Child(menu.gameObject, "leftBottomArea");
			if (menu.rightTopArea == null) menu.rightTopArea = Child(menu.gameObject, "rightTopArea");
			Button(menu.leftBottomArea, managers, "Button_Attack");
			Button(menu.rightTopArea, managers, "Button_Emall");
			Button(menu.rightTopArea, managers, "Button_Cup");
			Button(menu.rightTopArea, menu, "Button_Test");
			menu.button_Return = Button(menu.gameObject, menu, "Button_Return");
			hidden.Add(menu.button_Return);

			// Attacking drops the shield: the player confirms it first.
			ToolsManagers tools = ui.transform.Find("ToolsManagers").GetComponent<ToolsManagers>();
			tools.tween_ShowCancelShieldPanel = Script<UIButtonTween>(tools.gameObject, "CancelShieldPanel");
			hidden.Add(tools.tween_ShowCancelShieldPanel.gameObject);
			Button(tools.tween_ShowCancelShieldPanel.gameObject, tools, "Button_Ok_ShowCancelShieldPanel");
			Button(tools.tween_ShowCancelShieldPanel.gameObject, tools, "HidePanel");

			AttackMenu(ui);

			EmallPanel log = Script<EmallPanel>(ui, "EmallPanel");
			hidden.Add(log.gameObject);
			log.dragPanel = Child(log.gameObject, "dragPanel").transform;
			log.item_Emall = (GameObject)Resources.Load("ObjectPools/UI/Item_Emall");
			log.button_Visit = Button(log.gameObject, log, "Button_Visit");
			log.dontTouch_Label = Child(log.gameObject, "dontTouch_Label", false);
			Button(log.gameObject, log, "Button_Exit");
			Script<Idle_Emall>(ui, "Idle_Emall");
			Script<Idle_Label>(ui, "Idle_Label");

			AttackTipsPanel tips = Script<AttackTipsPanel>(ui, "AttackTipsPanel");
			hidden.Add(tips.gameObject);
			tips.label_Trophys = Label(tips.gameObject, "label_Trophys");
			List<Item_Tips> items = new List<Item_Tips>();
			for (int i = 0; i < 3; i++)
			{
				Item_Tips item = Script<Item_Tips>(tips.gameObject, "Item_Tips_" + i);
				item.label_Name = Label(item.gameObject, "label_Name");
				item.label_Level = Label(item.gameObject, "label_Level");
				item.label_Time = Label(item.gameObject, "label_Time");
				items.Add(item);
			}
			tips.item_TipsArray = items.ToArray();
			Button(tips.gameObject, tips, "Button_Exit");

			RankFormScript rank = Script<RankFormScript>(ui, "RankFormScript");
			hidden.Add(rank.gameObject);
			rank.rankItemPool = Script<YJ_ObjectPool>(rank.gameObject, "rankItemPool");
			RankItem row = Script<RankItem>(rank.rankItemPool.gameObject, "RankItem");
			row.gameObject.AddComponent<BoxCollider>();
			row.mRankIcon = Script<UISprite>(row.gameObject, "mRankIcon");
			row.mRankText = Label(row.gameObject, "mRankText");
			row.mLevelText = Label(row.gameObject, "mLevelText");
			row.mNickName = Label(row.gameObject, "mNickName");
			row.mCupNum = Label(row.gameObject, "mCupNum");
			row.mSelectBG = Script<UISlicedSprite>(row.gameObject, "mSelectBG");
			rank.mRankPanel = Script<UIPanel>(rank.gameObject, "mRankPanel");
			rank.Grid = Script<UIGrid>(rank.mRankPanel.gameObject, "Grid");
			rank.visitItem = Child(rank.gameObject, "visitItem").transform;
			Button(rank.visitItem.gameObject, rank, "GoVisit");
			Button(rank.gameObject, rank, "Close");
		}

		/// <summary>The attack menu (PVE maps and PVP search), hidden until opened: its close and search, the big maps,
		/// their difficulties and stages, and the panels for no energy and fallen heroes.</summary>
		static BattleMenu_JALVALIN AttackMenu(GameObject ui)
		{
			BattleMenu_JALVALIN attack = Script<BattleMenu_JALVALIN>(ui, "BattleMenu_JALVALIN");
			hidden.Add(attack.gameObject);
			GameObject root = attack.gameObject;
			Button(root, attack, "OnClose");
			Button(root, attack, "OnBattleSearch");
			attack.CupNum = Label(root, "CupNum");
			attack.label_Price = Label(root, "label_Price");
			attack.EnergyNum = Label(root, "EnergyNum");
			attack.EnergyCountdown = Label(root, "EnergyCountdown");
			attack.PVPBackground = Script<UITexture>(root, "PVPBackground").gameObject;
			attack.PVPBottom = Script<UITexture>(root, "PVPBottom").gameObject;
			attack.PVEBackground = Script<MeshRenderer>(root, "PVEBackground").gameObject;

			// The big maps: a lit map is picked, then entered.
			attack.BigMapPanel = Child(root, "BigMapPanel");
			List<GameObject> maps = new List<GameObject>();
			for (int i = 0; i < 3; i++)
			{
				GameObject big = Button(attack.BigMapPanel, attack, "OnBigMapSelect");
				big.name = "Big_" + i;
				Child(big, "LevelLight");
				Label(big, "LabelName");
				Child(big, "SpriteLock");
				maps.Add(big);
			}
			attack.BigMaps = maps.ToArray();
			attack.LevelName = Label(attack.BigMapPanel, "LevelName");
			attack.SelectBigMap = Child(attack.BigMapPanel, "SelectBigMap").transform;
			attack.BigMapEnterBtn = Button(attack.BigMapPanel, attack, "OnBigMapEnter");
			attack.BigMapLockedPanel = Child(root, "BigMapLockedPanel");
			attack.MapLockTips = Label(attack.BigMapLockedPanel, "MapLockTips");
			attack.MapLockGemUnlock = Label(attack.BigMapLockedPanel, "MapLockGemUnlock");
			attack.MapLockShareUnlock = Label(attack.BigMapLockedPanel, "MapLockShareUnlock");
			Button(attack.BigMapLockedPanel, attack, "OnGemUnlockBattle");
			Button(attack.BigMapLockedPanel, attack, "OnBigMapLockedBack");

			// The difficulties of a map, its reward, and the way in; the way in and the reward's button hide
			// while they are shut.
			attack.SelectDifficultyPanel = Child(root, "SelectDifficultyPanel");
			GameObject difficulty = attack.SelectDifficultyPanel;
			List<GameObject> levels = new List<GameObject>();
			for (int i = 0; i < 3; i++)
			{
				GameObject level = Button(difficulty, attack, "OnDifficultyLevelChecked");
				level.name = "DifficultyLevel_" + i;
				level.AddComponent<UICheckbox>();
				Label(level, "Label");
				levels.Add(level);
			}
			attack.DifficultyLevel = levels.ToArray();
			attack.DifficultyTitel = Label(difficulty, "DifficultyTitel");
			attack.DifficultyEnterBtn = Button(difficulty, attack, "OnEnterSmallMap");
			attack.DifficultyGetRewardBtn = Button(difficulty, attack, "OnDifficultyGetReward");
			Button(difficulty, attack, "OnSelectDificultyBack");
			List<UISprite> rewardSprites = new List<UISprite>();
			List<UILabel> rewardLabels = new List<UILabel>();
			for (int i = 0; i < 4; i++)
			{
				rewardSprites.Add(Script<UISprite>(difficulty, "RewardSprite_" + i));
				rewardLabels.Add(Label(difficulty, "RewardLabel_" + i));
			}
			attack.RewardSprite = rewardSprites.ToArray();
			attack.RewardLabel = rewardLabels.ToArray();

			// The stages of a difficulty, five to a map, and the fight button under the chosen one.
			attack.SelectSmallMapPanel = Child(root, "SelectSmallMapPanel");
			GameObject small = Child(attack.SelectSmallMapPanel, "SmallMap_1");
			for (int i = 0; i < 5; i++)
			{
				GameObject stage = Button(small, attack, "OnBattleButton");
				stage.name = "ButtonBattle_" + i;
				Label(stage, "LabelName");
				Child(stage, "SpriteLock");
				Child(stage, "SpriteLight");
				GameObject stars = Child(stage, "Star");
				for (int j = 0; j < 3; j++) Script<UISprite>(stars, "star_" + j);
			}
			attack.FightBtn = Button(attack.SelectSmallMapPanel, attack, "OnBattleFight");
			Label(attack.FightBtn, "LabelEnergy");
			attack.SmallBattleReward_1 = Label(attack.SelectSmallMapPanel, "SmallBattleReward_1");
			attack.SmallBattleReward_2 = Label(attack.SelectSmallMapPanel, "SmallBattleReward_2");
			attack.SmallBattleReward_3 = Label(attack.SelectSmallMapPanel, "SmallBattleReward_3");

			attack.NoEnergyPanel = Child(root, "NoEnergyPanel");
			attack.NoEnergyTips = Label(attack.NoEnergyPanel, "NoEnergyTips");
			Button(attack.NoEnergyPanel, attack, "OnNoEnergyOK");
			Button(attack.NoEnergyPanel, attack, "OnNoEnergyCancel");
			attack.HasHeroDiePanel = Child(root, "HasHeroDiePanel");
			attack.ReviverPrice = Label(attack.HasHeroDiePanel, "ReviverPrice");
			Button(attack.HasHeroDiePanel, attack, "OnHasHeroBackOK");
			Button(attack.HasHeroDiePanel, attack, "OnHasHeroBackCancel");
			Button(attack.HasHeroDiePanel, attack, "OnHasHeroBackCloseClick");
			return attack;
		}

		/// <summary>A row of the attack log (the prefab EmallPanel copies): who attacked, what they took and with
		/// what, and its buttons.</summary>
		static void AttackRow(GameObject go)
		{
			Item_Emall row = go.GetComponent<Item_Emall>();
			row.label_Name = Part<UILabel>(go, "label_Name");
			row.label_Level = Part<UILabel>(go, "label_Level");
			row.label_Golds = Part<UILabel>(go, "label_Golds");
			row.label_Elixirs = Part<UILabel>(go, "label_Elixirs");
			row.label_Time = Part<UILabel>(go, "label_Time");
			row.label_Trophys = Part<UILabel>(go, "label_Trophys");
			row.label_Result = Part<UILabel>(go, "label_Result");
			row.allStars = new UISprite[] { Part<UISprite>(go, "star_0"), Part<UISprite>(go, "star_1"), Part<UISprite>(go, "star_2") };
			List<Item_Emall_Soldier> troops = new List<Item_Emall_Soldier>();
			for (int i = 0; i < 11; i++)
			{
				Item_Emall_Soldier troop = Part<Item_Emall_Soldier>(go, "soldier_" + i);
				troop.background = Part<UISprite>(troop.gameObject, "background");
				troop.icon = Part<UISprite>(troop.gameObject, "icon");
				troop.label_Level = Part<UILabel>(troop.gameObject, "label_Level");
				troop.label_Count = Part<UILabel>(troop.gameObject, "label_Count");
				troops.Add(troop);
			}
			row.allItemSoldiersList = troops.ToArray();
			foreach (string handler in new[] { "Button_Replay", "Button_Reveng", "Button_Self" })
			{
				UIButtonMessage message = Part<UIButtonMessage>(go, handler);
				message.target = go;
				message.functionName = handler;
				message.gameObject.AddComponent<BoxCollider>();
			}
			row.button_Replay = go.transform.Find("Button_Replay").gameObject;
		}

		/// <summary>A part of a prefab: its child of that name, with a script of that type.</summary>
		static T Part<T>(GameObject prefab, string name) where T : Component
		{
			return prefab.transform.Find(name).gameObject.AddComponent<T>();
		}

		/// <summary>The troop cards a battle deals out (Idle_SoldierPools' children): a card is tapped to pick its troop.</summary>
		static void Cards(GameObject pool, int count)
		{
			for (int i = 0; i < count; i++)
			{
				Soldier_Item card = Script<Soldier_Item>(pool, "Card_" + i);
				hidden.Add(card.gameObject);
				card.gameObject.AddComponent<BoxCollider>();
				card.mIcon = Script<Icon>(card.gameObject, "mIcon");
				card.mIcon.icon = Script<UISprite>(card.mIcon.gameObject, "icon");
				card.background = Script<UISprite>(card.gameObject, "background");
				card.label_Count = Label(card.gameObject, "label_Count");
				card.label_CoolTime = Label(card.gameObject, "label_CoolTime");
				card.coolSprite = Script<UIFilledSprite>(card.gameObject, "coolSprite");
			}
		}

		/// <summary>How each soldier and hero looks (its life bar and shadow) and how far it looks for a target;
		/// the ranged ones attack from afar.</summary>
		static void SoldiersDataSet(BuildingsDataSet set)
		{
			foreach (AllSoldierNames name in Enum.GetValues(typeof(AllSoldierNames)))
			{
				SoldierData data = new SoldierData();
				data.name = name;
				Type type = Engine.FindComponentType(name.ToString());
				data.mAttackType = type != null && (typeof(RemoteSoldiers).IsAssignableFrom(type) || typeof(RemoteHero).IsAssignableFrom(type))
					? ArmyMan.AttackType.Far : ArmyMan.AttackType.Near;
				data.searchRange = 6;
				data.lifeBarSize = Vector3.one;
				data.shadowScale = Vector3.one;
				data.ImagePosArray = new SoldierImagePosData[0];
				set.allSoldierDataList.Add(data);
			}
		}

		static UISprite[] Sprites(GameObject parent, string prefix, int count)
		{
			UISprite[] sprites = new UISprite[count];
			for (int i = 0; i < count; i++) sprites[i] = Script<UISprite>(parent, prefix + i);
			return sprites;
		}
	}
}
