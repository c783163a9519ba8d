/*
 * Delays hiding a life bar. Setting IsHide restarts the timer and resets Target's colours, and
 * while the flag is set Update waits duration_Hide seconds, then clears the flag and calls
 * Target.Hide once.
 */
using UnityEngine;

public class HideLifeBarManagers : MonoBehaviour
{
    private bool isHide;

    public bool IsHide
    {
        get
        {
            return isHide;
        }
        set
        {
            isHide = value;
            curTime_Hide = 0;
            if (Target != null)
            {
                Target.Reset();
            }
        }
    }

    public Life Target {get;set;}

    private float curTime_Hide = 0;
    public float duration_Hide = 3;
	
	void Update ()
	{
        if(isHide)
        {
            curTime_Hide += Time.deltaTime;
            if(curTime_Hide >= duration_Hide)
            {
                isHide = false;

                curTime_Hide = 0;

                if (Target != null)
                {
                    Target.Hide();
                }
            }
        }
	}
}
