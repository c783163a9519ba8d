/*
 * Shows a wait panel with a countdown while the server reports the account as under attack, then
 * loads the attacked-message list and lets the loading screen continue. Checkout sends the status
 * request; SetResult takes the reported status and either arms two timers or ends the wait. While
 * the status is 1, Update re-sends Checkout every waitDuration seconds and ticks the countdown
 * once per second. When the status clears or the countdown hits zero, GetEmallInfo fetches the
 * messages, waits for Map.IsLoadEmallInfoFinish, hides the panel and sets
 * LoadingMenu.self.IsAsyncLoad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttackWait : MonoBehaviour {
	
	[HideInInspector]
	public static AttackWait self;
	
	public GameObject childPanel;
	public UILabel label_Time;
	
	private bool isShowWait = false;
	private bool isTime = false;
	private float curTime = 0.0f;
	private float duration = 1.0f;
	/// <summary>
	/// Countdown in whole seconds, starting at 200 and lowered once per duration.
	/// </summary>
	private int timeNum = 200;

	private bool isTime_Wait = false;
	private float curTime_Wait = 0.0f;
	public float waitDuration = 10.0f;

	protected List<string> keyList = new List<string>();
	protected List<string> dataList = new List<string>();
	protected List<SubmitDataType> typeList = new List<SubmitDataType>();
	
	void Awake()
	{
		self = this;
	}

	void Update()
	{
		if (isTime)
		{
			curTime += Time.deltaTime;
			if (curTime >= duration)
			{
				// Subtracting instead of zeroing keeps the overshoot, e.g. curTime 1.03 becomes
				// 0.03, so slow frames do not stretch the countdown.
				curTime -= duration;
				timeNum --;
				if (timeNum <= 0)
				{
					// At zero both timers stop and the message list is fetched whatever the last
					// status was.
					timeNum = 0;
					isTime = false;
					curTime = 0.0f;
					
					isTime_Wait = false;
					StartCoroutine(GetEmallInfo());
				}
				label_Time.text = WJ_Math.FormatTime(timeNum);
			}
		}

		// Each SetResult(1) resets curTime_Wait, so Checkout repeats every waitDuration seconds
		// for as long as the status stays 1.
		if (isTime_Wait)
		{
			curTime_Wait += Time.deltaTime;
			if (curTime_Wait >= waitDuration)
			{
				isTime_Wait = false;
				curTime_Wait = curTime_Wait;
				Checkout();
			}
		}
	}

	/// <summary>
	/// The three lists are index-aligned: entry i of keyList, dataList and typeList describe the
	/// same field.
	/// </summary>
	public void Checkout()
	{
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);
		
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.STRING);
		
		
		Map.AccountConnection.SendMessageToSFX(keyList, dataList, typeList, "getAttackedStatusReq");
	}
	
	/// <summary>
	/// The panel is shown and the countdown started only on the first 1, guarded by isShowWait;
	/// later 1s only restart the poll timer.
	/// </summary>
	public void SetResult(int num)
	{
		if (num == 1)
		{
			if (!isShowWait)
			{
				isTime = true;
				curTime = 0.0f;
				
				childPanel.SetActiveRecursively(true);
			}
			isShowWait = true;
			
			isTime_Wait = true;
			curTime_Wait = 0.0f;
		}
		else
		{
			isTime_Wait = false;
			isTime = false;
			// After a game start the messages are fetched before loading continues; otherwise
			// loading resumes at once.
			if (Map.IsFromStartGame)
			{
				Map.IsFromStartGame = false;
				StartCoroutine(GetEmallInfo());
			}
			else
			{
				childPanel.SetActiveRecursively(false);
				//读取存储信息
				LoadingMenu.self.IsAsyncLoad = true;
			}
		}
	}
	
	IEnumerator ReCheckout()
	{
		yield return new WaitForSeconds(waitDuration);
		Checkout();
	}
	
	IEnumerator GetEmallInfo()
	{
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);
		
		keyList.Add("password");
		dataList.Add(PlayerPrefs.GetString("CurPassword"));
		typeList.Add(SubmitDataType.STRING);
		
		//防止前面协议未接受完成就收到了被攻击信息
		Map.IsLoadEmallInfoFinish = false;
		
		Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "getAttackedMessageListReq");
		
		// Polls once per frame until another part of the program sets the finish flag.
		while(!Map.IsLoadEmallInfoFinish)
		{
			yield return 1;
		}
		//隐藏wait
		childPanel.SetActiveRecursively(false);
		//读取存储信息
		LoadingMenu.self.IsAsyncLoad = true;
	}
}
