/*
 * Declares Hero010_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero010_Ball : Ball
{
}
