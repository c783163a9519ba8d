using UnityEngine;

/// <summary>
/// Keeps one child of this grid in the middle of the scrolling panel above it, as NGUI's
/// UICenterOnChild does: when it is shown or asked to (Recenter), the panel springs to the child
/// nearest its centre, or to targetTransform when one is given, along the axis the list scrolls.
/// onCenteredObjectChanged reports the centred child each time it centres one (null when there is
/// none), so a caller that sets it and then recentres hears of the child already in the middle.
/// </summary>
public class MyCenterOnChild : MonoBehaviour
{
	public delegate void OnCenteredObjectChanged(GameObject centeredObject);

	public OnCenteredObjectChanged onCenteredObjectChanged;

	//指定居中的子节点，用过一次后清空；为空时取离中心最近的子节点
	[HideInInspector]
	public Transform targetTransform;

	//沿x方向滚动（横向列表），否则沿y方向
	public bool horizontal = true;
	//回弹强度，越大越快
	public float springStrength = 8f;

	private UIPanel mPanel;
	private bool isSpring;
	private Vector3 mSpringTarget;

	void OnEnable()
	{
		Recenter(false);
	}

	/// <summary>
	/// Centres targetTransform, or else the child nearest the panel's centre, moving the panel at
	/// once when instant and springing there otherwise.
	/// </summary>
	public void Recenter(bool instant)
	{
		if (mPanel == null)
		{
			mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			if (mPanel == null)
			{
				return;
			}
		}

		// The panel's centre: the middle of its clipping area, in world space.
		Transform panelTrans = mPanel.transform;
		Vector4 clip = mPanel.clipRange;
		Vector3 center = panelTrans.TransformPoint(new Vector3(clip.x, clip.y, 0f));

		Transform closest = null;
		if (targetTransform != null && targetTransform.parent == transform)
		{
			closest = targetTransform;
		}
		else
		{
			float min = float.MaxValue;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.active)
				{
					continue;
				}
				float sqrDist = (child.position - center).sqrMagnitude;
				if (sqrDist < min)
				{
					min = sqrDist;
					closest = child;
				}
			}
		}
		targetTransform = null;

		if (closest != null)
		{
			// How far the child sits from the centre, in the panel's own space, along the scroll axis.
			Vector3 offset = panelTrans.InverseTransformPoint(closest.position) - panelTrans.InverseTransformPoint(center);
			offset = horizontal ? new Vector3(offset.x, 0f, 0f) : new Vector3(0f, offset.y, 0f);
			mSpringTarget = panelTrans.localPosition - offset;
			if (instant)
			{
				isSpring = false;
				MovePanel(mSpringTarget);
			}
			else
			{
				isSpring = true;
			}
		}

		if (onCenteredObjectChanged != null)
		{
			onCenteredObjectChanged(closest != null ? closest.gameObject : null);
		}
	}

	void Update()
	{
		if (!isSpring || mPanel == null)
		{
			return;
		}
		Vector3 current = mPanel.transform.localPosition;
		Vector3 next = Vector3.Lerp(current, mSpringTarget, Mathf.Clamp01(springStrength * Time.deltaTime));
		if ((next - mSpringTarget).sqrMagnitude < 0.0001f)
		{
			next = mSpringTarget;
			isSpring = false;
		}
		MovePanel(next);
	}

	/// <summary>
	/// Moves the panel and shifts its clipping area back by the same amount, so the view slides over
	/// the content.
	/// </summary>
	private void MovePanel(Vector3 localPosition)
	{
		Transform panelTrans = mPanel.transform;
		Vector3 moved = localPosition - panelTrans.localPosition;
		panelTrans.localPosition = localPosition;
		Vector4 clip = mPanel.clipRange;
		clip.x -= moved.x;
		clip.y -= moved.y;
		mPanel.clipRange = clip;
	}
}
