using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	/// <summary>Battles from the village: PVE stages, the PVP search, troops put down and fighting, the end and
	/// its figures, the attack log, revenge and replay, visits and the leaderboard.</summary>
	public class BattleTests
	{
		/// <summary>A player past the tutorial with a town and a camp holding troops (type:count each).</summary>
		internal static JsonObject Player(string name, string nickname, int gold, int cup, params int[] troops)
		{
			return new JsonObject { ["userName"] = name, ["password"] = "secret1", ["nickname"] = nickname, ["level"] = 1, ["gold"] = gold,
				["elixir"] = 600, ["gems"] = 500, ["cup"] = cup, ["freshman"] = 0, ["stageHp"] = 20, ["researchId"] = "None",
				["buildings"] = new JsonArray(
					Fixtures.Building("town0", "Town_,Town", "Town_1", 48, 48, ",\"IsConstructioning\":false,\"GoldStorage\":\"" + gold + "\",\"ElixirStorage\":\"600\""),
					Fixtures.Building("army0", "Army_,Army_03", "Army_03_1", 56, 56, ",\"IsConstructioning\":false"),
					Fixtures.Building("defense0", "Defense_,Defense_01", "Defense_01_1", 47, 43, ",\"IsConstructioning\":false"),
					Fixtures.Building("resource0", "Resource_,Resource_02", "Resource_02_1", 47, 53, ",\"IsConstructioning\":false,\"Storage\":\"200\""),
					Fixtures.Building("wall0", "Wall_,Defense_02", "Defense_02_1", 41, 47), Fixtures.Building("wall1", "Wall_,Defense_02", "Defense_02_1", 41, 49)),
				["soldiers"] = Soldiers(troops),
				["bigLevels"] = new JsonArray(new JsonObject { ["id"] = "Level_Big_1_1", ["openLevelId"] = "Level_Big_1_1_1", ["canOpen"] = 0, ["award"] = 0 },
					new JsonObject { ["id"] = "Level_Big_2_1", ["openLevelId"] = "None", ["canOpen"] = 0, ["award"] = 0 }),
				["smallLevels"] = new JsonArray(new JsonObject { ["id"] = "Level_Big_1_1_1", ["percent"] = 0, ["isFirst"] = 0 }) };
		}

		/// <summary>A camp's troops (type:count each), in army0.</summary>
		internal static JsonArray Soldiers(params int[] troops)
		{
			JsonArray soldiers = new JsonArray();
			for (int i = 0; i + 1 < troops.Length; i += 2)
				soldiers.Add(new JsonObject { ["armyObjectId"] = "army0", ["enumId"] = troops[i], ["amount"] = troops[i + 1] });
			return soldiers;
		}

		/// <summary>Chief (with troops) and Rival (a village to attack) are stored; Chief signs in, online, and
		/// the village is loaded. change edits Chief before the start.</summary>
		internal static Play SignedIn(string user = "chief", Action<JsonObject> change = null, string save = null, params JsonObject[] others)
		{
			save = save ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(save, "server"));
			JsonObject chief = Player("chief", "Chief", 1500, 100, 0, 10, 1, 5);
			if (change != null) change(chief);
			File.WriteAllText(Play.UserFile(save, "chief"), chief.ToJsonString());
			File.WriteAllText(Play.UserFile(save, "rival"), Player("rival", "Rival", 800, 100, 0, 8).ToJsonString());
			foreach (JsonObject other in others) File.WriteAllText(Play.UserFile(save, (string)other["userName"]), other.ToJsonString());
			Play game = new Play(online: true, saveFolder: save);
			Assert.True(game.WaitFor(() => game.Scene == "StartGame"), game.Errors);
			game.Do("wait 1", "click Button_SignIn_FirstPanel", "type label_UserName " + user, "type label_Password secret1",
				"click Button_SignIn_SecondPanel");
			Assert.True(game.WaitFor(() => game.Scene == "MainLogic" && game.Show("label_TotalTrophys") != ""
				&& (bool)game.Static("Map", "IsLoadFinishMark")), game.Errors);
			game.Do("wait 1");
			return game;
		}

		/// <summary>Attack menu → the first map → its first difficulty → its first stage → fight.</summary>
		internal static void ChooseFirstStage(Play game)
		{
			game.Do("click Button_Attack", "click Big_0", "click OnBigMapEnter", "click DifficultyLevel_0", "click OnEnterSmallMap",
				"click ButtonBattle_0", "click OnBattleFight");
		}

		/// <summary>The village is loaded: the loading screen is gone and the town stands.</summary>
		static bool InVillage(Play game) { return game.Scene == "MainLogic" && game.Show("LoadingMenu") == "" && game.Show("Town_0") != ""; }

		/// <summary>The battle is loaded: the loading screen is gone and the troop cards are dealt.</summary>
		internal static bool InBattle(Play game) { return game.Scene == "Battle" && game.Show("LoadingMenu") == "" && game.Show("Soldier_0") != ""; }

		/// <summary>The first card's troops on one map point, the second's on another, then the fight goes on.</summary>
		static void Attack(Play game, float seconds)
		{
			game.Do("tap Soldier_0", "hold Point_2958 3", "tap Soldier_1", "hold Point_2962 2");
			game.Do("wait " + seconds);
		}

		[Fact]
		public void APveStageIsChosenFromTheAttackMenuAndItsVillageLoads()
		{
			using (Play game = SignedIn())
			{
				// A locked stage's tap does nothing.
				game.Do("click Button_Attack", "click Big_0", "click OnBigMapEnter", "click DifficultyLevel_0", "click OnEnterSmallMap",
					"click ButtonBattle_1", "click ButtonBattle_0", "click OnBattleFight");
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				// The stage's village (Resources/Level/Level_Big_1_1_1): its town, cannon, mine, collector and walls.
				Assert.NotEqual("", game.Show("Defense_0"));
				Assert.NotEqual("", game.Show("Resource_1"));
				Assert.NotEqual("", game.Show("Wall_5"));
				Assert.Equal("", game.Show("topLeftArea"));
				Assert.True(game.Show("Soldier_0/label_Count").Contains("text=\"x10\""), game.Show("Soldier_0/label_Count"));
				Assert.True(game.Show("Soldier_1/label_Count").Contains("text=\"x5\""), game.Show("Soldier_1/label_Count"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void WithoutTroopsAStageIsRefusedAndWithoutEnergyItIsBoughtWithGems()
		{
			using (Play game = SignedIn(change: u => u["soldiers"] = new JsonArray()))
			{
				ChooseFirstStage(game);
				game.Do("wait 1");
				Assert.Equal("MainLogic", game.Scene);
				Assert.True(game.Show("label_Broadcast(Clone)").Contains("text=\"You have no troops\""), game.Show("label_Broadcast(Clone)"));
			}
			using (Play game = SignedIn(change: u => { u["stageHp"] = 0; u["stageHpTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }))
			{
				game.Do("click Button_Attack");
				Assert.True(game.Show("EnergyNum").Contains("text=\"0/20\""), game.Show("EnergyNum"));
				game.Do("click Big_0", "click OnBigMapEnter", "click DifficultyLevel_0", "click OnEnterSmallMap", "click ButtonBattle_0",
					"click OnBattleFight");
				Assert.NotEqual("", game.Show("NoEnergyPanel"));
				game.Do("click OnNoEnergyOK");
				Assert.True(game.Show("label_TotalGems").Contains("text=\"490\""), game.Show("label_TotalGems"));
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				JsonObject chief = game.User("chief");
				Assert.Equal(20, (int)chief["stageHp"]);
				Assert.Equal(1, (int)chief["stageBuyCount"]);
			}
			// Bought once already, and the energy the menu shows is gone on the server: it refuses, and the
			// dialog asks the second buy's price.
			using (Play game = SignedIn(change: u => u["stageBuyCount"] = 1))
			{
				game.Do("click Button_Attack");
				JsonObject chief = game.User("chief");
				chief["stageHp"] = 0;
				chief["stageHpTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				File.WriteAllText(Play.UserFile(game.SaveFolder, "chief"), chief.ToJsonString());
				game.Do("click Big_0", "click OnBigMapEnter", "click DifficultyLevel_0", "click OnEnterSmallMap", "click ButtonBattle_0",
					"click OnBattleFight", "wait 1");
				Assert.Contains("Buy energy for 20 gems?", game.Show("NoEnergyTips"));
			}
		}

		[Fact]
		public void ALockedMapIsOpenedWithGemsAndADifficultysRewardIsTaken()
		{
			using (Play game = SignedIn(change: u => {
				u["bigLevels"][0]["openLevelId"] = "Level_Big_1_1_5";
				u["smallLevels"].AsArray().Add(new JsonObject { ["id"] = "Level_Big_1_1_5", ["percent"] = 100, ["isFirst"] = 1 });
				u["bigLevels"][1]["openLevelId"] = "Level_Big_2_1_1";
				u["bigLevels"][1]["canOpen"] = 1;
				u["bigLevels"].AsArray().Add(new JsonObject { ["id"] = "Level_Big_2_2", ["openLevelId"] = "None", ["canOpen"] = 0, ["award"] = 0 });
			}))
			{
				game.Do("click Button_Attack", "click Big_1", "click OnBigMapEnter");
				Assert.True(game.Show("MapLockGemUnlock").Contains("text=\"Unlock for 200 gems\""), game.Show("MapLockGemUnlock"));
				game.Do("click OnGemUnlockBattle", "wait 1");
				Assert.True(game.Show("label_TotalGems").Contains("text=\"300\""), game.Show("label_TotalGems"));
				Assert.NotEqual("", game.Show("SelectDifficultyPanel"));
				Assert.Equal(0, (int)game.User("chief")["bigLevels"][1]["canOpen"]);
				// Its second difficulty has no stage open yet: no way in there.
				Assert.NotEqual("", game.Show("OnEnterSmallMap"));
				game.Do("click DifficultyLevel_1");
				Assert.Equal("", game.Show("OnEnterSmallMap"));

				game.Do("click OnSelectDificultyBack", "click Big_0", "click OnBigMapEnter", "click OnDifficultyGetReward", "wait 1");
				Assert.True(game.Show("label_TotalGems").Contains("text=\"305\""), game.Show("label_TotalGems"));
				Assert.Equal(1, (int)game.User("chief")["bigLevels"][0]["award"]);
				// Taken: its button is gone, and stays gone when the difficulty is opened again.
				Assert.Equal("", game.Show("OnDifficultyGetReward"));
				game.Do("click OnSelectDificultyBack", "click Big_0", "click OnBigMapEnter");
				Assert.Equal("", game.Show("OnDifficultyGetReward"));
			}
		}

		[Fact]
		public void APvpSearchCostsGoldFindsAnotherPlayersVillageAndNextSearchesAgain()
		{
			using (Play game = SignedIn(change: u => u["shieldEndTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600,
				others: Player("demo", "Demo", 900, 5)))
			{
				game.Do("click Button_Attack");
				Assert.True(game.Show("label_Price").Contains("text=\"50\""), game.Show("label_Price"));
				// The shield goes if the player attacks: they confirm it.
				game.Do("click OnBattleSearch");
				Assert.Equal("MainLogic", game.Scene);
				game.Do("click CancelShieldPanel/Button_Ok_ShowCancelShieldPanel");
				Assert.True(game.Show("label_TotalGolds").Contains("text=\"1450\""), game.Show("label_TotalGolds"));
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				string first = game.Text("label_Name");
				Assert.True(first == "Rival" || first == "Demo", first);
				Assert.True(game.Show("label_Cost").Contains("text=\"50\""), game.Show("label_Cost"));
				// Trophies to win: 30, moved by a tenth of the difference (Rival has as many as Chief, Demo 95 fewer).
				Assert.Equal(first == "Rival" ? "30" : "21", game.Text("label_Trophys_Get"));

				// Next charges again and finds the other village.
				game.Do("click Button_Next");
				Assert.True(game.WaitFor(() => InBattle(game) && game.Show("label_Golds_Panel").Contains("text=\"1450\"")), game.Errors);
				Assert.Equal(first == "Rival" ? "Demo" : "Rival", game.Text("label_Name"));
			}
			// With 30 gold shown after a skip, the next one is refused however much gold the scouted village holds.
			using (Play game = SignedIn(change: u => { u["gold"] = 80; u["buildings"][0]["data"] = ((string)u["buildings"][0]["data"]).Replace("\"GoldStorage\":\"1500\"", "\"GoldStorage\":\"80\""); }))
			{
				game.Do("click Button_Attack", "click OnBattleSearch");
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				game.Do("click Button_Next");
				Assert.True(game.WaitFor(() => InBattle(game) && game.Show("label_Golds_Panel").Contains("text=\"30\"")), game.Errors);
				game.Do("click Button_Next");
				Assert.NotEqual("", game.Show("label_Broadcast(Clone)"));
				game.Do("wait 3");
				Assert.True(InBattle(game) && game.Show("label_Golds_Panel").Contains("text=\"30\""), game.Show("label_Golds_Panel"));
			}
		}

		[Fact]
		public void TroopsPutDownFightTheVillageAndTheEndShowsAndSavesTheFigures()
		{
			using (Play game = SignedIn())
			{
				game.Do("click Button_Attack", "click OnBattleSearch");
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				// Scouting: 30 s before the attack starts by itself.
				Assert.True(SecondsLeft(game.Show("panel/label_Time")) <= 30, game.Show("panel/label_Time"));
				game.Do("tap Soldier_0", "hold Point_2958 1");
				// Soldiers are down, one each 0.2 s while the finger is held, and the attack clock runs.
				Assert.NotEqual("", game.Show("Soldiers_01_0"));
				int left = int.Parse(game.Text("Soldier_0/label_Count").TrimStart('x'));
				Assert.True(left > 0 && left < 10, game.Show("Soldier_0/label_Count"));
				game.Do("wait 2");
				Assert.True(SecondsLeft(game.Show("panel/label_Time")) > 170, game.Show("panel/label_Time"));
				Assert.True((long)game.User("rival")["underAttackUntil"] > 0);
				game.Do("hold Point_2958 2", "tap Soldier_1", "hold Point_2962 2");
				int left0 = int.Parse(game.Text("Soldier_0/label_Count").TrimStart('x'));
				int left1 = int.Parse(game.Text("Soldier_1/label_Count").TrimStart('x'));
				int down = 15 - left0 - left1;
				// The cannon fires back and soldiers fall; buildings fall too.
				Assert.True(game.WaitFor(() => Standing(game) < down && Percent(game) > 0), down + " down, " + Standing(game) + " standing, "
					+ game.Show("label_DamagePercent"));

				game.Do("click Button_End");
				Assert.NotEqual("", game.Show("quitTipsPanel"));
				game.Do("click Button_Ok_QuitTips");
				Assert.True(game.WaitFor(() => game.Show("panel_Score") != ""), game.Errors);
				Assert.True(game.Show("label_DamggePercent2").Contains("%"), game.Show("label_DamggePercent2") + game.Show("panel_Score"));
				int percent = int.Parse(game.Text("label_DamggePercent2").TrimEnd('%'));
				int stars = percent / 33;
				string[] starSprites = { "jiesuan05", "jiesuan03", "jiesuan07" };
				for (int i = 0; i < 3; i++)
					Assert.Equal(i < stars, game.Show("star_Score_" + i).Contains(starSprites[i]));
				int gold = int.Parse(game.Text("label_Golds"));
				int cup = stars > 0 ? 30 : -30;
				Assert.Equal((cup > 0 ? "+" : "") + cup, game.Text("label_Trophys"));
				// Every soldier put down is lost and leaves Chief's camp; the loot and trophies moved.
				JsonObject chief = game.User("chief");
				Assert.Equal(left0, (int)chief["soldiers"][0]["amount"]);
				Assert.Equal(left1, (int)chief["soldiers"][1]["amount"]);
				Assert.Equal(100 + cup, (int)chief["cup"]);
				JsonObject rival = game.User("rival");
				Assert.Equal(100 - cup, (int)rival["cup"]);
				Assert.Single(rival["attackLog"].AsArray());
				// The attack's record: each soldier put down, its type, level, map point and time, then the length and count.
				string record = (string)rival["attackLog"][0]["recordData"];
				Assert.EndsWith(">" + down, record);
				string[] entries = record.Substring(0, record.LastIndexOf('<')).TrimEnd('|').Split('|');
				Assert.Equal(down, entries.Length);
				Assert.StartsWith("0_1_", entries[0]);
				Assert.StartsWith("1_1_", entries[down - 1]);
				Assert.Equal(1, (int)rival["attackLog"][0]["recordFlag"]);

				game.Do("click Button_End");
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic" && game.Show("label_TotalGolds") != ""), game.Errors);
				Assert.True(game.WaitFor(() => game.Show("label_TotalGolds").Contains("text=\"" + (int)chief["gold"] + "\"")), game.Show("label_TotalGolds"));
				Assert.True((int)chief["gold"] > 1500 && gold > 0);
			}
		}

		/// <summary>A hero standing in its own hero house (Army_04) at raw, column: in the line-up.</summary>
		internal static void Hero(JsonObject user, string house, int raw, int column, string heroID)
		{
			user["buildings"].AsArray().Add(Fixtures.Building(house, "Army_,Army_04", "Army_04_1", raw, column));
			if (!user.ContainsKey("heroes")) user["heroes"] = new JsonArray();
			user["heroes"].AsArray().Add(new JsonObject { ["uid"] = house + "_hero", ["heroID"] = heroID, ["lv"] = 1, ["starLv"] = 1, ["exp"] = 0,
				["onFight"] = house });
		}

		/// <summary>The skill names risen over the heroes who used them, still showing.</summary>
		static string Titles(Play game)
		{
			string titles = "";
			foreach (object go in (System.Collections.IEnumerable)game.Invoke("UnityEngine.Engine", "AllObjects"))
			{
				string shown = (string)game.Invoke("Player.Session", "Describe", go);
				if (shown.StartsWith("DebugManager/DataText/TextItem(Clone)/label (active)")) titles += System.Text.RegularExpressions.Regex.Match(shown, "text=\"([^\"]*)\"").Groups[1].Value + ";";
			}
			return titles;
		}

		[Fact]
		public void HeroesPutDownFightWithTheirSkillsAndBuffsAndTheDefendersHeroFightsBack()
		{
			JsonObject rival = Player("rival", "Rival", 800, 100, 0, 8);
			Hero(rival, "army4", 55, 39, "Hero004");
			using (Play game = SignedIn(change: u => { Hero(u, "army4", 55, 39, "Hero004"); Hero(u, "army5", 39, 55, "Hero009"); }, others: rival))
			{
				game.Do("click Button_Attack", "click OnBattleSearch");
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				// A card for each hero of the line-up, before the troops; the defender's hero stands by its house.
				Assert.Contains("spriteName=\"Icon_Hero004\"", game.Show("Soldier_0/mIcon/icon"));
				Assert.Contains("spriteName=\"Icon_Hero009\"", game.Show("Soldier_1/mIcon/icon"));
				Assert.Equal("x1", game.Text("Soldier_1/label_Count"));
				Assert.NotEqual("", game.Show("Hero004_Defense_0"));

				game.Do("tap Soldier_0", "tap Point_2958", "tap Soldier_1", "tap Point_2962");
				Assert.NotEqual("", game.Show("Hero004_0"));
				Assert.NotEqual("", game.Show("Hero009_1"));
				Assert.Equal("x0", game.Text("Soldier_1/label_Count"));
				// What shows while they fight, looked at each half second: the skill names risen over the heroes, the
				// ranged hero's shots and thrown skill, its buffs, and the defender's hero coming out for them.
				object guard = ((System.Collections.IList)game.Static("Map", "AllDefenseHero"))[0];
				string seen = "";
				for (int i = 0; i < 80 && !(seen.Contains("fell") && seen.Contains("Buff100;") && seen.Contains("nobuff")); i++)
				{
					seen += Titles(game) + game.Do("objects _Ball", "objects _Effect") + game.Show("Hero009_1").Replace("Buff1002, Buff1001", "Buff100;");
					if (seen.Contains("Buff100;") && !game.Show("Hero009_1").Contains("Buff")) seen += "nobuff";
					if (guard.GetType().GetProperty("TargetEnemy").GetValue(guard) != null) seen += "guarding";
					if (game.Show("Hero004_0") == "" || game.Show("Hero004_Defense_0") == "") seen += "fell";
					game.Do("wait 0.5");
				}
				// Fire Shot is thrown (its ball flies), Battle Cry gives Rage and Haste that last 5 s, Strike is the
				// melee heroes' blow; the ranged hero shoots, the guard fights back and a melee hero falls.
				foreach (string part in new[] { "Fire Shot;", "Sk1010_Effect(Clone)", "Battle Cry;", "Buff100;", "nobuff", "Strike;",
					"Hero009_Ball(Clone)", "guarding", "fell" })
					Assert.True(seen.Contains(part), part + " not seen: " + seen);

				// The score lists the fallen hero among the losses.
				bool attackerFell = game.Show("Hero004_0") == "";
				game.Do("click Button_End", "click Button_Ok_QuitTips");
				Assert.True(game.WaitFor(() => game.Show("panel_Score") != ""), game.Errors);
				Assert.Equal(attackerFell, game.Show("panel_Score/soldiersParent/Soldier_0/mIcon/icon").Contains("Icon_Hero004"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		/// <summary>Rival attacked Chief an hour ago and took 300 gold and 40 trophies, with these troops and record.</summary>
		static void Attacked(JsonObject chief)
		{
			chief["attackLog"] = new JsonArray(new JsonObject { ["id"] = 1, ["userName"] = "rival", ["nickname"] = "Rival", ["level"] = 1, ["gold"] = 300,
				["elixir"] = 100, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600, ["data"] = "0_3.1|>1", ["warTotal"] = 2, ["cup"] = -40,
				["recordData"] = "0_1_2861_0.000|0_1_2861_3.000|0_1_2861_6.000|<20.000>3", ["recordFlag"] = 1 });
		}

		[Fact]
		public void AfterAnAttackTheTipsShowAtLoadAndTheLogListsIt()
		{
			using (Play game = SignedIn(change: Attacked))
			{
				Assert.NotEqual("", game.Show("AttackTipsPanel"));
				Assert.True(game.Show("Item_Tips_0/label_Name").Contains("text=\"Rival\""), game.Show("Item_Tips_0/label_Name"));
				Assert.True(game.Show("Item_Tips_0/label_Time").Contains("text=\"1h"), game.Show("Item_Tips_0/label_Time"));
				Assert.True(game.Show("AttackTipsPanel/label_Trophys").Contains("text=\"-40\""), game.Show("AttackTipsPanel/label_Trophys"));
				game.Do("click AttackTipsPanel/Button_Exit", "click Button_Emall", "wait 1");
				Assert.True(game.Show("Item_Emall_0/label_Name").Contains("text=\"Rival\""), game.Show("Item_Emall_0/label_Name"));
				Assert.True(game.Show("Item_Emall_0/label_Golds").Contains("text=\"300\""), game.Show("Item_Emall_0/label_Golds"));
				Assert.True(game.Show("Item_Emall_0/soldier_0/label_Count").Contains("text=\"x3\""), game.Show("Item_Emall_0/soldier_0/label_Count"));
				Assert.NotEqual("", game.Show("Item_Emall_0/Button_Replay"));
				Assert.Equal("", game.Show("Item_Emall_1"));
			}
		}

		[Fact]
		public void FromTheLogTheAttackerIsAttackedBackAndTheAttackIsReplayed()
		{
			using (Play game = SignedIn(change: Attacked))
			{
				game.Do("click AttackTipsPanel/Button_Exit", "click Button_Emall", "wait 1", "click Item_Emall_0/Button_Reveng");
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				Assert.True(game.Show("label_Name").Contains("text=\"Rival\""), game.Show("label_Name"));
				Attack(game, 5);
				game.Do("click Button_End", "click Button_Ok_QuitTips");
				Assert.True(game.WaitFor(() => game.Show("panel_Score") != ""), game.Errors);
				Assert.Equal("chief", (string)game.User("rival")["attackLog"][0]["userName"]);
				game.Do("click Button_End");
				Assert.True(game.WaitFor(() => InVillage(game)), game.Errors);

				// The replay puts down the recorded soldiers at their times, faster with each speed-up.
				game.Do("click Button_Emall", "wait 1", "click Item_Emall_0/Button_Replay");
				Assert.True(game.WaitFor(() => game.Scene == "Battle" && game.Show("LoadingMenu") == ""), game.Errors);
				Assert.NotEqual("", game.Show("panel_Replay"));
				Assert.Equal("", game.Show("panel/SoldierPanel"));
				Assert.True(game.WaitFor(() => Standing(game) == 1, 5f), game.Errors);
				game.Do("click Button_SpeedUp");
				Assert.True(game.Show("label_SpeedUp").Contains("text=\"2x\""), game.Show("label_SpeedUp"));
				Assert.Equal(2f, (float)game.Static("UnityEngine.Time", "timeScale"));
				game.Do("wait 1.6");
				Assert.Equal(2, Standing(game) + Fallen(game));
				Assert.True(game.WaitFor(() => game.Show("panel_Replay_End") != "", 60f), game.Errors);
				game.Do("click panel_Replay_End/Button_Replay");
				Assert.True(game.WaitFor(() => game.Scene == "Battle" && game.Show("LoadingMenu") == "" && game.Show("panel_Replay") != ""), game.Errors);
				game.Do("click panel_Replay/Button_End_Replay");
				Assert.True(game.WaitFor(() => InVillage(game)), game.Errors);
				Assert.Equal(1f, (float)game.Static("UnityEngine.Time", "timeScale"));
			}
		}

		[Fact]
		public void OtherVillagesAreVisitedFromTheLogTheLeaderboardAndTheTestButtonAndLeftAgain()
		{
			JsonObject demo = Player("demo_player", "Demo", 900, 5);
			using (Play game = SignedIn(change: Attacked, others: demo))
			{
				game.Do("click AttackTipsPanel/Button_Exit", "click Button_Emall", "wait 1", "click Item_Emall_0/Button_Self", "click Button_Visit");
				Assert.True(game.WaitFor(() => InVillage(game) && game.Show("label_PlayerName").Contains("Rival")), game.Errors);
				// View mode: only the way back shows, and the gold is the visited player's.
				Assert.NotEqual("", game.Show("Button_Return"));
				Assert.Equal("", game.Show("Button_Attack"));
				Assert.True(game.Show("label_TotalGolds").Contains("text=\"800\""), game.Show("label_TotalGolds"));
				game.Do("click Button_Return");
				Assert.True(game.WaitFor(() => InVillage(game) && game.Show("label_PlayerName").Contains("Chief")), game.Errors);
				Assert.Equal("", game.Show("Button_Return"));

				// The leaderboard: the most trophies first; a row picked shows the way to visit it.
				game.Do("click Button_Cup", "wait 1");
				Assert.True(game.Show("RankItem_10001/mNickName").Contains("text=\"Chief\"")
					|| game.Show("RankItem_10001/mNickName").Contains("text=\"Rival\""), game.Show("RankItem_10001/mNickName"));
				Assert.True(game.Show("RankItem_10003/mNickName").Contains("text=\"Demo\""), game.Show("RankItem_10003/mNickName"));
				Assert.True(game.Show("RankItem_10003/mCupNum").Contains("text=\"5\""), game.Show("RankItem_10003/mCupNum"));
				game.Do("click RankItem_10003", "click GoVisit");
				Assert.True(game.WaitFor(() => InVillage(game) && game.Show("label_PlayerName").Contains("Demo")), game.Errors);
				game.Do("click Button_Return");
				Assert.True(game.WaitFor(() => InVillage(game) && game.Show("label_PlayerName").Contains("Chief")), game.Errors);

				// The menu's test button visits "demo_player".
				game.Do("click Button_Test");
				Assert.True(game.WaitFor(() => InVillage(game) && game.Show("label_PlayerName").Contains("Demo")), game.Errors);
			}
		}

		/// <summary>The attacking soldiers still standing.</summary>
		static int Standing(Play game)
		{
			return System.Text.RegularExpressions.Regex.Matches(game.Do("objects Soldiers_0"), @"/Soldiers_0\d_\d+\r?$",
				System.Text.RegularExpressions.RegexOptions.Multiline).Count;
		}

		/// <summary>The attacking soldiers that fell (their objects stay, switched off).</summary>
		static int Fallen(Play game)
		{
			int fallen = 0;
			foreach (object go in (System.Collections.IEnumerable)game.Invoke("UnityEngine.Engine", "AllObjects"))
			{
				string name = go.ToString();
				if (System.Text.RegularExpressions.Regex.IsMatch(name, @"^Soldiers_0\d_\d+") && !(bool)go.GetType().GetProperty("active").GetValue(go)) fallen++;
			}
			return fallen;
		}

		static int Percent(Play game) { return int.Parse(game.Text("mDamageRoot/label_DamagePercent").TrimEnd('%')); }

		/// <summary>"2m46s" as seconds.</summary>
		static int SecondsLeft(string shown)
		{
			string t = shown.Substring(shown.IndexOf("text=\"") + 6).TrimEnd('"');
			int m = t.Contains("m") ? int.Parse(t.Substring(0, t.IndexOf('m'))) : 0;
			return m * 60 + int.Parse(t.Substring(t.Contains("m") ? t.IndexOf('m') + 1 : 0).TrimEnd('s'));
		}
	}
}
