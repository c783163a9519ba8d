using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The flash where a unit is put down on the battle map (pool key "Layup"). Setting IsPlay plays it
/// from the start; after duration it goes back, inactive, into Map.HideObjPools["Layup"], where the
/// next placement takes it from.
/// </summary>
public class Layup : MonoBehaviour
{
	//效果播放时长
	public float duration = 0.5f;

	private bool isPlay;
	private float curTime;

	public bool IsPlay
	{
		get { return isPlay; }
		set
		{
			isPlay = value;
			curTime = 0f;
			if (isPlay)
			{
				tk2dAnimatedSprite anim = GetComponentInChildren<tk2dAnimatedSprite>();
				if (anim != null)
				{
					anim.Play();
				}
			}
		}
	}

	void Update()
	{
		if (!isPlay)
		{
			return;
		}
		curTime += Time.deltaTime;
		if (curTime >= duration)
		{
			isPlay = false;

			List<GameObject> tempList;
			if (!Map.HideObjPools.TryGetValue("Layup", out tempList))
			{
				tempList = new List<GameObject>();
				Map.HideObjPools.Add("Layup", tempList);
			}
			tempList.Add(gameObject);
			gameObject.SetActiveRecursively(false);
		}
	}
}
