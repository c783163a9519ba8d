/*
 * Declares Hero022_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero022_Ball : Ball
{
}
