/*
 * A cast starts the cooldown and the animation. After attackDelayTime it applies buff1 and buff2,
 * at the skill's Level, to every soldier in SelfTargetHumanList whose attack type is Far. The fc1
 * and fc2 functions are not invoked.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1013")]
public class Sk1013 : Skill
{
	protected override IEnumerator UseTheSkillAsync (bool isHuman, ArmyMan targetHuman, ArmyMan targetSelf, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor)
	{
		isStartCd = true;
		isCooling = false;
		
		StartCoroutine(PlaySkillAnim(isHuman, targetHuman, attackSelfEnemy, targetBuilding));
		
		yield return new WaitForSeconds(attackDelayTime);
		
		for (int i = 0; i != SelfTargetHumanList.Count; i++)
		{
			if (SelfTargetHumanList[i].mAttackType == ArmyMan.AttackType.Far)
			{
				if ((byte)buff1.id != 0)
				{
					SelfTargetHumanList[i].AddBuff(buff1, Level);
				}
				if ((byte)buff2.id != 0)
				{
					SelfTargetHumanList[i].AddBuff(buff2, Level);
				}
			}
		}
	}
}
