/*
 * Declares Hero013_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero013_Ball : Ball
{
}
