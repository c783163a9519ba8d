using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pops modal panels open and shut. OpenPanel shows a panel and grows it from small to its own
/// scale, out of the button that opened it when there is one; ClosePanel shrinks it away, puts its
/// scale and position back for the next opening, and then calls the panel's callback, which hides
/// the panel its own way (most deactivate it; FormHero moves off screen and stays active, since its
/// items find it by tag). Both run in real time, so they also play while the game is paused
/// (Time.timeScale 0).
/// </summary>
public class PopupEffect : MonoBehaviour
{
	[HideInInspector]
	public static PopupEffect self;

	public delegate void CloseCallBack();

	//弹出 / 收回时长
	public float openDuration = 0.25f;
	public float closeDuration = 0.15f;
	//弹出时的起始比例，中途略大于原大小，最后回到原大小
	public float beginFactor = 0.1f;
	public float midFactor = 1.1f;

	private class PanelState
	{
		public Vector3 scale;
		public Vector3 position;
		public int playId;
	}
	private Dictionary<GameObject, PanelState> panelStates = new Dictionary<GameObject, PanelState>();
	private int playCount;

	void Awake()
	{
		self = this;
	}

	/// <summary>
	/// Shows the panel and plays its opening; sender is the button it comes out of, or null.
	/// </summary>
	public void OpenPanel(GameObject panel, GameObject sender = null)
	{
		if (panel == null)
		{
			return;
		}
		panel.active = true;

		PanelState state = GetState(panel);
		state.playId = ++playCount;
		StartCoroutine(PlayOpen(panel, state, sender != null ? sender.transform.position : state.position));
	}

	/// <summary>
	/// Plays the closing of the panel and then calls callBack (which may be null).
	/// </summary>
	public void ClosePanel(GameObject panel, CloseCallBack callBack)
	{
		if (panel == null)
		{
			return;
		}
		PanelState state = GetState(panel);
		state.playId = ++playCount;
		if (!panel.active)
		{
			// Nothing to animate: it is hidden already.
			Restore(panel, state);
			if (callBack != null)
			{
				callBack();
			}
			return;
		}
		StartCoroutine(PlayClose(panel, state, callBack));
	}

	/// <summary>
	/// The panel's own scale and position, taken when it is first met or after it has closed, and
	/// kept while an opening or closing is under way.
	/// </summary>
	private PanelState GetState(GameObject panel)
	{
		PanelState state;
		if (!panelStates.TryGetValue(panel, out state))
		{
			state = new PanelState();
			panelStates.Add(panel, state);
			state.playId = -1;
		}
		if (state.playId < 0)
		{
			state.scale = panel.transform.localScale;
			state.position = panel.transform.position;
		}
		return state;
	}

	private void Restore(GameObject panel, PanelState state)
	{
		panel.transform.localScale = state.scale;
		panel.transform.position = state.position;
		state.playId = -1;
	}

	private IEnumerator PlayOpen(GameObject panel, PanelState state, Vector3 fromPos)
	{
		int playId = state.playId;
		float beginTime = Time.realtimeSinceStartup;
		float factor = 0f;
		while (factor < 1f)
		{
			// A later opening or closing of the same panel takes over, and a destroyed panel ends it.
			if (panel == null || state.playId != playId)
			{
				yield break;
			}
			factor = openDuration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - beginTime) / openDuration) : 1f;
			// First half: small to slightly larger; second half: back to its own size.
			float scaleFactor = factor < 0.5f
				? Mathf.Lerp(beginFactor, midFactor, factor * 2f)
				: Mathf.Lerp(midFactor, 1f, (factor - 0.5f) * 2f);
			panel.transform.localScale = state.scale * scaleFactor;
			panel.transform.position = Vector3.Lerp(fromPos, state.position, factor * 2f);
			if (factor < 1f)
			{
				yield return null;
			}
		}
		Restore(panel, state);
	}

	private IEnumerator PlayClose(GameObject panel, PanelState state, CloseCallBack callBack)
	{
		int playId = state.playId;
		Vector3 startScale = panel.transform.localScale;
		float beginTime = Time.realtimeSinceStartup;
		float factor = 0f;
		while (factor < 1f)
		{
			if (panel == null || state.playId != playId)
			{
				yield break;
			}
			factor = closeDuration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - beginTime) / closeDuration) : 1f;
			panel.transform.localScale = Vector3.Lerp(startScale, state.scale * beginFactor, factor);
			if (factor < 1f)
			{
				yield return null;
			}
		}
		Restore(panel, state);
		if (callBack != null)
		{
			callBack();
		}
	}
}
