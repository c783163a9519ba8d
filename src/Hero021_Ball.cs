/*
 * Declares Hero021_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero021_Ball : Ball
{
}
