/*
 * Declares Skill subclass Sk1001, listed in the component menu, adding no behaviour.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Skill/Sk1001")]
public class Sk1001 : Skill 
{
	public Sk1001(){}

}
