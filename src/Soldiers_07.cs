/*
 * A hovering healer: InitData lifts the model 0.5 units, starts a ±flyHeight bob tween, lets path
 * search cross walls and closed tiles and doubles both of its ranges. Movement picks a destination
 * by status and plans a path. In AddHeal status the destination is the nearest live
 * Map.AllEnemyArmyMan entry whose MType differs from its own, found by SearchTarget.
 * UpdateMovement walks the path from its last index toward 0 and stops to heal once the target is
 * in range. UpdateAddHealToTargetArmyMan then repeats a heal pulse every AttackSpeed seconds
 * through AddHealForArmyMans. Each pulse shows a circle effect and heals every live list member
 * near the target.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_07")]
public class Soldiers_07 : ArmyMan
{
    /// <summary>
    /// Set when the unit reaches its heal target. While it is true, UpdateAddHealToTargetArmyMan
    /// runs the heal timer and pulses.
    /// </summary>
    public bool IsAddHeal { get; set; }
    TweenPosition humanModel_TweenPos;
    UIButtonTween humanModel_Tween;

    GameObject tempCircleAnim;

    /// <summary>
    /// Seconds accumulated toward the next heal pulse; AttackSpeed is subtracted at each pulse.
    /// </summary>
    float curTime_AddHeal;
    /// <summary>
    /// Facing computed once per heal session and reused for every heal clip in it.
    /// </summary>
    PlayAnimDirection addHealDirection;
    int tempTargetIndex;
    /// <summary>
    /// Bob half-amplitude: 0.05 swings the model between 0.45 and 0.55 local height.
    /// </summary>
    public float flyHeight = 0.05f;
    public float duration_CircleRange = 1;

    public override void InitData()
    {
        base.InitData();
        humanModelTrans.localPosition = Vector3.up * 0.5f;

        humanModel_TweenPos = humanModel.GetComponent<TweenPosition>();
        humanModel_Tween = humanModel.GetComponent<UIButtonTween>();

        humanModel_TweenPos.from = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y - flyHeight, humanModelTrans.localPosition.z);
        humanModel_TweenPos.to = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y + flyHeight, humanModelTrans.localPosition.z);

        humanModel_Tween.Play(true);

        mWayFinding.IsIgnoreWall = true;
        mWayFinding.IsIgnoreClose = true;

        // Both ranges are doubled here; an M_AttackRange of 2 becomes a heal radius of 4, and
        // AttackDistance 2 becomes 4.
        M_AttackRange *= 2;
        AttackDistance *= 2;
    }

    /// <summary>
    /// Plans a new path from the current tile to a destination chosen by status and starts walking
    /// it from the last path index. In AddHeal status with no eligible target it schedules a retry
    /// through WaitSearch and does not move. Any status outside the switch paths toward whatever
    /// tempRaw/tempColumn already hold.
    /// </summary>
    protected override void Movement()
    {
        // Cleared so the first step always restarts the run clip, even if it faces the same way as
        // before.
        prePlayAnimDir = PlayAnimDirection.None;

        SetBeginLocation(mWayFinding, Raw, Column);

        switch (M_SoldierStatus)
        {
            case SoldierStatus.Idle:
                CampActive(ref tempRaw, ref tempColumn);
                mWayFinding.IsSearchWayTarget = false;
                break;
            case SoldierStatus.GoBack:
                CampActive(ref tempRaw, ref tempColumn);
                mWayFinding.IsSearchWayTarget = false;
                // GoBack is turned into Idle as soon as the camp destination has been chosen.
                M_SoldierStatus = SoldierStatus.Idle;
                break;
            case SoldierStatus.AddHeal:
                mWayFinding.IsSearchWayTarget = true;
                if (!SearchTarget(ref tempRaw, ref tempColumn))
                {
                    StartCoroutine(WaitSearch());
                    return;
                }
                
                break;
            case SoldierStatus.Defense:
                GetRandomPos(ref tempRaw, ref tempColumn);
                mWayFinding.IsSearchWayTarget = false;
                break;
        }

        SetEndLocation(mWayFinding, tempRaw, tempColumn);

        //寻找路线
        if (GenericPathing(mWayFinding))
        {
            IsMovement = true;
            // Walking starts at the last index, and UpdateMovement counts down toward 0.
            moveIndex = (short)(mWayFinding.MyPath.Count - 1);
        }
        else
            Debug.LogWarning("Line 75 ---< " + MType + ".cs >--- | Warning : GenericPathing is failed !");
    }

    /// <summary>
    /// Picks the nearest live Map.AllEnemyArmyMan entry with a different MType by Manhattan tile
    /// distance, stores it as TargetArmyMan and returns its tile through the ref parameters. Ties
    /// keep the earlier entry, since only strictly smaller distances replace it. From (0,0),
    /// candidates at (2,1) and (0,3) both score 3, and the one listed first wins.
    /// </summary>
    protected override bool SearchTarget(ref byte tempRaw, ref byte tempColumn)
    {
                int min = 0, minDistance = 0, closeByEnemy = 0;
        if (Map.AllEnemyArmyMan.Count == 0)
        {
            min = -1;
            return false;
        }

        // The first pass seeds min and minDistance with the first eligible entry, so the
        // comparison below starts from a real candidate.
        for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
        {
            if (!Map.AllEnemyArmyMan[i].IsDead && Map.AllEnemyArmyMan[i].MType != MType)
            {
                minDistance = Mathf.Abs(Map.AllEnemyArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllEnemyArmyMan[i].Column - Column);
                min = i;
                break;
            }
        }

        // The second pass counts ineligible entries. If all entries are ineligible, min never held
        // a valid index and is forced to -1 below.
        for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
        {
            if (Map.AllEnemyArmyMan[i].IsDead || Map.AllEnemyArmyMan[i].MType == MType)
            {
                closeByEnemy++;
            }
            else if (minDistance > Mathf.Abs(Map.AllEnemyArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllEnemyArmyMan[i].Column - Column))
            {
                minDistance = Mathf.Abs(Map.AllEnemyArmyMan[i].Raw - Raw) + Mathf.Abs(Map.AllEnemyArmyMan[i].Column - Column);
                min = i;
            }
        }
        

        if (closeByEnemy == Map.AllEnemyArmyMan.Count)
        {
            min = -1;
        }

        if (min == -1)
        {
            // With no target, the animation stops and the false result makes Movement schedule a
            // retry.
            mAnimation.Stop();
            return false;
        }

 
        TargetArmyMan = Map.AllEnemyArmyMan[min];
        tempRaw = TargetArmyMan.Raw;
        tempColumn = TargetArmyMan.Column;
        return true;
    }

    protected override void UpdateMovement()
    {
        if (IsMovement && !movement.IsStop)
        {
            // A dead heal target ends the walk at once through the wait-stop path instead of
            // finishing the step.
            if (TargetArmyMan != null && TargetArmyMan.IsDead)
            {
                IsMovement = false;
                IsWaitStop = true;
                UpdateWaitSotpMovement();
                return;
            }

            // The next tile is one index lower, clamped at 0 so the final step aims at the current
            // tile.
            preMoveIndex = (short)(moveIndex - 1);
            preMoveIndex = (short)Mathf.Clamp(preMoveIndex, 0, mWayFinding.MyPath.Count);

            MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

            tempPreMoveIndex = preMoveIndex;
            tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex, 0, mWayFinding.MyPath.Count);

            mPlayAnimDir = CalculationAnimPlayDir(Raw, Column, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Raw,
                                                               Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Column);
            if (prePlayAnimDir != mPlayAnimDir)
            {
                // The run clip changes only on a direction change; right-facing directions mirror
                // the left clips with a negative x scale.
                switch (mPlayAnimDir)
                {
                    case PlayAnimDirection.LeftTop:
                        mAnimation.Play(headName + "_1_Run_LeftTop");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Left:
                        mAnimation.Play(headName + "_1_Run_Left");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.LeftBottom:
                        mAnimation.Play(headName + "_1_Run_LeftBottom");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Top:
                        mAnimation.Play(headName + "_1_Run_Top");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Bottom:
                        mAnimation.Play(headName + "_1_Run_Bottom");
                        mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.RightTop:
                        mAnimation.Play(headName + "_1_Run_LeftTop");
                        mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.Right:
                        mAnimation.Play(headName + "_1_Run_Left");
                        mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                        break;
                    case PlayAnimDirection.RightBottom:
                        mAnimation.Play(headName + "_1_Run_LeftBottom");
                        mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                        break;
                }
                SetHumanImagePos("Run", mPlayAnimDir);
            }
            prePlayAnimDir = mPlayAnimDir;

            speed = movementSpeed * GetSpeedFactor();
            // A diagonal step moves at speed / 0.7 and a straight one at speed * 2. Path positions
            // here are passed on without a z offset.
            tempSpeed = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw && Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column
                                     ? speed / 0.7f : speed * 2;
            tempTempSpeed = tempSpeed;

            movement.SetMovement(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Position, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Position, tempTempSpeed);

            // Decremented after the segment is queued, so the next call enters the tile just
            // targeted.
            moveIndex--;

            // The life bar and buff holder are kept at z -500 on every step.
            lifeObj.transform.position = new Vector3(lifeObj.transform.position.x, lifeObj.transform.position.y, -500);
			buffParent.transform.position = new Vector3(buffParent.transform.position.x, buffParent.transform.position.y, -500);
            movement.IsMovement = true;

            //是否治疗兵种
            if (TargetArmyMan != null && (Raw >= TargetArmyMan.Raw - AttackDistance && Raw <= TargetArmyMan.Raw + AttackDistance) &&
               (Column >= TargetArmyMan.Column - AttackDistance && Column <= TargetArmyMan.Column + AttackDistance))
            {
                // A row/column box of ±AttackDistance gates the exact test on squared
                // local-position distance. With AttackDistance 4 after doubling, the target must
                // be within 4 local units. On success the walk ends and the first heal pulse is
                // applied at once.
                tempIndex = WJ_Math.CalculateIndex(Raw, Column, Map.Columns);
                tempTargetIndex = WJ_Math.CalculateIndex(TargetArmyMan.Raw, TargetArmyMan.Column, Map.Columns);
                if ((Map.MapsInfos[tempIndex].LocalPosition - Map.MapsInfos[tempTargetIndex].LocalPosition).sqrMagnitude <= (AttackDistance * AttackDistance))
                {
                    IsMovement = false; 
                    IsAddHeal = true;
                    isCalculateAttackDirection = true;
                    // The timer starts at 0, so the next pulse comes a full AttackSpeed later.
                    curTime_AddHeal = 0;
                    AddHealForArmyMans(TargetArmyMan);
                }

            }

       
            // End of path: Idle and GoBack reset moveIndex to 0 before snapping, while AddHeal
            // snaps to index 0 without resetting it.
            if (moveIndex <= 0)
            {
                IsMovement = false;
                switch (M_SoldierStatus)
                {
                    case SoldierStatus.Idle:

                        // 移动完成强制校正人物坐标，防止移动误差
                        moveIndex = 0;
                        MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[0]].Raw, Map.MapsInfos[mWayFinding.MyPath[0]].Column);
			            StartCoroutine("Idle");
                        break;
                   case SoldierStatus.GoBack:

                        // 移动完成强制校正人物坐标，防止移动误差
                        moveIndex = 0;
                        MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[0]].Raw, Map.MapsInfos[mWayFinding.MyPath[0]].Column);
                        StartCoroutine("Idle");
                       M_SoldierStatus = SoldierStatus.Idle;
                        break;

                   
                    case SoldierStatus.AddHeal:
                        // 移动完成强制校正人物坐标，防止移动误差
                        MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[0]].Raw, Map.MapsInfos[mWayFinding.MyPath[0]].Column);

                        // AddHeal arrival hands off to WaitSomeFrame and does not heal directly.
                        StartCoroutine(WaitSomeFrame());
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Runs while IsAddHeal is set and accumulates time. It turns toward the target once per
    /// session. Every AttackSpeed seconds it either plays the heal clip and heals again, re-plans
    /// if the target has died, or re-plans through Movement if the target has left the
    /// AttackDistance box.
    /// </summary>
    void UpdateAddHealToTargetArmyMan()
    {
        if (IsAddHeal && !movement.IsStop)
        {
            curTime_AddHeal += Time.deltaTime;
            // A target that died mid-session ends the session: state is cleared, Raw/Column are
            // reset to the current path tile and WaitSomeFrame is started.
            if (TargetArmyMan != null && TargetArmyMan.IsDead)
            {
                IsAddHeal = false;
                TargetArmyMan.IsDead = true;
                TargetArmyMan = null;
                curTime_AddHeal = 0;
                Raw = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw;
                Column = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column;
                StartCoroutine(WaitSomeFrame());
            }

            // Facing is computed only once after isCalculateAttackDirection is set. The stop pose
            // for that direction then shows until the first pulse clip plays.
            if (isCalculateAttackDirection)
            {
                isCalculateAttackDirection = false;
                addHealDirection = CalculationAnimPlayDir(Map.MapsInfos[WJ_Math.CalculateIndex(TargetArmyMan.Raw, TargetArmyMan.Column, Map.Columns)].LocalPosition, Map.MapsInfos[WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition);

                mAnimation.Stop();
                PlayStopAnimation(addHealDirection);
            }

            if (curTime_AddHeal >= AttackSpeed)
            {
                // Subtracting keeps the overshoot: with AttackSpeed 1 and 1.02 s accumulated, 0.02
                // s carries into the next interval.
                curTime_AddHeal -= AttackSpeed;
                if (TargetArmyMan != null && (Raw >= TargetArmyMan.Raw - AttackDistance && Raw <= TargetArmyMan.Raw + AttackDistance) &&
                        (Column >= TargetArmyMan.Column - AttackDistance && Column <= TargetArmyMan.Column + AttackDistance))
                {
                    // Right-facing heal clips reuse the left ones, mirrored on x.
                    switch (addHealDirection)
                    {
                        case PlayAnimDirection.LeftTop:
                            mAnimation.Play(headName + "_1_Attack_LeftTop");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Left:
                            mAnimation.Play(headName + "_1_Attack_Left");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.LeftBottom:
                            mAnimation.Play(headName + "_1_Attack_LeftBottom");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Top:
                            mAnimation.Play(headName + "_1_Attack_Top");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Bottom:
                            mAnimation.Play(headName + "_1_Attack_Bottom");
                            mAnimation.scale = new Vector3(originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.RightTop:
                            mAnimation.Play(headName + "_1_Attack_LeftTop");
                            mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.Right:
                            mAnimation.Play(headName + "_1_Attack_Left");
                            mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                            break;
                        case PlayAnimDirection.RightBottom:
                            mAnimation.Play(headName + "_1_Attack_LeftBottom");
                            mAnimation.scale = new Vector3(-originScale.x, originScale.y, originScale.z);
                            break;
                    }
                    SetHumanImagePos("Attack", addHealDirection);

                    // The target is checked again after the clip: if it is dead, the unit re-plans
                    // from its current path tile; if it is alive, another pulse is applied.
                    if (TargetArmyMan != null)
                    {
                        if (TargetArmyMan.IsDead)
                        {
                            IsAddHeal = false;
                            Raw = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw;
                            Column = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column;
                            
                            Movement();
                        }
                        else
                        {
                            AddHealForArmyMans(TargetArmyMan);
                        }
                    }
                }
                else
                {
                    // The target has left the range box, so a fresh path is planned.
                    Movement();
                }
            }
        }
    }

    /// <summary>
    /// Snaps to the current path tile, shows a HealRangeCircle effect at the target's tile and
    /// heals every live AllEnemyArmyMan entry within M_AttackRange of that tile. The target itself
    /// is included when it is live and in that list, since its own distance is 0.
    /// </summary>
    void AddHealForArmyMans(ArmyMan targetArmyMan)
	{
        moveIndex = (short) Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);

        MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

        // An empty list logs a warning and returns before any effect is spawned.
        if (Map.AllEnemyArmyMan.Count == 0)
        {
            Debug.LogWarning("Line 351 ---< " + mTransform.name + " >--- | Warning : Map.AllEnemyArmyMan.Count == 0 !");
            return;
        }

        tempTargetIndex = WJ_Math.CalculateIndex(targetArmyMan.Raw, targetArmyMan.Column, Map.Columns);

        // Reuses an idle circle effect from the hidden pool by removing and reactivating it;
        // otherwise a new one comes from ObjectPools.
        if (Map.HideObjPools.TryGetValue("HealRangeCircle", out tempList) && tempList.Count > 0)
        {
            tempCircleAnim = tempList[0];
            tempList.RemoveAt(0);
            tempCircleAnim.SetActiveRecursively(true);
        }
        else
        {
            tempCircleAnim = ObjectPools.self.GetNeedObject("HealRangeCircle");
        }
        // The effect sits 0.6 above the target's tile and 5 further along z.
        tempCircleAnim.transform.position = new Vector3(Map.MapsInfos[tempTargetIndex].Position.x, Map.MapsInfos[tempTargetIndex].Position.y + 0.6f, Map.MapsInfos[tempTargetIndex].Position.z + 5f);
        tempCircleAnim.GetComponent<HeroSkillEffect>().Play("HealRangeCircle");

        for (int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
        {
            // A cheap row/column box of ±M_AttackRange comes first, then squared local-position
            // distance is compared with M_AttackRange squared.
            if (!Map.AllEnemyArmyMan[i].IsDead &&
                (Map.AllEnemyArmyMan[i].Raw >= targetArmyMan.Raw - M_AttackRange && Map.AllEnemyArmyMan[i].Raw <= targetArmyMan.Raw + M_AttackRange) && 
                (Map.AllEnemyArmyMan[i].Column >= targetArmyMan.Column - M_AttackRange && Map.AllEnemyArmyMan[i].Column <= targetArmyMan.Column + M_AttackRange))
            {
                tempIndex = WJ_Math.CalculateIndex(Map.AllEnemyArmyMan[i].Raw, Map.AllEnemyArmyMan[i].Column, Map.Columns);
                if ((Map.MapsInfos[tempIndex].LocalPosition - Map.MapsInfos[tempTargetIndex].LocalPosition).sqrMagnitude <= (M_AttackRange * M_AttackRange))
                {
                    // The heal per pulse is CurePerSecond * AttackSpeed truncated to int: 12 * 1.5
                    // gives 18, and 7 * 0.5 = 3.5 becomes 3.
                    Map.AllEnemyArmyMan[i].AddBlood((int) (CurePerSecond * AttackSpeed));
                }
            }
        }
	}

    /// <summary>
    /// No attack update runs for this unit; the heal update takes its place between movement and
    /// life-bar handling.
    /// </summary>
    protected override void UpdateOperator()
    {
        UpdateMovement();
        UpdateAddHealToTargetArmyMan();
        UpdateHideLifeBar();
    }

    /// <summary>
    /// Retry used when SearchTarget finds nothing. Movement searches again after 0.5 s and can
    /// schedule this coroutine again if it still finds nothing.
    /// </summary>
    IEnumerator WaitSearch()
    {
        yield return new WaitForSeconds(0.5f);
        Movement();
    }
}
