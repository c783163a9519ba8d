/*
 * Ball subclass that adds nothing, so it behaves exactly as Ball.
 */
using UnityEngine;

public class Sk1019_Effect : Ball
{
}
