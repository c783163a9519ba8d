/*
 * Plays a pooled effect on the caster and turns its child in Z to face the target. After
 * recycleAnimTime it reparents the effect under SkillParent and deactivates it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1008")]
public class Sk1008 : Skill {
	protected override IEnumerator PlaySkillAnim (bool isHuman, ArmyMan targetHuman, ArmyMan attackSelfEnemy, Building targetBuilding)
	{
		Transform tempTrans = (isHuman) ? targetHuman.transform : targetBuilding.transform;
		Vector2 offset = new Vector2(tempTrans.position.x - mArmyMan.transform.position.x, tempTrans.position.y - mArmyMan.transform.position.y);
		Vector2 to = Vector2.right;
		int angle = (int)Vector2.Angle(offset, to);
		// Vector2.Angle is unsigned (0 to 180), so the sign comes from whether the target is
		// above. A target straight below, at offset (0, -3), gives 90 * -1 = -90.
		int factor = (tempTrans.position.y > mArmyMan.transform.position.y) ? 1 : -1;
		
		GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Effect");
		tempSkillAnim.transform.parent = mArmyMan.transform;
		tempSkillAnim.transform.localPosition = Vector3.zero;
		tempSkillAnim.transform.localScale = Vector3.one;
		tempSkillAnim.GetComponent<Sk1008_Effect>().rotateChild.localEulerAngles = new Vector3(0, 0, angle * factor);
		
		yield return new WaitForSeconds(recycleAnimTime);
		
		tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
		tempSkillAnim.gameObject.SetActiveRecursively(false);
		tempSkillAnim = null;
	}
}
