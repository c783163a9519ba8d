using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page of the equipment strengthening grid (EquipmentStrengthen): 20 cells in 4 rows of 5,
/// page p showing slots 20p to 20p + 19. Owned items come first, then the empty slots up to the
/// player's capacity, then one locked slot (the next slot to buy); cells past that are hidden.
/// Clicking an item selects it in the panel (ClickEquipment_JALVALIN).
/// </summary>
public class MyEquipmentPage : MonoBehaviour
{
	private const int ITEM_COUNT = 20;		//每页格子数
	private const int ITEM_PER_LINE = 5;	//每行格子数
	private const float CELL_SIZE = 97f;	//格子间距

	public GameObject equipmentItem;

	public int mCurIndex;

	private Transform mTrans;
	private List<GameObject> childTransList = new List<GameObject>();

	void Awake()
	{
		mTrans = transform;
	}

	/// <summary>
	/// 生成本页的装备Item，只生成一次
	/// </summary>
	void InitPage()
	{
		for (int i = childTransList.Count; i < ITEM_COUNT; i++)
		{
			GameObject item = NGUITools.AddChild(mTrans.gameObject, equipmentItem);
			// Centred on the page: columns at -194 … 194, rows at 145.5 … -145.5.
			item.transform.localPosition = new Vector3((i % ITEM_PER_LINE - (ITEM_PER_LINE - 1) / 2f) * CELL_SIZE,
				((ITEM_COUNT / ITEM_PER_LINE - 1) / 2f - i / ITEM_PER_LINE) * CELL_SIZE, 0f);

			if (item.GetComponent<ClickEquipment_JALVALIN>() == null)
			{
				item.AddComponent<ClickEquipment_JALVALIN>();
			}

			childTransList.Add(item);
		}
	}

	/// <summary>
	/// 刷新页面上的装备
	/// </summary>
	public void SetPageInfo(int pageIndex)
	{
		InitPage();

		mCurIndex = pageIndex;

		PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();

		int equipmentMax = playerInfo.MaxEquipmentNum;
		int equipmentCur = playerInfo.CurEquipmentNum;

		int index = mCurIndex * ITEM_COUNT;
		// Slot order follows the enumeration order of equipmentInfoMap's keys, as on the hero form.
		List<string> keys = new List<string>(playerInfo.equipmentInfoMap.Keys);

		foreach (GameObject item in childTransList)
		{
			EquipmentItemScript script = item.GetComponent<EquipmentItemScript>();
			item.SetActiveRecursively(index <= equipmentMax);
			if (index < equipmentCur)
			{
				script.SetItemInfo(keys[index]);
			}
			else if (index < equipmentMax)
			{
				script.SetItemInfo(string.Empty);
			}
			else if (index == equipmentMax)
			{
				script.SetItemInfo("Locked");
			}
			index++;
		}
	}
}
