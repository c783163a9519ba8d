using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays its children out in cells of cellWidth by cellHeight, in rows (Horizontal) or columns
/// (Vertical) of maxPerLine (0: one line), as NGUI's UIGrid does. With sorted on they go in name
/// order, which is why the hero and equipment lists name their items "100", "101", …; with
/// hideInactive on, inactive children take no cell.
/// </summary>
public class MyGrid : MonoBehaviour
{
	public enum Arrangement : byte
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = true;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		Transform mTrans = transform;
		List<Transform> list = new List<Transform>();
		foreach (Transform child in mTrans)
		{
			if (!hideInactive || child.gameObject.active)
			{
				list.Add(child);
			}
		}
		if (sorted)
		{
			list.Sort(delegate(Transform a, Transform b) { return string.Compare(a.name, b.name); });
		}

		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; i++)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
