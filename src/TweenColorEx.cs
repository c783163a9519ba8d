using UnityEngine;

/// <summary>
/// NGUI colour tween through three points: the first half of the tween goes from → mid, the second
/// half mid → to (a floating number or message that holds its colour, then fades out). Like NGUI's
/// TweenColor it colours the widget on its object or below, or else the renderer's material. As a
/// UITweener it plays through UIButtonTween, Play and Reset like NGUI's own tweens.
/// </summary>
public class TweenColorEx : UITweener
{
	public Color from = Color.white;
	public Color mid = Color.white;
	public Color to = Color.white;

	private UIWidget mWidget;
	private Material mMat;
	private bool isFound;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (!isFound)
		{
			isFound = true;
			mWidget = GetComponentInChildren<UIWidget>();
			if (mWidget == null && renderer != null)
			{
				mMat = renderer.material;
			}
		}
		Color color = factor < 0.5f
			? from * (1f - factor * 2f) + mid * (factor * 2f)
			: mid * (2f - factor * 2f) + to * (factor * 2f - 1f);
		if (mWidget != null)
		{
			mWidget.color = color;
		}
		else if (mMat != null)
		{
			mMat.color = color;
		}
	}
}
