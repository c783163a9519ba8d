/*
 * Builds a returning guest's village with four army buildings through ArmyVillage and drives
 * training, soldier info and research with taps, clicks and waits. It checks labels, counts of
 * soldier objects and the stored player that game.User() reads back. Start lets a test edit the
 * stored JSON player before the load and waits until Loaded sees the player name and the barracks.
 * Restart disposes the game and starts a guest on the same save, so what is checked after it comes
 * only from what was stored. Tests that restart keep the game in a variable and dispose it in
 * finally, because Restart replaces the instance.
 */
using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A returning guest (the tutorial done) whose village the server keeps with a barracks
	/// (Army_01, the village's Army_0), a laboratory (Army_02, Army_1), an army camp (Army_03, Army_2) and a
	/// hero house (Army_04, Army_3); edit changes the stored player before the game starts.</summary>
	internal static class ArmyVillage
	{
		public const string Barracks = "Managers/buildingParent/Army_0/Army_01_image(Clone)/Army_0";
		public const string Laboratory = "Managers/buildingParent/Army_1/Army_02_image(Clone)/Army_1";

		public static Play Start(Action<JsonObject> edit = null)
		{
			// Building i gets the id army0(i+1), the type "Army_," plus its kind, the level name
			// kind+"_1" and a cell from places. For i = 2 that is army03, "Army_,Army_03" and
			// "Army_03_1" at 56,48. Every building but the hero house also gets IsConstructioning
			// false.
			return Play.Returning(user => {
				string[] kinds = { "Army_01", "Army_02", "Army_03", "Army_04" };
				int[,] places = { { 40, 48 }, { 40, 40 }, { 56, 48 }, { 56, 40 } };
				JsonArray buildings = new JsonArray();
				for (int i = 0; i < kinds.Length; i++)
					buildings.Add(Fixtures.Building("army0" + (i + 1), "Army_," + kinds[i], kinds[i] + "_1", places[i, 0], places[i, 1],
						kinds[i] == "Army_04" ? "" : ",\"IsConstructioning\":false"));
				user["buildings"] = buildings;
				// The edit runs after the buildings are set, so it can replace them or add fields
				// such as soldiers and trainQueues.
				if (edit != null) edit(user);
			}, Loaded, 2);
		}

		/// <summary>The game started again on the same save: the guest comes back to the village.</summary>
		public static Play Restart(Play game)
		{
			// The old game is disposed before the new one opens the same save folder; callers must
			// use the returned Play from then on.
			game.Dispose();
			return Play.Guest(game.SaveFolder, loaded: Loaded, wait: 2);
		}

		/// <summary>
		/// Both must hold: the player name label contains "Chief" and the barracks object is shown.
		/// </summary>
		static bool Loaded(Play game) { return game.Show("label_PlayerName").Contains("Chief") && game.Show(Barracks) != ""; }

		/// <summary>How many of the active objects have this name.</summary>
		public static int Count(Play game, string name)
		{
			int count = 0;
			// The objects command lists one path per line; a line counts only if its path ends in
			// "/" plus the name, so "xSoldiers_01(Clone)" is not counted as "Soldiers_01(Clone)".
			foreach (string line in game.Do("objects " + name).Split('\n'))
				if (line.Trim().EndsWith("/" + name)) count++;
			return count;
		}
	}

	/// <summary>The army's jobs in the village: training soldiers, their info, research.</summary>
	public class ArmyTests
	{
		[Fact]
		public void TrainedSoldiersCostElixirTrainInTurnAndLiveInTheCampAfterARestart()
		{
			Play game = ArmyVillage.Start();
			try
			{
				game.Do("tap " + ArmyVillage.Barracks, "tap ToolsManagers/Train_Troops", "wait 1");
				Assert.Contains("text=\"2500\"", game.Show("label_TotalElixirs"));
				// Two Soldiers_0 and one Soldiers_1 take 100 of the 2500 elixir, 25 + 25 + 50, and
				// 3 of 20 spaces.
				game.Do("tap Item_Soldiers_0", "tap Item_Soldiers_0", "tap Item_Soldiers_1");
				Assert.Contains("text=\"2400\"", game.Show("label_TotalElixirs"));
				Assert.Contains("text=\"<3/20>\"", game.Show("label_TrainTotalSpace"));
				// Soldiers train one at a time, about ten seconds each: one is out after 11
				// seconds and all three after 33.
				game.Do("wait 11");
				Assert.Contains("text=\"<2/20>\"", game.Show("label_TrainTotalSpace"));
				Assert.Equal(1, ArmyVillage.Count(game, "Soldiers_01(Clone)"));
				game.Do("wait 22");
				Assert.Contains("text=\"<0/20>\"", game.Show("label_TrainTotalSpace"));
				Assert.Equal(2, ArmyVillage.Count(game, "Soldiers_01(Clone)"));
				Assert.Equal(1, ArmyVillage.Count(game, "Soldiers_02(Clone)"));
				game.Do("wait 3");
				// The camp (army03) stores one entry per kind: enumId 0 with amount 2 and the
				// other with amount 1.
				JsonArray soldiers = game.User()["soldiers"].AsArray();
				Assert.Equal(2, soldiers.Count);
				foreach (JsonNode kind in soldiers)
				{
					Assert.Equal("army03", (string)kind["armyObjectId"]);
					Assert.Equal((int)kind["enumId"] == 0 ? 2 : 1, (int)kind["amount"]);
				}
				Assert.Equal(2400, (int)game.User()["elixir"]);

				game = ArmyVillage.Restart(game);
				Assert.Equal(2, ArmyVillage.Count(game, "Soldiers_01(Clone)"));
				Assert.Equal(1, ArmyVillage.Count(game, "Soldiers_02(Clone)"));
				Assert.Contains("text=\"2400\"", game.Show("label_TotalElixirs"));
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void QueuedSoldiersAreRefundedFinishedWithGemsAndRefusedWithoutElixirOrRoom()
		{
			Play game = ArmyVillage.Start();
			try
			{
				game.Do("tap " + ArmyVillage.Barracks, "tap ToolsManagers/Train_Troops", "wait 1");
				// Four of the 5-space soldier fill the queue (and, once trained, the camp).
				game.Do("tap Item_Soldiers_4", "tap Item_Soldiers_4", "tap Item_Soldiers_4", "tap Item_Soldiers_4", "tap Item_Soldiers_0");
				Assert.Contains("text=\"<20/20>\"", game.Show("label_TrainTotalSpace"));
				Assert.Contains("text=\"500\"", game.Show("label_TotalElixirs"));
				// Deleting one refunds its 500 (1000) and frees 5 spaces. Adding it back and
				// finishing with gems costs one gem and trains all four at once.
				game.Do("tap Button_Delete_4");
				Assert.Contains("text=\"<15/20>\"", game.Show("label_TrainTotalSpace"));
				Assert.Contains("text=\"1000\"", game.Show("label_TotalElixirs"));
				game.Do("tap Item_Soldiers_4", "click Button_Finish", "wait 2");
				Assert.Contains("text=\"499\"", game.Show("label_TotalGems"));
				Assert.Contains("text=\"<0/20>\"", game.Show("label_TrainTotalSpace"));
				Assert.Equal(4, ArmyVillage.Count(game, "Soldiers_05(Clone)"));

				// The camp is full: the next soldier trains, then waits (Button_Stop gives its elixir back).
				game.Do("tap Item_Soldiers_0", "wait 11");
				Assert.Contains("text=\"475\"", game.Show("label_TotalElixirs"));
				game.Do("tap Button_Stop");
				Assert.Contains("text=\"500\"", game.Show("label_TotalElixirs"));
				Assert.Contains("text=\"<0/20>\"", game.Show("label_TrainTotalSpace"));

				// Holding an item trains one after a second, then one more every fifth of a second.
				game.Do("hold Item_Soldiers_0 2");
				string space = game.Show("label_TrainTotalSpace");
				space = space.Substring(space.IndexOf("<") + 1);
				int held = int.Parse(space.Substring(0, space.IndexOf("/")));
				Assert.InRange(held, 5, 8);
				Assert.Contains("text=\"" + (500 - 25 * held) + "\"", game.Show("label_TotalElixirs"));
				game.Do("tap Item_Soldiers_4");
				Assert.Contains("text=\"" + (500 - 25 * held) + "\"", game.Show("label_TotalElixirs"));
				Assert.Contains("text=\"Not enough elixir\"", game.Show("label_Broadcast(Clone)"));
				// Each later refusal shows as well, once the last has faded.
				for (int i = 0; i < 2; i++)
				{
					// The wait 3 lets the last "Not enough elixir" broadcast fade before the next
					// tap.
					game.Do("wait 3", "tap Item_Soldiers_4");
					Assert.Contains("text=\"Not enough elixir\"", game.Show("label_Broadcast(Clone)"));
				}
				game.Do("wait 3");
				JsonObject user = game.User();
				Assert.Equal(500 - 25 * held, (int)user["elixir"]);
				Assert.Equal(499, (int)user["gems"]);
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void ASoldiersInfoShowsItsFigures()
		{
			using (Play game = ArmyVillage.Start())
			{
				// Button_Info_1 opens the second item's info: Soldier 02 at 60 life, 12 damage, 50
				// elixir and 10 seconds; back hides the panel.
				game.Do("tap " + ArmyVillage.Barracks, "tap ToolsManagers/Train_Troops", "wait 1", "click Button_Info_1");
				Assert.Contains("text=\"Soldier 02\"", game.Show("SoldiersInfo/label_Title"));
				Assert.Contains("text=\"60\"", game.Show("SoldiersInfo/label_Life"));
				Assert.Contains("text=\"12\"", game.Show("SoldiersInfo/label_Damage"));
				Assert.Contains("text=\"50\"", game.Show("SoldiersInfo/label_Cost"));
				Assert.Contains("text=\"10s\"", game.Show("SoldiersInfo/label_TrainTimes"));
				game.Do("click BackSoldiersInfoPanel");
				Assert.Equal("", game.Show("SoldiersInfo"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ResearchTakesElixirAndRaisesASoldiersLevelWhenItsTimeIsUpOrWithGems()
		{
			Play game = ArmyVillage.Start();
			try
			{
				// Researching SoldierItem_0 costs 500 elixir (2500 to 2000) and takes a minute, so
				// after 61 seconds it reads lv.2.
				game.Do("tap " + ArmyVillage.Laboratory, "tap ToolsManagers/Research", "wait 1", "click SoldierItem_0");
				Assert.Contains("text=\"500\"", game.Show("mTotalCost"));
				game.Do("click OnBtnDoneClick", "wait 1");
				Assert.Contains("text=\"2000\"", game.Show("label_TotalElixirs"));
				// The label is refreshed every tenth frame: it shows the minute or its last seconds.
				Assert.Matches("text=\"Researching: (1m|59s) left\"", game.Show("mTimeText"));
				Assert.NotEqual("", game.Show("Army_1/ResearchBar(Clone)"));
				game.Do("wait 61");
				Assert.Contains("text=\"lv.2\"", game.Show("SoldierItem_0/mLevelText"));

				// The second research is paid with elixir (2000 to 1500) and finished at once for
				// one gem.
				game.Do("click SoldierItem_1", "click OnBtnDoneClick", "wait 2", "click OnCompletedImmediately", "click BtnOKClick", "wait 1");
				Assert.Contains("text=\"1500\"", game.Show("label_TotalElixirs"));
				Assert.Contains("text=\"499\"", game.Show("label_TotalGems"));
				Assert.Contains("text=\"lv.2\"", game.Show("SoldierItem_1/mLevelText"));

				game = ArmyVillage.Restart(game);
				game.Do("tap " + ArmyVillage.Barracks, "tap ToolsManagers/Train_Troops", "wait 1");
				// The levels survive the restart: items 0 and 1 are Lv.2 and item 2 is still Lv.1.
				// Item_Soldiers_0's price has risen to 50, from the 25 it cost at level 1.
				Assert.Contains("text=\"Lv.2\"", game.Show("Item_Soldiers_0/label_SoldierLevel"));
				Assert.Contains("text=\"Lv.2\"", game.Show("Item_Soldiers_1/label_SoldierLevel"));
				Assert.Contains("text=\"Lv.1\"", game.Show("Item_Soldiers_2/label_SoldierLevel"));
				Assert.Contains("text=\"50\"", game.Show("Item_Soldiers_0/label_Price"));
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void AQueueFinishesAtLoadWhatItsTimeAllowedAndWaitsWhenTheCampIsFull()
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			// Three 10-second soldiers with 25 seconds trained: two are done, the third has 5 left.
			Play game = ArmyVillage.Start(user => user["trainQueues"] = new JsonArray(new JsonObject {
				["flag"] = "army01", ["queueOperator"] = "Y", ["data"] = "[{\"type\":0,\"count\":3}]", ["finishOperator"] = "N",
				["finishData"] = "null", ["pausedSeconds"] = 25, ["recordTime"] = now, ["paused"] = true }));
			try
			{
				// Two soldiers are already in the camp at load, one of 20 spaces is still queued,
				// and it comes out within the next 5 seconds.
				Assert.Equal(2, ArmyVillage.Count(game, "Soldiers_01(Clone)"));
				game.Do("tap " + ArmyVillage.Barracks, "tap ToolsManagers/Train_Troops", "wait 1");
				Assert.Contains("text=\"<1/20>\"", game.Show("label_TrainTotalSpace"));
				game.Do("wait 5");
				Assert.Equal(3, ArmyVillage.Count(game, "Soldiers_01(Clone)"));
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }

			// A full camp (20 of 20) and a trained soldier waiting for room: it stays in the queue, stopped.
			game = ArmyVillage.Start(user => {
				// Twenty Soldiers_01 fill the camp, and the finished type-1 soldier in finishData
				// has no room: no Soldiers_02 appears, it holds 1 of 20 spaces and Button_Stop is
				// shown.
				user["soldiers"] = new JsonArray(new JsonObject { ["armyObjectId"] = "army03", ["enumId"] = 0, ["amount"] = 20 });
				user["trainQueues"] = new JsonArray(new JsonObject {
					["flag"] = "army01", ["queueOperator"] = "N", ["data"] = "null", ["finishOperator"] = "Y",
					["finishData"] = "[{\"type\":1}]", ["pausedSeconds"] = 0, ["recordTime"] = now, ["paused"] = true });
			});
			try
			{
				Assert.Equal(20, ArmyVillage.Count(game, "Soldiers_01(Clone)"));
				Assert.Equal(0, ArmyVillage.Count(game, "Soldiers_02(Clone)"));
				game.Do("tap " + ArmyVillage.Barracks, "tap ToolsManagers/Train_Troops", "wait 1");
				Assert.Contains("text=\"<1/20>\"", game.Show("label_TrainTotalSpace"));
				Assert.NotEqual("", game.Show("Soldier_Stop/Button_Stop"));
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void ResearchLevelsComeFromTheServerAndAFinishedResearchRaisesTheSoldierByOne()
		{
			Fixtures.World();
			Map.Clear();
			// levelKey and levelValue are comma-ended lists paired by position, so "Soldiers_01,"
			// with "3," gives Soldiers_01 level 3.
			Map.InitResearchData("{\"curResearchId\":\"Soldiers_02\",\"researchTime\":0,\"levelKey\":\"Soldiers_01,\",\"levelValue\":\"3,\"}", "Battle");
			Assert.Equal(3, Map.GetSingleSoldiersLevel("Soldiers_01"));
			Assert.Equal(1, Map.GetSingleSoldiersLevel("Soldiers_02"));
			Assert.Equal("Soldiers_02", Map.CurReserachSoldierId);
			// A soldier the server listed no level for is at level 1, so its research makes it 2.
			Map.ResearchFinish();
			Assert.Equal(2, Map.GetSingleSoldiersLevel("Soldiers_02"));
			Assert.Equal("None", Map.CurReserachSoldierId);
			// Without Map.Clear in between, Soldiers_01 keeps its level 3 from the first load even
			// though both lists are empty, so finishing its research makes it 4.
			Map.InitResearchData("{\"curResearchId\":\"Soldiers_01\",\"researchTime\":0,\"levelKey\":\"\",\"levelValue\":\"\"}", "Battle");
			Map.ResearchFinish();
			Assert.Equal(4, Map.GetSingleSoldiersLevel("Soldiers_01"));
			// Map is static, so it is cleared again at the end and its levels do not carry into
			// other tests.
			Map.Clear();
		}
	}
}
