/*
 * Runs the same once-a-second countdown as TimeBar. Setting IsFilling, after TotalFillTime and
 * LeftFillTime are assigned, fixes the rate and the starting fraction. Update advances the fill,
 * lowers LeftFillTime, raises MReduceTime, and at zero raises Finish. Unlike TimeBar, it leaves
 * the GameObject active when the count ends, and both events still need subscribers.
 */
using UnityEngine;

public class TimeBar2 : MonoBehaviour {

    public enum Direction : byte {Forward = 0,Reverse = 1}
    public Transform barTransfrom;
    public UIFilledSprite timeBar;
    public UILabel label;
    public Direction direction;

    bool isFilling = false;

	public bool IsFilling 
    {
        get
        {
            return isFilling;
        }
        set
        {
            isFilling = value;
            if (isFilling && TotalFillTime != 0)
            {
                fillFactor = 1.0f / TotalFillTime;
                startFactor = (TotalFillTime - LeftFillTime) * 1.0f / TotalFillTime;
                label.text = WJ_Math.FormatTime(LeftFillTime);
            }
        }
    }

    public int TotalFillTime { get; set; }
    public int LeftFillTime { get; set; }

    float curTime = 0;
    float tempCurTime = 0;

	float fillFactor = 0;

    public delegate void DoSomething();
    public delegate void ReduceTime(int leftTime);

    public event DoSomething Finish;
    public event ReduceTime MReduceTime;
    float factor = 0;
    float startFactor = 0;
            
	void Update () 
    {
        if (isFilling)
        {
            curTime += fillFactor * Time.deltaTime;

            factor = Mathf.Clamp01(curTime + tempCurTime + startFactor);
            // Forward shows the elapsed fraction and Reverse shows the remainder, so at 0.25
            // elapsed Reverse shows 0.75.
            timeBar.fillAmount = (byte)direction == 0 ? factor : 1 - factor;
            if (curTime >= fillFactor)
            {
                tempCurTime += curTime;
                curTime -= fillFactor;

                LeftFillTime--;
                LeftFillTime = LeftFillTime <= 0 ? 0 : LeftFillTime;

                MReduceTime(LeftFillTime);

                label.text = WJ_Math.FormatTime(LeftFillTime);
                if (LeftFillTime == 0)
                {
                    isFilling = false;
                    curTime = 0;
					Finish();
	            }
	        }
        }
    }

	/// <summary>
	/// Clears the fill and the accumulated time but keeps isFilling, startFactor and LeftFillTime,
	/// so a running bar continues from its old starting fraction.
	/// </summary>
	public void Reset()
    {
        timeBar.fillAmount = 0;

        curTime = 0;
        tempCurTime = 0;
    }
}
