/*
 * Drives a flying soldier that bobs its model up and down, paths over walls, and fires pooled
 * Shells_09 projectiles at either an enemy soldier or a building. UpdateOperator is the entry
 * point and runs UpdateMovement before the base attack and wait updates. UpdateMovement advances
 * one cell of mWayFinding.MyPath per finished move, decrementing moveIndex toward zero, and
 * switches to attacking when a target comes in range or the path ends. ExecuteAttackBuilding and
 * ExecuteAttackEnemy both call Shoot, which copies the current target and combat stats onto the
 * shell.
 */
using UnityEngine;

//飞行小兵
[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_08")]
public class Soldiers_08 : ArmyMan
{
	private GameObject tempFlameObj;
	private float tempDegree;
	private float offsetX, offsetY;
	private TweenPosition humanModel_TweenPos;
	private UIButtonTween humanModel_Tween;

	/// <summary>
	/// Half the bob amplitude: with the model at local y 1.3 and the default 0.1, the tween runs
	/// between y 1.2 and y 1.4.
	/// </summary>
	public float flyHeight = 0.1f;

	public override void InitData()
	{
		base.InitData();

		// Raises the model above the cell; the tween endpoints below are computed from this
		// height, so it must be set first.
		humanModelTrans.localPosition = Vector3.up * 1.3f;

		humanModel_TweenPos = humanModel.GetComponent<TweenPosition>();
		humanModel_Tween = humanModel.GetComponent<UIButtonTween>();
		humanModel_TweenPos.from = new Vector3(humanModelTrans.localPosition.x, (humanModelTrans.localPosition.y - flyHeight), humanModelTrans.localPosition.z);
		humanModel_TweenPos.to = new Vector3(humanModelTrans.localPosition.x, (humanModelTrans.localPosition.y + flyHeight), humanModelTrans.localPosition.z);
		humanModel_Tween.Play(true);

		// Sets both way-finding ignore flags, including ignoring walls, for this flying unit's
		// path searches.
		mWayFinding.IsIgnoreWall = true;
		mWayFinding.IsIgnoreClose = true;

	}

	/// <summary>
	/// The path is walked from moveIndex down to index 0, so index 0 is the last cell reached.
	/// </summary>
	protected override void UpdateMovement()
	{
		if (!IsMovement || movement.IsStop)
			return;

		// The target vanished mid-path: stop, clear both targets, take the current path cell and
		// hand control to the Wait coroutine.
		if((targetBuilding != null && !targetBuilding.IsExist) || (targetEnemy != null && targetEnemy.IsDead))
		{
			IsMovement = false;
			targetBuilding = null;
			targetEnemy = null;
			moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
			MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);
			StartCoroutine(Wait());
			return;
		}

		// preMoveIndex is the next cell to enter; at moveIndex 0 it clamps to 0, so the step stays
		// on the same cell.
		preMoveIndex = (short)(moveIndex - 1);
		preMoveIndex = (short)Mathf.Clamp(preMoveIndex, 0, mWayFinding.MyPath.Count);

		MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

		// Three steps that take the distance up make the unit repath toward the enemy's current
		// cell.
		if(TargetIsHuman && targetEnemy != null)
		{
			// Manhattan cell distance, e.g. enemy at (10,12) and unit at (8,9) gives 2 + 3 = 5.
			distanceByHuman = Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column);
			if(preDistanceByHuman < distanceByHuman)
			{
				// The counter is only reset when it reaches three, so the increases need not be
				// consecutive.
				enemyFarWayTimes ++;
			}
			preDistanceByHuman = distanceByHuman;
			if(enemyFarWayTimes == 3)
			{
				enemyFarWayTimes = 0;
				IsMovement = false;
				Movement();
				return;
			}
			else if(distanceByHuman <= AttackDistance * 2)
			{
				// Within twice AttackDistance: stop moving; in Attack or Defense status begin
				// attacking with the timer preset to BeginAttackEnemySpeed, while other statuses
				// only stop.
				IsMovement = false;
				switch(M_SoldierStatus)
				{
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
				return;
			}
		}

		tempPreMoveIndex = preMoveIndex;
		tempPreMoveIndex = (short)Mathf.Clamp(tempPreMoveIndex, 0, mWayFinding.MyPath.Count);

		// Facing is taken from the unit's cell toward the next path cell.
		mPlayAnimDir = CalculationAnimPlayDir(Raw, Column, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Column);

		// Clips restart only when the direction changes, so the run animation is not replayed
		// every step.
		if(prePlayAnimDir != mPlayAnimDir)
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
				// Right-facing directions reuse the left clips and mirror them by negating the x
				// scale.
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
		// Diagonal steps (row and column both change) use speed / 0.7, straight steps speed * 2;
		// with speed 1 that is about 1.43 versus 2.
		tempSpeed = Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Raw 
			&& Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column != Map.MapsInfos[mWayFinding.MyPath[preMoveIndex]].Column ? speed / 0.7f : speed * 2f;

		tempTempSpeed = tempSpeed;

		// Starts the move between the two cell positions, both offset by -10 on z.
		movement.SetMovement(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Position + Vector3.forward * -10f, 
		                     Map.MapsInfos[mWayFinding.MyPath[tempPreMoveIndex]].Position + Vector3.forward * -10f, tempTempSpeed);

		moveIndex --;

		// Pins the life bar and buff icons to z -500 after each step.
		lifeObj.transform.position = new Vector3(lifeObj.transform.position.x, lifeObj.transform.position.y, -500f);
		buffParent.transform.position = new Vector3(buffParent.transform.position.x, buffParent.transform.position.y, -500f);

		movement.IsMovement = true;

		// Cheap square pre-check within AttackDistance * 2 rows and columns of the building; the
		// exact test compares squared local distance with AttackDistance squared.
		if(targetBuilding != null && Raw >= targetBuilding.Raw - AttackDistance * 2 
		   && Raw <= targetBuilding.Raw + AttackDistance * 2 && Column >= targetBuilding.Column - AttackDistance * 2 
		   && Column <= targetBuilding.Column + AttackDistance * 2)
		{
			if((Map.MapsInfos[WJ_Math.CalculateIndex(targetBuilding.Raw, targetBuilding.Column, Map.Columns)].LocalPosition 
			    - Map.MapsInfos[WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition).sqrMagnitude <= AttackDistance * AttackDistance)
			{
				IsMovement = false;
				IsAttack = true;
				isCalculateAttackDirection = true;
				curTime_attack = 0f;
			}
		}

		// End of path: take the final cell and act on the current status.
		if(moveIndex <= 0)
		{
			IsMovement = false;
			moveIndex = (short)Mathf.Clamp(moveIndex, 0, mWayFinding.MyPath.Count);
			MovementByRawColumn(Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Raw, Map.MapsInfos[mWayFinding.MyPath[moveIndex]].Column);

			switch(M_SoldierStatus)
			{
				case SoldierStatus.Idle:
					StartCoroutine("Idle");
					break;
				case SoldierStatus.GoBack:
					GoBackInUpdateMovement();
					break;
				case SoldierStatus.Attack:
					// A soldier target gets a distance re-check and a repath if it is too far; a
					// building target is attacked at once with the timer at zero.
					if(TargetIsHuman)
					{
						if(Mathf.Abs(targetEnemy.Raw - Raw) + Mathf.Abs(targetEnemy.Column - Column) <= AttackDistance * 2)
						{
							IsAttack = true;
							isCalculateAttackDirection = true;
							curTime_attack = BeginAttackEnemySpeed;
						}
						else
						{
							Movement();
						}
					}
					else
					{
						IsAttack = true;
						isCalculateAttackDirection = true;
						curTime_attack = 0f;
					}
					break;
				case SoldierStatus.Defense:
					IsAttack = true;
					isCalculateAttackDirection = true;
					curTime_attack = TargetIsHuman ? BeginAttackEnemySpeed : 0f;
					break;
			}
		}
	}
	
	/// <summary>
	/// Places a pooled Shells_09 object 1 unit above and 0.1 along z from the model, then fills in
	/// target and stats; if neither branch applies only its position is set.
	/// </summary>
	private void Shoot()
	{
		tempFlameObj = ObjectPools.self.GetNeedObject("Shells_09");
		tempFlameObj.transform.position = new Vector3(humanModelTrans.position.x, humanModelTrans.position.y + 1f, humanModelTrans.position.z + 0.1f);

		Shells_09 shells = tempFlameObj.GetComponent<Shells_09>();
		if(TargetIsHuman && targetEnemy != null)
		{
			// Air units are aimed at their model transform, others at their root transform.
			shells.ToTarget = targetEnemy.M_ArmyTpye == ArmyType.Air ? targetEnemy.HumanModelTrans : targetEnemy.transform;
			shells.TargetArmyMan = targetEnemy;
			shells.From = tempFlameObj.transform.position;
			shells.Damage = Damage;
			shells.AttackSpeed = AttackSpeed;
			shells.AttackRange = M_AttackRange;
			shells.TempPos = targetEnemy.transform.position;
			shells.SelfIsHuman = true;
			shells.EnemyIsHuman = true;
			shells.IsFly = true;

		}
		else if(targetBuilding != null)
		{
			shells.TargetBuilding = targetBuilding;
			shells.From = tempFlameObj.transform.position;
			shells.ToTarget = targetBuilding.transform;
			shells.Damage = Damage;
			shells.AttackSpeed = AttackSpeed;
			shells.AttackRange = M_AttackRange;
			shells.TempPos = targetBuilding.transform.position;
			shells.EnemyIsHuman = false;
			shells.IsFly = true;

		}
	}

	/// <summary>
	/// Checks only the target that matches TargetIsHuman; when it is gone, clears it, zeroes the
	/// attack timer, calls TargetDead and returns true.
	/// </summary>
	protected override bool CheckoutTargetIsDead()
	{
		if(TargetIsHuman)
		{
			if(targetEnemy == null || targetEnemy.IsDead)
			{
				targetEnemy = null;
				curTime_attack = 0f;

				TargetDead();

				return true;
			}
		}
		else 
		{
			if(targetBuilding == null || !targetBuilding.IsExist)
			{
				targetBuilding = null;
				curTime_attack = 0f;

				TargetDead();

				return true;
			}
		}

		return false;
	}

	protected override void ExecuteAttackBuilding ()
	{
		PlayAttackSound();
		Shoot();
	}
	protected override void ExecuteAttackEnemy ()
	{
		PlayAttackSound();
		Shoot();
	}

	/// <summary>
	/// Movement runs first, so attack flags it sets are already in place when UpdateAttackTarget
	/// runs in the same call.
	/// </summary>
	protected override void UpdateOperator ()
	{
		UpdateMovement();
		UpdateAttackTarget();
		UpdateWaitSotpMovement();
		UpdateWaitStopAttackWall();
		UpdateHideLifeBar();
	}

	/// <summary>
	/// Empty override: this unit performs no jump.
	/// </summary>
	protected override void Jump ()
	{
	}

	/// <summary>
	/// Vector2.Angle treats both points as directions from the origin and returns the unsigned
	/// angle between them, 0 to 180 degrees.
	/// </summary>
	private float CalculateAttackDegree(Vector2 firePos, Vector2 targetPos)
	{
		return Vector2.Angle(firePos, targetPos);
	}
}
