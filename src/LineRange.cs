using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The line around the ground where troops may not be put down: the cells whose M_PutSoldierState
/// is No (each building marks its own lawn and a border around it, Building.SetLawns). ShowLineRange
/// puts a mark on every such cell that touches a cell where troops may go and fades the marks in;
/// HideLineRange fades them out and hides them. Callers run both as their own coroutines; the later
/// call takes over from one still fading.
/// </summary>
public class LineRange : MonoBehaviour
{
	[HideInInspector]
	public static LineRange self;

	//边界标记，每个边界格一个
	public GameObject lineItem;
	//渐显 / 渐隐时长
	public float duration = 0.3f;

	private Transform mTransform;
	private List<GameObject> lineList = new List<GameObject>();
	private int lineCount;
	private float alpha;
	private int playId;

	void Awake()
	{
		self = this;
		mTransform = transform;
	}

	public IEnumerator ShowLineRange()
	{
		int id = ++playId;

		// The border is found again on every show, since buildings may have moved in between.
		lineCount = 0;
		if (Map.MapsInfos != null)
		{
			for (int raw = 0; raw < Map.Raws; raw++)
			{
				for (int column = 0; column < Map.Columns; column++)
				{
					if (IsBorder(raw, column))
					{
						GameObject line = GetLine(lineCount++);
						line.transform.position = Map.MapsInfos[WJ_Math.CalculateIndex(raw, column, Map.Columns)].Position;
						line.SetActiveRecursively(true);
					}
				}
			}
		}
		for (int i = lineCount; i < lineList.Count; i++)
		{
			lineList[i].SetActiveRecursively(false);
		}

		return Fade(id, 1f);
	}

	public IEnumerator HideLineRange()
	{
		return Fade(++playId, 0f);
	}

	/// <summary>
	/// A cell where troops may not go, next to one (left, right, up or down) where they may.
	/// </summary>
	private bool IsBorder(int raw, int column)
	{
		if (Map.MapsInfos[WJ_Math.CalculateIndex(raw, column, Map.Columns)].M_PutSoldierState != PutSoldierState.No)
		{
			return false;
		}
		return IsPutArea(raw - 1, column) || IsPutArea(raw + 1, column)
			|| IsPutArea(raw, column - 1) || IsPutArea(raw, column + 1);
	}

	private bool IsPutArea(int raw, int column)
	{
		if (raw < 0 || raw >= Map.Raws || column < 0 || column >= Map.Columns)
		{
			return false;
		}
		return Map.MapsInfos[WJ_Math.CalculateIndex(raw, column, Map.Columns)].M_PutSoldierState == PutSoldierState.Yes;
	}

	private GameObject GetLine(int index)
	{
		if (index < lineList.Count)
		{
			return lineList[index];
		}
		GameObject line = Instantiate(lineItem) as GameObject;
		line.transform.parent = mTransform;
		line.transform.localScale = lineItem.transform.localScale;
		lineList.Add(line);
		return line;
	}

	/// <summary>
	/// Brings the marks' alpha from where it stands to target (a full fade takes duration) and
	/// hides the marks when it reaches 0.
	/// </summary>
	private IEnumerator Fade(int id, float target)
	{
		float speed = duration > 0f ? 1f / duration : float.MaxValue;
		while (alpha != target)
		{
			if (id != playId)
			{
				yield break;
			}
			float step = speed * Time.deltaTime;
			alpha = target > alpha ? Mathf.Min(target, alpha + step) : Mathf.Max(target, alpha - step);
			SetAlpha(alpha);
			if (alpha != target)
			{
				yield return null;
			}
		}
		SetAlpha(alpha);
		if (alpha == 0f)
		{
			for (int i = 0; i < lineList.Count; i++)
			{
				lineList[i].SetActiveRecursively(false);
			}
		}
	}

	private void SetAlpha(float value)
	{
		for (int i = 0; i < lineCount && i < lineList.Count; i++)
		{
			tk2dSprite sprite = lineList[i].GetComponent<tk2dSprite>();
			if (sprite != null)
			{
				Color color = sprite.color;
				color.a = value;
				sprite.color = color;
			}
		}
	}
}
