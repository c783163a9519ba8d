/*
 * Declares Hero024_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero024_Ball : Ball
{
}
