/*
 * Building damage uses DamageFactor when targetBuildingList is the map's defense list and the
 * building isn't targetWall.
 */
using UnityEngine;
[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_04")]
public class Soldiers_04 : ArmyMan {
    private float tempDamageFactor;
    protected override bool AttackTargetBuilding(Building building) {
        tempDamageFactor = building != targetWall && targetBuildingList == Map.DefenseBuildingList ? DamageFactor : 1;
        return building.EnemyAttacks((int)(Damage * tempDamageFactor * AttackSpeed * GetAttackFactor()));
    }
}
