/*
 * Drives a defense building whose turret sprite turns through 16 facings toward enemies. In
 * defense mode Update runs a loop: the search timer calls Defense, which picks or validates a
 * target and starts the attack timer; near AttackSpeed, CalculateTargetDirection maps the target's
 * angle to a facing and fire point, RotatePath lists the steps, Update shows one step per
 * duration_rotate, then IsFire starts Shoot, which calls Defense again. Outside defense mode the
 * turret turns to random facings at random intervals. A pooled base image is flashed and bounced
 * together with the main sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 拥有旋转炮管的防御类建筑（防空炮 防震波儿 加农炮）
/// </summary>
public class Rotate_DefenseBuilding : DefenseBuilding
{

	/// <summary>
	/// Placed from the building data in Init; its world position is the origin from which the angle
	/// to the target is measured.
	/// </summary>
	public Transform firePointParent;

	/// <summary>
	/// Indexed by the same 0..15 direction index as fireDirectionNames; CalculateTargetDirection
	/// reads every index, so it needs at least 16 entries.
	/// </summary>
	public Transform[] firePoints;

	/// <summary>
	/// 用于临时存储开炮位置 提供旋转实例化使用
	/// </summary>
	protected Vector3 tempFrom;

	private WJ_TweenColor tweenColor_Base;

	private UIButtonTween uiTween_Base;

	public Vector3 imagePos_Base;

	public Vector3 imageScale_Base;

	private GameObject buildingImage_Base;

	private tk2dSprite mBuildingImageSprite_Base;

	/// <summary>
	/// 当前攻击目标
	/// </summary>
	protected ArmyMan target;

	/// <summary>
	/// 上一个攻击目标
	/// </summary>
	protected ArmyMan preTarget;

	/// <summary>
	/// Accumulates only while searching is enabled; each time it reaches duration_search one
	/// Defense call is made and the surplus is kept.
	/// </summary>
	protected float curTime_enemy;

	/// <summary>
	/// 与敌人距离的平方
	/// </summary>
	protected float enemyDis;

	protected float curTime_idle;

	/// <summary>
	/// 炮管旋转路径
	/// </summary>
	protected List<int> cannonRotatePath;

	/// <summary>
	/// Position of the next step in cannonRotatePath that Update will show.
	/// </summary>
	protected int cannonRotatePathIndex;

	protected float curTime_rotate;

	protected bool isAttack;

	protected float curTime_Attack;

	protected int offset_x;

	protected int offset_y;

	/// <summary>
	/// 炮口方向字符串
	/// 用作替换动画剪辑
	/// </summary>
	public string[] fireDirectionNames =
	{
		"Top",
		"TopL",
		"LeftTop",
		"LeftT",
		"Left",
		"LeftB",
		"LeftBottom",
		"BottomL",
		"Bottom",
		"BottomR",
		"RightBottom",
		"RightB",
		"Right",
		"RightT",		
		"RightTop",
		"TopR"			
		};

	/// <summary>
	/// 换动画剪辑名
	/// </summary>
	protected string clipName = string.Empty;

	/// <summary>
	/// 是否检测敌人
	/// </summary>
	protected bool isSearchEnemy = true;

	/// <summary>
	/// 每炮攻击延时等待时间
	/// </summary>
	public float shootWaitTime = .05f;

	/// <summary>
	/// 空闲时间
	/// </summary>
	protected float duration_idle = 2.0f;

	/// <summary>
	/// 是否空闲
	/// 控制建筑空闲时旋转炮管
	/// </summary>
	protected bool isIdle = true;

	/// <summary>
	/// 最小度数
	/// 用于判别旋转角度
	/// </summary>
	protected int minDegree = 11;

	/// <summary>
	/// 当前炮口方向索引
	/// </summary>
	protected int cannonDirIndex = 6;

	/// <summary>
	/// 目标炮口方向索引
	/// </summary>
	protected int targetCannonDirIndex = 6;

	/// <summary>
	/// 旋转速度
	/// </summary>
	protected float duration_rotate = 0.07f;

	/// <summary>
	/// RotatePath clears and fills cannonRotatePath, so the list must exist before the first idle
	/// turn.
	/// </summary>
	void Awake()
	{
		mTransform = this.transform;
		IsExist = true;
		keyList = new List<string>();
		dataList = new List<string>();
		typeList = new List<SubmitDataType>();
		cannonRotatePath = new List<int>();
	}

	void Update()
	{
		if(!IsConstructionFinish)
			return;

		// Defense mode runs the search, attack, aim, rotate and fire cycle; otherwise the turret
		// wanders between random facings.
		if(IsDefense)
		{			
			if(isSearchEnemy)
			{
				curTime_enemy += Time.deltaTime;

				if(curTime_enemy >= duration_search)
				{
					isSearchEnemy = false;
					curTime_enemy -= duration_search;
					
					Defense();
				}
			}

			if(IsRotateToTarget)
			{
				curTime_rotate += Time.deltaTime;

				if(curTime_rotate > duration_rotate)
				{
					curTime_rotate -= duration_rotate;

					// One path step is shown per duration_rotate, so at 0.07 s a five-step turn
					// takes about 0.35 s; indices 9..15 are drawn with the x scale mirrored.
					mAnimation.spriteId = Map.GetIndexInTargetCollectionData(buildingImageCollectionData, fireDirectionNames[cannonRotatePath[cannonRotatePathIndex]], "0");
					mAnimation.scale = cannonRotatePath[cannonRotatePathIndex] <= 8 ? new Vector3(originScale.x, originScale.y, originScale.z) : new Vector3(-originScale.x, originScale.y, originScale.z);
					
					// After the last step the turret faces the target direction, so the shot is
					// queued through IsFire.
					if(++cannonRotatePathIndex >= cannonRotatePath.Count)
					{
						cannonRotatePathIndex = 0;
						IsRotateToTarget = false;
						IsFire = true;
						cannonDirIndex = targetCannonDirIndex;
					}
				}
			}

			if(isAttack)
			{
				curTime_Attack += Time.deltaTime;

				// If the target dies while the attack timer runs, the timer is reset and a new
				// target is sought at once.
				if(target != null && target.IsDead)
				{
					isAttack = false;
					curTime_Attack = 0f;

					Defense();
				}

				// Aiming starts shootWaitTime before AttackSpeed elapses, because Shoot waits
				// shootWaitTime more before its Defense call.
				if(curTime_Attack >= AttackSpeed - shootWaitTime)
				{
					isAttack = false;

					CalculateTargetDirection();
				}
			}

			// curTime_Wait counts time since the last shot, up to AttackSpeed; Defense uses it as
			// the starting attack time for a new target.
			if(isWait)
			{
				curTime_Wait += Time.deltaTime;

				if(curTime_Wait >= AttackSpeed)
				{
					isWait = false;
				}
			}

			if(IsFire)
			{
				// Clearing the flag before starting the coroutine starts Shoot once per aim.
				IsFire = false;

				//执行开火
				StartCoroutine("Shoot");
			}
		}
		else
		{
			if(isIdle)
			{
				curTime_idle += Time.deltaTime;

				if(curTime_idle > duration_idle)
				{
					curTime_idle -= duration_idle;
					// The next idle interval is rerolled between 1 and 10 seconds, and the integer
					// Random.Range gives a facing from 0 to 15.
					duration_idle = Random.Range(1f, 10f);

					targetCannonDirIndex = Random.Range(0, 16);

					// A roll equal to the current facing does nothing until the next interval.
					if(targetCannonDirIndex != cannonDirIndex)
					{
						isIdle = false;
						IsRotateToTarget = true;
						RotatePath();
					}
				}
			}

			if(IsRotateToTarget)
			{
				curTime_rotate += Time.deltaTime;

				if(curTime_rotate > duration_rotate)
				{
					curTime_rotate -= duration_rotate;
					
					mAnimation.spriteId = Map.GetIndexInTargetCollectionData(buildingImageCollectionData, fireDirectionNames[cannonRotatePath[cannonRotatePathIndex]], "0");
					mAnimation.scale = cannonRotatePath[cannonRotatePathIndex] <= 8 ? new Vector3(originScale.x, originScale.y, originScale.z) : new Vector3(-originScale.x, originScale.y, originScale.z);
					
					if(++cannonRotatePathIndex >= cannonRotatePath.Count)
					{
						cannonRotatePathIndex = 0;
						IsRotateToTarget = false;
						// Idle turns end by re-enabling the idle timer instead of firing.
						isIdle = true;
						cannonDirIndex = targetCannonDirIndex;
					}
				}
			}
		}
	}

	public override void Init (int raw, int column, bool isBuild)
	{
		base.Init (raw, column, isBuild);

		firePointParent.localPosition = mBuildingDataItem.firePointsPos;

		#region 闲置侦查炮台
		// A second image, taken from the object pool by the building type name plus _Base_image,
		// is parented to this building and kept in step with the main sprite.
		buildingImage_Base = ObjectPools.self.GetNeedObject(MType.ToString() + "_Base_image");
		buildingImage_Base.transform.parent = mTransform;

		buildingImage_Base.transform.localPosition = Vector3.zero;

		BuildingImage BI = buildingImage_Base.GetComponent<BuildingImage>();
		
		BI.Init(this.gameObject.name, false, imagePos_Base, imageScale_Base);
		
		mBuildingImageSprite_Base = BI.mSprite;
		
		// Called after mBuildingImageSprite_Base is assigned, since ReplaceBuildingImage returns
		// early while it is null.
		ReplaceBuildingImage();
		
		uiTween_Base = BI.uiTween;
		tweenColor_Base = BI.tweenColor;
		#endregion
	}

	/// <summary>
	/// 易改建筑图片
	/// </summary>
	protected override void ReplaceBuildingImage()
	{
		if(mBuildingImageSprite_Base == null)
		{
			return;
		}

		buildingImageCollectionData = GetCollectionData();//取得图片集合数据
		
		// The main sprite starts on LeftBottom, direction index 6, matching the initial
		// cannonDirIndex; the base image uses RightBottom.
		mBuildingImageSprite.SwitchCollectionAndSprite(buildingImageCollectionData, 
		                                               Map.GetIndexInTargetCollectionData(buildingImageCollectionData, "LeftBottom", "0"));
		
		mBuildingImageSprite_Base.SwitchCollectionAndSprite(buildingImageCollectionData, 
		                                                    Map.GetIndexInTargetCollectionData(buildingImageCollectionData, "RightBottom", "0"));
	}

	/// <summary>
	/// 设置颜色闪烁效果;
	/// </summary>
	protected override void SetColorFlash()
	{
		// Flash, stop and bounce are applied to both turret and base images so they stay in sync.
		tweenColor.IsPlaying = true;
		tweenColor_Base.IsPlaying = true;
	}

	/// <summary>
	/// 停止颜色闪烁效果;
	/// </summary>
	protected override void StopColorFlash()
	{
		tweenColor.IsPlaying = false;
		tweenColor_Base.IsPlaying = false;
	}

	protected override void PlayBounce (bool flag)
	{
		uiTween.Play(flag);
		uiTween_Base.Play(flag);
	}

	/// <summary>
	/// 防御
	/// </summary>
	protected void Defense()
	{
		// With no target, a failed search hands control back to the search timer in Update.
		if(target == null)
		{
			if(!FindEnemy())
			{
				isSearchEnemy = true;
				return;
			}
		}
		else if(target.IsDead || !CheckoutTargetIsOutRange())
		{
			// Reached when the target is dead, or out of range with no replacement found by
			// CheckoutTargetIsOutRange; a replacement found there keeps the attack going on the
			// new target.
			target = null;
			isSearchEnemy = true;
			return;
		}
		
		isAttack = true;

		// A new target starts the attack timer at the time already waited since the last shot; the
		// same target carries the overshoot over. Example: AttackSpeed 1, shootWaitTime 0.05,
		// aiming at 0.96 gives 0.96 - 1 + 0.05 = 0.01.
		curTime_Attack = preTarget != target ? curTime_Wait : curTime_Attack - AttackSpeed + shootWaitTime;

		preTarget = target;
	}

	/// <summary>
	/// 计算目标方向
	/// </summary>
	protected void CalculateTargetDirection()
	{
		if(target == null)
			{
				isSearchEnemy = true;
				return;
			}
		Vector2 fromTargetToCenter = new Vector2(target.transform.position.x - firePointParent.position.x,
		                                         target.transform.position.y - firePointParent.position.y);
		
		Vector2 soueceDir = Vector2.right;
		
		// Vector2.Angle is unsigned (0..180), so up and down are told apart below by comparing the
		// target's y with this building's y.
		int targetDegree = (int)Vector2.Angle(fromTargetToCenter, soueceDir);
		
		
		// minDegree 11 splits 0..180 into buckets 0..16; for example 50 degrees gives 50 / 11 = 4,
		// which picks index 10 below or 14 above. Buckets 0, 15 and 16 ignore the vertical side.
		switch(targetDegree / (minDegree))
		{
			case 0:
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_Left";
				tempFrom = firePoints[12].position;
				targetCannonDirIndex = 12;
				break;
			case 1:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftB";
				tempFrom = firePoints[11].position;
				targetCannonDirIndex = 11;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftT";
				tempFrom = firePoints[13].position;
				targetCannonDirIndex = 13;
			}
				break;
			case 2:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftB";
				tempFrom = firePoints[11].position;
				targetCannonDirIndex = 11;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftT";
				tempFrom = firePoints[13].position;
				targetCannonDirIndex = 13;
			}
				break;
			case 3:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftBottom";
				tempFrom = firePoints[10].position;
				targetCannonDirIndex = 10;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftTop";
				tempFrom = firePoints[14].position;
				targetCannonDirIndex = 14;
			}
				break;
			case 4:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftBottom";
				tempFrom = firePoints[10].position;
				targetCannonDirIndex = 10;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftTop";
				tempFrom = firePoints[14].position;
				targetCannonDirIndex = 14;
			}
				break;
			case 5:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_BottomL";
				tempFrom = firePoints[9].position;
				targetCannonDirIndex = 9;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_TopL";
				tempFrom = firePoints[15].position;
				targetCannonDirIndex = 15;
			}
				break;
			case 6:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_BottomL";
				tempFrom = firePoints[9].position;
				targetCannonDirIndex = 9;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_TopL";
				tempFrom = firePoints[15].position;
				targetCannonDirIndex = 15;
			}
				break;
			case 7:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_Bottom";
				tempFrom = firePoints[8].position;
				targetCannonDirIndex = 8;
			}
			else
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_Top";
				tempFrom = firePoints[0].position;
				targetCannonDirIndex = 0;
			}
				break;
			case 8:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_Bottom";
				tempFrom = firePoints[8].position;
				targetCannonDirIndex = 8;
			}
			else
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_Top";
				tempFrom = firePoints[0].position;
				targetCannonDirIndex = 0;
			}
				break;
			case 9:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_BottomL";
				tempFrom = firePoints[7].position;
				targetCannonDirIndex = 7;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_TopL";
				tempFrom = firePoints[1].position;
				targetCannonDirIndex = 1;
			}
				break;
			case 10:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_BottomL";
				tempFrom = firePoints[7].position;
				targetCannonDirIndex = 7;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_TopL";
				tempFrom = firePoints[1].position;
				targetCannonDirIndex = 1;
			}
				break;
			case 11:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftBottom";
				tempFrom = firePoints[6].position;
				targetCannonDirIndex = 6;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftTop";
				tempFrom = firePoints[2].position;
				targetCannonDirIndex = 2;
			}
				break;
			case 12:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftBottom";
				tempFrom = firePoints[6].position;
				targetCannonDirIndex = 6;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftTop";
				tempFrom = firePoints[2].position;
				targetCannonDirIndex = 2;
			}
				break;
			case 13:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftB";
				tempFrom = firePoints[5].position;
				targetCannonDirIndex = 5;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftT";
				tempFrom = firePoints[3].position;
				targetCannonDirIndex = 3;
			}
				break;
			case 14:
			if(target.transform.position.y < mTransform.position.y)
			{
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftB";
				tempFrom = firePoints[5].position;
				targetCannonDirIndex = 5;
			}
			else
			{
				clipName =  MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_LeftT";
				tempFrom = firePoints[3].position;
				targetCannonDirIndex = 3;
			}
				break;
			case 15:
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_Left";
				tempFrom = firePoints[4].position;
				targetCannonDirIndex = 4;
				break;
			case 16:
				clipName = MType.ToString() + "_" + ((Level - 1)/10 + 1) + "_Left";
				tempFrom = firePoints[4].position;
				targetCannonDirIndex = 4;
				break;
		}

		// A turn is needed only if the chosen facing differs; otherwise the shot is queued
		// directly.
		if(cannonDirIndex != targetCannonDirIndex)
		{
			//执行炮管旋转
			StartCoroutine("CalculateRotatePath");
		}
		else
		{
			IsFire = true;
		}
	}

	/// <summary>
	/// 计算旋转路径
	/// </summary>
	protected IEnumerator CalculateRotatePath()
	{
		RotatePath();

		// Advances the search timer by the turn's length, e.g. 5 steps at 0.07 s add 0.35 s.
		curTime_enemy += cannonRotatePath.Count * duration_rotate;

		// The rotation flags are set one frame later, with the step timer reset so the first step
		// waits a full duration_rotate.
		yield return null;

		curTime_rotate = 0f;
		IsRotateToTarget = true;
		cannonRotatePathIndex = 0;
	}

	protected void RotatePath()
	{
		// The path lists each facing after the current one up to and including the target, turning
		// the shorter way around the 16 directions; it is empty when the two match.
		cannonRotatePath.Clear();

		if(Mathf.Abs(targetCannonDirIndex - cannonDirIndex) <= 8)
		{
			if(targetCannonDirIndex > cannonDirIndex)
			{
				for(int i = cannonDirIndex + 1; i <= targetCannonDirIndex; i++)
				{
					cannonRotatePath.Add(i);
				}
			}
			else
			{
				for(int i = cannonDirIndex - 1; i >= targetCannonDirIndex; i--)
				{
					cannonRotatePath.Add(i);
				}
			}	
		}
		else
		{
			// Wrapping case: from 2 to 13 the difference is 11, so the path is 1, 0, 15, 14, 13;
			// from 14 to 3 it is 15, 0, 1, 2, 3.
			if(targetCannonDirIndex > cannonDirIndex)
			{
				for(int i = cannonDirIndex - 1; i >= 0; i--)
				{
					cannonRotatePath.Add(i);
				}

				for(int i = 15; i >= targetCannonDirIndex; i--)
				{
					cannonRotatePath.Add(i);
				}
			}
			else
			{
				for(int i = cannonDirIndex + 1; i <= 15; i++)
				{
					cannonRotatePath.Add(i);
				}

				for(int i = 0; i <= targetCannonDirIndex; i++)
				{
					cannonRotatePath.Add(i);
				}
			}	
		}
	}

	/// <summary>
	/// 寻找目标
	/// </summary>
	protected bool FindEnemy()
	{
		// Takes the first living enemy in list order that matches the target type and lies within
		// the warning ring, not the nearest one, and stores it in target.
		for(int i = 0; i != Map.AllEnemyArmyMan.Count; i++)
		{
			if(Map.AllEnemyArmyMan[i] == null || Map.AllEnemyArmyMan[i].IsDead)
				continue;

			// Types are compared by enum name, so TargetType and the army type must use matching
			// names.
			if(M_TargetType != TargetType.All && 
			   Map.AllEnemyArmyMan[i].M_ArmyTpye.ToString() != M_TargetType.ToString())
				continue;

			//计算与敌点的距离
			enemyDis = 
				(Map.MapsInfos[(int)WJ_Math.CalculateIndex(Map.AllEnemyArmyMan[i].Raw, 
						Map.AllEnemyArmyMan[i].Column, Map.Columns)].LocalPosition -
					Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition).sqrMagnitude;
			
			//如果在警戒范围内
			if(enemyDis >= lowWarningAreSqt && enemyDis <= highWarningAreaSqt)
			{
				// Distances are squared and measured between map cell positions from Raw and
				// Column, so both squared warning limits are inclusive bounds.
				target = Map.AllEnemyArmyMan[i];
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 验证目标是否在攻击范围内
	/// </summary>
	protected bool CheckoutTargetIsOutRange()
	{
		//计算与敌人的直线距离平方
		enemyDis = 
			(Map.MapsInfos[(int)WJ_Math.CalculateIndex(target.Raw, 
					target.Column, Map.Columns)].LocalPosition -
			 Map.MapsInfos[(int)WJ_Math.CalculateIndex(Raw, Column, Map.Columns)].LocalPosition).sqrMagnitude;
		
		//如果不在
		if(enemyDis < lowWarningAreSqt || enemyDis > highWarningAreaSqt)
		{
			// Out of range drops the target and tries a fresh search, so a true result can mean a
			// different target.
			target = null;
			return FindEnemy();
		}
		else //如果在范围内 继续打！
		{
			return true;
		}
	}

	/// <summary>
	/// 开火
	/// </summary>
	protected virtual IEnumerator Shoot()
	{
		// Subclasses can override this; the base version waits shootWaitTime, starts the post-shot
		// wait timer, then calls Defense to continue the cycle.
		yield return new WaitForSeconds(shootWaitTime);

		isWait = true;
		curTime_Wait = 0f;
	
		Defense();
	}

	/// <summary>
	/// 当攻击目标已经死亡
	/// </summary>
	public void OnTargetDead()
	{
		// Clearing the target makes the next Defense call search again.
		target = null;
	}

	/// <summary>
	/// 目标是否已死亡
	/// </summary>
	public bool TargetIsDead()
	{
		// A missing target counts as dead.
		if(target == null)
			return true;

		return target.IsDead;
	}
}
