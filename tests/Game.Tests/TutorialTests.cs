using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>The tutorial (DotaTutorial's overlay) a new guest plays from the title to server mode, the follow-up
	/// tutorials the server's freshman value starts, and the rules they rest on.</summary>
	public class TutorialTests
	{
		static string Step(Play game) { return game.Static("Map", "M_TutorialStep").ToString(); }

		/// <summary>A new guest enters the village with the tutorial's first dialog.</summary>
		static Play NewGuest(bool online = true) { return Play.Guest(online: online, loaded: game => game.Show("dialog_0") != ""); }

		/// <summary>The intro dialogs, up to the naming dialog.</summary>
		static void Dialogs(Play game)
		{
			for (int i = 0; i < 10; i++) game.Do("wait 1", "click Button_Dialog");
			game.Do("wait 1");
		}

		/// <summary>A guest who has played the tutorial comes back to a village of a Town, the server's player as edit
		/// leaves it.</summary>
		static Play Returning(Action<JsonObject> edit)
		{
			return Play.Returning(user => {
				user["buildings"] = new JsonArray(Fixtures.Building("town", "Town_,Town", "Town_1", 46, 46,
					",\"IsConstructioning\":false,\"GoldStorage\":\"0\",\"ElixirStorage\":\"0\""));
				edit(user);
			}, game => game.Show("Town_0") != "" && (bool)game.Static("Map", "IsLoadFinishMark"), 3);
		}

		/// <summary>A stage the server has opened and the player has not fought (isFirst 0 is a first time).</summary>
		static JsonObject Stage(string id) { return new JsonObject { ["id"] = id, ["percent"] = 0, ["isFirst"] = 0 }; }

		[Fact]
		public void ANewGuestPlaysTheTutorialIntoServerModeAndComesBackToItsVillage()
		{
			string save;
			using (Play game = NewGuest())
			{
				save = game.SaveFolder;
				Assert.Equal("Yes", game.Prefs("SaveLocal"));
				Dialogs(game);
				Assert.Equal("", game.Show("Button_OK_Name"));
				game.Do("type label_InputName Bob", "click Button_OK_Name");
				Assert.Equal("Bob", game.Text("label_PlayerName"));

				// The gold mine and the cannon, each bought, placed, picked and finished.
				Assert.Equal("BuyBuilding", Step(game));
				Assert.Equal("Build a gold mine.", game.Text("label_Tips"));
				foreach (string[] b in new[] { new[] { "Resource_0", "Resource_02" }, new[] { "Defense_0", "Defense_01" } })
					game.Do("click Button_One", "click Button_Two", "click Button_Three", "wait 1", "tap " + b[0] + "/Button(Clone)/button_ok", "wait 1",
						"tap " + b[1] + "_image(Clone)/" + b[0], "wait 1", "click ButtonFinish", "wait 1");
				Assert.Equal("1250", game.Text("label_TotalGolds"));
				Assert.Equal("2350", game.Text("label_TotalElixirs"));

				// Ten soldiers trained in the barracks stand in the camp.
				game.Do("tap Army_01_image(Clone)/Army_0", "wait 1");
				Assert.Equal("TrainSoldier", Step(game));
				game.Do("click Button_ShowTrainPanel", "wait 1");
				for (int i = 0; i < 10; i++) game.Do("tap Item_Soldiers_0");
				Assert.Equal("10/10", game.Text("label_TrainSoldierCount"));
				game.Do("click Button_TrainSoldierFinish", "wait 1", "click Button_TrainSoldierClose", "wait 1");
				Assert.Equal(10, Regex.Matches(game.Do("objects Soldiers_01"), @"armyManParent/Soldiers_01\(Clone\)$", RegexOptions.Multiline).Count);

				// The tavern's hero, its house, and the hero in the line-up.
				game.Do("click Button_Tavern", "wait 1", "click Button_GetHero_Tavern", "wait 2");
				Assert.Equal("Hero 004", game.Text("ResultHeroName"));
				game.Do("click Button_CloseInfo_Tavern", "click Button_Close_Tavern", "wait 1",
					"click Button_One", "click Button_Two", "click Button_Three", "wait 1", "tap Army_2/Button(Clone)/button_ok", "wait 1");
				game.Do("click Button_ShowHeroPanel", "wait 1", "click Button_SelectHero", "click Button_HeroBattle", "wait 1");
				Assert.Contains("spriteName=\"Hero004\"", game.Show("FormHero/heroGrid/100/sprite_Photo"));
				Assert.Equal("Rest (1/1)", game.Text("FormHero/mBtnFightText"));
				game.Do("click Button_Close_Hero", "wait 1");

				// The first level, fought with the hero and the soldiers, won; its gains reach the village.
				game.Do("click Button_ShowAttackPanel", "wait 1", "click Button_Level_Big_1", "wait 1", "click Button_Level_Big_1_1", "wait 1",
					"click Button_Level_Big_1_1_1");
				Assert.True(game.WaitFor(() => game.Scene == "Battle" && game.Show("label_Tips") != ""), game.Errors);
				Assert.Equal("Attack", Step(game));
				game.Do("tap Soldier_0", "tap Point_2958", "wait 1", "tap Soldier_1", "hold Point_2958 3");
				Assert.True(game.WaitFor(() => game.Show("BattleButton_Return") != "", 120), game.Errors);
				Assert.Equal("Victory", game.Text("resultText"));
				game.Do("click BattleButton_Return");
				Assert.True(game.WaitFor(() => game.Show("Button_BattleWinTips") != ""), game.Errors);
				Assert.Equal("1850", game.Text("label_TotalGolds"));

				// The Town's upgrade, finished at once, and the end.
				game.Do("click Button_BattleWinTips", "wait 1", "tap Town_image(Clone)/Town_0", "wait 1");
				Assert.Equal("Upgrade", Step(game));
				game.Do("click Button_TownUpgrade", "wait 1", "click Button_OK_TownUpgrade", "wait 1", "click Button_FinishNow_TownUpgrade", "wait 2");
				Assert.Equal("None", Step(game));
				Assert.Equal("850", game.Text("label_TotalGolds"));
				game.Do("click Button_Dialog_End");
				Assert.True(game.WaitFor(() => game.Show("loading") == "" && game.Show("background_Gray") == ""), game.Errors);
				Assert.Equal("No", game.Prefs("SaveLocal"));
				string village = game.User().ToJsonString();
				foreach (string flag in new[] { "Town_2", "Resource_02_1", "Defense_01_1", "Army_01_1", "Army_03_1", "Army_04_1", "Hinder_" })
					Assert.Contains("\"flag\":\"" + flag, village);
				Assert.True(game.Errors == "", game.Errors);
			}

			// The next start: the village the server keeps, without the tutorial.
			using (Play game = Play.Guest(save))
			{
				Assert.True(game.WaitFor(() => game.Show("Defense_01_image(Clone)/Defense_0") != ""), game.Errors);
				Assert.Equal("Bob", game.Text("label_PlayerName"));
				Assert.NotEqual("", game.Show("Resource_02_image(Clone)/Resource_0"));
				game.Do("wait 3");
				Assert.Equal("", game.Show("dialog_0"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ALocalGuestsTutorialWaitsForATypedNameAndForTheBuildingItNames()
		{
			using (Play game = NewGuest(online: false))
			{
				Assert.Equal("Yes", game.Prefs("SaveLocal"));
				Dialogs(game);
				// The naming dialog stays until a name is confirmed; an empty input or its caret alone is no name.
				game.Do("click Button_Dialog", "type label_InputName |", "wait 1");
				Assert.NotEqual("", game.Show("dialog_10"));
				Assert.Equal("", game.Show("Button_OK_Name"));
				game.Do("type label_InputName \" Ann \"", "click Button_OK_Name");
				Assert.Equal("Ann", (string)game.Static("Map", "PlayerName"));

				// The gold mine placed, time stands still until it is picked: the Town does not answer meanwhile.
				game.Do("click Button_One", "click Button_Two", "click Button_Three", "wait 1", "tap Resource_0/Button(Clone)/button_ok", "wait 1");
				Assert.Equal(0f, (float)game.Static("UnityEngine.Time", "timeScale"));
				game.Do("tap Town_image(Clone)/Town_0", "wait 1");
				Assert.Equal("", game.Show("ButtonFinish"));
				Assert.Equal(0f, (float)game.Static("UnityEngine.Time", "timeScale"));
				game.Do("tap Resource_02_image(Clone)/Resource_0", "wait 1");
				Assert.Equal(1f, (float)game.Static("UnityEngine.Time", "timeScale"));
				Assert.NotEqual("", game.Show("ButtonFinish"));
				// Not pressed, the finish comes by itself and the next building is asked for.
				game.Do("wait 4");
				Assert.Equal("", game.Show("ButtonFinish"));
				Assert.Equal("Build a cannon to guard the village.", game.Text("label_Tips"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheEndUploadsEveryBuildingAndObstacleWithTheNameAndLaterBuildingsGoToTheServer()
		{
			using (Play game = NewGuest())
			{
				Dialogs(game);
				game.Do("type label_InputName Cy", "click Button_OK_Name");
				string local = File.ReadAllText(Path.Combine(game.SaveFolder, "Map.txt"));
				object managers = game.Static("Managers", "self");
				managers.GetType().GetMethod("TutorialFinish").Invoke(managers, null);
				Assert.True(game.WaitFor(() => game.User()["nickname"].ToString() == "Cy"), game.Errors);
				game.Do("wait 2");
				Assert.Equal("No", game.Prefs("SaveLocal"));
				JsonObject user = game.User();
				Assert.Equal("Cy", (string)user["nickname"]);
				Assert.Equal(3, (int)user["freshman"]);
				JsonArray buildings = user["buildings"].AsArray();
				// The Town, the builder's hut, the barracks and the camp, and the ten obstacles, each under a new id.
				Assert.Equal(14, buildings.Count);
				Assert.Equal(10, Regex.Matches(buildings.ToJsonString(), "\"name\":\"Stone_,Hinder_").Count);
				foreach (JsonNode b in buildings) Assert.DoesNotContain((string)b["objectId"], local);

				game.Do("click Button_Shop", "click Button_Resources", "wait 1", "tap Shop_Resource_01", "tap Resource_0/Button(Clone)/button_ok", "wait 1");
				Assert.Contains("Resource_,Resource_01", game.User().ToJsonString());
				Assert.DoesNotContain("Resource_01", File.ReadAllText(Path.Combine(game.SaveFolder, "Map.txt")));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Theory]
		[InlineData(1, "Level_Big_1_1_4")]
		[InlineData(0, "Level_Big_1_1_4")]
		[InlineData(3, "Level_Big_2_1_1")]
		[InlineData(5, "Level_Big_1_1_4")]
		public void TheServersFreshmanStartsTheTutorialAgainOrAFollowUpOnlyWithItsOwnStageOpen(int freshman, string stage)
		{
			using (Play game = Returning(u => {
				u["freshman"] = freshman;
				u["smallLevels"].AsArray().Add(Stage(stage));
			}))
			{
				Assert.Equal(freshman == 1 ? "Yes" : "No", game.Prefs("SaveLocal"));
				Assert.Equal(freshman, (int)game.Static("Map", "TutorialState"));
				Assert.Equal(freshman == 1, game.Show("dialog_0") != "");
				Assert.Equal("", game.Show("Button_Open_Equip"));
				Assert.Equal("", game.Show("Button_BattleMenu"));
			}
		}

		[Fact]
		public void TheEquipmentTutorialPutsThePieceOnTheHeroAndMovesFreshmanOnTo5()
		{
			using (Play game = Returning(u => {
				u["freshman"] = 3;
				u["smallLevels"].AsArray().Add(Stage("Level_Big_1_1_4"));
				u["equipments"] = new JsonArray(new JsonObject { ["uid"] = "sword1", ["equipmentID"] = "Eq001", ["lv"] = 1, ["masterUID"] = "" });
			}))
			{
				Assert.Equal("Chief, put equipment on your hero.", game.Text("label_Tips"));
				game.Do("click Button_Open_Equip", "wait 1", "click Button_Click_Equip", "wait 1", "click Button_Select_Equip", "wait 1",
					"click Button_Close_Equip", "wait 1", "click Button_EquipDialog", "wait 1");
				JsonObject user = game.User();
				Assert.Equal((string)user["heroes"][0]["uid"], (string)user["equipments"][0]["masterUID"]);
				Assert.Equal(5, (int)user["freshman"]);
				Assert.Equal("", game.Show("dontTouch_Dialog"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheLevelAwardTutorialTakesTheMapsAwardAndEndsTheTutorials()
		{
			using (Play game = Returning(u => {
				u["freshman"] = 5;
				u["smallLevels"].AsArray().Add(Stage("Level_Big_2_1_1"));
				u["bigLevels"][0]["openLevelId"] = "Level_Big_1_1_5";
				u["smallLevels"].AsArray().Add(new JsonObject { ["id"] = "Level_Big_1_1_5", ["percent"] = 100, ["isFirst"] = 1 });
			}))
			{
				Assert.Equal("Collect the level's award.", game.Text("label_Tips"));
				game.Do("click Button_BattleMenu", "wait 1", "click Button_Level_Big_1_Award", "wait 1", "click Button_GetAward", "wait 1",
					"click Button_Close_Award", "wait 1", "click Button_AwardDialog", "wait 1");
				Assert.Equal("2000", game.Text("label_TotalGolds"));
				JsonObject user = game.User();
				Assert.Equal(1, (int)user["bigLevels"][0]["award"]);
				Assert.Equal(0, (int)user["freshman"]);
				Assert.Equal("", game.Show("dontTouch_Dialog"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}
	}
}
