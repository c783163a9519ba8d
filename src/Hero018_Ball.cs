/*
 * Declares Hero018_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero018_Ball : Ball
{
}
