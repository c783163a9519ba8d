/*
 * Melee hero listed in the component menu, inheriting everything from MeleeHero.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Human/Hero/Melee Hero/Hero012")]
public class Hero012 : MeleeHero
{
}
