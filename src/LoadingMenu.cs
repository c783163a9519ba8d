/*
 * Loading screen placed between scenes. Awake shows either the loading view or the door view,
 * based on the PlayerPrefs key ShowLoading, and decides whether to start loading at once;
 * otherwise Start asks AttackWait to check, and AttackWait later sets IsAsyncLoad. Once
 * asyncDuration has passed after that flag is set, LoadNextScene loads Map.NextScene additively
 * and starts a progress bar that climbs toward percentFactor. When Map.IsLoadFinish turns true,
 * OpenDoor fills the bar and plays the door tweens, and after duration seconds the root object is
 * destroyed. A coroutine shows a random note every three seconds, five times.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

public class LoadingMenu : MonoBehaviour 
{
	[HideInInspector]
	public static LoadingMenu self;
	
	#region RootObjets
	public GameObject root;
	
	public AudioListener mAudioListener;

	#endregion

	#region Progress
	public GameObject progressObj;
	
	public UIFilledSprite progressBar;
	#endregion

	#region Loading
	public GameObject loading;
	public UILabel loadingTips;
	#endregion
	
	#region Door
	public GameObject door;
	
	public GameObject WarningPanel;
	
	public UIButtonTween tween_left;
	public UIButtonTween tween_right;
	public TweenPosition tweenPos_left;
	public TweenPosition tweenPos_right;
	
	/// <summary>
	/// Also copied into both door tweens in Awake, so root is destroyed when the doors finish
	/// moving.
	/// </summary>
	public float duration = 1.0f;
	#endregion

	#region SearchBackground
	public Transform background_Search;
	public Transform center;
	#endregion

	#region notes
	public UILabel label_Notes;
	#endregion

	#region Progress
	public float asyncDuration = 0.2f;
	
	public UILabel label_Progress;
	/// <summary>
	/// Bar tick interval in seconds (0.05); factor_ShowLoading starts at the same value as the bar
	/// fill.
	/// </summary>
	private float duration_ShowLoading = 50 / 1000.0f;//加载时显示进度条duration
	private float curTime_ShowLoading = 0.0f;
	private float factor_ShowLoading = 50 / 1000.0f;
	private float percentFactor = 0.9f;
	private float baseFactor = 0.01f;

	private bool isOpenDoor = false;
	private float curTime_Door = 0.0f;

	private bool isAsyncLoad = false;
	private float curTime_Async = 0.0f;
	
	private bool isShowSearch = false;
	
	private bool isError = false;
	
	private bool isShowLoading = false;
	
	public bool IsAsyncLoad
	{
		get{
			return isAsyncLoad;
		}
		// Resetting the timer makes loading start asyncDuration seconds after the flag is set.
		set{
			isAsyncLoad = value;
			curTime_Async = 0;
		}
	}
	#endregion

	// Use this for initialization
	void Awake () 
	{
		self = this;
		
		tweenPos_left.duration = duration;
		tweenPos_right.duration = duration;

		if (PlayerPrefs.GetString("ShowLoading") == "Yes")
		{
			loading.SetActiveRecursively(true);
			door.SetActiveRecursively(false);
		}
		else
		{
			loading.SetActiveRecursively(false);
			door.SetActiveRecursively(true);
		}
			
		// Loading starts at once if SaveLocal is "Yes" or IsStartGame is not "Yes". IsStartGame is
		// cleared right after, so it counts for a single loading screen.
		isAsyncLoad = PlayerPrefs.GetString("SaveLocal") == "Yes" 
					|| PlayerPrefs.GetString("IsStartGame") != "Yes"; 
		PlayerPrefs.SetString("IsStartGame", string.Empty);
		
		// Random cap between 0.88 and 0.96; the bar stops there until the load finishes.
		percentFactor = UnityEngine.Random.Range(0.88f, 0.96f);
		
		baseFactor = Map.M_BattleMode == BattleMode.Binary ? 0.01f : UnityEngine.Random.Range(0.01f, 0.02f);
	}
	
	private void Start()
	{
		//--------------获取emallLevel信息
		if (!isAsyncLoad)
		{
			AttackWait.self.Checkout();
		}

		//--------------非进入主城界面
		if (Map.NextScene != "MainLogic" && Map.M_BattleMode == BattleMode.NetworkUser)
		{
			isShowSearch = true;
			background_Search.gameObject.active = true;
			
			if (MusicManagers.self != null)
			{
				MusicManagers.self.PlayFind();
			}
		}

		//------------random tips
		var index = UnityEngine.Random.Range(1, 24);
		var loadingTipsString = Config.GetString("LoadingTip_" + index);
		var loadingTipsJsonData = JsonMapper.ToObject<JsonData>(loadingTipsString);
		loadingTips.text = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese 
						 ? (string)loadingTipsJsonData["tip_ch"] 
						 : (string)loadingTipsJsonData["tip_en"];
		
		//note协程加载
		StartCoroutine("ShowNotesBy3Second");
	}
	
	// Update is called once per frame
	private void Update () 
	{
		//---------------------搜索
		if (isShowSearch)
		{
			background_Search.RotateAround(center.position, Vector3.forward, Time.deltaTime * 100);
			// RotateAround moves the background in a circle around center at 100 degrees per
			// second; resetting the rotation keeps it upright, so only its position orbits.
			background_Search.eulerAngles = Vector3.zero;
		}
		
		//-----------------开门
		if (isAsyncLoad)
		{
			curTime_Async += Time.deltaTime;
			if(curTime_Async > asyncDuration)
			{
				isAsyncLoad = false;
				curTime_Async = 0.0f;
				
				//异步显示进度条--------
				StartCoroutine(LoadNextScene());
			}
		}
		if(isOpenDoor)
		{
			curTime_Door += Time.deltaTime;
			if(curTime_Door >= duration)
			{
				Destroy(root);
			}
		}
		
		//------------------加载条
		if (isShowLoading)
		{
			curTime_ShowLoading += Time.deltaTime;
			if (curTime_ShowLoading >= duration_ShowLoading)
			{
				curTime_ShowLoading -= duration_ShowLoading;
				factor_ShowLoading += baseFactor;
				// With baseFactor 0.01 and a tick every 0.05 s, the bar gains 20% per second,
				// going from 0.05 to a 0.9 cap in about 4.25 s.
				factor_ShowLoading = factor_ShowLoading > percentFactor ? percentFactor : factor_ShowLoading;
			}
			
			progressBar.fillAmount = factor_ShowLoading;
			label_Progress.text = (progressBar.fillAmount * 100.0f).ToString("f0") + "%";
		}
		if (Map.IsLoadFinish && !isError)
		{
			// The flag is reset so OpenDoor starts once per finish signal.
			Map.IsLoadFinish = false;
			StartCoroutine(OpenDoor());
		}
	}
	
	#region Loading
	IEnumerator OpenDoor()
	{
		progressBar.fillAmount = 1.0f;
		label_Progress.text = "100%";
		isShowLoading = false;
		
		yield return new WaitForSeconds(0.3f);
		
		progressObj.SetActiveRecursively(false);
		
		tween_left.Play(true);
		tween_right.Play(true);
		
		isOpenDoor = true;
		
		curTime_Door = 0.0f;
		
		isShowSearch = false;
		background_Search.gameObject.active = false;
		
		label_Notes.text = string.Empty;
	}
	
	IEnumerator LoadNextScene()
	{
		//防止闪烁---显示进度条
		progressObj.SetActiveRecursively(true);
		yield return new WaitForSeconds(0.2f);
		
		isShowLoading = true;
		
		Application.LoadLevelAdditiveAsync(Map.NextScene);

		Destroy(mAudioListener);
		mAudioListener = null;
	}
	#endregion
	
	#region Notes

	private void ShowNotes()
	{
		int i = 0;
		int tIsLoading = 0;
		while (true)
		{
			// Draws random note indices 0..39 until it finds one whose JSON has tIsLoading equal
			// to 1.
			i = UnityEngine.Random.Range(0, 40);
			string parseNote = Config.GetString(((NotesEnum)i).ToString());
			JsonData j = JsonMapper.ToObject<JsonData>(parseNote);
			tIsLoading = (int)j["tIsLoading"];
			if (tIsLoading == 1)
			{
				// For Chinese the tChineseMessage field is shown and for English tMessage; any
				// other language leaves the label as it was.
				switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage))
				{
				case Language.Chinese:
					label_Notes.text = (string)j["tChineseMessage"];
					break;
				case Language.English:
					label_Notes.text = (string)j["tMessage"];
					break;
				}
				break;
			}
		}
	}
	IEnumerator ShowNotesBy3Second()
	{
		var i = 0;
		// Five notes, at 0, 3, 6, 9 and 12 seconds; the last one stays until OpenDoor clears the
		// label.
		while (i != 5)
		{
			ShowNotes();
			yield return new WaitForSeconds(3.0f);
			i++;
		}
	}
	#endregion
}
