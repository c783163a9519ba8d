/*
 * Runs the in-game shop panel. Opening a category takes card objects from shared pools, fills each
 * card from JSON config for a building, treasure pack or shield, and lays the cards out in a row
 * under shopParent; Back and Close return them to their pools. Update turns a touch that starts
 * and ends on the same collider into an action, chosen by the collider's name: Shop_, Treasure_ or
 * Shield_ cards, the confirm buttons, or the flip buttons. Purchases check the gold, elixir or
 * gems held by Map, then deduct them or start a payment, and report to the server through
 * Map.LogicConnection using the shared key, data and type lists. The buildingsCanBuy,
 * treasureIndex and shieldIndex lists are rebuilt by each Show coroutine and must stay in step
 * with the card lists, so that the index lookups reach the right card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using System.Globalization;

public class Shop : MonoBehaviour {
	
	/// <summary>
	/// Switched on while a list is being filled, a card is flipping or the diamond panel is open,
	/// and switched off again when that work finishes.
	/// </summary>
	public GameObject dontTouch;
	public DiamondTipPanel mDiamondTipPanel;
	public UIButtonTween tween_diamondPanel;
	public Transform originShopParent;
	public Transform originTreasureParent;
	public Transform shopParent;
	public GameObject titleButton;
	public GameObject button_Back;
	public GameObject button_Close;
	public Transform background;
	public Transform accountInfo;
	public Transform title;
	public UILabel label_Title;
	public UILabel label_Elixir;
	public UILabel label_Gold;
	public UILabel label_Gems;
	/// <summary>
	/// The name lists below hold one entry per card; each entry's string form is used as the config
	/// key prefix, the icon sprite name and the card's object name.
	/// </summary>
	public Transform[] titleButtonChilds;
	public AllBuildingName[] treasureNameList;
	public AllBuildingName[] resourcesNameList;
	public AllBuildingName[] decorationsNameList;
	public AllBuildingName[] armyNameList;
	public AllBuildingName[] defensesNameList;
	public AllBuildingName[] shieldNameList;
	/// <summary>
	/// Notice markers on the category buttons; UpdateNotices and the category buttons only ever
	/// turn these off.
	/// </summary>
	public GameObject resourcesNotice;
	public GameObject decorationsNotice;
	public GameObject armyNotice;
	public GameObject defensesNotice;

	/// <summary>
	/// Set when the matching category has been opened, so UpdateNotices keeps that category's
	/// notice hidden.
	/// </summary>
	bool openResources;
	bool openDecorations;
	bool openArmy;
	bool openDefenses;
	/// <summary>
	/// Cards currently on screen, in the order they were taken from the pools; each card's flip
	/// buttons carry its index in this list as their name suffix.
	/// </summary>
	List<Shop_Item> shop_ItemList;
	List<Treasure_Item> treasure_ItemList;
	List<Shield_Item> shield_ItemList;

	/// <summary>
	/// The collider hit when a touch begins is kept in lastObj_UI and the one hit when it ends in
	/// curObj_UI; Managers.CheckoutUpMessage compares the two with a 0.1f tolerance to decide
	/// whether the touch counts as a tap.
	/// </summary>
	RaycastHit hitUI;
	Managers.CheckObj lastObj_UI;
	Managers.CheckObj curObj_UI;
	/// <summary>
	/// Scratch copy of the tapped collider's name, cut down step by step to the part Enum.Parse or
	/// int.Parse needs.
	/// </summary>
	string tempName;
	/// <summary>
	/// Single instance, assigned in Awake, that other code reaches through Shop.self.
	/// </summary>
	[HideInInspector]
	public static Shop self;

	/// <summary>
	/// EndPlay deactivates the diamond panel only when this is true, so the end of the show tween
	/// leaves the panel up and the end of the hide tween removes it.
	/// </summary>
	bool isShowDiamondPanel;
	
	const float DEFAULTSCREENRATE = 1.5f;
	
	/// <summary>
	/// While true, Update returns at once, so no taps are handled and no flip timers advance.
	/// </summary>
	public bool IsTutorialMode{ set; get;}
	


	/// <summary>
	/// Card i is placed at x = originX + spaceX * i; with these values card 0 sits at -295, card 1
	/// at 0 and card 2 at 295.
	/// </summary>
	int originX = -295;
	int originY = 30;
	int spaceX = 295;


	/// <summary>
	/// Purchase data for one building card, filled by ShowBuildingList and read by Update when a
	/// Shop_ card is tapped.
	/// </summary>
	public class BuildingCanBuy{
		public AllBuildingName name;
		public CoinType mCoinType;
		public int price;
		public bool canBuy;
	}

	List<BuildingCanBuy> buildingsCanBuy = new List<BuildingCanBuy>();

	/// <summary>
	/// Maps a treasure name to its position in treasure_ItemList, so a tap that only knows the name
	/// can find the card.
	/// </summary>
	public class TreasureIndex{
		public AllBuildingName name;
		public int index;
	}
	/// <summary>
	/// Maps a shield name to its position in shield_ItemList.
	/// </summary>
	public class ShieldIndex{
		public AllBuildingName name;
		public int index;
	}

	List<TreasureIndex> treasureIndex = new List<TreasureIndex>();

	List<ShieldIndex> shieldIndex = new List<ShieldIndex>();

	/// <summary>
	/// Details of a pending real-money purchase, recorded by DeductGemsAndAddResource and read
	/// later by BuyGemsSuccess; price holds the card's Count, which is the amount of gems added on
	/// success.
	/// </summary>
	private struct GemsInfo{
		public string operatorName;
		public string money;
		public int price;
		public int count;
	}

	GemsInfo mGemsInfo = new GemsInfo();

	/// <summary>
	/// Name of the last tapped card, kept between taps so that Button_SureBuy, Button_BuyS and
	/// Button_BuyBuilding_Continue act on that card.
	/// </summary>
	AllBuildingName tempBuildingName;
	/// <summary>
	/// Card index read from a flip button's name; the shop flip timer and the shield flip timer
	/// both use it.
	/// </summary>
	int checkIndex;

	/// <summary>
	/// Timer state for a shop card flip: the card switches sides once half the pool's tween
	/// duration has passed.
	/// </summary>
	bool isStartTime_Behind;
	bool isBehind;
	float curTime_Behind;
	
	/// <summary>
	/// Price and currency of the last Army_04 bought, kept so that ReduceByArmy_04 can deduct them
	/// later, because the tap handler does not deduct them.
	/// </summary>
	int cost_Army_04;
	CoinType coinType_Army_04;
	
	/// <summary>
	/// Timer state for a shield card flip, run the same way as the shop card timer.
	/// </summary>
	bool isStartTime_Behind_Shield;
	bool isBehind_Shield;
	float curTime_Behind_Shield;
	
	/// <summary>
	/// Runs every time the panel is shown: hides the back button and refreshes the money labels
	/// from Map.
	/// </summary>
	void OnEnable () {
		button_Back.SetActiveRecursively(false);
		RefreshMoney();
	}
	// Use this for initialization
	void Awake () {
		// Every list is recreated here, so a fresh panel starts with no cards or lookups from
		// earlier use.
		self = this;
		shop_ItemList = new List<Shop_Item>();
		treasure_ItemList = new List<Treasure_Item>();
		shield_ItemList = new List<Shield_Item>();		
		buildingsCanBuy = new List<BuildingCanBuy>();
		treasureIndex = new List<TreasureIndex>();
		shieldIndex = new List<ShieldIndex>();
		lastObj_UI = new Managers.CheckObj();
		curObj_UI = new Managers.CheckObj();
	}

	/// <summary>
	/// Parallel request lists, where entry k is a key, its value and its type; each sender clears
	/// all three before refilling them.
	/// </summary>
	protected List<string> keyList = new List<string>();
	protected List<string> dataList = new List<string>();
	protected List<SubmitDataType>  typeList=new List<SubmitDataType>();
	// Update is called once per frame
	void Update () {

		if(IsTutorialMode){
			return;
		}

		// Records the collider under the first touch when it begins, using a 100-unit ray.
		if (Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began) {
				Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if(Physics.Raycast(ray,out hitUI,100f)){
					lastObj_UI.Obj = hitUI.collider.gameObject;
					lastObj_UI.position = hitUI.collider.transform.position;
				}
			}
		}

		if (Input.touchCount > 0) {
			// When the touch ends, a 150-unit ray finds the collider, and the action runs only if
			// CheckoutUpMessage accepts it as the same object the touch began on.
			if(Input.GetTouch(0).phase == TouchPhase.Ended) {
				Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if(Physics.Raycast(ray,out hitUI,150f)){
					curObj_UI.Obj = hitUI.collider.gameObject;
					curObj_UI.position = hitUI.collider.transform.position;
					if(Managers.self.CheckoutUpMessage(lastObj_UI,curObj_UI,0.1f)){
						tempName = hitUI.collider.name;
						// The name checks run in this order, so any name containing "Shop" is
						// handled here before the later checks are tried; for example
						// "Shop_WorkerHouse" becomes "WorkerHouse" after the first underscore, and
						// Enum.Parse throws for a name that is not in AllBuildingName.
						if(tempName.Contains("Shop")){
							tempName = tempName.Substring(tempName.IndexOf('_')+1);
							tempBuildingName = (AllBuildingName)Enum.Parse(typeof(AllBuildingName),tempName);
							for(int i=0;i!=buildingsCanBuy.Count;i++){
								if(buildingsCanBuy[i].name == tempBuildingName){
									// WorkerHouse is priced in gems, so only Map.TotalGems is
									// compared here; if it cannot be bought, control falls through
									// to the canBuy check below, which shows the limit message.
									if(tempBuildingName == AllBuildingName.WorkerHouse && buildingsCanBuy[i].canBuy){
										if(buildingsCanBuy[i].price > Map.TotalGems){
											BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes16,Color.red);
											break;
										}else{
											Button_Close();
											Managers.self.BuyBuilding(tempBuildingName,BuyBuildingMode.Shop);
											break;
										}
									}
									if(buildingsCanBuy[i].canBuy){
										int needCost = 0;
										int needResourceNum = 0;
										// CheckoutBuyBuildingCost only checks the balance; the
										// building is placed through Managers.BuyBuilding, and
										// Army_04's cost is kept for ReduceByArmy_04.
										if(CheckoutBuyBuildingCost(buildingsCanBuy[i].price, ref needCost, buildingsCanBuy[i].mCoinType, ref needResourceNum)){
											Button_Close();
											Managers.self.BuyBuilding(tempBuildingName,BuyBuildingMode.Shop);
											if(tempBuildingName == AllBuildingName.Army_04){
												cost_Army_04 = buildingsCanBuy[i].price;
												coinType_Army_04 = buildingsCanBuy[i].mCoinType;
											}
											break;
										}else{
											if(ToolsManagers.self == null){
												Debug.LogWarning("Line 271 ---< " + gameObject.name + " >--- | ToolsManagers.self == null !");
												return;
											}
											// When the balance is short, the tip panel receives
											// the amount held and the amount missing, both worked
											// out by CheckoutBuyBuildingCost.
											ToolsManagers.self.ShowDiamondTipPanel(needResourceNum,needCost,buildingsCanBuy[i].mCoinType,DiamondTipOperator.BuyBuilding);
										}
									}else{
										MessageLimitBuyBuilding(buildingsCanBuy[i].name);
									}
								}
							}
						}else if(tempName.Contains("Treasure")){
							// For example "Treasure_ba0006" becomes "ba0006", and the confirm
							// panel opens for the card found through treasureIndex.
							tempName = tempName.Substring(tempName.IndexOf('_')+1);
							tempBuildingName = (AllBuildingName)Enum.Parse(typeof(AllBuildingName),tempName);
							ShowDiamondPanel(tempBuildingName,GetCheckTreasureIndex(tempBuildingName),"Button_SureBuy");
						}else if(tempName.Contains("Shield")){
							// Shield names are built as "Shield_<name>_<i>", so the first
							// underscore and the last underscore are cut: "Shield_X_2" becomes
							// "X_2" and then "X", and a name containing underscores of its own
							// keeps them.
							tempName = tempName.Substring(tempName.IndexOf('_')+1);
							tempName = tempName.Substring(0,tempName.LastIndexOf('_'));
							tempBuildingName = (AllBuildingName)Enum.Parse(typeof(AllBuildingName),tempName);
							// The confirm panel opens only while ShieldTime.self.IsCooling is
							// true; otherwise a text message is shown instead.
							if(ShieldTime.self.IsCooling){
								ShowDiamondPanelShield(tempBuildingName,GetCheckShieldIndex(tempBuildingName),"Button_BuyS");
							}else{
								BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10711));
							}
						}else if(tempName.Contains("Button_SureBuy")){
							// Acts on tempBuildingName from the earlier Treasure tap. On success
							// the treasure list is rebuilt, because the resource amounts offered
							// depend on the free storage that just changed.
							if(DeductGemsAndAddResource(tempBuildingName)){
								HideDiamondPanel();
								RefreshTreasureInfo();
								Map.RefreshMoney();
								RefreshMoney();
							}else{
								BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes2,Color.red);
							}
						}else if(tempName.Contains("Button_BuyS")){
							// Acts on the shield name kept from the earlier Shield tap.
							if(BuyShield(tempBuildingName)){
								HideDiamondPanel();
								Map.RefreshMoney();
								RefreshMoney();
							}else{
								BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes2,Color.red);
							}
						}else if(tempName.Contains("Info_B")){
							// "Info_B_3" gives index 3; the card's tween plays forward, and the
							// timer below switches the card to its back side at the halfway point.
							tempName = tempName.Substring(tempName.LastIndexOf('_')+1);
							checkIndex = int.Parse(tempName);
							dontTouch.active = true;
							shop_ItemList[checkIndex].tween.Play(true);
							isStartTime_Behind = true;
							isBehind = false;
							curTime_Behind = 0;
						}else if(tempName.Contains("Behind_B")){
							// Plays the same card's tween in reverse, and the timer below switches
							// the card back to its front side at the halfway point.
							tempName = tempName.Substring(tempName.LastIndexOf('_')+1);
							checkIndex = int.Parse(tempName);
							dontTouch.active = true;
							shop_ItemList[checkIndex].tween.Play(false);
							isStartTime_Behind = true;
							isBehind = true;
							curTime_Behind = 0;
						}else if(tempName.Contains("Info_S")){
							tempName = tempName.Substring(tempName.LastIndexOf('_')+1);
							checkIndex = int.Parse(tempName);
							dontTouch.active = true;
							shield_ItemList[checkIndex].tween.Play(true);
							isStartTime_Behind_Shield = true;
							isBehind_Shield = false;
							curTime_Behind_Shield = 0;
						}else if(tempName.Contains("Behind_S")){
							tempName = tempName.Substring(tempName.LastIndexOf('_')+1);
							checkIndex = int.Parse(tempName);
							dontTouch.active = true;
							shield_ItemList[checkIndex].tween.Play(false);
							isStartTime_Behind_Shield = true;
							isBehind_Shield = true;
							curTime_Behind_Shield = 0;
						}
					}
				}
			}
		}

		// Sides are switched at half the tween duration, so the swap happens while the card is
		// edge-on. dontTouch stays on until then so that a second flip cannot start first.
		if(isStartTime_Behind){
			curTime_Behind += Time.deltaTime;
			if(curTime_Behind >= Idle_ShopPools.self.TweenDurationHalf){
				isStartTime_Behind = false;
				if(isBehind){
					shop_ItemList[checkIndex].HideBehind();
				}else{
					shop_ItemList[checkIndex].ShowBehind();
				}
				dontTouch.active = false;
			}
		}
		
		if(isStartTime_Behind_Shield){
			curTime_Behind_Shield += Time.deltaTime;
			if(curTime_Behind_Shield >= Idle_Shield.self.TweenDurationHalf){
				isStartTime_Behind_Shield = false;
				if(isBehind_Shield){
					shield_ItemList[checkIndex].HideBehind();	
				}else{
					shield_ItemList[checkIndex].ShowBehind();
				}
				dontTouch.active = false;
			}
		}
	}

	/// <summary>
	/// Each category button hides the title buttons, shows Back and fills the list over several
	/// frames.
	/// </summary>
	public void Button_Treasure(){
		HideTitleButton();
		StartCoroutine(ShowTreasureList(treasureNameList));
	}

	/// <summary>
	/// The building category buttons also mark their category as opened and hide its notice
	/// straight away.
	/// </summary>
	void Button_Resources(){
		openResources = true;
		resourcesNotice.active = false;
		HideTitleButton();
		StartCoroutine(ShowBuildingList(resourcesNameList));
	}
	
	void Button_Decorations(){
		openDecorations = true;
		decorationsNotice.active = false;
		HideTitleButton();
		StartCoroutine(ShowBuildingList(decorationsNameList));
	}
	
	void Button_Army(){
		openArmy = true;
		armyNotice.active = false;
		HideTitleButton();
		StartCoroutine(ShowBuildingList(armyNameList));
	}
	
	void Button_Defenses(){
		openDefenses = true;
		defensesNotice.active = false;
		HideTitleButton();
		StartCoroutine(ShowBuildingList(defensesNameList));
	}

	public void Button_Shield(){
		HideTitleButton();
		StartCoroutine(ShowShieldList(shieldNameList));
	}

	IEnumerator ShowBuildingList(AllBuildingName[] tempNameList){
		// Stops before touching the pool when it lacks a card for every name, because the loop
		// below takes one object per name from the front of the pool.
		if(tempNameList.Length > Idle_ShopPools.self.shopObjPools.Count){
			Debug.LogWarning("Line 316 ---< " + gameObject.name + " >--- | tempNameList.Length > Idle_ShopPools.self.shopObjPools.Count !");
			dontTouch.active = false;
			yield break;
		}
		dontTouch.active = true;
		if(tempNameList.Length > 0){
			// The title comes from the first name's text before its first underscore, such as
			// "Resource_04" giving "Resource"; a list starting with WorkerHouse is titled as Army.
			string _TitleString = tempNameList[0] == AllBuildingName.WorkerHouse ? "Army" : tempNameList[0].ToString().Substring(0,tempNameList[0].ToString().IndexOf('_'));
			switch (_TitleString){
			case "Resource":
				_TitleString = LanguageSetting.GetLanguageText(TextID.UI10025);
				break;
			case "Decorate":
				_TitleString = LanguageSetting.GetLanguageText(TextID.UI10026);
				break;
			case "Army":
				_TitleString = LanguageSetting.GetLanguageText(TextID.UI10027);
				break;
			case "Defense":
				_TitleString = LanguageSetting.GetLanguageText(TextID.UI10028);
				break;
			}
			label_Title.text = _TitleString;
		}
		// Rebuilt in the same order as tempNameList, so buildingsCanBuy[i] always describes the
		// i-th card placed below.
		buildingsCanBuy.Clear();
		for(int i=0;i!=tempNameList.Length;i++){
			BuildingCanBuy tempBuildingCanBuy = new BuildingCanBuy();
			tempBuildingCanBuy.name = tempNameList[i];
			buildingsCanBuy.Add(tempBuildingCanBuy);
		}
		int curCount = 0;
		int totalCount = 0;
		for(int i=0;i!=tempNameList.Length;i++){
			// Takes the pool's first object and removes it; RecycleButtonList later adds it back
			// to the end of the pool.
			GameObject tempObj = Idle_ShopPools.self.shopObjPools[0];
			Idle_ShopPools.self.shopObjPools.RemoveAt(0);
			tempObj.transform.parent = shopParent;
			tempObj.name = "Shop_" + tempNameList[i].ToString();
			tempObj.transform.localPosition = new Vector3(originX + spaceX * i, originY,-10);
			tempObj.SetActiveRecursively(true);
			Shop_Item temp_Shop_Item = tempObj.GetComponent<Shop_Item>();
			shop_ItemList.Add(temp_Shop_Item);
			temp_Shop_Item.button_Info.name = "Info_B_" + i;
			temp_Shop_Item.button_Behind.name = "Behind_B_" + i;
			// WorkerHouse is priced by WJ_Math from the number of worker houses already built, and
			// at its limit the whole card is hidden rather than only marked as limited.
			if(tempNameList[i] == AllBuildingName.WorkerHouse){
				string _content0 = Config.GetString(tempNameList[i].ToString());
				JsonData jd0 = JsonMapper.ToObject(_content0);
				temp_Shop_Item.label_Name.text = Map.CurLanguage == Language.English ? (string)jd0["cName"] : (string)jd0["cChineseName"];
				temp_Shop_Item.label_Description.text = Map.CurLanguage == Language.English ? (string)jd0["cDescribe"] : (string)jd0["cChinese"];
				temp_Shop_Item.label_BehindName.text = temp_Shop_Item.label_Name.text;
				temp_Shop_Item.label_Time.text = "[7CFC00]None[-]";
				buildingsCanBuy[i].price = WJ_Math.CalculateWorkerHouseGemsCount(Map.WorkerHouseList.Count);
				temp_Shop_Item.label_Price.text = buildingsCanBuy[i].price.ToString();
				buildingsCanBuy[i].mCoinType = CoinType.Gems;
				temp_Shop_Item.mImage_Icon.icon.spriteName = tempNameList[i].ToString();
				temp_Shop_Item.mImage_Icon.icon.MakePixelPerfect();
				curCount = Map.GetBuildingCurrentCount(tempNameList[i]);
				totalCount = Map.GetBuildingMaxCount(tempNameList[i]);
				temp_Shop_Item.label_Count.text = curCount + "/" + totalCount;
				if(curCount >= totalCount){
					temp_Shop_Item.Limit();
					buildingsCanBuy[i].canBuy = false;
					tempObj.SetActiveRecursively(false);
				}else{
					temp_Shop_Item.CancelLimit();
					buildingsCanBuy[i].canBuy = true;
				}
				temp_Shop_Item.mPrice_Icon.icon.spriteName = "Icon_Gems";
			}else if(tempNameList[i] == AllBuildingName.Army_04){
				string _content = Config.GetString(tempNameList[i].ToString() + "_1");
				string _title = tempNameList[i].ToString()[0].ToString().ToLower();
				JsonData jd = JsonMapper.ToObject(_content);
				temp_Shop_Item.label_Name.text = Map.CurLanguage == Language.English ? (string)jd[_title + "Name"] : (string)jd[_title + "ChineseName"];
				temp_Shop_Item.label_Description.text = Map.CurLanguage == Language.English ? (string)jd[_title + "Describe"] : (string)jd[_title + "Chinese"];
				temp_Shop_Item.label_BehindName.text = temp_Shop_Item.label_Name.text;
				int tempCurCount = Map.GetBuildingCurrentCount(tempNameList[i]);
				tempCurCount = tempCurCount > 4 ? 4 : tempCurCount;
				string _content1 = Config.GetString(tempNameList[i].ToString() + "_Unlock_" + (tempCurCount + 1));
				JsonData jd1 = JsonMapper.ToObject(_content1);
				buildingsCanBuy[i].price = (int)jd1["price"];
				temp_Shop_Item.label_Price.text = buildingsCanBuy[i].price.ToString();
				temp_Shop_Item.label_Time.text = "[7CFC00]None[-]";
				buildingsCanBuy[i].mCoinType = (CoinType)Enum.Parse(typeof(CoinType),(string)jd1["mCoinType"]);
				temp_Shop_Item.mImage_Icon.icon.spriteName = tempNameList[i].ToString();
				temp_Shop_Item.mImage_Icon.icon.MakePixelPerfect();
				curCount = Map.GetBuildingCurrentCount(tempNameList[i]);
				totalCount = Map.GetBuildingMaxCount(tempNameList[i]);
				// The count label shows Map.HEROFLAGMAXCOUNT as its total, while the limit check
				// just below uses GetBuildingMaxCount.
				temp_Shop_Item.label_Count.text = curCount + "/" + Map.HEROFLAGMAXCOUNT;
				if(curCount >= totalCount){
					temp_Shop_Item.Limit();
					buildingsCanBuy[i].canBuy = false;
				}else{
					temp_Shop_Item.CancelLimit();
					buildingsCanBuy[i].canBuy = true;
				}
				temp_Shop_Item.mPrice_Icon.icon.spriteName = buildingsCanBuy[i].mCoinType == CoinType.Gold ? "icon_gold" : "icon_elixir";
			}else{
				string _content = Config.GetString(tempNameList[i].ToString() + "_1");
				// Config keys start with the lowercased first letter of the name, so "Resource_04"
				// reads "rName", "rUpgradePrice" and "rCurrencies".
				string _title = tempNameList[i].ToString()[0].ToString().ToLower();
				JsonData jd = JsonMapper.ToObject(_content);
				temp_Shop_Item.label_Name.text = Map.CurLanguage == Language.English ? (string)jd[_title + "Name"] : (string)jd[_title + "ChineseName"];
				temp_Shop_Item.label_Description.text = Map.CurLanguage == Language.English ? (string)jd[_title + "Describe"] : (string)jd[_title + "Chinese"];
				temp_Shop_Item.label_BehindName.text = temp_Shop_Item.label_Name.text;
				// Decoration prices come from "dPrice" and decorations show no build time; other
				// buildings show their upgrade time, with a build time of 0 shown as the UI10204
				// text.
				if(tempNameList[i].ToString().Contains("Decorate")){
					buildingsCanBuy[i].price = (int)jd["dPrice"];
					temp_Shop_Item.label_Price.text = (int)jd["dPrice"] + "";
					temp_Shop_Item.label_Time.text = "[7CFC00]None[-]";
				}else{
					buildingsCanBuy[i].price = (int)jd[_title + "UpgradePrice"];
					temp_Shop_Item.label_Price.text = (int)jd[_title + "UpgradePrice"] + "";
					temp_Shop_Item.label_Time.text = (int)jd[_title + "UpgradeTime"] == 0 ? "[7CFC00]" + LanguageSetting.GetLanguageText(TextID.UI10204) + "[-]" : "[7CFC00]" + WJ_Math.FormatTime((int)jd[_title + "UpgradeTime"]) + "[-]";
				}
				buildingsCanBuy[i].mCoinType = (CoinType)Enum.Parse(typeof(CoinType),(string)jd[_title + "Currencies"]);
				temp_Shop_Item.mImage_Icon.icon.spriteName = tempNameList[i].ToString();
				temp_Shop_Item.mImage_Icon.icon.MakePixelPerfect();
				curCount = Map.GetBuildingCurrentCount(tempNameList[i]);
				totalCount = Map.GetBuildingMaxCount(tempNameList[i]);
				temp_Shop_Item.label_Count.text = curCount + "/" + totalCount;
				if(curCount >= totalCount){
					temp_Shop_Item.Limit();
					buildingsCanBuy[i].canBuy = false;
				}else{
					temp_Shop_Item.CancelLimit();
					buildingsCanBuy[i].canBuy = true;
				}
				// Any currency other than gold gets the elixir icon.
				temp_Shop_Item.mPrice_Icon.icon.spriteName = buildingsCanBuy[i].mCoinType == CoinType.Gold ? "icon_gold" : "icon_elixir";
			}
			// Yields after items 8, 16 and so on, so a long list is spread over several frames.
			if(i != 0 && i%8 == 0){
				yield return 1;
			}
		}
		dontTouch.active = false;
	}

	IEnumerator ShowTreasureList(AllBuildingName[] tempNameList){
		// Same pool check as ShowBuildingList, against the treasure pool.
		if(tempNameList.Length > Idle_TreasurePools.self.treasureObjPools.Count){
			Debug.LogWarning("Line 362 ---< " + gameObject.name + " >--- | tempNameList.Length > Idle_TreasurePools.self.treasureObjPools.Count !");
			dontTouch.active = false;
			yield break;
		}
		dontTouch.active = true;
		label_Title.text = LanguageSetting.GetLanguageText(TextID.UI10024);
		string _content = string.Empty;
		// Counts only the visible cards, so a hidden card leaves no gap: if the second of three
		// has a Count of 0, the third card sits at x = 0.
		int tempIndex = 0;
		treasureIndex.Clear();
		for(int i=0;i!=tempNameList.Length;i++){
			GameObject tempObj = Idle_TreasurePools.self.treasureObjPools[0];
			Idle_TreasurePools.self.treasureObjPools.RemoveAt(0);
			tempObj.transform.parent = shopParent;
			tempObj.name = "Treasure_" + tempNameList[i].ToString();
			tempObj.transform.localPosition = new Vector3(originX + spaceX * tempIndex, originY,-10);
			Treasure_Item temp_Treasure_Item = tempObj.GetComponent<Treasure_Item>();
			temp_Treasure_Item.mImage_Icon.icon.spriteName = tempNameList[i].ToString();
			temp_Treasure_Item.mImage_Icon.icon.MakePixelPerfect();
			_content = Config.GetString(tempNameList[i].ToString() + "_Info");
			JsonData jd = JsonMapper.ToObject(_content);
			CoinType tempCoinType = (CoinType)Enum.Parse(typeof(CoinType),(string)jd["ctCurrencies"]);
			temp_Treasure_Item.MCoinType = tempCoinType;
			// Packs ba0001 to ba0005 offer the fixed amount "tCount" from config; the other packs
			// offer an amount worked out from current free storage by GetMoney.
			if(tempNameList[i] == AllBuildingName.ba0001 || tempNameList[i] == AllBuildingName.ba0002 || tempNameList[i] == AllBuildingName.ba0003 || tempNameList[i] == AllBuildingName.ba0004 || tempNameList[i] == AllBuildingName.ba0005){
				temp_Treasure_Item.Count = (int)jd["tCount"];
			}else{
				temp_Treasure_Item.Count = GetMoney(tempNameList[i],tempCoinType);
			}
			temp_Treasure_Item.label_Count.text = temp_Treasure_Item.Count + "";
			// Gem packs take their price from "tYuan" when GetSystemLanuage returns 0 and from
			// "tDollar" otherwise, parsed with the invariant culture so the decimal point is a
			// dot; resource packs are priced in gems by WJ_Math from Count.
			temp_Treasure_Item.Price = tempCoinType == CoinType.Gems ? (int)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0 ? float.Parse((string)jd["tYuan"], CultureInfo.InvariantCulture) : float.Parse((string)jd["tDollar"], CultureInfo.InvariantCulture) : WJ_Math.CalculateResourceConvertGemsCount(temp_Treasure_Item.Count);
			temp_Treasure_Item.label_Price.text = temp_Treasure_Item.Price + "";
			temp_Treasure_Item.Title = ChineseNotes.self.GetCoinType(tempCoinType);
			switch(tempNameList[i]){
			case AllBuildingName.ba0006:
				temp_Treasure_Item.label_Name.text = LanguageSetting.GetLanguageText(TextID.UI10400);
				break;
			case AllBuildingName.ba0007:
				temp_Treasure_Item.label_Name.text = LanguageSetting.GetLanguageText(TextID.UI10401);
				break;
			case AllBuildingName.ba0008:
				temp_Treasure_Item.label_Name.text = LanguageSetting.GetLanguageText(TextID.UI10402);
				break;
			case AllBuildingName.ba0009:
				temp_Treasure_Item.label_Name.text = LanguageSetting.GetLanguageText(TextID.UI10403);
				break;
			case AllBuildingName.ba0010:
				temp_Treasure_Item.label_Name.text = LanguageSetting.GetLanguageText(TextID.UI10404);
				break;
			case AllBuildingName.ba0011:
				temp_Treasure_Item.label_Name.text = LanguageSetting.GetLanguageText(TextID.UI10405);
				break;
			default:
				temp_Treasure_Item.label_Name.text = temp_Treasure_Item.Title;
				break;
			}
			if(tempCoinType == CoinType.Gems){
				temp_Treasure_Item.label_Price.text +=  (int)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0 ? " RMB" : " $";
				temp_Treasure_Item.mPrice_Icon.icon.gameObject.active = false;
			}
			treasure_ItemList.Add(temp_Treasure_Item);
			TreasureIndex tempTreasureIndex = new TreasureIndex();
			tempTreasureIndex.name = tempNameList[i];
			tempTreasureIndex.index = i;
			treasureIndex.Add(tempTreasureIndex);
			// An empty pack goes back under originTreasureParent and is deactivated, but it stays
			// in treasure_ItemList and treasureIndex so that every index still equals i.
			if(temp_Treasure_Item.Count == 0){
				tempObj.transform.parent = originTreasureParent;
				tempObj.SetActiveRecursively(false);
			}else{
				tempObj.SetActiveRecursively(true);
				tempIndex++;
			}
			if(tempCoinType == CoinType.Gems){
				temp_Treasure_Item.mPrice_Icon.icon.gameObject.active = false;
			}
			if(i != 0 && i%8 == 0){
				yield return 1;
			}
		}
		dontTouch.active = false;
	}

	/// <summary>
	/// Recycles every card first, so treasure_ItemList starts empty and the new indexes again match
	/// list positions.
	/// </summary>
	void RefreshTreasureInfo(){
		RecycleButtonList();
		StartCoroutine(ShowTreasureList(treasureNameList));
	}

	/// <summary>
	/// Shield cards carry their index in both the object name and the flip button names, and sit at
	/// z -20 instead of -10.
	/// </summary>
	IEnumerator ShowShieldList(AllBuildingName[] tempNameList){
		if(tempNameList.Length > Idle_Shield.self.shieldObjPools.Count){
			Debug.LogWarning("Line 398 ---< " + gameObject.name + " >--- | tempNameList.Length > Idle_Shield.self.shieldObjPools.Count !");
			dontTouch.active = false;
			yield break;
		}
		dontTouch.active = true;
		label_Title.text = LanguageSetting.GetLanguageText(TextID.UI10321);
		shieldIndex.Clear();
		for(int i=0;i!=tempNameList.Length;i++){		
			GameObject tempObj = Idle_Shield.self.shieldObjPools[0];
			Idle_Shield.self.shieldObjPools.RemoveAt(0);
			tempObj.transform.parent = shopParent;
			tempObj.name = "Shield_" + tempNameList[i].ToString() + "_" + i;
			tempObj.transform.localPosition = new Vector3(originX + spaceX * i, originY,-20);
			tempObj.SetActiveRecursively(true);
			Shield_Item temp_Shield_Item = tempObj.GetComponent<Shield_Item>();
			temp_Shield_Item.mImage_Icon.icon.spriteName = tempNameList[i].ToString() + "_0";
			temp_Shield_Item.mImage_Icon.icon.MakePixelPerfect();
			temp_Shield_Item.button_Info.name = "Info_S_" + i;
			temp_Shield_Item.button_Behind.name = "Behind_S_" + i;
			
			string data = Config.GetString(tempNameList[i].ToString() + "_0");
			JsonData jd = JsonMapper.ToObject(data);
			temp_Shield_Item.label_Name.text = Map.CurLanguage == Language.English ? (string)jd["cName"] : (string)jd["cChineseName"];
			temp_Shield_Item.label_Description.text = Map.CurLanguage == Language.English ? (string)jd["cDescribe"] : (string)jd["cChinese"];
			temp_Shield_Item.label_BehindName.text = temp_Shield_Item.label_Name.text;
			// Stores the formatted duration and the gem price on the card for the confirm panel;
			// BuyShield reads the price from config again.
			temp_Shield_Item.ShieldTime = WJ_Math.FormatTime((int)jd["cUpgradeTime"]);
			temp_Shield_Item.Price = (int)jd["cUpgradePrice"];
			temp_Shield_Item.label_Price.text = temp_Shield_Item.Price + "";
			shield_ItemList.Add(temp_Shield_Item);
			ShieldIndex tempShieldIndex = new ShieldIndex();
			tempShieldIndex.name = tempNameList[i];
			tempShieldIndex.index = i;
			shieldIndex.Add(tempShieldIndex);
			if(i != 0 && i%8 == 0){
				yield return 1;
			}
		}
		dontTouch.active = false;
	}

	/// <summary>
	/// Returns every card in all three lists to the pool it came from, resets the scroll position
	/// and the title, and then empties the lists so the index lookups start fresh.
	/// </summary>
	void RecycleButtonList(){
		label_Title.text = LanguageSetting.GetLanguageText(TextID.UI10023);
		shopParent.GetComponent<UIDraggablePanel>().ResetPosition();
		for(int i=0;i!=shop_ItemList.Count;i++){
			shop_ItemList[i].transform.parent = originShopParent;
			shop_ItemList[i].gameObject.SetActiveRecursively(false);
			Idle_ShopPools.self.shopObjPools.Add(shop_ItemList[i].gameObject);
		}
		shop_ItemList.Clear();
		for(int i=0;i!=treasure_ItemList.Count;i++){
			treasure_ItemList[i].transform.parent = originTreasureParent;
			treasure_ItemList[i].gameObject.SetActiveRecursively(false);
			Idle_TreasurePools.self.treasureObjPools.Add(treasure_ItemList[i].gameObject);
		}
		treasure_ItemList.Clear();
		for(int i=0;i!=shield_ItemList.Count;i++){
			// Shield cards are parented back under originTreasureParent, not under a shield
			// parent.
			shield_ItemList[i].transform.parent = originTreasureParent;
			shield_ItemList[i].gameObject.SetActiveRecursively(false);
			Idle_Shield.self.shieldObjPools.Add(shield_ItemList[i].gameObject);
		}
		shield_ItemList.Clear();
	}

	/// <summary>
	/// The index comes from GetCheckTreasureIndex, which returns 0 for an unknown name, so an
	/// unmatched name shows the first card's data.
	/// </summary>
	void ShowDiamondPanel(AllBuildingName mBuildingName,int index,string btnName){
		mDiamondTipPanel.ShowInfo(mBuildingName,btnName,treasure_ItemList[index].Title,treasure_ItemList[index].Count + "",treasure_ItemList[index].Price + "");
		tween_diamondPanel.gameObject.SetActiveRecursively(true);
		tween_diamondPanel.Play(true);
		// The panel is being shown, so EndPlay must not deactivate it when this tween finishes.
		isShowDiamondPanel = false;
		dontTouch.active = true;
	}

	void ShowDiamondPanelShield(AllBuildingName mBuildingName,int index,string btnName){
		mDiamondTipPanel.ShowInfo(mBuildingName,btnName,shield_ItemList[index].ShieldTime,shield_ItemList[index].Price + "");
		tween_diamondPanel.gameObject.SetActiveRecursively(true);
		tween_diamondPanel.Play(true);
		isShowDiamondPanel = false;
		dontTouch.active = true;
	}
	void HideDiamondPanel(){
		tween_diamondPanel.Play(false);
		// Lets EndPlay deactivate the panel once the reverse tween finishes.
		isShowDiamondPanel = true;
		dontTouch.active = false;
	}
	void EndPlay(){
		if(isShowDiamondPanel){
			tween_diamondPanel.gameObject.SetActiveRecursively(false);
		}
	}
	void ShowTitleButton(){
		titleButton.SetActiveRecursively(true);
		button_Back.SetActiveRecursively(false);
		UpdateNotices ();
	}
	void HideTitleButton(){
		titleButton.SetActiveRecursively(false);
		button_Back.SetActiveRecursively(true);
	}
	/// <summary>
	/// Back recycles the cards before showing the title buttons, and also refreshes the notices.
	/// </summary>
	void Button_Back(){
		RecycleButtonList();
		ShowTitleButton();
	}
	public void Button_Close(){
		// PopupEffect runs the closing effect and then calls CloseCallBack, which recycles the
		// cards and deactivates the panel.
		PopupEffect.self.ClosePanel(gameObject,CloseCallBack);
	}
	void CloseCallBack(){
		RecycleButtonList();
		gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Army_04 at 5 or more shows the maximum message; below that, "&lt;number&gt;" in the text is
	/// replaced with the red unlock level read from the next "Army_04_Unlock_" entry. Other
	/// buildings show the town level that unlocks one more, or a general message when no level up
	/// to 30 does.
	/// </summary>
	void MessageLimitBuyBuilding(AllBuildingName mBuildingName){
		if(mBuildingName == AllBuildingName.Army_04){
			int tempCurCount = Map.GetBuildingCurrentCount(mBuildingName);
			if(tempCurCount >= 5){
				BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10708),Color.red);
				return;
			}
			string mDescribe = LanguageSetting.GetLanguageText(TextID.UI10707);
			if(mDescribe.Contains("<number>")){
				string _content0 = Config.GetString("Army_04_Unlock_" + (tempCurCount + 1));
				JsonData jd0 = JsonMapper.ToObject(_content0);
				mDescribe = mDescribe.Replace("<number>","[FF0000]" + (int)jd0["unlockLevel"] + "[-]");
			}
			BroadcastText.self.ShowBroadCast(mDescribe,Color.red);
		}else if(GetBuildingUnlockLevel(mBuildingName) != 0){
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10866,GetBuildingUnlockLevel(mBuildingName)),Color.red);
		}else{
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10865),Color.red);
		}
	}

	/// <summary>
	/// Scans "Town_Limit_1" to "Town_Limit_30" and returns the first level whose allowance for this
	/// building is above the current count, or 0 when none is. For example, with 2 built, if levels
	/// 1 and 2 allow 2 and level 3 allows 3, it returns 3.
	/// </summary>
	int GetBuildingUnlockLevel(AllBuildingName buildingName){
		int curLevel = Map.GetBuildingCurrentCount(buildingName);
		for (int i = 1; i <= 30; i++) {
			string contetn = Config.GetString ("Town_Limit_" + i);
			JsonData jd = JsonMapper.ToObject(contetn);
			if((int)jd[buildingName.ToString()] > curLevel){
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns 0 when the name is not found, which is also the position of the first card.
	/// </summary>
	int GetCheckTreasureIndex(AllBuildingName mBuildingName){
		for(int i=0;i!=treasureIndex.Count;i++){
			if(treasureIndex[i].name == mBuildingName){
				return treasureIndex[i].index;
			}
		}
		return 0;
	}

	int GetCheckShieldIndex(AllBuildingName mBuildingName){
		for(int i=0;i!=shieldIndex.Count;i++){
			if(shieldIndex[i].name == mBuildingName){
				return shieldIndex[i].index;
			}
		}
		return 0;
	}

	/// <summary>
	/// Picks the share of total storage capacity each pack offers; a name not listed keeps a factor
	/// of 0, so its amount is capped at zero.
	/// </summary>
	int GetMoney(AllBuildingName mBuildingName,CoinType mCoinType){
		float tempFactor = 0.0f;
		switch(mBuildingName){
		case AllBuildingName.ba0006:
			tempFactor = 0.1f;
			break;
		case AllBuildingName.ba0007:
			tempFactor = 0.5f;
			break;
		case AllBuildingName.ba0008:
			tempFactor = 1.0f;
			break;
		case AllBuildingName.ba0009:
			tempFactor = 0.1f;
			break;
		case AllBuildingName.ba0010:
			tempFactor = 0.5f;
			break;
		case AllBuildingName.ba0011:
			tempFactor = 1.0f;
			break;
		}
		return GetMoney(mBuildingName,tempFactor,mCoinType);
	}
	/// <summary>
	/// Adds up the free space and the capacity of every gold storage (Resource_04) or elixir
	/// storage (Resource_03), plus the town in TownList[0], and returns the smaller of free space
	/// and capacity times factor. For example, a capacity of 10000 with factor 0.5 gives 5000; with
	/// 3000 free it returns 3000.
	/// </summary>
	int GetMoney(AllBuildingName mBuildingName,float factor,CoinType mCoinType){
		int total = 0;
		int tempMaxStorage = 0;
		for(int i=0;i!=Map.ResourceBuildingList.Count;i++){
			if(mCoinType == CoinType.Gold){
				if(Map.ResourceBuildingList[i].MType == AllBuildingName.Resource_04){
					// Skips a storage that is still level 1, not finished and not upgrading, so a
					// building under first construction adds no space.
					if(!Map.ResourceBuildingList[i].IsConstructionFinish){
						if(Map.ResourceBuildingList[i].Level == 1 && !Map.ResourceBuildingList[i].IsUpgrade){
							continue;
						}
					}
					Resource_04 temp = Map.ResourceBuildingList[i] as Resource_04;
					total += (temp.MaxStorage - temp.Storage);
					tempMaxStorage += temp.MaxStorage;
				}
			}else if(mCoinType == CoinType.Elixir){
				if(Map.ResourceBuildingList[i].MType == AllBuildingName.Resource_03){
					if(!Map.ResourceBuildingList[i].IsConstructionFinish){
						if(Map.ResourceBuildingList[i].Level == 1 && !Map.ResourceBuildingList[i].IsUpgrade){
							continue;
						}
					}
					Resource_03 temp = Map.ResourceBuildingList[i] as Resource_03;
					total += (temp.MaxStorage - temp.Storage);
					tempMaxStorage += temp.MaxStorage;
				}
			}
		}
		Town temp0 = Map.TownList[0] as Town;
		total += (mCoinType == CoinType.Gold ? (temp0.MaxGoldStorage - temp0.GoldStorage) : (temp0.MaxElixirStorage - temp0.ElixirStorage));
		tempMaxStorage += (mCoinType == CoinType.Gold ? temp0.MaxGoldStorage : temp0.MaxElixirStorage);
		tempMaxStorage = (int)(tempMaxStorage * factor);
		return tempMaxStorage > total ? total : tempMaxStorage;
	}

	bool DeductGemsAndAddResource(AllBuildingName mBuildingName){
		// Packs ba0001 to ba0005 start a real-money payment and return true at once; the gems are
		// added only later, in BuyGemsSuccess, from the mGemsInfo saved here.
		if(mBuildingName == AllBuildingName.ba0001 || mBuildingName == AllBuildingName.ba0002 || mBuildingName == AllBuildingName.ba0003 || mBuildingName == AllBuildingName.ba0004 || mBuildingName == AllBuildingName.ba0005){
			for(int i=0;i!=treasureIndex.Count;i++){
				if(treasureIndex[i].name == mBuildingName){
					if(!(Managers.self.IsSaveLocal)){
						mGemsInfo.operatorName = mBuildingName.ToString();
						mGemsInfo.money = treasure_ItemList[treasureIndex[i].index].Price + "";
						mGemsInfo.price = treasure_ItemList[treasureIndex[i].index].Count;
						mGemsInfo.count = 0;
						DateTime _curTime = DateTime.Now;
						// The "s" format gives "yyyy-MM-ddTHH:mm:ss", and removing '-' and ':'
						// leaves "yyyyMMddTHHmmss", which is added to the stored user name to form
						// the order ID.
						string _curTimeString = _curTime.ToString("s").Replace("-", string.Empty).Replace(":",string.Empty);
						Map.OrderID = PlayerPrefs.GetString("CurUserName") + _curTimeString;
						Map.BuyID = Map.GetGoogleID(mBuildingName);
						
						Pay.count = mGemsInfo.price ;
						Pay.flagId = mBuildingName.ToString();
						Pay.isBuying = true;
						Pay.PayByGoogle(Map.BuyID);
					}
					break;
				}
			}
			return true;
		}else{
			int tempIndex = GetCheckTreasureIndex(mBuildingName);
			// The price is cast to int before it is compared with and taken from the gems, and the
			// pack's Count is then added to gold or elixir storage.
			int tempCost = (int)treasure_ItemList[tempIndex].Price;
			if(tempCost > Map.TotalGems){
				return false;
			}else{
				Map.TotalGems -= tempCost;
				if(treasure_ItemList[tempIndex].MCoinType == CoinType.Gold){
					Map.StorageAdd(treasure_ItemList[tempIndex].Count,ProductionType.Gold);
				}else if(treasure_ItemList[tempIndex].MCoinType == CoinType.Elixir){
					Map.StorageAdd(treasure_ItemList[tempIndex].Count,ProductionType.Elixir);
				}
			}
			// The server is told about the spend only when Managers.self.IsSaveLocal is false.
			if(!(Managers.self.IsSaveLocal)){
				SubmitData(mBuildingName.ToString(),tempCost,treasure_ItemList[tempIndex].Count);
			}
			return true;
		}
		
	}
	/// <summary>
	/// Uses the mGemsInfo saved by the earlier DeductGemsAndAddResource call, so that call must
	/// come first. It sends the purchase data, signature and product id with the "treasureReq"
	/// action, and adds the gems locally whether or not a connection exists.
	/// </summary>
	public void BuyGemsSuccess(string json, string siginal, string id)
	{
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("flag");
		dataList.Add(mGemsInfo.operatorName.ToString());
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("gems");
		dataList.Add(mGemsInfo.price.ToString());
		typeList.Add(SubmitDataType.Int);
		
		keyList.Add("resourceCount");
		dataList.Add("0");
		typeList.Add(SubmitDataType.Int);
		
		keyList.Add("orginalJson");
		dataList.Add(json);
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("siginal");
		dataList.Add(siginal);
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("ProductId");
		dataList.Add(id);
		typeList.Add(SubmitDataType.String);
		
		if (Map.LogicConnection != null)
		{
			Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList, "treasureReq");
		}
		else
		{
			Debug.LogWarning("Line 1194 ---< " + gameObject.name + " >--- | Map.LogicConnection == null !");
		}
		if(TrackingManager.self != null){
			TrackingManager.self.SubmitData(TrackType.BUYGEMS,mGemsInfo.money);
		}
		Map.TotalGems += mGemsInfo.price;
		Map.RefreshMoney();
		RefreshMoney();
	}
	/// <summary>
	/// Sends one "treasureReq" with the flag, the gems spent and the resource amount bought; with
	/// no connection it only logs a warning.
	/// </summary>
	void SubmitData(string flag,int buyOrcostGemsCount,int buyResourcesCount){
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("flag");
		dataList.Add(flag);
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("gems");
		dataList.Add(buyOrcostGemsCount.ToString());
		typeList.Add(SubmitDataType.Int);
		
		keyList.Add("resourceCount");
		dataList.Add(buyResourcesCount.ToString());
		typeList.Add(SubmitDataType.Int);
		
		if (Map.LogicConnection != null)
		{
			Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList, "treasureReq");
		}
		else
		{
			Debug.LogWarning("Line 1237 ---< " + gameObject.name + " >--- | Map.LogicConnection == null !");
		}
	}

	/// <summary>
	/// Reports the shortfall through the ref values: a cost of 500 gold with 320 held sets needCost
	/// to 180 and needResourceNum to 320 and returns false. Currencies other than gold and elixir
	/// return true without any check.
	/// </summary>
	bool CheckoutBuyBuildingCost(int cost,ref int needCost,CoinType mCoinType,ref int needResourceNum){
		if(mCoinType  == CoinType.Gold){
			if(cost > Map.TotalGolds){
				needCost = cost - Map.TotalGolds;
				needResourceNum = Map.TotalGolds;
				return false;
			}
		}else if(mCoinType == CoinType.Elixir){
			if(cost > Map.TotalElixirs){
				needCost = cost - Map.TotalElixirs;
				needResourceNum = Map.TotalElixirs;
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reads the gem price again from the "&lt;name&gt;_0" config, deducts it, starts ShieldTime
	/// with the config's duration, and sends "addProtectReq" with that same "_0" key as the flag.
	/// </summary>
	bool BuyShield(AllBuildingName tempBuildingName){
		string mContent0 = Config.GetString(tempBuildingName.ToString() + "_0");
		JsonData jd0 = JsonMapper.ToObject(mContent0);
		int uPrice = (int)jd0["cUpgradePrice"];
		if(uPrice > Map.TotalGems){
			BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes2);
			return false;
		}
		Map.TotalGems -= uPrice;
		ShieldTime.self.Init((int)jd0["cUpgradeTime"]);
		
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.String);
		
		keyList.Add("flag");
		dataList.Add(tempBuildingName.ToString() + "_0");
		typeList.Add(SubmitDataType.String);
		
		if (Map.LogicConnection != null)
		{
			Map.LogicConnection.SendMessageToSFX(keyList,dataList,typeList, "addProtectReq");
		}
		else
		{
			Debug.LogWarning("Line 1408 ---< " + gameObject.name + " >--- | Map.LogicConnection == null !");
		}
		
		return true;
	}
	
	/// <summary>
	/// Copies the three balances from Map into the panel's labels.
	/// </summary>
	void RefreshMoney(){
		label_Elixir.text = Map.TotalElixirs + "";
		label_Gold.text = Map.TotalGolds + "";
		label_Gems.text = Map.TotalGems + "";
	}

	/// <summary>
	/// Lets other code open the shop straight onto a chosen set of building cards.
	/// </summary>
	public void ShowSpecificalBuilding(AllBuildingName[] tempBuildingList){
		HideTitleButton();
		StartCoroutine(ShowBuildingList(tempBuildingList));
	}

	/// <summary>
	/// Buys the building from the last tapped card, using tempBuildingName.
	/// </summary>
	public void Button_BuyBuilding_Continue(){
		Button_Close();
		Managers.self.BuyBuilding(tempBuildingName,BuyBuildingMode.Shop);		
	}

	/// <summary>
	/// Deducts the Army_04 price saved by the tap handler from the storage of the matching
	/// currency.
	/// </summary>
	public void ReduceByArmy_04(){
		Map.StorageReduce(cost_Army_04,coinType_Army_04 == CoinType.Gold ? ProductionType.Gold : ProductionType.Elixir);
		Map.RefreshMoney();
	}

	/// <summary>
	/// Each HasNew check returns true as soon as one entry in its list is below its maximum count.
	/// </summary>
	bool HasNewResource(){
		for (int i = 0; i < resourcesNameList.Length; i++) {
			int tempCurCount = Map.GetBuildingCurrentCount(resourcesNameList [i]);
			int tempTotalCount = Map.GetBuildingMaxCount(resourcesNameList [i]);
			if(tempCurCount < tempTotalCount){
				return true;
					
			}
		}
		return false;
	}

	bool HasNewDecorations(){
		for (int i = 0; i < decorationsNameList.Length; i++) {
			int tempCurCount = Map.GetBuildingCurrentCount(decorationsNameList [i]);
			int tempTotalCount = Map.GetBuildingMaxCount(decorationsNameList [i]);
			if(tempCurCount < tempTotalCount){
				return true;
			}
		}
		return false;
	}

	bool HasNewArmy(){
		for (int i = 0; i < armyNameList.Length; i++) {
			// WorkerHouse is skipped, so worker houses never raise the army notice.
			if(armyNameList[i] == AllBuildingName.WorkerHouse){
				continue;
			}
			int tempCurCount = Map.GetBuildingCurrentCount(armyNameList [i]);
			int tempTotalCount = Map.GetBuildingMaxCount(armyNameList [i]);
			if(tempCurCount < tempTotalCount){
				return true;
			}
		}
		return false;
	}

	bool HasNewDefenses(){
		for (int i = 0; i < defensesNameList.Length; i++) {
			int tempCurCount = Map.GetBuildingCurrentCount(defensesNameList [i]);
			int tempTotalCount = Map.GetBuildingMaxCount(defensesNameList [i]);
			if(tempCurCount < tempTotalCount){
				return true;
			}
		}
		return false;
	}

	public bool HasNewBuildings(){
		return HasNewResource() || HasNewDecorations() || HasNewArmy() || HasNewDefenses();
	}

	/// <summary>
	/// Only ever hides notices: a category's notice is hidden once it has been opened, when nothing
	/// new can be built, or when something new exists while Map.TutorialState is 1; otherwise it is
	/// left as it was.
	/// </summary>
	public void UpdateNotices(){
		if(openResources){
			resourcesNotice.active = false;
		}else{
			if(HasNewResource()){
				if(Map.TutorialState == 1){
					resourcesNotice.active = false;
				}
			}else{
				resourcesNotice.active = false;
			}
		}
		
		if(openDecorations){
			decorationsNotice.active = false;
		}else{
			if(HasNewDecorations()){
				if(Map.TutorialState == 1){
					decorationsNotice.active = false;
				}
			}else{
				decorationsNotice.active = false;
			}
		}
		
		if(openArmy){
			armyNotice.active = false;
		}else{
			if(HasNewArmy()){
				if(Map.TutorialState == 1){
					armyNotice.active = false;
				}
			}else{
				armyNotice.active = false;
			}
		}
		
		if(openDefenses){
			defensesNotice.active = false;
		}else{
			if(HasNewDefenses()){
				if(Map.TutorialState == 1){
					defensesNotice.active = false;
				}
			}else{
				defensesNotice.active = false;
			}
		}
	}
}
