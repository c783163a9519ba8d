using System;
using System.IO;
using LitJson;
using Xunit;

namespace Game.Tests
{
	/// <summary>Battles from the village: PVE stages, the PVP search, troops put down and fighting, the end and
	/// its figures, the attack log, revenge and replay, visits and the leaderboard.</summary>
	public class BattleTests
	{
		/// <summary>A building as the server keeps it: its JSON as the client sends it.</summary>
		static JsonData Building(string objectId, string name, string flag, int raw, int column, string extra = "")
		{
			JsonData b = new JsonData();
			b["objectId"] = objectId;
			b["name"] = name;
			b["flag"] = flag;
			b["data"] = "{\"Raw\":\"" + raw + "\",\"Column\":\"" + column + "\",\"Level\":\"1\",\"IsFinish\":true,\"IsUpgrade\":false" + extra + "}";
			b["upgradeTime"] = 0;
			b["startTime"] = 0;
			b["collectTime"] = 0;
			return b;
		}

		static JsonData List(params JsonData[] items)
		{
			JsonData list = new JsonData();
			list.SetJsonType(JsonType.Array);
			foreach (JsonData item in items) list.Add(item);
			return list;
		}

		/// <summary>A player past the tutorial with a town and a camp holding troops (type:count each).</summary>
		static JsonData Player(string name, string nickname, int gold, int cup, params int[] troops)
		{
			JsonData u = new JsonData();
			u["userName"] = name;
			u["password"] = "secret1";
			u["nickname"] = nickname;
			u["level"] = 1;
			u["gold"] = gold;
			u["elixir"] = 600;
			u["gems"] = 500;
			u["cup"] = cup;
			u["freshman"] = 0;
			u["stageHp"] = 20;
			u["researchId"] = "None";
			u["buildings"] = List(Building("town0", "Town_,Town", "Town_1", 48, 48, ",\"IsConstructioning\":false,\"GoldStorage\":\"" + gold + "\",\"ElixirStorage\":\"600\""),
				Building("army0", "Army_,Army_03", "Army_03_1", 56, 56, ",\"IsConstructioning\":false"),
				Building("defense0", "Defense_,Defense_01", "Defense_01_1", 48, 43, ",\"IsConstructioning\":false"),
				Building("resource0", "Resource_,Resource_02", "Resource_02_1", 48, 53, ",\"IsConstructioning\":false,\"Storage\":\"200\""),
				Building("wall0", "Wall_,Defense_02", "Defense_02_1", 41, 47), Building("wall1", "Wall_,Defense_02", "Defense_02_1", 41, 48));
			JsonData soldiers = List();
			for (int i = 0; i + 1 < troops.Length; i += 2)
			{
				JsonData s = new JsonData();
				s["armyObjectId"] = "army0";
				s["enumId"] = troops[i];
				s["amount"] = troops[i + 1];
				soldiers.Add(s);
			}
			u["soldiers"] = soldiers;
			JsonData big = new JsonData();
			big["id"] = "Level_Big_1_1";
			big["openLevelId"] = "Level_Big_1_1_1";
			big["canOpen"] = 0;
			big["award"] = 0;
			JsonData big2 = new JsonData();
			big2["id"] = "Level_Big_2_1";
			big2["openLevelId"] = "None";
			big2["canOpen"] = 0;
			big2["award"] = 0;
			u["bigLevels"] = List(big, big2);
			JsonData small = new JsonData();
			small["id"] = "Level_Big_1_1_1";
			small["percent"] = 0;
			small["isFirst"] = 0;
			u["smallLevels"] = List(small);
			return u;
		}

		/// <summary>The server's file of a player (a name's '_' is written ~005F).</summary>
		static string UserFile(string save, string name) { return Path.Combine(save, "server", "user_" + name.Replace("_", "~005F") + ".json"); }

		static JsonData Stored(Play game, string name) { return JsonMapper.ToObject(File.ReadAllText(UserFile(game.SaveFolder, name))); }

