/*
 * Tests of the village's building jobs and the rules under them. Village writes a returning
 * player's save through Play.Returning with the given buildings (by default a Town and a builder's
 * hut) and waits until Chief's name and Town_0 show. Each test then drives the game with Do, reads
 * labels with Text and Show, and checks the server's copy through User, Saved, SavedData and
 * SavedCount. The later tests skip the UI: they call game scripts through Script, Call and Member,
 * or the static WJ_Math functions. LocalVillage starts an offline guest whose village is kept in
 * Map.txt.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	/// <summary>The village's building jobs (scene MainLogic) from the start, on a returning player's village kept by
	/// the server, and the rules they rest on.</summary>
	public class BuildingTests
	{
		/// <summary>
		/// Unix seconds. Tests subtract from it to age collectTime and startTime relative to the
		/// moment the village loads.
		/// </summary>
		static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

		/// <summary>A building of the village as the server keeps it.</summary>
		static JsonObject Building(string objectId, string name, string flag, int level, int raw, int column, string extra = "")
		{
			// Passes the level and the current Unix time to Fixtures.Building after extra, so
			// every building made here carries a timestamp from when the test builds it.
			return Fixtures.Building(objectId, name, flag, raw, column, extra, level, Now());
		}

		static JsonObject Town(int level = 1)
		{
			// The flag ends in the level, so Town(2) gives flag "Town_2" with level 2. Both
			// storages in the data string start at "0".
			return Building("town", "Town_,Town", "Town_" + level, level, 46, 46, ",\"IsConstructioning\":false,\"GoldStorage\":\"0\",\"ElixirStorage\":\"0\"");
		}

		static JsonObject Hut()
		{
			// TargetId starts as the string "null". The builder test later expects it to hold
			// "town" once the hut's builder takes the Town's upgrade.
			return Building("hut", "WorkerHouse_,WorkerHouse", "WorkerHouse", 1, 46, 56, ",\"TargetId\":\"null\"");
		}

		static JsonObject Collector(int level = 1)
		{
			// The flag ends in the level, like Town's. The collector's own Storage starts at 0.
			return Building("collector", "Resource_,Resource_01", "Resource_01_" + level, level, 56, 46, ",\"IsConstructioning\":false,\"Storage\":\"0\"");
		}

		/// <summary>A guest who played before (the server's freshman is 0) comes back to the village the server keeps:
		/// the test's buildings and changes (a Town and a builder's hut unless it says otherwise), as the tutorial's
		/// upload and later play leave it.</summary>
		static Play Village(Action<JsonObject> change = null, params JsonObject[] buildings)
		{
			// The edit callback runs on the stored user before loading. The second lambda is the
			// readiness check awaited before the test body runs.
			return Play.Returning(user => {
				// An empty params array means the default Town and hut. Passing any buildings
				// replaces both, so tests that need a Town pass Town() themselves.
				user["buildings"] = new JsonArray(buildings.Length > 0 ? buildings : new[] { Town(), Hut() });
				// change runs after buildings are set, so it can adjust gold, elixir or the shield
				// without losing them.
				if (change != null) change(user);
			}, game => game.Show("label_PlayerName").Contains("Chief") && game.Show("Town_0") != "", 1);
		}

		/// <summary>The server's copy of the village's building of this objectId, or null when it has none.</summary>
		static JsonObject Saved(Play game, string objectId)
		{
			// Calls game.User() each time, so every lookup sees the latest save. The first
			// building with a matching objectId wins.
			foreach (JsonNode b in game.User()["buildings"].AsArray())
				if ((string)b["objectId"] == objectId) return (JsonObject)b;
			return null;
		}

		/// <summary>The server's buildings of this name ("Wall_,Defense_02").</summary>
		static int SavedCount(Play game, string name)
		{
			// Counts the quoted name in the raw file text rather than in parsed JSON. Regex.Escape
			// keeps any regex characters in the name literal.
			string text = File.ReadAllText(Play.UserFile(game.SaveFolder));
			return Regex.Matches(text, Regex.Escape("\"" + name + "\"")).Count;
		}

		static JsonObject SavedData(Play game, string objectId)
		{
			// A building's data field is itself a JSON string, so it is parsed a second time to
			// reach Raw, Column, Level, IsUpgrade and IsFinish.
			return (JsonObject)JsonNode.Parse((string)Saved(game, objectId)["data"]);
		}

		static float Camera(Play game, string member)
		{
			string state = game.Show("camera_bigmap");
			// Reads the x of the camera's position from the Show text with the invariant culture,
			// so a locale with comma decimals still parses it. Any member other than "x" reads
			// orthographicSize.
			if (member == "x") return float.Parse(Regex.Match(state, @"position=\(([-0-9.]+),").Groups[1].Value, CultureInfo.InvariantCulture);
			return float.Parse(Regex.Match(state, "orthographicSize=([-0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
		}

		[Fact]
		public void OneFingerPansTheMapAndTwoZoomIt()
		{
			using (Play game = Village())
			{
				// The camera starts at x 0 with size 5.5.
				Assert.Equal(0f, Camera(game, "x"));
				Assert.Equal(5.5f, Camera(game, "size"));
				// A 100-pixel drag to the right moves the camera's x below -1.
				game.Do("drag Map 100 0");
				Assert.True(Camera(game, "x") < -1f, game.Show("camera_bigmap"));
				// A pinch of 0.5 doubles the size from 5.5 to 11. The pinch of 1.5 after it brings
				// the size back under 11.
				game.Do("pinch 0.5");
				Assert.Equal(11f, Camera(game, "size"));
				game.Do("pinch 1.5");
				Assert.True(Camera(game, "size") < 11f, game.Show("camera_bigmap"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ABuildingFromTheShopIsPaidBuiltByABuilderAndSaved()
		{
			using (Play game = Village())
			{
				// The Resource_02 building is paid in elixir, 2500 down to 2350, so it costs 150.
				// The only builder is now busy, shown as 0/1.
				game.Do("click Button_Shop", "click Button_Resources", "wait 1", "tap Shop_Resource_02", "tap Resource_0/Button(Clone)/button_ok");
				Assert.Equal("2350", game.Text("label_TotalElixirs"));
				Assert.Equal("0/1", game.Text("label_BuilderCount"));
				Assert.Equal(1, SavedCount(game, "Resource_,Resource_02"));
				// Backslashes are stripped because the data sits in the file as an escaped JSON
				// string.
				Assert.Contains("\"IsFinish\":false", File.ReadAllText(Play.UserFile(game.SaveFolder)).Replace("\\", ""));
				// 61 seconds outlast the construction. The builder comes back (1/1) and no
				// building is left unfinished.
				game.Do("wait 61");
				Assert.Equal("1/1", game.Text("label_BuilderCount"));
				Assert.DoesNotContain("\"IsFinish\":false", File.ReadAllText(Play.UserFile(game.SaveFolder)).Replace("\\", ""));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TooLittleGoldIsMadeUpWithGemsNoIdleBuilderRefusesAndACancelledConstructionReturnsHalf()
		{
			// 100 gold against the collector's price of 150 leaves 50 short. That shortfall is
			// bought for 1 gem, so gems go 500 to 499 and gold to 0.
			using (Play game = Village(user => user["gold"] = 100))
			{
				game.Do("click Button_Shop", "click Button_Resources", "wait 1", "tap Shop_Resource_01");
				Assert.Contains("[FFFF00]50[-]", game.Text("label_Text_DiamondTip"));
				Assert.Equal("1", game.Text("label_NeedGems"));
				game.Do("click Button_BuyGems", "tap Resource_0/Button(Clone)/button_ok");
				Assert.Equal("499", game.Text("label_TotalGems"));
				Assert.Equal("0", game.Text("label_TotalGolds"));
				Assert.Equal(1, SavedCount(game, "Resource_,Resource_01"));

				// The only builder is still busy, so the second building is refused. Elixir stays
				// at 2500 and nothing new is saved.
				game.Do("click Button_Shop", "click Button_Resources", "wait 1", "tap Shop_Resource_02", "tap Resource_1/Button(Clone)/button_ok");
				Assert.Equal("No idle builder", game.Text("label_Broadcast(Clone)"));
				Assert.Equal("2500", game.Text("label_TotalElixirs"));
				Assert.Equal("", game.Show("Resource_1"));
				Assert.Equal(0, SavedCount(game, "Resource_,Resource_02"));

				// The collector under construction is called off: half its price comes back.
				game.Do("tap Resource_01_image(Clone)/Resource_0", "tap Cancel", "click Button_Ok_StopConstruction", "wait 1");
				// Half of the collector's 150 is 75, paid back onto 0 gold.
				Assert.Equal("75", game.Text("label_TotalGolds"));
				Assert.Equal("1/1", game.Text("label_BuilderCount"));
				Assert.Equal("", game.Show("Resource_0"));
				Assert.Equal(0, SavedCount(game, "Resource_,Resource_01"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void WallsGoOnBeingPlacedTillTheCancelAndASecondBuildersHutCostsGems()
		{
			using (Play game = Village())
			{
				// After each confirm another wall is offered. The third is cancelled, so only two
				// are placed.
				game.Do("click Button_Shop", "click Button_Defenses", "wait 1", "tap Shop_Defense_02", "tap Wall_0/Button(Clone)/button_ok",
					"tap Wall_1/Button(Clone)/button_ok", "tap Wall_2/Button(Clone)/button_cancel");
				Assert.Equal("", game.Show("Wall_2"));
				// Two walls at 50 each take the starting 1500 down to 1400.
				Assert.Equal("1400", game.Text("label_TotalGolds"));
				Assert.Equal(2, SavedCount(game, "Wall_,Defense_02"));

				// A second hut costs 250 gems, matching CalculateWorkerHouseGemsCount(1), so gems
				// drop from 500 to 250.
				game.Do("click BuyBuilder", "wait 1");
				Assert.Equal("250", game.Text("Shop_WorkerHouse/label_Price"));
				game.Do("tap Shop_WorkerHouse", "tap WorkerHouse_1/Button(Clone)/button_ok");
				Assert.Equal("250", game.Text("label_TotalGems"));
				Assert.Equal("2/2", game.Text("label_BuilderCount"));
				Assert.Equal(2, SavedCount(game, "WorkerHouse_,WorkerHouse"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ADraggedBuildingIsSavedAtItsNewCellAndATakenCellIsRefused()
		{
			using (Play game = Village())
			{
				// A 200-pixel drag moves the Town off its starting cell 46,46, and the new cell is
				// saved.
				game.Do("tap Town_image(Clone)/Town_0", "drag Town_image(Clone)/Town_0 200 0");
				JsonObject moved = SavedData(game, "town");
				Assert.NotEqual("46,46", moved["Raw"] + "," + moved["Column"]);

				// Dropping the Town onto the hut's cell is refused, so the saved cell stays where
				// the first drag left it.
				game.Do("tap Town_image(Clone)/Town_0", "drag Town_image(Clone)/Town_0 WorkerHouse_image(Clone)/WorkerHouse_0",
					"tap Town_image(Clone)/Town_0");
				JsonObject after = SavedData(game, "town");
				Assert.Equal(moved["Raw"] + "," + moved["Column"], after["Raw"] + "," + after["Column"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void AnUpgradeIsPaidTimedAndSavedAndTheLevelRisesWhenItsTimeIsUp()
		{
			using (Play game = Village(null, Town(), Hut(), Collector()))
			{
				game.Do("tap Resource_01_image(Clone)/Resource_0", "tap Upgrade", "click Button_Upgrade");
				// The collector's upgrade is refused while the Town is at level 1.
				Assert.Equal("Requires Town Hall level 2", game.Text("label_Broadcast(Clone)"));

				game.Do("tap Town_image(Clone)/Town_0", "tap Upgrade");
				// The Town's upgrade costs 1000, so 1500 drops to 500. The flag turns to Town_2 at
				// once, but data's Level only rises after the timer.
				Assert.Equal("1000", game.Text("label_UpgradePrice"));
				game.Do("click Button_Upgrade");
				Assert.Equal("500", game.Text("label_TotalGolds"));
				Assert.Equal("0/1", game.Text("label_BuilderCount"));
				Assert.Equal("Town_2", (string)Saved(game, "town")["flag"]);
				Assert.True((bool)SavedData(game, "town")["IsUpgrade"]);

				// 61 seconds outlast the upgrade. After it the data says Level 2, IsUpgrade is
				// false and the builder is free again.
				game.Do("wait 61", "tap Town_image(Clone)/Town_0", "tap Town_image(Clone)/Town_0");
				Assert.Equal("Level 2", game.Text("BuildingNameAndLevelInfo(Clone)/label_Level"));
				Assert.Equal("1/1", game.Text("label_BuilderCount"));
				Assert.Equal("2", (string)SavedData(game, "town")["Level"]);
				Assert.False((bool)SavedData(game, "town")["IsUpgrade"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void WallsRiseAtOnceFinishNowCostsGemsAndACancelReturnsHalf()
		{
			JsonObject wall = Building("wall", "Wall_,Defense_02", "Defense_02_1", 1, 40, 40);
			using (Play game = Village(user => user["gold"] = 5000, Town(2), Hut(), Collector(), wall))
			{
				// A wall's upgrade costs 100 gold (5000 to 4900) and reaches level 2 with no
				// timer.
				game.Do("tap Defense_02_image(Clone)/Wall_0", "tap Upgrade", "click Button_Upgrade");
				Assert.Equal("4900", game.Text("label_TotalGolds"));
				Assert.Equal("2", (string)SavedData(game, "wall")["Level"]);

				// The collector's upgrade costs 300, so 4900 drops to 4600. Finish_Now then ends
				// it for 1 gem.
				game.Do("tap Resource_01_image(Clone)/Resource_0", "tap Upgrade", "click Button_Upgrade", "wait 1");
				Assert.Equal("4600", game.Text("label_TotalGolds"));
				game.Do("tap Finish_Now", "wait 1");
				Assert.Equal("499", game.Text("label_TotalGems"));
				Assert.Equal("2", (string)SavedData(game, "collector")["Level"]);
				Assert.True((bool)SavedData(game, "collector")["IsFinish"]);
				// It makes level 2's 400 elixir an hour from then on.
				object collector = game.Script("Resource_0", "Resource_01");
				// One hour of production at level 2 gives 400, where level 1 gives 200 an hour.
				Play.Call(collector, "CalculateProductionStorage", 3600);
				Assert.Equal(400, (int)Play.Member(collector, "Storage"));

				// The Town's level-2 upgrade costs 2000 (4600 to 2600). Cancelling pays back half,
				// 1000, to reach 3600, and the Town stays at level 2.
				game.Do("tap Town_image(Clone)/Town_0", "tap Upgrade", "click Button_Upgrade", "wait 1");
				Assert.Equal("2600", game.Text("label_TotalGolds"));
				game.Do("tap Cancel", "click Button_Ok_StopConstruction");
				Assert.Equal("3600", game.Text("label_TotalGolds"));
				Assert.Equal("1/1", game.Text("label_BuilderCount"));
				Assert.Equal("2", (string)SavedData(game, "town")["Level"]);
				Assert.False((bool)SavedData(game, "town")["IsUpgrade"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheInfoPanelShowsTheBuildingsNameLevelAndFigures()
		{
			using (Play game = Village())
			{
				game.Do("tap Town_image(Clone)/Town_0", "tap Info", "wait 1");
				Assert.Equal("Town Hall", game.Text("InfosOrUpgradePanel/label_Title"));
				Assert.Equal("Lv.1", game.Text("InfosOrUpgradePanel/label_Level"));
				Assert.Equal("1000", game.Text("InfosOrUpgradePanel/label_Life"));
				// The storage line shows what is held over what fits: 1500 of 5000.
				Assert.Equal("1500\n/5000", game.Text("InfosOrUpgradePanel/label_Storage"));
				game.Do("click InfosOrUpgradePanel/HidePanel", "wait 1");
				Assert.Equal("", game.Show("InfosOrUpgradePanel"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void CollectingBringsWhatTheCollectorsMadeUpToWhatTheStoragesHold()
		{
			JsonObject collector = Collector();
			// 36000 seconds is ten hours, more than enough for either building to reach its 500
			// cap.
			collector["collectTime"] = Now() - 36000;
			JsonObject mine = Building("mine", "Resource_,Resource_02", "Resource_02_1", 1, 56, 36, ",\"IsConstructioning\":false,\"Storage\":\"0\"");
			mine["collectTime"] = Now() - 36000;
			using (Play game = Village(user => user["elixir"] = 4800, Town(), Hut(), collector, mine))
			{
				// Ten hours fill each to its 500; the bubble shows with the next drop (one every 18 s at 200 an hour),
				// and the Town takes 200 of the elixir.
				game.Do("wait 20", "tap Collection_Resource_0");
				// The Town takes 200 of the elixir: 4800 + 200 = 5000.
				Assert.Contains("5000", game.Text("label_TotalElixirs"));
				game.Do("tap Resource_02_image(Clone)/Resource_1", "tap Collect");
				// The mine's 500 gold on top of 1500 makes 2000.
				Assert.Equal("2000", game.Text("label_TotalGolds"));
				JsonObject user = game.User();
				Assert.Equal(5000, (int)user["elixir"]);
				Assert.Equal(2000, (int)user["gold"]);
				// Collecting resets collectTime to about now.
				Assert.True(Now() - (long)Saved(game, "collector")["collectTime"] < 60);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ClearingAnObstacleAndSellingADecorationPayAndTakeThemAway()
		{
			JsonObject stone = Building("stone", "Stone_,Hinder_01", "Hinder_01", 1, 30, 30);
			JsonObject flag = Building("flag", "Decorate_,Decorate_01", "Decorate_01_1", 1, 36, 36);
			using (Play game = Village(null, Town(), Hut(), stone, flag))
			{
				game.Do("tap Hinder_01_image(Clone)/Stone_0", "tap Remove");
				// Clearing the stone costs 100 gold (1500 to 1400). Selling the flag later pays
				// back 20, making 1420.
				Assert.Equal("100", game.Text("label_Cost_RemoveObstacle"));
				game.Do("click Button_Ok_RemoveObstaclePanel", "wait 1");
				Assert.Equal("1400", game.Text("label_TotalGolds"));
				Assert.Equal("", game.Show("Stone_0"));
				Assert.Null(Saved(game, "stone"));

				game.Do("tap Decorate_01_image(Clone)/Decorate_0", "tap Sell", "click Button_Ok_Sell", "wait 1");
				Assert.Equal("1420", game.Text("label_TotalGolds"));
				Assert.Equal("", game.Show("Decorate_0"));
				Assert.Null(Saved(game, "flag"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void BuildersAndVillagersWalkTheNamesShowAndTheShieldCountsDown()
		{
			using (Play game = Village(user => user["shieldEndTime"] = Now() + 3600))
			{
				game.Do("wait 2");
				// The lookahead checks only that the villager's position does not begin with
				// -10000.
				Assert.Matches(@"Movement position=\((?!-10000)", game.Show("Dweller_0"));
				string shield = game.Text("ShieldTime/label");
				// A one-hour shield reads 59m after the two-second wait. Two seconds more change
				// the label.
				Assert.StartsWith("59m", shield);
				game.Do("wait 2");
				Assert.NotEqual(shield, game.Text("ShieldTime/label"));

				game.Do("tap Town_image(Clone)/Town_0");
				Assert.Equal("Town Hall", game.Text("BuildingNameAndLevelInfo(Clone)/label_Name"));
				Assert.Equal("Level 1", game.Text("BuildingNameAndLevelInfo(Clone)/label_Level"));
				game.Do("tap Upgrade", "click Button_Upgrade", "wait 1");
				Assert.NotEqual("", game.Show("Worker_WorkerHouse_0"));
				// The builder's hut now points at the Town's objectId instead of "null".
				Assert.Equal("town", (string)SavedData(game, "hut")["TargetId"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		// ---------------------------------------------------------------- the rules the jobs rest on

		static string Cell(object building) { return Play.Member(building, "Raw") + "," + Play.Member(building, "Column"); }

		/// <summary>A new guest's village in local mode: the tutorial's, kept in Map.txt.</summary>
		static Play LocalVillage() { return Play.Guest(online: false, loaded: game => game.Show("Army_0") != "" && game.Show("Town_0") != "", wait: 1); }

		[Fact]
		public void ABuildingMovesOnTheGridInsideItsBorderAndNotOntoAnother()
		{
			using (Play game = LocalVillage())
			{
				// The barracks covers 3x3 cells of the 97x97 grid, whose outer 8 rows and columns are border.
				object barracks = game.Script("Army_0", "Army_01");
				// Move takes a cell index, row*97+column, and clamps it. Index 0 lands at 11,11
				// and the last index, 9408, at 85,85: eleven cells in from either edge.
				Play.Call(barracks, "Move", 0);
				Assert.Equal("11,11", Cell(barracks));
				Play.Call(barracks, "Move", 97 * 97 - 1);
				Assert.Equal("85,85", Cell(barracks));
				object town = game.Script("Town_0", "Town");
				// Raw and Column are unboxed as byte before being widened, to build the Town's
				// cell index.
				Play.Call(barracks, "Move", (int)(byte)Play.Member(town, "Raw") * 97 + (int)(byte)Play.Member(town, "Column"));
				Assert.False((bool)Play.Member(barracks, "IsCanSet"));
			}
		}

		[Fact]
		public void AMapTxtLineIsRewrittenInPlaceReadBackAndDroppedOnACancel()
		{
			using (Play game = LocalVillage())
			{
				string map = Path.Combine(game.SaveFolder, "Map.txt");
				int lines = File.ReadAllLines(map).Length;
				object barracks = game.Script("Army_0", "Army_01");
				Play.Call(barracks, "ResetLawns", true);
				// Four interior cells are tried in turn. The loop stops at the first where
				// IsCanSet allows the barracks.
				foreach (int cell in new[] { 20 * 97 + 20, 20 * 97 + 76, 76 * 97 + 20, 76 * 97 + 76 })
				{
					Play.Call(barracks, "Move", cell);
					if ((bool)Play.Member(barracks, "IsCanSet")) break;
				}
				// The update request rewrites the barracks' existing line, so the file keeps the
				// same number of lines.
				Play.Call(barracks, "SubmitData", "updateMapInfoDataReq", "test");
				string[] written = File.ReadAllLines(map);
				Assert.Equal(lines, written.Length);
				string line = written.Single(l => l.StartsWith("Army_0{"));
				// Each line is the object name followed by JSON starting at the first '{'. Its
				// data field is a second, nested JSON string.
				JsonObject json = (JsonObject)JsonNode.Parse(line.Substring(line.IndexOf('{')));
				JsonObject data = (JsonObject)JsonNode.Parse((string)json["data"]);
				Assert.Equal(Cell(barracks), data["Raw"] + "," + data["Column"]);

				// The village's reader builds the same building from the line.
				object managers = game.Static("Managers", "self");
				// leftUpgradeTime is stored as a string, so it is parsed to int before ReadData
				// gets it.
				Play.Call(managers, "ReadData", (string)json["name"], (string)json["data"], int.Parse((string)json["leftUpgradeTime"]), (string)json["objectId"]);
				System.Collections.IList army = (System.Collections.IList)game.Static("Map", "ArmyList");
				// ReadData appends to ArmyList, so the last entry is the building just read.
				Assert.Equal(Cell(barracks), Cell(army[army.Count - 1]));

				Play.Call(barracks, "SubmitData", "cancelStructureAddReq", "test");
				// The cancel request drops the line. Counting only non-empty lines allows for a
				// blank line left behind.
				Assert.DoesNotContain(File.ReadAllLines(map), l => l.StartsWith("Army_0{"));
				Assert.Equal(lines - 1, File.ReadAllLines(map).Count(l => l != ""));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		/// <summary>
		/// One decoration already stands. At Town level 1 the limit is 1, so the shop shows 1/1 and
		/// refuses; at level 2 it shows 1/2 and places another.
		/// </summary>
		[Theory]
		[InlineData(1, "1/1")]
		[InlineData(2, "1/2")]
		public void TheTownsLevelSetsHowManyOfABuildingMayStand(int townLevel, string count)
		{
			JsonObject flag = Building("flag", "Decorate_,Decorate_01", "Decorate_01_1", 1, 36, 36);
			using (Play game = Village(null, Town(townLevel), Hut(), flag))
			{
				game.Do("click Button_Shop", "click Button_Decorations", "wait 1");
				Assert.Equal(count, game.Text("Shop_Decorate_01/label_Count"));
				game.Do("tap Shop_Decorate_01");
				if (townLevel == 1)
				{
					Assert.Equal("Upgrade the Town Hall to level 2 to build more", game.Text("label_Broadcast(Clone)"));
					Assert.Equal("", game.Show("Decorate_1"));
				}
				else
				{
					Assert.NotEqual("", game.Show("Decorate_1"));
				}
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		/// <summary>
		/// Gems rise with the span left: 30 and 60 seconds cost 1, an hour 20, a day 260, and
		/// thirty days 1000.
		/// </summary>
		[Theory]
		[InlineData(30, 1)]
		[InlineData(60, 1)]
		[InlineData(1800, 10)]
		[InlineData(3600, 20)]
		[InlineData(86400, 260)]
		[InlineData(30 * 86400, 1000)]
		public void TimeLeftIsFinishedForGemsByItsSpan(int seconds, int gems)
		{
			Assert.Equal(gems, WJ_Math.CalculateTimeConvertGemsCount(seconds));
		}

		/// <summary>
		/// Each hut already owned raises the next one's gem price: 0 huts cost 0, 1 costs 250, and
		/// both 4 and 5 cost 1000.
		/// </summary>
		[Theory]
		[InlineData(0, 0)]
		[InlineData(1, 250)]
		[InlineData(4, 1000)]
		[InlineData(5, 1000)]
		public void EachBuildersHutCostsMoreGemsThanTheLast(int huts, int gems)
		{
			Assert.Equal(gems, WJ_Math.CalculateWorkerHouseGemsCount(huts));
		}

		[Fact]
		public void ACollectorFillsWithTimeUpToItsCapacityAndTheStoragesTakeWhatFits()
		{
			JsonObject goldStorage = Building("storage", "Resource_,Resource_04", "Resource_04_1", 1, 36, 56,
				",\"IsConstructioning\":false,\"Storage\":\"0\",\"MaxStorage\":\"2000\"");
			using (Play game = Village(null, Town(), Hut(), Collector(), goldStorage))
			{
				// 200 elixir an hour, 500 at most.
				object collector = game.Script("Resource_0", "Resource_01");
				// At 200 an hour a unit comes every 18 seconds, so 17 s gives 0 and 18 s gives 1.
				// Ten hours would make 2000 but stop at the cap of 500.
				foreach (int[] c in new[] { new[] { 0, 0 }, new[] { 17, 0 }, new[] { 18, 1 }, new[] { 3600, 200 }, new[] { 36000, 500 } })
				{
					Play.Call(collector, "CalculateProductionStorage", c[0]);
					Assert.Equal(c[1], (int)Play.Member(collector, "Storage"));
				}
				// 1500 gold held: the Town takes 3500 more, the gold storage 2000, and 500 do not fit.
				object gold = Enum.Parse(collector.GetType().Assembly.GetType("ProductionType"), "Gold");
				// The game's ProductionType enum is found by reflection. 1500 held plus 6000
				// offered is 7500, and only 7000 fit (Town 5000 plus storage 2000), so StorageAdd
				// returns the 500 left over.
				Assert.Equal(500, (int)game.Invoke("Map", "StorageAdd", 6000, gold));
				Assert.Equal(7000, (int)game.Static("Map", "TotalGolds"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void WorkThatEndedWhileAwayIsFinishedOnLoadAndWorkUnderWayGoesOn()
		{
			JsonObject town = Town();
			town["flag"] = "Town_2";
			// The Town started a 60-second upgrade 120 seconds ago. It is already over at load, so
			// it is finished there, with Level 2 and IsFinish true.
			town["data"] = ((string)town["data"]).Replace("\"IsFinish\":true,\"IsUpgrade\":false,\"IsConstructioning\":false",
				"\"IsFinish\":false,\"IsUpgrade\":true,\"IsConstructioning\":true");
			town["upgradeTime"] = 60;
			town["startTime"] = Now() - 120;
			JsonObject collector = Collector();
			// The collector's 45-second construction keeps the fixture's times, so it is still
			// running at load. The 61-second wait finishes it.
			collector["data"] = ((string)collector["data"]).Replace("\"IsFinish\":true,\"IsUpgrade\":false,\"IsConstructioning\":false",
				"\"IsFinish\":false,\"IsUpgrade\":false,\"IsConstructioning\":true");
			collector["upgradeTime"] = 45;
			using (Play game = Village(null, town, Hut(), collector))
			{
				Assert.Equal("2", (string)SavedData(game, "town")["Level"]);
				Assert.True((bool)SavedData(game, "town")["IsFinish"]);
				Assert.False((bool)SavedData(game, "collector")["IsFinish"]);
				game.Do("wait 61");
				Assert.True((bool)SavedData(game, "collector")["IsFinish"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}
	}
}
