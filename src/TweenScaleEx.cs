using UnityEngine;

/// <summary>
/// NGUI scale tween through three points: the first half of the tween goes from → mid, the second
/// half mid → to (a pop: small, a little too big, settled). As a UITweener it plays through
/// UIButtonTween, Play and Reset like NGUI's own tweens.
/// </summary>
public class TweenScaleEx : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 mid = Vector3.one;
	public Vector3 to = Vector3.one;

	private Transform mTrans;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mTrans == null)
		{
			mTrans = transform;
		}
		mTrans.localScale = factor < 0.5f
			? from * (1f - factor * 2f) + mid * (factor * 2f)
			: mid * (2f - factor * 2f) + to * (factor * 2f - 1f);
	}
}
