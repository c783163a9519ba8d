/*
 * On start, sets a TweenScaleEx's from and to to this object's current scale and its mid to that
 * scale plus offset, a small pulse. It logs a warning and stops if the component is missing.
 */
using UnityEngine;

public class WJ_TweenManager : MonoBehaviour 
{
    public Vector3 offset = new Vector3(0.003f, 0.003f, 0.0f);
    private TweenScaleEx mTweenScaleEx;

	void Start () 
    {
        mTweenScaleEx = gameObject.GetComponent<TweenScaleEx>();
        if (mTweenScaleEx == null)
        {
            Debug.LogWarning("Line 15 ---< WJ_TweenManager.cs >--- | TweenScaleEx == null !");
            return;
        }
        mTweenScaleEx.from = gameObject.transform.localScale;
        mTweenScaleEx.mid = gameObject.transform.localScale + offset;
        mTweenScaleEx.to = gameObject.transform.localScale;	
	}	
}
