/*
 * Controls a soldier that, outside battle mode, wanders between random buildings, decorations and
 * the castle, pausing at each, and in battle attacks with an occasional boosted strike. InitData
 * sets up the level badge and starting status; GoBackOperator picks each wander destination and
 * GoBackInUpdateMovement starts the DoCollection pause, which calls Movement again. UseTheSkills
 * stores this round's damage in curDamage, which AttackTargetBuilding and AttackTargetEnemy then
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_100")]
public class Soldiers_100 : ArmyMan
{
	/// <summary>
	/// Skill chance in percent: a CRandom.Range(0, 100) draw below 20 triggers it.
	/// </summary>
	private const int skillFactor = 20;

	private List<Building> tempBuildingList;
	private int loopCount;
	private GameObject skillAnim;
	/// <summary>
	/// Damage for the current attack, written only by UseTheSkills; it is 0 before the first call.
	/// </summary>
	private float curDamage;
	private int tempRandom;
	
	public float collectionDuration = 2f;
	
	public override void InitData ()
	{
		base.InitData();
		
		// The level badge hangs under the life bar, starts hidden and is labelled with Level.
		levelObj = ObjectPools.self.GetNeedObject("SoldierLevel");
		levelObj.SetActiveRecursively(false);
		levelObj.transform.parent = lifeObj.transform;
		levelObj.transform.localPosition = lifeBarPos;
		
		SoldierLevel level = levelObj.GetComponent<SoldierLevel>();
		level.label.text = Level.ToString();
		
		// Outside battle mode the unit starts on the castle cell in GoBack status with jump mode
		// on.
		M_SoldierStatus = Map.IsBattleMode ? SoldierStatus.Attack : SoldierStatus.GoBack;
		
		if(M_SoldierStatus == SoldierStatus.GoBack)
		{
			Raw = Map.CastleRaw;
			Column = Map.CastleColumn;
			
			OpenJumpMode = true;
		}
		
		if(collider != null)
		{
			// Collider is enabled only in Challenge mode; in PublicLevel and View the life bar is
			// shown from the start.
			collider.enabled = Map.M_BattleMode == BattleMode.Challenge ? true : false;
		}
		
		if(Map.M_BattleMode == BattleMode.PublicLevel || Map.M_BattleMode == BattleMode.View)
		{
			lifeObj.SetActiveRecursively(true);
		}
	}

	protected override bool AttackTargetBuilding(Building building)
	{
		// Truncated to int: curDamage 60, AttackSpeed 1 and attack factor 1.2 deal 72.
		return building.EnemyAttacks((int)(curDamage * AttackSpeed * GetAttackFactor()));
	}

	protected override bool AttackTargetEnemy(ArmyMan enemy)
	{
		return enemy.ByEnemyAttack((int)(curDamage * AttackSpeed * GetAttackFactor()));
	}


	protected override void GoBackOperator(ref byte tempRaw, ref byte tempColumn)
	{
		// loopCount goes from 0 to 5 over five calls; the sixth picks the castle and resets it to
		// 0 then 1, so later castle trips fall on calls 11, 16 and so on.
		targetBuilding = Map.TownList[0];
		
		byte index = 0;
		
		if(loopCount == 5)
		{
			loopCount = 0;
			tempRaw = Map.CastleRaw;
			tempColumn = Map.CastleColumn;
		}
		else 
		{
			// Draws BuildingList or DecorateList at random and only leaves once it has drawn a
			// non-empty one.
			while (true)
			{
				index = (byte)Random.Range(0, 2);
				switch(index)
				{
					case 0: 
						tempBuildingList = Map.BuildingList;
						break;
					case 1: 
						tempBuildingList = Map.DecorateList;
						break;
				}
				
				if(tempBuildingList.Count > 0)
				{
					break;
				}
			}
			
			index = (byte)Random.Range(0, tempBuildingList.Count);
			tempRaw = tempBuildingList[index].Raw;
			// Destination is the building's row and the column just past its extent, e.g. column
			// 10 with range 3 gives 13.
			tempColumn = (byte)(tempBuildingList[index].Column + (byte)tempBuildingList[index].mBuildingRange); 
		}
		
		loopCount ++;
	}
	
	protected override void GoBackInUpdateMovement()
	{
		StartCoroutine(DoCollection());
	}

	protected override bool UseTheSkills(float buffFactor, SkillTriggerType triggerType, SkillTargetType targetType)
	{
		// Reset on each call so a previous skill's boost does not carry over.
		curDamage = Damage;
		
		tempRandom = CRandom.Range(0, 100);
		
		if(tempRandom < skillFactor)
		{
			if(Camera_BigMap.self != null)
			{
				Camera_BigMap.self.Shake();
			}

			// Skill strike at 1.5 times damage, e.g. 40 becomes 60.
			curDamage = curDamage * 1.5f;

			// Reuses a hidden pooled effect if one exists, otherwise asks ObjectPools for a new
			// one; the title below is fetched the same way.
			if(Map.HideObjPools.TryGetValue(MType.ToString() + "_Skill_Effect", out tempList) && tempList.Count > 0)
			{
				skillAnim = tempList[0];
				tempList.RemoveAt(0);
				skillAnim.SetActiveRecursively(true);
			}
			else
			{
				skillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Skill_Effect");
			}

			// The effect is placed at the enemy, wall or building being attacked, 0.01 further
			// along z.
			if(TargetIsHuman)
			{
				skillAnim.transform.position = new Vector3(targetEnemy.transform.position.x, targetEnemy.transform.position.y,
				                                           targetEnemy.transform.position.z + 0.01f);
			}
			else if(IsAttackWall)
			{
				skillAnim.transform.position = new Vector3(targetWall.transform.position.x, targetWall.transform.position.y,
				                                           targetWall.transform.position.z + 0.01f);
			}
			else
			{
				skillAnim.transform.position = new Vector3(targetBuilding.transform.position.x, targetBuilding.transform.position.y,
				                                           targetBuilding.transform.position.z + 0.01f);
			}

			skillAnim.GetComponent<HeroSkillEffect>().Play(MType.ToString() + "_Skill_Effect");

			if(Map.HideObjPools.TryGetValue("SkillTitle", out tempList) && tempList.Count > 0)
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
			// The title floats 2.5 units above the unit at z -500.
			skillAnim.transform.position = new Vector3(mTransform.position.x, mTransform.position.y + 2.5f, -500f);
			skillAnim.GetComponent<SkillTitle>().Play(ChineseNotes.self.SkillName_Soldiers_100);

			return true;
		}

		return false;
	}	

	public override void PlayPutDownEffect()
	{
	}
	
	/// <summary>
	/// Moves the unit's cell to tempRaw/tempColumn, waits 1 / speed seconds, idles facing down,
	/// then waits collectionDuration plus CRandom.Range(0, 5) seconds before Movement picks the
	/// next stop.
	/// </summary>
	private IEnumerator DoCollection()
	{
		Raw = tempRaw;
		Column = tempColumn;
		yield return new WaitForSeconds(1f / speed);

		mAnimation.Play(MType + "_1_Stop_Bottom");
		
		int tempRandom = CRandom.Range(0, 5);
		yield return new WaitForSeconds(collectionDuration + tempRandom);
		
		Movement();
	}

	/// <summary>
	/// Returns the same fixed cell on every call and ignores the incoming values.
	/// </summary>
	protected override void GetRandomPos(ref byte tempRaw, ref byte tempColumn)
	{
		tempRaw = 55;
		tempColumn = 3;
	}
}
