/*
 * Holds the sprite that soldier cards set by name and tint.
 */
using UnityEngine;

public class Icon : MonoBehaviour {
		public UISprite icon;
}
