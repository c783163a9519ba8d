/*
 * Runs a twelve-stage guided tutorial and resumes at the stage stored under the "TutorialStep"
 * player preference whenever Init is called. Each stage plays a scripted exchange between two
 * speakers, whose icon and dialog tweens are sequenced by two timers in Update. It then reveals
 * one highlighted button at a time, moves the pointer arrow onto it and toggles the dontTouch
 * overlay, calling the Managers, Shop, Battle and other singletons to perform the real action.
 * Stages that place or pick a building hand off through StepOperator and the public flags, and
 * SelectBuilding resumes them. CheckoutTheTutorialIsFinish asks the server whether the account
 * still needs the tutorial, then either resets local save data or destroys the tutorial root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using LitJson;


public class Tutorial : MonoBehaviour {
	
	/// <summary>
	/// Singleton handle assigned in Awake; each Awake overwrites it with the newest instance.
	/// </summary>
	[HideInInspector]
	public static Tutorial self;
	/// <summary>
	/// Kept across scene loads by Awake, destroyed when the tutorial completes or the server
	/// reports it is not needed, and set to null afterwards.
	/// </summary>
	public GameObject root;
	/// <summary>
	/// Overlay switched on and off by nearly every stage handler; Clear turns it off.
	/// </summary>
	public GameObject dontTouch;
	/// <summary>
	/// Pointer moved onto the next button to press; most placements offset it up and right of the
	/// target, for example +0.2 and +0.3 for shop items.
	/// </summary>
	public GameObject arrow;
	public GameObject dialog_Self;
	public UILabel label_Self;
	public UIButtonTween tween_Self;
	public UIButtonTween tween_Self_Icon;
	public UIButtonTween tween_Self_Dialog;
	/// <summary>
	/// When set, Update moves dialog_Self back to originPos_Self at the moment the back timer
	/// fires, instead of the dialog handler doing it at once.
	/// </summary>
	private bool isReset_Self=false;
	/// <summary>
	/// Captured in Awake so every new line can start from the same local position.
	/// </summary>
	private Vector3 originPos_Self;
	
	public GameObject dialog_Enemy;
	public UILabel label_Enemy;
	public UIButtonTween tween_Enemy;
	public UIButtonTween tween_Enemy_Icon;
	public UIButtonTween tween_Enemy_Dialog;
	private Vector3 originPos_Enemy;
	
	/// <summary>
	/// Seconds between playing a speaker's icon tween and playing its dialog tween.
	/// </summary>
	public float duration_Tween=0.5f;
	private bool isTime_Tween=false;
	private float curTime_Tween=0f;
	/// <summary>
	/// Seconds the outgoing dialog is given before the next speaker's icon is shown.
	/// </summary>
	public float duration_Tween_Back=0.5f;
	private bool isTime_Tween_Back=false;
	private float curTime_Tween_Back=0f;
	
	/// <summary>
	/// Tween Update plays next: a dialog handler sets it to a speaker's icon tween, and Update
	/// swaps it to the same speaker's dialog tween when the forward timer expires.
	/// </summary>
	private UIButtonTween tempTween;
	private UIButtonTween tempTween_Back;
	
	/// <summary>
	/// Cleared in this class only after a successful server check.
	/// </summary>
	public bool IsStopCheck{
		get;
		set;
	}
	
	/// <summary>
	/// Raised in Step1 and lowered by Clear; this class never reads it.
	/// </summary>
	public bool IsStopSetSoldier{
		get;
		set;
	}
	
	/// <summary>
	/// Lets finish handlers stop the forward timer; the back timer has no public setter.
	/// </summary>
	public bool IsTime_Tween{
		get{ return isTime_Tween;}
		set{ isTime_Tween=value; }
	}
	
	/// <summary>
	/// Per-stage progress counter. Each accepted call to a Btn_Dialog handler adds one, and its
	/// value picks the next line or action. Clear and the finish handlers reset it to 0.
	/// </summary>
	private int num_Step;
	public int Num_Step{
		get{ return num_Step;}
		set{ num_Step=value; }
	}
	
	/// <summary>
	/// Positions are recorded here, before any handler moves the dialogs, so later lines can
	/// restore them.
	/// </summary>
	void Awake(){
		self=this;
		DontDestroyOnLoad(root);
		originPos_Self=dialog_Self.transform.localPosition;
		originPos_Enemy=dialog_Enemy.transform.localPosition;
	}
	
	/// <summary>
	/// Runs the two-phase speaker animation. The back timer fires first: after duration_Tween_Back
	/// it hides the old dialog, re-enables the speaker's icon, plays it and starts the forward
	/// timer. After duration_Tween the forward branch switches to that speaker's dialog and plays
	/// it. With both durations at 0.5, a line requested at t=0 shows its icon at 0.5 s and its
	/// dialog at 1.0 s.
	/// </summary>
	void Update() {
		if(isTime_Tween){
			curTime_Tween+=Time.deltaTime;
			if(curTime_Tween>=duration_Tween){
				// Resetting to 0 lets the next cycle measure a fresh interval.
				curTime_Tween=0f;
				// Only the opposite speaker's dialog is hidden here, and the forward timer stops
				// once the dialog tween is chosen.
				if(tempTween==tween_Self_Icon){
					isTime_Tween=false;
					tempTween=tween_Self_Dialog;
					dialog_Enemy.SetActiveRecursively(false);
					dialog_Self.SetActiveRecursively(true);
				}else if(tempTween==tween_Enemy_Icon){
					isTime_Tween=false;
					tempTween=tween_Enemy_Dialog;
					dialog_Self.SetActiveRecursively(false);
					dialog_Enemy.SetActiveRecursively(true);
				}
				tempTween.Play(true);
			}
		}
		
		if(isTime_Tween_Back){
			curTime_Tween_Back+=Time.deltaTime;
			if(curTime_Tween_Back>=duration_Tween_Back){
				isTime_Tween_Back=false;
				isTime_Tween=true;
				curTime_Tween=0f;
				// Applies the self dialog position reset that stages setting isReset_Self deferred
				// to this point.
				if(isReset_Self){
					isReset_Self=false;
					dialog_Self.transform.localPosition=originPos_Self;
				}
				// Any tempTween other than the self icon is handled as the enemy side.
				if(tempTween==tween_Self_Icon){
					dialog_Self.SetActiveRecursively(false);
					tween_Self_Icon.gameObject.SetActiveRecursively(true);
				}else{
					dialog_Enemy.SetActiveRecursively(false);
					tween_Enemy_Icon.gameObject.SetActiveRecursively(true);
				}
				tempTween.Play(true);
			}
		}
	}
	
	/// <summary>
	/// Dispatches on the saved stage number: 0 runs Step1, and so on up to 11 for Step12.
	/// PlayerPrefs.GetInt returns 0 when the key is absent, so a fresh install starts at Step1. Any
	/// other value does nothing, including the 12 written when the tutorial completes.
	/// </summary>
	public void Init(){
		step=PlayerPrefs.GetInt("TutorialStep");
		
		switch(step){
		case 0:
			Step1();
			break;
		case 1:
			Step2();
			break;
		case 2:
			Step3();
			break;
		case 3:
			Step4();
			break;
		case 4:
			Step5();
			break;
		case 5:
			Step6();
			break;
		case 6:
			Step7();;
			break;
		case 7:
			Step8();
			break;
		case 8:
			Step9();
			break;
		case 9:
			Step10();
			break;
		case 10:
			Step11();
			break;
		case 11:
			Step12();
			break;
		}
	}
	
	#region Step manager
	
	/// <summary>
	/// Resets the shared flags that stages use to hand off to building placement. Step1 and Step2
	/// run without it.
	/// </summary>
	private void Clear(){
		IsStopSetSoldier=false;
		IsTime_Tween=false;
		Num_Step=0;
		IsShowBuildingArrow=false;
		isReset_Self=false;
		IsCloseCancelButton=false;
		IsNeedSelectBuilding=false;
		CurBuildingName=AllBuildingName.Null;
		StepOperator=String.Empty;
		dontTouch.active=false;
	}
	
	private void DestroyRoot(){
		Destroy(root);
		root=null;
	}
	private int step;
	/// <summary>
	/// Seeds the soldier panel with three entries of the same soldier type, with counts 1, 2 and
	/// 10. soldiersList and soldiersCount are filled side by side, so each index pairs a soldier
	/// with its count.
	/// </summary>
	private void Step1(){
		HeroInfoEx tempInfo;
		tempInfo=new HeroInfoEx();
		tempInfo.id=AllSoldierNames.Soldiers_101;
		SoldierPanel.self.soldiersList.Add(tempInfo);
		SoldierPanel.self.soldiersCount.Add(1);
		
		tempInfo=new HeroInfoEx();
		tempInfo.id=AllSoldierNames.Soldiers_101;
		SoldierPanel.self.soldiersList.Add(tempInfo);
		SoldierPanel.self.soldiersCount.Add(2);
		
		tempInfo=new HeroInfoEx();
		tempInfo.id=AllSoldierNames.Soldiers_101;
		SoldierPanel.self.soldiersList.Add(tempInfo);
		SoldierPanel.self.soldiersCount.Add(10);
		
		SoldierPanel.self.Init();
		SoldierPanel.self.IsTutorialStopSelect=true;
		
		// Without a Battle instance the stage stops here: the panel stays seeded and
		// selection-locked, and no dialog starts.
		if(Battle.self==null){
			Debug.LogWarning("Line 359 ---< "+gameObject.name+" >--- | Error : Battle.self == null !");
			return;
		}
		Battle.self.HideBtn_TutorialOperator();
		SoldierPanel.self.CancelSelect();
		IsStopSetSoldier=true;
		step1.active=true;
		Btn_Dialog_Step1();
	}
	private void Step2(){
		step2.active=true;
		Btn_Dialog_Step2();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step3(){
		Clear();
		step3.active=true;
		Btn_Dialog_Step3();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step4(){
		// Proceeds only when IsStep3 has been raised; otherwise it falls back to Step3. The flag
		// is consumed before the rest runs, so a later call needs it raised again.
		if(!IsStep3){
			Step3();
			return;
		}
		IsStep3=false;
		Clear();
		Battle.self.Tutorial_Step4();
		step3.active=false;
		step4.active=true;
		Btn_Dialog_Step4();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step5(){
		Clear();
		step3.active=false;
		step5.active=true;
		Btn_Dialog_Step5();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step6(){
		Clear();
		step6.active=true;
		Btn_Dialog_Step6();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step7(){
		Clear();
		step7.active=true;
		Btn_Dialog_Step7();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step8(){
		Clear();
		step8.active=true;
		Btn_Dialog_Step8();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step9(){
		Clear();
		step9.active=true;
		Btn_Dialog_Step9();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step10(){
		// After AttackLevel0_Step10 has set this flag, the stage skips its dialog and only starts
		// ShowFinger.
		if(isIgnore_Stop10){
			StartCoroutine(ShowFinger());
			return;
		}
		Clear();
		step10.active=true;
		Btn_Dialog_Step10();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step11(){
		Clear();
		step11.active=true;
		Btn_Dialog_Step11();
		Managers.self.IsStopBigmapOperator=true;
	}
	private void Step12(){
		Clear();
		step12.active=true;
		Btn_Dialog_Step12();
		Managers.self.IsStopBigmapOperator=true;
	}
	#endregion
	
	
	#region Step1
	public GameObject step1;
	public AllSoldierNames[] soldierNameList;
	
	public string[] dialog_Step1;
	/// <summary>
	/// Looked up through LanguageSetting. Btn_Dialog_Step1 reads indices 0 to 2, so at least three
	/// entries are needed.
	/// </summary>
	public TextID[] dialog_TextId1;
	[HideInInspector]
	public bool isStopSelectSoldier;
	/// <summary>
	/// Ignored while either tween timer runs, so num_Step advances only after an animation has
	/// finished. Counts 0 and 2 give self lines and count 1 gives an enemy line; each of these
	/// starts the back timer instead of showing the line directly. Count 3 or more dismisses the
	/// dialogs and starts soldier selection.
	/// </summary>
	private void Btn_Dialog_Step1(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step==0||num_Step==2){
			tween_Enemy.Play(true);
			
			isTime_Tween_Back=true;
			curTime_Tween_Back=0f;
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId1[num_Step]);
			dialog_Self.transform.localPosition=originPos_Self;
			tempTween=tween_Self_Icon;
		}else if(num_Step==1){
			tween_Self.Play(true);
			
			isTime_Tween_Back=true;
			curTime_Tween_Back=0f;
			label_Enemy.text=LanguageSetting.GetLanguageText(dialog_TextId1[num_Step]);
			dialog_Enemy.transform.localPosition=originPos_Enemy;
			tempTween=tween_Enemy_Icon;
		}
		if(num_Step>=3){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step1());
		}
		num_Step++;
	}
	
	/// <summary>
	/// Waits the back duration before hiding both dialogs. It then unlocks the soldier panel and
	/// points at the first name in soldierNameList, which moves index_Step1 to 1.
	/// </summary>
	private IEnumerator HideDialog_Step1(){
		step1.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		dialog_Enemy.SetActiveRecursively(false);
		SoldierPanel.self.IsTutorialStopSelect=false;
		SelectSoldier(soldierNameList[0]);
	}
	
	/// <summary>
	/// Invoke method while the finger complete the slide.
	/// </summary>
	public void Operator_Step1(){
		// Each completed slide points at the next name. With three names, HideDialog_Step1 takes
		// index 0 and two calls take 1 and 2. The next call finds the index past the end and
		// raises isStopSelectSoldier.
		if(index_Step1<=soldierNameList.Length-1){
			SelectSoldier(soldierNameList[index_Step1]);
		}else{
			isStopSelectSoldier=true;
		}
		Finger.self.IsPlay=false;
	}
	
	private int index_Step1;
	/// <summary>
	/// Clears isStopSelectSoldier and advances index_Step1, so calls must follow the order of
	/// soldierNameList.
	/// </summary>
	private void SelectSoldier(AllSoldierNames mSoldierName){
		arrow.transform.position=SoldierPanel.self.GetArrowPos(mSoldierName);
		arrow.SetActiveRecursively(true);
		index_Step1++;
		isStopSelectSoldier=false;
	}
	#endregion
	
	
	#region Step 2
	public GameObject step2;
	public GameObject heroBtn;
	public GameObject selectHeroBtn;
	public GameObject closeBtn;
	
	public GameObject finger_Slider;
	
	public string[] dialog_Step2;
	public TextID[] dialog_TextId2;
	/// <summary>
	/// Shows two self lines, at num_Step 0 and 1. At 2 or more it dismisses the dialog and shows
	/// the hero button. Before its timer starts, the second line re-activates dialog_Self and plays
	/// tween_Self, and isReset_Self hands the position reset to Update.
	/// </summary>
	private void Btn_Dialog_Step2(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<2){
			if(num_Step==1){
				dialog_Self.SetActiveRecursively(true);
				tween_Self.Play(true);
			}
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId2[num_Step]);
			tempTween=tween_Self_Icon;
		}
		if(num_Step>=2){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step2());
		}
		num_Step++;
	}
	
	private IEnumerator HideDialog_Step2(){
		step2.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		ShowHeroBtn();
	}
	
	/// <summary>
	/// Stage 2 walks through three button states. ShowHeroBtn highlights the hero button with the
	/// overlay on. SelectHero swaps to the select and close buttons with the slider finger and the
	/// overlay off. BuyHero hides them all and turns the overlay back on.
	/// </summary>
	private void ShowHeroBtn(){
		arrow.transform.position=MainMenu.self.GetArrowPos("HeroBtn");
		arrow.SetActiveRecursively(true);
		dontTouch.active=true;
		heroBtn.active=true;
	}
	
	private void SelectHero(){
		arrow.transform.position=MainMenu.self.GetArrowPos("SelectHeroBtn");
		dontTouch.active=false;
		heroBtn.active=false;
		selectHeroBtn.active=true;
		closeBtn.active=true;
		finger_Slider.SetActiveRecursively(true);
	}
	
	private void BuyHero(){
		HideArrow();
		dontTouch.active=true;
		selectHeroBtn.active=false;
		closeBtn.active=false;
		finger_Slider.SetActiveRecursively(false);
	}
	#endregion
	
	
	#region Step 3
	public GameObject step3;
	public GameObject shopBtn_Step3;
	public GameObject buyDefense_01_Btn;
	public GameObject finishNow_Step3;
	
	public string[] dialog_Step3;
	public TextID[] dialog_TextId3;
	private Shop tempShop;
	private void Btn_Dialog_Step3(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step==0){
			tween_Self.Play(true);
			
			isTime_Tween_Back=true;
			curTime_Tween_Back=0f;
			label_Enemy.text=LanguageSetting.GetLanguageText(dialog_TextId3[num_Step]);
			dialog_Enemy.transform.localPosition=originPos_Enemy;
			tempTween=tween_Enemy_Icon;
		}else if(num_Step==1){
			tween_Enemy.Play(true);
			
			isTime_Tween_Back=true;
			curTime_Tween_Back=0f;
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId3[num_Step]);
			dialog_Self.transform.localPosition=originPos_Self;
			tempTween=tween_Self_Icon;
		}else if(num_Step==3){
			tween_Enemy.Play(true);
			isTime_Tween_Back=true;
			curTime_Tween_Back=0f;
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId3[2]);
			dialog_Self.transform.localPosition=originPos_Self;
			tempTween=tween_Self_Icon;
		}
		if(num_Step==2){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step3());
		}
		num_Step++;
	}
	
	/// <summary>
	/// Keeps the overlay on and shows only this stage's shop button. After the back duration it
	/// points the arrow at the main menu shop.
	/// </summary>
	private IEnumerator HideDialog_Step3(){
		dontTouch.active=true;
		shopBtn_Step3.active=true;
		step3.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		arrow.transform.position=MainMenu.self.GetArrowPos("Shop");
		arrow.SetActiveRecursively(true);
	}
	
	private IEnumerator HideDialog_Step3_Ex(){
		dontTouch.active=true;
		step3.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Opens the shop in tutorial mode, filtered to the single Defense_01 entry. tempShop is kept
	/// so BuyDefense_01 can close the same shop.
	/// </summary>
	private void Button_Shop_Step3(){
		tempShop=Managers.self.Button_Shop();
		tempShop.IsTutorialMode=true;
		buyDefense_01_Btn.active=true;
		shopBtn_Step3.active=false;
		AllBuildingName[] names={AllBuildingName.Defense_01};
		tempShop.ShowSpecificalBuilding(names);
		arrow.transform.position=new Vector3(buyDefense_01_Btn.transform.position.x+0.2f, buyDefense_01_Btn.transform.position.y+0.3f, 0);
	}
	
	/// <summary>
	/// Sets up the placement hand-off. StepOperator "Step3" tells SelectBuilding which finish
	/// button to reveal, CurBuildingName names the building, and big-map operation is re-enabled so
	/// the player can place it.
	/// </summary>
	private void BuyDefense_01(){
		StepOperator="Step3";
		buyDefense_01_Btn.active=false;
		IsNeedSelectBuilding=true;
		Managers.self.IsStopBigmapOperator=false;
		HideArrow();
		IsShowBuildingArrow=true;
		IsCloseCancelButton=true;
		CurBuildingName=AllBuildingName.Defense_01;
		tempShop.Button_Close();
	}
	
	/// <summary>
	/// Completes the build through the check-building manager and resets num_Step and the forward
	/// timer. It then stores 4 and calls Init, which runs Step5 (case 4).
	/// </summary>
	private void FinishNow_Step3(){
		HideArrow();
		finishNow_Step3.active=false;
		tween_Self.Play(true);
		StartCoroutine(HideDialog_Step3_Ex());
		Managers.self.CheckBuildingManager.Button_FinishNow();
		Managers.self.CheckBuildingManager.IsCheck=false;
		Managers.self.CheckBuildingManager.MoveFinish();
		IsTime_Tween=false;
		Num_Step=0;
		PlayerPrefs.SetInt("TutorialStep", 4);
		step3.active=false;
		Init();
	}
	
	private IEnumerator LoadingShow(){
		yield return new WaitForSeconds(1f);
		StartCoroutine(CloudLoading.self.CloseDoor("Loading"));
	}
	#endregion
	
	
	#region Step 4
	public GameObject step4;
	public string[] dialog_Step4;
	public TextID[] dialog_TextId4;
	/// <summary>
	/// Shows one enemy line at num_Step 0; any later call dismisses it and starts HideDialog_Step4.
	/// </summary>
	private void Btn_Dialog_Step4(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step==0){
			isTime_Tween_Back=true;
			curTime_Tween_Back=0f;
			label_Enemy.text=LanguageSetting.GetLanguageText(dialog_TextId4[num_Step]);
			dialog_Enemy.transform.localPosition=originPos_Enemy;
			tempTween=tween_Enemy_Icon;
		}
		if(num_Step>=1){
			tween_Enemy.Play(true);
			StartCoroutine(HideDialog_Step4());
		}
		num_Step++;
	}
	
	/// <summary>
	/// Spawns the tutorial soldier after the back duration. It then waits one frame before reading
	/// Battle.self.TutorialSoldierTrans to aim the big-map camera at it.
	/// </summary>
	private IEnumerator HideDialog_Step4(){
		step4.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Enemy.SetActiveRecursively(false);
		Battle.self.GenericSoldierEx();
		yield return 1;
		Managers.self.Camera_BigMapFollow(Battle.self.TutorialSoldierTrans, 1000);
	}
	#endregion
	
	
	#region Step 5
	public GameObject step5;
	public GameObject shopBtn_Step5;
	public GameObject buyWorkerHouse_Btn;
	public string[] dialog_Step5;
	public TextID[] dialog_TextId5;
	/// <summary>
	/// Same two-line pattern as Btn_Dialog_Step2; the third call leads to the shop.
	/// </summary>
	private void Btn_Dialog_Step5(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<2){
			if(num_Step==1){
				dialog_Self.SetActiveRecursively(true);
				tween_Self.Play(true);
			}
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId5[num_Step]);
			tempTween=tween_Self_Icon;
		}
		if(num_Step>=2){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step5());
		}
		num_Step++;
	}
	
	private IEnumerator HideDialog_Step5(){
		dontTouch.active=true;
		step5.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		shopBtn_Step5.active=true;
		arrow.transform.position=MainMenu.self.GetArrowPos("Shop");
		arrow.SetActiveRecursively(true);
	}
	
	
	private void Button_Shop_Step5(){
		tempShop=Managers.self.Button_Shop();
		tempShop.IsTutorialMode=true;
		buyWorkerHouse_Btn.active=true;
		shopBtn_Step5.active=false;
		AllBuildingName[] names={AllBuildingName.WorkerHouse};
		tempShop.ShowSpecificalBuilding(names);
		arrow.transform.position=new Vector3(buyWorkerHouse_Btn.transform.position.x+0.2f, buyWorkerHouse_Btn.transform.position.y+0.3f, 0);
	}
	
	/// <summary>
	/// Hides the buy button, re-enables the big map, marks WorkerHouse as the building to place and
	/// closes the shop opened by Button_Shop_Step5.
	/// </summary>
	private void BuyWorkerHouse(){
		dontTouch.active=true;
		buyWorkerHouse_Btn.active=false;
		IsCloseCancelButton=true;
		Managers.self.IsStopBigmapOperator=false;
		HideArrow();
		IsShowBuildingArrow=true;
		CurBuildingName=AllBuildingName.WorkerHouse;
		tempShop.Button_Close();
	}
	#endregion
	
	#region Step 6
	public GameObject step6;
	public GameObject shopBtn_Step6;
	public GameObject buyResource_01;
	public GameObject finishNow_Step6;
	
	public string[] dialog_Step6;
	public TextID[] dialog_TextId6;
	private void Btn_Dialog_Step6(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<2){
			if(num_Step==1){
				dialog_Self.SetActiveRecursively(true);
				tween_Self.Play(true);
			}
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId6[num_Step]);
			tempTween=tween_Self_Icon;
		}
		if(num_Step>=2){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step6());
		}
		num_Step++;
	}
	
	private IEnumerator HideDialog_Step6(){
		dontTouch.active=true;
		step6.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		shopBtn_Step6.active=true;
		arrow.transform.position=MainMenu.self.GetArrowPos("Shop");
		arrow.SetActiveRecursively(true);
	}
	
	
	private void Button_Shop_Step6(){
		tempShop=Managers.self.Button_Shop();
		tempShop.IsTutorialMode=true;
		buyResource_01.active=true;
		shopBtn_Step6.active=false;
		AllBuildingName[] names={AllBuildingName.Resource_01};
		tempShop.ShowSpecificalBuilding(names);
		arrow.transform.position=new Vector3(buyResource_01.transform.position.x+0.2f, buyResource_01.transform.position.y+0.3f, 0);
	}
	
	/// <summary>
	/// Same hand-off as BuyDefense_01, with StepOperator "Step6"; SelectBuilding answers it by
	/// revealing finishNow_Step6.
	/// </summary>
	private void BuyResource_01(){
		StepOperator="Step6";
		dontTouch.active=true;
		buyResource_01.active=false;
		IsCloseCancelButton=true;
		IsNeedSelectBuilding=true;
		Managers.self.IsStopBigmapOperator=false;
		HideArrow();
		IsShowBuildingArrow=true;
		CurBuildingName=AllBuildingName.Resource_01;
		tempShop.Button_Close();
	}
	
	/// <summary>
	/// Stores 6, so Init moves on to Step7. The Step7 and Step8 finish handlers follow the same
	/// pattern, storing 7 and 8.
	/// </summary>
	private void FinishNow_Step6(){
		HideArrow();
		finishNow_Step6.active=false;
		Managers.self.CheckBuildingManager.Button_FinishNow();
		Managers.self.CheckBuildingManager.IsCheck=false;
		Managers.self.CheckBuildingManager.MoveFinish();
		IsTime_Tween=false;
		Num_Step=0;
		PlayerPrefs.SetInt("TutorialStep", 6);
		Init();
	}
	#endregion
	
	
	#region Step 7
	public GameObject step7;
	public GameObject shopBtn_Step7;
	public GameObject buyResource_03;
	public GameObject finishNow_Step7;
	
	public string[] dialog_Step7;
	public TextID[] dialog_TextId7;
	/// <summary>
	/// One self line at num_Step 0, then dismissal on any later call; the Step8, Step10 and Step11
	/// handlers have the same shape.
	/// </summary>
	private void Btn_Dialog_Step7(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<1){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId7[num_Step]);
			tempTween=tween_Self_Icon;
		}
		if(num_Step>=1){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step7());
		}
		num_Step++;
	}
	
	private IEnumerator HideDialog_Step7(){
		dontTouch.active=true;
		step7.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		shopBtn_Step7.active=true;
		arrow.transform.position=MainMenu.self.GetArrowPos("Shop");
		arrow.SetActiveRecursively(true);
	}
	
	
	private void Button_Shop_Step7(){
		tempShop=Managers.self.Button_Shop();
		tempShop.IsTutorialMode=true;
		buyResource_03.active=true;
		shopBtn_Step7.active=false;
		AllBuildingName[] names={AllBuildingName.Resource_03};
		tempShop.ShowSpecificalBuilding(names);
		arrow.transform.position=new Vector3(buyResource_03.transform.position.x+0.2f, buyResource_03.transform.position.y+0.3f, 0);
	}
	
	/// <summary>
	/// Hand-off with StepOperator "Step7", which makes SelectBuilding reveal finishNow_Step7.
	/// </summary>
	private void BuyResource_03(){
		StepOperator="Step7";
		dontTouch.active=true;
		buyResource_03.active=false;
		IsCloseCancelButton=true;
		IsNeedSelectBuilding=true;
		Managers.self.IsStopBigmapOperator=false;
		HideArrow();
		IsShowBuildingArrow=true;
		CurBuildingName=AllBuildingName.Resource_03;
		tempShop.Button_Close();
	}
	
	private void FinishNow_Step7(){
		HideArrow();
		finishNow_Step7.active=false;
		Managers.self.CheckBuildingManager.Button_FinishNow();
		Managers.self.CheckBuildingManager.IsCheck=false;
		Managers.self.CheckBuildingManager.MoveFinish();
		IsTime_Tween=false;
		Num_Step=0;
		PlayerPrefs.SetInt("TutorialStep", 7);
		Init();
	}
	#endregion
	
	
	#region Step 8
	public GameObject step8;
	public GameObject shopBtn_Step8;
	public GameObject buyResource_04;
	public GameObject finishNow_Step8;
	
	public string[] dialog_Step8;
	public TextID[] dialog_TextId8;
	private void Btn_Dialog_Step8(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<1){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId8[num_Step]);
			tempTween=tween_Self_Icon;
		}
		if(num_Step>=1){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step8());
		}
		num_Step++;
	}
	
	private IEnumerator HideDialog_Step8(){
		dontTouch.active=true;
		step8.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		shopBtn_Step8.active=true;
		arrow.transform.position=MainMenu.self.GetArrowPos("Shop");
		arrow.SetActiveRecursively(true);
	}
	
	
	private void Button_Shop_Step8(){
		tempShop=Managers.self.Button_Shop();
		tempShop.IsTutorialMode=true;
		buyResource_04.active=true;
		shopBtn_Step8.active=false;
		AllBuildingName[] names={AllBuildingName.Resource_04};
		tempShop.ShowSpecificalBuilding(names);
		arrow.transform.position=new Vector3(buyResource_04.transform.position.x+0.2f, buyResource_04.transform.position.y+0.3f, 0);
	}
	
	private void BuyResource_04(){
		StepOperator="Step8";
		dontTouch.active=true;
		buyResource_04.active=false;
		IsCloseCancelButton=true;
		IsNeedSelectBuilding=true;
		Managers.self.IsStopBigmapOperator=false;
		HideArrow();
		IsShowBuildingArrow=true;
		CurBuildingName=AllBuildingName.Resource_04;
		tempShop.Button_Close();
	}
	
	/// <summary>
	/// Stores 8, so Init runs Step9.
	/// </summary>
	private void FinishNow_Step8(){
		HideArrow();
		finishNow_Step8.active=false;
		Managers.self.CheckBuildingManager.Button_FinishNow();
		Managers.self.CheckBuildingManager.IsCheck=false;
		Managers.self.CheckBuildingManager.MoveFinish();
		IsTime_Tween=false;
		Num_Step=0;
		PlayerPrefs.SetInt("TutorialStep", 8);
		Init();
	}
	#endregion
	
	
	#region Step 9
	public GameObject step9;
	public GameObject shopBtn_Step9;
	public GameObject buyArmy_01;
	public GameObject finishNow_Step9;
	public GameObject trainSoliders_Step9;
	public GameObject buySoldiers_Step9;
	public GameObject finish_Step9;
	public GameObject close_Step9;
	public GameObject shouNum;
	public UILabel label_Count_Step9;
	
	public string[] dialog_Step9;
	public TextID[] dialog_TextId9;
	private void Btn_Dialog_Step9(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<1){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId9[num_Step]);
			tempTween=tween_Self_Icon;
		}else if(num_Step==1){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step9());
		}else if(num_Step==2){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId9[1]);
			tempTween=tween_Self_Icon;
		}else if(num_Step==3){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step9_Ex());
		}
		num_Step++;
	}
	
	private IEnumerator HideDialog_Step9(){
		dontTouch.active=true;
		step9.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		shopBtn_Step9.active=true;
		arrow.transform.position=MainMenu.self.GetArrowPos("Shop");
		arrow.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Switches StepOperator to "Step9_Ex", so the next SelectBuilding reveals the train button
	/// instead of a finish button. This routine waits before disabling the stage object, not after.
	/// </summary>
	private IEnumerator HideDialog_Step9_Ex(){
		yield return new WaitForSeconds(duration_Tween_Back);
		step9.active=false;
		dialog_Self.SetActiveRecursively(false);
		
		StepOperator="Step9_Ex";
		dontTouch.active=true;
		IsNeedSelectBuilding=true;
		IsShowBuildingArrow=true;
		CurBuildingName=AllBuildingName.Army_01;
		Managers.self.IsStopBigmapOperator=false;
	}
	
	
	private void Button_Shop_Step9(){
		tempShop=Managers.self.Button_Shop();
		tempShop.IsTutorialMode=true;
		buyArmy_01.active=true;
		shopBtn_Step9.active=false;
		AllBuildingName[] names={AllBuildingName.Army_01};
		tempShop.ShowSpecificalBuilding(names);
		arrow.transform.position=new Vector3(buyArmy_01.transform.position.x+0.2f, buyArmy_01.transform.position.y+0.3f, 0);
	}
	
	private void BuyArmy_01(){
		StepOperator="Step9";
		dontTouch.active=true;
		buyArmy_01.active=false;
		IsCloseCancelButton=true;
		IsNeedSelectBuilding=true;
		Managers.self.IsStopBigmapOperator=false;
		HideArrow();
		IsShowBuildingArrow=true;
		CurBuildingName=AllBuildingName.Army_01;
		tempShop.Button_Close();
	}
	
	/// <summary>
	/// Does not advance the stage. It reopens the step9 dialog for its second round, credits 600
	/// Elixir to storage and refreshes the money display.
	/// </summary>
	private void FinishNow_Step9(){
		HideArrow();
		finishNow_Step9.active=false;
		Managers.self.CheckBuildingManager.Button_FinishNow();
		Managers.self.CheckBuildingManager.IsCheck=false;
		Managers.self.CheckBuildingManager.MoveFinish();
		
		dontTouch.active=false;
		step9.active=true;
		Btn_Dialog_Step9();
		
		Map.StorageAdd(600, ProductionType.Elixir);
		Map.RefreshMoney();
	}
	
	/// <summary>
	/// Opens the train panel for the building held by the check-building manager. It then resets
	/// the tutorial soldier count to 0 and points at the buy-soldiers button.
	/// </summary>
	private void TrainSoldiers_Step9(){
		HideArrow();
		trainSoliders_Step9.active=false;
		ToolsManagers.self.ShowTrainTroopsPanel(Managers.self.CheckBuildingManager);
		dontTouch.active=false;
		finish_Step9.active=true;
		close_Step9.active=true;
		shouNum.SetActiveRecursively(true);
		soldiersCount=0;
		arrow.transform.position=new Vector3(buySoldiers_Step9.transform.position.x+0.2f, buySoldiers_Step9.transform.position.y+0.3f, 0);
		arrow.SetActiveRecursively(true);
		MainMenu.self.CloseUITouch();
	}
	
	private int soldiersCount;
	private bool isContinue;
	/// <summary>
	/// Shows progress against a target of 20. For example, four calls with 5 show 5/20, 10/20,
	/// 15/20 and 20/20. At 20 the counter is hidden, ItemManagers enters tutorial mode and the
	/// arrow moves to finish_Step9.
	/// </summary>
	public void AddSolidersCount(int count){
		soldiersCount+=count;
		label_Count_Step9.text=soldiersCount+"/20";
		if(soldiersCount>=20){
			ItemManagers.self.IsTutorialMode=true;
			shouNum.SetActiveRecursively(false);
			finish_Step9.active=false;
			arrow.transform.position=new Vector3(finish_Step9.transform.position.x+0.2f, finish_Step9.transform.position.y+0.3f, 0);
		}
	}
	
	/// <summary>
	/// Reaching zero or below is handled like closing the panel; the label is not refreshed here.
	/// </summary>
	public void DeleteSoldiersCount(int count){
		soldiersCount-=count;
		if(soldiersCount<=0){
			CloseTrainPanel();
		}
	}
	
	/// <summary>
	/// Sets isContinue, which is the only thing that lets Close_Step9 act, and points the arrow at
	/// the close button.
	/// </summary>
	public void CloseTrainPanel(){
		isContinue = true;
		finish_Step9.active=true;
		arrow.transform.position=new Vector3(close_Step9.transform.position.x+0.05f, close_Step9.transform.position.y+0.05f, 0);
	}
	
	/// <summary>
	/// Ignored until CloseTrainPanel has run. It closes the train panel, credits 1000 Gold and lets
	/// CloseButton finish the stage after a short delay.
	/// </summary>
	private void Close_Step9(){
		if(!isContinue){
			return;
		}
		close_Step9.active=false;
		ToolsManagers.self.CloseTrainPanel();
		HideArrow();
		StartCoroutine(CloseButton());
		
		Map.StorageAdd(1000, ProductionType.Gold);
		Map.RefreshMoney();
	}
	
	/// <summary>
	/// After 0.3 s it releases the main menu overlay and the selected building. It then stores 9
	/// and calls Init, which runs Step10.
	/// </summary>
	private IEnumerator CloseButton(){
		yield return new WaitForSeconds(0.3f);
		MainMenu.self.dontTouch_Tutorial.active=false;
		Managers.self.CheckBuildingManager.IsCheck=false;
		Managers.self.CheckBuildingManager.MoveFinish();
		PlayerPrefs.SetInt("TutorialStep", 9);
		Init();
	}
	#endregion
	
	
	#region Step 10
	public GameObject step10;
	public GameObject attack_Step10;
	public GameObject attackLevel0_Step10;
	public GameObject return_Step10;
	public UILabel label_Step10;
	public string[] dialog_Step10;
	public TextID[] dialog_TextId10;
	private void Btn_Dialog_Step10(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<1){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId10[num_Step]);
			tempTween=tween_Self_Icon;
		}else if(num_Step>=1){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step10());
		}
		num_Step++;
	}
	
	/// <summary>
	/// Leads to the main menu Attack button instead of the shop.
	/// </summary>
	private IEnumerator HideDialog_Step10(){
		dontTouch.active=true;
		step10.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		attack_Step10.active=true;
		arrow.transform.position=MainMenu.self.GetArrowPos("Attack");
		arrow.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Opens the attack menu, puts BattleMenu in tutorial mode and points at the level-0 entry.
	/// </summary>
	private void Attack_Step10(){
		Managers.self.Button_Attack();
		attack_Step10.active=false;
		attackLevel0_Step10.active=true;
		arrow.transform.position=new Vector3(attackLevel0_Step10.transform.position.x+0.1f, attackLevel0_Step10.transform.position.y+0.15f, 0);
		BattleMenu.self.IsTutorialMode=true;
	}
	
	/// <summary>
	/// Records level 0 in Level mode and sets isIgnore_Stop10 before loading the next scene. When
	/// Step10 is called again, it skips its dialog and shows the finger hint instead.
	/// </summary>
	private void AttackLevel0_Step10(){
		attackLevel0_Step10.active=false;
		HideArrow();
		PlayerPrefs.SetInt("CheckLevel", 0);
		PlayerPrefs.SetString("Mode", "Level");
		isIgnore_Stop10=true;
		Map.M_BattleMode=BattleMode.Level;
		BattleMenu.self.LoadNextScene();
	}
	
	private bool isIgnore_Stop10;
	/// <summary>
	/// After 0.6 s it starts the finger animation, shows label_Step10 and turns the overlay off.
	/// HideFinger reverses this and points at the return button.
	/// </summary>
	private IEnumerator ShowFinger(){
		yield return new WaitForSeconds(0.6f);
		Finger.self.IsPlay=true;
		label_Step10.gameObject.active=true;
		dontTouch.active=false;
	}
	
	public void HideFinger(){
		Finger.self.IsPlay=false;
		label_Step10.gameObject.active=false;
		dontTouch.active=true;
		return_Step10.active=true;
		arrow.transform.position=new Vector3(return_Step10.transform.position.x+0.1f, return_Step10.transform.position.y+0.15f, 0);
		arrow.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Stores 10 before ending the battle, so the next Init runs Step11; Init itself is not called
	/// here.
	/// </summary>
	private void Return_Step10(){
		HideArrow();
		return_Step10.active=false;
		PlayerPrefs.SetInt("TutorialStep", 10);
		Battle.self.Button_End();
	}
	#endregion
	
	
	#region Step 11
	public GameObject step11;
	public GameObject name_Step11;
	public UILabel label_Input;
	public UILabel label_Warning;
	public string[] dialog_Step11;
	public TextID[] dialog_TextId11;
	private void Btn_Dialog_Step11(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<1){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId11[num_Step]);
			tempTween=tween_Self_Icon;
		}else if(num_Step>=1){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step11());
		}
		num_Step++;
	}
	
	private IEnumerator HideDialog_Step11(){
		dontTouch.active=true;
		step11.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		name_Step11.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Accepts names of 2 to 10 characters exactly as read from the label. A one-letter name shows
	/// the warning and keeps the panel open. A nine-letter name is saved as PlayerName, the main
	/// menu is refreshed, 11 is stored and Init runs Step12.
	/// </summary>
	private void Button_Ok_Step11(){
		string inputName=label_Input.text;
		if(inputName.Length<2||inputName.Length>10){
			label_Warning.gameObject.active=true;
			return;
		}else{
			label_Warning.gameObject.active=false;
		}
		name_Step11.SetActiveRecursively(false);
		PlayerPrefs.SetString("PlayerName", inputName);
		MainMenu.self.RefreshPlayerName();
		PlayerPrefs.SetInt("TutorialStep", 11);
		Init();
	}
	#endregion
	
	
	#region Step 12
	public GameObject step12;
	public GameObject finishNow_step12;
	public GameObject upgrade_step12;
	public GameObject ok_step12;
	public string[] dialog_Step12;
	public TextID[] dialog_TextId12;
	private void Btn_Dialog_Step12(){
		if(isTime_Tween||isTime_Tween_Back){
			return;
		}
		if(num_Step<1){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId12[num_Step]);
			tempTween=tween_Self_Icon;
		}else if(num_Step==1){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step12());
		}else if(num_Step==2){
			isTime_Tween_Back=true;
			isReset_Self=true;
			curTime_Tween_Back=0f;
			
			label_Self.text=LanguageSetting.GetLanguageText(dialog_TextId12[1]);
			tempTween=tween_Self_Icon;
		}else if(num_Step>=3){
			tween_Self.Play(true);
			StartCoroutine(HideDialog_Step12_Ex());
		}
		num_Step++;
	}
	
	/// <summary>
	/// Prepares the hand-off with StepOperator "Step12" and CurBuildingName Town, so SelectBuilding
	/// reveals the upgrade button.
	/// </summary>
	private IEnumerator HideDialog_Step12(){
		dontTouch.active=true;
		step12.active=false;
		yield return new WaitForSeconds(duration_Tween_Back);
		dialog_Self.SetActiveRecursively(false);
		
		StepOperator="Step12";
		IsShowBuildingArrow=true;
		IsNeedSelectBuilding=true;
		Managers.self.IsStopBigmapOperator=false;
		CurBuildingName=AllBuildingName.Town;
	}
	
	/// <summary>
	/// Marks completion in the player prefs: it stores 12, which Init ignores, empties IsFirst and
	/// sets TutorialFinish to Yes. It then notifies Managers when present and destroys root after
	/// 0.3 s.
	/// </summary>
	private IEnumerator HideDialog_Step12_Ex(){
		yield return new WaitForSeconds(duration_Tween_Back);
		step12.active=false;
		dialog_Self.SetActiveRecursively(false);
		Managers.self.IsStopBigmapOperator=false;
		
		PlayerPrefs.SetInt("TutorialStep", 12);
		PlayerPrefs.SetString("IsFirst", string.Empty);
		PlayerPrefs.SetString("TutorialFinish", "Yes");
		if(Managers.self==null){
			Debug.LogWarning("Line 1477 ---< "+gameObject.name+" >--- | Error : Managers.self == null !");
		}else{
			Managers.self.TutorialFinish();
		}
		yield return new WaitForSeconds(0.3f);
		Destroy(root);
		root=null;
	}
	
	/// <summary>
	/// Targets the first entry of Map.TownList, so at least one town must exist.
	/// </summary>
	private void Upgrade_Step12(){
		ToolsManagers.self.CheckBuilding=Map.TownList[0];
		ToolsManagers.self.ShowUpgradePanel();
		upgrade_step12.active=false;
		ok_step12.active=true;
		arrow.transform.position=new Vector3(ok_step12.transform.position.x+0.15f, ok_step12.transform.position.y+0.2f, 0);
	}
	
	/// <summary>
	/// Starts the upgrade, then moves the arrow to the finish-now button.
	/// </summary>
	private void Ok_Step12(){
		ToolsManagers.self.Button_Upgrade();
		ok_step12.active=false;
		finishNow_step12.active=true;
		arrow.transform.position=new Vector3(finishNow_step12.transform.position.x+0.15f, finishNow_step12.transform.position.y+0.2f, 0);
	}
	
	/// <summary>
	/// Completes the upgrade and reopens the step12 dialog for its second round; num_Step is
	/// expected to be 2 here.
	/// </summary>
	private void FinishNow_Step12(){
		HideArrow();
		finishNow_step12.active=false;
		Managers.self.CheckBuildingManager.Button_FinishNow();
		Managers.self.CheckBuildingManager.IsCheck=false;
		Managers.self.CheckBuildingManager.MoveFinish();
		
		dontTouch.active=false;
		step12.active=true;
		Btn_Dialog_Step12();
	}
	#endregion
	
	/// <summary>
	/// Hide the arrow.
	/// </summary>
	public void HideArrow(){
		arrow.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Returns the arrow's transform so callers can reposition it.
	/// </summary>
	public Transform ArrowTrans{
		get{ return arrow.transform;}
	}
	
	public bool IsShowBuildingArrow{
		get;
		set;
	}
	
	public bool IsCloseCancelButton{
		get;
		set;
	}
	
	public bool IsNeedSelectBuilding{
		get;
		set;
	}
	
	#region Operator building
	public AllBuildingName CurBuildingName{
		get;
		set;
	}
	
	/// <summary>
	/// Checked and cleared by Step4; nothing in this class sets it to true.
	/// </summary>
	public bool IsStep3{
		get;
		set;
	}
	
	/// <summary>
	/// Names the stage waiting on a building selection. Clear empties it, and SelectBuilding
	/// compares it as an exact string.
	/// </summary>
	public string StepOperator{
		get;
		set;
	}
	
	/// <summary>
	/// Continues a stage once the player picks the building. It locks the big map, turns the
	/// overlay on, clears IsNeedSelectBuilding, reveals the button the stage expects and places the
	/// arrow 0.15 right of and 0.2 above it. For Step3 it also shows the third dialog line. When
	/// StepOperator matches no branch, no button is revealed and the arrow uses finishNow_Step3's
	/// position.
	/// </summary>
	public void SelectBuilding(){
		Managers.self.IsStopBigmapOperator=true;
		dontTouch.active=true;
		IsNeedSelectBuilding=false;
		Transform arrowTrans=finishNow_Step3.transform;
		if(StepOperator=="Step3"){
			Btn_Dialog_Step3();
			finishNow_Step3.active=true;
			arrowTrans=finishNow_Step3.transform;
		}else if(StepOperator=="Step6"){
			finishNow_Step6.active=true;
			arrowTrans=finishNow_Step6.transform;
		}else if(StepOperator=="Step7"){
			finishNow_Step7.active=true;
			arrowTrans=finishNow_Step7.transform;
		}else if(StepOperator=="Step8"){
			finishNow_Step8.active=true;
			arrowTrans=finishNow_Step8.transform;
		}else if(StepOperator=="Step9"){
			finishNow_Step9.active=true;
			arrowTrans=finishNow_Step9.transform;
		}else if(StepOperator=="Step9_Ex"){
			trainSoliders_Step9.active=true;
			arrowTrans=trainSoliders_Step9.transform;
		}else if(StepOperator=="Step12"){
			upgrade_step12.active=true;
			arrowTrans=upgrade_step12.transform;
		}
		
		arrow.transform.position=new Vector3(arrowTrans.position.x+0.15f, arrowTrans.position.y+0.2f, 0);
		arrow.SetActiveRecursively(true);
	}
	#endregion
	
	/// <summary>
	/// Parallel request lists: entry i of keyList, dataList and typeList together form one
	/// parameter, so entries must be added to all three at once.
	/// </summary>
	protected List<string> keyList=new List<string>();
	protected List<string> dataList=new List<string>();
	protected List<SubmitDataType> typeList=new List<SubmitDataType>();
	/// <summary>
	/// Asks the server for the account's arguments and checks once per frame until Map reports the
	/// load finished. If the requesting flag drops before that, the request counts as failed and
	/// the coroutine starts itself again. On success, freshman 1 means the tutorial must run:
	/// SetJson resets local data and StartGame is told to run it. Any other value marks the
	/// tutorial finished and destroys root.
	/// </summary>
	public IEnumerator CheckoutTheTutorialIsFinish(){

		// Cleared first because these lists are fields reused by every retry.
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();

		//userName
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);
		//password
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.STRING);

		keyList.Add("newFeature");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);
			
		// Both flags are set before sending, so the loop below cannot see a finished state left
		// over from an earlier request.
		Map.IsLoadUserArgumentInfoFinish=false;
		Map.IsUserArgumentRequesting=true;
		Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getUserArgumentReq");
		bool isContinue=true;
		while(!Map.IsLoadUserArgumentInfoFinish){
			if(!Map.IsUserArgumentRequesting){
				isContinue=false;
				break;
			}
			yield return 1;
		}
		if(isContinue){
			string tempUserArgument=Map.LogicConnection.UserArgument;
			JsonData jdArray=JsonMapper.ToObject<JsonData>(tempUserArgument);
			JsonData jdItem=jdArray["data"];
			
			// The response is read as a data array whose first item carries freshman, nickname and
			// level.
			int tutorialIsFinish=(int)(jdItem[0]["freshman"]);
			
			// With freshman 1 this stores SaveLocal Yes, TutorialFinish No and IsFirst Yes;
			// otherwise No, Yes and an empty string.
			PlayerPrefs.SetString("SaveLocal", tutorialIsFinish==1?"Yes":"No");
			PlayerPrefs.SetString("TutorialFinish", tutorialIsFinish==1?"No":"Yes");
			PlayerPrefs.SetString("IsFirst", tutorialIsFinish==1?"Yes":string.Empty);
			PlayerPrefs.SetString("PlayerName", (string)(jdItem[0]["nickname"]));
			PlayerPrefs.SetInt("UserLevel", (int)(jdItem[0]["level"]));
			if(tutorialIsFinish==1){
				SetJson();
			}
			if(StartGame.self!=null){
				StartGame.self.IsTutorial=tutorialIsFinish==1?true:false;
			}
			if(tutorialIsFinish!=1){
				Destroy(root);
				root=null;
			}
			IsStopCheck=false;
		}else{
			StartCoroutine(CheckoutTheTutorialIsFinish());
		}
	}
	
	/// <summary>
	/// Resets local progress for a new tutorial run: stage 0, 500 gems, level 1, hero keys removed
	/// and trophies set to zero. It then rewrites Map.txt from the text asset First and replaces
	/// TrainQueue.txt and Barracks.txt with empty files; File.CreateText overwrites existing files.
	/// </summary>
	private void SetJson(){
		PlayerPrefs.SetInt("TutorialStep", 0);
		PlayerPrefs.SetString("Refresh","Y");
		PlayerPrefs.SetInt("TotalGems", 500);
		PlayerPrefs.SetInt("CheckLevel", 0);
		PlayerPrefs.SetInt("UserLevel", 1);
		PlayerPrefs.DeleteKey("hero1");
		PlayerPrefs.DeleteKey("hero2");
		PlayerPrefs.DeleteKey("hero3");
		PlayerPrefs.DeleteKey("lock1");
		PlayerPrefs.DeleteKey("lock2");
		PlayerPrefs.DeleteKey("lock3");
		PlayerPrefs.DeleteKey("soul2");
		PlayerPrefs.DeleteKey("soul3");
		PlayerPrefs.DeleteKey("hero1level");
		PlayerPrefs.DeleteKey("hero2level");
		PlayerPrefs.DeleteKey("hero3level");
		Map.TotalTrophys=0;

		// iOS and Android players write under persistentDataPath; other platforms use the data
		// path.
		string path=Application.dataPath;
		if(Application.platform==RuntimePlatform.IPhonePlayer||Application.platform==RuntimePlatform.Android){
			path=Application.persistentDataPath;
		}
		System.IO.StreamWriter data=System.IO.File.CreateText(path+"/Map.txt");
		TextAsset textAss=Resources.Load("First") as TextAsset;
		data.Write(textAss.text);
		data.Close();
		Resources.UnloadAsset(textAss);
		textAss=null;
		
		System.IO.StreamWriter trainQueueData=System.IO.File.CreateText(path+"/TrainQueue.txt");
		trainQueueData.Close();
		System.IO.StreamWriter barracks=System.IO.File.CreateText(path+"/Barracks.txt");
		barracks.Close();
	}
}
