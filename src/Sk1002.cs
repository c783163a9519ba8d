/*
 * Declares Skill subclass Sk1002, listed in the component menu, adding no behaviour.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1002")]
public class Sk1002 : Skill 
{
	public Sk1002(){}

}
