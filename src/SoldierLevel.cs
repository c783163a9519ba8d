/*
 * Holds one UILabel for other components to set.
 */
using UnityEngine;

public class SoldierLevel : MonoBehaviour
{
	public UILabel label;
}
