/*
 * Holds a background Transform for other components to reach.
 */
using UnityEngine;

public class ButtonItem : MonoBehaviour
{
	
	public Transform background;
}
