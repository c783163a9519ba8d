/*
 * Handles the war room; in View mode AfterInitData cuts its secondary button list down to Clan
 * only. Select runs the whole selection sequence itself without calling base.Select. It plays the
 * select sound, hides collection prompts on resource buildings, shows bounce, flash, move arrow
 * and lawn overlays, marks its own cell, and opens the tool buttons for its upgrade state.
 * CancelUpgrade stops the work visuals, resets the upgrade flags and sends the cancel request.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 作战室
/// </summary>
public class Army_05 : ArmyBuilding
{
    #region 变量
    public List<ButtonName> btnTypeList2 = new List<ButtonName>();
    #endregion

    #region 方法
    public override void AfterInitData(string data)
    {
        if (Map.M_BattleMode == BattleMode.View)
        {
            btnTypeList2.Clear();
            btnTypeList2.Add(ButtonName.Clan);
        }
    }

    #region Select 显示数据
    /// <summary>
    /// 显示数据
    /// </summary>
    public override void Select()
    {
        if (MusicManagers.self != null)
        {
            MusicManagers.self.PlaySelectBuilding();
        }

        // Any resource building showing a collection prompt has it hidden before this selection
        // takes over.
        for (int i = 0; i != Map.ResourceBuildingList.Count; ++i)
        {
            ResourceBuilding temp = Map.ResourceBuildingList[i] as ResourceBuilding;

            if (temp.IsShowCollection)
            {
                temp.HideCollection();
            }
        }

        SetBounce();

        SetColorFlash();

        ShowMoveArrow();

        // Lawn overlays are fetched once and reused on later selections.
        if (lawn == null)
        {
            lawn = GetGameObject(mLawnRange.ToString());
        }

        if (lawn_red == null)
        {
            lawn_red = GetGameObject(mLawnRange.ToString() + "_red");
        }

        lawn.transform.parent = mTransform;
        lawn.transform.localPosition = Vector3.forward;

        lawn_red.transform.parent = mTransform;
        lawn_red.transform.localPosition = Vector3.forward;

        // 设置草坪尺寸
        SetArrowPos((byte)M_LawnRange + 1);

        // Marks the building's own cell as BuildingType.None.
        Map.MapsInfos[WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].M_BuildingType = BuildingType.None;

        // 选中当前物体时 工具按钮显示所有可用选项
        if (LeftUpgradeTime == 0)
        {
            // With no upgrade time left the normal buttons show; while upgrading, the
            // after-upgrade list shows.
            tempBtnTypeList = btnTypeList;
        }
        else
        {
            tempBtnTypeList = btnTypeList_afterUpgrade;
        }

        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.PlayInit(tempBtnTypeList);
            ToolsManagers.self.Play(true);
        }

        if (LineRange.self != null)
        {
            StartCoroutine(LineRange.self.HideLineRange());
        }
    }
    #endregion

    #region CancelUpgrade 取消升级
    /// <summary>
    /// 取消升级
    /// </summary>
    public override void CancelUpgrade()
    {
        // 立即停止 工人工作
        if (M_WorkerHouse != null)
        {
            M_WorkerHouse.StopWork();
        }

        // 关闭 围栏
        if (fenceObj != null)
        {
            fenceObj.SetActiveRecursively(false);
        }

        // 关闭倒计时条
        if (timeObj != null)
        {
            timeObj.SetActiveRecursively(false);
        }

        // Flags are set to a finished, non-upgrading state before the button list is rebuilt and
        // the request is submitted.
        IsConstructionFinish = true;
        IsConstructioning = false;
        LeftUpgradeTime = 0;
        IsUpgrade = false;

        tempBtnTypeList = btnTypeList;

        ToolsManagers.self.PlayInit(tempBtnTypeList);

        SubmitData("cancelStructureUpgradeReq", "Army_05.CancelUpgrade()");
    }
    #endregion

    #region 按钮 “Clan”
    /// <summary>
    /// 按钮 “Clan”
    /// </summary>
    public override void Button_Clan()
    {
        Debug.Log("Line 14 ---< " + mTransform.name + " >--- | Method : Button_Clan() !");
    }
    #endregion

    #region 按钮 “RequestTroops”
    /// <summary>
    /// 按钮 “RequestTroops”
    /// </summary>
    public override void Button_RequestTroops()
    {
        Debug.Log("Line 19 ---< " + mTransform.name + " >--- | Method : Button_RequestTroops() !");
    }
    #endregion
    #endregion
}
