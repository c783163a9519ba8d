/*
 * Holds the child transform that Sk1021 rotates around Y toward the target.
 */
using UnityEngine;

public class Sk1021_Effect : MonoBehaviour
{
	public Transform rotateChild;
}
