/*
 * Places a pooled effect at the target's world position without parenting it, so it does not
 * follow a moving target. After recycleAnimTime it is reparented under SkillParent and
 * deactivated.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1011")]
public class Sk1011 : Skill
{
	protected override IEnumerator PlaySkillAnim (bool isHuman, ArmyMan targetHuman, ArmyMan attackSelfEnemy, Building targetBuilding)
	{
		// && binds tighter than ||, so this runs for a non-null human target or for any non-null
		// building.
		if (isHuman && targetHuman != null || targetBuilding != null)
		{
			GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Effect");
			Transform tempTrans = (isHuman && targetHuman != null) ? targetHuman.transform : targetBuilding.transform;
			tempSkillAnim.transform.position = tempTrans.position;
			tempSkillAnim.transform.localScale = Vector3.one;
			
			yield return new WaitForSeconds(recycleAnimTime);
			
			tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
			tempSkillAnim.gameObject.SetActiveRecursively(false);
			tempSkillAnim = null;
		}
	}
}
