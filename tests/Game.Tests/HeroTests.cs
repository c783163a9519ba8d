/*
 * Drives the village game through a Play session and checks heroes, equipment, the tavern, the
 * treasure hunt and the hero book against the stored user and the labels on screen. Each UI test
 * starts from a user JSON that a callback may change before the village loads, then steps with
 * "click", "tap" and "wait" commands and reads widgets by path with Show, where an empty string
 * means the object is absent. The later tests skip the UI: Rows rebuilds the engine world with a
 * handful of config rows, and the rule classes are called directly so each number can be traced by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The heroes' and equipment's jobs in the village, the tavern, the treasure hunt and the hero book.</summary>
	public class HeroTests
	{
		/// <summary>
		/// A stored hero of kind Hero004 at level 1 with the given star count, out of the line-up,
		/// with no revive time left.
		/// </summary>
		static JsonObject Hero(string uid, int stars)
		{
			return new JsonObject { ["uid"] = uid, ["heroID"] = "Hero004", ["lv"] = 1, ["starLv"] = stars, ["starExp"] = 0, ["exp"] = 0,
				["onFight"] = "NONE", ["reviverEndTime"] = 0 };
		}

		/// <summary>
		/// An Iron Sword (Eq001) at level 1; an empty masterUID means no hero wears it.
		/// </summary>
		static JsonObject Sword(string uid)
		{
			return new JsonObject { ["uid"] = uid, ["equipmentID"] = "Eq001", ["lv"] = 1, ["masterUID"] = "" };
		}

		/// <summary>
		/// The first element of the named array in the user JSON, such as the starting hero or the
		/// first equipment.
		/// </summary>
		static JsonObject First(JsonObject user, string list) { return user[list].AsArray()[0].AsObject(); }

		[Fact]
		public void AHeroGoesIntoTheLineUpTheListsGrowAndAllHeroesReviveAndAfterARestartItStandsByItsHouse()
		{
			// The resting hero's revive ends 100 seconds from now, so it shows a power bar and
			// counts toward the revive-all price. With 45 equipment slots the last page holds a
			// single locked slot.
			Play game = ArmyVillage.Start(user => {
				JsonObject resting = Hero("resting", 1);
				resting["reviverEndTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 100;
				user["heroes"].AsArray().Add(resting);
				user["equipmentSlotNum"] = 45;
			});
			// try/finally instead of using, because game is replaced by Restart and the session
			// open at the end is the one that must be disposed.
			try
			{
				game.Do("click Button_Hero", "wait 1");
				Assert.Contains("text=\"Heroes 2/10\"", game.Show("FormHero/label_Title"));
				Assert.Contains("text=\"Hero 004\"", game.Show("FormHero/label_Name"));
				// "0/1" is heroes in the line-up out of the places for them.
				Assert.Contains("text=\"To battle (0/1)\"", game.Show("FormHero/mBtnFightText"));
				game.Do("click FormHero/HeroToFight", "click FormHero/OnClickSortButton");
				Assert.Contains("text=\"Rest (1/1)\"", game.Show("FormHero/mBtnFightText"));
				game.Do("click FormHero/Close", "wait 2");
				// The village's line-up id goes into the hero's onFight, and the hero's model
				// appears in the village.
				Assert.Equal("army04", (string)First(game.User(), "heroes")["onFight"]);
				Assert.NotEqual("", game.Show("Hero004(Clone)"));

				// One slot more than the player has: buying it gives five more.
				game.Do("click Button_Hero", "wait 1", "click FormHero/heroGrid/110", "click BtnOKClick", "wait 1");
				Assert.Contains("text=\"Heroes 2/15\"", game.Show("FormHero/label_Title"));
				// The 10 to 15 hero slots took the gems from 500 to 450; the five extra equipment
				// slots below take 300 more, to 150.
				Assert.Contains("text=\"450\"", game.Show("label_TotalGems"));
				// 45 equipment slots: the sixth page holds only the locked one.
				game.Do("click FormHero/equipmentGrid/105/EquipmentItem(Clone)", "click BtnOKClick", "wait 1");
				Assert.Contains("text=\"150\"", game.Show("label_TotalGems"));
				Assert.Contains("spriteName=\"hero_frame_1\"", game.Show("FormHero/heroGrid/101/sprite_Bg"));
				Assert.NotEqual("", game.Show("FormHero/heroGrid/101/powerBarRoot"));
				game.Do("click FormHero/OnReviverAllHeroClick", "click BtnOKClick", "wait 1");
				// Reviving every hero costs one gem here (150 to 149), and the resting hero's
				// power bar goes away.
				Assert.Contains("text=\"149\"", game.Show("label_TotalGems"));
				Assert.Equal("", game.Show("FormHero/heroGrid/101/powerBarRoot"));
				game.Do("click FormHero/Close", "wait 1");
				JsonObject user = game.User();
				Assert.Equal(15, (int)user["heroSlotNum"]);
				Assert.Equal(50, (int)user["equipmentSlotNum"]);
				// Index 1 is the resting hero added in the setup; its revive time is cleared to 0
				// on the server.
				Assert.Equal(0, (long)user["heroes"].AsArray()[1]["reviverEndTime"]);

				// Restart reloads from the stored user, so line-up place, slot counts and fight
				// state must survive it.
				game = ArmyVillage.Restart(game);
				Assert.NotEqual("", game.Show("Hero004(Clone)"));
				game.Do("click Button_Hero", "wait 1");
				Assert.Contains("text=\"Heroes 2/15\"", game.Show("FormHero/label_Title"));
				Assert.Contains("text=\"Rest (1/1)\"", game.Show("FormHero/mBtnFightText"));
				// Errors gathers anything the game logged as an error; it is also the failure
				// message.
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void FeedingHeroesToAHeroRaisesItsStarExpAndAStarAndTheyGo()
		{
			// Three heroes to feed to the starting hero: 1-star, 3-star and 1-star, all the same
			// kind.
			using (Play game = ArmyVillage.Start(user => {
				user["heroes"].AsArray().Add(Hero("food1", 1));
				user["heroes"].AsArray().Add(Hero("food2", 3));
				user["heroes"].AsArray().Add(Hero("food3", 1));
			}))
			{
				game.Do("click Button_Hero", "wait 1", "click FormHero/heroGrid/100", "click FormHero/OpenUpgradeForm", "wait 1");
				string main = (string)First(game.User(), "heroes")["uid"];
				Assert.Contains("text=\"Star level:3\"", game.Show("labelCurLevel"));
				// 0/300 is star exp out of what the main hero's star level needs to rise.
				Assert.Contains("text=\"0/300\"", game.Show("labelBarValue"));
				// Opens the food list, picks the three heroes in their grid slots and confirms.
				game.Do("click OnAddFoodClick", "click mParentGrid/100", "click mParentGrid/101", "click mParentGrid/102", "click OnOKClick");
				// 50 and 150 for a 1-star and a 3-star Hero004, each a fifth more for the same hero, rounded up
				// from the game's float: 61, 180 and 61, and the fourth star's light shows.
				Assert.Contains("text=\"+ 302\"", game.Show("labelAddStarExp"));
				Assert.NotEqual("", game.Show("FormHeroUpdate/mStar_3"));
				// The food heroes fly in and the filling bar lights the fourth star; the result sets 3 stars before 4.
				game.Do("click OnEatFoodClick", "wait 6");
				Assert.Equal("", game.Show("mEatHeroParent"));
				Assert.NotEqual("", game.Show("mEffect/mStar_3"));
				game.Do("click mEffectForm", "wait 1");
				Assert.Equal("", game.Show("mOldStar_3"));
				Assert.NotEqual("", game.Show("mNewStar_3"));
				game.Do("click mEffectForm", "wait 1");
				Assert.Contains("text=\"Star level:4\"", game.Show("labelCurLevel"));
				// 302 exp minus the 300 needed for the fourth star leaves 2, out of the 400 the
				// next star needs.
				Assert.Contains("text=\"2/400\"", game.Show("labelBarValue"));
				Assert.Contains("text=\"Heroes 1/10\"", game.Show("FormHero/label_Title"));
				game.Do("wait 1");
				JsonArray heroes = game.User()["heroes"].AsArray();
				Assert.Single(heroes);
				// Only the main hero is left, so the eaten heroes were taken off the server too.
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
				// 50 is the starting hero's own damage; the green part after it is what its
				// equipment adds.
				Assert.Contains("text=\"Damage per second: [E9E329]50[-]\"", game.Show("FormHero/label_dps"));
				game.Do("click FormHero/equipmentGrid/100/EquipmentItem(Clone)");
				Assert.Contains("text=\"Not equipped\"", game.Show("subEquipmentDetailForm/mMaster"));
				game.Do("click OnEquipBtnClick", "wait 1");
				// The sword adds 10 damage and 20 health, and its masterUID becomes the wearer's
				// uid.
				Assert.Contains("text=\"Damage per second: [E9E329]50[-][00ff00] + 10[-]\"", game.Show("FormHero/label_dps"));
				Assert.Contains("text=\"Health       [E9E329]600[-][00ff00] + 20[-]\"", game.Show("FormHero/label_hp"));
				JsonObject user = game.User();
				Assert.Equal((string)First(user, "heroes")["uid"], (string)First(user, "equipments")["masterUID"]);

				// The same button takes the sword off again, and masterUID goes back to empty.
				game.Do("click FormHero/equipmentGrid/100/EquipmentItem(Clone)", "click OnEquipBtnClick", "wait 1");
				Assert.Contains("text=\"Damage per second: [E9E329]50[-]\"", game.Show("FormHero/label_dps"));
				Assert.Equal("", (string)First(game.User(), "equipments")["masterUID"]);

				game.Do("click FormHero/equipmentGrid/100/EquipmentItem(Clone)", "click OnSaleBtnClick", "wait 1");
				// Gold goes from the starting 1500 to 1600, a sale price of 100 for a level 1
				// sword.
				Assert.Contains("text=\"1600\"", game.Show("label_TotalGolds"));
				Assert.Empty(game.User()["equipments"].AsArray());
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void StrengtheningEquipmentCostsCoinsAndAGemForASureLevel()
		{
			using (Play game = ArmyVillage.Start(user => {
				// The player's level caps how high equipment can be strengthened; 4 here.
				user["level"] = 4;
				user["equipments"] = new JsonArray(Sword("sword1"), Sword("sword2"));
			}))
			{
				game.Do("click Button_Equip", "wait 1", "click EquipmentStrengthen/equipmentGrid/100/EquipmentItem(Clone)");
				Assert.Contains("text=\"Iron Sword\"", game.Show("mEquipmentName"));
				Assert.Contains("text=\"100\"", game.Show("mCostCoin"));
				// The other sword is picked while the upgrade waits for the server: it stays at level 1.
				game.Do("click OnButton1");
				// Renames the picked sword's grid object to Sword1 so a later click can find it by
				// that name, while the other sword keeps the default clone name.
				Play.Call(Play.Member(game.Script("EquipmentStrengthen", "EquipmentStrengthen"), "mSelectedEquipmet"), "set_name", "Sword1");
				// Picking the other sword while the first upgrade's answer is on its way must not
				// move the upgrade to it.
				game.Do("click EquipmentStrengthen/equipmentGrid/100/EquipmentItem(Clone)", "wait 2");
				Assert.Contains("text=\"Level :  [FFFF00]1[-]  [55BE42]->  2[-]\"", game.Show("mCurLevel"));
				game.Do("click EquipmentStrengthen/equipmentGrid/100/Sword1");
				Assert.Contains("text=\"Level :  [FFFF00]2[-]  [55BE42]->  3[-]\"", game.Show("mCurLevel"));
				// The first level cost 100 gold (1500 to 1400), and only the first sword went up.
				Assert.Contains("text=\"1400\"", game.Show("label_TotalGolds"));
				Assert.Equal(2, (int)First(game.User(), "equipments")["lv"]);

				// With the checkbox on, a level costs a gem for sure success: level 2 to 3 costs
				// 200 gold and one gem.
				game.Do("click mCheckBox", "click OnButton1", "wait 2");
				Assert.Contains("text=\"Level :  [FFFF00]3[-]  [55BE42]->  4[-]\"", game.Show("mCurLevel"));
				Assert.Contains("text=\"1200\"", game.Show("label_TotalGolds"));
				Assert.Contains("text=\"499\"", game.Show("label_TotalGems"));
				Assert.Equal(3, (int)First(game.User(), "equipments")["lv"]);

				// Up to the player's level (4) at once, with a gem a level for sure success.
				game.Do("click OnButton2");
				// From 3 up to the player's level of 4 in one step: 300 gold and one gem for the
				// one level.
				Assert.Contains("text=\"300\"", game.Show("mPopupCostCoin"));
				Assert.Contains("text=\"1\"", game.Show("mPopupCostGem"));
				game.Do("click OnPopupOKButton", "wait 2");
				Assert.Contains("text=\"Level :  [FFFF00]4[-]\"", game.Show("mCurLevel"));
				Assert.Contains("text=\"900\"", game.Show("label_TotalGolds"));
				Assert.Contains("text=\"498\"", game.Show("label_TotalGems"));
				Assert.Equal(4, (int)First(game.User(), "equipments")["lv"]);
				Assert.True(game.Errors == "", game.Errors);
			}
			// With no gems, a gem upgrade says so before any gold is paid.
			using (Play game = ArmyVillage.Start(user => {
				user["level"] = 4;
				user["gems"] = 0;
				user["equipments"] = new JsonArray(Sword("sword1"));
			}))
			{
				game.Do("click Button_Equip", "wait 1", "click EquipmentStrengthen/equipmentGrid/100/EquipmentItem(Clone)",
					"click mCheckBox", "click OnButton1", "wait 2");
				Assert.NotEqual("", game.Show("diamondTipPanel2"));
				Assert.Contains("text=\"1500\"", game.Show("label_TotalGolds"));
				Assert.Equal(1, (int)First(game.User(), "equipments")["lv"]);
			}
		}

		[Fact]
		public void ATavernRecruitIsFreeOnceAndThenPaidAndItsCoolDownOutlastsARestart()
		{
			// try/finally as in the first test, because Restart replaces game.
			Play game = ArmyVillage.Start();
			try
			{
				game.Do("click Button_Recruit", "wait 1");
				Assert.Contains("text=\"Free 1\"", game.Show("CountDowmLable2"));
				game.Do("click OnHeroRecreation2", "wait 3");
				Assert.Contains("text=\"Hero 004\"", game.Show("ResultHeroName"));
				// The free recruit starts a cool-down of a day, shown rounded down in hours and
				// minutes.
				Assert.Contains("text=\"23h59m\"", game.Show("CountDowmLable2"));
				game.Do("click OnResultClose", "click OnHeroRecreation2");
				// After the free one, a recruit of this kind asks for 50 gems, and 500 drops to
				// 450.
				Assert.Contains("text=\"Recruit a hero for 50 gems?\"", game.Show("HeroRecreation/TipsPanel/TipsLable"));
				game.Do("click HeroRecreation/TipsPanel/OnTipsOK", "wait 3", "click OnResultClose", "click HeroRecreation/OnClose", "wait 1");
				Assert.Contains("text=\"450\"", game.Show("label_TotalGems"));
				JsonArray heroes = game.User()["heroes"].AsArray();
				Assert.Equal(3, heroes.Count);
				// The recruits follow the starting hero; the first one was stored with 2 stars.
				Assert.Equal(2, (int)heroes[1]["starLv"]);
				game.Do("click Button_Hero", "wait 1");
				Assert.Contains("text=\"Heroes 3/10\"", game.Show("FormHero/label_Title"));

				game = ArmyVillage.Restart(game);
				game.Do("click Button_Recruit", "wait 1");
				// Only the "23h5" prefix is checked, because the seconds used by the restart may
				// tick the minutes down.
				Assert.Contains("text=\"23h5", game.Show("CountDowmLable2"));
				// The first kind's free recruits are a separate count from the cool-down checked
				// above.
				Assert.Contains("text=\"Free 5/5\"", game.Show("CountDowmLable1"));
				Assert.True(game.Errors == "", game.Errors);
			}
			finally { game.Dispose(); }
		}

		[Fact]
		public void ARecoveringHeroCountsDownByItsHouseAndIsRevivedAtOnceWithGems()
		{
			using (Play game = ArmyVillage.Start(user => {
				// A level 7 hero in the line-up that revives in 100 seconds, so its house shows a
				// countdown of about one minute.
				First(user, "heroes")["onFight"] = "army04";
				First(user, "heroes")["lv"] = 7;
				First(user, "heroes")["reviverEndTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 100;
			}))
			{
				Assert.Contains("text=\"1m", game.Show("Hero004(Clone)/RecoverTime(Clone)/label"));
				game.Do("tap Hero004(Clone)", "wait 1", "tap ToolsManagers/HeroRecover", "wait 1");
				Assert.Contains("text=\"Recover [00FF00]Hero 004[-] now?\"", game.Show("label_Text_HeroRecover"));
				// Reviving at once costs one gem for this hero, and reviverEndTime goes back to 0.
				Assert.Contains("text=\"1\"", game.Show("label_Cost_HeroRecover"));
				game.Do("click Button_BuyGems_HeroRecover", "wait 1");
				Assert.Contains("text=\"499\"", game.Show("label_TotalGems"));
				// The countdown label empties once the hero is revived.
				Assert.Contains("text=\"\"", game.Show("Hero004(Clone)/RecoverTime(Clone)/label"));
				Assert.Equal(0, (long)First(game.User(), "heroes")["reviverEndTime"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void ATreasureChestGivesEquipmentAndItsFreeCoolDownShows()
		{
			using (Play game = ArmyVillage.Start())
			{
				game.Do("click Button_TreasureHunt", "wait 1");
				// The treasure hunt's free try, like the tavern's, sets a cool-down of a day after
				// use.
				Assert.Contains("text=\"Free 1\"", game.Show("TreasureHunt/CountDowmLable"));
				game.Do("click OnTreasureHunt", "wait 3");
				Assert.Contains("text=\"Iron Sword\"", game.Show("ResultName"));
				Assert.Contains("text=\"23h59m\"", game.Show("TreasureHunt/CountDowmLable"));
				game.Do("click TreasureHunt/ResultPanel/OnResultClose", "click TreasureHunt/OnClose", "wait 1");
				// The chest's result is stored as a new equipment and shown in the hero form's
				// equipment grid.
				Assert.Equal("Eq001", (string)First(game.User(), "equipments")["equipmentID"]);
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
				// Every hero is in the book; the first stands in the middle.
				Assert.True(game.WaitFor(() => game.Show("mLblName").Contains("Hero 001")), game.Errors);
				Assert.Equal("HeroBookScene", game.Scene);
				// Hero024 in the grid shows the book lists heroes beyond the first.
				Assert.NotEqual("", game.Show("mGrid/Hero024"));
				Assert.Contains("text=\"A hero who fights up close.\"", game.Show("mLblIntro"));
				game.Do("click mSkill_0", "wait 1");
				Assert.Contains("text=\"Strike\"", game.Show("mSkillDetailPanel/mName"));
				Assert.Contains("text=\"Hits for 150% of the damage.\"", game.Show("mSkillDetailPanel/mDesc"));
				// On a device that writes decimals with a comma the table's fractions read the same.
				CultureInfo culture = CultureInfo.CurrentCulture;
				// The culture is changed only around the repeat click and put back in finally, so
				// later code in the same process is not left on a comma culture.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				try
				{
					game.Do("click mSkill_0", "wait 1");
					Assert.Contains("text=\"Hits for 150% of the damage.\"", game.Show("mSkillDetailPanel/mDesc"));
				}
				finally { CultureInfo.CurrentCulture = culture; }
				game.Do("click OnBtnCloseClick");
				// Closing loads MainLogic again; the player's name shows once the village is
				// loaded.
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic" && game.Show("label_PlayerName").Contains("Chief")), game.Errors);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		/// <summary>A fresh engine world with the config rows given (id, then the row's other fields).</summary>
		static void Rows(params string[] rows)
		{
			// Each call gives a new save folder, so no stored state carries over between these
			// tests.
			Fixtures.World();
			// Clears every config row so only the given rows exist.
			Config.Clear();
			// The key is the text before the first '|' and the rest is wrapped in braces as a JSON
			// object: "HeroLevel_1|\"exp\":100" stores {"exp":100} under HeroLevel_1.
			foreach (string row in rows)
				Config.SetString(row.Substring(0, row.IndexOf('|')), "{" + row.Substring(row.IndexOf('|') + 1) + "}");
		}

		/// <summary>
		/// A Hero004 row for one star level: damage 10 per star, 2.5 more per level, 100 health
		/// plus 10 per level, 100 star exp per star to rise and 50 exp per star when eaten.
		/// </summary>
		static string HeroRow(int star)
		{
			return "Hero004_" + star + "|\"type\":0,\"topLevel\":3,\"perDamage\":" + (10 * star) + ",\"lvupPerDamage\":\"2.5\",\"health\":100,"
				+ "\"lvupHealth\":10,\"star_exp_Lvp\":" + (100 * star) + ",\"eat_exp_Lvp\":" + (50 * star);
		}

		/// <summary>
		/// The fields are set before UpdateProp, which works out the exp needs and the figures from
		/// them and the rows.
		/// </summary>
		static HeroInfoForUI NewHero(string uid, int star)
		{
			HeroInfoForUI hero = new HeroInfoForUI();
			hero.uid = uid;
			hero.name = "Hero004";
			hero.starLevel = star;
			hero.curLevel = 1;
			hero.maxLevel = 3;
			hero.onFight = "NONE";
			hero.UpdateProp();
			return hero;
		}

		[Fact]
		public void StarExpRaisesStarsUpToFiveAndLevelExpLevelsUpToTheTop()
		{
			// Five star rows and two level rows: stars go up to 5, and levels to the rows'
			// topLevel of 3.
			Rows(HeroRow(1), HeroRow(2), HeroRow(3), HeroRow(4), HeroRow(5), "HeroLevel_1|\"exp\":100", "HeroLevel_2|\"exp\":200");
			HeroInfoForUI hero = NewHero("h", 1);
			Assert.Equal(100, hero.upStarExp);
			// Adding nothing raises nothing and returns false.
			Assert.False(hero.AddStarExp(0));
			// 100 for the second star, 200 for the third, 30 over.
			Assert.True(hero.AddStarExp(330));
			Assert.Equal(3, hero.starLevel);
			Assert.Equal(30, hero.starExp);
			Assert.Equal(300, hero.upStarExp);
			// At 3 stars and level 1 the damage is the row's perDamage, 10 * 3.
			Assert.Equal(30, hero.dps);
			Assert.True(hero.AddStarExp(5000));
			Assert.Equal(5, hero.starLevel);
			// At 5 stars, with no higher row, more star exp raises nothing.
			Assert.False(hero.AddStarExp(10));

			Assert.Equal(100, hero.upLevelExp);
			Assert.True(hero.AddLevelExp(150));
			Assert.Equal(2, hero.curLevel);
			Assert.Equal(50, hero.levelExp);
			// At star 5 and level 2: 50 + 2.5 = 52.5, shown as 52; health 100 + 10.
			Assert.Equal(52, hero.dps);
			Assert.Equal(110, hero.hp);
			Assert.True(hero.AddLevelExp(1000));
			Assert.Equal(3, hero.curLevel);
			// At the top level, 1050 exp would leave 850 after the 200 for level 3, yet levelExp
			// is 200, HeroLevel_2's exp; further exp returns false.
			Assert.Equal(200, hero.levelExp);
			Assert.False(hero.AddLevelExp(10));
		}

		[Fact]
		public void AFedHeroGivesItsStarExpAndItsRowsShareAFifthMoreToItsOwnKindButNothingFromTheLineUp()
		{
			// Hero001_2 is a different kind, worth 40 when eaten.
			Rows(HeroRow(1), HeroRow(2), HeroRow(3), "Hero001_2|\"type\":1,\"perDamage\":10,\"lvupPerDamage\":\"1\",\"health\":100,\"lvupHealth\":10,\"star_exp_Lvp\":100,\"eat_exp_Lvp\":40");
			PlayerInfoForUI player = PlayerInfoForUI.GetSingleton();
			// The player is a shared singleton; it is emptied first so the map holds only these
			// four heroes, and again in finally so no other test sees them.
			player.ClearDotaPlayerInfo();
			try
			{
				HeroInfoForUI main = NewHero("main", 1);
				HeroInfoForUI same = NewHero("same", 2);
				// A 2-star Hero004 gives its row's 100 plus its own 10 star exp.
				same.starExp = 10;
				HeroInfoForUI other = NewHero("other", 2);
				other.name = "Hero001";
				HeroInfoForUI fighting = NewHero("fighting", 3);
				fighting.onFight = "army04";
				foreach (HeroInfoForUI hero in new[] { main, same, other, fighting }) player.heroInfoMap.Add(hero.uid, hero);

				// Same kind: (100 + 10) * 1.2 = 132. Other kind: just its 40. A hero in the
				// line-up gives 0.
				Assert.Equal(132, player.getDevourHeroExp("main", "same"));
				Assert.Equal(40, player.getDevourHeroExp("main", "other"));
				Assert.Equal(0, player.getDevourHeroExp("main", "fighting"));
				// 132 + 40 + 0 = 172. The eaten heroes leave the map, including the line-up one
				// that gave nothing.
				Assert.Equal(172, player.DevourHero("main", new List<string> { "same", "other", "fighting" }));
				Assert.Single(player.heroInfoMap);
				Assert.Equal(2, main.starLevel);
				// 172 in: 100 takes the main hero to 2 stars, and 72 are left toward the 200 the
				// next star needs.
				Assert.Equal(72, main.starExp);
			}
			finally { player.ClearDotaPlayerInfo(); }
		}

		[Fact]
		public void StrengtheningCostsTheLevelsCoinsTimesTheEquipmentsFactorAndASaleGivesBackItsPriceAndLevels()
		{
			// EqCost rows give each level's coin count and success rate in percent; the
			// equipment's factor_coin scales the coins.
			Rows("Eq001|\"quality\":1,\"level\":2,\"price\":100,\"health\":20,\"health_Lvp\":5,\"damage\":10,\"damage_Lvp\":\"2.5\",\"factor_coin\":\"1.5\"",
				"EqCost_1|\"count\":100,\"factor\":50", "EqCost_2|\"count\":200,\"factor\":40", "EqCost_3|\"count\":300,\"factor\":25");
			EquipmentInfoForUI sword = new EquipmentInfoForUI();
			sword.name = "Eq001";
			sword.level = 1;
			sword.InitEquipmentInfo();
			// The levelLimit comes from the equipment row's level, 2.
			Assert.Equal(2, sword.levelLimit);
			// 1 to 2: 100 * 1.5 = 150. 1 to 3: (100 + 200) * 1.5 = 450.
			Assert.Equal(150, sword.GetLevelUpEquipmentCoin(1, 2));
			Assert.Equal(450, sword.GetLevelUpEquipmentCoin(1, 3));
			// Without the sure-success gems the coins are scaled by 100 / the level's success rate.
			Assert.Equal(300 + 750, sword.GetLevelUpEquipmentCoin(1, 3, true));
			// 400 coins pay for level 2 (150) but not level 3 (450), so the target is 2.
			Assert.Equal(2, sword.GetEquipmentTargetLevel(400, 4, false));
			Assert.Equal(100, sword.GetSellPrice());
			sword.LevelUpEquipment(3);
			// Health 20 plus 5 for each of the two levels gained = 30.
			Assert.Equal(30, sword.addProp["hp"]);
			Assert.Equal(14, sword.addProp["dps"]);
			// 400 is the price of 100 plus the counts of EqCost_1 and EqCost_2, 100 + 200.
			Assert.Equal(400, sword.GetSellPrice());
		}

		[Fact]
		public void ATavernRecruitIsFreeWhenItsCoolDownIsOverAndTheFirstKindOnlyWhileFreeOnesAreLeft()
		{
			// RC1 gives the first recruit kind 5 free recruits a day.
			Rows("RC1|\"freeNum\":5,\"cost\":1000,\"coinType\":1");
			HeroRecreation tavern = new GameObject("tavern").AddComponent<HeroRecreation>();
			// Every cool-down starts now, so its seconds are still running.
			string now = DateTime.Now.ToString();
			// Writes the three kinds' cool-downs in seconds and the first kind's free recruits
			// left to PlayerPrefs, where the tavern reads them.
			Action<int, int, int, int> cooling = (cd1, cd2, cd3, freeTimes) => {
				for (int i = 1; i <= 3; i++) PlayerPrefs.SetString("HeroRecruiedCDBegin_" + i, now);
				PlayerPrefs.SetInt("HeroRecruiedCD_1", cd1);
				PlayerPrefs.SetInt("HeroRecruiedCD_2", cd2);
				PlayerPrefs.SetInt("HeroRecruiedCD_3", cd3);
				PlayerPrefs.SetInt("HeroRecruiedFreeTimes", freeTimes);
			};
			cooling(600, 600, 600, 3);
			// All three still cooling: nothing is free.
			Assert.False(tavern.GetHasFreeRecreatio());
			cooling(0, 600, 600, 3);
			// The first kind's cool-down is over and 3 free recruits are left: free.
			Assert.True(tavern.GetHasFreeRecreatio());
			cooling(0, 600, 600, 0);
			// With no free recruits left the first kind is not free, even with its cool-down over.
			Assert.False(tavern.GetHasFreeRecreatio());
			cooling(600, 600, -5, 0);
			// The third kind's cool-down is past (below zero): free without any of the first
			// kind's free recruits.
			Assert.True(tavern.GetHasFreeRecreatio());

			// The server's cool-downs and the free recruits used today start the count at the village's load.
			PlayerInfoForUI.GetSingleton().InitDotaUserData("{\"userData\":[{\"heroSlotNum\":10,\"equipmentSlotNum\":20,\"freeHuntCD\":0,"
				+ "\"recruitHeroCD1\":300,\"recruitHeroCD2\":0,\"recruitHeroCD3\":7,\"type1FreeTimes\":2,\"firstPayState\":0}],\"heroData\":\"null\",\"equipData\":\"null\"}");
			// 5 free recruits a day less the 2 used = 3, and the first kind's cool-down of 300 is
			// stored as given.
			Assert.Equal(3, PlayerPrefs.GetInt("HeroRecruiedFreeTimes"));
			Assert.Equal(300, PlayerPrefs.GetInt("HeroRecruiedCD_1"));
			// True through the second kind's cool-down of 0.
			Assert.True(tavern.GetHasFreeRecreatio());
			// With freeHuntCD at 0 the treasure hunt is free too.
			Assert.True(new GameObject("chest").AddComponent<TreasureHunt>().GetHasFreeTreasure());
			PlayerInfoForUI.GetSingleton().ClearDotaPlayerInfo();
		}
	}
}
