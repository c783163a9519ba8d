// Stand-in for NGUI 2.x's controls (UIScrollBar, UISlider, UICheckbox, UIPopupList, UIImageButton,
// UIInput, UIButtonMessage): they keep their values and send their notifications as NGUI does, to an
// eventReceiver by SendMessage or to a delegate. Nothing is drawn; a click is the OnClick message.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A scroll bar: scrollValue 0 to 1; onChange is called when it changes.</summary>
public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange (UIScrollBar sb);

	public OnScrollBarChange onChange;

	[SerializeField] float mScroll = 0f;

	public float scrollValue
	{
		get
		{
			return mScroll;
		}
		set
		{
			float val = Mathf.Clamp01(value);

			if (mScroll != val)
			{
				mScroll = val;
				if (onChange != null) onChange(this);
			}
		}
	}
}

/// <summary>A slider: sliderValue 0 to 1. A change (and Start) sends functionName with the value to
/// eventReceiver.</summary>
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float rawValue = 1f;

	public float sliderValue { get { return rawValue; } set { Set(value, false); } }

	void Start ()
	{
		Set(rawValue, true);
	}

	void Set (float input, bool force)
	{
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		if (!force && val == rawValue) return;
		rawValue = val;

		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, val, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A checkbox: a click toggles isChecked, and a change sends functionName with the state to
/// eventReceiver (its own object when none is set). Before Start, isChecked sets the starting state.</summary>
public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked { get { return mStarted ? mChecked : startsChecked; } set { Set(value); } }

	void Start ()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick ()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set (bool state)
	{
		if (!mStarted)
		{
			startsChecked = state;
			return;
		}
		if (mChecked == state) return;
		mChecked = state;

		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A drop-down list of items; a change of selection shows on textLabel and sends functionName with it to
/// eventReceiver.</summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	/// <summary>The label that shows the selection.</summary>
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	[SerializeField] string mSelectedItem;

	public string selection
	{
		get
		{
			return mSelectedItem;
		}
		set
		{
			if (mSelectedItem != value)
			{
				mSelectedItem = value;
				if (textLabel != null) textLabel.text = value;

				if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
					eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

/// <summary>A button that shows its target sprite as normalSprite, hoverSprite or pressedSprite.</summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void OnEnable ()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
		Show(normalSprite);
	}

	void OnHover (bool isOver)
	{
		if (enabled) Show(isOver ? hoverSprite : normalSprite);
	}

	void OnPress (bool pressed)
	{
		if (enabled) Show(pressed ? pressedSprite : normalSprite);
	}

	void Show (string sprite)
	{
		if (target == null) return;
		target.spriteName = sprite;
		target.MakePixelPerfect();
	}
}

/// <summary>A text field: what is typed is its text, shown by its label (the UILabel under it when none
/// is set); an empty text shows the label's own starting text.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;

	string mText = "";
	string mDefaultText = "";
	bool mDoInit = true;

	void Init ()
	{
		mDoInit = false;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null) mDefaultText = label.text;
	}

	public string text
	{
		get
		{
			if (mDoInit) Init();
			return mText;
		}
		set
		{
			if (mDoInit) Init();
			mText = value ?? "";
			if (label != null) label.text = mText.Length == 0 ? mDefaultText : mText;
		}
	}
}

/// <summary>Sends functionName to target (its own object when none is set), passing its own object, on
/// the event chosen by trigger.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnHover (bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress (bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnDoubleClick ()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	void Send ()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;

		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
