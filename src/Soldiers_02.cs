/*
 * Ranged soldier that keeps RemoteSoldiers behaviour unchanged, adding only a menu entry.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Human/ArmyMan/RemoteSoldiers/Soliders_02")]
public class Soldiers_02 : RemoteSoldiers {
    
}
