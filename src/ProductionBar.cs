/*
 * Exposes the icon sprite of a production bar as a public field.
 */
using UnityEngine;

public class ProductionBar : MonoBehaviour {
	public UISprite icon;
}
