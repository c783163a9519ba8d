/*
 * Adds nothing to Skill; its class name alone selects config through MType.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1018")]
public class Sk1018 : Skill
{
}
