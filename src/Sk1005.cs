/*
 * Skill subclass that overrides only the animation step. For a unit target, a pooled effect is
 * parented to that unit so it moves with it. It is held for recycleAnimTime seconds, then moved
 * under SkillParent and deactivated.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1005")]
public class Sk1005 : Skill 
{
	public Sk1005(){}
	
	protected override IEnumerator PlaySkillAnim(bool isHuman, ArmyMan targetHuman, ArmyMan attackSelfEnemy, Building targetBuilding)
    {
        // Building targets, or a missing unit, get no effect at all.
        if (isHuman && targetHuman != null)
        {
            GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(this.MType.ToString() + "_Effect");
            tempSkillAnim.transform.parent = targetHuman.transform;
            tempSkillAnim.transform.localPosition = Vector3.zero;
            tempSkillAnim.transform.localScale = Vector3.one;

            yield return new WaitForSeconds(recycleAnimTime);
            
            tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
            tempSkillAnim.gameObject.SetActiveRecursively(false);
            tempSkillAnim = null;
        }
    }
}
