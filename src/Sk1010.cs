/*
 * Shows a pooled effect parented to the target soldier at local (0, 0, -2), but only when the
 * target is a non-null human; buildings get no effect. After recycleAnimTime the effect is
 * reparented under SkillParent and deactivated.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1010")]
public class Sk1010 : Skill
{
	protected override IEnumerator PlaySkillAnim (bool isHuman, ArmyMan targetHuman, ArmyMan attackSelfEnemy, Building targetBuilding)
	{
		if (isHuman && targetHuman != null)
		{
			GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Effect");
			tempSkillAnim.transform.parent = targetHuman.transform;
			tempSkillAnim.transform.localPosition = new Vector3(0, 0, -2);
			tempSkillAnim.transform.localScale = Vector3.one;
			
			yield return new WaitForSeconds(recycleAnimTime);
			
			tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
			tempSkillAnim.gameObject.SetActiveRecursively(false);
			tempSkillAnim = null;
		}
	}
}
