using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>The tutorial's overlay (DotaTutorial), which goes on from the title into the village with a new
	/// player: the intro dialogs and the name, the buttons each step shows over the village (a click on one does
	/// what the step asks: opens the shop, picks the building, trains, recruits, attacks, upgrades the Town), its
	/// tips, finger and covers, and the end dialog; then the follow-up tutorials' buttons (equipment, the level award).</summary>
	public static partial class Scenes
	{
		static void Tutorial(GameObject root)
		{
			DotaTutorial tutorial = Script<DotaTutorial>(root, "DotaTutorial");
			GameObject go = tutorial.gameObject;
			// The barracks and the camp the tutorial starts the village with (obstacles are added by Init).
			tutorial.initBuildingList = new List<AllBuildingName> { AllBuildingName.Army_01, AllBuildingName.Army_03 };
			// The buildings the player buys, each with its tip: a gold mine and a cannon.
			tutorial.buyBuildingTypeList = new List<TutorialBuildingData> {
				Bought(AllBuildingName.Resource_02, TutorialDialogId.Dialog_11),
				Bought(AllBuildingName.Defense_01, TutorialDialogId.Dialog_12) };
			// The troops the finger points at in the first level: the hero, then the soldiers trained.
			tutorial.attackSoldierNameList = new List<AllSoldierNames> { AllSoldierNames.Hero004, AllSoldierNames.Soldiers_01 };

			tutorial.background_Black = Child(go, "background_Black", false);
			tutorial.background_Gray = Child(go, "background_Gray", false);
			tutorial.dontTouch_Dialog = Child(go, "dontTouch_Dialog", false);
			tutorial.loading = Child(go, "loading", false);
			tutorial.finger = Child(go, "finger", false);
			tutorial.defaultFingerPos = Child(go, "defaultFingerPos").transform;
			tutorial.tips = Child(go, "tips", false);
			tutorial.label_Tips = Label(tutorial.tips, "label_Tips");

			// The intro dialogs 0..9, a click on the dialog button goes to the next, and the naming dialog 10.
			tutorial.dialogParnet = Child(go, "dialogParnet");
			List<GameObject> dialogs = new List<GameObject>();
			for (int i = 0; i <= 10; i++) dialogs.Add(Child(tutorial.dialogParnet, "dialog_" + i, false));
			tutorial.dialogArray = dialogs.ToArray();
			tutorial.label_InputName = Label(dialogs[10], "label_InputName");
			tutorial.button_Dialog = Step(tutorial, "Button_Dialog");
			tutorial.button_OK_Name = Button(dialogs[10], tutorial, "Button_OK_Name");

			// Buying a building: the shop, its building, buy and place it, finish it now.
			BuyBuildingInTutorial buy = Script<BuyBuildingInTutorial>(go, "BuyBuildingInTutorial");
			tutorial.tempBuyBuildingInTutorial = buy;
			buy.button_One = Hidden(Button(buy.gameObject, buy, "Button_One"));
			buy.button_Two = Hidden(Button(buy.gameObject, buy, "Button_Two"));
			buy.button_Three = Hidden(Button(buy.gameObject, buy, "Button_Three"));
			buy.buttonFinish = Hidden(Button(buy.gameObject, buy, "ButtonFinish"));

			// Training: the train panel, where its first soldier is (the player taps it ten times), the count, finish now, close.
			tutorial.button_ShowTrainPanel = Step(tutorial, "Button_ShowTrainPanel");
			tutorial.button_TrainItem = Child(go, "button_TrainItem", false);
			tutorial.label_TrainSoldierCount = Label(tutorial.button_TrainItem, "label_TrainSoldierCount");
			tutorial.button_TrainSoldierFinish = Step(tutorial, "Button_TrainSoldierFinish");
			tutorial.button_TrainSoldierClose = Step(tutorial, "Button_TrainSoldierClose");

			// The tavern's first hero, and the hero panel where it goes into the line-up.
			foreach (string step in new[] { "Button_Tavern", "Button_GetHero_Tavern", "Button_CloseInfo_Tavern", "Button_Close_Tavern",
				"Button_ShowHeroPanel", "Button_SelectHero", "Button_HeroBattle", "Button_Close_Hero" })
				Field(tutorial, step, Step(tutorial, step));

			// The first level: the attack menu, the big map, its difficulty and stage; in the battle where the troops go
			// down, the way back, and the win's tips in the village.
			foreach (string step in new[] { "Button_ShowAttackPanel", "Button_Level_Big_1", "Button_Level_Big_1_1", "Button_Level_Big_1_1_1",
				"BattleButton_Return", "Button_BattleWinTips" })
				Field(tutorial, step, Step(tutorial, step));
			tutorial.setSoldierPos = Child(go, "setSoldierPos");
			tutorial.battleWinFingerPos = Child(go, "battleWinFingerPos");

			// Upgrading the Town, and the end.
			foreach (string step in new[] { "Button_TownUpgrade", "Button_OK_TownUpgrade", "Button_FinishNow_TownUpgrade" })
				Field(tutorial, step, Step(tutorial, step));
			tutorial.dialogEnd = Child(go, "dialogEnd", false);
			tutorial.button_Dialog_End = Step(tutorial, "Button_Dialog_End");

			// The follow-up tutorials: a piece of equipment on the hero, and a level's award.
			foreach (string step in new[] { "Button_Open_Equip", "Button_Click_Equip", "Button_Select_Equip", "Button_Close_Equip", "Button_EquipDialog",
				"Button_BattleMenu", "Button_Level_Big_1_Award", "Button_GetAward", "Button_Close_Award", "Button_AwardDialog" })
				Field(tutorial, step, Step(tutorial, step));
		}

		static TutorialBuildingData Bought(AllBuildingName name, TutorialDialogId dialog)
		{
			TutorialBuildingData data = new TutorialBuildingData();
			data.name = name;
			data.dialogId = dialog;
			return data;
		}

		static GameObject Hidden(GameObject go)
		{
			hidden.Add(go);
			return go;
		}

		/// <summary>A step's button over the village, hidden until the step shows it.</summary>
		static GameObject Step(DotaTutorial tutorial, string handler)
		{
			return Hidden(Button(tutorial.gameObject, tutorial, handler));
		}

		/// <summary>The tutorial's field for a step's button: button_X for the handler Button_X.</summary>
		static void Field(DotaTutorial tutorial, string handler, GameObject button)
		{
			string name = char.ToLower(handler[0]) + handler.Substring(1);
			typeof(DotaTutorial).GetField(name).SetValue(tutorial, button);
		}
	}
}
