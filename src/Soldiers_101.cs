/*
 * Shares the wandering and attack flow of Soldiers_100, but its skill trades damage for splash.
 * UseTheSkills decides each round whether the skill fires; when it does, curDamage differs from
 * Damage, and AttackTargetBuilding or AttackTargetEnemy also hit soldiers in TargetHumanList and
 * walls within M_AttackRange cells of the unit. InitData, GoBackOperator and the DoCollection
 * pause behave as in Soldiers_100.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_101")]
public class Soldiers_101 : ArmyMan
{
	private const int skillFactor = 20;

	private List<Building> tempBuildingList;
	private int loopCount;
	private GameObject skillAnim;
	private float curDamage;
	private int tempRandom;
	
	public float collectionDuration = 2f;
	
	public override void InitData ()
	{
		base.InitData();
		
		levelObj = ObjectPools.self.GetNeedObject("SoldierLevel");
		levelObj.SetActiveRecursively(false);
		levelObj.transform.parent = lifeObj.transform;
		levelObj.transform.localPosition = lifeBarPos;
		
		SoldierLevel level = levelObj.GetComponent<SoldierLevel>();
		level.label.text = Level.ToString();
		
		M_SoldierStatus = Map.IsBattleMode ? SoldierStatus.Attack : SoldierStatus.GoBack;
		
		if(M_SoldierStatus == SoldierStatus.GoBack)
		{
			Raw = Map.CastleRaw;
			Column = Map.CastleColumn;
			
			OpenJumpMode = true;
		}
		
		if(collider != null)
		{
			collider.enabled = Map.M_BattleMode == BattleMode.Challenge ? true : false;
		}
		
		if(Map.M_BattleMode == BattleMode.PublicLevel || Map.M_BattleMode == BattleMode.View)
		{
			lifeObj.SetActiveRecursively(true);
		}
	}

	protected override bool AttackTargetBuilding(Building building)
	{
		// Equal values mean the skill did not fire this round, so this is a single hit with the
		// attack factor.
		if(curDamage == Damage)
		{
			return building.EnemyAttacks((int)(curDamage * AttackSpeed * GetAttackFactor()));
		}
		else
		{
			// Compares the runtime type name, so only that exact class triggers the wall splash.
			if(building.GetType().ToString() == "Defense_02")
			{
				for(int i = 0; i != Map.WallsList.Count; i ++)
				{
					// The range is a square box within M_AttackRange rows and columns of the
					// unit's own cell, not of the target.
					if(Map.WallsList[i].Raw >= Raw - M_AttackRange && Map.WallsList[i].Raw <= Raw + M_AttackRange
					   && Map.WallsList[i].Column >= Column - M_AttackRange && Map.WallsList[i].Column <= Column + M_AttackRange)
					{
						if(Map.WallsList[i] == building)
							continue;

						// Splash hits skip GetAttackFactor: with Damage 100 the skill gives
						// curDamage 65, and AttackSpeed 1 deals 65 to each.
						Map.WallsList[i].EnemyAttacks((int)(curDamage * AttackSpeed));

					}
				}
			}

			// Each soldier in TargetHumanList inside the box is hit, then the building itself,
			// also without the attack factor.
			for(int i = 0; i != TargetHumanList.Count; i ++)
			{
				if(TargetHumanList[i].Raw >= Raw - M_AttackRange && TargetHumanList[i].Raw <= Raw + M_AttackRange
				   && TargetHumanList[i].Column >= Column - M_AttackRange && TargetHumanList[i].Column <= Column + M_AttackRange)
				{
					TargetHumanList[i].ByEnemyAttack((int)(curDamage * AttackSpeed));
				}
			}

			return building.EnemyAttacks((int)(curDamage * AttackSpeed));
		}
	}
	
	protected override bool AttackTargetEnemy(ArmyMan enemy)
	{
		if(curDamage == Damage)
		{
			return enemy.ByEnemyAttack((int)(curDamage * AttackSpeed * GetAttackFactor()));
		}
		else
		{
			for(int i = 0; i != TargetHumanList.Count; i ++)
			{
				if(TargetHumanList[i].Raw >= Raw - M_AttackRange && TargetHumanList[i].Raw <= Raw + M_AttackRange
				   && TargetHumanList[i].Column >= Column - M_AttackRange && TargetHumanList[i].Column <= Column + M_AttackRange)
				{
					// The main target is skipped here and hit once at the end with the attack
					// factor applied.
					if(TargetHumanList[i] == enemy)
						continue;

					TargetHumanList[i].ByEnemyAttack((int)(curDamage * AttackSpeed));
				}
			}

			// Walls are splashed only in Attack status, skipping any wall on the unit's own cell.
			if(M_SoldierStatus == SoldierStatus.Attack)
			{
				for(int i = 0; i != Map.WallsList.Count; i ++)
				{
					if(Map.WallsList[i].Raw >= Raw - M_AttackRange && Map.WallsList[i].Raw <= Raw + M_AttackRange
					   && Map.WallsList[i].Column >= Column - M_AttackRange && Map.WallsList[i].Column <= Column + M_AttackRange)
					{
						if(Map.WallsList[i].Raw == Raw && Map.WallsList[i].Column == Column)
							continue;

						Map.WallsList[i].EnemyAttacks((int)(curDamage * AttackSpeed));
						
					}
				}
			}

			return enemy.ByEnemyAttack((int)(curDamage * AttackSpeed * GetAttackFactor()));

		}
	}


	protected override void GoBackOperator(ref byte tempRaw, ref byte tempColumn)
	{
		// Same destination cycle: the castle on the sixth call and every fifth after, with
		// building lists redrawn until one is non-empty.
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
			tempColumn = (byte)(tempBuildingList[index].Column + (byte)tempBuildingList[index].mBuildingRange); 
		}
		
		loopCount ++;
	}
	
	protected override void GoBackInUpdateMovement()
	{
		StartCoroutine(DoCollection());
	}

	/// <summary>
	/// curDamage is reset to Damage on each call; a draw below skillFactor triggers the skill.
	/// </summary>
	protected override bool UseTheSkills(float buffFactor, SkillTriggerType triggerType, SkillTargetType targetType)
	{
		curDamage = Damage;
		
		tempRandom = CRandom.Range(0, 100);
		
		if(tempRandom < skillFactor)
		{
			if(Camera_BigMap.self != null)
			{
				Camera_BigMap.self.Shake();
			}

			// Skill strike at 0.65 times damage, e.g. 40 becomes 26; the attack methods spread it
			// as splash.
			curDamage = curDamage * 0.65f;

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

			// The effect is centred on this unit rather than on the target.
			skillAnim.transform.position = new Vector3(mTransform.position.x, mTransform.position.y, mTransform.position.z + 0.01f);			 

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
			skillAnim.transform.position = new Vector3(mTransform.position.x, mTransform.position.y + 2.5f, -500f);
			skillAnim.GetComponent<SkillTitle>().Play(ChineseNotes.self.SkillName_Soldiers_101);

			return true;
		}

		return false;
	}	

	public override void PlayPutDownEffect()
	{
	}
	
	/// <summary>
	/// Same pause cycle: take the chosen cell, wait 1 / speed seconds, idle, wait
	/// collectionDuration plus CRandom.Range(0, 5) seconds, then repath.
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
	/// Fixed cell, ignoring the incoming values.
	/// </summary>
	protected override void GetRandomPos(ref byte tempRaw, ref byte tempColumn)
	{
		tempRaw = 57;
		tempColumn = 3;
	}
}
