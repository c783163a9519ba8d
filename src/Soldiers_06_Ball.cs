/*
 * Flies, hits and pools exactly like MagicArrow, but under its own type name.
 */
using UnityEngine;

public class Soldiers_06_Ball : MagicArrow
{

}
