using UnityEngine;

/// <summary>
/// Close range
/// 近战士兵
/// </summary>
[AddComponentMenu("WJ_Script/Human/ArmyMan/Soliders_01")]
public class Soldiers_01 : ArmyMan {

}
