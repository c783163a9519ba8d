/*
 * Remote hero listed in the component menu, inheriting everything from RemoteHero.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Human/Hero/Remote Hero/Hero013")]
public class Hero013 : RemoteHero
{
}
