/*
 * Runs a scripted first-run tutorial as a Unity singleton component. It first asks the server
 * whether the tutorial is done; if not, it seeds local save data and walks the player through
 * intro dialogs, name entry, building purchases, soldier training, hero recruitment, a first level
 * attack and a town upgrade. Each step turns on one overlay button and moves the finger pointer to
 * it with SetFingerPos. That button's handler turns itself off, turns on the next button and calls
 * into Managers, ToolsManagers, FormHero or the battle menu. Progress is kept in stepIndex,
 * buyBuildingIndex, selectSoldierIndex, Map.M_TutorialStep and public flags that other components
 * read. Two later short tutorials, for equipment and for level awards, end by sending an advanced
 * Map.TutorialState to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class DotaTutorial : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so other components reach the tutorial through DotaTutorial.self; if more than
	/// one instance wakes, the last one wins.
	/// </summary>
	[HideInInspector]
	public static DotaTutorial self;
	
	public GameObject tutorialFreshman;
	/// <summary>
	/// Init appends the random obstacles to this list without clearing it, so entries set in the
	/// Inspector come first and each further Init call makes the list longer.
	/// </summary>
	public List<AllBuildingName> initBuildingList;
	/// <summary>
	/// Number of random obstacle entries Init adds; zero adds none and only the Inspector entries
	/// are passed on.
	/// </summary>
	public int initObstacleCount = 10;
	
	public GameObject background_Black;
	public GameObject background_Gray;
	public GameObject loading;
	
	public GameObject dialogParnet;
	public GameObject dontTouch_Dialog;
	public GameObject dialogEnd;
	public GameObject background;
	public GameObject button_Dialog;
	public GameObject button_Dialog_End;
	public GameObject button_OK_Name;
	
	public GameObject finger;
	/// <summary>
	/// Z rotations in degrees that SetFingerPos applies for the modes "leftBottom", "rightBottom"
	/// and "rightTop"; any other mode string gives a rotation of 0.
	/// </summary>
	public int finger_angel_leftBottom = 120;
	public int finger_angel_rightBottom = 210;
	public int finger_angel_rightTop = 290;
	
	public GameObject tips;
	public UILabel label_Tips;
	
	/// <summary>
	/// Indexed by stepIndex. Button_Dialog shows entries 0 to 10 in order, so the array needs at
	/// least 11 elements, and entry 10 is the name-entry dialog.
	/// </summary>
	public GameObject[] dialogArray;
	public UILabel label_InputName;
	/// <summary>
	/// Seconds to wait after a dialog or the closing dialog appears before its button and the
	/// finger are shown.
	/// </summary>
	public float dialogWaitTime = 0.5f;
	
	/// <summary>
	/// Cleared in Reset and after a successful server check; no code in this class sets it to true.
	/// </summary>
	public bool IsStopCheck{get;set;}
	public bool IsShowBuildingArrow{get;set;}
	public bool IsCloseCancelButton{get;set;}
	/// <summary>
	/// True only while the player must tap a highlighted building (the barracks or the town); it is
	/// set by ShowBarracks and ShowTown and cleared when the step moves on.
	/// </summary>
	public bool IsNeedSelectBuilding{get;set;}
	public bool IsStopSetSoldier{get;set;}
	
	/// <summary>
	/// Buildings bought in order during the purchase phase. buyBuildingIndex walks this list, and
	/// once the index passes the end, ContinueBuyBuilding moves on to the barracks.
	/// </summary>
	public List<TutorialBuildingData> buyBuildingTypeList;
	public AllBuildingName CurBuildingName{get;set;}
	public BuyBuildingInTutorial tempBuyBuildingInTutorial;
	
	/// <summary>
	/// Snapshot of Map's gold, elixir and gem totals, taken in Button_Level_Big_1_1_1. After the
	/// battle, the gold and elixir values are passed to Map.StorageAdd and the gem value is
	/// assigned back to Map.TotalGems.
	/// </summary>
	public int TotalGolds{get;set;}
	public int TotalElixirs{get;set;}
	public int TotalGems{get;set;}
	
	/// <summary>
	/// First Army_01 found in Map.ArmyList by ShowBarracks; the training steps use it, so they must
	/// run after that lookup succeeds.
	/// </summary>
	private Army_01 mBarracks;
	public UILabel label_TrainSoldierCount;
	public GameObject button_ShowTrainPanel;
	public GameObject button_TrainItem;
	public GameObject button_TrainSoldierFinish;
	/// <summary>
	/// Once ten soldiers are queued, Update presses the finish button on its own after this many
	/// seconds. For example, with 3, the step completes three seconds after the tenth soldier if
	/// the player does not tap first.
	/// </summary>
	public float duration_TrainSoliderFinish = 3f;
	private bool isWait_TrainSoliderFinish;
	private float curTime_TrainSoliderFinish;
	public GameObject button_TrainSoldierClose;
	public GameObject button_Tavern;
	public GameObject button_GetHero_Tavern;
	public GameObject button_CloseInfo_Tavern;
	public GameObject button_Close_Tavern;
	
	public GameObject button_ShowHeroPanel;
	public GameObject button_SelectHero;
	public GameObject button_HeroBattle;
	public GameObject button_Close_Hero;
	
	/// <summary>
	/// Fixed JSON for a tutorial user record and one hero, in the shape LitJson's JsonMapper can
	/// parse.
	/// </summary>
	public string HeroData{
		get{
			return "{\"userData\":[{\"recruitHeroCD2\":0,\"freeHuntCD\":0,\"recruitHeroCD1\":0,\"firstPayState\":-1,\"heroSlotNum\":10,\"recruitHeroCD3\":0,\"type1FreeTimes\":0,\"equipmentSlotNum\":20}],\"heroData\":[{\"exp\":0,\"heroID\":\"Hero004\",\"lv\":1,\"onFight\":\"NONE\",\"starExp\":0,\"starLv\":3,\"uid\":\"b2766494eb39\",\"userName\":\"tutorial_user\",\"reviverCD\":-1}],\"equipData\":\"null\"}";
		}
	}
	
	public string SelectHeroData{
		get{
			return "{\"selectHeroData\":[{\"uid\":\"null\",\"houseObjectId\":\"null\",\"lv\":1,\"starLv\":3,\"heroID\":\"Hero004\",\"equipmentID\":\"null\",\"reviverCD\":0}]}";
		}
	}
	/// <summary>
	/// Set by BuyArmy_04 so that the next ContinueBuyBuilding call goes to the hero panel instead
	/// of reading buyBuildingTypeList.
	/// </summary>
	private bool isBuyArmy_04;
	
	public GameObject button_ShowAttackPanel;
	public GameObject button_Level_Big_1;
	public GameObject button_Level_Big_1_1;
	public GameObject button_Level_Big_1_1_1;
	public GameObject setSoldierPos;
	public GameObject battleButton_Return;
	/// <summary>
	/// Soldier types the finger points at, one per SelectNextSoldier call, in list order.
	/// </summary>
	public List<AllSoldierNames> attackSoldierNameList = new List<AllSoldierNames>();
	[HideInInspector]
	public bool isStopSelectSoldier;
	[HideInInspector]
	public bool isLoadAttackSceneFinish;
	private int selectSoldierIndex;
	public GameObject button_BattleWinTips;
	public GameObject battleWinFingerPos;

	private Building mTown;
	public GameObject button_TownUpgrade;
	/// <summary>
	/// Seconds after the upgrade is confirmed before Update presses finish-now on the player's
	/// behalf.
	/// </summary>
	public float duration_FinishNow_TownUpgrade = 3f;
	public GameObject button_OK_TownUpgrade;
	public GameObject button_FinishNow_TownUpgrade;
	private bool isTime_FinishNow_TownUpgrade;
	private float curTime_FinishNow_TownUpgrade;
	
	public GameObject button_Open_Equip;
	public GameObject button_Click_Equip;
	public GameObject button_Select_Equip;
	public GameObject button_Close_Equip;
	public GameObject button_EquipDialog;
	
	private BattleMenu_JALVALIN mBattleMenu_JALVALIN;
	public GameObject button_BattleMenu;
	public GameObject button_Level_Big_1_Award;
	public GameObject button_GetAward;
	public GameObject button_Close_Award;
	public GameObject button_AwardDialog;
	
	/// <summary>
	/// Fixed JSON level table for the battle menu, in the same "data" array shape the server reply
	/// uses.
	/// </summary>
	public string BigLevelData{
		get{
			return "{\"data\":[{\"id\":\"Level_Big_1_1\",\"openLevelId\":\"Level_Big_1_1_1\",\"canOpen\":0,\"award\":0},{\"id\":\"Level_Big_2_1\",\"openLevelId\":\"None\",\"canOpen\":0,\"award\":0},{\"id\":\"Level_Big_2_2\",\"openLevelId\":\"None\",\"canOpen\":0,\"award\":0},{\"id\":\"Level_Big_2_3\",\"openLevelId\":\"None\",\"canOpen\":0,\"award\":0},{\"id\":\"Level_Big_3_3\",\"openLevelId\":\"None\",\"canOpen\":0,\"award\":0}]}";
		}
	}
	
	public string SmallLevelData{
		get{
			return "{\"data\":[{\"id\":\"Level_Big_1_1_1\",\"percent\":0,\"isFirst\":1}]}";
		}
	}
	
	
	public Transform defaultFingerPos;
	/// <summary>
	/// Index of the current intro dialog in dialogArray; it runs from 0 up to 10, where name entry
	/// begins.
	/// </summary>
	private int stepIndex;
	private int buyBuildingIndex;
	private int soldiersCount;
	private bool isWaitInputName;
	
	private void Awake()
	{
		self = this;
	}

	/// <summary>
	/// Checks three waits each frame: the name label, the train-finish timer and the town
	/// finish-now timer. Each handler clears its own flag, so each one fires only once per arming.
	/// </summary>
	private void Update () {
		if(isWaitInputName)
		{
			// The label counts as filled once it is neither empty nor just "|", so a lone caret
			// character does not reveal the OK button.
			if(label_InputName.text!=string.Empty && label_InputName.text!="|")
			{
				isWaitInputName = false;
				Show_Button_OK_Name();
			}
		}
		if(isWait_TrainSoliderFinish)
		{
			// Uses scaled time. AddSolidersCount sets timeScale back to 1 before arming this
			// timer, so Time.deltaTime is nonzero while it counts.
			curTime_TrainSoliderFinish += Time.deltaTime;
			if(curTime_TrainSoliderFinish>=duration_TrainSoliderFinish)
			{
				Button_TrainSoldierFinish();
			}
		}
		if(isTime_FinishNow_TownUpgrade)
		{
			curTime_FinishNow_TownUpgrade += Time.deltaTime;
			if(curTime_FinishNow_TownUpgrade>=duration_FinishNow_TownUpgrade)
			{
				Button_FinishNow_TownUpgrade();
			}
		}
	}
	
	#region Check if tutorial is finish.
	/// <summary>
	/// Parallel lists reused by both server requests. Index i of each list gives one field's key,
	/// value and type, so all three are cleared before every request and must stay the same length.
	/// </summary>
	List<string> keyList = new List<string> ();
	List<string> dataList = new List<string> ();
	List<SubmitDataType> typeList = new List<SubmitDataType> ();
	/// <summary>
	/// Sends getUserArgumentReq, then waits one frame at a time until Map reports the reply loaded.
	/// If the requesting flag drops first, the request counts as failed, and the coroutine starts
	/// itself again after one more frame, retrying until a reply arrives.
	/// </summary>
	public IEnumerator CheckoutTheTutorialIsFinish()
	{
		keyList.Clear ();
		dataList.Clear ();
		typeList.Clear ();

		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add (SubmitDataType.TYPE_STRING);
		
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add (SubmitDataType.TYPE_STRING);
		
		keyList.Add("newFeature");
		dataList.Add (PlayerPrefs.GetString ("CurUserName"));
		typeList.Add (SubmitDataType.TYPE_STRING);
		
		// Both flags are reset before sending, so the loop below waits for this reply and not an
		// earlier one.
		Map.IsLoadUserArgumentInfoFinish = false;
		Map.IsUserArgumentRequesting = true;
		Map.LogicConnection.SendMessageToSFX (keyList, dataList, typeList, "getUserArgumentReq");
		
		bool isContinue = true;
		while (!Map.IsLoadUserArgumentInfoFinish) {
			if(!Map.IsUserArgumentRequesting){
				isContinue = false;
				break;
			}
			yield return null;
		}
		
		if (isContinue) {
			string tempUserArgument = Map.LogicConnection.UserArgument;
			JsonData jdArray = JsonMapper.ToObject<JsonData> (tempUserArgument);
			// Reads the first element of the "data" array; freshman, nickname and level must all
			// be present and of matching type, or the casts throw.
			JsonData jdItem = jdArray ["data"];
			int tutorialIsFinish = (int)jdItem [0] ["freshman"];//0：已完成新手引导 1：未完成新手引导
			// Both keys mirror the flag: a value of 1 stores "Yes" in each, and any other value
			// stores "No" and an empty string.
			PlayerPrefs.SetString ("SaveLocal", tutorialIsFinish == 1 ? "Yes" : "No");
			PlayerPrefs.SetString ("IsFirst", tutorialIsFinish == 1 ? "Yes" : string.Empty);
			
			Map.PlayerName = (string)jdItem [0] ["nickname"];
			PlayerPrefs.SetInt ("UserLevel", (int)jdItem [0] ["level"]);
			Map.TutorialState = tutorialIsFinish;
			
			// Only an unfinished tutorial seeds local data and starts the walkthrough.
			// IsLoadFinish is cleared here so StartTutorial waits for the next full map load.
			if (tutorialIsFinish == 1) {
				SetJson ();
				Map.M_TutorialStep = TutorialStep.Init;
				Map.IsLoadFinish = false;
				StartCoroutine(StartTutorial ());
			} else {
				Map.M_TutorialStep = TutorialStep.None;
			}
			IsStopCheck = false;
		} else {
			yield return null;
			StartCoroutine(CheckoutTheTutorialIsFinish());
		}
	}
	#endregion

	
	/// <summary>
	/// Seeds a fresh local save for the walkthrough: starting gems, gold and elixir in PlayerPrefs,
	/// zero trophies, Map.txt overwritten with the First text asset, and empty train-queue and
	/// barracks files.
	/// </summary>
	private void SetJson()
	{
		Debug.Log("--< "+ gameObject.name +" >-- | Method : SetJson()!");

		PlayerPrefs.SetString("Refresh","Y");
		PlayerPrefs.SetInt("TotalGems",500);
		PlayerPrefs.SetInt ("CurExp", 0);
		PlayerPrefs.SetInt("GetTotalGolds",1500);
		PlayerPrefs.SetInt("GetTotalElixirs",2500);
		
		Map.TotalTrophys = 0;
		
		string dataPath = Application.dataPath;
		// On Android and iOS the files go under persistentDataPath; on other platforms they go
		// under Application.dataPath.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			dataPath = Application.persistentDataPath;
		}
		
		TextAsset txt;
		using (StreamWriter sw = File.CreateText(dataPath + "/Map.txt")) 			
		{
			txt = Resources.Load("First") as TextAsset;
			sw.Write(txt.text);
		}
		Resources.UnloadAsset(txt);
		txt = null;
		
		// File.CreateText creates or truncates the file, and closing it at once leaves it empty.
		File.CreateText(dataPath +  "/TrainQueue.txt").Close();
		File.CreateText(dataPath + "/Barracks.txt").Close();
	}
	
	/// <summary>
	/// Resets all tutorial state, then asks Managers to place the initial buildings. The cast picks
	/// one of six consecutive enum values, 38 to 43, because the int overload of Random.Range
	/// excludes its upper bound; for example, a roll of 5 gives value 43.
	/// </summary>
	public void Init()
	{
		Reset();
		for (int i = 0; i < initObstacleCount; i++) {
			AllBuildingName buildingName = (AllBuildingName)(38+Random.Range(0, 6));
			initBuildingList.Add(buildingName);
		}
		Managers.self.InitTutorialBuilding(initBuildingList);
	}
	
	/// <summary>
	/// Waits until Map.IsLoadFinish is true, then blocks input, shows the black backdrop and dialog
	/// 0, and starts the delayed button and finger.
	/// </summary>
	private IEnumerator StartTutorial()
	{
		while(!Map.IsLoadFinish)
		{
			yield return null;
		}
		
		dontTouch_Dialog.active = true;
		background_Black.active = true;
		dialogArray[stepIndex].SetActiveRecursively(true);
		StartCoroutine(ShowDialogAndFinger());
	}
	
	/// <summary>
	/// Advances the intro dialogs. It hides the current dialog, shows the next, and picks the
	/// backdrop: black for steps below 3, gray from 3 on. At step 10 it starts name entry. Once
	/// stepIndex reaches 10, further presses return at once, so the name dialog stays until
	/// Button_OK_Name.
	/// </summary>
	private void Button_Dialog()
	{
		if(stepIndex>=10)
		{
			return;
		}
		
		HideDialogAndFinger();
		dialogArray[stepIndex].SetActiveRecursively(false);
		
		if(stepIndex>=10)
		{
			return;
		}
		
		// Pre-increment moves stepIndex to the next dialog before it is used as the index; for
		// example, from 9 it shows dialogArray[10].
		dialogArray[++stepIndex].SetActiveRecursively(true);
		if(stepIndex<3)
		{
			if(!background_Black.active)
			{
				background_Black.active = true;
			}
			if(background_Gray.active)
			{
				background_Gray.active = false;
			}
		}
		else
		{
			if(!background_Gray.active)
			{
				background_Gray.active = true;
			}
			if(background_Black.active)
			{
				background_Black.active = false;
			}
		}
		
		if(stepIndex==10)
		{
			// The OK button stays hidden until Update sees a typed name.
			button_OK_Name.SetActiveRecursively(false);
			StartCoroutine(ShowInputName());
		}
		
		StartCoroutine(ShowDialogAndFinger());
	}
	
	public void ShowFinger()
	{
		finger.SetActiveRecursively(true);
	}
	
	public void HideFinger()
	{
		finger.SetActiveRecursively(false);
	}
	
	private void HideDialogAndFinger()
	{
		button_Dialog.active = false;
		finger.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// After dialogWaitTime it reveals the advance button and the finger. Below step 10 the finger
	/// goes to defaultFingerPos; from step 10 on, it goes to the name label.
	/// </summary>
	private IEnumerator ShowDialogAndFinger()
	{
		yield return new WaitForSeconds(dialogWaitTime);
		if(stepIndex<10)
		{
			SetFingerPos(defaultFingerPos, "normal");
		}
		else
		{
			SetFingerPos(label_InputName.transform, "normal");
		}
		button_Dialog.active = true;
		finger.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Arms the name check in Update only after the delay, so the OK button cannot appear before
	/// the dialog has settled.
	/// </summary>
	private IEnumerator ShowInputName()
	{
		yield return new WaitForSeconds(dialogWaitTime);
		SetFingerPos(label_InputName.transform, "normal");
		isWaitInputName = true;
	}
	
	private void Show_Button_OK_Name()
	{
		button_Dialog.active = false;
		button_OK_Name.SetActiveRecursively(true);
		SetFingerPos(button_OK_Name.transform, "normal");
	}
	
	/// <summary>
	/// Stores the trimmed name, closes the name dialog and starts the purchase phase.
	/// Map.M_TutorialStep is set to None here, and ContinueBuyBuilding immediately sets it to
	/// BuyBuilding.
	/// </summary>
	private void Button_OK_Name()
	{
		Map.PlayerName = label_InputName.text.Trim();
		dialogArray[stepIndex].SetActiveRecursively(false);
		MainMenu.self.RefreshPlayerName();
		Map.M_TutorialStep = TutorialStep.None;
		ContinueBuyBuilding();
	}

	/// <summary>
	/// Places the finger at the target's x and y with z fixed at -1, and sets its z rotation from
	/// the mode string; the Vector3 overload below does the same for a raw position.
	/// </summary>
	public void SetFingerPos(Transform tempTrans,string mode)
	{
		finger.transform.position = new Vector3(tempTrans.position.x, tempTrans.position.y, -1f);
		if(mode=="leftBottom")
		{
			finger.transform.eulerAngles = new Vector3(0,0,finger_angel_leftBottom);
		}
		else if(mode=="rightBottom")
		{
			finger.transform.eulerAngles = new Vector3(0,0,finger_angel_rightBottom);
		}
		else if(mode=="rightTop")
		{
			finger.transform.eulerAngles = new Vector3(0,0,finger_angel_rightTop);
		}
		else
		{
			finger.transform.eulerAngles = new Vector3(0,0,0);
		}
	}

	public void SetFingerPos(Vector3 tempPos,string mode)
	{
		finger.transform.position = new Vector3(tempPos.x, tempPos.y, -1f);
		if(mode=="leftBottom")
		{
			finger.transform.eulerAngles = new Vector3(0,0,finger_angel_leftBottom);
		}
		else if(mode=="rightBottom")
		{
			finger.transform.eulerAngles = new Vector3(0,0,finger_angel_rightBottom);
		}
		else if(mode=="rightTop")
		{
			finger.transform.eulerAngles = new Vector3(0,0,finger_angel_rightTop);
		}
		else
		{
			finger.transform.eulerAngles = new Vector3(0,0,0);
		}
	}
	
	#region Buy Buildings
	/// <summary>
	/// Starts or resumes the purchase phase. When isBuyArmy_04 is set, it clears the flag and
	/// points at the hero button. Otherwise it shows the prompt for
	/// buyBuildingTypeList[buyBuildingIndex], or moves to the barracks once the index passes the
	/// end; for example, with three entries, index 3 leads to ShowBarracks.
	/// </summary>
	public void ContinueBuyBuilding()
	{
		if(isBuyArmy_04)
		{
			isBuyArmy_04 = false;
			Managers.self.IsStopBigmapOperator = true;
			
			SetFingerPos(MainMenu.self.GetArrowPos("HeroBtn"), "rightBottom");
			ShowTips(TutorialDiglogSet.GetDialogText(TutorialDialogId.Dialog_18));
			button_ShowHeroPanel.active = true;
			
			IsNeedSelectBuilding = false;
			IsShowBuildingArrow = false;
			IsCloseCancelButton = false;
			return;
		}
		
		Map.M_TutorialStep = TutorialStep.BuyBuilding;
		Managers.self.IsStopBigmapOperator = true;
		if(buyBuildingIndex>=buyBuildingTypeList.Count)
		{
			CurBuildingName = AllBuildingName.Null;
			ShowBarracks();
		}
		else
		{
			tempBuyBuildingInTutorial.mBuildingName = buyBuildingTypeList[buyBuildingIndex].name;
			tempBuyBuildingInTutorial.mDialogId = buyBuildingTypeList[buyBuildingIndex].dialogId;
			tempBuyBuildingInTutorial.Show();
		}
	}
	
	/// <summary>
	/// Moves to the next entry of buyBuildingTypeList for the following ContinueBuyBuilding call.
	/// </summary>
	public void NextBuildingIndex()
	{
		buyBuildingIndex++;
	}
	
	/// <summary>
	/// Clears the selection requirement, shows the purchase prompt's finish button and advances
	/// buyBuildingIndex by one.
	/// </summary>
	public void SelectBuilding()
	{
		IsNeedSelectBuilding = false;
		tempBuyBuildingInTutorial.ShowButtonFinish();
		buyBuildingIndex++;
	}
	#endregion
	
	/// <summary>
	/// Returns every counter, flag and cached reference to its starting value, hides the dialogs
	/// and finger, and clears the player name, so the walkthrough can begin again from step 0.
	/// </summary>
	private void Reset()
	{
		Map.PlayerName = string.Empty;
		MainMenu.self.RefreshPlayerName();
		label_InputName.text = string.Empty;
		
		dialogParnet.SetActiveRecursively(false);
		SetFingerPos(Vector3.zero, "normal");
		finger.SetActiveRecursively(false);
		
		stepIndex = 0;
		buyBuildingIndex = 0;
		selectSoldierIndex = 0;
		
		isBuyArmy_04 = false;
		isWaitInputName = false;
		
		IsStopCheck = false;
		IsShowBuildingArrow = false;
		IsCloseCancelButton = false;
		IsNeedSelectBuilding = false;
		IsStopSetSoldier = false;
		isStopSelectSoldier = false;
		isLoadAttackSceneFinish = false;
		CurBuildingName = AllBuildingName.Null;
		
		mTown = null;
		mBarracks = null;
		mBattleMenu_JALVALIN = null;
		
		TotalGolds = 0;
		TotalElixirs = 0;
		TotalGems = 0;
		
		tempBuyBuildingInTutorial.Reset();
	}
	
	/// <summary>
	/// An empty string leaves the tips as they are. Otherwise it turns on the tips panel and gray
	/// backdrop if needed and replaces the label text. A null text throws on Equals.
	/// </summary>
	public void ShowTips(string text)
	{
		if(text.Equals(string.Empty))
		{
			return;
		}
		if(!tips.active)
		{
			tips.SetActiveRecursively(true);
		}
		if(!background_Gray.active)
		{
			background_Gray.active = true;
		}
		label_Tips.text = text;
	}
	
	public void HideTips()
	{
		tips.SetActiveRecursively(false);
		if(background_Gray.active)
		{
			background_Gray.active = false;
		}
	}

	/// <summary>
	/// Finds the first Army_01 in Map.ArmyList, centres the camera on it, unlocks map input and
	/// shows its arrow so the player can tap it. If none is found, it logs a warning and returns
	/// before the TrainSoldier step is set.
	/// </summary>
	private void ShowBarracks()
	{
		ShowTips(TutorialDiglogSet.GetDialogText(TutorialDialogId.Dialog_16));
		HideFinger();
		mBarracks = null;
		for (int i = 0; i != Map.ArmyList.Count; i++)
		{
			if (Map.ArmyList[i].MType == AllBuildingName.Army_01)
			{
				mBarracks = Map.ArmyList[i] as Army_01;
				break;
			}
		}
		if (mBarracks == null)
		{
			Debug.LogWarning("Line 410 ---< " + gameObject.name + " >--- | Error : mBarracks == null !");
			return;
		}
		Managers.self.BuyBuildingManager = null;
		Managers.self.SetCamera_BigmapPos(mBarracks.transform.position);
		Managers.self.IsStopBigmapOperator = false;
		
		IsNeedSelectBuilding = true;
		IsShowBuildingArrow = true;
		CurBuildingName = AllBuildingName.Army_01;
		
		Map.M_TutorialStep = TutorialStep.TrainSoldier;
		mBarracks.ShowTutorialArrow("Select");
	}
	
	#region Train Soldier
	/// <summary>
	/// Needs mBarracks from ShowBarracks. It locks map input again and points the finger at the
	/// button that opens the train panel.
	/// </summary>
	public void ShowButton_ShowTrainPanel()
	{
		HideTips();
		mBarracks.HideTutorialArrow();
		Managers.self.IsStopBigmapOperator = true;
		IsNeedSelectBuilding = false;
		
		button_ShowTrainPanel.active = true;
		ShowFinger();
		SetFingerPos(button_ShowTrainPanel.transform, "rightBottom");
	}
	
	/// <summary>
	/// Opens the train panel for the barracks, resets the counter to 0/10 and sets Time.timeScale
	/// to 0 until AddSolidersCount reaches ten.
	/// </summary>
	private void Button_ShowTrainPanel()
	{
		button_ShowTrainPanel.active = false;
		ToolsManagers.self.ShowTrainTroopsPanel(mBarracks);
		SetFingerPos(button_TrainItem.transform, "normal");
		
		soldiersCount = 0;
		label_TrainSoldierCount.text = soldiersCount + "/10";
		button_TrainItem.SetActiveRecursively(true);
		
		PauseTime();
	}
	
	/// <summary>
	/// Adds to the queued count and updates the label. At ten or more, it restores time, puts
	/// ItemManagers in tutorial mode, shows the finish button and starts the auto-finish timer. For
	/// example, ten calls of 1 show 1/10 through 10/10 and trigger on the tenth; a count that jumps
	/// past ten also triggers, and each further call restarts the timer.
	/// </summary>
	public void AddSolidersCount(int count)
	{
		soldiersCount += count;
		label_TrainSoldierCount.text = soldiersCount + "/10";
		if(soldiersCount>=10)
		{
			CancelPauseTime();
			ItemManagers.self.IsTutorialMode = true;
			SetFingerPos(button_TrainSoldierFinish.transform, "normal");
			button_TrainSoldierFinish.active = true;
			isWait_TrainSoliderFinish = true;
			curTime_TrainSoliderFinish = 0;
		}
	}
	
	/// <summary>
	/// Reached by a tap or by Update when the timer runs out; it clears the timer so Update stops
	/// calling it.
	/// </summary>
	private void Button_TrainSoldierFinish()
	{
		button_TrainSoldierFinish.active = false;
		isWait_TrainSoliderFinish = false;
		curTime_TrainSoliderFinish = 0;
		button_TrainItem.SetActiveRecursively(false);
		button_TrainSoldierClose.active = true;
		ToolsManagers.self.Button_TrainSoldierFinish ();
		SetFingerPos(button_TrainSoldierClose.transform, "rightTop");
	}
	
	/// <summary>
	/// Ends the check and move state on the check manager before closing the panel; the coroutine
	/// then points at the tavern.
	/// </summary>
	private void Button_TrainSoldierClose()
	{
		button_TrainSoldierClose.active = false;
		Managers.self.CheckBuildingManager.IsCheck = false;
		Managers.self.CheckBuildingManager.MoveFinish();
		Managers.self.IsMoveBuilding = false;
		ToolsManagers.self.CloseTrainPanel();
		StartCoroutine(Button_TrainSoldierCloseAsync ());
	}
	
	private IEnumerator Button_TrainSoldierCloseAsync()
	{
		// WaitForSeconds runs on scaled time, which AddSolidersCount has already set back to 1.
		yield return new WaitForSeconds (0.35f);
		ToolsManagers.self.Play(false);
		SetFingerPos(button_Tavern.transform, "rightBottom");
		ShowTips(TutorialDiglogSet.GetDialogText(TutorialDialogId.Dialog_37));
		
		button_Tavern.active = true;
	}
	#endregion
	
	#region Hero
	/// <summary>
	/// The tavern steps run in the order Button_Tavern, Button_GetHero_Tavern,
	/// Button_CloseInfo_Tavern, Button_Close_Tavern. Each hides its own overlay button and reveals
	/// the next, so only one of them is active at a time.
	/// </summary>
	private void Button_Tavern()
	{
		button_Tavern.active = false;
		button_GetHero_Tavern.active = true;
		
		SetFingerPos(button_GetHero_Tavern.transform, "rightBottom");
		HideTips();
		Managers.self.Button_Recruit(MainMenu.self.GetBtnObj("Tavern"));
	}
	
	private void Button_GetHero_Tavern()
	{
		button_GetHero_Tavern.active = false;
		Managers.self.mHeroRecreation.TutorialRecreation();
		
		HideFinger();
		
		StartCoroutine(Button_GetHero_TavernAsync());
	}
	
	private IEnumerator Button_GetHero_TavernAsync()
	{
		// The 1.5-second delay holds back the close button and finger while the recruit result is
		// showing.
		yield return new WaitForSeconds (1.5f);
		button_CloseInfo_Tavern.active = true;
		ShowFinger();
		SetFingerPos(button_CloseInfo_Tavern.transform, "normal");
	}
	
	private void Button_CloseInfo_Tavern()
	{
		button_CloseInfo_Tavern.active = false;
		button_Close_Tavern.active = true;
		
		SetFingerPos(button_Close_Tavern.transform, "rightTop");
		Managers.self.mHeroRecreation.OnResultClose();
	}
	
	private void Button_Close_Tavern()
	{
		button_Close_Tavern.active = false;
		Managers.self.mHeroRecreation.OnClose();
		
		BuyArmy_04();
	}
	#endregion

	/// <summary>
	/// Reuses the purchase prompt for one extra building outside buyBuildingTypeList. The flag
	/// makes the next ContinueBuyBuilding call route to the hero panel instead of reading the list.
	/// </summary>
	public void BuyArmy_04()
	{
		isBuyArmy_04 = true;
		Map.M_TutorialStep = TutorialStep.BuyBuilding;
		Managers.self.IsStopBigmapOperator = true;
		
		tempBuyBuildingInTutorial.mBuildingName = AllBuildingName.Army_04;
		tempBuyBuildingInTutorial.mDialogId = TutorialDialogId.Dialog_10;
		tempBuyBuildingInTutorial.Show();
	}
	
	/// <summary>
	/// The hero steps follow the same chain, ending at Button_Close_Hero, which hands on to the
	/// attack button.
	/// </summary>
	private void Button_ShowHeroPanel()
	{
		HideTips();
		button_ShowHeroPanel.active = false;
		button_SelectHero.active = true;
		
		Managers.self.Button_Hero(MainMenu.self.GetBtnObj("HeroBtn"));
		SetFingerPos(button_SelectHero.transform, "normal");
	}
	
	private void Button_SelectHero()
	{
		button_SelectHero.active = false;
		button_HeroBattle.active = true;
		
		SetFingerPos(button_HeroBattle.transform, "rightBottom");
	}
	
	private void Button_HeroBattle()
	{
		button_HeroBattle.active = false;
		button_Close_Hero.active = true;
		
		SetFingerPos(button_Close_Hero.transform, "rightTop");
		FormHero.HeroToFightForGuide();
	}
	
	private void Button_Close_Hero()
	{
		button_Close_Hero.active = false;
		button_ShowAttackPanel.active = true;
		
		FormHero.CloseForGuide();
		SetFingerPos(MainMenu.self.GetArrowPos("Attack"), "leftBottom");
		ShowTips(TutorialDiglogSet.GetDialogText(TutorialDialogId.Dialog_19));
	}
	
	/// <summary>
	/// Keeps the battle menu that Managers.Button_Attack returns, so the level buttons that follow
	/// can drive it.
	/// </summary>
	private void Button_ShowAttackPanel()
	{
		HideTips();
		button_ShowAttackPanel.active = false;
		button_Level_Big_1.active = true;
		
		mBattleMenu_JALVALIN = Managers.self.Button_Attack();
		SetFingerPos(button_Level_Big_1.transform, "rightBottom");
	}
	
	private void Button_Level_Big_1()
	{
		button_Level_Big_1.active = false;
		button_Level_Big_1_1.active = true;
		
		SetFingerPos(button_Level_Big_1_1.transform, "leftBottom");
		mBattleMenu_JALVALIN.OnBigMapEnter();
	}
	
	private void Button_Level_Big_1_1()
	{
		button_Level_Big_1_1.active = false;
		button_Level_Big_1_1_1.active = true;
		
		SetFingerPos(button_Level_Big_1_1_1.transform, "normal");
		mBattleMenu_JALVALIN.OnEnterSmallMap();
	}
	
	/// <summary>
	/// Configures Map for a normal level battle on Level_Big_1_1_1, snapshots the currencies, shows
	/// loading, loads the scene and starts waiting for it.
	/// </summary>
	private void Button_Level_Big_1_1_1()
	{
		button_Level_Big_1_1_1.active = false;
		HideFinger();
		
		Map.M_LocalLevelWinMode = LocalLevelWinMode.Normal;
		Map.LocalLevelName = "Level_Big_1_1_1";
		Map.M_TutorialStep = TutorialStep.Attack;
		Map.M_BattleMode = BattleMode.Level;
		TotalGolds = Map.TotalGolds;
		TotalElixirs = Map.TotalElixirs;
		TotalGems = Map.TotalGems;
		
		MainMenu.self.ShowLoading();
		mBattleMenu_JALVALIN.LoadNextScene();
		
		StartCoroutine(InitData_Level_Big_1_1_1());
	}
	
	/// <summary>
	/// Sets IsStopSetSoldier while the scene loads. It waits for isLoadAttackSceneFinish, then one
	/// more second, before hiding battle buttons, unblocking input and pointing at the first
	/// soldier.
	/// </summary>
	private IEnumerator InitData_Level_Big_1_1_1()
	{
		isLoadAttackSceneFinish = false;
		IsStopSetSoldier = true;
		while(!isLoadAttackSceneFinish)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		ShowTips(TutorialDiglogSet.GetDialogText(TutorialDialogId.Dialog_21));
		Battle.self.HideBtn_TutorialOperator();
		SoldierPanel.self.CancelSelect();
		
		ShowFinger();
		dontTouch_Dialog.active = false;
		SelectNextSoldier();
	}
	
	public void SetSoldierFingerOperator()
	{
		SetFingerPos(setSoldierPos.transform, "normal");
	}
	
	/// <summary>
	/// Points the finger at the panel entry for attackSoldierNameList[selectSoldierIndex] and
	/// advances the index. After the last name it hides the tips and finger and sets
	/// isStopSelectSoldier; for example, with two names, the third call ends selection.
	/// </summary>
	public void SelectNextSoldier()
	{
		if(selectSoldierIndex<attackSoldierNameList.Count)
		{
			isStopSelectSoldier = false;
			SetFingerPos(SoldierPanel.self.GetArrowPos(attackSoldierNameList[selectSoldierIndex]), "leftBottom");
			selectSoldierIndex++;
		}
		else
		{
			HideTips();
			HideFinger();
			isStopSelectSoldier = true;
		}
	}
	
	public void ShowBattleButton_Return()
	{
		battleButton_Return.active = true;
		dontTouch_Dialog.active = true;
		SetFingerPos(battleButton_Return.transform, "leftBottom");
	}
	
	/// <summary>
	/// Ends the battle through Battle.Button_End and waits for the scene loaded after it.
	/// </summary>
	private void BattleButton_Return()
	{
		battleButton_Return.active = false;
		HideFinger();
		Battle.self.Button_End();
		StartCoroutine(ShowAttackWinTips());
	}
	
	/// <summary>
	/// Clears the load flag first so it waits for the scene loaded after Button_End, then clears it
	/// again so the old value cannot satisfy a later wait.
	/// </summary>
	private IEnumerator ShowAttackWinTips()
	{
		isLoadAttackSceneFinish = false;
		while(!isLoadAttackSceneFinish)
		{
			yield return null;
		}
		isLoadAttackSceneFinish = false;
		
		Map.StorageAdd(TotalGolds, ProductionType.Gold);	
		Map.StorageAdd(TotalElixirs, ProductionType.Elixir);
		Map.TotalGems = TotalGems;
		Map.RefreshMoney();
		
		// Map input stays locked until ShowTown unlocks it for the town tap.
		Managers.self.IsStopBigmapOperator = true;
		yield return new WaitForSeconds (0.5f);
		button_BattleWinTips.SetActiveRecursively(true);
		ShowTips(TutorialDiglogSet.GetDialogText(TutorialDialogId.Dialog_22));
		ShowFinger();
		SetFingerPos(battleWinFingerPos.transform, "normal");
	}
	
	private void Button_BattleWinTips()
	{
		button_BattleWinTips.SetActiveRecursively(false);
		ShowTown();
	}
	
	/// <summary>
	/// Uses the first town in Map.TownList. With an empty list, it logs and returns after showing
	/// the tip, so the Upgrade step is never set.
	/// </summary>
	private void ShowTown()
	{
		HideFinger();
		ShowTips(TutorialDiglogSet.GetDialogText(TutorialDialogId.Dialog_23));
		
		if(Map.TownList.Count==0)
		{
			Debug.LogWarning("Line 801 ---< " + gameObject.name + " >--- | Error : Map.TownList.Count == 0 !");
			return;
		}
		mTown = Map.TownList[0];

		Managers.self.CheckBuildingManager = null;
		Managers.self.SetCamera_BigmapPos(mTown.transform.position);
		Managers.self.IsStopBigmapOperator = false;
		
		IsNeedSelectBuilding = true;
		IsShowBuildingArrow = true;
		CurBuildingName = AllBuildingName.Town;
		
		Map.M_TutorialStep = TutorialStep.Upgrade;
		mTown.ShowTutorialArrow("Select");
	}
	
	#region Up Level Town
	/// <summary>
	/// Needs mTown from ShowTown; it hides the town arrow, locks map input and points at the
	/// upgrade button.
	/// </summary>
	public void ShowButton_TownUpgrade()
	{
		mTown.HideTutorialArrow();
		HideTips();
		button_TownUpgrade.active = true;
		Managers.self.IsStopBigmapOperator = true;
		ShowFinger();
		SetFingerPos(button_TownUpgrade.transform, "leftBottom");
	}
	
	private void Button_TownUpgrade()
	{
		ToolsManagers.self.CheckBuilding = mTown;
		ToolsManagers.self.ShowUpgradePanel();
		button_TownUpgrade.active = false;
		button_OK_TownUpgrade.active = true;
		SetFingerPos(button_OK_TownUpgrade.transform, "leftBottom");
	}
	
	/// <summary>
	/// Confirms the upgrade and arms the timer, so Update presses finish-now once
	/// duration_FinishNow_TownUpgrade has passed.
	/// </summary>
	private void Button_OK_TownUpgrade()
	{
		button_OK_TownUpgrade.active = false;
		button_FinishNow_TownUpgrade.active = true;
		
		SetFingerPos(button_FinishNow_TownUpgrade.transform, "leftBottom");
		ToolsManagers.self.Button_Upgrade();
		isTime_FinishNow_TownUpgrade = true;
		curTime_FinishNow_TownUpgrade = 0;
	}
	
	/// <summary>
	/// Completes the upgrade at once and ends the town's check state. It then closes the main
	/// walkthrough by setting the step to None before showing the closing dialog.
	/// </summary>
	private void Button_FinishNow_TownUpgrade()
	{
		button_FinishNow_TownUpgrade.active = false;
		isTime_FinishNow_TownUpgrade = false;
		curTime_FinishNow_TownUpgrade = 0;
		
		mTown.Button_FinishNow();
		mTown.IsCheck = false;
		mTown.MoveFinish();
		
		Map.M_TutorialStep = TutorialStep.None;
		HideTips();
		StartCoroutine(Show_Button_Dialog_End());
	}
	#endregion
	
	/// <summary>
	/// Time.timeScale 0 stops scaled time, including Time.deltaTime and WaitForSeconds, until
	/// CancelPauseTime sets it back to 1.
	/// </summary>
	public void PauseTime()
	{
		Time.timeScale = 0;
	}
	
	public void CancelPauseTime()
	{
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Shows the closing dialog and gray backdrop, then reveals its button and the finger at the
	/// origin after dialogWaitTime.
	/// </summary>
	private IEnumerator Show_Button_Dialog_End()
	{
		dialogEnd.SetActiveRecursively(true);
		if(!background_Gray.active)
		{
			background_Gray.active = true;
		}
		yield return new WaitForSeconds(dialogWaitTime);
		button_Dialog_End.active = true;
		SetFingerPos(Vector3.zero, "normal");
		ShowFinger();
	}
	
	/// <summary>
	/// Shows the loading overlay and passes completion to Managers.TutorialFinish.
	/// </summary>
	private void Button_Dialog_End()
	{
		dialogEnd.SetActiveRecursively(false);
		loading.SetActiveRecursively(true);
		HideFinger();
		button_Dialog_End.active = false;
		Managers.self.TutorialFinish();
	}
	
	/// <summary>
	/// Undoes the tutorial overlay: both backdrops, loading and the input blocker are turned off,
	/// map input is unlocked, and the building flags and CurBuildingName are cleared.
	/// </summary>
	public void DotaTutorialFinish()
	{
		if(background_Gray.active)
		{
			background_Gray.active = false;
		}
		if(background_Black.active)
		{
			background_Black.active = false;
		}
		loading.SetActiveRecursively(false);
		dontTouch_Dialog.active = false;
		
		Managers.self.IsStopBigmapOperator = false;
		IsNeedSelectBuilding = false;
		IsShowBuildingArrow = false;
		IsCloseCancelButton = false;
		CurBuildingName = AllBuildingName.Null;
	}
	
	#region Show Hero Equip Tutorial
	/// <summary>
	/// Started as a coroutine. After 2 seconds it locks input, points at the hero button and shows
	/// dialog 25, with each "&lt;name&gt;" in it replaced by Map.PlayerName.
	/// </summary>
	public IEnumerator ShowHeroEquipTutorial()
	{
		yield return new WaitForSeconds(2f);
		Managers.self.IsStopBigmapOperator = true;
		dontTouch_Dialog.active = true;
		button_Open_Equip.active = true;
		
		ShowFinger();
		SetFingerPos(MainMenu.self.GetArrowPos("HeroBtn"), "rightBottom");
		
		string text = TutorialDiglogSet.GetDialogText (TutorialDialogId.Dialog_25);
		text = text.Replace("<name>", Map.PlayerName);
		ShowTips(text);
	}
	
	/// <summary>
	/// The equipment steps run in order: open, click, select, close, dialog. Each one turns off its
	/// own button and turns on the next.
	/// </summary>
	private void Button_Open_Equip()
	{
		button_Open_Equip.active = false;
		button_Click_Equip.active = true;
		
		SetFingerPos(button_Click_Equip.transform, "normal");
		HideTips();
		Managers.self.Button_Hero(MainMenu.self.GetBtnObj("HeroBtn"));
	}
	
	private void Button_Click_Equip()
	{
		button_Click_Equip.active = false;
		button_Select_Equip.active = true;
		
		SetFingerPos(button_Select_Equip.transform, "leftBottom");
		ShowTips(TutorialDiglogSet.GetDialogText (TutorialDialogId.Dialog_26));
		FormHero.ClickEquipmentForGuide();
	}

	private void Button_Select_Equip()
	{
		button_Select_Equip.active = false;
		button_Close_Equip.active = true;
		
		SetFingerPos(button_Close_Equip.transform, "rightTop");
		HideTips();
		FormHero.PutOnEquipmentForGuide();
	}
	
	private void Button_Close_Equip()
	{
		button_Close_Equip.active = false;
		button_EquipDialog.SetActiveRecursively(true);
		
		SetFingerPos(Vector3.zero, "normal");
		background_Gray.active = true;
		FormHero.CloseForGuide();
	}
	
	/// <summary>
	/// Ends the equipment tutorial, restores input and backdrops, and sends the advanced state to
	/// the server.
	/// </summary>
	private void Button_EquipDialog()
	{
		button_EquipDialog.SetActiveRecursively(false);
		Managers.self.IsStopBigmapOperator = false;
		HideFinger();
		dontTouch_Dialog.active = false;
		background_Gray.active = false;
		ChangeTutorialStates();
	}
	#endregion
	
	#region Show Level Award Tutorial
	/// <summary>
	/// Started as a coroutine. After 2 seconds it locks input and points at the attack button for
	/// the award walkthrough.
	/// </summary>
	public IEnumerator ShowLevelAward()
	{
		yield return new WaitForSeconds(2f);
		Managers.self.IsStopBigmapOperator = true;
		dontTouch_Dialog.active = true;
		button_BattleMenu.active = true;
		
		ShowFinger();
		SetFingerPos(MainMenu.self.GetArrowPos("Attack"), "leftBottom");
		ShowTips(TutorialDiglogSet.GetDialogText (TutorialDialogId.Dialog_28));
	}
	
	private void Button_BattleMenu()
	{
		button_BattleMenu.active = false;
		button_Level_Big_1_Award.active = true;
		
		SetFingerPos(button_Level_Big_1_Award.transform, "rightBottom");
		HideTips();
		// Selects the first big map through the tutorial hook before the award buttons drive
		// OnBigMapEnter and OnDifficultyGetReward.
		mBattleMenu_JALVALIN = Managers.self.Button_Attack();
		mBattleMenu_JALVALIN.TutorialSelecFirstBigMap();
	}
	
	private void Button_Level_Big_1_Award()
	{
		button_Level_Big_1_Award.active = false;
		button_GetAward.active = true;
		
		SetFingerPos(button_GetAward.transform, "rightBottom");
		mBattleMenu_JALVALIN.OnBigMapEnter();
	}
	
	private void Button_GetAward()
	{
		button_GetAward.active = false;
		button_Close_Award.active = true;
		
		SetFingerPos(button_Close_Award.transform, "rightTop");
		mBattleMenu_JALVALIN.OnDifficultyGetReward();
	}
	
	private void Button_Close_Award()
	{
		button_Close_Award.active = false;
		button_AwardDialog.SetActiveRecursively(true);
		
		SetFingerPos(button_AwardDialog.transform, "normal");
		background_Gray.active = true;
		mBattleMenu_JALVALIN.OnClose();
	}
	
	private void Button_AwardDialog()
	{
		button_AwardDialog.SetActiveRecursively(false);
		background_Gray.active = false;
		HideFinger();
		Managers.self.IsStopBigmapOperator = false;
		dontTouch_Dialog.active = false;
		ChangeTutorialStates();
	}
	#endregion
	
	/// <summary>
	/// Advances Map.TutorialState by one stage and sends it, with the stored user name and
	/// password, in changeFreshmanReq. A state of 3 becomes 5, 5 becomes 0, and any other value is
	/// sent unchanged; for example, a call at 3 sends 5, and a second call then sends 0.
	/// </summary>
	private void ChangeTutorialStates()
	{
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();

		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add (SubmitDataType.TYPE_STRING);
		
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add (SubmitDataType.TYPE_STRING);
		
		switch(Map.TutorialState)
		{
			case 3:
				Map.TutorialState = 5;
			break;
			case 5:
				Map.TutorialState = 0;
			break;
		}
		keyList.Add("status");
		dataList.Add(Map.TutorialState.ToString());
		// The value travels as a string in dataList but is tagged TYPE_INT for the request.
		typeList.Add (SubmitDataType.TYPE_INT);
		
		Map.LogicConnection.SendMessageToSFX (keyList, dataList, typeList, "changeFreshmanReq");
	}
}
