/*
 * A fixed defence building that stays hidden in battle mode until its first shot. Button_OK hides
 * the building's images when battle mode is active, and the first Shoot call shows them again
 * before it waits shootWaitTime. It then fires a Shells_08 projectile from fireTrans at the target
 * and restarts the cooldown.
 */
using UnityEngine;
using System.Collections;

public class Defense_08_Old : Fixed_DefenseBuilding
{
    //临时的碰撞物
    GameObject tempShells_08;
    public Transform fireTrans;

    bool isOnce = true;

    protected override IEnumerator Shoot()
    {
        // isOnce is never reset here, so the building is revealed only once per instance.
        if (isOnce)
        {
            isOnce = false;
            ShowOrHideBuilding(true);
        }
        yield return new WaitForSeconds (shootWaitTime);
        
        if (target != null)
        {
            
            // Shells_08 always comes from ObjectPools; Map.HideObjPools is not checked.
            tempShells_08 = ObjectPools.self.GetNeedObject("Shells_08");
            tempShells_08.transform.position = fireTrans.position;
            Shells_08 shells_08 = tempShells_08.GetComponent<Shells_08>();
            shells_08.M_Building = this;
            shells_08.From = fireTrans.position;
            // Air units are aimed at HumanModelTrans, and ground units at their root transform;
            // TempPos records that point's position at firing time.
            shells_08.ToTarget = (target.M_ArmyTpye == ArmyType.Air ? target.HumanModelTrans : target.transform);
            shells_08.TargetArmyMan = target;
            shells_08.TempPos = target.M_ArmyTpye == ArmyType.Air? target.HumanModelTrans.position : target.transform.position;
            shells_08.AttackRange = M_DamageRange;
            shells_08.EnemyIsHuman = true;
            shells_08.IsFly = true;	
        }
        
        isWait = true;
        curTime_Wait = 0;
        Defense();
    }

    public override bool Button_OK(bool isSaveData)
    {
        isSaveData = base.Button_OK(isSaveData);
        if (Map.IsBattleMode)
        {
            ShowOrHideBuilding(false);
        }
        return isSaveData;
    }

    void ShowOrHideBuilding(bool isShow)
    {
        // This copy writes to shadowImage and lawnImage without null checks, so both must be
        // assigned.
        shadowImage.gameObject.active = isShow;
        buildingImage.SetActiveRecursively(isShow);
        lawnImage.SetActiveRecursively (isShow);

    }
}
