/*
 * Lays out a horizontal row of item views under this panel, borrowing them from the shared pool
 * kept by Idle_ViewInfo, and fills them for one of three cases: building types whose limit rises
 * at the next town level, the soldiers held in an Army_03 camp, or the single hero of an Army_04.
 * Each Init makes sure the pool has enough entries, moves the first N entries under this panel,
 * hides the rest, then sets icons and labels. Idle_ViewInfo.Start must already have built the
 * pool, and it needs at least one entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class DragPanel : MonoBehaviour
{

    [HideInInspector]
    public static DragPanel self;

    public AllBuildingName[] allBuildingArray;
    /// <summary>
    /// Item i is placed at originX + spaceX * i, so with the defaults the third item (i = 2) sits
    /// at x = -380 + 200 = -180.
    /// </summary>
    public float originX = -380f;
    public float originY;
    public float spaceX = 100f;
    /// <summary>
    /// Shown instead of "New" when the current language is not English.
    /// </summary>
    public string newChinese;

    /// <summary>
    /// Holds the views filled by the latest Init, in left-to-right order, so that the filling loop
    /// can index them by position.
    /// </summary>
    private List<Item_ViewInfo> AllItem_ViewInfos;

    void Awake()
    {
        self = this;

        AllItem_ViewInfos = new List<Item_ViewInfo>();
    }

    public IEnumerator Init()
    {
        int totalCount = GetTownUpgradeUnLockItemCount();

        GameObject tempViewInfo;

        // Grows the pool by cloning entry 0 until it holds totalCount objects. Each clone is
        // parented under the pool and left inactive, and the method yields one frame per clone.
        while (Idle_ViewInfo.self.viewInfoObjPools.Count < totalCount)
        {
            tempViewInfo = Instantiate(Idle_ViewInfo.self.viewInfoObjPools[0]) as GameObject;
            tempViewInfo.transform.parent = Idle_ViewInfo.self.transform;
            tempViewInfo.transform.localScale = Vector3.one;
            Idle_ViewInfo.self.viewInfoObjPools.Add(tempViewInfo);
            tempViewInfo.gameObject.SetActiveRecursively(false);
            yield return 1;
        }
        AllItem_ViewInfos.Clear();
        for (int i = 0; i != totalCount; i++)
        {
            tempViewInfo = Idle_ViewInfo.self.viewInfoObjPools[i];
            tempViewInfo.transform.parent = this.transform;
            tempViewInfo.transform.localPosition = new Vector3(originX + spaceX * i, originY, 0);
            AllItem_ViewInfos.Add(tempViewInfo.GetComponent<Item_ViewInfo>());
            tempViewInfo.SetActiveRecursively(true);
        }

        // Pool entries beyond what this panel needs are hidden so that no view from an earlier
        // call stays visible.
        for (int i = totalCount; i < Idle_ViewInfo.self.viewInfoObjPools.Count; i++)
        {
            Idle_ViewInfo.self.viewInfoObjPools[i].SetActiveRecursively(false);
        }

        yield return 1;

        int operatorNum = 0;
        int curCount = 0;
        bool isNew = false;
        // operatorNum carries the scan position across calls. Each call resumes where the previous
        // one stopped, and the increment at the end of the loop steps past the building just
        // returned, so each view gets the next building whose limit rises.
        for (int i = 0; i != totalCount; i++)
        {
            AllItem_ViewInfos[i].icon.spriteName = GetTownUpgradeUnLockInfoIconName(ref operatorNum, ref curCount, ref isNew);
            // Shows "New" (or newChinese) for a newly unlocked building. Otherwise it shows the
            // size of the increase, so a limit going from 2 to 5 shows "x3".
            AllItem_ViewInfos[i].labe_Num.text = isNew ? Map.CurLanguage == Language.English ? "New" : newChinese : "x" + curCount;
            AllItem_ViewInfos[i].icon.MakePixelPerfect();
            AllItem_ViewInfos[i].labe_Num.color = isNew ? Color.green : Color.black;
            AllItem_ViewInfos[i].labe_Level.text = string.Empty;
            AllItem_ViewInfos[i].labe_Level.color = Color.white;
            // Building icons are shrunk to 0.3 on their parent, while the soldier and hero icons
            // use 0.75.
            AllItem_ViewInfos[i].icon.transform.parent.localScale = new Vector3(0.3f, 0.3f, 1);
            AllItem_ViewInfos[i].background.spriteName = "bg_blue";
            operatorNum++;
        }
    }

    public IEnumerator Init(Army_03 tempBuilding)
    {
        GameObject tempViewInfo;

        while (Idle_ViewInfo.self.viewInfoObjPools.Count < tempBuilding.CampInfo.Count)
        {
            tempViewInfo = Instantiate(Idle_ViewInfo.self.viewInfoObjPools[0]) as GameObject;
            tempViewInfo.transform.parent = Idle_ViewInfo.self.transform;
            tempViewInfo.transform.localScale = Vector3.one;
            Idle_ViewInfo.self.viewInfoObjPools.Add(tempViewInfo);
            tempViewInfo.gameObject.SetActiveRecursively(false);
            yield return 1;
        }
        AllItem_ViewInfos.Clear();
        for (int i = 0; i != tempBuilding.CampInfo.Count; i++)
        {
            tempViewInfo = Idle_ViewInfo.self.viewInfoObjPools[i];
            tempViewInfo.transform.parent = this.transform;
            tempViewInfo.transform.localPosition = new Vector3(originX + spaceX * i, originY, 0);
            AllItem_ViewInfos.Add(tempViewInfo.GetComponent<Item_ViewInfo>());
            tempViewInfo.SetActiveRecursively(true);
        }

        for (int i = tempBuilding.CampInfo.Count; i < Idle_ViewInfo.self.viewInfoObjPools.Count; i++)
        {
            Idle_ViewInfo.self.viewInfoObjPools[i].SetActiveRecursively(false);
        }

        yield return 1;

        // originNum is a soldier id that only moves upward. GetSingleSoldiersCount advances it to
        // the next id present in CampInfo, and the increment at the end of the loop moves past
        // that id.
        int originNum = 0;
        for (int i = 0; i != tempBuilding.CampInfo.Count; i++)
        {
            AllItem_ViewInfos[i].labe_Num.text = "x" + GetSingleSoldiersCount(ref originNum, tempBuilding);
            // The id is cast through byte to AllSoldierNames, whose name builds the sprite name
            // "Icon_<name>".
            AllItem_ViewInfos[i].icon.spriteName = "Icon_" + ((AllSoldierNames)((byte)originNum)).ToString();
            AllItem_ViewInfos[i].icon.MakePixelPerfect();
            AllItem_ViewInfos[i].labe_Num.color = Color.black;
            AllItem_ViewInfos[i].labe_Level.text = "Lv." + Map.GetSingleSoldiersLevel(((AllSoldierNames)((byte)originNum)).ToString());
            AllItem_ViewInfos[i].labe_Level.color = Color.white;
            AllItem_ViewInfos[i].icon.transform.parent.localScale = new Vector3(0.75f, 0.75f, 1);
            AllItem_ViewInfos[i].background.spriteName = "bg_blue";
            originNum++;
        }
    }

    /// <summary>
    /// Returns without touching the panel when there is no hero. Unlike the other overloads it runs
    /// at once and does not grow the pool, so it relies on pool entry 0 already existing.
    /// </summary>
    public void Init(Army_04 tempBuilding)
    {
        if (tempBuilding.M_Hero == null)
        {
            return;
        }
        AllItem_ViewInfos.Clear();
        GameObject tempViewInfo;
        int max = 1;
        for (int i = 0; i < max; i++)
        {
            tempViewInfo = Idle_ViewInfo.self.viewInfoObjPools[i];
            tempViewInfo.transform.parent = this.transform;
            tempViewInfo.transform.localPosition = new Vector3(originX + spaceX * i, originY, 0);
            AllItem_ViewInfos.Add(tempViewInfo.GetComponent<Item_ViewInfo>());
            tempViewInfo.SetActiveRecursively(true);
        }

        for (int i = max; i < Idle_ViewInfo.self.viewInfoObjPools.Count; i++)
        {
            Idle_ViewInfo.self.viewInfoObjPools[i].SetActiveRecursively(false);
        }

        int originNum = 0;
        for (int i = 0; i < max; i++)
        {
            AllItem_ViewInfos[i].labe_Num.text = "x1";
            AllItem_ViewInfos[i].icon.spriteName = "Icon_" + tempBuilding.M_Hero.MType;
            AllItem_ViewInfos[i].icon.MakePixelPerfect();
            AllItem_ViewInfos[i].labe_Num.color = Color.black;
            AllItem_ViewInfos[i].labe_Level.text = "Lv." + tempBuilding.M_Hero.Level;
            AllItem_ViewInfos[i].labe_Level.color = Color.green;
            AllItem_ViewInfos[i].icon.transform.parent.localScale = new Vector3(0.75f, 0.75f, 1);
            AllItem_ViewInfos[i].background.spriteName = "bg_blue";
            originNum++;
        }
    }

    private int MAXTOWNLEVEL = 30;
    /// <summary>
    /// Compares the limit tables parsed from config for the current level and the next level, and
    /// counts the building types whose limit grows. The next level is clamped to MAXTOWNLEVEL, so
    /// at level 30 both tables are the same and the count is 0.
    /// </summary>
    private int GetTownUpgradeUnLockItemCount()
    {
        int tempLevel = MAXTOWNLEVEL;
        int tempLevel1 = Map.TownLevel + 1;
        tempLevel1 = tempLevel1 > tempLevel ? tempLevel : tempLevel1;
        string str1 = Config.GetString("Town_Limit_" + tempLevel1);
        JsonData nextLevelLimit = LitJson.JsonMapper.ToObject<JsonData>(str1);
        str1 = Config.GetString("Town_Limit_" + Map.TownLevel);
        JsonData curLevelLimit = LitJson.JsonMapper.ToObject<JsonData>(str1);
        int count = 0;
        int tempNum = 0;
        for (int i = 0; i != allBuildingArray.Length; i++)
        {
            tempNum = (int)nextLevelLimit[allBuildingArray[i].ToString()] - (int)curLevelLimit[allBuildingArray[i].ToString()];
            count = tempNum > 0 ? count + 1 : count;
        }
        return count;
    }

    /// <summary>
    /// Re-reads both limit tables on every call and scans forward from operatorNum. It returns the
    /// first building whose limit rises, sets curCount to the increase and isNew through ref, and
    /// leaves operatorNum pointing at that building.
    /// </summary>
    private string GetTownUpgradeUnLockInfoIconName(ref int operatorNum, ref int curCount, ref bool isNew)
    {
        int tempLevel = MAXTOWNLEVEL;
        int tempLevel1 = Map.TownLevel + 1;
        tempLevel1 = tempLevel1 > tempLevel ? tempLevel : tempLevel1;
        string str1 = Config.GetString("Town_Limit_" + tempLevel1);
        JsonData nextLevelLimit = LitJson.JsonMapper.ToObject<JsonData>(str1);
        str1 = Config.GetString("Town_Limit_" + Map.TownLevel);
        JsonData curLevelLimit = LitJson.JsonMapper.ToObject<JsonData>(str1);
        AllBuildingName tempB = AllBuildingName.Null;
        int tempNum = 0;
        for (int i = 0; i != allBuildingArray.Length; i++)
        {
            tempNum = (int)curLevelLimit[allBuildingArray[operatorNum].ToString()];
            curCount = (int)nextLevelLimit[allBuildingArray[operatorNum].ToString()] - tempNum;
            tempB = allBuildingArray[operatorNum];
            if (curCount > 0)
            {
                // A building counts as new only when its current limit is 0 and it rises by
                // exactly 1.
                isNew = curCount == 1 && tempNum == 0 ? true : false;
                return tempB.ToString();
            }
            operatorNum ++;
        }
        // If nothing is found, this logs a warning and returns an empty sprite name.
        Debug.LogWarning("Line 139 ---< " + this.gameObject.name + " >--- | GetTownUpgradeUnLockInfoIconName | Error : No find icon !");
        return string.Empty;
    }

    /// <summary>
    /// Tries the ids num, num + 1 and onward, up to nine ids, and returns the count for the first
    /// id found in CampInfo, leaving num on that id. A failed TryGetValue sets count to 0, so 0 is
    /// returned when no id is found.
    /// </summary>
    private int GetSingleSoldiersCount(ref int num, Army_03 tempBuilding)
    {
        int count = 0;
        for (int i = 0; i != 9; i++)
        {
            if (tempBuilding.CampInfo.TryGetValue(num, out count))
            {
                return count;
            }
            num++;
        }
        return count;
    }
}
