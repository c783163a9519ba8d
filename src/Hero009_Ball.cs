/*
 * Declares Hero009_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero009_Ball : Ball
{
}
