/*
 * Holds the widgets of one soldier item cell; Lock greys and UnLock whitens its labels, icon, info
 * background and elixir icon, keeping the same background sprite in both states.
 */
using UnityEngine;

public class Item_Soldiers : MonoBehaviour {
	public UILabel label_Num;
	public UILabel label_Price;
	public UILabel label_Level;
	public UISprite icon;
	public UISprite background;
	
	public GameObject button_Info;
	public UISprite button_Info_BG;
	public UISprite elixirIcon;
	
	public void Lock() {
		background.spriteName = "jundui04";
		
		label_Num.color =
			label_Price.color =
			label_Level.color =
			icon.color =
			button_Info_BG.color = 
			elixirIcon.color =
			Color.gray;
	}
	
	public void UnLock() {
		background.spriteName = "jundui04";
		
		label_Num.color =
			label_Price.color =
			label_Level.color =
			icon.color =
			button_Info_BG.color = 
			elixirIcon.color =
			Color.white;
	}
}
