/*
 * A rotating defence building that fires a pooled Shells_10 projectile from tempFrom at its
 * target. Shoot waits shootWaitTime, fires only if the target is the same one recorded at the
 * previous Shoot, then records the target and restarts the cooldown through Defense.
 */
using UnityEngine;
using System.Collections;

public class Defense_10_Old : Rotate_DefenseBuilding
{
    //临时的碰撞物
    GameObject tempShells_10;
    
    ArmyMan tempPreTarget;
    protected override IEnumerator Shoot()
    {
        yield return new WaitForSeconds(shootWaitTime);
        // tempPreTarget is updated only after this check, so the first Shoot after any change of
        // target fires nothing.
        if (target != null && tempPreTarget == target)
        {
            //创建一个可以飞行的碰撞物
            if (Map.HideObjPools.TryGetValue("Shells_10", out tempList) && tempList.Count > 0)
            {
                // A pooled shell is removed from the list and reactivated; otherwise ObjectPools
                // supplies a new one.
                tempShells_10 = tempList[0];
                tempList.RemoveAt(0);
                tempShells_10.SetActiveRecursively(true);
            }
            else
            {
                tempShells_10 = ObjectPools.self.GetNeedObject("Shells_10");
            }
            tempShells_10.transform.position = tempFrom;
            Shells_10 shells_10 = tempShells_10.GetComponent<Shells_10>();
            shells_10.M_Building = this;
            shells_10.From = tempFrom;
            shells_10.ToTarget = target.transform;
            // The aim point is 0.3 units above the target's root, while TempPos keeps the root
            // position itself.
            shells_10.To = new Vector3(target.transform.position.x, target.transform.position.y+0.3f, target.transform.position.z);
            shells_10.TargetArmyMan = target;
            shells_10.TempPos = target.transform.position;
            // Init is called after all fields are set, and IsFly comes last.
            shells_10.Init();

            shells_10.IsFly = true;
        }
        
        tempPreTarget = target;
        isWait = true;
        curTime_Wait = 0;
        Defense();
    }

}
