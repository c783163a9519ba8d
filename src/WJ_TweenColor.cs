using UnityEngine;

/// <summary>
/// Tweens the colour of the tk2dSprite on its object (a tk2dAnimatedSprite is one too) between from
/// and to.
/// Play(true) runs towards to and Play(false) back towards from, from wherever the tween stands;
/// IsPlaying starts a forward play when set and, when cleared, stops and puts the colour back to
/// from (a selected building's flash, with style PingPong). The collectable icons of the resource
/// buildings fade in and out with it.
/// </summary>
public class WJ_TweenColor : MonoBehaviour
{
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

	public float duration = 1f;
	public Method method;
	public Style style;

	public Color from = Color.white;
	public Color to = Color.white;

	private tk2dSprite mSprite;

	private float factor = 0f;
	private float realFactor = 0f;
	private float dirFactor = 1f;
	private bool isPlay = false;

	public bool IsPlaying
	{
		get { return isPlay; }
		set
		{
			if (value)
			{
				Play(true);
			}
			else
			{
				isPlay = false;
				factor = 0f;
				SetColor(from);
			}
		}
	}

	void Update()
	{
		if (!isPlay)
		{
			return;
		}

		factor += Time.deltaTime * (duration > 0f ? 1f / duration : 1000f) * dirFactor;

		switch (style)
		{
			case Style.Once:
				if (factor >= 1f || factor <= 0f)
				{
					factor = Mathf.Clamp01(factor);
					isPlay = false;
				}
				break;

			case Style.Loop:
				if (factor >= 1f)
				{
					factor -= Mathf.Floor(factor);
				}
				else if (factor < 0f)
				{
					factor += Mathf.Ceil(-factor);
				}
				break;

			case Style.PingPong:
				if (factor >= 1f)
				{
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
				realFactor = realFactor - Mathf.Sin(realFactor * pi2) / pi2;
				break;
		}

		SetColor(Color.Lerp(from, to, realFactor));
	}

	/// <summary>
	/// Plays forward (towards `to`) or back (towards `from`) from where the tween stands, so an icon
	/// that is already hidden stays hidden when hidden again.
	/// </summary>
	public void Play(bool forward)
	{
		dirFactor = forward ? 1f : -1f;
		isPlay = true;
	}

	private void SetColor(Color color)
	{
		// Found on first use, since Play may come before the object has ever been active.
		if (mSprite == null)
		{
			mSprite = gameObject.GetComponent<tk2dSprite>();
		}
		if (mSprite != null)
		{
			mSprite.color = color;
		}
	}
}
