/*
 * Drives the shop through a running game, then checks the rules beneath it directly. The scene
 * tests start a Play session from a stored player: either a returning guest, whose JSON can be
 * edited before the start, or a local guest. They then click and tap named objects and read labels
 * back through Number, comparing them with the stored user JSON. Two tests close one session and
 * open another on the same save folder, so the second loads what the first wrote. The rule tests
 * after the divider start from NewWorld, set config rows by hand, wire components onto bare
 * GameObjects and call them without a scene.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The shop's gems, purchases and shields, the first-purchase gift, the recharge and share panel,
	/// the language switch; then the rules they rest on.</summary>
	public class ShopTests
	{
		/// <summary>A guest who has played the tutorial comes back to the village; edit changes the stored player first.</summary>
		static Play ReturningGuest(Action<JsonObject> edit = null) { return Play.Returning(edit, Loaded, 1); }

		/// <summary>A new guest in the local tutorial village.</summary>
		static Play LocalGuest() { return Play.Guest(online: false, loaded: g => g.Show("label_TotalGolds").Contains("text=\"1500\"")); }

		/// <summary>
		/// A session counts as loaded only once the scene is MainLogic and Map's static
		/// load-finished flag is set.
		/// </summary>
		static bool Loaded(Play game) { return game.Scene == "MainLogic" && (bool)game.Static("Map", "IsLoadFinishMark"); }

		static int Number(Play game, string label)
		{
			// Strips the red colour tags, then parses the first space-separated word. For example,
			// "[ff0000]40[-] left" becomes "40 left", then 40. A label whose first word is not an
			// integer throws.
			return int.Parse(game.Text(label).Replace("[ff0000]", "").Replace("[-]", "").Split(' ')[0]);
		}

		[Fact]
		public void GemsFillTheStoragesUpToTheirRoomAndTooFewGemsAreRefused()
		{
			// Only 19 gems, so the first item is affordable and the last one is not.
			using (Play game = ReturningGuest(user => user["gems"] = 19))
			{
				game.Do("click BuyGolds", "wait 1");
				int price = Number(game, "Treasure_ba0006/label_Price");
				Assert.Equal(500, Number(game, "Treasure_ba0006/label_Count"));
				game.Do("tap Treasure_ba0006", "tap Button_SureBuy", "wait 1");
				// The gold item costs whatever its label shows, so the gems are checked against
				// the price that was read rather than a fixed number.
				Assert.Equal(19 - price, Number(game, "label_TotalGems"));
				// The 500 bought are added to the starting 1500.
				Assert.Equal(2000, Number(game, "label_TotalGolds"));

				// Filling the gold storage takes only the room that is left.
				Assert.Equal(3000, Number(game, "Treasure_ba0008/label_Count"));
				// The fill price is read after the first purchase because the room, and so the
				// amount, has just changed: 5000 minus 2000 leaves 3000.
				int fill = Number(game, "Treasure_ba0008/label_Price");
				game.Do("tap Treasure_ba0008", "tap Button_SureBuy", "wait 1");
				int gems = 19 - price - fill;
				Assert.Equal(gems, Number(game, "label_TotalGems"));
				Assert.Equal(5000, Number(game, "label_TotalGolds"));
				Assert.Equal("", game.Show("Treasure_ba0008"));
				// The stored user must agree with the labels, so the purchase reached the save as
				// well as the screen.
				Assert.Equal(gems, (int)game.User()["gems"]);
				Assert.Equal(5000, (int)game.User()["gold"]);

				// The check only holds while ba0011 costs more than what is left; it guards the
				// refusal path.
				Assert.True(Number(game, "Treasure_ba0011/label_Price") > gems);
				game.Do("tap Treasure_ba0011", "tap Button_SureBuy");
				Assert.Contains("text=\"Not enough gems\"", game.Show("label_Broadcast(Clone)"));
				Assert.Equal(gems, Number(game, "label_TotalGems"));
				// The refused buy must leave elixirs at their starting 2500 as well as the gems.
				Assert.Equal(2500, Number(game, "label_TotalElixirs"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void RealMoneyGemsComeOnlyFromAPaidPurchaseThatTheServerConfirms()
		{
			using (Play game = ReturningGuest())
			{
				// Without a purchase result set, the buy leaves gems at 500 and clears the buying
				// flag, so no tip panel is left waiting.
				game.Do("click BuyGems", "wait 1", "tap Treasure_ba0001", "tap Button_SureBuy", "wait 1");
				Assert.Equal(500, Number(game, "label_TotalGems"));
				Assert.False((bool)game.Static("Pay", "isBuying"));
				Assert.Equal("", game.Show("DiamondTipPanel"));

				// From here on the purchase reports success, and each buy adds 500.
				game.Invoke("GoogleIAB", "SetPurchaseResultForTest", true);
				game.Do("tap Treasure_ba0001", "tap Button_SureBuy", "wait 1");
				Assert.Equal(1000, Number(game, "label_TotalGems"));
				Assert.False((bool)game.Static("Pay", "isBuying"));
				// The product was consumed, so it can be bought again.
				game.Do("tap Treasure_ba0001", "tap Button_SureBuy", "wait 1");
				Assert.Equal(1500, Number(game, "label_TotalGems"));
				// One successful payment moves firstPayState to 1, which the gift test below
				// relies on.
				Assert.Equal(1, (int)game.User()["firstPayState"]);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void InLocalModeTheGemItemsBuyNothing()
		{
			using (Play game = LocalGuest())
			{
				// Even with the purchase set to succeed, the local guest's gems stay at 500.
				game.Invoke("GoogleIAB", "SetPurchaseResultForTest", true);
				game.Do("click BuyGems", "wait 1", "tap Treasure_ba0001", "tap Button_SureBuy", "wait 1");
				Assert.Equal(500, Number(game, "label_TotalGems"));
				Assert.False((bool)game.Static("Pay", "isBuying"));
			}
		}

		[Fact]
		public void AShieldCostsGemsCountsDownAndCannotBeBoughtWhileItLasts()
		{
			using (Play game = ReturningGuest())
			{
				game.Do("click BuyShield", "wait 1");
				Assert.Contains("text=\"Shield: 1 day\"", game.Show("Shield_Protective01_0/label_Name"));
				game.Do("tap Shield_Protective01_0", "tap Button_BuyS", "wait 2");
				// A one-day shield costs 10 gems here: 500 becomes 490.
				Assert.Equal(490, Number(game, "label_TotalGems"));
				// After the two-second wait, the countdown reads one minute short of a day.
				Assert.Contains("text=\"23h59m\"", game.Show("ShieldTime/label"));

				game.Do("tap Shield_Protective02_1");
				Assert.Contains("text=\"A shield is already active\"", game.Show("label_Broadcast(Clone)"));
				// A refused shield must not open the gem tip, and no gems are taken.
				Assert.Equal("", game.Show("DiamondTipPanel"));
				Assert.Equal(490, Number(game, "label_TotalGems"));
			}
		}

		/// <summary>The stored player with a town, a camp of troops, a second map lit but locked, and gold and gems
		/// as given.</summary>
		static Action<JsonObject> ReadyToAttack(int gold, int gems)
		{
			// The edit runs on the stored player before the game starts, so the village loads with
			// these values.
			return delegate(JsonObject user)
			{
				user["gold"] = gold;
				user["gems"] = gems;
				// The second big map is made openable and given its first level, so entering it
				// leads to the unlock choices.
				user["bigLevels"][1]["canOpen"] = 1;
				user["bigLevels"][1]["openLevelId"] = "Level_Big_2_1_1";
				// The town at 48,48 holds all of the player's gold in its storage, keeping the
				// building and the user's gold in step.
				user["buildings"].AsArray().Add(Fixtures.Building("town0", "Town_,Town", "Town_1", 48, 48,
					",\"IsConstructioning\":false,\"GoldStorage\":\"" + gold + "\",\"ElixirStorage\":\"0\""));
				user["buildings"].AsArray().Add(Fixtures.Building("army0", "Army_,Army_03", "Army_03_1", 56, 56, ",\"IsConstructioning\":false"));
				// Five troops of kind 0 housed in army0, so an attack has something to send.
				user["soldiers"].AsArray().Add(new JsonObject { ["armyObjectId"] = "army0", ["enumId"] = 0, ["amount"] = 5 });
			};
		}

		[Fact]
		public void TheGemTipPaysWhatIsShortAndWithoutGemsEnoughLeadsToTheGemShop()
		{
			// Ten gold and 100 gems: too few gems to unlock the map, and 40 gold short of a
			// 50-gold search.
			using (Play game = ReturningGuest(ReadyToAttack(10, 100)))
			{
				// A village to find.
				JsonObject rival = game.User();
				rival["userName"] = "rival";
				// A copy of the player saved under another name gives the search a village to
				// find.
				File.WriteAllText(Play.UserFile(game.SaveFolder, "rival"), rival.ToJsonString());

				// Too few gems to open the locked map: the gem shop instead.
				game.Do("click Button_Attack", "click Big_1", "click OnBigMapEnter", "click OnGemUnlockBattle", "wait 1");
				Assert.NotEqual("", game.Show("diamondTipPanel2"));
				game.Do("click Button_EnterShop", "wait 1");
				Assert.NotEqual("", game.Show("Treasure_ba0001"));
				Assert.Equal(100, Number(game, "label_TotalGems"));
				// Closing the shop and going back returns to the battle menu where the search
				// price shows.
				game.Do("click Button_Close", "wait 1", "click OnBigMapLockedBack", "wait 1");

				// Too little gold for a search: gems pay the rest, and the search goes on.
				Assert.Equal(50, Number(game, "label_Price"));
				game.Do("click OnBattleSearch", "wait 1");
				int gems = Number(game, "label_NeedGems");
				// The shortfall is 50 minus 10, so the tip asks for the gem cost of 40 resources.
				Assert.Equal(WJ_Math.CalculateResourceConvertGemsCount(40), gems);
				Assert.Contains("text=\"Not enough Gold\"", game.Show("label_Title_DiamondTip"));
				Assert.Equal("MainLogic", game.Scene);
				game.Do("click Button_BuyGems");
				Assert.Equal(100 - gems, Number(game, "label_TotalGems"));
				// Gems cover only the missing part, and the player's 10 gold is spent as well.
				Assert.Equal(0, Number(game, "label_TotalGolds"));
				// The search carries on into the battle once paid.
				Assert.True(game.WaitFor(() => game.Scene == "Battle"), game.Errors);
			}
		}

		[Fact]
		public void SharingFromTheSharePanelDoesNothingOffIos()
		{
			// Enough gold and gems, so the share unlock is the only path taken.
			using (Play game = ReturningGuest(ReadyToAttack(1500, 100)))
			{
				game.Do("click Button_Attack", "click Big_1", "click OnBigMapEnter", "click OnFacebookUnlockBattle", "wait 1");
				Assert.NotEqual("", game.Show("SharePanel"));
				// Both share buttons leave the panel open, the scene unchanged and the map still
				// only openable.
				game.Do("click OnFacebook", "click OnWechat", "wait 1");
				Assert.NotEqual("", game.Show("SharePanel"));
				Assert.Equal("MainLogic", game.Scene);
				Assert.Equal(1, (int)game.User()["bigLevels"][1]["canOpen"]);
				game.Do("click OnShareClose", "wait 1");
				Assert.Equal("", game.Show("SharePanel"));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheFirstPurchaseGiftIsTakenOnceThePlayerHasPaid()
		{
			string save;
			using (Play game = ReturningGuest())
			{
				// The folder is kept so that the second session loads this session's purchase.
				save = game.SaveFolder;
				game.Do("click Button_FirstPay", "wait 1");
				Assert.NotEqual("", game.Show("OnFirstPayClick"));
				Assert.Equal("", game.Show("OnGetAwardClick"));
				game.Do("click OnFirstPayClick", "wait 1");
				// Choosing pay closes the gift form and opens the gem shop.
				Assert.Equal("", game.Show("FirstPayForm"));
				Assert.NotEqual("", game.Show("Treasure_ba0001"));
				game.Invoke("GoogleIAB", "SetPurchaseResultForTest", true);
				game.Do("tap Treasure_ba0001", "tap Button_SureBuy", "wait 1");
			}
			using (Play game = Play.Guest(save, loaded: Loaded, wait: 1))
			{
				// The counts are read before the award so the gift can be checked as a difference.
				object player = game.Invoke("PlayerInfoForUI", "GetSingleton");
				int heroes = (int)Play.Member(player, "CurHeroNum");
				int equipments = (int)Play.Member(player, "CurEquipmentNum");
				game.Do("click Button_FirstPay", "wait 1");
				// After a purchase, the pay button no longer shows and the award can be taken.
				Assert.Equal("", game.Show("OnFirstPayClick"));
				game.Do("click OnGetAwardClick", "wait 1");
				Assert.Contains("text=\"Reward received\"", game.Show("label_Broadcast(Clone)"));
				Assert.Equal(heroes + 1, (int)Play.Member(player, "CurHeroNum"));
				Assert.Equal(equipments + 2, (int)Play.Member(player, "CurEquipmentNum"));
				Assert.Equal("", game.Show("FirstPayForm"));
				JsonObject user = game.User();
				// Taking the award moves firstPayState from 1 to 2 and saves one more hero and two
				// equipments.
				Assert.Equal(2, (int)user["firstPayState"]);
				Assert.Equal(2, user["heroes"].AsArray().Count);
				Assert.Equal(2, user["equipments"].AsArray().Count);
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void TheRechargePanelOpensTheShopOrGivesTheShareBonus()
		{
			using (Play game = ReturningGuest())
			{
				game.Do("click button_Recharge");
				Assert.NotEqual("", game.Show("Recharge"));
				game.Do("click Button_Exit");
				Assert.Equal("", game.Show("Recharge"));
				// Buy from the recharge panel closes it and opens the shop.
				game.Do("click button_Recharge", "click Button_Buy", "wait 1");
				Assert.Equal("", game.Show("Recharge"));
				Assert.NotEqual("", game.Show("Shop"));
				game.Do("click Button_Close", "wait 1");

				// The share panel: what the share plug-in sets.
				game.Do("click button_Recharge", "click Recharge Init 1");
				Assert.Contains("text=\"Share\"", game.Show("label_Buy"));
				game.Do("click Button_Buy", "wait 1");
				Assert.Equal("", game.Show("Recharge"));
				// The share bonus adds 888 gems to the starting 500, and gold and elixirs show
				// 5000.
				Assert.Equal(500 + 888, Number(game, "label_TotalGems"));
				Assert.Equal(5000, Number(game, "label_TotalGolds"));
				Assert.Equal(5000, Number(game, "label_TotalElixirs"));
				// Waiting five seconds checks that no late error or warning panel follows the
				// bonus.
				game.Do("wait 5");
				Assert.True(game.Errors == "", game.Errors);
				Assert.Equal("", game.Show("warningPanel"));
			}
		}

		[Fact]
		public void TheLanguageSwitchesTheLabelsBuildingsAndShieldAndTheDeviceLanguageComesBackAtTheNextStart()
		{
			string save;
			using (Play game = LocalGuest())
			{
				save = game.SaveFolder;
				Assert.Contains("text=\"Shield\"", game.Show("label_Shield"));
				game.Do("click Button_ChangeLanguage", "click Button_Ok_ChangeLanguage", "wait 1");
				// After the switch, the labels, the shield timer and the town's name come from the
				// Chinese column.
				Assert.Contains("text=\"护盾\"", game.Show("label_Shield"));
				Assert.Contains("text=\"宝藏\"", game.Show("label_Treasure"));
				Assert.Contains("text=\"无\"", game.Show("ShieldTime/label"));
				object town = ((IList)game.Static("Map", "TownList"))[0];
				Assert.Equal("城镇中心", Play.Member(town, "Name"));
				// The switch stores 0 under the Lanuage key.
				Assert.Equal(0, game.Invoke("UnityEngine.PlayerPrefs", "GetInt", "Lanuage"));
				game.Do("click BuyShield", "wait 1");
				Assert.Contains("text=\"护盾：1天\"", game.Show("Shield_Protective01_0/label_Name"));
			}
			// A bare session on the same save goes only as far as StartGame, where the stored
			// value reads 1 again.
			using (Play game = new Play(saveFolder: save))
			{
				Assert.True(game.WaitFor(() => game.Scene == "StartGame"), game.Errors);
				Assert.Equal(1, game.Invoke("UnityEngine.PlayerPrefs", "GetInt", "Lanuage"));
			}
		}

		// ---------------------------------------------------------------- rules

		static void NewWorld()
		{
			// Each rule test starts from a fresh world with an empty config, so rows set by
			// earlier tests do not carry over.
			Fixtures.World();
			Config.Clear();
		}

		static void Tip(string id, string english, string chinese)
		{
			// Builds one text row keyed "Text_" plus the id. The texts are inserted as they are,
			// so they must hold no quote or backslash.
			Config.SetString("Text_" + id, "{\"tReverseId\":\"" + id + "\",\"tMessage\":\"" + english + "\",\"tChineseMessage\":\"" + chinese + "\"}");
		}

		[Theory]
		[InlineData(50, 1)]
		[InlineData(500, 3)]
		[InlineData(1000, 5)]
		[InlineData(5000, 14)]
		[InlineData(3000000, 1133)]
		[InlineData(20000000, 3000)]
		public void ResourcesCostGemsOnACurveBetweenItsSteps(int resources, int gems)
		{
			// For example, 500 resources cost 3 gems and 20000000 cost 3000.
			Assert.Equal(gems, WJ_Math.CalculateResourceConvertGemsCount(resources));
		}

		[Fact]
		public void AShieldCoolsDownToReadyWhenItsTimeIsOut()
		{
			NewWorld();
			Tip("UI10204", "Ready", "就绪");
			ShieldTime shield = new GameObject("ShieldTime").AddComponent<ShieldTime>();
			// With no scene, the label is created and assigned by hand.
			shield.label = new GameObject("label").AddComponent<UILabel>();
			// Zero seconds left puts the shield straight into cooling and shows the Ready text.
			shield.Init(0);
			Assert.True(shield.IsCooling);
			Assert.Equal("Ready", shield.label.text);

			shield.Init(3);
			Assert.False(shield.IsCooling);
			// With 3 seconds set, it is still running at 2.5 seconds and has run out by 3.5.
			Engine.Run(2.5f);
			Assert.False(shield.IsCooling);
			Engine.Run(1f);
			Assert.True(shield.IsCooling);
			Assert.Equal("Ready", shield.label.text);
		}

		[Theory]
		[InlineData(-1, true, false)]
		[InlineData(0, true, false)]
		[InlineData(1, false, true)]
		public void TheGiftPanelOffersToPayUntilAPurchaseThenToTakeTheAward(int state, bool pay, bool take)
		{
			NewWorld();
			// One award row is enough for the form: 2 golds shows as "X 2".
			Config.SetString("Award_001", "{\"heroGets\":\"Hero004_3\",\"equipGets\":\"Equipment01_1#Equipment02_2\",\"gems\":1,\"golds\":2,\"elixirs\":3}");
			FirstPayForm form = new GameObject("FirstPayForm").AddComponent<FirstPayForm>();
			form.mBtnPay = new GameObject("pay");
			form.mBtnGet = new GameObject("get");
			// The gem and gold labels sit on the pay and get buttons' own objects, so these are
			// the objects whose active flags are checked.
			form.mGemsCount = form.mBtnPay.AddComponent<UILabel>();
			form.mGoldsCount = form.mBtnGet.AddComponent<UILabel>();
			form.mElixirsCount = new GameObject("elixirs").AddComponent<UILabel>();
			// All four icon fields share one sprite, so the check sees the last sprite name
			// written to it.
			form.mEquipIcon1 = form.mEquipIcon2 = form.mEquipBg1 = form.mEquipBg2 = new GameObject("icons").AddComponent<UISprite>();
			form.InitFormData(state);
			// States -1 and 0 offer payment, and state 1 offers the award.
			Assert.Equal(pay, form.mBtnPay.active);
			Assert.Equal(take, form.mBtnGet.active);
			Assert.Equal("equipment_frame_2", form.mEquipBg2.spriteName);
			Assert.Equal("X 2", form.mGoldsCount.text);
		}

		[Theory]
		[InlineData(0, 20, "The hero list is full")]
		[InlineData(10, 1, "Not enough equipment slots")]
		public void TheGiftIsRefusedWithoutRoomForItsHeroAndItsTwoItems(int heroSlots, int equipmentSlots, string message)
		{
			NewWorld();
			Tip("UI10569", "The hero list is full", "-");
			Tip("UI10570", "Not enough equipment slots", "-");
			new GameObject("BroadcastText").AddComponent<BroadcastText>();
			// The broadcast draws its label from this pool, so the refusal text lands on the label
			// made here.
			Idle_Label pool = new GameObject("Idle_Label").AddComponent<Idle_Label>();
			GameObject label = new GameObject("label_Broadcast");
			label.transform.parent = pool.transform;
			label.AddComponent<UILabel>();
			label.AddComponent<TweenColorEx>();
			label.AddComponent<UIButtonTween>();
			// One frame runs before the click so the new components are set up.
			Engine.Frame();
			PlayerInfoForUI player = PlayerInfoForUI.GetSingleton();
			player.ClearDotaPlayerInfo();
			// Zero hero slots, or one equipment slot for a gift of two items, each trip one
			// refusal.
			player.MaxHeroNum = heroSlots;
			player.MaxEquipmentNum = equipmentSlots;
			// The flag is set beforehand so that the check below shows it unchanged.
			Map.IsLoadDotaUserDataFinish = true;
			new GameObject("FirstPayForm").AddComponent<FirstPayForm>().OnGetAwardClick();
			Assert.Equal(message, label.GetComponent<UILabel>().text);
			// No request went out.
			Assert.True(Map.IsLoadDotaUserDataFinish);
		}

		[Fact]
		public void ALabelShowsItsRowInThePlayersLanguageAndKeepsItsTextWithoutOne()
		{
			NewWorld();
			Tip("UI10321", "Shield", "护盾");
			// Automatic detection is off, so the language set by hand below is the one used.
			Map.IsAutoGetLanuage = false;
			UILabel label = new GameObject("label_Shield").AddComponent<UILabel>();
			LanguageSetting setting = label.gameObject.AddComponent<LanguageSetting>();
			setting.textId = TextID.UI10321;
			Map.SetSystemLanuage(Language.Chinese);
			// The label takes the row of whichever language is current when the call is made.
			setting.SetLanguageText();
			Assert.Equal("护盾", label.text);
			Map.SetSystemLanuage(Language.English);
			setting.SetLanguageText();
			Assert.Equal("Shield", label.text);
			Assert.Equal("Shield", LanguageSetting.GetLanguageText(TextID.UI10321));

			// UI10024 has no row. The label keeps its previous text, while the direct lookup
			// returns the id with a null message.
			setting.textId = TextID.UI10024;
			setting.SetLanguageText();
			Assert.Equal("Shield", label.text);
			Assert.Equal("UI10024 is null ! < GetLanguageText(TextID id) >", LanguageSetting.GetLanguageText(TextID.UI10024));
		}
	}
}
