/*
 * Manages a troop camp whose garrison is a dictionary mapping soldier type to count, expanded into
 * a flat list of soldier types. InitCampSpace adds up each listed soldier's configured space into
 * TotalSpace. InitCampInfo spawns pooled soldiers at random cells around the camp and walks them
 * back. Outside battle mode, AfterInitData must run before InitCampInfo, since it finds the
 * transform the soldiers are parented to. Finishing construction, normally or through
 * Button_FinishNow, asks the map and managers to resume soldier production.
 */
using System.Collections;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 部队营
/// </summary>
public class Army_03 : ArmyBuilding
{
    #region 私有变量
    private Transform armyManParent;

    /// <summary>
    /// Keys are AllSoldierNames values stored as int; values are how many of that soldier the camp
    /// holds.
    /// </summary>
    private Dictionary<int, int> campInfo = new Dictionary<int, int>();
    #endregion

    #region 属性
    /// <summary>
    /// 兵营战场内的随机坐标
    /// </summary>
    public int RandomPosInCamp
    {
        get
        {
            // Unity's int Random.Range excludes the upper bound, so each offset is 2 to 5 and is
            // then negated half the time. The picked cell is therefore at least two rows and two
            // columns away from the building's cell.
            int addRaw = UnityEngine.Random.Range(2, 6);
            int addColumn = UnityEngine.Random.Range(2, 6);

            int tempRd = UnityEngine.Random.Range(0, 2);

            addRaw = tempRd == 0 ? addRaw : -addRaw;

            tempRd = UnityEngine.Random.Range(0, 2);

            addColumn = tempRd == 0 ? addColumn : -addColumn;

            return WJ_Math.CalculateIndex(addRaw + Raw, addColumn + Column, Map.Columns);
        }
    }

    /// <summary>
    /// 出兵地的Raw值
    /// </summary>
    public byte CampRaw
    {
        get
        {
            int add = UnityEngine.Random.Range(2, 6);

            int tempRd = UnityEngine.Random.Range(0, 2);

            add = tempRd == 0 ? add : -add;
            // Raw plus an offset of ±2 to ±5. For example, Raw 10 with offset -3 gives 7.
            return (byte)(add + Raw);
        }
    }

    /// <summary>
    /// 出兵地的Column值
    /// </summary>
    public byte CampColumn
    {
        get
        {
            int add = UnityEngine.Random.Range(2, 6);

            int tempRd = UnityEngine.Random.Range(0, 2);

            add = tempRd == 0 ? add : -add;
            return (byte)(add + Column);
        }
    }
    /// <summary>
    /// 兵营内部可用士兵列表
    /// </summary>
    public Dictionary<int, int> CampInfo
    {
        get { return campInfo; }
        set { campInfo = value; }
    }
    #endregion

    #region 方法
    public override void AfterInitData(string data)
    {
        if (!Map.IsBattleMode)
        {
            // Soldiers spawned by InitCampInfo are parented here. In battle mode this lookup is
            // skipped and armyManParent stays unset.
            armyManParent = GameObject.FindGameObjectWithTag("ArmyManParent").transform;
        }
    }
    #region InitCampSpace 初始化兵营内部可以容纳的士兵数
    /// <summary>
    /// 初始化兵营内部可以容纳的士兵数
    /// </summary>
    public void InitCampSpace()
    {
        List<int> soldiersList = new List<int>();

        foreach (int key in CampInfo.Keys)
        {
            // Expands each entry into repeated keys, so {3: 2, 5: 1} becomes [3, 3, 5], in the
            // dictionary's enumeration order.
            Conversion(ref soldiersList, key, this.CampInfo[key]);
        }

        for (int i = 0; i != soldiersList.Count; ++i)
        {
            // Each soldier's space comes from the config entry "<soldier name>_Space" and is added
            // to whatever TotalSpace already holds.
            TotalSpace += int.Parse(Config.GetString(((AllSoldierNames)((byte)(soldiersList[i]))).ToString() + "_Space"));
        }
    }
    #endregion

    #region InitCampInfo 初始化兵营内部士兵数据
    /// <summary>
    /// 初始化兵营内部士兵数据
    /// </summary>
    public IEnumerator InitCampInfo()
    {
        List<int> soldiersList = new List<int>();

        foreach (int key in CampInfo.Keys)
        {
            Conversion(ref soldiersList, key, this.CampInfo[key]);
        }

        for (int i = 0; i < soldiersList.Count; ++i)
        {
            GameObject tempSoldiers = ObjectPools.self.GetNeedObject(((AllSoldierNames)((byte)(soldiersList[i]))).ToString());
            tempSoldiers.transform.parent = armyManParent;
            // CampRaw and CampColumn are rolled independently on each read, so every soldier gets
            // its own random cell.
            int campIndex = WJ_Math.CalculateIndex(CampRaw, CampColumn, Map.Columns);
            tempSoldiers.transform.position = Map.MapsInfos[campIndex].Position;
            // The component is looked up by the class whose name matches the soldier enum value.
            ArmyMan armyMan = tempSoldiers.GetComponent(Type.GetType(((AllSoldierNames)((byte)(soldiersList[i]))).ToString())) as ArmyMan;
            armyMan.CampBuilding = this;
            armyMan.M_SoldierStatus = SoldierStatus.GoBack;
            armyMan.OpenJumpMode = true;
            armyMan.SetBeginPos(Map.MapsInfos[campIndex].Raw, Map.MapsInfos[campIndex].Column);
            armyMan.StartMovement();

            // Yields after soldiers 0, 2, 4 and so on, spreading the spawning over several frames.
            if (i % 2 == 0)
            {
                yield return 1;    // 会暂停一帧， 解决部分手机性能不够而卡顿的问题
            }
        }
    }
    #endregion

    #region Conversion 基础方法 ： 将 Dictionary<int, int> 转换为 List<int>
    private void Conversion(ref List<int> soldiersList, int key, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            soldiersList.Add(key);
        }
    }
    #endregion

    #region ContructionFinish 兵营的建筑施工完成时调用
    /// <summary>
    /// 兵营的建筑施工完成时调用
    /// </summary>
    public override void ContructionFinish()
    {
        // The base completes construction first; then production resumes against the camp's
        // MaxTotalSpace.
        base.ContructionFinish();

        Debug.Log("Line 114 ---< " + gameObject.name + " >--- | Method : ContructionFinish()");

        // 是否补充士兵
        Map.ContinueProductionSoldiers(MaxTotalSpace);

        // Soldier generation resumes in the managers after the map has been told the camp's
        // capacity.
        Managers.self.ContinueGenericSoldiers();
    }
    #endregion

    #region 重写 Button_FinishNow
    /// <summary>
    /// 重写 Button_FinishNow
    /// </summary>
    public override void Button_FinishNow()
    {
        base.Button_FinishNow();

        // 是否补充士兵
        Map.ContinueProductionSoldiers(MaxTotalSpace);

        Managers.self.ContinueGenericSoldiers();
    }
    #endregion
    #endregion
}
