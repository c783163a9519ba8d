/*
 * One skill slot: shows the skill icon or a placeholder, and a click opens the shared detail
 * panel.
 */
using UnityEngine;

public class SkillItemScript : MonoBehaviour {

	public UISlicedSprite sprite_Bg;
    public UISprite sprite_Photo;
    public string mSkillID = string.Empty;
    public SkillDetail skillDetailForm;
    public void SetItemInfo(string skillID)
    {
        mSkillID = skillID;
        // An empty slot gets the unknown sprite, resized to its native size.
        if (string.IsNullOrEmpty(skillID))
        {
            sprite_Photo.spriteName = "equip_unknow";
            sprite_Photo.MakePixelPerfect();
        }
        else
        {
            sprite_Photo.spriteName = skillID;
        }
    }
    void OnClick()
    {
        // Empty slots and a missing panel ignore clicks. Otherwise the panel is filled before it
        // is activated.
        if (string.IsNullOrEmpty(mSkillID))
            return;
        if (skillDetailForm == null)
            return;
        skillDetailForm.ShowSkillInfo(mSkillID);
        skillDetailForm.gameObject.SetActiveRecursively(true);
    }
}
