/*
 * A cast starts the cooldown and plays no animation. After attackDelayTime it invokes each
 * configured function, fc1 then fc2, with the caller's targets and buffFactor.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1014")]
public class Sk1014 : Skill
{
	protected override IEnumerator UseTheSkillAsync (bool isHuman, ArmyMan targetHuman, ArmyMan targetSelf, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor)
	{
		isStartCd = true;
		isCooling = false;
		
		yield return new WaitForSeconds(attackDelayTime);
		
		if ((byte)fc1.id != 0)
		{
			fc1.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
		if ((byte)fc2.id != 0)
		{
			fc2.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
	}
}
