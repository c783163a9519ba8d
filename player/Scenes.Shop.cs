using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// ---------------------------------------------------------------- MainLogic: shop, gems, purchases, language

		/// <summary>The shop's treasure and shield tabs with their item pools and the buy panel, the first-purchase
		/// gift, the recharge panel, the language switch and the share panel, with the buttons that open them.</summary>
		static void Purchases(GameObject ui, Managers managers, MainMenu menu, ToolsManagers tools)
		{
			Shop shop = ui.transform.Find("Shop").GetComponent<Shop>();
			List<AllBuildingName> treasures = new List<AllBuildingName>();
			for (AllBuildingName n = AllBuildingName.ba0001; n <= AllBuildingName.ba0011; n++) treasures.Add(n);
			shop.treasureNameList = treasures.ToArray();
			shop.shieldNameList = new[] { AllBuildingName.Protective01, AllBuildingName.Protective02, AllBuildingName.Protective03 };
			if (shop.titleButton == null) shop.titleButton = Child(shop.gameObject, "titleButton");
			Button(shop.titleButton, shop, "Button_Treasure");
			Button(shop.titleButton, shop, "Button_Shield");
			if (shop.button_Back == null) shop.button_Back = Button(shop.gameObject, shop, "Button_Back");
			if (shop.button_Close == null) shop.button_Close = Button(shop.gameObject, shop, "Button_Close");

			// The cards the tabs take out of their pools; a tap on one reaches Shop.Update by its collider's name.
			GameObject treasurePool = Script<Idle_TreasurePools>(ui, "Idle_TreasurePools").gameObject;
			shop.originTreasureParent = treasurePool.transform;
			for (int i = 0; i < treasures.Count; i++)
			{
				Treasure_Item item = ShopCard<Treasure_Item>(treasurePool, "Treasure_Item");
				item.mPrice_Icon = Script<Price_Icon>(item.gameObject, "mPrice_Icon");
				item.mImage_Icon = Script<Image_Icon>(item.gameObject, "mImage_Icon");
			}
			GameObject shieldPool = Script<Idle_Shield>(ui, "Idle_Shield").gameObject;
			for (int i = 0; i < shop.shieldNameList.Length; i++)
			{
				Shield_Item item = ShopCard<Shield_Item>(shieldPool, "Shield_Item");
				item.mPrice_Icon = Script<Price_Icon>(item.gameObject, "mPrice_Icon");
				item.mImage_Icon = Script<Image_Icon>(item.gameObject, "mImage_Icon");
				item.gameObject.AddComponent<TweenRotationEx>().enabled = false;
			}

			// The buy panel: its button takes the name of what it buys (Button_SureBuy, Button_BuyS).
			DiamondTipPanel tip = ui.transform.Find("DiamondTipPanel").GetComponent<DiamondTipPanel>();
			shop.mDiamondTipPanel = tip;
			shop.tween_diamondPanel = PanelTween(tip.gameObject, shop);
			tip.button_Buy = Child(tip.gameObject, "button_Buy");
			tip.button_Buy.AddComponent<BoxCollider>();
			tip.label_Title = Label(tip.gameObject, "label_Title");
			tip.label_Text = Label(tip.gameObject, "label_Text");
			tip.label_Price = Label(tip.gameObject, "label_Price");

			// The language question.
			tools.tween_ChangeLanguage = PanelTween(Child(tools.gameObject, "changeLanguagePanel", false), tools);
			Button(tools.tween_ChangeLanguage.gameObject, tools, "Button_Ok_ChangeLanguage");

			// The menu's shop, shield and language buttons; its labels re-text when the language changes.
			if (menu.root == null) menu.root = menu.gameObject;
			Button(menu.gameObject, menu, "BuyGolds");
			Button(menu.gameObject, menu, "BuyElixirs");
			LanguageLabel(Button(menu.gameObject, menu, "BuyGems"), "label_Treasure", TextID.UI10024);
			LanguageLabel(Button(menu.gameObject, menu, "BuyShield"), "label_Shield", TextID.UI10321);
			Button(menu.gameObject, menu, "Button_ChangeLanguage");

			// The first-purchase gift: pay (opens the gem shop) or take the award, as the server's state says.
			Button(menu.gameObject, managers, "Button_FirstPay");
			FirstPayForm gift = ui.transform.Find("FirstPayForm").GetComponent<FirstPayForm>();
			gift.mBtnParent = Child(gift.gameObject, "mBtnParent");
			gift.mBtnPay = Button(gift.mBtnParent, gift, "OnFirstPayClick");
			gift.mBtnGet = Button(gift.mBtnParent, gift, "OnGetAwardClick");
			Button(gift.gameObject, gift, "Close");

			// The recharge / share panel, opened by the menu's recharge button.
			Recharge recharge = ui.transform.Find("Recharge").GetComponent<Recharge>();
			hidden.Add(recharge.gameObject);
			recharge.label_Buy = Label(recharge.gameObject, "label_Buy");
			Button(recharge.gameObject, recharge, "Button_Buy");
			Button(recharge.gameObject, recharge, "Button_Exit");
			menu.button_Recharge = Child(menu.gameObject, "button_Recharge");
			menu.button_Recharge.AddComponent<BoxCollider>();
			UIButtonTween open = menu.button_Recharge.AddComponent<UIButtonTween>();
			open.tweenTarget = recharge.gameObject;
			open.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;

			// A locked map may be opened by a share: the share panel's Facebook and WeChat buttons.
			BattleMenu_JALVALIN attack = ui.transform.Find("BattleMenu_JALVALIN").GetComponent<BattleMenu_JALVALIN>();
			Button(attack.BigMapLockedPanel, attack, "OnFacebookUnlockBattle");
			attack.SharePanel = Child(attack.gameObject, "SharePanel");
			Button(attack.SharePanel, attack, "OnFacebook");
			Button(attack.SharePanel, attack, "OnWechat");
			Button(attack.SharePanel, attack, "OnShareClose");
		}

		/// <summary>A shop card in its pool: inactive until a tab takes it; its collider takes the taps.</summary>
		static T ShopCard<T>(GameObject pool, string name) where T : Component
		{
			GameObject card = Child(pool, name, false);
			card.AddComponent<BoxCollider>();
			return card.AddComponent<T>();
		}

		/// <summary>A panel's opening and closing: a scale tween played by a UIButtonTween, which calls the
		/// receiver's EndPlay when it has run.</summary>
		static UIButtonTween PanelTween(GameObject panel, MonoBehaviour receiver)
		{
			TweenScale scale = panel.AddComponent<TweenScale>();
			scale.duration = 0.2f;
			scale.enabled = false;
			UIButtonTween tween = panel.AddComponent<UIButtonTween>();
			tween.tweenTarget = panel;
			tween.eventReceiver = receiver.gameObject;
			tween.callWhenFinished = "EndPlay";
			return tween;
		}

		/// <summary>A label that shows the text of a UITips row in the player's language.</summary>
		static UILabel LanguageLabel(GameObject parent, string name, TextID id)
		{
			UILabel label = Label(parent, name);
			label.gameObject.AddComponent<LanguageSetting>().textId = id;
			return label;
		}
	}
}
