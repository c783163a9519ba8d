/*
 * Declares an ArmyMan subclass that adds no members, keeping base behaviour.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_09")]
public class Soldiers_09 : ArmyMan
{
}
