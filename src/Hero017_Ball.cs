/*
 * Declares Hero017_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero017_Ball : Ball
{
}
