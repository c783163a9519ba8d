using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>The village's army: the panels the building tools open (train troops, soldier info,
	/// research, the gem tips, a hero's quick revive), and the tool buttons of the army buildings.</summary>
	public static partial class Scenes
	{
		/// <summary>Prefab inspector values: the tool buttons of the barracks (Army_01), the laboratory
		/// (Army_02) and the army camp (Army_03), before and while they are built or upgraded; each hero
		/// standing by its hero house is a collider tagged hero, which a tap selects.</summary>
		static void ArmyPrefabs()
		{
			Engine.Prefabs["Army_01"] = delegate(GameObject go) { Tools(go.GetComponent<Army_01>(), ButtonName.Info, ButtonName.Upgrade, ButtonName.Train_Troops); };
			Engine.Prefabs["Army_02"] = delegate(GameObject go) { Tools(go.GetComponent<Army_02>(), ButtonName.Info, ButtonName.Upgrade, ButtonName.Research); };
			Engine.Prefabs["Army_03"] = delegate(GameObject go) { Tools(go.GetComponent<Army_03>(), ButtonName.Info, ButtonName.Upgrade); };
			for (AllSoldierNames hero = AllSoldierNames.Hero001; hero <= AllSoldierNames.Hero024; hero++)
				Engine.Prefabs[hero.ToString()] = delegate(GameObject go) {
					go.tag = "hero";
					go.AddComponent<BoxCollider>();
				};
		}

		static void Tools(Building building, params ButtonName[] buttons)
		{
			building.btnTypeList = new List<ButtonName>(buttons);
			building.btnTypeList_afterUpgrade = new List<ButtonName> { ButtonName.Info, ButtonName.Cancel, ButtonName.Finish_Now };
		}

		/// <summary>The messages that rise and fade over the village (a refusal, a reward): BroadcastText
		/// shows each on a label from the scene's Idle_Label pool, or a new one from its label prefab,
		/// which goes back to the pool when its fade ends.</summary>
		static void Broadcasts(GameObject ui)
		{
			BroadcastText broadcast = ui.transform.Find("BroadcastText").GetComponent<BroadcastText>();
			broadcast.labelsParent = ui.transform.Find("Idle_Label");
			broadcast.originScale = Vector3.one;
			GameObject label = (GameObject)Resources.Load("ObjectPools/UI/label_Broadcast");
			if (label.GetComponents<Label_Broadcast>().Length == 0)
			{
				label.AddComponent<UILabel>();
				label.AddComponent<TweenColorEx>().duration = 2f;
				UIButtonTween tween = label.AddComponent<UIButtonTween>();
				tween.resetOnPlay = true;
				tween.eventReceiver = label;
				tween.callWhenFinished = "Recycle";
				label.AddComponent<Label_Broadcast>();
			}
			broadcast.label_Broadcast = label;
		}

		/// <summary>The panels ToolsManagers opens for the army; the scene's ItemManagers, ResearchUI and
		/// SoldiersInfo go into theirs.</summary>
		static void Army(GameObject ui, Managers managers, ToolsManagers tools)
		{
			Broadcasts(ui);
			CommonNotice notice = ui.transform.Find("CommonNotice").GetComponent<CommonNotice>();
			notice.mLblTitle = Label(notice.gameObject, "mLblTitle");
			notice.mLblText = Label(notice.gameObject, "mLblText");
			Button(notice.gameObject, notice, "BtnOKClick");
			Button(notice.gameObject, notice, "Close");
			// Where trained soldiers walk (TrainQueue and the camps find it by its tag).
			if (managers.armyManParent == null)
			{
				managers.armyManParent = Child(managers.gameObject, "armyManParent").transform;
				managers.armyManParent.tag = "ArmyManParent";
			}
			tools.background = Child(tools.gameObject, "background", false);
			TrainPanel(ui, tools);
			SoldierInfoPanel(ui, tools);
			ResearchPanel(ui, tools);

			tools.tween_diamondTipPanel = Panel(tools.gameObject, "diamondTipPanel", tools);
			GameObject tip = tools.tween_diamondTipPanel.gameObject;
			tools.label_Title_DiamondTip = Label(tip, "label_Title_DiamondTip");
			tools.label_Text_DiamondTip = Label(tip, "label_Text_DiamondTip");
			tools.label_NeedGems = Label(tip, "label_NeedGems");
			Button(tip, tools, "Button_BuyGems");
			Button(tip, tools, "HidePanel");
			hidden.Add(tip);
			tools.tween_diamondTipPanel2 = Panel(tools.gameObject, "diamondTipPanel2", tools);
			Button(tools.tween_diamondTipPanel2.gameObject, tools, "Button_EnterShop");
			Button(tools.tween_diamondTipPanel2.gameObject, tools, "HidePanel");
			hidden.Add(tools.tween_diamondTipPanel2.gameObject);

			tools.tween_HeroRecoverPanel = Panel(tools.gameObject, "heroRecoverPanel", tools);
			GameObject recover = tools.tween_HeroRecoverPanel.gameObject;
			tools.label_Text_HeroRecover = Label(recover, "label_Text_HeroRecover");
			tools.label_Cost_HeroRecover = Label(recover, "label_Cost_HeroRecover");
			Button(recover, tools, "Button_BuyGems_HeroRecover");
			Button(recover, tools, "HidePanel");
			hidden.Add(recover);
		}

		/// <summary>A panel ToolsManagers shows and hides with its button tween: it grows in, shrinks
		/// away and then tells ToolsManagers (EndPlay), which switches it off.</summary>
		static UIButtonTween Panel(GameObject parent, string name, ToolsManagers tools)
		{
			return Tween(Child(parent, name), tools);
		}

		static UIButtonTween Tween(GameObject go, ToolsManagers tools)
		{
			TweenScale scale = go.AddComponent<TweenScale>();
			scale.from = Vector3.one * 0.1f;
			scale.duration = 0.2f;
			scale.enabled = false;
			UIButtonTween tween = go.AddComponent<UIButtonTween>();
			tween.tweenTarget = go;
			tween.eventReceiver = tools.gameObject;
			tween.callWhenFinished = "EndPlay";
			return tween;
		}

		/// <summary>The train panel: ItemManagers (which the panel's tween shows and hides; it is awake from
		/// the start and the village switches it off once loaded) holds an item for each soldier (tap to
		/// train one, hold to train more, its info button shows the soldier); beside it the queue (each kind
		/// with its delete button), the soldier waiting for room (its stop button), the totals, the
		/// finish-now and close buttons. The queue's buttons are touched through ItemManagers, so only while
		/// the panel is open.</summary>
		static void TrainPanel(GameObject ui, ToolsManagers tools)
		{
			ItemManagers items = ui.transform.Find("ItemManagers").GetComponent<ItemManagers>();
			items.transform.parent = tools.transform;
			tools.itemManagers = items;
			tools.tween_trainTroopsPanel = Tween(items.gameObject, tools);
			for (int i = 0; i < 6; i++)
			{
				Item_Soldiers item = Script<Item_Soldiers>(items.gameObject, "Item_Soldiers_" + i);
				item.gameObject.AddComponent<BoxCollider>();
				item.gameObject.AddComponent<UIButtonTween>().tweenTarget = item.gameObject;
				item.label_Num = Label(item.gameObject, "label_Num");
				item.label_Price = Label(item.gameObject, "label_Price");
				item.label_Level = Label(item.gameObject, "label_SoldierLevel");
				item.icon = Script<UISprite>(item.gameObject, "icon");
				item.background = Script<UISprite>(item.gameObject, "background");
				item.elixirIcon = Script<UISprite>(item.gameObject, "elixirIcon");
				item.button_Info = Child(item.gameObject, "button_Info");
				item.button_Info.AddComponent<BoxCollider>();
				item.button_Info.AddComponent<Item_Button_Info>().toolsManagers = tools;
				UIButtonMessage info = item.button_Info.AddComponent<UIButtonMessage>();
				info.target = item.button_Info;
				info.functionName = "ResquestShowInfos";
				item.button_Info_BG = Script<UISprite>(item.button_Info, "button_Info_BG");
			}

			GameObject queue = Child(tools.gameObject, "trainQueue");
			items.originParent = Child(queue, "originParent").transform;
			items.tempParent = Child(queue, "tempParent").transform;
			items.originPointTrans = Child(queue, "originPointTrans").transform;
			items.originParent_Finish_Soldier = Child(queue, "originParent_Finish_Soldier").transform;
			items.tempParent_Finish_Soldier = Child(queue, "tempParent_Finish_Soldier").transform;
			items.finish_Soldier = QueueSlot(items.originParent_Finish_Soldier.gameObject, "finish_Soldier");
			items.construction_SoldierPools = new Construction_Soldier[6];
			for (int i = 0; i < items.construction_SoldierPools.Length; i++)
				items.construction_SoldierPools[i] = QueueSlot(items.originParent.gameObject, items.defaultName);
			items.label_TotalTime = Label(queue, "label_TotalTime");
			items.label_TrainTotalSpace = Label(queue, "label_TrainTotalSpace");
			items.label_GoldPrice = Label(queue, "label_GoldPrice");
			Button(queue, tools, "Button_Finish");
			Button(queue, tools, "CloseTrainPanel");
		}

		/// <summary>A soldier kind in the train queue: its count, icon and delete button (a collider the
		/// queue renames Button_Delete_&lt;kind&gt;, or Button_Stop for the soldier waiting for room).</summary>
		static Construction_Soldier QueueSlot(GameObject parent, string name)
		{
			Construction_Soldier slot = Script<Construction_Soldier>(parent, name);
			slot.label_Name = Label(slot.gameObject, "label_Name");
			slot.label_Num = Label(slot.gameObject, "label_Num");
			slot.icon = Script<UISprite>(slot.gameObject, "icon");
			slot.button_delete = Child(slot.gameObject, "button_delete");
			slot.button_delete.AddComponent<BoxCollider>();
			hidden.Add(slot.gameObject);
			return slot;
		}

		/// <summary>The soldier's figures over the train panel; its back button returns to the train panel.</summary>
		static void SoldierInfoPanel(GameObject ui, ToolsManagers tools)
		{
			tools.tween_soldiersInfoPanel = Panel(tools.gameObject, "soldiersInfoPanel", tools);
			GameObject panel = tools.tween_soldiersInfoPanel.gameObject;
			Transform info = ui.transform.Find("SoldiersInfo");
			info.parent = panel.transform;
			GameObject back = Button(panel, tools, "BackSoldiersInfoPanel");
			hidden.Add(back);
			panel.active = false;
		}

		/// <summary>The laboratory's research panel (ResearchUI on the panel itself): six soldier items, a
		/// soldier's detail with the research button, and the research under way with its finish-now.</summary>
		static void ResearchPanel(GameObject ui, ToolsManagers tools)
		{
			ResearchUI research = ui.transform.Find("ResearchUI").GetComponent<ResearchUI>();
			research.transform.parent = tools.transform;
			GameObject panel = research.gameObject;
			tools.tween_researchPanel = Tween(panel, tools);
			research.label_buildingLevel = Label(panel, "label_buildingLevel");
			research.mMainRoot = Child(panel, "mMainRoot");
			research.mSoldierList = new SoldierItem[6];
			for (int i = 0; i < research.mSoldierList.Length; i++)
			{
				SoldierItem item = Script<SoldierItem>(research.mMainRoot, "SoldierItem_" + i);
				item.gameObject.AddComponent<BoxCollider>();
				item.mParentForm = research;
				item.mIcon = Script<UISprite>(item.gameObject, "mIcon");
				item.mLevelText = Label(item.gameObject, "mLevelText");
				item.mTips = Label(item.gameObject, "mTips");
				item.mLock = Child(item.gameObject, "mLock");
				item.mMask = Child(item.gameObject, "mMask");
				item.mCostRoot = Child(item.gameObject, "mCostRoot");
				item.mCostText = Label(item.mCostRoot, "mCostText");
				item.mCostIcon = Child(item.mCostRoot, "mCostIcon");
				research.mSoldierList[i] = item;
			}
			research.mIdleRoot = Child(research.mMainRoot, "mIdleRoot");
			research.mResearchingRoot = Child(research.mMainRoot, "mResearchingRoot");
			GameObject busy = research.mResearchingRoot;
			research.mSoldierIcon = Script<UISprite>(busy, "mSoldierIcon");
			research.mSoldierName = Label(busy, "mSoldierName");
			research.mOldLevel = Label(busy, "mOldLevel");
			research.mNewLevel = Label(busy, "mNewLevel");
			research.mTimeText = Label(busy, "mTimeText");
			research.mCostText = Label(busy, "mCostText");
			Button(busy, research, "OnCompletedImmediately");
			research.mDetailRoot = Child(panel, "mDetailRoot");
			GameObject detail = research.mDetailRoot;
			research.mSoldierNameTitle = Label(detail, "mSoldierNameTitle");
			research.mSoldierImg = Script<UISprite>(detail, "mSoldierImg");
			research.mDpsBar = Script<UISlider>(detail, "mDpsBar");
			research.mAddDpsBar = Script<UISlider>(detail, "mAddDpsBar");
			research.mAddDpsText = Label(detail, "mAddDpsText");
			research.mHpBar = Script<UISlider>(detail, "mHpBar");
			research.mAddHpBar = Script<UISlider>(detail, "mAddHpBar");
			research.mAddHpText = Label(detail, "mAddHpText");
			research.mCostBar = Script<UISlider>(detail, "mCostBar");
			research.mAddCostBar = Script<UISlider>(detail, "mAddCostBar");
			research.mAddCostText = Label(detail, "mAddCostText");
			research.mTotalTime = Label(detail, "mTotalTime");
			research.mTotalCost = Label(detail, "mTotalCost");
			GameObject done = Button(detail, research, "OnBtnDoneClick");
			research.mConfirmButton = done.AddComponent<UIImageButton>();
			research.mConfirmBtnBg = Script<UISprite>(done, "mConfirmBtnBg");
			research.mConfirmButton.target = research.mConfirmBtnBg;
			Button(detail, research, "Return");
			Button(panel, tools, "HidePanel");
			hidden.Add(panel);
		}

		// ---------------------------------------------------------------- heroes

		/// <summary>A prefab the lists copy (a placeholder asset under ObjectPools/UI) carrying the script,
		/// added once.</summary>
		static T Prefab<T>(string name) where T : Component
		{
			GameObject prefab = (GameObject)Resources.Load("ObjectPools/UI/" + name);
			T[] scripts = prefab.GetComponents<T>();
			return scripts.Length > 0 ? scripts[0] : prefab.AddComponent<T>();
		}

		/// <summary>A part of a prefab: its blank child of that name, and the child's component.</summary>
		static T Part<T>(Component prefab, string name) where T : Component
		{
			return prefab.transform.Find(name).GetComponent<T>();
		}

		/// <summary>A hero in the hero list: its frame, portrait, level, line-up mark and revive countdown.</summary>
		static GameObject HeroItem()
		{
			HeroItemScript item = Prefab<HeroItemScript>("HeroItem");
			item.gameObject.AddComponent<BoxCollider>();
			item.sprite_Bg = Part<UISprite>(item, "sprite_Bg");
			item.sprite_BgLight = item.transform.Find("sprite_BgLight").gameObject;
			item.sprite_Photo = Part<UISprite>(item, "sprite_Photo");
			item.sprite_Locked = Part<UISprite>(item, "sprite_Locked");
			item.label_Level = Part<UILabel>(item, "label_Level");
			item.label_FightSign = Part<UILabel>(item, "label_FightSign");
			item.powerBarRoot = item.transform.Find("powerBarRoot").gameObject;
			item.label_CD_Text = Part<UILabel>(item, "label_CD_Text");
			return item.gameObject;
		}

		/// <summary>A piece of equipment in a list: frame, highlight (Bg_light), icon, level and worn mark.</summary>
		static GameObject EquipmentItem()
		{
			EquipmentItemScript item = Prefab<EquipmentItemScript>("EquipmentItem");
			item.gameObject.AddComponent<BoxCollider>();
			item.sprite_Bg = Part<UISlicedSprite>(item, "sprite_Bg");
			item.sprite_BgLight = item.transform.Find("Bg_light").gameObject;
			item.sprite_Photo = Part<UISprite>(item, "sprite_Photo");
			item.sprite_Locked = Part<UISprite>(item, "sprite_Locked");
			item.label_Level = Part<UILabel>(item, "label_Level");
			item.label_FightSign = Part<UILabel>(item, "label_FightSign");
			return item.gameObject;
		}

		/// <summary>The village's hero screens: the village menu's buttons (heroes, hero book, tavern,
		/// equipment, treasure chest), the hero form with its upgrade form and food picker, the tavern,
		/// the equipment strengthening and the treasure hunt.</summary>
		static void Heroes(GameObject ui, Managers managers, MainMenu menu)
		{
			foreach (string handler in new[] { "Button_Hero", "Button_HeroBook", "Button_Recruit", "Button_Equip", "Button_TreasureHunt" })
				Button(menu.gameObject, managers, handler);
			// The tool buttons of a tapped hero: its info, and while it recovers, the gems to revive it now.
			HeroRecover recover = ui.transform.Find("HeroRecover").GetComponent<HeroRecover>();
			recover.heroBtnList = new List<ButtonName> { ButtonName.HeroInfo };
			recover.heroRecoverBtnList = new List<ButtonName> { ButtonName.HeroInfo, ButtonName.HeroRecover };
			// Where the skills of the heroes standing in the village are kept.
			Script<SkillParent>("SkillParent");
			HeroForm(ui);
			Recruit(ui.transform.Find("HeroRecreation").GetComponent<HeroRecreation>());
			Strengthen(ui.transform.Find("EquipmentStrengthen").GetComponent<EquipmentStrengthen>());
			Treasure(ui.transform.Find("TreasureHunt").GetComponent<TreasureHunt>());
		}

		/// <summary>The hero form (tagged formHero, where its items find it): the hero list (a grid of
		/// hero items), the shown hero with its equipment and skills, the equipment pages, and the
		/// buttons to line a hero up, sort the list, open the upgrade form and revive every hero.</summary>
		static void HeroForm(GameObject ui)
		{
			FormHero form = ui.transform.Find("FormHero").GetComponent<FormHero>();
			GameObject go = form.gameObject;
			go.tag = "formHero";
			form.heroGrid = Child(go, "heroGrid");
			form.heroItem = HeroItem();
			form.equipmentGrid = Child(go, "equipmentGrid");
			EquipmentPageScript page = Prefab<EquipmentPageScript>("EquipmentPage");
			page.equipmentItem = EquipmentItem();
			form.equipmentPage = page.gameObject;
			form.label_Title = Label(go, "label_Title");
			form.label_Name = Label(go, "label_Name");
			form.label_level = Label(go, "label_level");
			form.label_maxLevel = Label(go, "label_maxLevel");
			form.label_dps = Label(go, "label_dps");
			form.label_hp = Label(go, "label_hp");
			form.label_fightSign = Label(go, "label_fightSign");
			form.mBtnFightText = Label(go, "mBtnFightText");
			form.label_barVaule = Label(go, "label_barVaule");
			form.mEquipments = new EquipmentItemScript[3];
			for (int i = 0; i < 3; i++) form.mEquipments[i] = Script<EquipmentItemScript>(go, "mEquipment_" + i);
			form.subEquipmentDetailForm = Script<EquipmentDetail>(go, "subEquipmentDetailForm");
			form.mEquipmentDetailForm = form.subEquipmentDetailForm.gameObject;
			GameObject detail = form.mEquipmentDetailForm;
			detail.GetComponent<EquipmentDetail>().mHpText = Label(detail, "mHpText");
			detail.GetComponent<EquipmentDetail>().mDpsText = Label(detail, "mDpsText");
			detail.GetComponent<EquipmentDetail>().mName = Label(detail, "mName");
			detail.GetComponent<EquipmentDetail>().mMaster = Label(detail, "mMaster");
			foreach (string handler in new[] { "OnEquipBtnClick", "OnSaleBtnClick", "OnCloseClick" })
				Button(detail, form.subEquipmentDetailForm, handler);
			SkillDetail skill = Script<SkillDetail>(go, "mSkillDetailForm");
			form.mSkillDetailForm = skill.gameObject;
			form.mSkills = new SkillItemScript[4];
			for (int i = 0; i < 4; i++)
			{
				form.mSkills[i] = Script<SkillItemScript>(go, "mSkill_" + i);
				form.mSkills[i].skillDetailForm = skill;
			}
			foreach (string handler in new[] { "HeroToFight", "OnClickSortButton", "OpenUpgradeForm", "Sub_OpenHeroForm", "OnReviverAllHeroClick", "Close" })
				Button(go, form, handler);

			FormHeroUpdate upgrade = ui.transform.Find("FormHeroUpdate").GetComponent<FormHeroUpdate>();
			upgrade.transform.parent = go.transform;
			form.subUpgradeForm = upgrade;
			upgrade.mParentForm = go;
			upgrade.mStars = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				upgrade.mStars[i] = Script<UISprite>(upgrade.gameObject, "mStar_" + i).gameObject;
				upgrade.mStars[i].AddComponent<LightArrowScript>();
			}
			upgrade.labelName = Label(upgrade.gameObject, "labelName");
			upgrade.labelCurLevel = Label(upgrade.gameObject, "labelCurLevel");
			upgrade.labelBarValue = Label(upgrade.gameObject, "labelBarValue");
			upgrade.labelAddStarExp = Label(upgrade.gameObject, "labelAddStarExp");
			upgrade.mFoodList = new ChooseHeroItemScript[5];
			for (int i = 0; i < 5; i++) upgrade.mFoodList[i] = Script<ChooseHeroItemScript>(upgrade.gameObject, "FoodItem");
			Button(upgrade.gameObject, upgrade, "OnAddFoodClick");
			Button(upgrade.gameObject, upgrade, "OnEatFoodClick");
			HeroUpgradeEffect effect = Script<HeroUpgradeEffect>(go, "mEffectForm");
			form.mEffectForm = effect.gameObject;
			upgrade.upgradeEffect = effect;
			effect.form_hero = go.transform;
			effect.mGetExpText = Label(effect.gameObject, "mGetExpText");
			// The devour animation: the food heroes fly in from their ring (each landing eats them), the star
			// bar fills and each full bar lights a star; the result sets the stars and figures before and after.
			effect.mEffect = Child(effect.gameObject, "mEffect");
			effect.mStars = Sprites(effect.mEffect, "mStar_", 5);
			effect.mExpBarText = Label(effect.mEffect, "mExpBarText");
			effect.mProgressBar = Script<UISlider>(effect.mEffect, "mProgressBar");
			effect.mProgressBar.eventReceiver = effect.gameObject;
			effect.mEatHeroParent = Child(effect.mEffect, "mEatHeroParent");
			effect.mEatHeros = new Transform[5];
			Vector3[] ring = { new Vector3(0f, 180f, 0f), new Vector3(-170f, 70f, 0f), new Vector3(-120f, -140f, 0f), new Vector3(120f, -140f, 0f), new Vector3(170f, 70f, 0f) };
			for (int i = 0; i < 5; i++)
			{
				TweenPosition fly = Script<TweenPosition>(effect.mEatHeroParent, "mEatHero_" + i);
				fly.from = ring[i];
				fly.duration = 0.5f;
				fly.eventReceiver = effect.gameObject;
				fly.callWhenFinished = "OnEatHero";
				fly.enabled = false;
				Script<ChooseHeroItemScript>(fly.gameObject, "ChooseHeroItem");
				effect.mEatHeros[i] = fly.transform;
			}
			effect.mResult = Child(effect.gameObject, "mResult");
			effect.mOldStars = Sprites(effect.mResult, "mOldStar_", 5);
			effect.mNewStars = Sprites(effect.mResult, "mNewStar_", 5);
			effect.mResultBar = Script<UISlider>(effect.mResult, "mResultBar");
			effect.mResultBarText = Label(effect.mResult, "mResultBarText");
			effect.mOldDPS = Label(effect.mResult, "mOldDPS");
			effect.mOldHP = Label(effect.mResult, "mOldHP");
			effect.mNewDPS = Label(effect.mResult, "mNewDPS");
			effect.mNewHP = Label(effect.mResult, "mNewHP");
			effect.gameObject.AddComponent<BoxCollider>();
			effect.gameObject.AddComponent<TouchEffect>().mParentScript = effect;

			ChooseHero choose = ui.transform.Find("ChooseHero").GetComponent<ChooseHero>();
			upgrade.chooseHero = choose;
			choose.mParentGrid = Script<UIGrid>(choose.gameObject, "mParentGrid");
			choose.mChooseHeroPool = Script<YJ_ObjectPool>(choose.gameObject, "mChooseHeroPool");
			Script<ChooseHeroItemScript>(choose.mChooseHeroPool.gameObject, "ChooseHeroItem").gameObject.AddComponent<BoxCollider>();
			Button(choose.gameObject, choose, "OnOKClick");
			Button(choose.gameObject, choose, "OnCloseClick");
		}

		/// <summary>The tavern (tagged herorecruited): three recruit buttons with their cool-downs, the
		/// tips panel that asks to pay, the recruiting animation (its icon's scale tween ends it) and the
		/// recruited hero's figures.</summary>
		static void Recruit(HeroRecreation recreation)
		{
			GameObject go = recreation.gameObject;
			go.tag = "herorecruited";
			recreation.CountDowmLable1 = Label(go, "CountDowmLable1");
			recreation.CountDowmLable2 = Label(go, "CountDowmLable2");
			recreation.CountDowmLable3 = Label(go, "CountDowmLable3");
			recreation.RecreationBtn = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject button = Button(go, recreation, "OnHeroRecreation" + (i + 1));
				Script<UISprite>(button, "SpriteMomey");
				Label(button, "Label");
				recreation.RecreationBtn[i] = button.transform;
			}
			recreation.TipsPanel = Child(go, "TipsPanel");
			recreation.TipsLable = Label(recreation.TipsPanel, "TipsLable");
			recreation.TipOKBtn = Button(recreation.TipsPanel, recreation, "OnTipsOK").transform;
			Label(recreation.TipOKBtn.gameObject, "Label");
			Button(recreation.TipsPanel, recreation, "OnTipsCancel");
			recreation.AnimationPanel = Child(go, "AnimationPanel");
			recreation.IconScale = Script<TweenScale>(recreation.AnimationPanel, "IconScale");
			recreation.IconScale.eventReceiver = go;
			recreation.IconScale.callWhenFinished = "OnAnimationFinish";
			recreation.ResultPanel = Child(go, "ResultPanel");
			recreation.ResultHeroName = Label(recreation.ResultPanel, "ResultHeroName");
			recreation.ResultDPS = Label(recreation.ResultPanel, "ResultDPS");
			recreation.ResultHP = Label(recreation.ResultPanel, "ResultHP");
			recreation.StarLevel = new UISprite[5];
			for (int i = 0; i < 5; i++) recreation.StarLevel[i] = Script<UISprite>(recreation.ResultPanel, "Star_" + i);
			Button(recreation.ResultPanel, recreation, "OnResultClose");
			Button(recreation.ResultPanel, recreation, "OnOpenAgain");
			recreation.heroOutline = new GameObject[0];
			Button(go, recreation, "OnClose");
			hidden.Add(go);
		}

		/// <summary>The equipment strengthening (tagged equipmentstrengthenpanel): pages of the player's
		/// equipment, the chosen piece with its level and cost, one level up (coins, with a gem for a
		/// sure success) or up to the player's level with its confirm popup.</summary>
		static void Strengthen(EquipmentStrengthen strengthen)
		{
			GameObject go = strengthen.gameObject;
			go.tag = "equipmentstrengthenpanel";
			strengthen.equipmentGrid = Child(go, "equipmentGrid");
			MyEquipmentPage page = Prefab<MyEquipmentPage>("StrengthenPage");
			page.equipmentItem = EquipmentItem();
			strengthen.equipmentPage = page.gameObject;
			strengthen.mPageIcons = new UISprite[0];
			strengthen.mEquipmentShowUI = Script<EquipmentItemScript>(go, "mEquipmentShowUI").gameObject;
			strengthen.mEquipmentName = Label(go, "mEquipmentName");
			strengthen.mCurLevel = Label(go, "mCurLevel");
			strengthen.mAttribute1 = Label(go, "mAttribute1");
			strengthen.mCostCoin = Label(go, "mCostCoin");
			strengthen.mButton1 = Button(go, strengthen, "OnButton1");
			strengthen.mButton2 = Button(go, strengthen, "OnButton2");
			UICheckbox sure = Script<UICheckbox>(go, "mCheckBox");
			sure.startsChecked = false;
			strengthen.mCheckBox = sure.gameObject;
			strengthen.mPopupPanel = Child(go, "mPopupPanel");
			strengthen.mPopupTips = Label(strengthen.mPopupPanel, "mPopupTips");
			strengthen.mPopupCostCoin = Label(strengthen.mPopupPanel, "mPopupCostCoin");
			strengthen.mPopupCostGem = Label(strengthen.mPopupPanel, "mPopupCostGem");
			Button(strengthen.mPopupPanel, strengthen, "OnPopupOKButton");
			Button(strengthen.mPopupPanel, strengthen, "OnPopupCancel");
			Button(go, strengthen, "OnClose");
			hidden.Add(go);
		}

		/// <summary>The treasure hunt (tagged treasurehuntpanel): the chest button with its free
		/// cool-down, the tips panel that asks to pay, the chest's animation and the equipment found.</summary>
		static void Treasure(TreasureHunt hunt)
		{
			GameObject go = hunt.gameObject;
			go.tag = "treasurehuntpanel";
			hunt.CountDowmLable = Label(go, "CountDowmLable");
			hunt.HuntBtn = Button(go, hunt, "OnTreasureHunt").transform;
			Script<UISprite>(hunt.HuntBtn.gameObject, "SpriteMomey");
			Label(hunt.HuntBtn.gameObject, "Label");
			hunt.TipsPanel = Child(go, "TipsPanel");
			hunt.TipsLable = Label(hunt.TipsPanel, "TipsLable");
			hunt.TipOKBtn = Button(hunt.TipsPanel, hunt, "OnTipsOK").transform;
			Label(hunt.TipOKBtn.gameObject, "Label");
			Button(hunt.TipsPanel, hunt, "OnTipsCancel");
			hunt.AnimationPanel = Child(go, "AnimationPanel");
			hunt.BoxScale = Script<TweenScale>(hunt.AnimationPanel, "BoxScale");
			hunt.ResultPanel = Child(go, "ResultPanel");
			hunt.ResultName = Label(hunt.ResultPanel, "ResultName");
			hunt.ResultHP = Label(hunt.ResultPanel, "ResultHP");
			hunt.ResultDPS = Label(hunt.ResultPanel, "ResultDPS");
			hunt.StarLevel = new UISprite[0];
			Button(hunt.ResultPanel, hunt, "OnResultClose");
			Button(hunt.ResultPanel, hunt, "OnOpenAgain");
			Button(go, hunt, "OnClose");
			hidden.Add(go);
		}
	}
}
