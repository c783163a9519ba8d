/*
 * Builds and drives the in-battle row of troop and hero cards. Init takes pooled card objects and
 * lays them out by slot index. It marks each card as available or cooling and selects the first
 * available one. Update turns a tap into a selection through the card name "Soldier_<slot>", and
 * SetSoldiersCount lowers the selected card's count on each deployment. AllSoldiers,
 * curSoldiersCount, soldiersList and soldierLockState share that slot numbering, so Init must run
 * after soldiersList and soldiersCount are filled and before the other methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoldierPanel : MonoBehaviour
{
		/// <summary>
		/// Width-to-height ratio of the 960x640 reference layout.
		/// </summary>
		private const float DEFAULTSCREENRATE = 1.5f;
		public  static SoldierPanel self;
		public Transform soldiersParent;
		[HideInInspector]
		public List<HeroInfoEx> soldiersList;
		[HideInInspector]
		public List<int> soldiersCount;
		[HideInInspector]
		public List<int> curSoldiersCount;
		/// <summary>
		/// Local x of slot 0; Awake shifts it left on wider screens, and each later slot sits
		/// spaceX further right.
		/// </summary>
		private int originX = -400;
		private int originY;
		private int spaceX = 90;
		public Color lockColor;
		/// <summary>
		/// Slots at or past this index are tinted with lockColor, show no count and are rejected by
		/// tap selection.
		/// </summary>
		private int lockIndex = 12;
		public GameObject heroRecoverPanel;
		
		public UILabel label_Cost_HeroRecover;
		public UILabel label_Text_HeroRecover;
		
		public int TotalSoldiersNum {
				get;
				set;
		}
		
		public bool IsTutorialStopSelect {
				get;
				set;
		}

		private RaycastHit hitUI;

		/// <summary>
		/// Hits recorded at touch begin and touch end, compared by Managers.self.CheckoutUpMessage
		/// before a tap counts.
		/// </summary>
		private Managers.CheckObj lastObj_UI;
		private Managers.CheckObj curObj_UI;

		private List<Soldier_Item> AllSoldiers;
		private int checkIndex;
		private int tempCheckIndex;
		private string tempName;
		private int tempCount;
		/// <summary>
		/// Per slot, true when the card may be selected; recovering heroes start false until
		/// SetSoldierState changes them.
		/// </summary>
		private Dictionary<int,bool> soldierLockState;

		/// <summary>
		/// Cleared by the first available card in Init and never set back here, so automatic
		/// selection happens only once for this component.
		/// </summary>
		private bool isFirst = true;

		private int needGems;
		/// <summary>
		/// Set by GetArrowPos; during the tutorial Attack step only this card accepts taps.
		/// </summary>
		private AllSoldierNames soldierName_Tutorial;
		private bool isContinue;
		
		void  Awake ()
		{
				self = this;
				AllSoldiers = new List<Soldier_Item> ();
				curSoldiersCount = new List<int> ();
				lastObj_UI = new Managers.CheckObj ();
				curObj_UI = new Managers.CheckObj ();
				soldiersList = new List<HeroInfoEx> ();
				soldiersCount = new List<int> ();
				soldierLockState = new Dictionary<int, bool> ();
				
				// Attention !!! 以屏幕宽度 960为标准
				// 当屏幕宽高比大于 1.5 480 时
				float r = Screen.width * 1f / Screen.height;
				float tempW;
				// Screens at or below the 1.5 ratio keep the default layout.
				if (r > DEFAULTSCREENRATE) {
						tempW = 640f;
						float pixelMaxWidth = tempW * r;
						// Attention !!! 960 为当前UI适配标准  固定值
						float detaW = ((pixelMaxWidth - 960f) / 2f);
						int deta = (int)detaW;
						// 英雄牌位置 左右 向屏幕边缘 发送偏移
						originX -= deta;
						// 移动后 引擎会丢失  对应的 裁剪区域 通过 Editor 窗口也不太容易看见
						// 这里需要 重新设置下 区域
						UIPanel panel = soldiersParent.GetComponent<UIPanel> ();
						panel.clipRange = new Vector4 (panel.clipRange.x, panel.clipRange.y, panel.clipRange.z + deta * 2, panel.clipRange.w);
				}
		}

		void  Update ()
		{
				// While the tutorial blocks selection, all taps are ignored.
				if (IsTutorialStopSelect)
						return;
				if (Input.touchCount > 0)
						if (Input.GetTouch (0).phase == TouchPhase.Began) {
								Ray rayUI = Camera.main.ScreenPointToRay (Input.GetTouch (0).position);
								// At touch start the hit is only recorded; the selection itself is
								// made on touch end.
								if (Physics.Raycast (rayUI, out hitUI, 100f)) {
										lastObj_UI.Obj = hitUI.collider.gameObject;
										lastObj_UI.position = hitUI.collider.transform.position;
								}
						}

				// 判断是否触控了某个物体 并记录
				if (Input.touchCount > 0)
						if (Input.GetTouch (0).phase == TouchPhase.Ended) {
								Ray rayUI = Camera.main.ScreenPointToRay (Input.GetTouch (0).position);
								if (Physics.Raycast (rayUI, out hitUI, 100f)) {
										curObj_UI.Obj = hitUI.collider.gameObject;
										curObj_UI.position = hitUI.collider.transform.position;
										if (Managers.self.CheckoutUpMessage (lastObj_UI, curObj_UI, .15f)) {
												tempName = hitUI.collider.name;
												if (tempName.Contains ("Soldier")) {
														// The text after the underscore is the slot index,
														// e.g. "Soldier_3" gives 3.
														tempCheckIndex = int.Parse (tempName.Substring (tempName.IndexOf ('_') + 1));
														if (tempCheckIndex < lockIndex) {
																// In the tutorial Attack step a tap counts only on
																// the card GetArrowPos pointed at, and only while
																// the tutorial allows selecting.
																if (DotaTutorial.self != null && Map.M_TutorialStep == TutorialStep.Attack) {
																		isContinue = soldiersList [tempCheckIndex].id == soldierName_Tutorial && !DotaTutorial.self.isStopSelectSoldier ? true : false;
																} else {
																		isContinue = soldierLockState [tempCheckIndex];
																}
																if (isContinue) {
																		checkIndex = tempCheckIndex;
																		// Every card is deselected first, so only the chosen
																		// one shows the yellow background.
																		for (int i = 0; i != AllSoldiers.Count; i++) {
																				AllSoldiers [i].CancelCheck ();
																		}

																		if (DotaTutorial.self != null && Map.M_TutorialStep == TutorialStep.Attack) {
																				DotaTutorial.self.IsStopSetSoldier = false;
																				DotaTutorial.self.isStopSelectSoldier = true;
																				DotaTutorial.self.SetSoldierFingerOperator ();
																		}
																		AllSoldiers [checkIndex].Check ();
																		// The chosen entry is published through
																		// Managers.self.mHeroInfoEx.
																		Managers.self.mHeroInfoEx = soldiersList [checkIndex];
																}
														}
												}
										}
								}
						}
		}
		
		public void  Init ()
		{
				TotalSoldiersNum = 0;

				// In replay mode nothing is counted and the total stays 0.
				if (Map.M_BattleMode != BattleMode.Replay) {
						for (int i = 0; i != soldiersCount.Count; i++) {
								// Example: slots with id 3 (count 5) and id 14 (count 1, no
								// recovery time) total 6 normally; Boss mode counts only ids 12
								// and up, giving 1.
								if (Map.M_LocalLevelWinMode == LocalLevelWinMode.Boss) {
										if ((byte)soldiersList [i].id < 12 || ((byte)soldiersList [i].id >= 12 && HeroRecover.self.RecoverTimeDic [soldiersList [i].id] > 0)) {
												continue;
										}
										TotalSoldiersNum += soldiersCount [i];
								} else {
										if ((byte)soldiersList [i].id >= 12 && HeroRecover.self.RecoverTimeDic [soldiersList [i].id] > 0) {
												continue;
										}
										TotalSoldiersNum += soldiersCount [i];
								}
						}
				}
				// 安全检查
				if (Idle_SoldierPools.self.soldierObjPools.Count < soldiersList.Count) {
						Debug.LogError ("Line 20 ---< " + gameObject.name + " >--- | Idle_SoldierPools.self.soldierObjPools.Count < soldiersList.Length !");
						return;
				}

				// HeroRecover is reset only outside the tutorial.
				if (Tutorial.self == null) {
						HeroRecover.self.Reset ();
				}
				
				for (int i = 0; i != soldiersList.Count; i++) {

						// 如果是Boss 与 宝箱类型 需要注意士兵顺位对应问题
						if (Map.M_BattleMode == BattleMode.Level && Map.M_LocalLevelWinMode == LocalLevelWinMode.Boss && (byte)soldiersList [i].id <= 6) {
								// Hidden entries still take a slot so list positions match soldiersList.
								curSoldiersCount.Add (soldiersCount [i]);
								AllSoldiers.Add (Idle_SoldierPools.self.soldierObjPools [i].GetComponent<Soldier_Item> ());
								continue;
						}
						// 将必要士兵挂载到 父对象 下
						GameObject obj = Idle_SoldierPools.self.soldierObjPools [i];
						obj.transform.parent = soldiersParent;
			
						obj.name = "Soldier_" + i;
						// Example: with the default originX, slot 2 lands at x = -400 + 90 * 2 =
						// -220.
						obj.transform.localPosition = new Vector3 (originX + spaceX * i, originY, -1);
						obj.SetActiveRecursively (true);
						Soldier_Item soldier = obj.GetComponent<Soldier_Item> ();
						soldier.mIcon.icon.spriteName = "Icon_" + soldiersList [i].id.ToString ();
						soldier.mIcon.icon.MakePixelPerfect ();
						soldier.M_SoldierNames = soldiersList [i].id;
						
						if (i >= lockIndex) {
								soldier.Locked (lockColor);
						}
			
						soldier.label_Count.text = i < lockIndex ? "x" + soldiersCount [i].ToString () : string.Empty;
						
						// Ids 12 and up that still have recovery time show the cool sprite and
						// start unselectable.
						if ((byte)soldiersList [i].id >= 12) {
								if (HeroRecover.self.RecoverTimeDic [soldiersList [i].id] > 0) {
										soldier.label_CoolTime.text = string.Empty;
										soldier.coolSprite.gameObject.active = true;
										soldierLockState.Add (i, false);
								} else {
										soldier.label_CoolTime.text = string.Empty;
										soldier.coolSprite.gameObject.active = false;
										soldierLockState.Add (i, true);
								}
						} else {
								soldier.label_CoolTime.text = string.Empty;
								soldier.coolSprite.gameObject.active = false;
								soldierLockState.Add (i, true);
						}
						curSoldiersCount.Add (soldiersCount [i]);
						// The first selectable card built becomes checkIndex and is highlighted;
						// every later card is deselected.
						if (soldierLockState [i] && isFirst) {
								checkIndex = i;
								isFirst = false;
								Managers.self.mHeroInfoEx = soldiersList [i];
								soldier.Check ();
						} else {
								soldier.CancelCheck ();
						}

						AllSoldiers.Add (soldier);
				}
		}
		
		public bool SetSoldiersCount ()
		{
				// 当前可用兵力
				tempCount = int.Parse (AllSoldiers [checkIndex].label_Count.text.Substring (1)) - 1;
				TotalSoldiersNum--;
				TotalSoldiersNum = TotalSoldiersNum < 0 ? 0 : TotalSoldiersNum;
				tempCount = tempCount < 0 ? 0 : tempCount;
				AllSoldiers [checkIndex].label_Count.text = "x" + tempCount;
				// 起始兵力
				curSoldiersCount [checkIndex]--;
				curSoldiersCount [checkIndex] = curSoldiersCount [checkIndex] < 0 ? 0 : curSoldiersCount [checkIndex];
				return tempCount == 0 ? true : false;
		}
		public void  SetSoldierState (int index, bool flag)
		{
				// This makes the slot selectable, hides its cool sprite and reports the hero's
				// cooldown as finished to HeroRecover.
				soldierLockState [index] = flag;
				AllSoldiers [index].coolSprite.gameObject.active = false;
				HeroRecover.self.SubmitCoolFinish (AllSoldiers [index].M_SoldierNames);
		}

		private void  ShowHeroRecoverPanel (int leftTime, AllSoldierNames soldierName)
		{
				heroRecoverPanel.SetActiveRecursively (true);
				// The remaining time is priced in gems by WJ_Math, and "<name>" in the localized
				// text becomes the hero name in green NGUI colour markup.
				needGems = WJ_Math.CalculateTimeConvertGemsCount (leftTime);
				label_Cost_HeroRecover.text = needGems.ToString ();
				string tempStr = LanguageSetting.GetLanguageText (TextID.UI10482);
				tempStr = tempStr.Replace ("<name>", "[00FF00]" + HeroRecover.self.GetCurSelectHeroName (soldierName) + "[-]");
				label_Text_HeroRecover.text = tempStr;	
		}
		private void  Button_BuyGems_HeroRecover ()
		{
		}
		private void  Button_Close_HeroRecover ()
		{
				heroRecoverPanel.SetActiveRecursively (false);
		}
		// 取消已被选择的 英雄
		public void  CancelSelect ()
		{
				// checkIndex and Managers.self.mHeroInfoEx keep their values; only the backgrounds
				// change.
				for (int i = 0; i != AllSoldiers.Count; i++) {
						AllSoldiers [i].CancelCheck ();
				}
		}
		// 英雄 索引
		public Vector3 GetArrowPos (AllSoldierNames mSoldierName)
		{
				// The name is stored for the tutorial check in Update, and the first matching
				// card's world position is returned, or Vector3.zero when none matches.
				soldierName_Tutorial = mSoldierName;
				for (int i = 0; i < AllSoldiers.Count; i++) {
						if (mSoldierName == AllSoldiers [i].M_SoldierNames) {
								return AllSoldiers [i].transform.position;
						}
				}
				return Vector3.zero;
		}
		
		// 战地助手相关操作 模拟 Lock操作
		public void  LockHeroIcon (string heroName)
		{
				// An out-of-range position is ignored. This only tints the card and leaves
				// soldierLockState unchanged, so tap selection is not affected.
				int pos = FightHeroManagers.GetSkillCardPosIndex (heroName);
				if (pos < 0 || pos >= AllSoldiers.Count)
						return;
				AllSoldiers [pos].Locked (lockColor);
		}
}
