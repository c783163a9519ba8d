/*
 * One level button on the battle map. It swaps its background between the "open" and "close"
 * sprites, shows a 0–3 star rating, and picks its display name by system language each time it is
 * enabled.
 */
using UnityEngine;

public class BattleButton : MonoBehaviour {
	
	public UISprite background;
	public GameObject starParent;
	public UILabel label_Name;
	public UISprite[] starArray;
	
	[HideInInspector]
	public string englishName;
	[HideInInspector]
	public string chineseName;
	
	void OnEnable ()
	{
		label_Name.text = (Language)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? chineseName : englishName;
	}
	
	public void UnLock ()
	{
		background.spriteName = "open";
		background.MakePixelPerfect();
	}
	
	public void Lock ()
	{
		background.spriteName = "close";
		background.MakePixelPerfect();
	}
	
	public void ShowStar (int num)
	{
		// E.g. num 2 with three stars sets the first two to "star_02" and the third to "star_01";
		// values above 3 count as 3.
		num = Mathf.Clamp(num, 0, 3);
		
		for(int i = 0; i != num; i++){
			starArray[i].spriteName = "star_02";
		}
		
		for(int i = num; i != starArray.Length; i++){
			starArray[i].spriteName = "star_01";
		}
		
		
		starParent.SetActiveRecursively(true);
	}
	
	public void HideStar ()
	{
		starParent.SetActiveRecursively(false);
	}
	
}
