/*
 * Declares Hero015_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero015_Ball : Ball
{
}
