/*
 * Shows one hero slot, in the choose list or in the food row, and turns taps into selection
 * changes on the owning ChooseHero. SetItemInfo fills the frame, level label and portrait from the
 * hero record, or gives a locked look for the id "Locked". OnClick opens the chooser for an object
 * named FoodItem; otherwise it toggles this hero in the working list.
 */
using UnityEngine;

public class ChooseHeroItemScript : MonoBehaviour 
{
    public ChooseHero mParentFormScript;
    
	public UISprite sprite_Bg;
    public GameObject sprite_BgLight;
    public UISprite sprite_Photo;
	public UILabel label_Level;

    public string mHeroUID = string.Empty;
    private bool selected = false;
	
	public void SetItemInfo(string heroUID)
    {	
        mHeroUID = heroUID;
        sprite_BgLight.active = false;

		if(heroUID == "Locked")
		{
			label_Level.gameObject.active = false;
			
			sprite_Photo.spriteName = "locked";
			sprite_Photo.MakePixelPerfect();
			
			sprite_Bg.spriteName = "hero_frame_1";
			
			return;
		}
		
        PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();
        if (!playerInfo.heroInfoMap.ContainsKey(heroUID))
        {
            // An unknown id returns after hiding only the highlight, so the previous frame, label
            // and photo stay.
            return;
        }
        HeroInfoForUI heroInfo = playerInfo.heroInfoMap[heroUID];
		
		// The frame follows star level, so starLevel 3 gives "hero_frame_3".
		sprite_Bg.spriteName = "hero_frame_" +  heroInfo.starLevel.ToString();
		
		label_Level.text = "Lv:" + heroInfo.curLevel.ToString();
		label_Level.gameObject.active = true;
		
		sprite_Photo.spriteName = heroInfo.name;
        sprite_Photo.MakePixelPerfect();
	}
	
	void OnClick()
    {     	
		if(this.gameObject.name == "FoodItem")
        {
            mParentFormScript.Open(mParentFormScript.mParentFormScript);
        }
		else if (selected == true && mParentFormScript.removeFromTempList(this.mHeroUID))
		{
			selected = false;
			sprite_BgLight.active = false;
		}
		else if (mParentFormScript.addToTempList(this.mHeroUID))
		{
			selected = true;
			sprite_BgLight.active = true;
		}
	}
    
	public void setSelected(bool value)
	{
		selected = value;
		sprite_BgLight.active = value;
	}
}
