/*
 * Animates scale from `from` through `mid` to `to` on the Transform, a tk2dAnimatedSprite or a
 * tk2dSprite, chosen by mScaleType. Play sets the rate from duration and, for the sprite types,
 * rebuilds the three scales as the sprite's current scale times the factor vectors. Update
 * advances a clamped 0–1 factor, eases it, and splits it at midPos into two linear segments. Style
 * decides whether the tween stops, restarts or reverses at the ends. Awake fetches only the
 * tk2dSprite, so the animated sprite must be given through SetTk2dAnimSprite before Play.
 */
using UnityEngine;

public class WJ_TweenScaleEx : MonoBehaviour 
{
	/// <summary>
	/// 2π, used by EaseInOut.
	/// </summary>
	private const float pi2 = 6.2831855f;

	public enum Method : byte
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style : byte
	{
		Once,
		Loop,
		PingPong,
	}

    public enum ScaleType : byte
    {
        Default,
        Tk2dAnimSprite,
        Tk2dSprite,
    }


	public float duration = 1f;
    /// <summary>
    /// Point on the eased 0–1 timeline where `mid` is reached. Awake replaces values of 0 or less
    /// with 0.5.
    /// </summary>
    public float midPos = 0.5f;
	public Method method;
	public Style style;
    public ScaleType mScaleType;
    public Vector3 fromFactor = Vector3.one;
    public Vector3 midFactor = Vector3.one;
    public Vector3 toFactor = Vector3.one;

	private Transform mTransform;
    private tk2dAnimatedSprite mAnimSprite;
    private tk2dSprite mSprite;

	public Vector3 from = Vector3.one;
	public Vector3 mid = Vector3.one;
	public Vector3 to = Vector3.one;


	private float factor = 0f;
	private float tempFactor = 0f;
	private float timeFactor = 0f;
    private bool IsPlay = false;
	private float realFactor = 0f;
    private Vector3 tempFrom = Vector3.zero, tempTo = Vector3.zero;
    /// <summary>
    /// +1 or −1. Only PingPong flips it.
    /// </summary>
    private float dirFactor = 1f;

	void Awake()
	{
		mTransform = transform;
        midPos = midPos > 0f ? midPos : 0.5f;

        mSprite = gameObject.GetComponent<tk2dSprite>();
	}

	void Update () 
	{	
		if (IsPlay)
        {
			// Clamp01 means an overshoot lands exactly on 1 or 0, which the Style cases below rely
			// on.
			factor += (Time.deltaTime * timeFactor * dirFactor);
			factor = Mathf.Clamp01(factor);

			realFactor = factor;

			switch (method) 
            {
			case Method.EaseIn:
				realFactor = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - realFactor));
				break;
			
			case Method.EaseOut:
				realFactor = Mathf.Sin(0.5f * Mathf.PI * realFactor);
				break;
			
			case Method.EaseInOut:
				// t − sin(2πt)/2π keeps 0, 0.5 and 1 fixed, with zero slope at both ends.
				realFactor = realFactor - Mathf.Sin(realFactor * pi2) / pi2;
				break;
			}


            tempFrom = realFactor < midPos ? from : mid;
            tempTo = realFactor < midPos ? mid : to;
            // Picks the segment and rescales the factor within it. Example: with midPos 0.5, 0.25
            // gives from→mid at 0.5, and 0.75 gives mid→to at 0.5.
            tempFactor = realFactor < midPos ? realFactor / midPos : (realFactor - midPos) / (1f - midPos);

            switch (mScaleType) 
            {
                case ScaleType.Default:
                    mTransform.localScale = tempFrom * (1f - tempFactor) +  tempTo * tempFactor;
                    break;

                case ScaleType.Tk2dAnimSprite:
                    mAnimSprite.scale = tempFrom * (1f - tempFactor) +  tempTo * tempFactor;
                    break;

                case ScaleType.Tk2dSprite:
                    mSprite.scale = tempFrom * (1f - tempFactor) +  tempTo * tempFactor;
                    break;
            }

			switch (style) 
            {
    			case Style.Once:
    				// Snaps exactly to `to` and stops playing.
    				if (factor >= 1f) 
                    {
    				    IsPlay = false;

                        switch (mScaleType) 
                        {
                            case ScaleType.Default:
                                mTransform.localScale = to;
                                break;

                            case ScaleType.Tk2dAnimSprite:
                                mAnimSprite.scale = to;
                                break;

                            case ScaleType.Tk2dSprite:
                                mSprite.scale = to;
                                break;
                        }
    				}
    				break;
    			
    			case Style.Loop:
    				if (factor >= 1f) 
                    {
    					// The clamped factor is exactly 1, so this sets it to 0 and the tween
    					// restarts.
    					factor -= Mathf.Floor(factor);
    				}
    				break;
    			
    			case Style.PingPong:
    				if (factor >= 1f) 
                    {
    					// At either end the factor stays at the bound and the direction flips.
    					factor = 1f - (factor - Mathf.Floor(factor));

    					dirFactor = -dirFactor;
    				}
    				else if (factor <= 0f) 
                    {
    					factor = -factor;
    					factor -= Mathf.Floor(factor);

    					dirFactor = -dirFactor;
    				}
    				break;
			}
		}
	}

    public void SetTk2dAnimSprite(tk2dAnimatedSprite sprite) 
    {
        mAnimSprite = sprite;
    }

	public void Play() 
    {
		dirFactor = 1f;
		// A duration of 0 or less is treated as 0.001 s, so the tween completes almost at once.
		timeFactor = duration > 0f ? 1f / duration : 1f / 0.001f;

        
        if (mScaleType == ScaleType.Tk2dAnimSprite) 
        {
            from = new Vector3(mAnimSprite.scale.x * fromFactor.x, mAnimSprite.scale.y * fromFactor.y, mAnimSprite.scale.z * fromFactor.z);
            mid = new Vector3(mAnimSprite.scale.x * midFactor.x, mAnimSprite.scale.y * midFactor.y, mAnimSprite.scale.z * midFactor.z);
            to = new Vector3(mAnimSprite.scale.x * toFactor.x, mAnimSprite.scale.y * toFactor.y, mAnimSprite.scale.z * toFactor.z);
        } 
        else if (mScaleType == ScaleType.Tk2dSprite) 
        {
            from = new Vector3(mSprite.scale.x * fromFactor.x, mSprite.scale.y * fromFactor.y, mSprite.scale.z * fromFactor.z);
            mid = new Vector3(mSprite.scale.x * midFactor.x, mSprite.scale.y * midFactor.y, mSprite.scale.z * midFactor.z);
            to = new Vector3(mSprite.scale.x * toFactor.x, mSprite.scale.y * toFactor.y, mSprite.scale.z * toFactor.z);
        }

        // Restarts from the beginning. Setting IsPlay lets Update run the tween.
        factor = 0f;
		IsPlay = true;
	}
}
