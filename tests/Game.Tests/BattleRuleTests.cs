using System;
using System.Collections;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rules a battle rests on: through the game's Battle in a fresh engine world, or in a battle
	/// from the start whose troops, skills and buildings are looked at and called directly.</summary>
	public class BattleRuleTests
	{
		/// <summary>The first of a Map list (AllEnemyArmyMan, WallsList, ...) whose name starts so.</summary>
		static object Find(Play game, string list, string name)
		{
			foreach (object o in (IEnumerable)game.Static("Map", list))
				if (o.ToString().StartsWith(name)) return o;
			throw new ArgumentException("no " + name + " in " + list);
		}

		/// <summary>Chief's camp with these troops (type, count, ...), and the first PVE stage's village
		/// (Resources/Level/Level_Big_1_1_1: town 48,48, cannon 47,43, gold mine 47,53, elixir collector 43,47,
		/// walls along row 41 on every other column from 43 to 53) loaded to attack.</summary>
		static Play InStage(Action<JsonObject> change, params int[] troops)
		{
			Play game = BattleTests.SignedIn(change: u => {
				u["soldiers"] = BattleTests.Soldiers(troops);
				if (change != null) change(u);
			});
			BattleTests.ChooseFirstStage(game);
			Assert.True(game.WaitFor(() => BattleTests.InBattle(game)), game.Errors);
			return game;
		}

		[Fact]
		public void ATroopGoesForItsFavouriteKindOfBuildingOverANearerOne()
		{
			// One each of Soldiers_01 (any building), _03 (resources), _04 (walls) and _05 (defences), put down
			// south of the town, which is the nearest building there.
			using (Play game = InStage(null, 0, 1, 2, 1, 3, 1, 4, 1))
			{
				for (int i = 0; i < 4; i++) game.Do("tap Soldier_" + i, "tap Point_5674");
				game.Do("wait 0.5");
				string[] soldiers = { "Soldiers_01", "Soldiers_03", "Soldiers_04", "Soldiers_05" };
				string[] targets = { "Town_0 ", "Resource_", "Wall_", "Defense_0 " };
				for (int i = 0; i < 4; i++)
				{
					object target = Play.Member(Find(game, "AllEnemyArmyMan", soldiers[i]), "TargetBuilding");
					Assert.True(target != null && target.ToString().StartsWith(targets[i]), soldiers[i] + " goes for " + target);
				}
			}
		}

		[Fact]
		public void ASkillsSplashHurtsWhatStandsWithinItsRangeAndNotBeyond()
		{
			// Hero009's Fire Shot at the wall at 41,47: twice the hero's 25 damage a second, to all that stands
			// within two cells of it (a wall each side and the collector at 43,47), and to nothing further.
			using (Play game = InStage(u => BattleTests.Hero(u, "army5", 39, 55, "Hero009"), 0, 1))
			{
				game.Do("tap Soldier_0", "tap Point_5674", "wait 0.2");
				object hero = Find(game, "AllEnemyArmyMan", "Hero009");
				object skill = null;
				foreach (object s in (IEnumerable)Play.Member(hero, "mSkillList"))
					if (s.ToString().StartsWith("Sk1010")) skill = s;
				Play.Call(skill, "UseTheSkill", false, null, hero, null, Find(game, "WallsList", "Wall_2 "), 1f, "");
				int[] lives = new int[6];
				for (int i = 0; i < 6; i++) lives[i] = Convert.ToInt32(Play.Member(Find(game, "WallsList", "Wall_" + i + " "), "Life"));
				Assert.Equal(new[] { 300, 250, 250, 250, 300, 300 }, lives);
				Assert.Equal(350, Convert.ToInt32(Play.Member(Find(game, "BuildingList", "Resource_1 "), "Life")));
				Assert.Equal(1000, Convert.ToInt32(Play.Member(Find(game, "BuildingList", "Town_0 "), "Life")));
			}
			// The defender's Hero018 casts Blood Blast with the attacking troops far off: it hits none of them, and
			// its own life is paid only for those it hits.
			JsonObject rival = BattleTests.Player("rival", "Rival", 800, 100, 0, 8);
			BattleTests.Hero(rival, "army4", 55, 39, "Hero018");
			using (Play game = BattleTests.SignedIn(others: rival))
			{
				game.Do("click Button_Attack", "click OnBattleSearch");
				Assert.True(game.WaitFor(() => BattleTests.InBattle(game)), game.Errors);
				game.Do("tap Soldier_0", "hold Point_2958 3");
				object guard = Find(game, "AllDefenseHero", "Hero018");
				object skill = null;
				foreach (object s in (IEnumerable)Play.Member(guard, "mSkillList"))
					if (s.ToString().StartsWith("Sk1018")) skill = s;
				int life = Convert.ToInt32(Play.Member(guard, "Life"));
				Play.Call(skill, "UseTheSkill", false, null, guard, null, null, 1f, "");
				Assert.Equal(life, Convert.ToInt32(Play.Member(guard, "Life")));
			}
		}

		[Fact]
		public void BuffsMultiplyOrDivideTheAttackAndWalkingOfWhomTheyAreOnWhileTheyLast()
		{
			using (Play game = InStage(null, 3, 1))
			{
				game.Do("tap Soldier_0", "tap Point_5674", "wait 0.2");
				object soldier = Find(game, "AllEnemyArmyMan", "Soldiers_04");
				Type buff = soldier.GetType().Assembly.GetType("BuffStruct");
				// Rage 1.5 and Haste 2 for a second, Curse 1.25 (both divided) for two.
				foreach (string[] b in new[] { new[] { "Buff1002", "1.5", "1" }, new[] { "Buff1001", "2", "1" }, new[] { "Buff1005", "1.25", "2" } })
				{
					object data = Activator.CreateInstance(buff);
					buff.GetField("id").SetValue(data, Enum.Parse(buff.GetField("id").FieldType, b[0]));
					buff.GetField("damageFactor").SetValue(data, float.Parse(b[1], System.Globalization.CultureInfo.InvariantCulture));
					buff.GetField("duration").SetValue(data, float.Parse(b[2]));
					Play.Call(soldier, "AddBuff", data, 1);
				}
				Assert.Equal(1.2f, (float)Play.Call(soldier, "GetAttackFactor"), 3);
				Assert.Equal(1.6f, (float)Play.Call(soldier, "GetSpeedFactor"), 3);
				game.Do("wait 1.1");
				Assert.Equal(0.8f, (float)Play.Call(soldier, "GetAttackFactor"), 3);
				Assert.Equal(0.8f, (float)Play.Call(soldier, "GetSpeedFactor"), 3);
				game.Do("wait 1");
				Assert.Equal(1f, (float)Play.Call(soldier, "GetAttackFactor"), 3);
				Assert.Equal(1f, (float)Play.Call(soldier, "GetSpeedFactor"), 3);
			}
		}

		/// <summary>Calls a building's EnemyAttacks, as a blow that takes this much of its life.</summary>
		static void Hit(Play game, string list, string building, int damage)
		{
			Play.Call(Find(game, list, building + " "), "EnemyAttacks", damage);
		}

		[Fact]
		public void TheLootIsTheTownsStoresAndHalfTheMinesAndABlowTakesItsShareOfIt()
		{
			// Rival's town holds 800 gold and 600 elixir, its gold mine has filled up to 500 since it was built;
			// an attack may take all the town holds and half of what a mine or an elixir collector holds.
			using (Play game = BattleTests.SignedIn())
			{
				game.Do("click Button_Attack", "click OnBattleSearch");
				Assert.True(game.WaitFor(() => BattleTests.InBattle(game)), game.Errors);
				Assert.Equal("1050", game.Text("label_Golds_Get"));
				Assert.Equal("600", game.Text("label_Elixirs_Get"));
				// A blow of a tenth of the town's 1000 life takes a tenth of its stores; the one that brings it
				// down takes what is left.
				Hit(game, "TownList", "Town_0", 100);
				Assert.Equal("970", game.Text("label_Golds_Get"));
				Assert.Equal("540", game.Text("label_Elixirs_Get"));
				Assert.Equal("1580", game.Text("label_Golds_Panel"));
				Assert.Equal("660", game.Text("label_Elixirs_Panel"));
				Hit(game, "TownList", "Town_0", 900);
				Assert.Equal("250", game.Text("label_Golds_Get"));
				Assert.Equal("0", game.Text("label_Elixirs_Get"));
				// A quarter of the mine's 400 life: 62.5 of its 250, rounded to even.
				Hit(game, "BuildingList", "Resource_0", 100);
				Assert.Equal("188", game.Text("label_Golds_Get"));
				Assert.Equal("2362", game.Text("label_Golds_Panel"));
			}
		}

		/// <summary>A Battle with the labels and panels it writes to, awake in the given mode.</summary>
		static Battle NewBattle(BattleMode mode)
		{
			Fixtures.World();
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
