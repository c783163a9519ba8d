using UnityEngine;
using System.Collections;

/// <summary>
/// The cloud curtain drawn between scenes. It lives on from the scene that holds it
/// (DontDestroyOnLoad), so every scene finds it through self. CloseDoor draws the two halves together
/// and then loads the next scene behind them; OpenDoor draws them apart. Callers run both as their
/// own coroutines, so the part that must outlive the old scene runs on the curtain itself.
/// </summary>
public class CloudLoading : MonoBehaviour
{
	[HideInInspector]
	public static CloudLoading self;

	//云层（打开后隐藏）
	public GameObject root;
	//左右两片云：正向播放为合上，反向播放为打开
	public TweenPosition tweenPos_left;
	public TweenPosition tweenPos_right;

	public float duration = 1.0f;

	void Awake()
	{
		self = this;

		DontDestroyOnLoad(gameObject);

		tweenPos_left.duration = duration;
		tweenPos_right.duration = duration;
		root.SetActiveRecursively(false);
	}

	/// <summary>
	/// Closes the curtain, then loads nextScene. The Loading scene shows a door of its own in its
	/// place (LoadingMenu, with ShowLoading "No" as every caller sets it) and opens that one, so the
	/// curtain is put away as soon as that scene is in; any other scene opens it with OpenDoor.
	/// </summary>
	public IEnumerator CloseDoor(string nextScene)
	{
		root.SetActiveRecursively(true);

		// From open (the tween's start) to closed.
		tweenPos_left.Play(true);
		tweenPos_left.Reset();
		tweenPos_right.Play(true);
		tweenPos_right.Reset();

		// The tweens run in real time, as NGUI's do, so the wait does too.
		float endTime = Time.realtimeSinceStartup + duration;
		while (Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}

		StartCoroutine(LoadNextScene(nextScene));
	}

	IEnumerator LoadNextScene(string nextScene)
	{
		yield return Application.LoadLevelAsync(nextScene);

		if (LoadingMenu.self != null)
		{
			root.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Opens the curtain from where it stands and hides it once open.
	/// </summary>
	public IEnumerator OpenDoor()
	{
		root.SetActiveRecursively(true);

		tweenPos_left.Play(false);
		tweenPos_right.Play(false);

		float endTime = Time.realtimeSinceStartup + duration;
		while (Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}

		root.SetActiveRecursively(false);
	}
}
