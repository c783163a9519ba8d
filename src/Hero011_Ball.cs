/*
 * Declares Hero011_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero011_Ball : Ball
{
}
