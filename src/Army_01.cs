/*
 * Sets up a factory building that owns a pooled "Production" progress bar. Init parents the bar to
 * the building, places and scales it, caches its TimeBar and ProductionBar components, and leaves
 * it inactive.
 */
using UnityEngine;

/// <summary>
/// 兵工厂
/// </summary>
public class Army_01 : ArmyBuilding
{
    #region 变量
    private GameObject productionBarObj;

    [HideInInspector]
    public TimeBar productionTimeBar;

    [HideInInspector]
    public ProductionBar productionBar;

    /// <summary>Production 物体的缩放比例 </summary>
    public Vector3 productionBarSize;

    /// <summary>Production 物体的Local坐标 </summary>
    public Vector3 productionBarPos;
    #endregion

    #region 属性
    public int DoorPos
    {
        get
        {
            // The cell two columns to the right of the building's own cell, in the same row.
            return WJ_Math.CalculateIndex(Raw, Column + 2, Map.Columns);
        }
    }
    #endregion

    #region 方法
    public override void Init(int raw, int column, bool isBuild)
    {
        base.Init(raw, column, isBuild);

        productionBarObj = ObjectPools.self.GetNeedObject("Production");
        productionBarObj.transform.parent = mTransform;
        // While upgrading, the bar sits 0.6 higher than the configured position.
        productionBarObj.transform.localPosition = IsUpgrade ? new Vector3(productionBarPos.x, productionBarPos.y + 0.6f, productionBarPos.z) : productionBarPos;
        productionBarObj.transform.localScale = productionBarSize;
        productionTimeBar = productionBarObj.GetComponent<TimeBar>();
        productionBar = productionBarObj.GetComponent<ProductionBar>();
        productionBarObj.SetActiveRecursively(false);
    }
    #endregion
}
