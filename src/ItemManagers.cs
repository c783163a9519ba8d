/*
 * Drives a troop-training panel for one building: it lays out one selectable cell per soldier type
 * and turns taps and long presses on those cells and on queue cells into adds and removals. The
 * per-building TrainQueue is the model, holding MTrainQueue groups of same-type entries,
 * MTrainInfos, elixir totals and server submits. curConstructionQueue is a row of pooled
 * Construction_Soldier cells showing one count per type, and the item labels mirror those counts.
 * InitInfos must run before input or RefreshShowData, since both read curTrainQueue. OnDisable
 * detaches the queue, and InitTrainQueue attaches its Finish event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Item managers. Control one's composite.
/// </summary>
public class ItemManagers : MonoBehaviour {
	/// <summary>
	/// The self.
	/// </summary>
	[HideInInspector]
	public static ItemManagers self;
	
	/// <summary>
	/// Free pooled cells are parked under originParent; cells in use move under tempParent, which
	/// Stop shifts one cell left when the stop slot is shown.
	/// </summary>
	public Transform originParent;
	public Transform tempParent;
	/// <summary>
	/// Single cell for the front training entry while the queue is stopped; ShowStopInfo names its
	/// button Button_Stop so a release on it refunds that entry.
	/// </summary>
	public Construction_Soldier finish_Soldier;
	public Transform originParent_Finish_Soldier;
	public Transform tempParent_Finish_Soldier;
	/// <summary>
	/// Fixed pool reused for queue cells; a cell whose name equals defaultName is free, and any
	/// other name is the soldier type it shows.
	/// </summary>
	public Construction_Soldier[] construction_SoldierPools;
	public Transform originPointTrans;
	
	#region Variables.
	public string defaultName = "Construction_Soldier";
	/// <summary>
	/// Horizontal step between queue cells in local units; cell k sits k steps left of
	/// originPointTrans.
	/// </summary>
	public float cellDistance_trainTroops = 100f;
	
	/// <summary>
	/// Cells in use, in display order: entry k has posIndex k, because adds append with posIndex
	/// equal to the count and deletes shift later cells down.
	/// </summary>
	List<Construction_Soldier> curConstructionQueue;
	/// <summary>
	/// Slot of the last added or removed cell; DeleteSoldierFromConstructionQueue uses it as the
	/// threshold for shifting cells left.
	/// </summary>
	int index_trainTroops;
	/// <summary>
	/// The show count.
	/// </summary>
	public int showCount = 5;
	#endregion
	
	#region Long Press
	float curTime_longPress;
	bool isCheckoutLongPress;
	bool isLongPressMessage;
	/// <summary>
	/// Setting either flag restarts the shared press timer, so the repeat interval counts from zero
	/// once the first long-press action fires.
	/// </summary>
	public bool IsCheckoutLongPress {
		get {
			return isCheckoutLongPress;
		}
		set {
			isCheckoutLongPress = value;
			curTime_longPress = 0f;
		}
	}
	
	public bool IsLongPressMessage {
		get {
			return isLongPressMessage;
		}
		set {
			isLongPressMessage = value;
			curTime_longPress = 0f;
		}
	}
	
	/// <summary>
	/// Seconds a press must be held before the first action, then seconds between repeats while the
	/// finger stays on the same collider.
	/// </summary>
	public float startDuration = 1.0f;
	public float waitDuration = 0.2f;
	
	/// <summary>
	/// The construction delegate is never invoked; it is only compared against
	/// AddSoldierToConstructionQueue to know the press is in add mode and the item tween should
	/// play.
	/// </summary>
	private delegate void ConstructionQueueDelegate(AllSoldierNames mSoldierName);
	private ConstructionQueueDelegate MConstructionQueueDelegate;
	/// <summary>
	/// Invoked with the soldier index parsed from the pressed collider; isSave false makes the
	/// delete path refund elixirs.
	/// </summary>
	private delegate void TrainQueueDelegate(AllSoldierNames mSoldierName, bool isSave);
	private TrainQueueDelegate MTrainQueueDelegate;
	#endregion
	
	#region Delay loading
	bool isPostponeLoading;
	float curTime_postponeLoading;
	
	public bool IsPostponeLoading {
		get {
			return isPostponeLoading;
		}
		set {
			isPostponeLoading = value;
			curTime_postponeLoading = 0f;
		}
	}
	#endregion
	
	#region Showging
	List<UIButtonTween> tweenToggles;
	List<Item_Soldiers> item_Soliders;
	/// <summary>
	/// Levels of soldier types 0 to 5, filled by FirstInit and indexed by soldier type for prices.
	/// </summary>
	List<int> allSoliderLevels;
	
	/// <summary>
	/// Grid layout of the item cells used by FirstInit; spaceY is negative so rows go downward.
	/// </summary>
	public int originX = -320;
	public int originY = 25;	
	public int spaceX = 160;
	public int spaceY = -150;
	
	public int columns = 5;
	
	/// <summary>
	/// Local position of originParent captured in Awake; Stop puts tempParent here or one cell to
	/// its left.
	/// </summary>
	Vector3 originPos;
	
	public UILabel label_TotalTime;
	public UILabel label_TrainTotalSpace;
	public UILabel label_GoldPrice;
	#endregion

	#region Other common variable.
	[HideInInspector]
	public TrainQueue curTrainQueue;

	RaycastHit hitUI;
	
	/// <summary>
	/// Name of the collider hit when the touch began; release actions and repeats fire only while
	/// that same collider is under the finger.
	/// </summary>
	string tempName;
	/// <summary>
	/// Soldier type index taken from the digits after the last underscore of the pressed collider
	/// name.
	/// </summary>
	int checkIndex;
	
	public bool IsStop {
		get;
		set;
	}
	
	public bool IsTutorialMode {
		set;
		get;
	}
	#endregion
	
	/// <summary>
	/// Parallel lists of keys, values and value types for one server request, refilled on each
	/// FinishNow.
	/// </summary>
	protected List<string> keyList = new List<string>();
	protected List<string> dataList = new List<string>();
	protected List<SubmitDataType> typeList = new List<SubmitDataType>();
	
	/// <summary>
	/// Soldier types with an index at or above this value are locked.
	/// </summary>
	int unLockIndex;
	
	#region Monobehaviour functions
	/// <summary>
	/// Child i supplies entry i of both lists, so soldier type i maps to the i-th child; a child
	/// lacking a component adds null.
	/// </summary>
	void Awake() {
		self = this;
		curConstructionQueue = new List<Construction_Soldier>();
		item_Soliders = new List<Item_Soldiers>();
		allSoliderLevels = new List<int>();
		
		tweenToggles = new List<UIButtonTween>();
		
		originPos = originParent.transform.localPosition;
		
		for(int i = 0; i != this.transform.GetChildCount(); i++) {
			item_Soliders.Add(transform.GetChild(i).GetComponent<Item_Soldiers>());
			tweenToggles.Add(transform.GetChild(i).GetComponent<UIButtonTween>());
		}
		
		// Puts every pooled cell into the free state before anything is shown.
		Reset();
	}
	
	/// <summary>
	/// Detaches from the train queue when the panel closes, so its Finish event no longer edits
	/// these cells, and cancels a pending deferred load.
	/// </summary>
	void OnDisable() {
		if(curTrainQueue != null) {
			curTrainQueue.Finish -= DeleteSoldierFromTrainQueue;
			curTrainQueue.IsSendFinish = false;
			curTrainQueue.HideProgressBar(false);
			curTrainQueue = null;
		}
		
		IsPostponeLoading = false;
	}
	
	/// <summary>
	/// Runs, in order, the deferred queue load, the long-press timers, touch-began detection and
	/// touch-ended actions; in tutorial mode none of it runs.
	/// </summary>
	void Update() {
		if(IsTutorialMode) {
			return;
		}
		
		// Postpone Loading
		if(IsPostponeLoading) {
			curTime_postponeLoading += Time.deltaTime;
			// Groups past showCount, skipped by InitInfos, get their cells here; the flag is only
			// set when the queue has more than showCount groups, so the loop start is in range.
			if(curTime_postponeLoading >= 0.30f) { // Delay in 0.3s.
				IsPostponeLoading = false;
				
				for(int i = showCount; i != curTrainQueue.MTrainQueue.Count; i++) {				
					for(int j = 0; j != curTrainQueue.MTrainQueue[i].Count; j++) {
						AddSoldierToConstructionQueue((AllSoldierNames)((int)curTrainQueue.MTrainQueue[i][j]));
					}
				}
			}
		}
		
		// Check if it is a long press to add soldiers to train queue.
		if(IsCheckoutLongPress) {
			curTime_longPress += Time.deltaTime;
			
			// After startDuration, 1 s by default, the press fires once and switches to repeat
			// mode.
			if(curTime_longPress >= startDuration) {
				IsCheckoutLongPress = false;
				IsLongPressMessage = true;
				
				MTrainQueueDelegate((AllSoldierNames)((int)checkIndex), false);
				if(MConstructionQueueDelegate == AddSoldierToConstructionQueue) {
					tweenToggles[checkIndex].Play(true);
				}
			}
		}
		
		// Add one or Delete one.
		if(IsLongPressMessage) {
			curTime_longPress += Time.deltaTime;
			
			// Subtracting rather than zeroing carries leftover time forward, e.g. 0.25 s
			// accumulated fires once and starts the next wait at 0.05 s.
			if(curTime_longPress >= waitDuration) {
				curTime_longPress -= waitDuration;
				
				if(Input.touchCount > 0) {
					if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary) {
						var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
						
						if(Physics.Raycast(ray, out hitUI, 100.0f)) {
							// A raycast hitting a different collider ends repeating, while hitting
							// nothing leaves it running; writing the field directly leaves the
							// timer as is.
							if(hitUI.collider.name == tempName) {
								MTrainQueueDelegate((AllSoldierNames)((int)checkIndex), false);
								if(MConstructionQueueDelegate == AddSoldierToConstructionQueue) {
									tweenToggles[checkIndex].Play(true);
								}
							} else {
								isLongPressMessage = false;
							}
						}
					}
				}
			}
		}
		
		if(Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began) {
				var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if(Physics.Raycast(ray, out hitUI, 100.0f)) {
					// Every hit collider name is remembered, including the stop button, so the
					// release checks can compare against it.
					tempName = hitUI.collider.name;
					
					if(tempName.Contains("Item_Soldiers")) {
						MConstructionQueueDelegate = AddSoldierToConstructionQueue;
						MTrainQueueDelegate = AddSoldierToTrainQueue;
						
						IsCheckoutLongPress = true;
						// FirstInit names item colliders Item_Soldiers_<i>, so the suffix is the
						// soldier type, e.g. Item_Soldiers_3 gives 3.
						checkIndex = int.Parse(tempName.Substring(tempName.LastIndexOf('_') + 1));
					} else if(tempName.Contains("Button_Delete")) {
						
						// Delete presses are ignored during the training tutorial step.
						if(DotaTutorial.self != null && Map.M_TutorialStep == TutorialStep.TrainSoldier) return;
						
						MConstructionQueueDelegate = DeleteSoldierFromConstructionQueue;
						MTrainQueueDelegate = DeleteSoldierFromTrainQueue;
						
						IsCheckoutLongPress = true;
						// Delete buttons are named Button_Delete_<type> when a cell is filled, so
						// this suffix is also a soldier type, not a slot.
						checkIndex = int.Parse(tempName.Substring(tempName.LastIndexOf('_') + 1)) ;
					}
				}
			}
		}
		
		// check if Touch was not hold.
		if(Input.touchCount > 0) {
			// Lifting the finger ends any long press; a release on the collider where the touch
			// began also performs one action, so a tap adds or removes one soldier.
			if(Input.GetTouch(0).phase == TouchPhase.Ended) {
				
				IsCheckoutLongPress = false;
				IsLongPressMessage = false;
				
				var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				if(Physics.Raycast(ray, out hitUI, 100.0f)) {
					// fast removing and adding.
					if(hitUI.collider.name.Contains("Item_Soldiers")
						&& hitUI.collider.name == tempName
						&& tempName != string.Empty
					) {
						MTrainQueueDelegate((AllSoldierNames)((int)checkIndex), false);
					} else if(hitUI.collider.name.Contains("Button_Delete")
						&& hitUI.collider.name == tempName
						&& tempName != string.Empty
					) {
						if(DotaTutorial.self != null && Map.M_TutorialStep == TutorialStep.TrainSoldier) return;
						
						MTrainQueueDelegate((AllSoldierNames)((int)checkIndex), false);
					}
					// Stop train.
					else if(hitUI.collider.name.Contains("Button_Stop")
						&& hitUI.collider.name == tempName
						&& tempName != string.Empty
					) {
						if(curTrainQueue == null) { Debug.LogWarning("Line 300 ---< " + gameObject.name + " >--- | Warining : curTrainQueue == null !"); return; }
						
						// Refunds the entry at the head of MTrainInfos at its type's current level
						// before removing it.
						int returnCount = ReturnElixirs(GetPrice((AllSoldierNames)curTrainQueue.MTrainInfos[0], allSoliderLevels[(int)curTrainQueue.MTrainInfos[0]]));
						
						curTrainQueue.MTrainInfos.RemoveAt(0);
						RefreshShowData();
						
						// With no entries left the queue resumes production and the stop slot is
						// hidden; otherwise it stays stopped and the slot shows the next entry.
						if(curTrainQueue.MTrainInfos.Count == 0) {
							curTrainQueue.IsModeTwo = false;
						}
						
						if(curTrainQueue.MTrainInfos.Count == 0) {
							curTrainQueue.IsStop = false;
							curTrainQueue.IsContiuneProduction = true;
							
							if(curTrainQueue.MTrainQueue.Count > 0) {
								curTrainQueue.IsGenericSoldier = true;
							}
							
							Stop(curTrainQueue.IsStop);
						} else {
							curTrainQueue.IsStop = true;
							
							ShowStopInfo((AllSoldierNames)curTrainQueue.MTrainInfos[0]);
							Stop(curTrainQueue.IsStop);							
						}
						// The refund is added to the queue's returned total and reported with the
						// train time request.
						curTrainQueue.IsReturnElixirs = true;
						curTrainQueue.TotalGetElixirs += returnCount;
						curTrainQueue.SubmitData("changeTotalTrainTimeReq", "Update() Button_Stop !");
					}
				}
				
				
			}
		}
	}
	#endregion
	
	#region Interface
	/// <summary>
	/// Firsts the init.
	/// </summary>
	/// <param name='unLockIndex'>
	/// Un lock index. This can be releade from here for task : 'Can trainning which type soldiers now?'
	/// </param>
	public void FirstInit(int unLockIndex) {
		this.unLockIndex = unLockIndex;
		
		// Update sider levels.
		allSoliderLevels.Clear();
		// Levels exist for types 0 to 5 only, and the item loop indexes this list, so there can be
		// at most six item cells.
		for(int i = 0; i <= 5; i++) {
			allSoliderLevels.Add(Map.GetSingleSoldiersLevel(((AllSoldierNames)((int)i)).ToString()));
		}
		
		for(int i = 0; i != item_Soliders.Count; i++) {
			item_Soliders[i].gameObject.name = "Item_Soldiers_" + i;
			// Column is i % columns and row is i / columns; with the defaults item 6 lands at x =
			// -320 + 1*160 = -160, y = 25 + 1*(-150) = -125.
			item_Soliders[i].transform.localPosition = new Vector3((float)(originX + i % columns * spaceX), (float)originY + i / columns * (float)spaceY, 0f);
			item_Soliders[i].button_Info.name = "Button_Info_" + i;
			
			item_Soliders[i].label_Num.text = string.Empty;
			item_Soliders[i].label_Level.text = "Lv." + allSoliderLevels[i].ToString();
			item_Soliders[i].label_Price.text = GetPrice((AllSoldierNames)((int)i), allSoliderLevels[i]).ToString();
			item_Soliders[i].icon.spriteName = "Icon_" + ((AllSoldierNames)((int)i)).ToString();
			
			item_Soliders[i].UnLock();
		}
		
		// Every cell is unlocked first and then those from unLockIndex on are greyed, so a later
		// call with a higher index restores colour.
		for(int i = unLockIndex; i < item_Soliders.Count; i++) {
			item_Soliders[i].Lock();
		}
	}
	
	/// <summary>
	/// Returns one asterisk per level, at least one: level 3 gives "***", level 0 or below gives
	/// "*".
	/// </summary>
	string GetStarNum(int level) {
		string starNum = "*";
		for(int i = 1; i < level; i++) {
			starNum += "*";
		}
		return starNum;
	}
	
	/// <summary>
	/// Reads the cost from the JSON config entry keyed by type name, underscore and level, field
	/// sTrainingCost.
	/// </summary>
	int GetPrice(AllSoldierNames mSolidersName, int level) {
		string checkConfigString = Config.GetString(mSolidersName.ToString() + "_" + level);
		JsonData checkConfigData = JsonMapper.ToObject(checkConfigString);
		
		return (int)checkConfigData["sTrainingCost"];
	}	
	
	/// <summary>
	/// Inits the infos.
	/// </summary>
	/// <param name='checkBuilding'>
	/// Check building.
	/// </param>
	public void InitInfos(Building checkBuilding) {
		// An existing queue for this building is rebuilt into cells: its first showCount groups
		// now and the rest after the deferred delay.
		if(Map.TrainQueueDictonary.TryGetValue(checkBuilding.ObjectId, out curTrainQueue)) {
			for(int i = 0; i != curTrainQueue.MTrainQueue.Count && i < showCount; i++) {
				for(int j = 0; j != curTrainQueue.MTrainQueue[i].Count; j++) {
					AddSoldierToConstructionQueue((AllSoldierNames)((int)curTrainQueue.MTrainQueue[i][j]));
				}
			}
			
			if(curTrainQueue.MTrainQueue.Count > showCount) {
				IsPostponeLoading = true;
			}
		} else {
			// With no queue yet, a pooled TrainQueue object is named after the building id,
			// registered in both Map collections and announced to the server.
			var tempGo = ObjectPools.self.GetNeedObject("TrainQueue");
			tempGo.name = checkBuilding.ObjectId;
			curTrainQueue = tempGo.GetComponent<TrainQueue>();
			
		    curTrainQueue.MBuilding = checkBuilding as Army_01;
		    curTrainQueue.IsContiuneProduction = true;
			
			Map.TrainQueueDictonary.Add(checkBuilding.ObjectId, curTrainQueue);
			Map.TotalTrainQueue.Add(curTrainQueue);
			
			curTrainQueue.SubmitData("addTrainQueuesReq", "InitInfos()");
		}
		
		// Either way, cells and labels are synced to the queue's stored stop state.
		Stop(curTrainQueue.IsStop);
		RefreshShowData();
	}
	
	public void InitTrainQueue() {
		if(curTrainQueue != null) {
			// Pairs with OnDisable, which removes this handler; each call adds one subscription.
			curTrainQueue.Finish += DeleteSoldierFromTrainQueue;
			curTrainQueue.IsSendFinish = true;
			if(curTrainQueue.MTrainInfos.Count == 0 && curTrainQueue.MTrainQueue.Count > 0) {
				curTrainQueue.HideProgressBar(true);
			}
		}
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset() {
		// Naming a cell defaultName marks it free for AddSoldierToConstructionQueue; null pool
		// entries are skipped.
		for(int i = 0; i != construction_SoldierPools.Length; i++) {
			if(construction_SoldierPools[i] == null) continue;
			
			construction_SoldierPools[i].transform.parent = this.originParent;
			construction_SoldierPools[i].gameObject.SetActiveRecursively(false);
			
			construction_SoldierPools[i].gameObject.name = defaultName;
			construction_SoldierPools[i].label_Num.text = "x0";
			construction_SoldierPools[i].posIndex = 0;
			construction_SoldierPools[i].button_delete.name = "Button_Delete_0";
		}
		
		if(curConstructionQueue != null) {
			curConstructionQueue.Clear();
		}
		
		for(int i = 0; i != item_Soliders.Count; i++) {
			item_Soliders[i].label_Num.text = string.Empty;	
		}
	}
	
	public void Stop(bool isStop) {
		// When stopped, the stop slot is shown and the queue cells shift one cell left, 100 units
		// with the default cellDistance, to make room for it.
		finish_Soldier.gameObject.SetActiveRecursively(isStop);
		finish_Soldier.transform.parent = isStop == true ? tempParent_Finish_Soldier : originParent_Finish_Soldier;
		
		this.tempParent.transform.localPosition = isStop == true ? originPos + new Vector3(-cellDistance_trainTroops, 0, 0) : originPos;
		
		if(curTrainQueue != null && curTrainQueue.MTrainInfos.Count > 0) {
			ShowStopInfo((AllSoldierNames)curTrainQueue.MTrainInfos[0]);
		}
	}
	
	private void ShowStopInfo(AllSoldierNames mSoldierNames) {
		finish_Soldier.gameObject.name = "Soldier_Stop";
		finish_Soldier.label_Num.text = "1x";
		finish_Soldier.posIndex = 0;
		
		finish_Soldier.button_delete.name = "Button_Stop";
		
		finish_Soldier.icon.spriteName = "Icon_" + mSoldierNames.ToString();
		finish_Soldier.icon.MakePixelPerfect();
	}
	
	/// <summary>
	/// Shows the or hide progress bar.
	/// </summary>
	/// <param name='isShow'>
	/// Is show.
	/// </param>
	public void ShowOrHideProgressBar(bool isShow) {
		// Forwards only when a queue is attached and at least one cell is in use.
		if(curTrainQueue != null && curConstructionQueue.Count != 0) {
			curTrainQueue.HideProgressBar(isShow);
		}
	}
	#endregion
	
	/// <summary>
	/// DB hard code.
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	private int GetArmyUnlockLevel(int index) {
		// Finds the lowest of the 30 Army_01 config levels whose aBarracksRequired equals index +
		// 1, or 0 when none does; the locked-type message shows it.
		for(int i = 1; i <= 30; i++) {
			string checkConfigString = Config.GetString("Army_01_" + i);
			JsonData checkConfigData = JsonMapper.ToObject(checkConfigString);		
			if(int.Parse((string)checkConfigData["aBarracksRequired"]) == (index + 1)) {
				return i;
			}
		}
		
		return 0;
	}
	
	#region Train queue operator.
	private void AddSoldierToTrainQueue(AllSoldierNames mSoldierName, bool isSave) {
		// A locked type only shows a message naming the level that unlocks it.
		if((byte)mSoldierName >= unLockIndex) {
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10867, GetArmyUnlockLevel((byte)mSoldierName)), Color.red);
			return;
		}
		
		int trainSapce = int.Parse(Config.GetString(mSoldierName.ToString() + "_Space"));		
		int cost = 0;
		
		// When free space is smaller than the type's space, the press does nothing and shows no
		// message.
		if(curTrainQueue.MaxTrainSpace - curTrainQueue.CurTrainSpace >= trainSapce) {
			cost = GetPrice(mSoldierName, allSoliderLevels[(int)mSoldierName]);
			if(CalculateElixirsCost(cost)) {
				bool needRecord = false;
				// An empty queue, or one empty group, means training restarts, so the record-time
				// and end-pause requests follow the time update.
				if(curTrainQueue.MTrainQueue.Count == 0 || (curTrainQueue.MTrainQueue.Count == 1 && curTrainQueue.MTrainQueue[0].Count == 0)) {
					needRecord = true;
				}
				
				bool isAdd = true;
				
				// Each group holds one type: a soldier joins the first group whose first entry
				// matches, else starts a new group at the end, e.g. adding type 2 to [[0,0],[2]]
				// gives [[0,0],[2,2]].
				for(int i = 0; i < curTrainQueue.MTrainQueue.Count; i++) {
					if(curTrainQueue.MTrainQueue[i][0] == (byte)mSoldierName) {
						curTrainQueue.MTrainQueue[i].Add((byte)mSoldierName);
						isAdd = false;
						break;
					}
				}
				
				if(isAdd) {
					List<int> temp = new List<int>();
					temp.Add((byte)mSoldierName);
										
					curTrainQueue.MTrainQueue.Add(temp);
					curTrainQueue.IsGenericSoldier = true;
				}
				
				curTrainQueue.IsCostElixirs = true;
				curTrainQueue.TotalCostElixirs += cost;
				curTrainQueue.SubmitData("changeTotalTrainTimeReq", "AddSoldierToTrainQueue() Add!");
				
				if(needRecord) {
					needRecord = false;
					curTrainQueue.SubmitData("updateRecordTimeReq", "AddSoldierToTrainQueue() Record!");		
					curTrainQueue.SubmitData("endPauseTrainQueueReq", "AddSoldierToTrainQueue() Record!");			
				}
				
				AddSoldierToConstructionQueue(mSoldierName);
				RefreshShowData();
			} else {
				BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes8, Color.red);
			}
		}
	}
	
	/// <summary>
	/// Checks and deducts in one step; on false the elixir storage is untouched.
	/// </summary>
	bool CalculateElixirsCost(int cost) {
		if(Map.TotalElixirs < cost) {
			return false;
		}
		
		Map.StorageReduce(cost, ProductionType.Elixir);
		Map.RefreshMoney();
		return true;
	}
	
	/// <summary>
	/// Also attached to the queue's Finish event; isSave true skips the refund.
	/// </summary>
	private void DeleteSoldierFromTrainQueue(AllSoldierNames mSoldierName, bool isSave) {
		// The train queue changes only while CurTrainSpace is positive, but the cell count below
		// is decremented regardless.
		if(curTrainQueue.CurTrainSpace > 0) {
			int cost = 0;
			if(isSave == false) {
				cost = ReturnElixirs(GetPrice(mSoldierName, allSoliderLevels[(int)mSoldierName]));
				
				curTrainQueue.IsReturnElixirs = true;
				curTrainQueue.TotalGetElixirs += cost;
			}
				
			for(int i = 0; i < curTrainQueue.MTrainQueue.Count; i++) {
				if(curTrainQueue.MTrainQueue[i][0] == (byte)mSoldierName) {
					// Removes one soldier from the first group of that type; emptying the front
					// group also calls the queue's Reset.
					curTrainQueue.MTrainQueue[i].RemoveAt(0);
						
					if(curTrainQueue.MTrainQueue[i].Count == 0) {
						curTrainQueue.MTrainQueue[i].Clear();
						curTrainQueue.MTrainQueue.RemoveAt(i);
							
						if(i == 0) {
							curTrainQueue.Reset();
						}
						
						curTrainQueue.IsGenericSoldier = true;
					}
					break;
				}
			}
				
			// An emptied queue is reset and stops generating soldiers.
			if(curTrainQueue.MTrainQueue.Count == 0) {
				curTrainQueue.MTrainQueue.Clear();
				curTrainQueue.Reset();
				curTrainQueue.IsGenericSoldier = false;
			}
			
			curTrainQueue.SubmitData("changeTotalTrainTimeReq", "DeleteSoldierFromTrainQueue() delete!");
			
			RefreshShowData();
		}
		
		DeleteSoldierFromConstructionQueue(mSoldierName);
	}
	#endregion
	
	/// <summary>
	/// Returns the amount it adds, so callers can add it to TotalGetElixirs.
	/// </summary>
	int ReturnElixirs(int cost) {
		Map.StorageAdd(cost, ProductionType.Elixir);
		Map.RefreshMoney();
		return cost;
	}
	
	#region Construct queue operator.
	private void AddSoldierToConstructionQueue(AllSoldierNames mSoldierName) {
		if(DotaTutorial.self != null && Map.M_TutorialStep == TutorialStep.TrainSoldier) DotaTutorial.self.AddSolidersCount(1);
		
		// A new cell takes the slot after the last one, e.g. with two cells in use it gets
		// posIndex 2 and sits 200 units left of originPointTrans.
		index_trainTroops = curConstructionQueue.Count;
		
		// Add to exit queue count.
		for(int i = 0; i != curConstructionQueue.Count; i++) {
			if(mSoldierName.ToString() == curConstructionQueue[i].gameObject.name) {
				// Counts are stored as labels like "3x"; dropping the last character gives 3,
				// which is incremented and capped at the queue's CurTrainCount.
				int addCount = int.Parse(curConstructionQueue[i].label_Num.text.Substring(0, curConstructionQueue[i].label_Num.text.Length - 1));
				addCount++;
				addCount = addCount > curTrainQueue.CurTrainCount ? curTrainQueue.CurTrainCount : addCount;
				curConstructionQueue[i].label_Num.text = addCount.ToString() + "x";
				
				item_Soliders[(int)mSoldierName].label_Num.text = curConstructionQueue[i].label_Num.text;
				
				return;
			}
		}
		
		// Otherwise the first free pool cell is claimed; if none is free, the type gets no cell.
		for(int i = 0; i != construction_SoldierPools.Length; i++) {
			if(construction_SoldierPools[i].gameObject.name == defaultName) {
				construction_SoldierPools[i].transform.parent = this.tempParent;
				construction_SoldierPools[i].transform.localPosition = originPointTrans.localPosition + Vector3.left * cellDistance_trainTroops * index_trainTroops;
				construction_SoldierPools[i].gameObject.name = mSoldierName.ToString();
				construction_SoldierPools[i].label_Num.text = "1x";
				construction_SoldierPools[i].posIndex = index_trainTroops;
				construction_SoldierPools[i].icon.spriteName = "Icon_" + mSoldierName.ToString();
				
				item_Soliders[(int)mSoldierName].label_Num.text = "1x";
				
				construction_SoldierPools[i].button_delete.name = "Button_Delete_" + (int)mSoldierName;
				curConstructionQueue.Add(construction_SoldierPools[i]);
				break;
			}
		}
		
		// Only the first showCount cells are activated; later ones stay hidden until earlier cells
		// are removed.
		for(int i = 0; i != curConstructionQueue.Count && i < showCount; i++) {
			curConstructionQueue[i].gameObject.SetActiveRecursively(true);
		}
	}
	
	public void DeleteSoldierFromConstructionQueue(AllSoldierNames mSoldierName) {
		// delete from item_Soliders and delete from curConstructionQueue
		for(int i = 0; i != curConstructionQueue.Count; i++) {
			if(mSoldierName.ToString() == curConstructionQueue[i].gameObject.name) {
				
				// Parses and decrements the "3x" count the same way the add path does.
				int subCount = int.Parse(curConstructionQueue[i].label_Num.text.Substring(0, curConstructionQueue[i].label_Num.text.Length - 1));
				subCount--;
				curConstructionQueue[i].label_Num.text = subCount.ToString() + "x";
				
				item_Soliders[(int)mSoldierName].label_Num.text = curConstructionQueue[i].label_Num.text;
				
				// At zero the cell is released and its slot recorded for compaction, and a held
				// delete press stops; a partial decrement returns early without moving cells.
				if(subCount <= 0) {
					IsLongPressMessage = false;
					index_trainTroops = curConstructionQueue[i].posIndex;
					curConstructionQueue[i].transform.parent = this.originParent;
					curConstructionQueue[i].gameObject.SetActiveRecursively(false);
					
					curConstructionQueue[i].gameObject.name = defaultName;
					curConstructionQueue[i].label_Num.text = "0x";
					
					item_Soliders[(int)mSoldierName].label_Num.text = string.Empty;					
					
					curConstructionQueue[i].posIndex = 0;
					curConstructionQueue[i].button_delete.name = "Button_Delete_0";
					curConstructionQueue.RemoveAt(i);
					break;
				}
				
				return;
			}
		}
		
		// Cells right of the freed slot move one slot left, e.g. removing slot 1 turns slots 2 and
		// 3 into 1 and 2; free cells have posIndex 0 and never move. If no cell matched, the
		// previous index_trainTroops is used.
		for(int i = 0; i != construction_SoldierPools.Length; i++) {
			if(construction_SoldierPools[i].posIndex > index_trainTroops) {
				construction_SoldierPools[i].posIndex--;
				
				construction_SoldierPools[i].transform.localPosition = originPointTrans.localPosition + Vector3.left * cellDistance_trainTroops * construction_SoldierPools[i].posIndex;
			}
		}
		
		// Show chile anyway.
		for(int i = 0; i != curConstructionQueue.Count && i < showCount; i++) {
			curConstructionQueue[i].gameObject.SetActiveRecursively(true);
		}
		
		// Here, specail case.
		if(curConstructionQueue.Count == 0) {
			RefreshShowData();
		}
	}
	#endregion
	
	#region Calculations
	/// <summary>
	/// Sums the config train time of every queued soldier and swaps the front soldier's full time
	/// for the queue's LeftTime, e.g. times 20, 20, 30 with LeftTime 5 give 70 - 20 + 5 = 55;
	/// returns 0 with no queue or an empty one.
	/// </summary>
	private int CalculateTotalTime() {
		if(curTrainQueue != null && curTrainQueue.MTrainQueue.Count > 0) {
			int calculateTime =0 ;
			
			for(int i=0;i<curTrainQueue.MTrainQueue.Count;i++)
			{
				for(int j = 0;j<curTrainQueue.MTrainQueue[i].Count;j++)
				{
					calculateTime += int.Parse(Config.GetString(((AllSoldierNames)curTrainQueue.MTrainQueue[i][j]).ToString() + "_TrainTime"));
				}
			}
			//the first soldier train time is reduce.
			calculateTime = calculateTime - int.Parse(Config.GetString(((AllSoldierNames)curTrainQueue.MTrainQueue[0][0]).ToString() + "_TrainTime")) + curTrainQueue.LeftTime;
			
			return calculateTime;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Converts the remaining time to a gem price; zero time costs zero without calling the
	/// converter.
	/// </summary>
	private int CalculateTotalCost() {		
		int totalTime = CalculateTotalTime();
		if(totalTime == 0) {
			return 0; 
		}
		
		return WJ_Math.CalculateTimeConvertGemsCount(totalTime);
	}
	
	/// <summary>
	/// Refreshs the show data.
	/// </summary>
	public void RefreshShowData() {
		// Needs curTrainQueue set; shows space as "<used/max>", e.g. "<20/50>".
		label_TrainTotalSpace.text = "<" + curTrainQueue.CurTrainSpace + "/" + curTrainQueue.MaxTrainSpace + ">";		
		label_GoldPrice.text = CalculateTotalCost().ToString();
		
		label_TotalTime.text = WJ_Math.FormatTime(CalculateTotalTime());
	}
	
	/// <summary>
	/// Finishs the now.
	/// </summary>
	public void FinishNow() {
		if(curTrainQueue == null) { Debug.LogWarning("Line 550 ---< " + gameObject.name + " >--- | Warning : curTrainQueue == null !"); return; }
		
		// A stopped queue cannot be finished with gems.
		if(curTrainQueue.IsStop) {
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10478), Color.red);
			return;
		}
		
		int totalCost = CalculateTotalCost();
		if(totalCost == 0) { return; }
		
		if(totalCost > Map.TotalGems) {
			BroadcastText.self.ShowBroadCast(ChineseNotes.self.Notes12, Color.red);
			return;			
		}
		
		// Gems are deducted locally first; when not saving locally, a removeGemsReq with the
		// stored user name, password and amount is sent, and then the queue finishes.
		Map.TotalGems -= totalCost;
		Map.RefreshMoney();
		
		if(!Managers.self.IsSaveLocal) {
			keyList.Clear(); dataList.Clear(); typeList.Clear();
			keyList.Add("userName");
			dataList.Add(PlayerPrefs.GetString("CurUserName"));
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("password");
			dataList.Add(PlayerPrefs.GetString("CurPassword"));
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("gems");
			dataList.Add(totalCost.ToString());
			typeList.Add(SubmitDataType.INT_NUMBER);
			
			TrackingManager.self.GemsID = "Train soldiers finishNow!";
			TrackingManager.self.GemsCount = totalCost;
			Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "removeGemsReq");
		}
		
		curTrainQueue.FinishNow();
	}
	#endregion
}
