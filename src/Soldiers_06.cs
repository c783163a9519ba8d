/*
 * A hovering ranged unit: InitData lifts the model 1.5 units, starts a bob tween between
 * ±flyHeight around that height and lets path search cross walls and closed tiles. UpdateOperator
 * runs each update and steps the unit along mWayFinding.MyPath from high index toward 0. On each
 * step it plays direction-specific run clips and decides whether to stop for a dead target, a
 * fleeing enemy, an enemy or building in range, or the end of the path. Attacks on enemies and
 * buildings both go through Shoot. Shoot takes a "_Ball" projectile from the hidden pool or
 * ObjectPools and sets it up as a Soldiers_06_Ball aimed at the enemy or at a random tile near the
 * building.
 */
using UnityEngine;


[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_06")]
public class Soldiers_06 : ArmyMan
{
   
    /// <summary>
    /// Reassigned on every Shoot call to the projectile being set up.
    /// </summary>
    GameObject tempMagicArrow;
    TweenPosition humanModel_TweenPos;
    UIButtonTween humanModel_Tween;

    /// <summary>
    /// Half the bob amplitude: the tween runs from base height minus this to base height plus this,
    /// so 0.1 gives a 0.2-unit swing around 1.5.
    /// </summary>
    public float flyHeight = 0.1f;

    public override void InitData()
    {
        base.InitData();
        // Must come before the tween setup below, because the tween endpoints are taken from this
        // raised local position.
        humanModelTrans.localPosition = Vector3.up * 1.5f;

        humanModel_TweenPos = humanModel.GetComponent<TweenPosition>();
        humanModel_Tween = humanModel.GetComponent<UIButtonTween>();

        humanModel_TweenPos.from = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y - flyHeight, humanModelTrans.localPosition.z);
        humanModel_TweenPos.to = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y + flyHeight, humanModelTrans.localPosition.z);

        // Starts the hover tween playing forward once its endpoints are set.
        humanModel_Tween.Play(true);

        // With both flags set, the path search can cross walls and closed tiles.
        mWayFinding.IsIgnoreWall = true;
        mWayFinding.IsIgnoreClose = true;
    }

    /// <summary>
    /// Advances one path step per call while IsMovement is set and movement.IsStop is false. The
    /// path is walked from high index to low: moveIndex is the tile being entered and moveIndex - 1
    /// the next one. Each call snaps Raw/Column to the current tile, updates the run clip on a
    /// direction change and hands a segment to movement. It then checks whether to stop for an
    /// enemy, a building or the end of the path.
    /// </summary>
    protected override void UpdateMovement()
    {
        if (IsMovement && !movement.IsStop)
        {
            // A vanished building or dead enemy aborts the walk. Both targets are cleared, the
            // unit snaps to its current path tile and the Wait coroutine takes over before any
            // further step.
            if ((targetBuilding != null && !targetBuilding.IsExist) || (targetEnemy != null && targetEnemy.IsDead))
            {
                IsMovement = false;
                targetBuilding = null;
                targetEnemy = null;

                // Clamped before indexing MyPath, since moveIndex is decremented on every step.
                moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
                MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
                StartCoroutine(Wait());
                return;
            }

            // The next tile is one index lower. Clamping at 0 makes the final step point at the
            // current tile itself.
            preMoveIndex = (short)(moveIndex - 1);
            preMoveIndex = (short)Mathf.Clamp(preMoveIndex, 0, mWayFinding.MyPath.Count);

            MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

            // 检测是否朝着敌人走，如果走远了就停止移动
            if (TargetIsHuman && targetEnemy != null)
            {
                // Manhattan distance in tiles; an enemy at (5,8) seen from (3,4) gives 2 + 4 = 6.
                distanceByHuman = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
                // The counter rises each step the distance grows; on the third such step the
                // path is recomputed from the current tile.
                if (preDistanceByHuman < distanceByHuman)
                {
                    enemyFarWayTimes++;
                }
                preDistanceByHuman = distanceByHuman;
                // The counter is reset before re-planning, so the new path starts counting from
                // zero.
                if (enemyFarWayTimes == 3)
                {
                    enemyFarWayTimes = 0;
                    IsMovement = false;
                    Movement();
                    return;
                }else
                // 在敌人的攻击范围内停止移动
                if (distanceByHuman <= AttackDistance * 2)
                {
                    IsMovement = false;

                    switch (M_SoldierStatus)
                    {
                        case SoldierStatus.Attack:
                            IsAttack = true;
                            isCalculateAttackDirection = true;
                            // Enemy attacks seed the attack timer with BeginAttackEnemySpeed,
                            // while building attacks further down seed it with 0.
                            curTime_attack = BeginAttackEnemySpeed;
                            break;
                        case SoldierStatus.Defense:
                            IsAttack = true;
                            isCalculateAttackDirection = true;
                            curTime_attack = BeginAttackEnemySpeed;
                            break;
                    }
                    return;
                }
            }

            tempPreMoveIndex = preMoveIndex;
            tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex, 0, mWayFinding.MyPath.Count);

            // The direction from the current tile to the next one selects the run clip and whether
            // it is mirrored.
            mPlayAnimDir = CalculationAnimPlayDir(Raw, Column, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Raw,
                                                               Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Column);
            // The clip is restarted only on a direction change, so it keeps playing across
            // consecutive steps that go the same way.
            if (prePlayAnimDir != mPlayAnimDir)
            {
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
                    // Right-facing directions reuse the left clips and flip the x scale instead of
                    // using clips of their own.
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
            // A diagonal step (both row and column change) uses speed / 0.7, a straight step uses
            // speed * 2. With speed 1 that is about 1.43 versus 2.
            tempSpeed = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw && Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column
                                     ? speed  / 0.7f : speed * 2;
            tempTempSpeed = tempSpeed;

            // Both tile positions are offset by -10 on z before the segment is handed to movement.
            movement.SetMovement(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Position + Vector3.forward * -10, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Position + Vector3.forward * -10, tempTempSpeed);
            
            // Decremented after the segment is queued, so the next call enters the tile just
            // targeted.
            moveIndex--;

            // The life bar and buff holder are held at z -500 on each step, the same depth Shoot
            // uses for projectiles.
            lifeObj.transform.position = new Vector3(lifeObj.transform.position.x, lifeObj.transform.position.y, -500);
			buffParent.transform.position = new Vector3(buffParent.transform.position.x, buffParent.transform.position.y, -500);
            movement.IsMovement = true;

            //是否攻击建筑
            if (targetBuilding != null && (Raw >= targetBuilding.Raw - AttackDistance * 2f && Raw <= targetBuilding.Raw + AttackDistance * 2f) && 
               (Column >= targetBuilding.Column - AttackDistance * 2f && Column <= targetBuilding.Column + AttackDistance * 2f))
            {
                // A row/column box of ±AttackDistance * 2 gates this exact test, which compares
                // squared local-position distance with AttackDistance squared. With AttackDistance
                // 2, the building's tile must be within 2 local units.
                if ((Map.MapsInfos[WJ_Math.CalculateIndex(targetBuilding.Raw, targetBuilding.Column, Map.Columns)].LocalPosition - Map.MapsInfos[WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition).sqrMagnitude <= (AttackDistance * AttackDistance))
                {
                    IsMovement = false;
                    IsAttack = true;
                    isCalculateAttackDirection = true;
                    curTime_attack = 0;
                }
            }

            // End of path: the unit snaps to the final tile and the next action depends on status.
            // Idle starts the Idle coroutine and GoBack defers to GoBackInUpdateMovement.
            if (moveIndex <= 0)
            {
                IsMovement = false;
                moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
                // 移动完成强制校正人物坐标，防止移动误差
                MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
                switch (M_SoldierStatus)
                {
                    case SoldierStatus.Idle:
                        StartCoroutine("Idle");
                        break;
                    case SoldierStatus.GoBack:
                        GoBackInUpdateMovement();
                        break;
                    case SoldierStatus.Attack:
                        // A human target still farther than AttackDistance * 2 tiles triggers a
                        // new path instead of an attack.
                        if (TargetIsHuman)
                        {
                            if (Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column) <= AttackDistance * 2)
                            {
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = BeginAttackEnemySpeed;
                            }
                            else
                                Movement();
                        }
                        else
                        {
                            IsAttack = true;
                            isCalculateAttackDirection = true;
                            curTime_attack = 0;
                        }
                        break;
                    case SoldierStatus.Defense:
                        IsAttack = true;
                        isCalculateAttackDirection = true;
                        // Defense picks the timer seed by target kind, matching the two Attack
                        // branches above.
                        curTime_attack = TargetIsHuman ? BeginAttackEnemySpeed : 0;
                        break;
                }
            }
        }
    }

   

    /// <summary>
    /// Spawns one projectile and sets it up for the current target; an enemy target is checked
    /// before a building.
    /// </summary>
    void Shoot()
    {
        // Reuses an idle projectile from the hidden pool keyed by MType + "_Ball", removing it
        // from that list and reactivating it; otherwise a new one comes from ObjectPools.
        if (Map.HideObjPools.TryGetValue( MType + "_Ball", out tempList) && tempList.Count > 0)
        {
             tempMagicArrow = tempList[0];
            tempList.RemoveAt(0);
            tempMagicArrow.SetActiveRecursively(true);
        }
        else
        {
            tempMagicArrow = ObjectPools.self.GetNeedObject(MType  + "_Ball");
        }
        Soldiers_06_Ball arrow = tempMagicArrow.GetComponent<Soldiers_06_Ball>();
        if (TargetIsHuman && targetEnemy != null)
        {
            // Air units are aimed at their model transform rather than their root, so the
            // projectile goes to the raised body.
            if (targetEnemy.M_ArmyTpye == ArmyType.Air)
            {
                arrow.To = targetEnemy.HumanModelTrans.position;
                arrow.ToTarget = targetEnemy.HumanModelTrans;
            }
            else
            {
                arrow.To = targetEnemy.transform.position;
                arrow.ToTarget = targetEnemy.transform;
            }
            arrow.TargetArmyMan = targetEnemy;
            // The spawn point is one unit above the model at z -500, and From is read back from it
            // so the two agree.
            tempMagicArrow.transform.position = new Vector3(humanModelTrans.position.x, humanModelTrans.position.y + 1, -500);
            arrow.From = tempMagicArrow.transform.position;
            arrow.AttackSpeed = AttackSpeed;
            arrow.Damage = Damage;
            arrow.EnemyIsHuman = true;
            arrow.SelfIsHuman = true;
            arrow.Self_ArmyMan = this;
            arrow.Init(0.15f);
            arrow.IsFly = true;
        }
        else if (targetBuilding != null)
        {
            // Buildings of size 2x2 and 3x3 get an offset range of 1, all others 0. Unity's
            // integer Random.Range excludes its upper bound, so each axis offset is -1 or 0 for
            // those sizes and always 0 otherwise.
            int attackRange = 0;
            switch (targetBuilding.M_BuildingRange)
            {
                case BuildingRange.Area_2_2:
                    attackRange = 1;
                    break;
                case BuildingRange.Area_3_3:
                    attackRange = 1;
                    break;
            }

            int rangeRandomX = Random.Range(-attackRange, attackRange);
            int rangeRandomY = Random.Range(-attackRange, attackRange);

            // The landing tile is the building's anchor tile shifted by the random offsets, while
            // ToTarget stays the building's own transform.
            arrow.To = Map.MapsInfos[WJ_Math.CalculateIndex(targetBuilding.Raw + rangeRandomX, targetBuilding.Column + rangeRandomY, Map.Columns)].Position;
            tempMagicArrow.transform.position = new Vector3(humanModelTrans.position.x, humanModelTrans.position.y + 1, -500);
            arrow.TargetBuilding = targetBuilding;
            arrow.ToTarget = targetBuilding.transform;
            arrow.Damage = Damage;
            arrow.AttackSpeed = AttackSpeed;
            arrow.EnemyIsHuman = false;
            arrow.SelfIsHuman = true;
            arrow.Self_ArmyMan = this;
            arrow.IsWall = false;
            arrow.From = tempMagicArrow.transform.position;
            arrow.Init(0.15f);
            arrow.IsFly = true;
        }
    }

    /// <summary>
    /// Checks the enemy or the building, chosen by TargetIsHuman. A missing or dead target is
    /// cleared, the attack timer is reset and TargetDead is called; the method returns true only in
    /// that case.
    /// </summary>
    protected override bool CheckoutTargetIsDead()
    {
        if (TargetIsHuman)
        {
            if (targetEnemy == null || targetEnemy.IsDead)
            {
                targetEnemy = null;
                curTime_attack = 0;
                TargetDead();
                return true;
            }
        }
        else
        {
            if (targetBuilding == null || !targetBuilding.IsExist)
            {
                targetBuilding = null;
                curTime_attack = 0;
                TargetDead();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Building and enemy attacks both play the attack sound and fire the same projectile; the
    /// damage value travels with the projectile.
    /// </summary>
    protected override void ExecuteAttackBuilding()
    {
        PlayAttackSound();
        Shoot();
    }

    protected override void ExecuteAttackEnemy()
    {
        PlayAttackSound();
        Shoot();
    }

    /// <summary>
    /// The movement step runs before the attack update, so flags set by UpdateMovement are already
    /// in place when UpdateAttackTarget runs in the same call.
    /// </summary>
    protected override void UpdateOperator()
    {
        UpdateMovement();
        UpdateAttackTarget();
        UpdateWaitSotpMovement();
        UpdateWaitStopAttackWall();
        UpdateHideLifeBar();
    }

    /// <summary>
    /// Empty override, so this unit does nothing on Jump.
    /// </summary>
    protected override void Jump()
    {
        
    }
}
