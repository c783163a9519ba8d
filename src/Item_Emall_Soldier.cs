using UnityEngine;

/// <summary>
/// One soldier slot in a list row.
/// </summary>
public class Item_Emall_Soldier : MonoBehaviour {
	public UISprite background;
	public UISprite icon;
	public UILabel label_Level;
	public UILabel label_Count;
	
	// Checkout the background is black or purple
	public void Checkout (bool isHero) {
		background.spriteName = (isHero) ? "item_BG_purple" : "item_BG_black";
	}
}
