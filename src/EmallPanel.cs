/*
 * Shows up to 50 opponent entries parsed from the JSON held in Map.LogicConnection.EmallMessage,
 * and turns row clicks into a replay, a revenge battle or a visit. Awake parses the message once.
 * Each OnEnable lays the rows out again, drawing row objects from Idle_Emall's pool before
 * instantiating new ones, and closing the panel returns them to that pool. Each row is named with
 * its list index, which Item_Emall parses to report which entry was clicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class EmallPanel : MonoBehaviour {
	private const int MAXCOUNT = 50;
	[HideInInspector]
	public static EmallPanel self;
	public Transform dragPanel;
	
	public GameObject item_Emall;
	public GameObject item_Empty;
	public GameObject button_Visit;
	public GameObject dontTouch_Label;
	
	public int originX;
	public int originY;
	public int spaceY = 200;
	
	public Vector3 button_VisitPos;
	
	public string nextSceneName = "Loading";
	
	private List<EmallInfo> emallInfoList = new List<EmallInfo>();
	private List<Item_Emall> item_EmallList = new List<Item_Emall>();
	private List<GameObject> dragList;
	
	/// <summary>
	/// Number of rows to lay out: the parsed entry count clamped to 0..MAXCOUNT, so a message with
	/// 60 entries shows only the first 50.
	/// </summary>
	private int count;
	private int visitIndex;
	private int revengeIndex;
	
	private bool isShowNotData;
	
	public List<EmallInfo> EmallInfoList { get { return emallInfoList; } }
	
	void Awake () {
		self = this;
		dragList = new List<GameObject>();
		Init(Map.LogicConnection.EmallMessage);
	}
	
	void OnEnable () {
		StartCoroutine(ShowInfo());
	}
	
	#region Init Information
	
	private void Init (string data) {
		// An empty or marker reply leaves count at 0, so ShowInfo builds no rows and does not hide
		// item_Empty.
		if (data == null || data == string.Empty || data == "REQUEST_FAILED" || data == "NO_DATA") {
			count = 0;
			isShowNotData = true;
			return ;
		}
		
		isShowNotData = false;
		
		JsonData root = JsonMapper.ToObject<JsonData>(data);
		JsonData relArray = root["data"];
		
		emallInfoList.Clear();
		
		EmallInfo tempEmall = null;
		
		// Each entry must carry every key read below, as the string or int that its cast expects.
		for (var i = 0; i != relArray.Count; i++) {
			tempEmall = new EmallInfo();
			
			tempEmall.name = (string)relArray[i]["nickname"];
			tempEmall.level = (int)relArray[i]["level"];
			tempEmall.golds = (int)relArray[i]["gold"];
			tempEmall.elixirs = (int)relArray[i]["elixir"];
			tempEmall.time = (int)relArray[i]["attackedSeconds"];
			tempEmall.soldiersData = (string)relArray[i]["data"];
			tempEmall.star = (int)relArray[i]["warTotal"];
			tempEmall.trophys = (int)relArray[i]["cup"];
			tempEmall.enemyUserName = (string)relArray[i]["userName"];
			tempEmall.id = (int)relArray[i]["id"];
			tempEmall.recordFlag = (int)relArray[i]["recordFlag"];
			
			emallInfoList.Add(tempEmall);
		}
		
		count = emallInfoList.Count;
		count = Mathf.Clamp(count, 0, MAXCOUNT);
	}
	
	#endregion
	
	#region Show & Recyle Information
	
	private IEnumerator ShowInfo () {
		if (!isShowNotData)
			item_Empty.SetActiveRecursively(false);
		button_Visit.SetActiveRecursively(false);
		dragList.Clear();
		
		GameObject tempObj = null;
		int times = 0;
		
		for (var i = 0; i != count; i++) {
			if (Idle_Emall.self.emallObjPools.Count != 0) {
				tempObj = Idle_Emall.self.emallObjPools[0];
				Idle_Emall.self.emallObjPools.RemoveAt(0);
				
				tempObj.SetActiveRecursively(true);
			}
			else {
				tempObj = GameObject.Instantiate(item_Emall) as GameObject;
				
				times ++;
			}
			
			tempObj.name = "Item_Emall_" + i;
			
			tempObj.transform.parent = dragPanel;
			// Rows stack downward: with originY 0 and spaceY 200, row 3 sits at y = -600.
			tempObj.transform.localPosition = new Vector3(originX, originY + spaceY * - i, 0);
			tempObj.transform.localScale = Vector3.one;
			
			dragList.Add(tempObj);
			
			Item_Emall tempItem_Emall = tempObj.GetComponent<Item_Emall>();
			tempItem_Emall.Init(emallInfoList[i]);
			item_EmallList.Add(tempItem_Emall);
			
			// times counts only instantiated rows, and the pool is drained from the front first.
			// So with 3 pooled objects and count 8, rows 0-2 come from the pool and a frame is
			// yielded after rows 4 and 6.
			if (times != 0 && times % 2 == 0) {
				yield return 1;
			}
		}
		
		dontTouch_Label.SetActiveRecursively(false);
	}
	
	private void RecyleInfo () {
		// SetButton_VisitPos may have parented button_Visit to one of the rows, so it is moved
		// back first; otherwise it would go into the pool and be deactivated along with that row.
		button_Visit.transform.parent = transform;
		
		for (var i = 0; i != dragList.Count; i++) {
			Idle_Emall.self.emallObjPools.Add(dragList[i]);
			dragList[i].transform.parent = Idle_Emall.self.transform;
			dragList[i].SetActiveRecursively(false);
		}
		
		dragList.Clear();
	}
	
	#endregion
	
	#region Exit Panel
	
	void Button_Exit () {
		PopupEffect.self.ClosePanel(gameObject, CloseCallBack);
	}
	
	/// <summary>
	/// PopupEffect calls this once closing is done. The rows are pooled before the panel is
	/// deactivated, and the next OnEnable builds them again from emallInfoList.
	/// </summary>
	void CloseCallBack () {
		RecyleInfo();
		
		gameObject.SetActiveRecursively(false);
	}
	
	#endregion
	
	#region Replay
	
	public void Replay (int index) {
		dontTouch_Label.SetActiveRecursively(true);
		
		Map.ReplayUserName = emallInfoList[index].enemyUserName;
		Map.ReplayId = emallInfoList[index].id;
		
		Map.M_BattleMode = BattleMode.Replay;
		
		LoadNextScene();
	}
	
	#endregion
	
	#region Revenge
	
	public void Reveng (int index) {
		revengeIndex = index;
		
		// When IsCooling is true the revenge goes ahead at once; otherwise ShowCancelShieldPanel
		// gets ContinueRevenge as its callback, and if ToolsManagers.self is null nothing happens.
		if (ShieldTime.self.IsCooling)
			ContinueRevenge();
		else if (ToolsManagers.self != null) {
			ToolsManagers.self.ShowCancelShieldPanel(ContinueRevenge);
		}
	}
	
	private void ContinueRevenge () {
		// When CheckoutSoldiersCount returns false the scene is not changed, and a red broadcast
		// note is shown instead.
		if (Map.CheckoutSoldiersCount()) {
			dontTouch_Label.SetActiveRecursively(true);
			
			Map.RevengUserName = emallInfoList[revengeIndex].enemyUserName;
			Map.M_BattleMode = BattleMode.Reveng;
			
			LoadNextScene();
		} else {
			BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes1, Color.red);
		}
	}
	
	#endregion
	
	#region Visit
	
	/// <summary>
	/// The parameter shadows the component's own transform and is the clicked row. The button is
	/// deactivated, moved under that row at button_VisitPos and reactivated, and the index is kept
	/// for Button_Visit.
	/// </summary>
	public void SetButton_VisitPos (int index, Transform transform) {
		button_Visit.SetActiveRecursively(false);
		
		visitIndex = index;
		
		button_Visit.transform.parent = transform;
		button_Visit.transform.localPosition = button_VisitPos;
		
		button_Visit.SetActiveRecursively(true);
	}
	
	private void Button_Visit () {
		dontTouch_Label.SetActiveRecursively(true);
		Map.VisitUserName = emallInfoList[visitIndex].enemyUserName;
		
		MainMenu.self.Visit(Map.VisitUserName);
	}
	
	#endregion
	
	/// <summary>
	/// Writes the resource totals into PlayerPrefs with the gained and lost amounts reset to 0 and
	/// sets Map.NextScene to "Battle". It then closes the loading door toward nextSceneName,
	/// "Loading" by default; if CloudLoading.self is null it only logs and returns.
	/// </summary>
	private void LoadNextScene () {
		PlayerPrefs.SetString("Mode", "Level");

		PlayerPrefs.SetInt("TotalGolds", Map.TotalGolds);
		PlayerPrefs.SetInt("TotalElixirs", Map.TotalElixirs);
		PlayerPrefs.SetInt("MaxTotalGolds", Map.MaxTotalGolds);
		PlayerPrefs.SetInt("MaxTotalElixirs", Map.MaxTotalElixirs);
		
		PlayerPrefs.SetInt("GetTotalGolds", 0);
		PlayerPrefs.SetInt("GetTotalElixirs", 0);
		
		PlayerPrefs.SetInt("LostTotalGolds", 0);
		
		Map.NextScene = "Battle";
		Map.TownLevel_Self = Map.TownLevel;
		
		PlayerPrefs.SetString("ShowLoading", "No");

		if(CloudLoading.self == null){
			Debug.LogWarning("Line 207 ---< " + gameObject.name + " >--- | Error : CloudLoading.self == null !");
			return ;
		}
		StartCoroutine(CloudLoading.self.CloseDoor(nextSceneName));
	}
	
	#region Class
	
	/// <summary>
	/// One parsed opponent entry. Some fields take JSON keys of other names: time comes from
	/// attackedSeconds, star from warTotal, trophys from cup, soldiersData from data and
	/// enemyUserName from userName.
	/// </summary>
	public class EmallInfo {
		public string name;
		public int level;
		public int golds;
		public int elixirs;
		public int time;
		public int star;
		public int trophys;
		public int recordFlag;
		public int id;
		
		public string soldiersData;
		public string enemyUserName;
		
		public void Output () {
			Debug.Log("name : " + name
				+ " | level : " + level
				+ " | golds : " + golds
				+ " | elixirs : " + elixirs
				+ " | time : " + time
				+ " | star : " + star
				+ " | trophys : " + trophys
				+ " | recordFlag : " + recordFlag
				+ " | id : " + id
				+ " | soldierData : " + soldiersData
				+ " | enemyUserName : " + enemyUserName);
		}
	}
	
	#endregion
}
