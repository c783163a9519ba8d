/*
 * One picker entry whose label text doubles as the skill name.
 */
using UnityEngine;

public class Item_SkillTest : MonoBehaviour 
{
	public UICheckbox mCheck;
	public UILabel label;
}
