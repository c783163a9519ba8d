/*
 * Holds one tk2dSprite for other components to reach.
 */
using UnityEngine;

public class LawnItem : MonoBehaviour
{
	public tk2dSprite sprite;
}
