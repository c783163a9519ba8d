/*
 * Declares Skill subclass Sk1004, listed in the component menu, adding no behaviour.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1004")]
public class Sk1004 : Skill 
{
	public Sk1004(){}

}
