/*
 * Building damage uses DamageFactor when targetBuildingList is the map's resource list and the
 * building isn't targetWall; otherwise factor 1.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_03")]
public class Soldiers_03 : ArmyMan {
    private float tempDamageFactor;
    protected override bool AttackTargetBuilding(Building building) {
        tempDamageFactor = building != targetWall && targetBuildingList == Map.ResourceBuildingList ? DamageFactor : 1;
        return building.EnemyAttacks((int)(Damage * tempDamageFactor * AttackSpeed * GetAttackFactor()));
    }
}
