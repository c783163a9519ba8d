/*
 * Drives a ranged soldier that walks a cell path from its last index toward index 0, stops within
 * reach of a unit, building or blocking wall, and fires pooled magic arrows at it. For a building
 * attack, PushTargetToHeap fills a stack with the building's stopping cell followed by every wall
 * cell on the remaining path, so the top entry is the wall met first. TargetWallDead pops that
 * entry, and the next wall or the building becomes curTargetStruct. BeginMovement sets moveIndex
 * and targetPosIndex, and UpdateMovement counts moveIndex down toward targetPosIndex one step per
 * pass, calling CalculateTargetDistance to test range. The Execute overrides route every attack
 * into Shoot, which aims the arrow at a unit, a wall cell or a building cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RemoteSoldiers : ArmyMan {

    /// <summary>
    /// Stack of targets; the last element is the active one, so walls deeper along the walk sit
    /// below it and the building entry sits at the bottom.
    /// </summary>
    protected List<TargetStruct> targetHeap;
    /// <summary>
    /// Active target and its path cell; null once the stack has been emptied by PopTargetFromHeap.
    /// </summary>
    protected TargetStruct curTargetStruct;
    protected GameObject tempMagicArrow;
    protected bool isFindWall;
    /// <summary>
    /// Path index at which walking ends; movement stops once moveIndex drops to or below it.
    /// </summary>
    protected int targetPosIndex;

    /// <summary>
    /// Returns true when movement was halted, either because the enemy kept getting farther away or
    /// because the target is within AttackDistance; comparing squared lengths avoids a square root.
    /// </summary>
    private bool CalculateTargetDistance() {
        float distance = 0;
        
        if (TargetIsHuman && targetEnemy != null) {
            // Grid distance is row difference plus column difference; the counter rises on every
            // increase and is reset only when it reaches 3, so three increases in total, not
            // necessarily in a row, trigger a fresh Movement call.
            distanceByHuman = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
            if (preDistanceByHuman < distanceByHuman)
                enemyFarWayTimes++;
            preDistanceByHuman = distanceByHuman;
            if (enemyFarWayTimes == 3) {
                enemyFarWayTimes = 0;
                IsMovement = false;
                Movement();
                return true;
            }
            Vector3 dir = Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetEnemy.Raw, targetEnemy.Column, Map.Columns)].LocalPosition -
                Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition;
            distance = dir.sqrMagnitude;
            if (distance <= AttackDistance * AttackDistance) {
                IsMovement = false;
                // Attack and Defense both start firing after BeginAttackEnemySpeed; any other
                // status only stops the soldier but still reports true.
                switch (M_SoldierStatus) {
                    case SoldierStatus.Attack:
                        IsAttack = true;
                        isCalculateAttackDirection = true;
                        curTime_attack = BeginAttackEnemySpeed;
                        break;
                    case SoldierStatus.Defense:
                        IsAttack = true;
                        isCalculateAttackDirection = true;
                        curTime_attack = BeginAttackEnemySpeed;
                        break;
                }
                return true;
            }
            return false;
        }
        else if (OpenJumpMode == false && targetHeap.Count >= 2) {
            distance = (Map.MapsInfos[(int)curTargetStruct.index].LocalPosition - Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition).sqrMagnitude;
            if (distance <= AttackDistance * AttackDistance) {
                IsMovement = false;
                // Only Attack status begins the wall attack, with the timer at 0; other statuses
                // just stop.
                switch (M_SoldierStatus) {
                    case SoldierStatus.Attack:
                        IsAttackWall = true;
                        isCalculateAttackDirection = true;
                        curTime_attack = 0;
                        break;
                }
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Pus the target to heap.
    /// Get the first target from the mWayFinding.MyPath Array
    /// </summary>
    private void PushTargetToHeap() {
        // Clearing the previous direction makes the first step of UpdateMovement replay a run
        // animation even if the facing matches the last one.
        prePlayAnimDir = PlayAnimDirection.None;
        if (targetBuilding == null)
            return;
        // An empty path leaves the stack and targetPosIndex untouched from any earlier call.
        if (mWayFinding.MyPath.Count == 0) {
            Debug.LogWarning("Line 104 | mWayFinding.MyPath.Count == 0 !");
            return;
        }
        targetPosIndex = 0;
        targetHeap.Clear();
        // Index 0 is skipped; the first Land cell whose squared distance from the building is at
        // least AttackDistance squared becomes the stopping cell.
        for (int i = 1; i < mWayFinding.MyPath.Count; ++i) {
            float distance = (Map.MapsInfos[(int)mWayFinding.MyPath[i]].LocalPosition -
                Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetBuilding.Raw, targetBuilding.Column, Map.Columns)].LocalPosition).sqrMagnitude;
            
            if (distance >= AttackDistance * AttackDistance &&
                Map.MapsInfos[(int)mWayFinding.MyPath[i]].M_CellState == CellState.Land) {
                TargetStruct tempStruct = new TargetStruct();
                tempStruct.target = targetBuilding;
                tempStruct.index = mWayFinding.MyPath[i];
                targetHeap.Add(tempStruct);
                targetPosIndex = i;
                break;
            }
        }
        // With no qualifying cell, the building entry uses the path's last cell, so the arrival
        // check succeeds after the first step.
        if (targetHeap.Count == 0) {
            TargetStruct tempStruct = new TargetStruct();
            tempStruct.target = targetBuilding;
            tempStruct.index = mWayFinding.MyPath[mWayFinding.MyPath.Count - 1];
            targetPosIndex = mWayFinding.MyPath.Count - 1;
            targetHeap.Add(tempStruct);
        }
        /// The targetHeap store each IS Wall tile ..
        for (int i = targetPosIndex; i < mWayFinding.MyPath.Count; i++) {
            if (Map.MapsInfos[(int)mWayFinding.MyPath[i]].M_CellState == CellState.Wall) {
                TargetStruct tempStruct = new TargetStruct();
                tempStruct.index = mWayFinding.MyPath[i];
                for (int k = 0; k != Map.WallsList.Count; ++k) {
                    if (Map.MapsInfos[(int)tempStruct.index].Raw == Map.WallsList[k].Raw &&
                        Map.MapsInfos[(int)tempStruct.index].Column == Map.WallsList[k].Column) {
                        tempStruct.target = Map.WallsList[k];
                        break;
                    }
                }
                targetHeap.Add(tempStruct);
            }
        }
        if (targetHeap.Count == 0) {
            Debug.LogError("Line 186 ---< " + MType + " >--- | targetHeap.Count == 0 !");
            return;
        }
        // Skipping this leaves curTargetStruct as it was and IsMovement unset, so the soldier does
        // not start walking.
        curTargetStruct = targetHeap[targetHeap.Count - 1];
        IsMovement = true;
    }

    /// <summary>
    /// Popping the last entry exposes the next wall or finally the building; an empty stack leaves
    /// nothing to do.
    /// </summary>
    private void PopTargetFromHeap() {
        if (targetHeap.Count == 0)
            return;
        targetHeap.RemoveAt(targetHeap.Count - 1);
        curTargetStruct = targetHeap.Count == 0 ? null : targetHeap[targetHeap.Count - 1];
    }

    protected virtual void Shoot(bool isWall) {
        // A hidden pooled arrow is reused and reactivated first; only an empty or absent list
        // falls back to the shared object pool.
        if (Map.HideObjPools.TryGetValue("MagicArrow", out tempList) && tempList.Count > 0) {
            tempMagicArrow = tempList[0];
            tempList.RemoveAt(0);
            tempMagicArrow.SetActiveRecursively(true);
        }
        else {
            tempMagicArrow = ObjectPools.self.GetNeedObject("MagicArrow");
        }
        MagicArrow arrow = tempMagicArrow.GetComponent<MagicArrow>();
        if (TargetIsHuman && targetEnemy != null) {
            // Air units are aimed at their model transform instead of their root transform.
            if (targetEnemy.M_ArmyTpye == ArmyType.Air) {
                arrow.To = targetEnemy.HumanModelTrans.position;
                arrow.ToTarget = targetEnemy.HumanModelTrans;
            }
            else {
                arrow.To = targetEnemy.transform.position;
                arrow.ToTarget = targetEnemy.transform;
            }
            arrow.TargetArmyMan = targetEnemy;
            // Spawn sits 0.3 above the shooter; if the target cell's z is below the shooter's, z
            // becomes target z plus 0.01, for example shooter z 5 and target z 3 give 3.01,
            // otherwise shooter z minus 0.1.
            tempMagicArrow.transform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetEnemy.Raw, targetEnemy.Column, Map.Columns)].Position.z <
                mTransform.position.z ? new Vector3(mTransform.position.x, mTransform.position.y+0.3f, arrow.To.z + 0.01f) : new Vector3(mTransform.position.x, mTransform.position.y+0.3f, mTransform.position.z - 0.1f);
            arrow.From = tempMagicArrow.transform.position;
            arrow.AttackSpeed = AttackSpeed;
            arrow.Damage = Damage;
            arrow.EnemyIsHuman = true;
            arrow.SelfIsHuman = true;
            arrow.Self_ArmyMan = this;
            arrow.Init(0.15f);
            arrow.IsFly = true;
        }
        else if (curTargetStruct != null && curTargetStruct.target != null) {
            if (isWall) {
                arrow.To = Map.MapsInfos[(int)curTargetStruct.index].Position;
                arrow.TargetBuilding = curTargetStruct.target;
                tempMagicArrow.transform.position = Map.MapsInfos[(int)curTargetStruct.index].Position.z < mTransform.position.z ?
                    new Vector3(mTransform.position.x, mTransform.position.y+0.3f, arrow.To.z + 0.01f) : new Vector3(mTransform.position.x, mTransform.position.y+0.3f, mTransform.position.z - 0.1f);
            }
            else {
                // Random.Range with integers excludes the maximum, so range 1 picks offsets -1 or
                // 0 in each axis, one of four cells; range 0 always gives the building's own cell.
                int range = 0;
                switch (targetBuilding.M_BuildingRange) {
                    case BuildingRange.Area_2_2:
                        range = 1;
                        break;
                    case BuildingRange.Area_3_3:
                        range = 1;
                        break;
                }
                int offsetRaw = UnityEngine.Random.Range(-range, range);
                int offsetColumn = UnityEngine.Random.Range(-range, range);
                arrow.To = Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetBuilding.Raw + offsetRaw, targetBuilding.Column + offsetColumn, Map.Columns)].Position;
                arrow.TargetBuilding = targetBuilding;
                tempMagicArrow.transform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetBuilding.Raw, targetBuilding.Column, Map.Columns)].Position.z <
                mTransform.position.z ? new Vector3(mTransform.position.x, mTransform.position.y+0.3f, arrow.To.z + 0.01f) : new Vector3(mTransform.position.x, mTransform.position.y+0.3f, mTransform.position.z - 0.1f);
            }
            arrow.From = tempMagicArrow.transform.position;
            arrow.ToTarget = arrow.TargetBuilding.transform;
            arrow.AttackSpeed = AttackSpeed;
            arrow.Damage = Damage;
            arrow.EnemyIsHuman = false;
            arrow.SelfIsHuman = true;
            arrow.Self_ArmyMan = this;
            arrow.IsWall = isWall;
            arrow.Init(0.15f);
            arrow.IsFly = true;
        }
    }

   protected override void UpdateMovement() {

        // The mover must be idle and no wall attack running, so each pass issues at most one step.
        if (IsMovement && IsAttackWall == false && movement.IsStop == false) {
            // A vanished target drops both targets, snaps the soldier to its current path cell and
            // starts the Wait coroutine instead of stepping.
            if ((targetBuilding != null && targetBuilding.IsExist == false) ||
                (targetEnemy != null && targetEnemy.IsDead == true)) {
                IsMovement = false;
                targetBuilding = null;
                targetEnemy = null;
                moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
                MovementByRawColumn(
                Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Raw,
                Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Column);
                StartCoroutine(Wait());
                return;
            }
            // The next cell along the walk is the one below moveIndex, clamped so it cannot fall
            // under 0.
            preMoveIndex = (short)(moveIndex-1);
            
            preMoveIndex = (short)Mathf.Clamp(preMoveIndex, 0, mWayFinding.MyPath.Count);
            MovementByRawColumn(
                Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Raw,
                Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Column);
            if (CalculateTargetDistance() == false) {
                // Without jump mode, a wall in the next cell while chasing a unit turns the wall
                // into the current target and begins attacking it.
                if (TargetIsHuman && OpenJumpMode == false && Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].M_CellState == CellState.Wall) {
                    IsMovement = false;
                    IsAttackWall = true;
                    curTime_attack = BeginAttackEnemySpeed;
                    targetWall = null;
                    for (int i = 0; i != Map.WallsList.Count; ++i) {
                        if (Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].Raw == Map.WallsList[i].Raw &&
                            Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].Column == Map.WallsList[i].Column) {
                            targetWall = Map.WallsList[i];
                            break;
                        }
                    }
                    TargetIsHuman = false;
                    curTargetStruct = new TargetStruct();
                    curTargetStruct.target = targetWall;
                    curTargetStruct.index = mWayFinding.MyPath[preMoveIndex];
                    mBuildingReceiveAttackDirection = CalculateBuildingReceiveAttackDirection(Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].Raw, Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].Column, Raw, Column);
                    return;
                }

/////////////////////////////////////// Jump Stuff ////////////////////////

                if (OpenJumpMode == true && Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].M_CellState == CellState.Wall) {
                    IsJump = true;
                }
                // A jump targets the cell three further along, e.g. moveIndex 10 gives
                // preMoveIndex 9 and a landing at index 6.
                tempPreMoveIndex = IsJump ? (short)(preMoveIndex - 3) : preMoveIndex;
                tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex, 0, mWayFinding.MyPath.Count);
                // Only in Defense status, a CLOSE next cell, or a CLOSE cell anywhere from the
                // wall to the landing, halts the soldier and starts DefenseWait.
                if (CheckCellStateIsClose(preMoveIndex, tempPreMoveIndex)) {
                    IsMovement = false;
                    StartCoroutine(DefenseWait(2));
                    return;
                }

                mPlayAnimDir = CalculationAnimPlayDir(Raw,
                    Column,
                    Map.MapsInfos[(int)mWayFinding.MyPath[tempPreMoveIndex]].Raw,
                    Map.MapsInfos[(int)mWayFinding.MyPath[tempPreMoveIndex]].Column);
                // Animation restarts only when the facing changes.
                if (prePlayAnimDir != mPlayAnimDir) {
                    SetHumanImagePos("Run", mPlayAnimDir);
                    switch (mPlayAnimDir) {
                        case PlayAnimDirection.LeftTop:
                            mAnimation.Play(headName + "_1_Run_LeftTop");
                            mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
                            break;
                        case PlayAnimDirection.Left:
                            mAnimation.Play(headName + "_1_Run_Left");
                            mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
                            break;
                        case PlayAnimDirection.LeftBottom:
                            mAnimation.Play(headName + "_1_Run_LeftBottom");
                            mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
                            break;
                        case PlayAnimDirection.Top:
                            mAnimation.Play(headName + "_1_Run_Top");
                            mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
                            break;
                        case PlayAnimDirection.Bottom:
                            mAnimation.Play(headName + "_1_Run_Bottom");
                            mAnimation.scale = new Vector3(originScale.x,originScale.y,originScale.z);
                            break;
                        // Right-facing directions reuse the left clips with a negated x scale to
                        // mirror them.
                        case PlayAnimDirection.RightTop:
                            mAnimation.Play(headName + "_1_Run_LeftTop");
                            mAnimation.scale = new Vector3(-originScale.x,originScale.y,originScale.z);
                            break;
                        case PlayAnimDirection.Right:
                            mAnimation.Play(headName + "_1_Run_Left");
                            mAnimation.scale = new Vector3(-originScale.x,originScale.y,originScale.z);
                            break;
                        case PlayAnimDirection.RightBottom:
                            mAnimation.Play(headName + "_1_Run_LeftBottom");
                            mAnimation.scale = new Vector3(-originScale.x,originScale.y,originScale.z);
                            break;
                    }
                }
                prePlayAnimDir = mPlayAnimDir;
                speed = movementSpeed * GetSpeedFactor();

                if (IsJump) {
                    // The jump tween lasts one over speed, e.g. speed 2 gives 0.5.
                    jumpTween.duration = 1f / speed;
                    Jump();
                    movement.IsJump = true;
                }
                
                // Both row and column differ on a diagonal step; with speed 1 that yields about
                // 1.43, while a straight step yields 2, and a jump further divides by 3.
                tempSpeed = Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].Raw && Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[(int)mWayFinding.MyPath[preMoveIndex]].Column ? speed / 0.7f : speed * 2f;
                tempTempSpeed = IsJump ? tempSpeed / 3 : tempSpeed;
                movement.SetMovement(Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Position,
                                     Map.MapsInfos[(int)mWayFinding.MyPath[tempPreMoveIndex]].Position,
                                     tempTempSpeed);

                // Skipping four indices matches the landing cell, e.g. from 10 down to 6.
                if (IsJump) {
                    IsJump = false;
                    moveIndex -= 4;
                }
                else {
                    moveIndex--;
                }

                lifeObj.transform.position = new Vector3(lifeObj.transform.position.x, lifeObj.transform.position.y, -500);
                buffParent.transform.position = new Vector3(buffParent.transform.position.x, buffParent.transform.position.y, -500);
                movement.IsMovement = true;
                // Arrival is tested after the step is issued, then the soldier snaps to the
                // clamped cell and acts by status.
                if (moveIndex <= targetPosIndex) {
                    IsMovement = false;

                    moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
                    MovementByRawColumn(
                    Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Raw,
                    Map.MapsInfos[(int)mWayFinding.MyPath[moveIndex]].Column);
                    switch (M_SoldierStatus) {
                        case SoldierStatus.Idle:
                            StartCoroutine("Idle");
                            break;
                        case SoldierStatus.GoBack:
                            GoBackInUpdateMovement();
                            break;
                        // Units wait BeginAttackEnemySpeed before the first shot, while buildings
                        // are shot at once.
                        case SoldierStatus.Attack:
                            if(TargetIsHuman) {
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = BeginAttackEnemySpeed;
                            }
                            else{
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = 0;
                            }
                            break;
                        // The first Defense arrival starts the Defense coroutine; later ones
                        // attack directly.
                        case SoldierStatus.Defense:
                            if (isFirst) {
                                StartCoroutine("Defense");
                            } else {
                                IsAttack = true;
                                isCalculateAttackDirection = true;
                                curTime_attack = TargetIsHuman ? BeginAttackEnemySpeed : 0;
                            }
                            break;
                    }
                }
            }
        }

    }
   /// <summary>
   /// A missing entry, a null wall or a destroyed wall ends the wall attack and revenge mode and
   /// returns true.
   /// </summary>
   protected override bool CheckoutTargetWallIsDestroy() {
       if (curTargetStruct == null || curTargetStruct.target == null || curTargetStruct.target.IsExist == false) {
           IsAttackWall = false;
           isRevengeMode = false;
           StartCoroutine(WaitSomeFrame());
           return true;
       }
       return false;
   }
    /// <summary>
    /// Walks from startIndex down to endIndex, the jump landing, so every cell crossed is checked.
    /// </summary>
    private bool CheckCellStateIsClose(int startIndex, int endIndex) {
        if (M_SoldierStatus != SoldierStatus.Defense)
            return false;
        if (Map.MapsInfos[(int)mWayFinding.MyPath[startIndex]].M_CellState == CellState.CLOSE)
            return true;
        if (Map.MapsInfos[(int)mWayFinding.MyPath[startIndex]].M_CellState == CellState.Wall) {
            for (int i = startIndex - 1; i >= endIndex; --i) {
                if (Map.MapsInfos[(int)mWayFinding.MyPath[i]].M_CellState == CellState.CLOSE)
                    return true;
            }
        }
        return false;
    }

   protected override void InitAwake() {
       base.InitAwake();
       // The stack is created after the base setup so PushTargetToHeap has a list to clear.
       targetHeap = new List<TargetStruct>();
   }

   /// <summary>
   /// Movement runs first, so attack flags it sets are already in place when the attack updates run
   /// in the same call.
   /// </summary>
   protected override void UpdateOperator() {
       UpdateMovement();
       UpdateAttackTheWall();
       UpdateAttackTarget();
       UpdateWaitSotpMovement();
       UpdateWaitStopAttackWall();
       UpdateHideLifeBar();
   }

   /// <summary>
   /// A null reference counts as dead; the attack timer restarts at 0 before TargetDead runs.
   /// </summary>
   protected override bool CheckoutTargetIsDead() {
       if (TargetIsHuman) {
           if (targetEnemy == null || targetEnemy.IsDead) {
               targetEnemy = null;
               curTime_attack = 0;
               TargetDead();
               return true;
           }
       }
       else {
           if (targetBuilding == null || targetBuilding.IsExist == false) {
               targetBuilding = null;
               curTime_attack = 0;
               TargetDead();
               return true;
           }
       }
       return false;
   }

   /// <summary>
   /// Popping before stopping makes the next wall or the building current when the attack ends.
   /// </summary>
   public override void TargetWallDead() {
       PopTargetFromHeap();
       StopAttackWall();
   }

   protected override void BeginMovement(string methodName) {

       // Only a building attack builds the target stack; otherwise the walk runs to index 0.
       if (TargetIsHuman == false && M_SoldierStatus == SoldierStatus.Attack) {
           /// Change target find ways
           PushTargetToHeap();
       }
       else {
           IsMovement = true;
           targetPosIndex = 0;
       }
       // Set after the push because walking always starts at the path's last cell.
       moveIndex = (short)(mWayFinding.MyPath.Count - 1);
   }

   protected override void ExecuteAttackBuilding() {
       PlayAttackSound();
       Shoot(false);
   }

   protected override void ExecuteAttackEnemy() {
       PlayAttackSound();
       Shoot(false);
   }

   protected override void ExecuteAttackWall() {
       PlayAttackSound();
       Shoot(true);
   }

   /// <summary>
   /// Faces the wall cell from the soldier's world position.
   /// </summary>
   protected override void CalculateAttackWallDir() {
       attackDirection = CalculationAnimPlayDir(Map.MapsInfos[(int)WJ_Math.CalculateIndex(curTargetStruct.target.Raw, curTargetStruct.target.Column, Map.Columns)].Position,
           mTransform.position);
   }

    /// <summary>
    /// Pairs a building or wall with the path cell it is attacked from.
    /// </summary>
    public class TargetStruct {
        public Building target;
        public short index;
    }
}
