using UnityEngine;

/// <summary>
/// NGUI local position tween through three points: the first half of the tween goes from → mid,
/// the second half mid → to (a button that rises past its place and settles back). As a UITweener
/// it plays through UIButtonTween, Play and Reset like NGUI's own tweens.
/// </summary>
public class TweenPositionEx : UITweener
{
	public Vector3 from;
	public Vector3 mid;
	public Vector3 to;

	private Transform mTrans;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mTrans == null)
		{
			mTrans = transform;
		}
		mTrans.localPosition = factor < 0.5f
			? from * (1f - factor * 2f) + mid * (factor * 2f)
			: mid * (2f - factor * 2f) + to * (factor * 2f - 1f);
	}
}
