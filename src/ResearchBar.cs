/*
 * Handles a TimeBar's callbacks for the current research: ReduceTime passes the remaining time to
 * Map, and Finish unsubscribes both handlers before reporting completion.
 */
using UnityEngine;

public class ResearchBar : MonoBehaviour
{
    //时间条
    public TimeBar mTimeBar;

    public UISprite icon;

    public void Finish()
    {
        mTimeBar.MReduceTime -= ReduceTime;
        mTimeBar.Finish -= Finish;
        ResearchUI.ResearchFinish(Map.CurReserachSoldierId);
        Map.ResearchFinish();
    }

    public void ReduceTime(int leftTime)
    {
        Map.SetResearchTime(leftTime);
    }
}
