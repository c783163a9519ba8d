/*
 * Level-selection and attack menu. Init fills the buttons from check-point data and picks the
 * selectable level. Update spins the search graphic and turns a touch that begins and ends on
 * matching colliders into a button action: picking an unlocked level, starting a level battle, or
 * a gold-costing search for an online opponent. LoadNextScene saves resource totals, sets Map for
 * the battle scene and closes the cloud door into nextSceneName. RefreshData reloads the attack
 * price on every enable.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class BattleMenu : MonoBehaviour {
	
	[HideInInspector]
	public static BattleMenu self = null ;
	
	public BattleButton[] allBattleButtons;
	
	public GameObject dontTouch;
	
	public Transform button_Attack;
	public Transform background_Search;
	public Transform center;
	
	public UILabel label_Price;
	public UILabel label_Trophys;
	
	private RaycastHit hitUI;
	private Managers.CheckObj lastObj_UI;
	private Managers.CheckObj curObj_UI;
	/// <summary>
	/// The selected level; the Attack button is placed beside it, and it is stored as "CheckLevel".
	/// </summary>
	private int checkIndex;
	private int price;
	private Vector3 originPos_button_close;
	private bool isInit ;
	
	/// <summary>
	/// Taps on level indexes at or above this value are ignored.
	/// </summary>
	public int unlockIndex = 1;
	public float spaceX = 1f;
	public string nextSceneName = "Loading";
	
	public bool IsTutorialMode {
		get;
		set;
	}
	
	void Awake ()
	{
		self 		= this;
		lastObj_UI 	= new Managers.CheckObj();
		curObj_UI 	= new Managers.CheckObj();
		
	}
	
	void OnEnable ()
	{
		RefreshData();
	}
	
	void Start ()
	{
		// If Init has not run, it falls back to level 0 being the only unlocked level.
		if(!isInit){
			unlockIndex = 1;

			button_Attack.position 	= new Vector3(allBattleButtons[checkIndex].transform.position.x + spaceX, allBattleButtons[checkIndex].transform.position.y, allBattleButtons[checkIndex].transform.position.z);
			allBattleButtons[0].UnLock();
		}
	}
	
	public void Init (List<CheckPointInfo> tempCheckPointList)
	{
		// Entries beyond the number of buttons are dropped.
		int count = tempCheckPointList.Count > allBattleButtons.Length ? allBattleButtons.Length : tempCheckPointList.Count;
		
		checkIndex = 0;
		
		for(int i = 0; i < count; i++){
			if(tempCheckPointList[i].mUnLock == 1){
				// After the loop, checkIndex is the last unlocked entry.
				checkIndex = i;
				allBattleButtons[i].UnLock();
				allBattleButtons[i].ShowStar(tempCheckPointList[i].mStarNum);
			}else{
				allBattleButtons[i].Lock();
				allBattleButtons[i].HideStar();
			}
			
			allBattleButtons[i].englishName = tempCheckPointList[i].name;
			allBattleButtons[i].chineseName = tempCheckPointList[i].chineseName;
		}
		
		for(int i = count; i < allBattleButtons.Length; i++){
			allBattleButtons[i].Lock();
			allBattleButtons[i].HideStar();
		}
		
		// The level after the last unlocked one is unlocked too as the next playable level; e.g.
		// entries 0–2 unlocked out of 10 gives checkIndex 3, and the clamp keeps it below count.
		checkIndex ++;
		checkIndex = Mathf.Clamp(checkIndex, 0, count - 1);
		allBattleButtons[checkIndex].UnLock();
		
		// unlockIndex comes from the "MaxCheckPoint" preference, not from the list.
		unlockIndex = PlayerPrefs.GetInt("MaxCheckPoint");
		PlayerPrefs.SetInt ("CheckLevel", checkIndex);
		
		// The Attack button sits spaceX to the right of the selected button.
		button_Attack.position 	= new Vector3(allBattleButtons[checkIndex].transform.position.x + spaceX, allBattleButtons[checkIndex].transform.position.y, allBattleButtons[checkIndex].transform.position.z);
		
		isInit = true;
	}
	
	void Update ()
	{	
		// RotateAround moves the graphic along a circle around center; resetting eulerAngles keeps
		// it upright.
		background_Search.RotateAround(center.position, Vector3.forward, Time.deltaTime * 100);
		background_Search.eulerAngles = Vector3.zero;
		
		if(IsTutorialMode){ return; }
		
		//		Get the position of the little finger on the last frame Ray.
		if(Input.touchCount > 0){
			if(Input.GetTouch(0).phase == TouchPhase.Began) {
				Ray mRay = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if (Physics.Raycast(mRay,out hitUI ,100)){	
					
						lastObj_UI.Obj 			= hitUI.collider.gameObject;
						lastObj_UI.position 	= hitUI.collider.transform.position;
				}
			}
		}
		
		//		Get the position of the little finger on the current Ray.
		if(Input.touchCount > 0){
			if(Input.GetTouch(0).phase == TouchPhase.Ended) {
				Ray mRay = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if (Physics.Raycast(mRay,out hitUI ,150)){	
					
					curObj_UI.Obj 			= hitUI.collider.gameObject;
					curObj_UI.position 	= hitUI.collider.transform.position;
					
					// The action fires only if Managers.self.CheckoutUpMessage accepts the begin
					// and end hits with 0.1f.
					if(Managers.self.CheckoutUpMessage(lastObj_UI ,curObj_UI ,0.1f)){
						
						string tempName = hitUI.collider.name;
						
						
						if(tempName.Contains("BattleButton")){
							
							// The index is the text after the last underscore of the collider
							// name, e.g. "BattleButton_4" gives 4, and it is taken only if below
							// unlockIndex.
							int index = int.Parse(hitUI.collider.name.Substring(hitUI.collider.name.LastIndexOf('_')+1));
							checkIndex = index < unlockIndex ? index : checkIndex ;
							button_Attack.position = new Vector3(allBattleButtons[checkIndex].transform.position.x + spaceX, allBattleButtons[checkIndex].transform.position.y, allBattleButtons[checkIndex].transform.position.z);
							
							PlayerPrefs.SetInt ("CheckLevel", checkIndex);
						}
						else if( tempName == "Button_Attack" ){
							if(Map.CheckoutSoldiersCount()){
								PlayerPrefs.SetString("Mode","Level");
								Map.M_BattleMode = BattleMode.Level;
								LoadNextScene();
							}else{
								BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes1 ,Color.red);
							}
						}else if( tempName == "Button_Search" ){
							
							// If ShieldTime.self.IsCooling is true, the search goes on at once;
							// otherwise a cancel-shield panel is shown with ContinueAttack_Search
							// as its callback.
							if(ShieldTime.self.IsCooling)
								ContinueAttack_Search();
							else if( ToolsManagers.self!= null )
								ToolsManagers.self.ShowCancelShieldPanel (new ToolsManagers.CancelShieldCallBack (ContinueAttack_Search));
							
							
						}else if( tempName == "Button_Close" ){
							gameObject.SetActiveRecursively(false);
						}
					}
				}
			}
		}
	}
	
	void ContinueAttack_Search ()
	{
		Debug.LogWarning("ContinueAttack_Search()!");
		
		// Soldiers are checked first; gold is deducted by CheckoutMoney only when both checks
		// pass.
		if(Map.CheckoutSoldiersCount()){
			if(CheckoutMoney(price)){
				PlayerPrefs.SetString("Mode",string.Empty);
				Map.M_BattleMode = BattleMode.NetworkUser;
				LoadNextScene();
			}else{
				BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes7 ,Color.red);
			}
		}else{
			BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes1 ,Color.red);
		}
	}
	
	public void LoadNextScene ()
	{
		dontTouch.active = true;
		
		PlayerPrefs.SetInt ("TotalGolds", Map.TotalGolds);
		PlayerPrefs.SetInt ("TotalElixirs",Map.TotalElixirs);
		
		PlayerPrefs.SetInt ("MaxTotalGolds", Map.MaxTotalGolds);
		PlayerPrefs.SetInt ("MaxTotalElixirs", Map.MaxTotalElixirs);

		// Gained and lost counters are reset to zero for the coming battle.
		PlayerPrefs.SetInt ("GetTotalGolds", 0);
		PlayerPrefs.SetInt ("GetTotalElixirs", 0);
		PlayerPrefs.SetInt ("LostTotalGolds", 0);
		
		Map.NextScene = "Battle";
		Map.TownLevel_Self = Map.TownLevel;
		
		PlayerPrefs.SetString ("ShowLoading", "No");
		
		
		// Without CloudLoading no scene loads, and dontTouch stays active.
		if (CloudLoading.self == null) {
			Debug.LogWarning ("Line 182 ---< " + gameObject.name + " >--- | Error : CloudLoading.self == null !");
			return;
		}
		
		StartCoroutine (CloudLoading.self.CloseDoor (nextSceneName));
	}
	
	/// <summary>
	/// A cost equal to the gold total is allowed and deducted.
	/// </summary>
	bool CheckoutMoney (int cost) {
		if(cost > Map.TotalGolds) { return false;}
		Map.StorageReduce(cost, ProductionType.Gold);
		return true;
	}
	
	void RefreshData ()
	{
		// E.g. town level 3 reads "Town_Limit_3"; its "lAttackCost" becomes the search price and
		// is also saved as "AttackCost".
		string str = Config.GetString("Town_Limit_" + Map.TownLevel);
		JsonData json = JsonMapper.ToObject<JsonData>(str);
		price = (int)json["lAttackCost"];
		
		PlayerPrefs.SetInt ("AttackCost", price);
		
		label_Price.text = price.ToString();
		label_Trophys.text = Map.TotalTrophys.ToString();
	}
	
	
	
	/// <summary>
	/// Per-level data for Init: mUnLock equal to 1 marks the level unlocked, and mStarNum is its
	/// star count.
	/// </summary>
	public class CheckPointInfo {
		
		public int mStarNum;
		public int mUnLock;
		public string name;
		public string chineseName;
	}
	
}
