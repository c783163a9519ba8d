/*
 * Runs fc1 and fc2 at once, without waiting attackDelayTime. It then attaches a pooled effect to
 * whichever soldier fc1's function reports as its target.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1023")]
public class Sk1023 : Skill
{
	/// <summary>
	/// Local offset of the effect under the target soldier.
	/// </summary>
	public Vector3 skillPos;
	protected override IEnumerator UseTheSkillAsync (bool isHuman, ArmyMan targetHuman, ArmyMan targetSelf, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor)
	{
		isStartCd = true;
		isCooling = false;
		
		if ((byte)fc1.id != 0)
		{
			fc1.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
		if ((byte)fc2.id != 0)
		{
			fc2.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
		
		// The caller's targetHuman is replaced by fc1's target, so fc1 must be configured; when
		// fc1's id is 0, its fuction is null. The effect lasts recycleAnimTime plus fc1.duration.
		targetHuman = fc1.fuction.M_TargetHuman;
		yield return null;
		if (targetHuman != null)
		{
			GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Effect");
			tempSkillAnim.transform.parent = targetHuman.transform;
			tempSkillAnim.transform.localPosition = skillPos;
			tempSkillAnim.transform.localScale = Vector3.one;
			
			yield return new WaitForSeconds(recycleAnimTime + fc1.duration);
			
			tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
			tempSkillAnim.gameObject.SetActiveRecursively(false);
			tempSkillAnim = null;
		}
	}
}
