using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>The developers' tools from their own starts: the level editor, the skill test, the test
	/// scenes and the 2D Toolkit demos; and the rules they rest on.</summary>
	public class ToolTests
	{
		/// <summary>The level editor opened on a new level (its start scene, Button_Enter).</summary>
		static Play Editor()
		{
			Play game = new Play(scene: "Editor_Script");
			game.Do("wait 1", "click Button_Enter");
			Assert.True(game.WaitFor(() => game.Scene == "LevelEditor" && game.Show("LevelEditor/dontTouch") == ""), game.Errors);
			return game;
		}

		/// <summary>Picks a building of the type and number and places it where the editor put it, or
		/// dragged that many pixels to the right.</summary>
		static void Place(Play game, string type, string number, string building, int drag = 0)
		{
			game.Do("type buildingType_PopList " + type);
			if (number != null) game.Do("type serialNumber_PopList " + number);
			game.Do("click Button_OK");
			string image = building + "/" + number + "_image(Clone)/" + building;
			if (drag != 0) game.Do("drag " + image + " " + drag + " 0");
			game.Do("tap Button(Clone)/button_ok");
		}

		static string Level(Play game, string id)
		{
			return File.ReadAllText(Path.Combine(game.SaveFolder, "Resources", "Level", id + ".txt"));
		}

		[Fact]
		public void TheLevelEditorPlacesBuildingsAndAHerosHouseSavesTheLevelAndOpensItAgain()
		{
			using (Play game = Editor())
			{
				Place(game, "Defense", "Defense_01", "Defense_0");
				Place(game, "Army", "Army_04", "Army_0", drag: 300);
				// The hero house's hero: Hero002 at level 5 with the skills Sk1001 (the default) and Sk1003.
				game.Do("tap Army_0/Army_04_image(Clone)/Army_0");
				Assert.Contains("text=\"None\"", game.Show("label_HaveHero"));
				game.Do("click Button_ShowHeroMenu", "type label_HeroId Hero002", "type label_HeroLevel 5",
					"click Button_SetHeroSkill", "click Sk1003", "click Button_LevelEditor_Close", "click Button_SaveHeroInfo");
				Assert.Contains("text=\"Sk1001,Sk1003,\"", game.Show("label_HeroSkillList"));
				// The range troops may not enter shows round the buildings, and hides.
				game.Do("click Button_ShowRange", "wait 1");
				Assert.NotEqual("", game.Show("LineRange/lineItem(Clone)"));
				game.Do("click Button_HideRange", "wait 1");
				Assert.Equal("", game.Show("LineRange/lineItem(Clone)"));
				game.Do("type small_Number_PopList 3", "click Button_ShowSavePanel", "click Button_SaveFile", "wait 1");
				Assert.Contains("text=\"Saved\"", game.Show("LevelEditorMenu/label_Warning"));

				string[] lines = Level(game, "Level_Big_1_1_3").Split('\n', StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal(3, lines.Length);
				Assert.StartsWith("Defense_0{", lines[0]);
				Assert.Contains("\"name\":\"Army_,Army_04\"", lines[1]);
				Assert.StartsWith("Hero_", lines[2]);
				Assert.Contains("\"heroID\":\"Hero002\",\"lv\":5,\"starLv\":1", lines[2]);
				Assert.Contains("\"skillInfo\":\"Sk1001,Sk1003,\"", lines[2]);

				game.Do("click Button_Back");
				Assert.True(game.WaitFor(() => game.Scene == "Editor_Script"), game.Errors);
				game.Do("wait 1", "click mCheck", "type label_big_number 1", "type label_big_difficulty 1", "type label_small_number 3", "click Button_Enter");
				Assert.True(game.WaitFor(() => game.Scene == "LevelEditor" && game.Show("LevelEditor/dontTouch") == ""), game.Errors);
				Assert.NotEqual("", game.Show("Defense_0"));
				Assert.Contains("selection=\"3\"", game.Show("small_Number_PopList"));
				game.Do("tap Army_0/Army_04_image(Clone)/Army_0");
				Assert.Contains("text=\"Hero\"", game.Show("label_HaveHero"));
				game.Do("click Button_ShowHeroMenu");
				Assert.Contains("text=\"Hero002\"", game.Show("label_HeroId"));
				// The old attack menu, with the attack's price for the town's level.
				game.Do("click Button_Attack");
				Assert.Contains("text=\"50\"", game.Show("BattleMenu/label_Price"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void APveBattleLoadsTheLevelTheEditorSaved()
		{
			string save;
			using (Play editor = Editor())
			{
				save = editor.SaveFolder;
				Place(editor, "Town", null, "Town_0");
				Place(editor, "Army", "Army_04", "Army_0", drag: 300);
				editor.Do("tap Army_0/Army_04_image(Clone)/Army_0", "click Button_ShowHeroMenu", "type label_HeroId Hero004", "click Button_SaveHeroInfo");
				editor.Do("click Button_ShowSavePanel", "click Button_SaveFile", "wait 1");
			}
			using (Play game = BattleTests.SignedIn(save: save))
			{
				BattleTests.ChooseFirstStage(game);
				Assert.True(game.WaitFor(() => BattleTests.InBattle(game)), game.Errors);
				// The editor's level: its town and hero house with its hero; none of the game's own stage (its cannon and mine).
				Assert.NotEqual("", game.Show("Town_0"));
				Assert.NotEqual("", game.Show("Army_0"));
				Assert.Equal("", game.Show("Defense_0"));
				Assert.Equal("", game.Show("Resource_0"));
				// Its hero house's hero comes out to defend.
				Assert.NotEqual("", game.Show("Hero004_Defense_0"));
			}
		}

		[Fact]
		public void TheEditorsStartWarnsOfALevelThatIsNotThere()
		{
			using (Play game = new Play(scene: "Editor_Script"))
			{
				game.Do("wait 1", "click mCheck", "type label_big_number 9", "type label_big_difficulty 9", "type label_small_number 9", "click Button_Enter", "wait 1");
				Assert.Equal("Editor_Script", game.Scene);
				Assert.Contains("text=\"No such level\"", game.Show("Editor_Script/label_Warning"));
			}
		}

		[Fact]
		public void ADeletedHeroHouseLeavesTheLevelWithItsHeroAndAHeroSavedTwiceIsOneLine()
		{
			using (Play game = Editor())
			{
				Place(game, "Army", "Army_04", "Army_0");
				Place(game, "Army", "Army_04", "Army_1", drag: 300);
				foreach (string house in new[] { "Army_0", "Army_1" })
					game.Do("tap " + house + "/Army_04_image(Clone)/" + house, "click Button_ShowHeroMenu", "click Button_SaveHeroInfo", "click Button_Close_HeroPanel");
				game.Do("click Button_ShowSavePanel", "click Button_SaveFile", "wait 1");
				Assert.Equal(2, Level(game, "Level_Big_1_1_1").Split('\n').Count(l => l.StartsWith("Hero_")));

				game.Do("tap Army_0/Army_04_image(Clone)/Army_0", "click Button_Delete");
				game.Do("click Button_ShowSavePanel", "click Button_SaveFile", "wait 1");
				string[] lines = Level(game, "Level_Big_1_1_1").Split('\n', StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal(2, lines.Length);
				Assert.StartsWith("Army_1{", lines[0]);
				string house1 = (string)Play.Member(game.Script("Army_1", "Army_04"), "ObjectId");
				Assert.Contains("\"houseObjectId\":\"" + house1 + "\"", lines[1]);
				Assert.Equal(lines, File.ReadAllText(Path.Combine(game.SaveFolder, "TempLevel.txt")).Split('\n', StringSplitOptions.RemoveEmptyEntries));
			}
		}

		[Fact]
		public void TheEditorsLevelsAndPlacesHaveTheirLimits()
		{
			using (Play game = Editor())
			{
				object menu = game.Script("LevelEditorMenu", "LevelEditorMenu");
				Func<int> levels = () => ((System.Collections.IList)Play.Member(Play.Member(menu, "level_PopList"), "items")).Count;
				game.Do("type buildingType_PopList Town");
				Assert.Equal(30, levels());
				game.Do("type buildingType_PopList Defense");
				foreach (var limit in new[] { ("Defense_01", 30), ("Defense_02", 9), ("Defense_06", 1) })
				{
					game.Do("type serialNumber_PopList " + limit.Item1);
					Assert.Equal(limit.Item2, levels());
				}
				game.Do("type buildingType_PopList Army", "type serialNumber_PopList Army_04");
				Assert.Equal(1, levels());
				game.Do("type buildingType_PopList Obstacle");
				Assert.Equal(1, levels());

				// One town; a building on top of it cannot be set down until it is moved off.
				Place(game, "Town", null, "Town_0");
				Place(game, "Town", null, "Town_1");
				Assert.Equal("", game.Show("Town_1"));
				Place(game, "Defense", "Defense_01", "Defense_0");
				Assert.NotEqual("", game.Show("Defense_0/Button(Clone)"));
				game.Do("drag Defense_0/Defense_01_image(Clone)/Defense_0 300 0", "tap Button(Clone)/button_ok");
				Assert.Equal("", game.Show("Defense_0/Button(Clone)"));

				// A level set by hand stays within the type's levels.
				game.Do("tap Defense_0/Defense_01_image(Clone)/Defense_0", "type label_Level_Reset 99", "click Button_OK_SetBuilding");
				Assert.Contains("text=\"30\"", game.Show("label_Level_Reset"));
				game.Do("type label_Level_Reset 0", "click Button_OK_SetBuilding");
				Assert.Contains("text=\"1\"", game.Show("label_Level_Reset"));
				Assert.Equal((byte)1, Play.Member(game.Script("Defense_0", "Defense_01"), "Level"));
			}
		}

		/// <summary>The skill test from its boot: Hero004 picked to attack (with its star, level and skills) and to
		/// defend, then the fight's map.</summary>
		static Play SkillTest(string skills, string star = "1", string level = "1")
		{
			Play game = new Play(scene: "First_SkillTest");
			Assert.True(game.WaitFor(() => game.Scene == "Start_SkillTest"), game.Errors);
			game.Do("click Attack_3/mCheckBox", "type Attack_3/label_StarLevel " + star, "type Attack_3/label_Level " + level, "click Attack_3/Button_Skill");
			foreach (string skill in skills.Split(',')) game.Do("click " + skill);
			game.Do("click Button_Close", "click Defense_3/mCheckBox", "click Button_Next");
			Assert.True(game.WaitFor(() => game.Scene == "Battle_SkillTest" && game.Show("loadingObj") == ""), game.Errors);
			return game;
		}

		/// <summary>The attacker put down: its button, then a tap on the map near the defender (map point 30,30).</summary>
		static void PutDown(Play game)
		{
			game.Do("click Attack_0 PutDownHero", "tap Point_" + (32 * 97 + 32));
		}

		[Fact]
		public void TheSkillTestsHeroesPickedFightWithTheirSkills()
		{
			using (Play game = SkillTest("Sk1001,Sk1002", star: "2", level: "3"))
			{
				Assert.Equal("Yes", game.Prefs("SaveLocal"));
				Assert.Contains("text=\"Hero004\"", game.Show("Battle_SkillTest/Attack_0/label_Name"));
				Assert.Contains("text=\"2\"", game.Show("Battle_SkillTest/Attack_0/label_StarLevel"));
				Assert.Contains("text=\"3\"", game.Show("Battle_SkillTest/Attack_0/label_Level"));
				Assert.Equal("", game.Show("Battle_SkillTest/Attack_1"));
				Assert.NotEqual("", game.Show("Town_0"));
				object defender = game.Script("Hero004_Defense_0", "Hero004");
				Assert.Equal(30, Convert.ToInt32(Play.Member(defender, "Raw")));
				Assert.Equal(30, Convert.ToInt32(Play.Member(defender, "Column")));

				// Not on the Town (at 48,48): the refusal shows and the hero stays to be put down.
				game.Do("click Attack_0 PutDownHero", "tap Point_" + (48 * 97 + 48), "wait 0.5");
				Assert.Equal("Troops cannot be placed here", game.Text("label_Broadcast(Clone)"));
				Assert.Equal("", game.Show("Hero004_0"));
				PutDown(game);
				Assert.Equal("", game.Show("Battle_SkillTest/Attack_0"));
				object attacker = game.Script("Hero004_0", "Hero004");
				Assert.Equal(2, Convert.ToInt32(Play.Member(attacker, "StarLevel")));
				Assert.NotEqual("", game.Show("Sk1002<Hero004_0>"));
				Assert.True(game.WaitFor(() => game.Show("Hero004_Defense_0") == "", 30), game.Errors);
				Assert.True((int)Play.Member(attacker, "Life") > 0);

				game.Do("click Button_PreviousScene");
				Assert.True(game.WaitFor(() => game.Scene == "Start_SkillTest"), game.Errors);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		/// <summary>Every hero the tables hold put down in the skill test, each at a star of 1 to 5 and with a skill of its own
		/// (Hero001 with Sk1001, ...), against five strong defenders: each one fights and uses its skill, the one that
		/// hits back when struck (Sk1014) and the one that raises a fallen hero (Sk1004) too.</summary>
		[Fact]
		public void EveryHeroAtEachStarFightsWithEachSkill()
		{
			using (Play game = new Play(scene: "First_SkillTest"))
			{
				Assert.True(game.WaitFor(() => game.Scene == "Start_SkillTest"), game.Errors);
				for (int i = 0; i < 24; i++)
					game.Do("click Attack_" + i + "/mCheckBox", "type Attack_" + i + "/label_StarLevel " + (i % 5 + 1),
						"click Attack_" + i + "/Button_Skill", "click Sk1" + (i + 1).ToString("000"), "click Button_Close");
				foreach (int i in new[] { 0, 3, 8, 10, 20 })
					game.Do("click Defense_" + i + "/mCheckBox", "type Defense_" + i + "/label_StarLevel 5", "type Defense_" + i + "/label_Level 100");
				game.Do("click Button_Next");
				Assert.True(game.WaitFor(() => game.Scene == "Battle_SkillTest" && game.Show("loadingObj") == ""), game.Errors);
				List<object> heroes = new List<object>();
				for (int i = 0; i < 24; i++)
				{
					string hero = "Hero" + (i + 1).ToString("000");
					game.Do("click Attack_" + i + " PutDownHero", "tap Point_" + ((36 + i / 6) * 97 + 26 + i % 6 * 3));
					object put = game.Script(hero + "_" + i, hero);
					Assert.Equal(i % 5 + 1, Convert.ToInt32(Play.Member(put, "StarLevel")));
					heroes.Add(put);
				}
				Assert.True(game.WaitFor(() => heroes.TrueForAll(h => Play.Member(h, "curUseSkill") != null) || game.Errors != "", 30),
					"no skill used by " + string.Join(", ", heroes.FindAll(h => Play.Member(h, "curUseSkill") == null)));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		/// <summary>A hero's first blow with its skill (Hero004 hits for 30): Strike's function strikes for 1.5 of the
		/// damage (45), Fire Shot's flies and strikes for 2 (60), Battle Cry's buff makes the blow half as hard again (45).</summary>
		[Theory]
		[InlineData("Sk1001", 45)]
		[InlineData("Sk1010", 60)]
		[InlineData("Sk1002", 45)]
		public void ASkillStrikesForItsFactorOfTheHerosDamage(string skill, int firstBlow)
		{
			using (Play game = SkillTest(skill))
			{
				object defender = game.Script("Hero004_Defense_0", "Hero004");
				PutDown(game);
				Assert.True(game.WaitFor(() => (int)Play.Member(defender, "Life") < 400, 10), game.Errors);
				Assert.Equal(400 - firstBlow, (int)Play.Member(defender, "Life"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		/// <summary>Each test scene and demo from its own start: what a person does, and what then shows.</summary>
		[Theory]
		[InlineData("Test4", "type label_Action Attack|type label_Direction Left|click Button_Play", "mAnimation", "CurrentClip=\"Hero001_1_Attack_Left\"")]
		[InlineData("Test6", "tap mSprite", "mSprite", "collection=\"mCollectionData2\"")]
		[InlineData("Test6", "tap mSprite|tap mSprite right", "mSprite", "collection=\"mCollectionData1\"")]
		[InlineData("Test_FirstPay", "click Test_FirstPay", "imageFisrtPay", "spriteName=\"image_firstpay_en\"")]
		[InlineData("Test_0", "click OnBtnFirstPayClick", "imageFisrtPay", "spriteName=\"image_firstpay_en\"")]
		[InlineData("Test_0", "click OnBtnHeroBookClick", "mSkillDetailPanel", "(active)")]
		[InlineData("tk2dDemoButtonController", "click SpinLeft|wait 1", "tk2dDemoButtonController", ", 4.2, ")]
		[InlineData("tk2dDemoButtonController", "click SpinRight|wait 1|click StopSpinning|wait 1", "tk2dDemoButtonController", ", 355.8, ")]
		[InlineData("tk2dDemoReloadController", "click SpinLeft|wait 1|click Reload|wait 1", "tk2dDemoButtonController", "tk2dDemoButtonController (active), tk2dDemoButtonController")]
		public void ATestSceneOrDemoDoesWhatItsHandlersSay(string scene, string commands, string obj, string shows)
		{
			using (Play game = new Play(scene: scene))
			{
				game.Do("wait 1");
				game.Do(commands.Split('|'));
				Assert.Contains(shows, game.Show(obj));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheSkillCardShowsTheSkillTypedAndItsEffect()
		{
			using (Play game = new Play(scene: "SkillEffectItem"))
			{
				game.Do("wait 1", "type selectSkill Sk1010", "click SkillEffectItem");
				Assert.Contains("text=\"Fire Shot\"", game.Show("mSkillName"));
				Assert.Contains("spriteName=\"Sk1010\"", game.Show("mSkillIcon"));
				Assert.Equal("", game.Show("effect_10"));
				// Risen to its stop, the card shows the skill's effect (its id's last digits), then goes.
				game.Do("wait 1.2");
				Assert.NotEqual("", game.Show("effect_10"));
				game.Do("wait 1");
				Assert.Equal("", game.Show("SkillEffectItem"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheJalvalinTestOpensItsPanelsOnItsOwnData()
		{
			using (Play game = new Play(scene: "Test_JALVALIN"))
			{
				game.Do("wait 1");
				Assert.Contains("text=\"1000\"", game.Show("LabelNumTest"));
				Assert.Equal("", game.Show("BattleMenu_JALVALIN"));
				game.Do("click OnClickBattle");
				Assert.Contains("text=\"0/20\"", game.Show("EnergyNum"));
				// The test data's one open map is lit and picked, and its first stage stands under its first difficulty.
				Assert.NotEqual("", game.Show("Big_0/LevelLight"));
				Assert.Contains("text=\"Green Valley\"", game.Show("LevelName"));
				game.Do("click OnBigMapEnter", "click DifficultyLevel_0", "click OnEnterSmallMap");
				Assert.Contains("text=\"Stage 1\"", game.Show("ButtonBattle_0/LabelName"));
				game.Do("click OnClose");
				Assert.Equal("", game.Show("BattleMenu_JALVALIN"));
				game.Do("click OnClickChests");
				Assert.Contains("text=\"Free 1\"", game.Show("TreasureHunt/CountDowmLable"));
				game.Do("click OnClickHero");
				Assert.Contains("text=\"Free 5/5\"", game.Show("CountDowmLable1"));
				game.Do("click OnClickEquipment", "click EquipmentStrengthen/equipmentGrid/100/EquipmentItem(Clone)");
				Assert.Contains("text=\"Bronze Sword\"", game.Show("mEquipmentName"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void Test0sHeroFormButtonLoadsTheTipsWithoutTheTables()
		{
			using (Play game = new Play(scene: "Test_0"))
			{
				game.Do("wait 1");
				Assert.Equal("", game.Invoke("Config", "GetString", "Text_UI10001"));
				game.Do("click OnBtnHeroFormClick");
				Assert.Contains("\"tMessage\":\"Info\"", (string)game.Invoke("Config", "GetString", "Text_UI10001"));
			}
		}
	}
}
