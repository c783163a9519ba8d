/*
 * Pairs an icon sprite with a BuffBase reference hidden from the inspector; it has no logic of its
 * own.
 */
using UnityEngine;

public class BuffIcon : MonoBehaviour {

	public UISprite icon;

	[HideInInspector]
	public BuffBase mBuff;
}
