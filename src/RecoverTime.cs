/*
 * Counts down a hero's recovery time once per second, showing it as formatted text and, when given
 * one, as a filled bar. HeroRecover takes these objects from the pool and calls one of the two
 * Init overloads with the seconds left from its recoverTimeDic. It later reads IsRecoverFinish,
 * LeftRecoverTime and HeroName, and calls Reset to end the wait at once. Update counts only while
 * Init has set isFilling.
 */
using UnityEngine;
using LitJson;

public class RecoverTime : MonoBehaviour 
{
	public UILabel label;

	private UIFilledSprite timeBar;

	private int maxLife;

	private int tempLife;

	private int totalRecoverTime;
	
	private bool isRecoverFinish;

	private bool isFilling;

	private float curTime;

	private float perRecoverLifeTime;

	private float duration = 1.0f;

	private int index;

	private string heroName_CH = string.Empty;
	
	private string heroName_EN = string.Empty;
	
	public bool IsRecoverFinish 
	{
		get 
		{
			return isRecoverFinish;
		}
	}
	
	public int LeftRecoverTime 
	{
		get 
		{
			return totalRecoverTime;
		}
	}

	public string LeftRecoverTimeStr 
	{
		get 
		{
			return WJ_Math.FormatTime(totalRecoverTime);
		}
	}

	public string HeroName
	{
		get 
		{
			return (Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese) ? heroName_CH : heroName_EN;
		}
	}

	private void Update()
	{
		if(isFilling)
		{
			curTime += Time.deltaTime;

			// Subtracting duration instead of zeroing keeps the leftover fraction, so ticks stay
			// one second apart on average. A long frame still yields only one tick.
			if(curTime >= duration)
			{
				curTime -= duration;

				// Finishing follows tempLife, not the seconds left. Example: spUpgradeTime 100 and
				// sHealth 50 give 2 seconds per life point. At 30 seconds left, tempLife is 15 and
				// the bar reads 1 - 15/50 = 0.7. At 1 second left, tempLife is 0, so the next tick
				// finishes.
				if(tempLife > 0)
				{
					totalRecoverTime --;
					totalRecoverTime = (totalRecoverTime < 0) ? 0 : totalRecoverTime;
					tempLife = (int) (totalRecoverTime / perRecoverLifeTime);
					label.text = WJ_Math.FormatTime(totalRecoverTime);

					if(timeBar != null)
					{
						timeBar.fillAmount = 1 - tempLife * 1f / maxLife;
					}
				}

				else
				{
					label.text = string.Empty;

					if(timeBar != null)
					{
						timeBar.fillAmount = 1;
					}

					else
					{
						// With no bar, this timer came from the label overload, so SoldierPanel is
						// told to set the state of slot index to true.
						SoldierPanel.self.SetSoldierState(index, true);
					}

					isFilling = false;
					isRecoverFinish = true;
					curTime = 0;
				}
			}
		}
	}

	public void Reset()
	{
		label.text = string.Empty;
		
		if(timeBar != null)
		{
			timeBar.fillAmount = 1;
		}
		
		isFilling = false;
		isRecoverFinish = true;
		curTime = 0;
	}

	/// <summary>
	/// 初始化 召回时间.
	/// </summary>
	/// <param name="mHeroName">英雄名.</param>
	/// <param name="timeBar">进度条.</param>
	/// <param name="leftRecoverTime">英雄左剩召回时间.</param>
	public void Init(AllSoldierNames mHeroName, int level, UIFilledSprite timeBar, int leftRecoverTime)
	{
		// With no time left, only the finished flag is set: no Config lookup runs, and the label
		// and bar are not touched.
		if(leftRecoverTime <= 0)
		{
			isRecoverFinish = true;
			return;
		}

		else
		{
			isRecoverFinish = false;
		}
			
		this.timeBar = timeBar;

		isFilling = true;
		curTime = 0;
		
		string tempStr = Config.GetString(mHeroName + "_" + level);
		
		JsonData mJsonData = JsonMapper.ToObject<JsonData>(tempStr);
		int totalLifeTime = (int)mJsonData["spUpgradeTime"];
		maxLife = (int)mJsonData["sHealth"];
		
		heroName_EN = (string)mJsonData["sName"];
		heroName_CH = (string)mJsonData["sChineseName"];

		// Seconds per life point, from the level's full recovery time spread over its health.
		perRecoverLifeTime = totalLifeTime * 1f / maxLife;

		totalRecoverTime = leftRecoverTime;

		label.text = WJ_Math.FormatTime(totalRecoverTime);

		tempLife = (int) (totalRecoverTime / perRecoverLifeTime);

		timeBar.fillAmount = 1 - tempLife * 1f / maxLife;
	}

	public void Init(AllSoldierNames mHeroName, int level, UILabel label, int leftRecoverTime, int index)
	{
		if(leftRecoverTime <= 0)
		{
			isRecoverFinish = true;
			return;
		}
		
		else
		{
			isRecoverFinish = false;
		}
		
		// A null bar is what makes Update notify SoldierPanel on finishing, instead of filling a
		// bar.
		this.timeBar = null;
		this.label = label;
		this.index = index;
		
		isFilling = true;
		curTime = 0;

		string tempStr = Config.GetString(mHeroName + "_" + level);
		
		JsonData mJsonData = JsonMapper.ToObject<JsonData>(tempStr);
		int totalLifeTime = (int)mJsonData["spUpgradeTime"];
		maxLife = (int)mJsonData["sHealth"];
		
		heroName_EN = (string)mJsonData["sName"];
		heroName_CH = (string)mJsonData["sChineseName"];
		
		perRecoverLifeTime = totalLifeTime * 1f / maxLife;
		
		totalRecoverTime = leftRecoverTime;
		
		label.text = WJ_Math.FormatTime(totalRecoverTime);
		
		tempLife = (int) (totalRecoverTime / perRecoverLifeTime);
	}
}
