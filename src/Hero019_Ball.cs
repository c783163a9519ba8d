/*
 * Declares Hero019_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero019_Ball : Ball
{
}
