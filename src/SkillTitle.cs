/*
 * Shows a skill name on a label and plays a tween. After duration_Destroy seconds it hides the
 * object and files it under "SkillTitle" in Map.HideObjPools so it can be reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillTitle : MonoBehaviour 
{
	public UILabel label;

	public UIButtonTween mTween;

	public float duration_Destroy = 2f;

	private List<GameObject> tempList;

	public void Play(string text)
	{
		label.text = text;

		mTween.Play(true);

		StartCoroutine(DelayDestroy());
	}

	private IEnumerator DelayDestroy()
	{
		yield return new WaitForSeconds(duration_Destroy);

		if(Map.HideObjPools.TryGetValue("SkillTitle", out tempList))
		{
			tempList.Add(gameObject);
		}
		
		else
		{
			tempList = new List<GameObject>();
			tempList.Add(gameObject);
			Map.HideObjPools.Add("SkillTitle", tempList);
		}
		
		gameObject.SetActiveRecursively(false);
	}
}
