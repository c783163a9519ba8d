/*
 * When the base Ball triggers PlaySkillEffects, a coroutine picks up to otherArrowCount random map
 * cells around the target's cell. It launches a fresh copy of otherArrow at each one. Candidates
 * lie in the square of radius AttackRange, clamped to the map, minus every cell in the target's
 * row or column.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sk1009_Effect : Ball
{
	public List<TweenPosition> mTweenPosList;
	public List<TweenRotation> mTweenRotationList;
	public List<UIButtonTween> mTweenList;
	
	public GameObject otherArrow;
	public int otherArrowCount = 4;
		
	protected override void PlaySkillEffects ()
	{	
		StartCoroutine(GenericOtherArrow());
	}
	
	IEnumerator GenericOtherArrow ()
	{
		if (targetHuman != null || targetBuilding != null || targetSelf != null)
		{
			yield return null;
		
			int tempRaw = 0;
			int tempColumn = 0;
			if (isHuman)
			{
				tempRaw = targetHuman.Raw;
				tempColumn = targetHuman.Column;
			}
			else
			{
				tempRaw = targetBuilding.Raw;
				tempColumn = targetBuilding.Column;
			}
			
			int minRaw = tempRaw - AttackRange;
			int maxRaw = tempRaw + AttackRange;
			int minColumn = tempColumn - AttackRange;
			int maxColumn = tempColumn + AttackRange;
			
			minRaw = Mathf.Clamp(minRaw, 0, (int)Map.Raws - 1);
			maxRaw = Mathf.Clamp(maxRaw, 0, (int)Map.Raws - 1);
			minColumn = Mathf.Clamp(minColumn, 0, (int)Map.Columns - 1);
			maxColumn = Mathf.Clamp(maxColumn, 0, (int)Map.Columns - 1);
			
			List<int> tempRawList = new List<int>();
			List<int> tempColumnList = new List<int>();
			
			for (int i = minRaw; i <= maxRaw; i++)
			{
				for (int j = minColumn; j <= maxColumn; j++)
				{
					// Both coordinates must differ, so the target's whole row and column are
					// skipped, not just its own cell. With AttackRange 1 at (5,5), only (4,4),
					// (4,6), (6,4) and (6,6) remain.
					if (i != tempRaw && j != tempColumn)
					{
						tempRawList.Add(i);
						tempColumnList.Add(j);
					}
				}
			}
			
			int tempRandom = 0;
			int tempIndex = 0;
			// There are never more arrows than candidates; with no candidates the loop does not
			// run.
			int count = (tempRawList.Count > otherArrowCount) ? otherArrowCount : tempRawList.Count;
			for (int i = 0; i < count; i++)
			{
				yield return null;
				
				// Each picked cell is removed below, so no cell receives two arrows. One arrow is
				// spawned per frame.
				tempRandom = Random.Range(0, tempRawList.Count);
				tempIndex = WJ_Math.CalculateIndex(tempRawList[tempRandom], tempColumnList[tempRandom], Map.Columns);
				
				GameObject tempArrow = Instantiate(otherArrow) as GameObject;
				Ball tempBall = tempArrow.GetComponent<Ball>();
				tempBall.InitData(from, Map.MapsInfos[tempIndex].Position, cellDuration);
				tempBall.mAttackMode = AttackMode.Normal;
				tempBall.IsFly = true;
				if (tempRawList.Count > 0)
				{
					tempRawList.RemoveAt(tempRandom);
					tempColumnList.RemoveAt(tempRandom);
				}
			}
		}
	}
}
