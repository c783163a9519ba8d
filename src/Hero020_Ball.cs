/*
 * Declares Hero020_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero020_Ball : Ball
{
}
