/*
 * Defines a ranged hero that has a 20% chance of a skill strike on each shot. A strike fires no
 * projectile: it shakes the camera, shows pooled start and title effects, and after 0.8 s deals
 * reduced splash damage to everything in a square around the target. Any other shot fires a pooled
 * MagicArrow carrying full damage. Outside battle mode the hero starts at the castle and wanders
 * between random buildings or decorations, periodically returning to the castle and pausing at
 * each stop to play an idle collection pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("WJ_Script/Human/ArmyMan/Hero/Soliders_102")]
public class Soldiers_102 : RemoteSoldiers
{
	// 暴击率 = 20%
	private const int skillFactor = 20;
	public float collectionDuration = 2;
	
	private List<Building> tempBuildingList;
	/// <summary>
	/// Counts GoBackOperator calls and is reset to 0 when it reaches 5, which is the call that
	/// picks the castle.
	/// </summary>
	private int loopCount;
	private GameObject skillAnim;
	/// <summary>
	/// Damage for the current Shoot, cut to 75% on a skill strike and read later by the splash
	/// methods.
	/// </summary>
	private float curDamage;
	private int tempRandom;
	private int useTimes;
	
	public override void InitData ()
	{
		base.InitData ();
		// Attaches a pooled level badge under the life bar and shows the hero's level on it.
		levelObj = ObjectPools.self.GetNeedObject ("SoldierLevel");
		levelObj.SetActiveRecursively (false);
		levelObj.transform.parent = lifeObj.transform;
		levelObj.transform.localPosition = lifeBarPos;
		
		SoldierLevel tempLevel = levelObj.GetComponent<SoldierLevel> ();
		tempLevel.label.text = Level + "";
		// In battle mode the hero attacks at once; otherwise it is placed on the castle cell with
		// jump mode on and walks out from there.
		M_SoldierStatus = Map.IsBattleMode ? SoldierStatus.Attack : SoldierStatus.GoBack;
		if (M_SoldierStatus == SoldierStatus.GoBack)
		{
			Raw = Map.CastleRaw;
			Column = Map.CastleColumn;
			OpenJumpMode = true;
		}
		if(collider != null)
		{
			// The collider is enabled only in Defense mode.
			collider.enabled = Map.M_BattleMode == BattleMode.Defense ? true : false;
		}
		// 显示血条
		if (Map.M_BattleMode == BattleMode.Defense || Map.M_BattleMode == BattleMode.View)
			lifeObj.SetActiveRecursively (true);
	}
	
	/// <summary>
	/// Applies a skill strike centred on a building. Its return value is the building's
	/// EnemyAttacks result, which DelayDamageToTarget uses to decide between TargetWallDead and
	/// TargetDead.
	/// </summary>
	protected override bool AttackTargetBuilding (Building building)
	{
		// Walls are matched by runtime type name. Every other wall within M_AttackRange cells of
		// the hit wall, in both row and column, takes splash, so a range of 1 covers a 3×3 block.
		if(building.GetType().ToString() == "Defense_02")
		{
			// 墙
			for(int i = 0; i != Map.WallsList.Count; i++)
			{
				if(Map.WallsList[i].Raw >= building.Raw - M_AttackRange && Map.WallsList[i].Raw <= building.Raw + M_AttackRange && 
					Map.WallsList[i].Column >= building.Column - M_AttackRange && Map.WallsList[i].Column <= building.Column + M_AttackRange)
				{
					if(Map.WallsList[i] == building) continue;
					Map.WallsList[i].EnemyAttacks((int)(curDamage * AttackSpeed));
				}
			}
		}
		// Every target human in the same square takes splash, not scaled by GetAttackFactor.
		for(int i = 0; i != TargetHumanList.Count; i++)
		{
			if(TargetHumanList[i].Raw >= building.Raw - M_AttackRange && TargetHumanList[i].Raw <= building.Raw + M_AttackRange && 
				TargetHumanList[i].Column >= building.Column - M_AttackRange && TargetHumanList[i].Column <= building.Column + M_AttackRange)
			{
				TargetHumanList[i].ByEnemyAttack((int)(curDamage * AttackSpeed));
			}
		}
		// 防御力为0时,总伤害会变多,所以加个缩小系数
		return building.EnemyAttacks ((int)(curDamage * AttackSpeed * GetAttackFactor ()));
	}
	/// <summary>
	/// Mirrors AttackTargetBuilding for a soldier target. Nearby humans other than the target take
	/// splash, walls in the square are hit only while attacking, and the result of the target's own
	/// hit is returned.
	/// </summary>
	protected override bool AttackTargetEnemy (ArmyMan enemy)
	{
		for(int i = 0; i != TargetHumanList.Count; i++)
		{
			if(TargetHumanList[i].Raw >= enemy.Raw - M_AttackRange && TargetHumanList[i].Raw <= enemy.Raw + M_AttackRange && 
				TargetHumanList[i].Column >= enemy.Column - M_AttackRange && TargetHumanList[i].Column <= enemy.Column + M_AttackRange)
			{
				if(TargetHumanList[i] == enemy) continue;
				TargetHumanList[i].ByEnemyAttack((int)(curDamage * AttackSpeed));
			}
		}
		if(M_SoldierStatus == SoldierStatus.Attack)
		{
			for(int i = 0; i != Map.WallsList.Count; i++)
			{
				if(Map.WallsList[i].Raw >= enemy.Raw - M_AttackRange && Map.WallsList[i].Raw <= enemy.Raw + M_AttackRange && 
					Map.WallsList[i].Column >= enemy.Column - M_AttackRange && Map.WallsList[i].Column <= enemy.Column + M_AttackRange)
				{
					Map.WallsList[i].EnemyAttacks((int)(curDamage * AttackSpeed));
				}
			}
		}
		// 防御力为0时,总伤害会变多,所以加个缩小系数
		return enemy.ByEnemyAttack ((int)(curDamage * AttackSpeed * GetAttackFactor ()));
	}
	
	protected override void Shoot (bool isWall)
	{
		useTimes++;
		curDamage = Damage;
		// The roll goes through CRandom so it is recorded and follows the seed set by InitSeed.
		tempRandom = CRandom.Range (0, 100);
		if(tempRandom < skillFactor)
		{
			// 爆击震动
			if(Camera_BigMap.self != null) Camera_BigMap.self.Shake();
			// 攻击目标减少伤害比
			curDamage *= 0.75f;
			
			// A hidden instance queued in Map.HideObjPools is reused and removed from that list
			// when available; only otherwise is ObjectPools asked for one. The same pattern
			// repeats for the title and the arrow.
			if(Map.HideObjPools.TryGetValue(MType + "_Skill_StartEffect",out tempList) && tempList.Count > 0)
			{
				skillAnim = tempList[0];
				tempList.RemoveAt(0);
				skillAnim.SetActiveRecursively(true);
			}
			else
			{
				skillAnim = ObjectPools.self.GetNeedObject(MType + "_Skill_StartEffect");
			}
			if(TargetIsHuman)
			{
				skillAnim.transform.position = new Vector3(targetEnemy.transform.position.x,targetEnemy.transform.position.y + 0.5f,targetEnemy.transform.position.z - 1f);
				skillAnim.GetComponent<HeroSkillEffect>().Play(MType + "_Skill_StartEffect", MType + "_Skill_EndEffect",targetEnemy.transform.position);
			}
			else
			{
				// When a building target has no live target, the effect is skipped but the delayed
				// damage is still scheduled. That damage does nothing if the target is gone.
				if (curTargetStruct != null && curTargetStruct.target != null)
				{
					skillAnim.transform.position = new Vector3(curTargetStruct.target.transform.position.x,curTargetStruct.target.transform.position.y + 0.5f,curTargetStruct.target.transform.position.z - 1f);
					skillAnim.GetComponent<HeroSkillEffect>().Play(MType + "_Skill_StartEffect", MType + "_Skill_EndEffect",curTargetStruct.target.transform.position);
				}
			}
			if(Map.HideObjPools.TryGetValue("SkillTitle",out tempList) && tempList.Count > 0)
			{
				skillAnim = tempList[0];
				tempList.RemoveAt(0);
				skillAnim.SetActiveRecursively(true);
			}
			else
			{
				skillAnim = ObjectPools.self.GetNeedObject("SkillTitle");
			}
			skillAnim.transform.parent = ObjectPools.self.transform;
			// The title floats 2.5 above the hero at z −500 and is parented to the pool root
			// rather than to the hero.
			skillAnim.transform.position = new Vector3(mTransform.position.x,mTransform.position.y + 2.5f,-500f);
			skillAnim.GetComponent<SkillTitle>().Play(ChineseNotes.self.SkillName_Soldiers_102);
			// Damage is applied 0.8 s later by DelayDamageToTarget, not by a projectile. isWall is
			// passed through so the right death handler runs.
			StartCoroutine(DelayDamageToTarget(isWall));
		}
		else
		{
			// 从对象池获取 | 远程士兵用暗器
			if(Map.HideObjPools.TryGetValue("MagicArrow",out tempList) && tempList.Count > 0)
			{
				tempMagicArrow = tempList[0];
				tempList.RemoveAt(0);
				tempMagicArrow.SetActiveRecursively(true);
			}
			else
			{
				tempMagicArrow = ObjectPools.self.GetNeedObject("MagicArrow");
			}
			MagicArrow tempMagic = tempMagicArrow.GetComponent<MagicArrow>();
			if(TargetIsHuman)
			{
				// Air units are aimed at their model transform rather than at their root
				// transform.
				if(targetEnemy.M_ArmyTpye == ArmyType.Air)
				{
					tempMagic.To = targetEnemy.HumanModelTrans.position;
					tempMagic.ToTarget = targetEnemy.HumanModelTrans;
				}
				else
				{
					tempMagic.To = targetEnemy.transform.position;
					tempMagic.ToTarget = targetEnemy.transform;
				}
				tempMagic.TargetArmyMan = targetEnemy;
				// 相对与攻击对象为近处,暗器的前置位置前移
				tempMagicArrow.transform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetEnemy.Raw,targetEnemy.Column,Map.Columns)].Position.z < mTransform.position.z ? 
					new Vector3(mTransform.position.x,mTransform.position.y + 0.5f, tempMagic.To.z + 0.01f) : new Vector3(mTransform.position.x,mTransform.position.y + 0.5f, mTransform.position.z - 0.1f);
				tempMagic.From = tempMagicArrow.transform.position;
				tempMagic.AttackSpeed = AttackSpeed;
				// The arrow carries the full Damage, not curDamage; the 0.75 reduction applies
				// only to skill strikes.
				tempMagic.Damage = Damage;
				tempMagic.EnemyIsHuman = true;
				tempMagic.SelfIsHuman = true;
				tempMagic.Self_ArmyMan = this;
				
				tempMagic.Init (0.15f);
				tempMagic.IsFly = true;
			}
			else
			{
				if(curTargetStruct.target != null)
				{
					// 防御建筑目标
					if(isWall)
					{
						// 墙
						tempMagic.To = Map.MapsInfos[(int)curTargetStruct.index].Position;
						tempMagic.TargetBuilding = curTargetStruct.target;
						tempMagicArrow.transform.position = Map.MapsInfos[(int)curTargetStruct.index].Position.z < mTransform.position.z ? 
							new Vector3(mTransform.position.x,mTransform.position.y + 0.5f, tempMagic.To.z + 0.01f) : new Vector3(mTransform.position.x,mTransform.position.y + 0.5f, mTransform.position.z - 0.1f);
					}
					else
					{
						// Adds a random cell offset for 2×2 and 3×3 buildings. Integer
						// Random.Range excludes its upper bound, so with tempFactor 1 each offset
						// is −1 or 0. Other sizes keep 0, because Range(0,0) returns 0.
						int tempFactor = 0;
						switch (targetBuilding.M_BuildingRange)
						{
						case BuildingRange.Area_2_2:
							tempFactor = 1;
							break;
						case BuildingRange.Area_3_3:
							tempFactor = 1;
							break;
						}
						int tempRaw = Random.Range(-tempFactor,tempFactor);
						int tempColumn = Random.Range(-tempFactor,tempFactor);
						tempMagic.To = Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetBuilding.Raw + tempRaw,targetBuilding.Column + tempColumn,Map.Columns)].Position;
						tempMagic.TargetBuilding = targetBuilding;
						// The z-ordering test uses the building's own cell, not the offset landing
						// cell.
						tempMagicArrow.transform.position = Map.MapsInfos[(int)WJ_Math.CalculateIndex(targetBuilding.Raw,targetBuilding.Column,Map.Columns)].Position.z < mTransform.position.z ? 
							new Vector3(mTransform.position.x,mTransform.position.y + 0.5f, tempMagic.To.z + 0.01f) : new Vector3(mTransform.position.x,mTransform.position.y + 0.5f, mTransform.position.z - 0.1f);
					}
					tempMagic.From = tempMagicArrow.transform.position;
					tempMagic.ToTarget = tempMagic.TargetBuilding.transform;
					tempMagic.AttackSpeed = AttackSpeed;
					tempMagic.Damage = Damage;
					tempMagic.EnemyIsHuman = false;
					tempMagic.SelfIsHuman = true;
					tempMagic.Self_ArmyMan = this;
					tempMagic.IsWall = isWall;
					tempMagic.Init (0.15f);
					tempMagic.IsFly = true;
				}
			}
		}
	}
	// 采集
	private IEnumerator DoCollection ()
	{
		Raw = tempRaw;
		Column = tempColumn;
		yield return new WaitForSeconds (1 / speed);
		mAnimation.Play (MType + "_1_Stop_Bottom");
		// CRandom.Range(0,5) yields 0–4, so with collectionDuration 2 the pause lasts 2 to 6
		// seconds before Movement picks the next destination.
		int tempRandom = CRandom.Range (0, 5);
		yield return new WaitForSeconds (collectionDuration + tempRandom);
		Movement ();
	}
	protected override void GoBackOperator (ref byte tempRaw, ref byte tempColumn)
	{
		// targetBuilding is set to the first town entry whichever destination is picked.
		targetBuilding = Map.TownList[0];
		byte tempLinkTownSearch = 0;
		
		// loopCount runs 0–4 in the first round, so the castle is chosen on the sixth call. After
		// the reset the increment leaves it at 1, so later castle returns come every fifth call.
		if (loopCount == 5)
		{
			loopCount = 0;
			tempRaw = Map.CastleRaw;
			tempColumn = Map.CastleColumn;
		}
		else
		{
			// Flips between the building and decoration lists, repeating until it lands on one
			// that has entries.
			while(true)
			{
				tempLinkTownSearch = (byte)Random.Range(0,2);
				switch (tempLinkTownSearch)
				{
				case 0:
					tempBuildingList = Map.BuildingList;
					break;
				case 1:
					tempBuildingList = Map.DecorateList;
					break;
				}
				if(tempBuildingList.Count > 0) break;
			}
			tempLinkTownSearch = (byte)Random.Range(0,tempBuildingList.Count);
			tempRaw = tempBuildingList[tempLinkTownSearch].Raw;
			// The destination column is offset past the building by its mBuildingRange value, cast
			// to byte.
			tempColumn = (byte)(tempBuildingList[tempLinkTownSearch].Column + (byte)tempBuildingList[tempLinkTownSearch].mBuildingRange);
		}
		loopCount++;
	}
	protected override void GoBackInUpdateMovement ()
	{
		// Each arrival during the go-back walk starts a collection pause, which ends by calling
		// Movement again.
		StartCoroutine (DoCollection ());
	}
	public override void PlayPutDownEffect ()
	{}
	/// <summary>
	/// Applies the skill strike's splash 0.8 s after Shoot. The target is checked for null again
	/// because it may be gone after the wait.
	/// </summary>
	private IEnumerator DelayDamageToTarget (bool isWall)
	{
		yield return new WaitForSeconds(0.8f);
		if(TargetIsHuman)
		{
			if(targetEnemy != null && AttackTargetEnemy(targetEnemy))
			{
				TargetDead ();
			}
		}
		else
		{
			if(curTargetStruct.target != null && AttackTargetBuilding(curTargetStruct.target))
			{
				if(isWall)
				{
					TargetWallDead ();
				}
				else
				{
					TargetDead ();
				}
			}
		}
	}
	
	protected override void GetRandomPos (ref byte tempRaw, ref byte tempColumn)
	{
		// Always returns the fixed cell row 60, column 3, whatever the current position.
		tempRaw = 60;
		tempColumn = 3;
	}
}
