/*
 * Works like Sk1008, with three differences: the effect sits at local (0, 0.5, -10) on the caster,
 * the child turns around Y instead of Z, and the sign of the angle is inverted. The computed angle
 * is also logged.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("WJ_Script/Skill/Sk1021")]
public class Sk1021 : Skill
{
	protected override IEnumerator PlaySkillAnim (bool isHuman, ArmyMan targetHuman, ArmyMan attackSelfEnemy, Building targetBuilding)
	{
		Transform tempTrans = (isHuman) ? targetHuman.transform : targetBuilding.transform;
		Vector2 offset = new Vector2(tempTrans.position.x - mArmyMan.transform.position.x, tempTrans.position.y - mArmyMan.transform.position.y);
		Vector2 to = Vector2.right;
		int angle = (int)Vector2.Angle(offset, to);
		// A target above gives a negative rotation: offset (1, 1) yields angle 45 and a Y rotation
		// of -45. A target below, at offset (1, -1), yields +45.
		int factor = (tempTrans.position.y > mArmyMan.transform.position.y) ? -1 : 1;
		
		Debug.Log("angle : " + angle + " | factor * angle : " + factor * angle);
		GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Effect");
		tempSkillAnim.transform.parent = mArmyMan.transform;
		tempSkillAnim.transform.localPosition = new Vector3(0, 0.5f, -10);
		tempSkillAnim.transform.localScale = Vector3.one;
		tempSkillAnim.GetComponent<Sk1021_Effect>().rotateChild.localEulerAngles = new Vector3(0, factor * angle, 0);
		
		yield return new WaitForSeconds(recycleAnimTime);
		
		tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
		tempSkillAnim.gameObject.SetActiveRecursively(false);
		tempSkillAnim = null;
	}
}
