/*
 * Declares Hero023_Ball, a subclass of Ball that adds no members of its own.
 */
using UnityEngine;

public class Hero023_Ball : Ball
{
}
