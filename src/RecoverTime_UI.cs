/*
 * Counts down a hero's recovery time once per second on a single label, like RecoverTime but with
 * no fill bar and no SoldierPanel notice. Init reads the hero's level data from Config to derive
 * seconds per life point. Update then ticks while isFilling is set, and marks the timer finished
 * once no whole life point is left.
 */
using UnityEngine;
using LitJson;

public class RecoverTime_UI : MonoBehaviour 
{
	private UILabel label;

	private int maxLife;

	private int tempLife;

	private int totalRecoverTime;

	private bool isRecoverFinish;
	
	private bool isFilling;
	
	private float curTime;
	
	private float perRecoverLifeTime;
	
	private float duration = 1.0f;
	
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
			
			if(curTime >= duration)
			{
				curTime -= duration;
				
				// Finishing depends on tempLife. With 3 seconds per life point, 2 seconds left
				// gives tempLife 0, so the next tick clears the label even though time remains.
				if(tempLife > 0)
				{
					totalRecoverTime --;
					totalRecoverTime = (totalRecoverTime < 0) ? 0 : totalRecoverTime;
					tempLife = (int) (totalRecoverTime / perRecoverLifeTime);
					label.text = WJ_Math.FormatTime(totalRecoverTime);
				}
				
				else
				{
					label.text = string.Empty;
					
					isFilling = false;
					isRecoverFinish = true;
					curTime = 0;
				}
			}
		}
	}

	public void Init(AllSoldierNames mHeroName, int level, int leftRecoverTime, UILabel label)
	{
		// Zero or negative time marks the timer finished at once and leaves the label unchanged.
		if(leftRecoverTime <= 0)
		{
			isRecoverFinish = true;
			return;
		}
		
		else
		{
			isRecoverFinish = false; 
		}
		
		this.label = label;
		
		isFilling = true;
		curTime = 0;
		
		string tempStr = Config.GetString(mHeroName + "_" + level);
		
		JsonData mJsonData = JsonMapper.ToObject<JsonData>(tempStr);
		int totalLifeTime = (int)mJsonData["spUpgradeTime"];
		maxLife = (int)mJsonData["sHealth"];
		
		heroName_EN = (string)mJsonData["sName"];
		heroName_CH = (string)mJsonData["sChineseName"];
		
		// Example: spUpgradeTime 120 over sHealth 40 gives 3 seconds per life point.
		perRecoverLifeTime = totalLifeTime * 1f / maxLife;
		
		totalRecoverTime = leftRecoverTime;

		Debug.Log("Line 111 ---< " + gameObject.name + " >--- | totalRecoverTime : " + totalRecoverTime + " | perRecoverLifeTime : " + perRecoverLifeTime);

		label.text = WJ_Math.FormatTime(totalRecoverTime);
		
		tempLife = (int) (totalRecoverTime / perRecoverLifeTime);
	}
}
