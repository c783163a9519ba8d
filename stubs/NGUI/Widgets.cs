// Stand-in for NGUI 2.x's widgets and containers (UIWidget, UISprite, UISlicedSprite, UIFilledSprite,
// UILabel, UITexture, UIPanel, UIRoot, UIGrid, UIDraggablePanel): they keep the state the game sets
// and reads, lay out and scale as NGUI does; nothing is drawn (no atlases, fonts or geometry).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of everything NGUI draws: colour and depth.</summary>
public abstract class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>Sizes the widget to its sprite's or text's pixels; there are no pixels here.</summary>
	public virtual void MakePixelPerfect () { }
}

/// <summary>A widget showing one sprite of an atlas, by name.</summary>
public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
}

/// <summary>A sprite drawn in nine slices.</summary>
public class UISlicedSprite : UISprite { }

/// <summary>A sprite drawn only up to fillAmount along its fillDirection.</summary>
public class UIFilledSprite : UISprite
{
	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	[SerializeField] FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] float mFillAmount = 1f;

	public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }

	/// <summary>How much is shown, 0 to 1.</summary>
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

/// <summary>A widget showing text.</summary>
public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	/// <summary>NGUI ignores a null text and keeps the one it has.</summary>
	public string text { get { return mText; } set { if (value != null) mText = value; } }

	/// <summary>The printed size in units of the font size (multiply by localScale for pixels). With no
	/// font here, every character is half a unit wide (a whole unit for wide CJK characters) and each
	/// line one unit high.</summary>
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			float width = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char c in line) w += c >= '\u2e80' ? 1f : 0.5f;
				width = Mathf.Max(width, w);
			}
			return new Vector2(width, lines.Length);
		}
	}
}

/// <summary>A widget showing a whole texture through its material.</summary>
public class UITexture : UIWidget
{
	[SerializeField] Material mMat;

	/// <summary>The material the texture is drawn with; one is made when none is set.</summary>
	public Material material { get { return mMat ?? (mMat = new Material()); } set { mMat = value; } }
}

/// <summary>Draws the widgets under it; clipRange is the clipped area (centre x, y and size z, w).</summary>
public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

/// <summary>The top of the UI: scales itself so that one unit is one pixel of a screen activeHeight high.</summary>
public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;

	public int activeHeight { get { return automatic ? Screen.height : manualHeight; } }

	void Update ()
	{
		float size = 2f / Mathf.Max(1, activeHeight);
		transform.localScale = new Vector3(size, size, size);
	}
}

/// <summary>Lays out its children in a grid of cells.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;

	void Start ()
	{
		mStarted = true;
		Reposition();
	}

	void Update ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Puts the children (the active ones when hideInactive) one cell apart, left to right and
	/// down (or top to bottom and right when Vertical), maxPerLine to a line (0: one line), in child
	/// order or by name when sorted. Before Start it waits for Start.</summary>
	public void Reposition ()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}

		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.active) list.Add(t);
		if (sorted) list.Sort(delegate (Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });

		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, z) :
				new Vector3(cellWidth * y, -cellHeight * x, z);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>A clipped panel whose content is dragged by moving the panel and its clip the other way.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	UIPanel mPanel;
	Vector3 mStartPos;
	bool mStarted = false;

	void Start ()
	{
		Init();
	}

	void Init ()
	{
		if (mStarted) return;
		mStarted = true;
		mPanel = GetComponent<UIPanel>();
		mStartPos = transform.localPosition;
	}

	/// <summary>Moves the content by relative, keeping the clipped area where it is on screen.</summary>
	void MoveRelative (Vector3 relative)
	{
		transform.localPosition += relative;
		if (mPanel == null) return;
		Vector4 cr = mPanel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		mPanel.clipRange = cr;
	}

	/// <summary>Scrolls back to the start: the content where it was before any drag.</summary>
	public void ResetPosition ()
	{
		Init();
		MoveRelative(mStartPos - transform.localPosition);
	}
}
