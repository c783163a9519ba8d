/*
 * Holds four inspector-assigned transforms, one per side, with no behaviour of its own.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public Transform left;
	public Transform right;
	public Transform top;
	public Transform bottom;
}
