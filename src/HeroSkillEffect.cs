using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// If the don't have "EFFECT" in xml , Must be add HeroSkillEffect.cs to play effect 
/// </summary>
public class HeroSkillEffect : MonoBehaviour 
{
	public float duration_Destroy = 1.0f;

	private tk2dAnimatedSprite mAnimation;

	private List<GameObject> tempList;

	private Vector3 originScale;

	private void Awake()
	{
		mAnimation = GetComponent<tk2dAnimatedSprite>();
		originScale = mAnimation.scale;
	}

	public void SetSize(bool isOriginScale)
	{
		mAnimation.scale = isOriginScale ? originScale : originScale * 2f;
	}

	/// <summary>
	/// 播放 特效 动效 并 隐藏 游戏物体
	/// 只播任意动效 animName [1个]
	/// </summary>
	/// <param name="animName">Anim name.</param>

	public void Play(string animName)
	{
		// The object name is the pool key, so it must equal the animation name used to fetch it
		// again.
		name = animName;

		mAnimation.Play();

		StartCoroutine(DelayDestroy());
	}

	/// <summary>
	/// 播放 特效 动效 并 隐藏 游戏物体
	/// 播 指定动效 1段 + 另一段 endAnimName
	/// </summary>
	/// <param name="startAnimName">开始动效 名称.</param>
	/// <param name="endAnimName">结束动效 名称.</param>

	public void Play(string startAnimName, string endAnimName, Vector3 endAnimPos)
	{
		name = startAnimName;
		
		mAnimation.Play();

		StartCoroutine(DelayDestroy(endAnimName, endAnimPos));
	} 
	
	/// <summary>
	/// 从 开始播动效 经过 [duration_Destroy时间] 该物体进行隐藏
	/// 只播一段 开始动效
	/// </summary>
	private IEnumerator DelayDestroy()
	{
		// tempList is a field, and each coroutine fills it again before use.
		yield return new WaitForSeconds(duration_Destroy);
		
		if(Map.HideObjPools.TryGetValue(name, out tempList))
		{
			tempList.Add(gameObject);
		}
		
		else
		{
			tempList = new List<GameObject>();
			tempList.Add(gameObject);
			Map.HideObjPools.Add(name, tempList);
		}
		
		gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// 从 开始播动效 经过 [duration_Destroy时间/2] 该物体中心点位置 生成 一个新的物体 
	/// 该新生成的物体 播放动画 经过 [duration_Destroy时间/2] 该物体进行隐藏
	/// 播指定段 动效
	/// </summary>
	/// <returns>播指定段 动效.</returns>
	/// <param name="animName_End">开始动还结束时 需要生成的 新的特效物体 名称.</param>
	private IEnumerator DelayDestroy(string animName_End, Vector3 animEndPos)
	{
		yield return new WaitForSeconds(duration_Destroy/2);
		
		GameObject animEnd;

		// A pooled end effect is reused first; an empty or missing pool falls back to ObjectPools.
		if(Map.HideObjPools.TryGetValue(animName_End, out tempList)
		       && tempList.Count > 0)
		{
			animEnd = tempList[0];
			tempList.RemoveAt(0);
			
			animEnd.SetActiveRecursively(true);
		}

		else
		{
			animEnd = ObjectPools.self.GetNeedObject(animName_End);
		}

		// The end effect's z is 0.01 greater than the given position.
		animEnd.transform.position = new Vector3(animEndPos.x, animEndPos.y, animEndPos.z + 0.01f);

		// The end effect must carry HeroSkillEffect itself, or this call throws.
		animEnd.GetComponent<HeroSkillEffect>().Play(animName_End);
		
		yield return new WaitForSeconds(duration_Destroy/2);
		
		if(Map.HideObjPools.TryGetValue(name, out tempList))
		{
			tempList.Add(gameObject);
		}
		
		else
		{
			tempList = new List<GameObject>();
			tempList.Add(gameObject);
			Map.HideObjPools.Add(name, tempList);
		}
		
		gameObject.SetActiveRecursively(false);
	}
}
