// Stand-in for NGUI 2.x's tweens: UITweener and TweenPosition / TweenScale / TweenRotation / TweenColor,
// which move their value from `from` to `to` over `duration` in the frame loop, and
// UIButtonTween, which plays the tweens of its target; with the AnimationOrTween enums they use.
using UnityEngine;
using AnimationOrTween;

namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
	}

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay,
		IgnoreDisabledState,
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}

/// <summary>
/// Base of the tweens. While enabled it advances factor from 0 to 1 over duration seconds (after delay),
/// forward or in reverse, and hands the eased value to OnUpdate. A Once tween that reaches its end calls
/// onFinished, sends callWhenFinished to eventReceiver and disables itself; Loop starts again and
/// PingPong turns round.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished (UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>Runs on real time, so it moves even when Time.timeScale is 0.</summary>
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	/// <summary>UIButtonTween plays the tweens of its own group only.</summary>
	public int tweenGroup = 0;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	/// <summary>How far the tween has run, 0 to 1 (before easing).</summary>
	[System.NonSerialized] public float factor = 0f;

	bool mStarted = false;
	float mStartTime = 0f;
	bool mReverse = false;
	float mRealTime = 0f;

	public Direction direction { get { return mReverse ? Direction.Reverse : Direction.Forward; } }

	float amountPerDelta { get { return duration > 0f ? 1f / duration : 1000f; } }

	void OnEnable ()
	{
		mRealTime = Time.realtimeSinceStartup;
	}

	void Update ()
	{
		float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		float delta = ignoreTimeScale ? Mathf.Clamp(now - mRealTime, 0f, 1f) : Time.deltaTime;
		mRealTime = Time.realtimeSinceStartup;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = now + delay;
		}
		if (now < mStartTime) return;

		factor += (mReverse ? -amountPerDelta : amountPerDelta) * delta;

		if (style == Style.Loop)
		{
			if (factor > 1f) factor -= Mathf.Floor(factor);
			else if (factor < 0f) factor -= Mathf.Floor(factor);
		}
		else if (style == Style.PingPong)
		{
			if (factor > 1f)
			{
				factor = 1f - (factor - Mathf.Floor(factor));
				mReverse = !mReverse;
			}
			else if (factor < 0f)
			{
				factor = -factor;
				factor -= Mathf.Floor(factor);
				mReverse = !mReverse;
			}
		}

		if (style == Style.Once && ((factor >= 1f && !mReverse) || (factor <= 0f && mReverse)))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);

			if (onFinished != null) onFinished(this);

			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);

			// Stays on when a callback above reset it or turned it round.
			if ((factor == 1f && !mReverse) || (factor == 0f && mReverse)) enabled = false;
		}
		else Sample(factor, false);
	}

	/// <summary>Eases factor by method and hands it to OnUpdate.</summary>
	public void Sample (float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);

		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);
		}
		else if (method == Method.EaseInOut)
		{
			const float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
		}

		OnUpdate(val, isFinished);
	}

	/// <summary>Plays forward (from towards to) or in reverse, from where it is now.</summary>
	public void Play (bool forward)
	{
		mReverse = !forward;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction, with the delay to wait again.</summary>
	public void Reset ()
	{
		mStarted = false;
		factor = mReverse ? 1f : 0f;
		Sample(factor, false);
	}

	/// <summary>Plays back the way it came when it has moved, forward otherwise.</summary>
	public void Toggle ()
	{
		mReverse = factor > 0f ? !mReverse : false;
		enabled = true;
	}

	/// <summary>Sets the tweened value at factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate (float factor, bool isFinished);
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens the local rotation between two sets of Euler angles, along the shortest arc.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		transform.localRotation = Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}

	static Quaternion Slerp (Quaternion a, Quaternion b, float t)
	{
		float cos = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		if (cos < 0f)
		{
			cos = -cos;
			b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
		}
		float wa = 1f - t;
		float wb = t;
		if (cos < 0.9995f)
		{
			float angle = (float)System.Math.Acos(cos);
			float sin = Mathf.Sin(angle);
			wa = Mathf.Sin((1f - t) * angle) / sin;
			wb = Mathf.Sin(t * angle) / sin;
		}
		Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
		float len = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
		return new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len);
	}
}

/// <summary>Tweens the colour of the widget on the object (or under it), else of its renderer's
/// material or its light.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		Color c = Color.Lerp(from, to, factor);

		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		if (widgets.Length > 0) { widgets[0].color = c; return; }
		Renderer[] renderers = GetComponents<Renderer>();
		if (renderers.Length > 0) { renderers[0].material.color = c; return; }
		Light[] lights = GetComponents<Light>();
		if (lights.Length > 0) lights[0].color = c;
	}
}

/// <summary>
/// Plays the tweens of tweenTarget (its own object when none is set) that are in its tweenGroup, and
/// those of its children when includeChildren, on the event chosen by trigger or by a call to Play.
/// </summary>
public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren = false;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public UITweener.OnFinished onFinished;

	GameObject mTarget;
	UITweener[] mTweens;

	void Start ()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
	}

	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick) Play(true);
	}

	void OnHover (bool isOver)
	{
		if (enabled && (trigger == Trigger.OnHover || (trigger == Trigger.OnHoverTrue && isOver) || (trigger == Trigger.OnHoverFalse && !isOver))) Play(isOver);
	}

	void OnPress (bool isPressed)
	{
		if (enabled && (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed))) Play(isPressed);
	}

	void OnActivate (bool isActive)
	{
		if (enabled && (trigger == Trigger.OnActivate || (trigger == Trigger.OnActivateTrue && isActive) || (trigger == Trigger.OnActivateFalse && !isActive))) Play(isActive);
	}

	/// <summary>Deactivates the target once its tweens are done, when they ended in the direction
	/// disableWhenFinished names.</summary>
	void Update ()
	{
		if (disableWhenFinished == DisableCondition.DoNotDisable || mTweens == null) return;

		bool isFinished = true;
		bool properDirection = true;

		foreach (UITweener tw in mTweens)
		{
			if (tw == null || tw.tweenGroup != tweenGroup) continue;
			if (tw.enabled)
			{
				isFinished = false;
				break;
			}
			if ((int)tw.direction != (int)disableWhenFinished) properDirection = false;
		}

		if (isFinished)
		{
			if (properDirection) NGUITools.SetActive(mTarget, false);
			mTweens = null;
		}
	}

	/// <summary>Plays the target's tweens of this group forward or back (the other way when
	/// playDirection is Reverse, each its own way back when Toggle). An inactive target is left alone
	/// unless ifDisabledOnPlay is EnableThenPlay.</summary>
	public void Play (bool forward)
	{
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
		mTarget = go;

		if (!NGUITools.GetActive(go))
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			NGUITools.SetActive(go, true);
		}

		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();

		if (mTweens.Length == 0)
		{
			if (disableWhenFinished != DisableCondition.DoNotDisable) NGUITools.SetActive(go, false);
			return;
		}

		if (playDirection == Direction.Reverse) forward = !forward;

		foreach (UITweener tw in mTweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;

			if (playDirection == Direction.Toggle) tw.Toggle();
			else tw.Play(forward);

			if (resetOnPlay) tw.Reset();

			tw.onFinished = onFinished;

			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				tw.eventReceiver = eventReceiver;
				tw.callWhenFinished = callWhenFinished;
			}
		}
	}
}
