/*
 * Runs a timed UIFilledSprite fill that drains or grows over each cycle and can show a countdown
 * number on a UILabel. Every Play overload stores its options and calls ResetUIFilledSprite, which
 * restarts progress and counters and sets the fill rate. Update then advances curTime each frame
 * while IsFill is true. In Asynchronous mode each cycle lasts one second and the label counts
 * whole seconds down from the truncated duration; in Synchronous mode one cycle spans duration and
 * the label counts down splitAmount steps. A non-looping run clears IsFill, and HideLabel shows a
 * final zero and then hides the label.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour 
{
	public UIFilledSprite m_UIFilledSprite;
	/// <summary>
	/// Applied to the sprite in Awake; the three- and seven-argument Play overloads set the
	/// sprite's fill direction directly instead.
	/// </summary>
	public UIFilledSprite.FillDirection direction;
	public PlayDirection  m_PlayDirection;
	/// <summary>
	/// When set, Start calls Play with the inspector's loop value.
	/// </summary>
	public bool isPlay; 
	public bool loop; 
	public float duration = 1f;
	public int splitAmount = 30;
	private float fillTime;
	private float factor;
	//显示加载条
	public bool IsFill{get;set;}
	private float curTime;
	//输出数字标签
	public UILabel label_showTime;
	public bool isShowTime;
	public string text = string.Empty;
	public MyMethod myMethod;
	
	private int secondsCount;
	private int secondsAmount;
	private float timeFactor;
	
	private float curTime_showTime;
	private int showTimeFactor;
	private int showTimeCount;
	
	void Awake()
	{
		// Seconds per label step in synchronous mode, computed only here: a duration of 3 with 30
		// steps gives 0.1 s, so the label counts down from 30 every tenth of a second.
		fillTime = duration / splitAmount;
		// Progress per second, so curTime reaches 1 after duration seconds; ResetUIFilledSprite
		// recomputes it.
		timeFactor = 1f / duration;
		
		m_UIFilledSprite.fillDirection = direction;
		
		// Truncates, so a duration of 2.5 gives a 2-second countdown. The seven-argument Play
		// takes it again from its own duration.
		secondsCount = (int)duration;
	}
	// Use this for initialization
	void Start () 
	{
		// Keeps the device screen from dimming while this component is in use.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if(isPlay)
		{
			Play(loop);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(IsFill)
		{
			curTime += timeFactor * Time.deltaTime;
			factor = curTime;
			
			// Forward drains the fill from full to empty; Reverse grows it from empty to full.
			switch(m_PlayDirection)
			{
			case PlayDirection.Forward:
				m_UIFilledSprite.fillAmount = 1 - factor;
				break;
			case PlayDirection.Reverse:
				m_UIFilledSprite.fillAmount = factor;
				break;
			}
			
			if(curTime >= 0.999f)
			{
				// Subtracting rather than zeroing keeps this frame's overshoot, so successive
				// cycles do not drift.
				curTime -= 0.999f;
				if(myMethod == MyMethod.Asynchronous)
				{
					// Each asynchronous cycle removes one second: a count of 3 shows 2, then 1,
					// then 0 and stops, unless loop is set, in which case it goes back to 3.
					secondsAmount--;
					if(secondsAmount <= 0)
					{
						if(loop)
						{
							secondsAmount = secondsCount;
						}
						else
						{
							IsFill = false;
							StartCoroutine(HideLabel());
						}
						
					}
					label_showTime.text = secondsAmount.ToString() + text;
				}
				else if(myMethod == MyMethod.Synchronous && !loop)
				{
					// A synchronous non-looping run ends after a single cycle, while a looping one
					// keeps wrapping curTime.
					IsFill = false;
					StartCoroutine(HideLabel());
				}
			}
			//同步更新显示时间
			if(myMethod == MyMethod.Synchronous && isShowTime)
			{
				//当前时间大于之前计算出来的没格时间
				if(Time.time > curTime_showTime)
				{
					//再次计算下一格时间
					curTime_showTime = Time.time + fillTime;
					showTimeFactor--;
					if(++showTimeCount >= splitAmount)
					{
						// After splitAmount steps the count starts again at splitAmount, matching
						// one full cycle.
						showTimeCount = 0;
						showTimeFactor = splitAmount;
					}
					label_showTime.text = showTimeFactor.ToString() + text;
				}
			}
		}
	}
	public void Play(bool loop)
	{
		this.loop = loop;
		ResetUIFilledSprite();
	}
	public void Play(bool loop,UIFilledSprite.FillDirection direction,PlayDirection mPlayDirection)
	{
		this.loop = loop;
		m_UIFilledSprite.fillDirection = direction;
		m_PlayDirection = mPlayDirection;
		ResetUIFilledSprite();
	}
	public void Play(bool loop,UIFilledSprite.FillDirection direction,PlayDirection mPlayDirection,float duration,bool isShowTime,string text,MyMethod myMethod )
	{
		this.loop = loop;
		m_UIFilledSprite.fillDirection = direction;
		m_PlayDirection = mPlayDirection;
		this.duration = duration;
		secondsCount = (int)duration;
		this.isShowTime = isShowTime;
		this.text = text;
		this.myMethod = myMethod;
		ResetUIFilledSprite();
	}
	
	/// <summary>
	/// Shared by all Play overloads: restarts progress, counters and the label, then sets the fill
	/// rate for the current mode.
	/// </summary>
	private void ResetUIFilledSprite()
	{
		IsFill = true;
		factor = 1f;
		curTime = 0f;
		
		showTimeCount = 0;
		secondsAmount = secondsCount;
		showTimeFactor = splitAmount;
		curTime_showTime = Time.time + fillTime;
		
		if(isShowTime)
		{
			label_showTime.gameObject.active = true;
			switch(myMethod)
			{
			case MyMethod.Synchronous:
				label_showTime.text = splitAmount.ToString() + text;
				break;
			case MyMethod.Asynchronous:
		        label_showTime.text = secondsAmount.ToString() + text;
				break;
			}
			
		}
		else
		{
			label_showTime.gameObject.active = false;
		}
		
		//当前以复位，异步比较简单，只要1秒时间就可以了。
		if(myMethod == MyMethod.Asynchronous)
		{
			// Asynchronous mode always runs one-second cycles, overwriting duration; the seconds
			// count was already taken beforehand.
			duration = 1f;
		}
		
		timeFactor = 1f / duration;
		
	}
	
	/// <summary>
	/// Waits 0.1 s, shows a zero with the suffix text, then hides the label 0.2 s later.
	/// </summary>
	private IEnumerator HideLabel()
	{
		yield return new WaitForSeconds(0.1f);
		label_showTime.text = "0" + text;
		yield return new WaitForSeconds(0.2f);
		label_showTime.gameObject.active = false;
	}
}
