/*
 * Shows a pooled effect at the origin of a target soldier, but only when the target is a non-null
 * human. It keeps the effect for recycleAnimTime plus fc1.duration, then reparents it under
 * SkillParent and deactivates it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1016")]
public class Sk1016 : Skill
{
	protected override IEnumerator PlaySkillAnim (bool isHuman, ArmyMan targetHuman, ArmyMan attackSelfEnemy, Building targetBuilding)
	{
		if (isHuman && targetHuman != null)
		{
			GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Effect");
			tempSkillAnim.transform.parent = targetHuman.transform;
			tempSkillAnim.transform.localPosition = Vector3.zero;
			tempSkillAnim.transform.localScale = Vector3.one;
			
			yield return new WaitForSeconds(recycleAnimTime + fc1.duration);
			
			tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
			tempSkillAnim.gameObject.SetActiveRecursively(false);
			tempSkillAnim = null;
		}
	}
}
