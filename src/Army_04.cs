/*
 * Runs the garrison building that holds a defending hero. In defense mode, Update checks about
 * once a second for a live enemy whose squared distance from this building's cell falls inside the
 * warning ring set by ArmyBuilding.InitData. On a hit it stops the timer and starts the first
 * defender linked to this building, and ResetDefenseMode re-arms the timer. ShowSelectHero
 * replaces the current hero after an optional frame delay: in battle mode it hands the hero to the
 * managers, otherwise it spawns and walks it here. Selecting draws the warning circles and
 * finishing a move hides them.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 驻军营地
/// </summary>
public class Army_04 : ArmyBuilding
{
    #region 变量
    /// <summary>
    /// Bounds for random camp offsets. With Unity's exclusive max, offset magnitudes run from 2 to
    /// 5.
    /// </summary>
    private const int min = 2;
    private const int max = 6;

    GameObject whiteCircle;
    GameObject redCircle;

    // 如果是防守模式下
    private bool isDefenseMode = false;
    /// <summary>
    /// Timer state for Update. curTime accumulates frame time, isTime gates whether checks run,
    /// duration is the check interval in seconds, and enemyDis holds the last squared distance.
    /// </summary>
    private float curTime = 0f;
    private float enemyDis;
    private bool isTime = true;
    private float duration = 1f;
    #endregion

    #region 属性
    /// <summary>
    /// 兵营战场内的随机坐标
    /// </summary>
    public int RandomPosInCamp
    {
        get
        {
            int addRaw = 0;
            int addColumn = min;
            int tempRd = 0;
            int index = 0;

            // 循环10次去找空地，（补丁）
            for (int i = 0; i != 10; ++i)
            {
                // Up to 10 random cells are tried, and the first whose cell state is 0 is
                // returned.
                addRaw = UnityEngine.Random.Range(min, max);
                addColumn = UnityEngine.Random.Range(min, max);
                tempRd = UnityEngine.Random.Range(0, 2);
                addRaw = tempRd == 0 ? addRaw : -addRaw;
                tempRd = UnityEngine.Random.Range(0, 2);
                addColumn = tempRd == 0 ? addColumn : -addColumn;
                // index is recomputed on each try. If all 10 tries fail, the final return gives
                // the cell from the last try.
                index = WJ_Math.CalculateIndex(addRaw + Raw, addColumn + Column, Map.Columns);

                // 找到空地， 立即返回
                if ((byte)(Map.MapsInfos[index].M_CellState) == 0)
                {
                    return index;
                }
            }

            // 没有找到空地，执行下面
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
            int add = UnityEngine.Random.Range(min, max);
            int tempRd = UnityEngine.Random.Range(0, 2);
            add = tempRd == 0 ? add : -add;
            // Same ±2 to ±5 offset scheme as RandomPosInCamp, on one axis.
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
            int add = UnityEngine.Random.Range(min, max);
            int tempRd = UnityEngine.Random.Range(0, 2);
            add = tempRd == 0 ? add : -add;
            return (byte)(add + Column);
        }
    }

    /// <summary>
    /// 驻兵营的防守英雄
    /// </summary>
    public ArmyMan M_Hero { get; set; }
    #endregion

    #region 方法

    /// <summary>
    /// 中心update， 如果是防守模式下， 警戒范围内有敌方士兵出现 ， 则自动杀出去战斗
    /// </summary>
    void Update()
    {
        // Runs only in defense mode while the timer is armed. A found enemy and FindTarget both
        // disarm it.
        if (isDefenseMode && isTime)
        {
            curTime += Time.deltaTime;

            if (curTime >= duration)
            {
                // Subtracting rather than zeroing keeps the leftover time, so 1.03 s becomes 0.03
                // s toward the next check.
                curTime -= duration;

                if (FindEnemy())
                {
                    isTime = false;
                    curTime = 0f;

                    // Only the first defender whose CampHeroBuilding is this building is started.
                    for (int i = 0; i != Map.AllDefenseArmyMan.Count; ++i)
                    {
                        if (Map.AllDefenseArmyMan[i].CampHeroBuilding == this)
                        {
                            Map.AllDefenseArmyMan[i].StartDefense();
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 找敌方士兵
    /// </summary>
    private bool FindEnemy()
    {
        for (int i = 0; i != Map.AllEnemyArmyMan.Count; ++i)
        {
            // Null and dead enemies are skipped.
            if (Map.AllEnemyArmyMan[i] == null || Map.AllEnemyArmyMan[i].IsDead)
            {
                continue;
            }

            // Squared distance between the local positions of the enemy's cell and this building's
            // cell, comparable with the squared radii without a square root.
            enemyDis = (Map.MapsInfos[WJ_Math.CalculateIndex(Map.AllEnemyArmyMan[i].Raw,
                                                            Map.AllEnemyArmyMan[i].Column,
                                                            Map.Columns)].LocalPosition
                       - Map.MapsInfos[WJ_Math.CalculateIndex(Raw,
                                                              Column,
                                                              Map.Columns)].LocalPosition).sqrMagnitude;


            // Inclusive ring check: with radii 3 and 8 it matches squared distances from 9 to 64.
            // An enemy nearer than the low radius is not reported.
            if (enemyDis >= lowWarningAreSqt && enemyDis <= highWarningAreaSqt)
            {
                return true;
            }
        }

        return false;
    }

    public void InitMode()
    {
        // Defense mode is on for every battle mode except Attacking and View.
        isDefenseMode = Map.M_BattleMode == BattleMode.Attacking || Map.M_BattleMode == BattleMode.View ? false : true;
    }

    #region  ShowSelectHero 显示选中英雄
    /// <summary>
    /// 显示选中英雄
    /// </summary>
    /// <param name="heroName">英雄名称</param>
    /// <param name="starLevel">英雄星级</param>
    /// <param name="level">英雄级别</param>
    /// <param name="uid">唯一ID</param>
    /// <param name="equipInfo">装备信息</param>
    /// <param name="delayFrames">延迟帧</param>
    public void ShowSelectHero(AllSoldierNames heroName, int starLevel, int level, string uid, string equipInfo, int delayFrames)
    {
        // The previous hero is hidden before the new one is scheduled.
        HideSelectHero();

        StartCoroutine(ShowSelectHeroAsync(heroName, starLevel, level, uid, equipInfo, delayFrames));
    }
    #endregion

    #region ShowSelectHeroAsync 显示选中英雄_的_IEnumerator
    /// <summary>
    /// 显示选中英雄_的_IEnumerator
    /// </summary>
    /// <param name="heroName">英雄名称</param>
    /// <param name="starLevel">英雄星级</param>
    /// <param name="level">英雄级别</param>
    /// <param name="uid">唯一ID</param>
    /// <param name="equipInfo">装备信息</param>
    /// <param name="delayFrames">延迟帧</param>
    private IEnumerator ShowSelectHeroAsync(AllSoldierNames heroName, int starLevel, int level, string uid, string equipInfo, int delayFrames)
    {
        // Negative delays are clamped to 0 so the != loop below ends.
        delayFrames = delayFrames < 0 ? 0 : delayFrames;

        // 延迟某些帧
        for (int i = 0; i != delayFrames; ++i)
        {
            yield return null;
        }

        // The spawn cell is picked after the delay has passed.
        int posIndex = RandomPosInCamp;

        // 作为黑暗盟军上阵   CampBuilding Dark Heros
        if (Map.IsBattleMode)
        {
            // In battle mode the managers create the hero from this building and cell, and M_Hero
            // is not set here.
            Managers.self.GenericHerosUseDefense(heroName, starLevel, level, uid, equipInfo, this, posIndex);
        }

        // 作为士兵上阵
        else
        {
            GameObject tempHeroObj = ObjectPools.self.GetNeedObject(heroName.ToString());
            tempHeroObj.transform.position = Map.MapsInfos[posIndex].Position;

            M_Hero = tempHeroObj.GetComponent<ArmyMan>();
            M_Hero.InitData(starLevel, level, equipInfo);
            M_Hero.UID = uid;
            M_Hero.OpenJumpMode = true;
            M_Hero.CampHeroBuilding = this;
            M_Hero.SetBeginPos(Map.MapsInfos[posIndex].Raw, Map.MapsInfos[posIndex].Column);
            M_Hero.StartMovement();

            // 英雄召回状态：阵亡英雄剩余的复活时间
            HeroInfoForUI heroInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(uid);
            // Remaining revive time is the seconds from now until heroInfo.reviverTime. It is 0
            // when there is no hero info or no time string.
            HeroRecover.self.RecoverTimeDic[heroName] = heroInfo == null || string.IsNullOrEmpty(heroInfo.reviverTime) ? 0 : (int)(DateTime.Parse(heroInfo.reviverTime) - DateTime.Now).TotalSeconds;
            HeroRecover.self.Init(tempHeroObj.transform, M_Hero);
        }
    }
    #endregion

    #region HideSelectHero 隐藏选中英雄
    /// <summary>
    /// 隐藏选中英雄
    /// </summary>
    public void HideSelectHero()
    {
        // Acts only outside battle mode, since only that path sets M_Hero.
        if (!Map.IsBattleMode && M_Hero != null)
        {
            // The hero is deactivated at once, and Map.DelayReleaseHeros takes over releasing it.
            M_Hero.gameObject.SetActiveRecursively(false);

            // 延迟释放游戏物体
            Map.DelayReleaseHeros(M_Hero);

            M_Hero = null;
        }
    }
    #endregion

    #region 重写 Select
    public override void Select()
    {
        base.Select();

        if (highWarningArea > 0)
        {
            whiteCircle = GetGameObject("WarningRange_White");
            whiteCircle.transform.parent = mTransform;
            whiteCircle.transform.localPosition = Vector3.forward;
            // Circle scale is 2.6 per radius unit, so highWarningArea 8 gives 20.8. The high
            // radius is already one above the configured value.
            whiteCircle.GetComponent<tk2dSprite>().scale = new Vector3(highWarningArea * 2.6f, highWarningArea * 2.6f, 1f);
            whiteCircle.active = true;
            whiteCircle.GetComponent<WJ_TweenScaleEx>().Play();
        }

        if (lowWarningArea > 0)
        {
            redCircle = GetGameObject("WarningRange_Red");
            redCircle.transform.parent = mTransform;
            redCircle.transform.localPosition = Vector3.forward;
            redCircle.GetComponent<tk2dSprite>().scale = new Vector3(lowWarningArea * 2.6f, lowWarningArea * 2.6f, 1f);
            redCircle.active = true;
            redCircle.GetComponent<WJ_TweenScaleEx>().Play();
        }
    }
    #endregion

    #region 重写 MoveFinish
    /// <summary>
    /// Hides whichever circles Select created; circles never created are still null and are
    /// skipped.
    /// </summary>
    public override void MoveFinish()
    {
        base.MoveFinish();

        if (whiteCircle != null)
        {
            whiteCircle.active = false;
        }

        if (redCircle != null)
        {
            redCircle.active = false;
        }
    }
    #endregion

    /// <summary>
    /// 重置防守模式
    /// </summary>
    public void ResetDefenseMode()
    {
        // Re-arms the timer so Update resumes checking from zero.
        isTime = true;
        curTime = 0f;
    }

    /// <summary>
    /// 立即开始寻找敌方英雄
    /// </summary>
    public void FindTarget()
    {
        // Disarms the timer so Update stops checking.
        isTime = false;
        curTime = 0f;
    }
    #endregion
}
