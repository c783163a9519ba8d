/*
 * A fixed defence building that, after waiting shootWaitTime, launches a Shells_07 projectile at
 * its target and then restarts its cooldown. The shell is taken from Map.HideObjPools when one is
 * pooled and from ObjectPools otherwise.
 */
using UnityEngine;
using System.Collections;

public class Defense_07_Old : Fixed_DefenseBuilding
{
    //临时的碰撞物
    GameObject tempShells_07;
    
    protected override IEnumerator Shoot()
    {
        yield return new WaitForSeconds (shootWaitTime);
        if (target != null)
        {
            //创建一个可以飞行的碰撞物
            if (Map.HideObjPools.TryGetValue("Shells_07", out tempList) && tempList.Count > 0)
            {
                tempShells_07 = tempList[0];
                tempList.RemoveAt(0);
                tempShells_07.SetActiveRecursively(true);
            }
            else
            {
                tempShells_07 = ObjectPools.self.GetNeedObject("Shells_07");
            }
            
            // The shell starts one unit above the building.
            tempShells_07.transform.position = new Vector3(mTransform.position.x, mTransform.position.y + 1, mTransform.position.z);
            Shells_07 shells_07 = tempShells_07.GetComponent<Shells_07>();
            shells_07.From = tempShells_07.transform.position;
            // Every target, ground or air, is aimed at through HumanModelTrans.
            shells_07.To = target.HumanModelTrans.position;
            shells_07.ToTarget = target.HumanModelTrans;
            shells_07.AttackSpeed = AttackSpeed;
            shells_07.Damage = Damage;
            shells_07.EnemyIsHuman = true;
            shells_07.SelfIsHuman = false;
            shells_07.Self_Building = this;
            shells_07.TargetArmyMan = target;
            // All shell fields are set before Init(0.1f), and IsFly is set last.
            shells_07.Init(0.1f);
            shells_07.IsFly = true;	
        }
        // The cooldown restarts even when there was no target to shoot.
        isWait = true;
        curTime_Wait = 0;
        Defense();
    }
}
