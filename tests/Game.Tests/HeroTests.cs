using System;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	/// <summary>The heroes' and equipment's jobs in the village, the tavern, the treasure hunt and the hero book.</summary>
	public class HeroTests
	{
		static JsonObject Hero(string uid, int stars)
		{
			return new JsonObject { ["uid"] = uid, ["heroID"] = "Hero004", ["lv"] = 1, ["starLv"] = stars, ["starExp"] = 0, ["exp"] = 0,
				["onFight"] = "NONE", ["reviverEndTime"] = 0 };
		}

		static JsonObject Sword(string uid)
		{
			return new JsonObject { ["uid"] = uid, ["equipmentID"] = "Eq001", ["lv"] = 1, ["masterUID"] = "" };
		}

		static JsonObject First(JsonObject user, string list) { return user[list].AsArray()[0].AsObject(); }

		[Fact]
		public void AHeroGoesIntoTheLineUpTheListsGrowAndAllHeroesReviveAndAfterARestartItStandsByItsHouse()
		{
			Play game = ArmyVillage.Start(user => {
				JsonObject resting = Hero("resting", 1);
				resting["reviverEndTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 100;
				user["heroes"].AsArray().Add(resting);
				user["equipmentSlotNum"] = 45;
			});
			try
			{
				game.Do("click Button_Hero", "wait 1");
				Assert.Contains("text=\"Heroes 2/10\"", game.Show("FormHero/label_Title"));
				Assert.Contains("text=\"Hero 004\"", game.Show("FormHero/label_Name"));
				Assert.Contains("text=\"To battle (0/1)\"", game.Show("FormHero/mBtnFightText"));
				game.Do("click FormHero/HeroToFight", "click FormHero/OnClickSortButton");
				Assert.Contains("text=\"Rest (1/1)\"", game.Show("FormHero/mBtnFightText"));
				game.Do("click FormHero/Close", "wait 2");
				Assert.Equal("army04", (string)First(ArmyVillage.User(game), "heroes")["onFight"]);
				Assert.NotEqual("", game.Show("Hero004(Clone)"));

				// One slot more than the player has: buying it gives five more.
				game.Do("click Button_Hero", "wait 1", "click FormHero/heroGrid/110", "click BtnOKClick", "wait 1");
				Assert.Contains("text=\"Heroes 2/15\"", game.Show("FormHero/label_Title"));
				Assert.Contains("text=\"450\"", game.Show("label_TotalGems"));
				// 45 equipment slots: the sixth page holds only the locked one.
				game.Do("click FormHero/equipmentGrid/105/EquipmentItem(Clone)", "click BtnOKClick", "wait 1");
				Assert.Contains("text=\"150\"", game.Show("label_TotalGems"));
				Assert.Contains("spriteName=\"hero_frame_1\"", game.Show("FormHero/heroGrid/101/sprite_Bg"));
				Assert.NotEqual("", game.Show("FormHero/heroGrid/101/powerBarRoot"));
				game.Do("click FormHero/OnReviverAllHeroClick", "click BtnOKClick", "wait 1");
				Assert.Contains("text=\"149\"", game.Show("label_TotalGems"));
				Assert.Equal("", game.Show("FormHero/heroGrid/101/powerBarRoot"));
				game.Do("click FormHero/Close", "wait 1");
				JsonObject user = ArmyVillage.User(game);
				Assert.Equal(15, (int)user["heroSlotNum"]);
				Assert.Equal(50, (int)user["equipmentSlotNum"]);
				Assert.Equal(0, (long)user["heroes"].AsArray()[1]["reviverEndTime"]);

				game = ArmyVillage.Restart(game);
				Assert.NotEqual("", game.Show("Hero004(Clone)"));
				game.Do("click Button_Hero", "wait 1");
				Assert.Contains("text=\"Heroes 2/15\"", game.Show("FormHero/label_Title"));
				Assert.Contains("text=\"Rest (1/1)\"", game.Show("FormHero/mBtnFightText"));
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void FeedingHeroesToAHeroRaisesItsStarExpAndTheyGo()
		{
			using (Play game = ArmyVillage.Start(user => {
				user["heroes"].AsArray().Add(Hero("food1", 1));
				user["heroes"].AsArray().Add(Hero("food2", 3));
			}))
			{
				game.Do("click Button_Hero", "wait 1", "click FormHero/heroGrid/100", "click FormHero/OpenUpgradeForm", "wait 1");
				string main = (string)First(ArmyVillage.User(game), "heroes")["uid"];
				Assert.Contains("text=\"Star level:3\"", game.Show("labelCurLevel"));
				Assert.Contains("text=\"0/300\"", game.Show("labelBarValue"));
				game.Do("click OnAddFoodClick", "click mParentGrid/100", "click mParentGrid/101", "click OnOKClick");
				// 50 and 150 for a 1-star and a 3-star Hero004, each a fifth more for the same hero, rounded up
				// from the game's float: 61 and 180.
				Assert.Contains("text=\"+ 241\"", game.Show("labelAddStarExp"));
				game.Do("click OnEatFoodClick", "wait 3", "click mEffectForm", "wait 1");
				Assert.Contains("text=\"241/300\"", game.Show("labelBarValue"));
				Assert.Contains("text=\"Heroes 1/10\"", game.Show("FormHero/label_Title"));
				game.Do("wait 1");
				JsonArray heroes = ArmyVillage.User(game)["heroes"].AsArray();
				Assert.Single(heroes);
				Assert.Equal(main, (string)heroes[0]["uid"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void EquipmentWornAddsToTheHerosFiguresAndSoldGivesGold()
		{
			using (Play game = ArmyVillage.Start(user => user["equipments"] = new JsonArray(Sword("sword1"))))
			{
				game.Do("click Button_Hero", "wait 1");
				Assert.Contains("text=\"Damage per second: [E9E329]50[-]\"", game.Show("FormHero/label_dps"));
				game.Do("click FormHero/equipmentGrid/100/EquipmentItem(Clone)");
				Assert.Contains("text=\"Not equipped\"", game.Show("subEquipmentDetailForm/mMaster"));
				game.Do("click OnEquipBtnClick", "wait 1");
				Assert.Contains("text=\"Damage per second: [E9E329]50[-][00ff00] + 10[-]\"", game.Show("FormHero/label_dps"));
				Assert.Contains("text=\"Health       [E9E329]600[-][00ff00] + 20[-]\"", game.Show("FormHero/label_hp"));
				JsonObject user = ArmyVillage.User(game);
				Assert.Equal((string)First(user, "heroes")["uid"], (string)First(user, "equipments")["masterUID"]);

				game.Do("click FormHero/equipmentGrid/100/EquipmentItem(Clone)", "click OnEquipBtnClick", "wait 1");
				Assert.Contains("text=\"Damage per second: [E9E329]50[-]\"", game.Show("FormHero/label_dps"));
				Assert.Equal("", (string)First(ArmyVillage.User(game), "equipments")["masterUID"]);

				game.Do("click FormHero/equipmentGrid/100/EquipmentItem(Clone)", "click OnSaleBtnClick", "wait 1");
				Assert.Contains("text=\"1600\"", game.Show("label_TotalGolds"));
				Assert.Empty(ArmyVillage.User(game)["equipments"].AsArray());
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void StrengtheningEquipmentCostsCoinsAndAGemForASureLevel()
		{
			using (Play game = ArmyVillage.Start(user => {
				user["level"] = 3;
				user["equipments"] = new JsonArray(Sword("sword1"));
			}))
			{
				game.Do("click Button_Equip", "wait 1", "click EquipmentStrengthen/equipmentGrid/100/EquipmentItem(Clone)");
				Assert.Contains("text=\"Iron Sword\"", game.Show("mEquipmentName"));
				Assert.Contains("text=\"100\"", game.Show("mCostCoin"));
				game.Do("click OnButton1", "wait 2");
				Assert.Contains("text=\"Level :  [FFFF00]2[-]  [55BE42]->  3[-]\"", game.Show("mCurLevel"));
				Assert.Contains("text=\"1400\"", game.Show("label_TotalGolds"));
				Assert.Equal(2, (int)First(ArmyVillage.User(game), "equipments")["lv"]);

				game.Do("click mCheckBox", "click OnButton1", "wait 2");
				Assert.Contains("text=\"Level :  [FFFF00]3[-]\"", game.Show("mCurLevel"));
				Assert.Contains("text=\"1200\"", game.Show("label_TotalGolds"));
				Assert.Contains("text=\"499\"", game.Show("label_TotalGems"));
				Assert.Equal(3, (int)First(ArmyVillage.User(game), "equipments")["lv"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ATavernRecruitIsFreeOnceAndThenPaidAndItsCoolDownOutlastsARestart()
		{
			Play game = ArmyVillage.Start();
			try
			{
				game.Do("click Button_Recruit", "wait 1");
				Assert.Contains("text=\"Free 1\"", game.Show("CountDowmLable2"));
				game.Do("click OnHeroRecreation2", "wait 3");
				Assert.Contains("text=\"Hero 004\"", game.Show("ResultHeroName"));
				Assert.Contains("text=\"23h59m\"", game.Show("CountDowmLable2"));
				game.Do("click OnResultClose", "click OnHeroRecreation2");
				Assert.Contains("text=\"Recruit a hero for 50 gems?\"", game.Show("HeroRecreation/TipsPanel/TipsLable"));
				game.Do("click HeroRecreation/TipsPanel/OnTipsOK", "wait 3", "click OnResultClose", "click HeroRecreation/OnClose", "wait 1");
				Assert.Contains("text=\"450\"", game.Show("label_TotalGems"));
				JsonArray heroes = ArmyVillage.User(game)["heroes"].AsArray();
				Assert.Equal(3, heroes.Count);
				Assert.Equal(2, (int)heroes[1]["starLv"]);
				game.Do("click Button_Hero", "wait 1");
				Assert.Contains("text=\"Heroes 3/10\"", game.Show("FormHero/label_Title"));

				game = ArmyVillage.Restart(game);
				game.Do("click Button_Recruit", "wait 1");
				Assert.Contains("text=\"23h5", game.Show("CountDowmLable2"));
				Assert.Contains("text=\"Free 5/5\"", game.Show("CountDowmLable1"));
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void ARecoveringHeroIsRevivedAtOnceWithGems()
		{
			using (Play game = ArmyVillage.Start(user => {
				First(user, "heroes")["onFight"] = "army04";
				First(user, "heroes")["reviverEndTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 100;
			}))
			{
				game.Do("tap Hero004(Clone)", "wait 1", "tap ToolsManagers/HeroRecover", "wait 1");
				Assert.Contains("text=\"Recover [00FF00]Hero 004[-] now?\"", game.Show("label_Text_HeroRecover"));
				Assert.Contains("text=\"1\"", game.Show("label_Cost_HeroRecover"));
				game.Do("click Button_BuyGems_HeroRecover", "wait 1");
				Assert.Contains("text=\"499\"", game.Show("label_TotalGems"));
				Assert.Equal(0, (long)First(ArmyVillage.User(game), "heroes")["reviverEndTime"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ATreasureChestGivesEquipmentAndItsFreeCoolDownShows()
		{
			using (Play game = ArmyVillage.Start())
			{
				game.Do("click Button_TreasureHunt", "wait 1");
				Assert.Contains("text=\"Free 1\"", game.Show("TreasureHunt/CountDowmLable"));
				game.Do("click OnTreasureHunt", "wait 3");
				Assert.Contains("text=\"Iron Sword\"", game.Show("ResultName"));
				Assert.Contains("text=\"23h59m\"", game.Show("TreasureHunt/CountDowmLable"));
				game.Do("click TreasureHunt/ResultPanel/OnResultClose", "click TreasureHunt/OnClose", "wait 1");
				Assert.Equal("Eq001", (string)First(ArmyVillage.User(game), "equipments")["equipmentID"]);
				game.Do("click Button_Hero", "wait 1", "click FormHero/equipmentGrid/100/EquipmentItem(Clone)");
				Assert.Contains("text=\"Iron Sword\"", game.Show("subEquipmentDetailForm/mName"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheHeroBookShowsAHerosFiguresAndSkillsAndGoesBackToTheVillage()
		{
			using (Play game = ArmyVillage.Start())
			{
				game.Do("click Button_HeroBook");
				Assert.True(game.WaitFor(() => game.Show("mLblName").Contains("Hero 004")), game.Errors);
				Assert.Equal("HeroBookScene", game.Scene);
				Assert.Contains("text=\"Hero 004\"", game.Show("mLblName"));
				Assert.Contains("text=\"A hero who fights up close.\"", game.Show("mLblIntro"));
				game.Do("click mSkill_0", "wait 1");
				Assert.Contains("text=\"Strike\"", game.Show("mSkillDetailPanel/mName"));
				Assert.Contains("text=\"Hits for 150% of the damage.\"", game.Show("mSkillDetailPanel/mDesc"));
				game.Do("click OnBtnCloseClick");
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic" && game.Show("label_PlayerName").Contains("Chief")), game.Errors);
				Assert.True(game.Errors == "", game.Errors);
			}
		}
	}
}
