/*
 * Adds nothing to Skill; its class name alone selects config through MType.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1009")]
public class Sk1009 : Skill
{
}
