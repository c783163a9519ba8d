/*
 * Declares Skill subclass Sk1003, listed in the component menu, adding no behaviour.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1003")]
public class Sk1003 : Skill 
{
	public Sk1003(){}

}
