/*
 * Declares Skill subclass Sk1006, listed in the component menu, adding no behaviour.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1006")]
public class Sk1006 : Skill 
{
	public Sk1006(){}

}
