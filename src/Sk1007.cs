/*
 * Declares Skill subclass Sk1007, listed in the component menu, adding no behaviour.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1007")]
public class Sk1007 : Skill 
{
	public Sk1007(){}

}
