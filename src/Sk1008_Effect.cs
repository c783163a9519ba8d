/*
 * Holds the child transform that Sk1008 rotates in Z toward the target.
 */
using UnityEngine;

public class Sk1008_Effect : MonoBehaviour
{
	public Transform rotateChild;
}
