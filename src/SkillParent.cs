/*
 * Singleton holder under which finished skill effects are reparented.
 */
using UnityEngine;

public class SkillParent : MonoBehaviour
{
	public static SkillParent self;
	
	void Awake ()
	{
		self = this;
	}
}
