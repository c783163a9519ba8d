/*
 * Picks the Chinese or English title sprite once at Start, according to whether the system
 * language value is 0, and resizes it to its pixel size.
 */
using UnityEngine;

public class TitleImageControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		UISprite sprite = gameObject.GetComponent<UISprite>();
		if(sprite == null)
		{
			return;
		}
		if ((int)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0)
        {
			sprite.spriteName = "title_chinese";
		}
		else
		{
			sprite.spriteName = "title_english";
		}
		
		sprite.MakePixelPerfect();
	}
}