		/// <summary>Chief (with troops) and Rival (a village to attack) are stored; Chief signs in, online, and
		/// the village is loaded. change edits Chief before the start.</summary>
		static Play SignedIn(string user = "chief", Action<JsonData> change = null, params JsonData[] others)
		{
			string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(save, "server"));
			JsonData chief = Player("chief", "Chief", 1500, 100, 0, 10, 1, 5);
			if (change != null) change(chief);
			File.WriteAllText(UserFile(save, "chief"), chief.ToJson());
			File.WriteAllText(UserFile(save, "rival"), Player("rival", "Rival", 800, 100, 0, 8).ToJson());
			foreach (JsonData other in others) File.WriteAllText(UserFile(save, (string)other["userName"]), other.ToJson());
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
		static void ChooseFirstStage(Play game)
		{
			game.Do("click Button_Attack", "click Big_0", "click OnBigMapEnter", "click DifficultyLevel_0", "click OnEnterSmallMap",
				"click ButtonBattle_0", "click OnBattleFight");
		}

		/// <summary>The village is loaded: the loading screen is gone and the town stands.</summary>
		static bool InVillage(Play game) { return game.Scene == "MainLogic" && game.Show("LoadingMenu") == "" && game.Show("Town_0") != ""; }

		/// <summary>The battle is loaded: the loading screen is gone and the troop cards are dealt.</summary>
		static bool InBattle(Play game) { return game.Scene == "Battle" && game.Show("LoadingMenu") == "" && game.Show("Soldier_0") != ""; }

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
				ChooseFirstStage(game);
				Assert.True(game.WaitFor(() => InBattle(game)), game.Errors);
				// The stage's village (Resources/Level/Level_Big_1_1_1): its town, cannon, mine, collector and walls.
				Assert.NotEqual("", game.Show("Defense_0"));
				Assert.NotEqual("", game.Show("Resource_1"));
				Assert.NotEqual("", game.Show("Wall_10"));
				Assert.Equal("", game.Show("topLeftArea"));
				Assert.True(game.Show("Soldier_0/label_Count").Contains("text=\"x10\""), game.Show("Soldier_0/label_Count"));
				Assert.True(game.Show("Soldier_1/label_Count").Contains("text=\"x5\""), game.Show("Soldier_1/label_Count"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void WithoutTroopsAStageIsRefusedAndWithoutEnergyItIsBoughtWithGems()
		{
			using (Play game = SignedIn(change: u => u["soldiers"] = List()))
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
				JsonData chief = Stored(game, "chief");
				Assert.Equal(20, (int)chief["stageHp"]);
				Assert.Equal(1, (int)chief["stageBuyCount"]);
			}
		}

		[Fact]
		public void ALockedMapIsOpenedWithGemsAndADifficultysRewardIsTaken()
		{
			using (Play game = SignedIn(change: u => {
				u["bigLevels"][0]["award"] = 1;
				u["bigLevels"][1]["openLevelId"] = "Level_Big_2_1_1";
				u["bigLevels"][1]["canOpen"] = 1;
			}))
			{
				game.Do("click Button_Attack", "click Big_1", "click OnBigMapEnter");
				Assert.True(game.Show("MapLockGemUnlock").Contains("text=\"Unlock for 200 gems\""), game.Show("MapLockGemUnlock"));
				game.Do("click OnGemUnlockBattle", "wait 1");
				Assert.True(game.Show("label_TotalGems").Contains("text=\"300\""), game.Show("label_TotalGems"));
				Assert.NotEqual("", game.Show("SelectDifficultyPanel"));
				Assert.Equal(0, (int)Stored(game, "chief")["bigLevels"][1]["canOpen"]);

				game.Do("click OnSelectDificultyBack", "click Big_0", "click OnBigMapEnter", "click OnDifficultyGetReward", "wait 1");
				Assert.True(game.Show("label_TotalGems").Contains("text=\"305\""), game.Show("label_TotalGems"));
				Assert.Equal(0, (int)Stored(game, "chief")["bigLevels"][0]["award"]);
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
				string first = Text(game, "label_Name");
				Assert.True(first == "Rival" || first == "Demo", first);
				Assert.True(game.Show("label_Cost").Contains("text=\"50\""), game.Show("label_Cost"));
				// Trophies to win: 30, moved by a tenth of the difference (Rival has as many as Chief, Demo 95 fewer).
				Assert.Equal(first == "Rival" ? "30" : "21", Text(game, "label_Trophys_Get"));

				// Next charges again and finds the other village.
				game.Do("click Button_Next");
				Assert.True(game.WaitFor(() => InBattle(game) && game.Show("label_Golds_Panel").Contains("text=\"1450\"")), game.Errors);
				Assert.Equal(first == "Rival" ? "Demo" : "Rival", Text(game, "label_Name"));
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
				int left = int.Parse(Text(game, "Soldier_0/label_Count").TrimStart('x'));
				Assert.True(left > 0 && left < 10, game.Show("Soldier_0/label_Count"));
				game.Do("wait 2");
				Assert.True(SecondsLeft(game.Show("panel/label_Time")) > 170, game.Show("panel/label_Time"));
				Assert.True(Stored(game, "rival")["underAttackUntil"].IsLong || (int)Stored(game, "rival")["underAttackUntil"] > 0);
				game.Do("hold Point_2958 2", "tap Soldier_1", "hold Point_2962 2");
				int left0 = int.Parse(Text(game, "Soldier_0/label_Count").TrimStart('x'));
				int left1 = int.Parse(Text(game, "Soldier_1/label_Count").TrimStart('x'));
				int down = 15 - left0 - left1;
				// The cannon fires back and soldiers fall; buildings fall too.
				Assert.True(game.WaitFor(() => Standing(game) < down && Percent(game) > 0), down + " down, " + Standing(game) + " standing, "
					+ game.Show("label_DamagePercent"));

				game.Do("click Button_End");
				Assert.NotEqual("", game.Show("quitTipsPanel"));
				game.Do("click Button_Ok_QuitTips");
				Assert.True(game.WaitFor(() => game.Show("panel_Score") != ""), game.Errors);
				Assert.True(game.Show("label_DamggePercent2").Contains("%"), game.Show("label_DamggePercent2") + game.Show("panel_Score"));
				int percent = int.Parse(Text(game, "label_DamggePercent2").TrimEnd('%'));
				int stars = percent / 33;
				string[] starSprites = { "jiesuan05", "jiesuan03", "jiesuan07" };
				for (int i = 0; i < 3; i++)
					Assert.Equal(i < stars, game.Show("star_Score_" + i).Contains(starSprites[i]));
				int gold = int.Parse(Text(game, "label_Golds"));
				int cup = stars > 0 ? 30 : -30;
				Assert.Equal((cup > 0 ? "+" : "") + cup, Text(game, "label_Trophys"));
				// Every soldier put down is lost and leaves Chief's camp; the loot and trophies moved.
				JsonData chief = Stored(game, "chief");
				Assert.Equal(left0, (int)chief["soldiers"][0]["amount"]);
				Assert.Equal(left1, (int)chief["soldiers"][1]["amount"]);
				Assert.Equal(100 + cup, (int)chief["cup"]);
				JsonData rival = Stored(game, "rival");
				Assert.Equal(100 - cup, (int)rival["cup"]);
				Assert.Equal(1, rival["attackLog"].Count);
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

		/// <summary>Rival attacked Chief an hour ago and took 300 gold and 40 trophies, with these troops and record.</summary>
		static void Attacked(JsonData chief)
		{
			JsonData attack = new JsonData();
			attack["id"] = 1;
			attack["userName"] = "rival";
			attack["nickname"] = "Rival";
			attack["level"] = 1;
			attack["gold"] = 300;
			attack["elixir"] = 100;
			attack["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600;
			attack["data"] = "0_3.1|>1";
			attack["warTotal"] = 2;
			attack["cup"] = -40;
			attack["recordData"] = "0_1_2861_0.000|0_1_2861_3.000|0_1_2861_6.000|<20.000>3";
			attack["recordFlag"] = 1;
			chief["attackLog"] = List(attack);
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
				Assert.Equal("chief", (string)Stored(game, "rival")["attackLog"][0]["userName"]);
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
			JsonData demo = Player("demo_player", "Demo", 900, 5);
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

		static string Text(Play game, string name)
		{
			string shown = game.Show(name);
			int at = shown.IndexOf("text=\"") + 6;
			return shown.Substring(at, shown.IndexOf('"', at) - at);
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

		static int Percent(Play game) { return int.Parse(Text(game, "mDamageRoot/label_DamagePercent").TrimEnd('%')); }

		/// <summary>"2m46s" as seconds.</summary>
		static int SecondsLeft(string shown)
		{
			string t = shown.Substring(shown.IndexOf("text=\"") + 6).TrimEnd('"');
			int m = t.Contains("m") ? int.Parse(t.Substring(0, t.IndexOf('m'))) : 0;
			return m * 60 + int.Parse(t.Substring(t.Contains("m") ? t.IndexOf('m') + 1 : 0).TrimEnd('s'));
		}
	}

	/// <summary>The rules a battle's figures rest on, through the game's Battle in a fresh engine world.</summary>
	public class BattleRuleTests
	{
		/// <summary>A Battle with the labels and panels it writes to, awake in the given mode.</summary>
		static Battle NewBattle(BattleMode mode)
		{
			UnityEngine.Engine.SaveFolder = Path.Combine(Path.GetTempPath(), "game-rules-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Engine.Reset();
			Map.M_BattleMode = mode;
			UnityEngine.GameObject go = new UnityEngine.GameObject("Battle");
			go.active = false;
			Battle battle = go.AddComponent<Battle>();
			foreach (System.Reflection.FieldInfo f in typeof(Battle).GetFields())
			{
				if (f.FieldType == typeof(UnityEngine.GameObject)) f.SetValue(battle, new UnityEngine.GameObject(f.Name));
				else if (f.FieldType == typeof(UILabel)) f.SetValue(battle, new UnityEngine.GameObject(f.Name).AddComponent<UILabel>());
				else if (f.FieldType == typeof(UISprite[]))
					f.SetValue(battle, new UISprite[] { new UnityEngine.GameObject().AddComponent<UISprite>(),
						new UnityEngine.GameObject().AddComponent<UISprite>(), new UnityEngine.GameObject().AddComponent<UISprite>() });
			}
			go.active = true;
			return battle;
		}

		/// <summary>The buildings of the village and their lives, as Battle.Init counts them.</summary>
		static void Village(Battle battle, params int[] lives)
		{
			System.Collections.Generic.Dictionary<string, bool> all = new System.Collections.Generic.Dictionary<string, bool>();
			int total = 0;
			for (int i = 0; i < lives.Length; i++)
			{
				all["BattleLife_" + (i + 1)] = false;
				total += lives[i];
			}
			typeof(Battle).GetField("totalLifeDic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(battle, all);
			typeof(Battle).GetField("totalBuildingLifes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(battle, total);
		}

		[Fact]
		public void ThePercentIsTheLivesOfTheFallenBuildingsAndAStarComesWithEachWhole33()
		{
			Battle battle = NewBattle(BattleMode.NetworkUser);
			Village(battle, 250, 100, 330, 320);
			battle.RefreshDamage(250, "BattleLife_1");
			Assert.Equal("25%", battle.label_DamagePercent.text);
			Assert.Equal("", battle.allStars[0].spriteName ?? "");
			battle.RefreshDamage(100, "BattleLife_2");
			Assert.Equal("35%", battle.label_DamagePercent.text);
			Assert.Equal("star_02", battle.allStars[0].spriteName);
			Assert.Equal("jiesuan05", battle.allStars_Score[0].spriteName);
			// A building counts once, however often it is reported fallen; an unknown one not at all.
			battle.RefreshDamage(100, "BattleLife_2");
			battle.RefreshDamage(500, "BattleLife_9");
			Assert.Equal("35%", battle.label_DamagePercent.text);
			battle.RefreshDamage(330, "BattleLife_3");
			Assert.Equal("68%", battle.label_DamagePercent.text);
			Assert.Equal("star_02", battle.allStars[1].spriteName);
			Assert.NotEqual("star_02", battle.allStars[2].spriteName);
		}

		[Fact]
		public void AReplayReadsBackEachRecordedTroopAndTheRecordsLength()
		{
			Battle battle = NewBattle(BattleMode.Replay);
			Map.ReplayBattleInfo = "1_2_2861_0.000|0_1_2900_1.500|<12.500>2";
			System.Collections.IEnumerator play = battle.PlayVideo();
			play.MoveNext();
			Assert.Equal(2, battle.ReplayDataList.Count);
			Assert.Equal(1, battle.ReplayDataList[0].type);
			Assert.Equal(2, battle.ReplayDataList[0].level);
			Assert.Equal(2861, battle.ReplayDataList[0].posIndex);
			Assert.Equal(0f, battle.ReplayDataList[0].time);
			Assert.Equal(0, battle.ReplayDataList[1].type);
			Assert.Equal(2900, battle.ReplayDataList[1].posIndex);
			Assert.Equal(1.5f, battle.ReplayDataList[1].time);
			Assert.Equal(12.5f, (float)typeof(Battle).GetField("endTime_Replay", System.Reflection.BindingFlags.Instance
				| System.Reflection.BindingFlags.NonPublic).GetValue(battle));
		}

		/// <summary>A path on a 20x20 map from row 9 column 5 to row 9 column 15, with the given cells walls.</summary>
		static System.Collections.Generic.List<short> PathPast(System.Func<int, int, bool> wall)
		{
			NewBattle(BattleMode.Level);
			Map.Clear();
			System.Collections.Generic.List<UnityEngine.Vector3> points = new System.Collections.Generic.List<UnityEngine.Vector3>();
			for (int i = 0; i < 400; i++) points.Add(UnityEngine.Vector3.zero);
			Map.InitMapInfo(20, 20, 0, points, points);
			for (int r = 0; r < 20; r++)
				for (int c = 0; c < 20; c++)
					Map.SetSingleMapsInfo(r, c, wall(r, c) ? CellState.Wall : CellState.OPEN);
			WayFinding finding = new WayFinding(20, 20, BuildingType.All, (Human)null);
			finding.SetBeginLocation(9, 5);
			finding.SetEndLocation(9, 15);
			Assert.True(finding.BeginAutoPathing());
			return finding.MyPath;
		}

		[Fact]
		public void APathGoesRoundAWallWithAGapAndThroughAWallWithout()
		{
			// A wall at column 10 from row 3 to row 16: the way round its end is shorter than breaking through.
			System.Collections.Generic.List<short> path = PathPast((r, c) => c == 10 && r >= 3 && r <= 16);
			Assert.Equal(9 * 20 + 15, path[0]);
			Assert.Equal(9 * 20 + 5, path[path.Count - 1]);
			Assert.DoesNotContain(path, i => i % 20 == 10 && i / 20 >= 3 && i / 20 <= 16);
			Assert.Contains(path, i => i % 20 == 10);
			// The whole column walled: the way leads through one wall cell, the one soldiers must break.
			path = PathPast((r, c) => c == 10);
			Assert.Single(path, i => i % 20 == 10);
			Assert.True(path.Count < 14, path.Count + " steps");
		}

		[Fact]
		public void InALocalBattleTheLostTroopsLeaveBarracksTxt()
		{
			Battle battle = NewBattle(BattleMode.Level);
			UnityEngine.GameObject managers = new UnityEngine.GameObject("Managers");
			managers.active = false;
			Managers.self = managers.AddComponent<Managers>();
			string barracks = Path.Combine(UnityEngine.Application.dataPath, "Barracks.txt");
			File.WriteAllLines(barracks, new[] { "{\"type\":0,\"objectId\":\"army0\"}", "{\"type\":1,\"objectId\":\"army0\"}",
				"{\"type\":0,\"objectId\":\"army0\"}", "{\"type\":0,\"objectId\":\"army1\"}", "{\"type\":1,\"objectId\":\"army0\"}" });
			System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			typeof(Battle).GetField("soldiersList", hidden).SetValue(battle, new System.Collections.Generic.List<AllSoldierNames> {
				AllSoldierNames.Soldiers_01, AllSoldierNames.Soldiers_02 });
			typeof(Battle).GetField("soldiersCount", hidden).SetValue(battle, new System.Collections.Generic.List<int> { 2, 1 });
			System.Collections.IEnumerator submit = (System.Collections.IEnumerator)typeof(Battle).GetMethod("SubmitData", hidden).Invoke(battle, null);
			while (submit.MoveNext()) { }
			Managers.self = null;
			Assert.Equal(new[] { "{\"type\":0,\"objectId\":\"army1\"}", "{\"type\":1,\"objectId\":\"army0\"}" }, File.ReadAllLines(barracks));
		}
	}
}
