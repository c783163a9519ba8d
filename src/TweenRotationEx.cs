using UnityEngine;

/// <summary>
/// NGUI local rotation tween through three sets of Euler angles: the first half of the tween goes
/// from → mid, the second half mid → to (a card turning over: its halfway point is where the shop
/// swaps the face, Idle_ShopPools.TweenDurationHalf). The angles themselves are blended, so a turn
/// of more than 180 degrees keeps its way round. As a UITweener it plays through UIButtonTween.
/// </summary>
public class TweenRotationEx : UITweener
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
		mTrans.localRotation = Quaternion.Euler(factor < 0.5f
			? from * (1f - factor * 2f) + mid * (factor * 2f)
			: mid * (2f - factor * 2f) + to * (factor * 2f - 1f));
	}
}
