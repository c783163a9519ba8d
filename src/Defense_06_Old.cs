/*
 * A rotating defence building that fires a pooled Shells_06 projectile from tempFrom at its
 * target's current position. Shoot waits shootWaitTime, restarts the cooldown and calls Defense,
 * and only then fires.
 */
using UnityEngine;
using System.Collections;

public class Defense_06_Old : Rotate_DefenseBuilding
{
    //临时的碰撞物
    GameObject tempShells_06;

    ArmyMan tempPreTarget;

    protected override IEnumerator Shoot()
    {
        yield return new WaitForSeconds (shootWaitTime);
        // The target is captured before Defense() so the shell is launched only if that call
        // leaves the same, still living target.
        tempPreTarget = target;
        isWait = true;
        curTime_Wait = 0;
        Defense ();
        if (target != null && tempPreTarget == target && target.IsDead == false) 
        {
            //创建一个可以飞行的碰撞物
            if (Map.HideObjPools.TryGetValue("Shells_06", out tempList) && tempList.Count > 0)
            {
                // A pooled shell is removed from the list and reactivated; otherwise ObjectPools
                // supplies a new one.
                tempShells_06 = tempList[0];
                tempList.RemoveAt(0);
                tempShells_06.SetActiveRecursively(true);
            }
            else
            {
                tempShells_06 = ObjectPools.self.GetNeedObject("Shells_06");
            }
            tempShells_06.transform.position = tempFrom;
            Shells_06 shells_06 = tempShells_06.GetComponent<Shells_06>();
            shells_06.From = tempFrom;
            shells_06.To = target.transform.position;
            shells_06.Damage = Damage;
            shells_06.AttackSpeed = AttackSpeed;
            // The target's grid cell and the damage range are passed on with the shell, along with
            // the target type.
            shells_06.Raw = target.Raw;
            shells_06.Column = target.Column;
            shells_06.M_TargetType = M_TargetType;
            shells_06.AttackRange = M_DamageRange;
            // IsFly is set only after every other field.
            shells_06.IsFly = true;
        }
    }
}
