/*
 * Manages one page of equipment cells laid out in a 3×3 grid. InitPage creates cells from the
 * equipmentItem prefab until the wanted count exists. SetPageInfo maps a page index to a nine-wide
 * slice of the player's equipment and gives each cell a real item ID, an empty slot, a "Locked"
 * marker or hides it.
 */
using System.Collections.Generic;
using UnityEngine;

// 装备界面每页的脚本
public class EquipmentPageScript : MonoBehaviour {

    private Transform       mTrans;

    public GameObject       equipmentItem;

    private List<GameObject> childTransList = new List<GameObject>();

    public int              mCurIndex;

    void Awake()
    {
        mTrans = transform;
    }

    /// <summary>
    /// 初始化页面，包括生成装备Item
    /// </summary>
    public void InitPage(int itemCount) 
    {
        int childCount = childTransList.Count;
        // Only the missing cells are created, so repeated calls never duplicate cells and a
        // smaller itemCount removes none.
        for (int i = childCount; i < itemCount; i++)
        {
            GameObject item = NGUITools.AddChild(mTrans.gameObject, equipmentItem);
            // 设置新建装备Item的位置
            item.transform.localPosition = new Vector3(-97+i%3*97, 97-i/3*97, 0f);

            // The new click component is linked to the cell's own EquipmentItemScript.
            HeroFormEquipClickEvent clickEvent = item.AddComponent<HeroFormEquipClickEvent>();

            if (clickEvent != null)
            {
                clickEvent.targetScript = item.GetComponent<EquipmentItemScript>();
            }

            childTransList.Add(item);
        }
    }

    /// <summary>
    /// 点击切页按钮后，刷新页面上的装备
    /// </summary>
    /// <param name='pageIndex'>
    /// Page index.
    /// </param>
    public void SetPageInfo(int pageIndex) 
    {
        mCurIndex = pageIndex;

        PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();

        int equipmentMax = playerInfo.MaxEquipmentNum;
        int equipmentCur = playerInfo.CurEquipmentNum;

        // Page 1 covers indices 9 to 17; lastIndex is then clamped to the equipment capacity.
        int firstIndex = mCurIndex*9;
        int lastIndex  = (mCurIndex+1)*9;

        if (lastIndex > equipmentMax)
            lastIndex = equipmentMax;

        // A page that starts beyond capacity returns and leaves every cell untouched.
        if (firstIndex > lastIndex)
            return;

        string equipmentID = string.Empty;
        // Cells follow the dictionary's key enumeration order.
        List<string> keys = new List<string> (playerInfo.equipmentInfoMap.Keys);

        foreach (GameObject item in childTransList)
        {
            item.SetActiveRecursively(true);
            EquipmentItemScript script = item.GetComponent<EquipmentItemScript>();
            // For example, with capacity 12, 10 items and page 1, index 9 shows an item, 10 and 11
            // are empty, 12 is locked, and 13 to 17 are hidden.
            if (firstIndex < equipmentCur)
            {
                equipmentID = (string)keys[firstIndex];
                script.SetItemInfo(equipmentID);
            }
            else if (firstIndex < lastIndex)
            {
                script.SetItemInfo(string.Empty);
            }
            else if (firstIndex == lastIndex)
            {
                script.SetItemInfo("Locked");
            }
            else {
                // Cells hidden here are reactivated when a later call shows them again.
                item.SetActiveRecursively(false);
            }
            
            firstIndex++;
        }
    }

    /// <summary>
    /// This returns the click component of the first cell, or null if no cells have been created.
    /// </summary>
    public HeroFormEquipClickEvent GetFirstItem() 
    {
        if(childTransList.Count == 0)
            return null;

        return childTransList[0].GetComponent<HeroFormEquipClickEvent>();
    }
}
