/*
 * Drives one cell in the hero equipment grid and runs the equip, unequip and sell actions for that
 * cell. SetItemInfo turns an ID into a display: the reserved value "Locked", an empty slot, or a
 * real item read from PlayerInfoForUI's equipmentInfoMap. The action methods pass mEquipmentID to
 * PlayerInfoForUI. When that succeeds, they update this cell's fight sign and ask FormHero, found
 * by tag in Awake, to redraw its list or hero view. mEquipmentID must therefore be set by
 * SetItemInfo before any action is called.
 */
using System;
using UnityEngine;

/// <summary>
/// 装备Item
/// </summary>
public class EquipmentItemScript : MonoBehaviour 
{
    //主设定界面脚本
    public FormHero         form_hero;

    //背景，用来根据装备的星级来改变背景
    public UISlicedSprite   sprite_Bg;
    /// <summary>
    /// Both setup methods hide this highlight; nothing in this class switches it back on.
    /// </summary>
    public GameObject       sprite_BgLight;
    public UISprite         sprite_Photo;
    public UISprite         sprite_Locked;

    public UILabel          label_Level;
    public UILabel          label_FightSign;
    

    /// <summary>
    /// This holds a key into equipmentInfoMap, or "Locked" or empty for cells that hold no item.
    /// </summary>
    public string           mEquipmentID = string.Empty;

    void Awake()
    {
        // If no object is tagged "formHero", form_hero keeps whatever was assigned in the
        // Inspector.
        GameObject obj = GameObject.FindWithTag("formHero");

        if (obj != null)
        {
            form_hero = obj.GetComponent<FormHero>();
        }
    }

    /// <summary>
    /// 根据模板ID返回装备信息
    /// </summary>
    /// <param name='equipmentID'>
    /// Equipment I.
    /// </param>
    private EquipmentInfoForUI GetEquipmentInfo(string equipmentID) 
    {
        PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();
       
        // An unknown ID returns null instead of letting the indexer throw KeyNotFoundException.
        if (!playerInfo.equipmentInfoMap.ContainsKey(equipmentID)) 
        {
            return null;
        }
        
        return playerInfo.equipmentInfoMap[equipmentID];
    }

    /// <summary>
    /// 设置装备Item的显示信息
    /// </summary>
    /// <param name='equipmentID'>
    /// Equipment I.
    /// </param>
    public void SetItemInfo(string equipmentID) 
    {
        // The component is switched back on every time because the empty-slot branch switches it
        // off.
        enabled = true;

        mEquipmentID = equipmentID;
        
        sprite_BgLight.active = false;
       
        // "Locked" is checked before the empty check. It shows the lock icon on the base frame and
        // leaves the component enabled.
        if (equipmentID == "Locked") 
        {
            label_Level.gameObject.active = false;
            label_FightSign.gameObject.active = false;
			sprite_Photo.gameObject.active = false;

            sprite_Bg.spriteName = "equipment_frame_1";

            sprite_Locked.gameObject.active = true;

            return;
        }
        
        sprite_Locked.gameObject.active = false;
        
        // An empty slot hides the same elements as a locked cell but also disables this component.
        if (string.IsNullOrEmpty(equipmentID))
        {
            label_Level.gameObject.active = false;
            label_FightSign.gameObject.active = false;
			sprite_Photo.gameObject.active = false;

            sprite_Bg.spriteName = "equipment_frame_1";
            
            enabled = false;
            return;
        }
		
		label_Level.gameObject.active = true;
		sprite_Photo.gameObject.active = true;

        // For an unknown ID, the method returns after activating the label and photo, so they keep
        // their previous text and sprite.
        EquipmentInfoForUI equipmentInfo = GetEquipmentInfo(equipmentID);

        if (equipmentInfo == null)
        {
            return;
        }

        label_Level.text = "Lv." + equipmentInfo.level; 
		label_Level.gameObject.active = true; 
        
        sprite_Photo.spriteName = equipmentInfo.photo;
		sprite_Photo.gameObject.active = true; 
            
        sprite_Bg.spriteName = "equipment_frame_" + equipmentInfo.starLevel;
        
        // The fight sign is shown only when the item has an owner.
        if (string.IsNullOrEmpty(equipmentInfo.masterUID) )
        {
            label_FightSign.gameObject.active = false;
        }
        else {
            label_FightSign.gameObject.active = true;
        }
    }

    /// <summary>
    /// 设置装备Item的显示信息
    /// </summary>
    /// <param name='equipmentInfo'>
    /// Equipment info.
    /// </param>
    public void SetItemInfoFromLocal(EquipmentInfoForUI equipmentInfo)
    {
        // This fills the visuals straight from the given info without a map lookup, leaves
        // mEquipmentID and enabled unchanged, and always hides the fight sign.
        sprite_BgLight.active = false;
        
        label_FightSign.gameObject.active = false;
        
        sprite_Locked.gameObject.active = false;
        
        label_Level.text = "Lv." + equipmentInfo.level; 
        
        label_Level.gameObject.active = true; 
        
        sprite_Photo.spriteName = equipmentInfo.photo;
            
        sprite_Photo.gameObject.active = true; 

        sprite_Bg.spriteName = "equipment_frame_" + equipmentInfo.starLevel;
    }

    /// <summary>
    /// 装备物品
    /// </summary>
    /// <returns>
    /// The on equipment.
    /// </returns>
    /// <param name='heroID'>
    /// Hero I.
    /// </param>
    public bool PutOnEquipment(string heroID) 
    {
        // 如果成功装备上物品，通知FormHero显示
        if (PlayerInfoForUI.GetSingleton().PutOnEquipment(heroID, mEquipmentID))
        {
            label_FightSign.gameObject.active = true;

            // The hero view is redrawn only when the hero who received the item is the one on
            // screen.
            if (FormHero.curShowHeroUID == heroID)
            {
                form_hero.ShowHeroInfo(heroID, true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// 脱下装备
    /// </summary>
    /// <returns>
    /// The off equipment.
    /// </returns>
    public bool GetOffEquipment()
    {
        EquipmentInfoForUI equipmentInfo;

        // The record is read before removal so the owner's ID is still known.
        if (!PlayerInfoForUI.GetSingleton().equipmentInfoMap.TryGetValue(mEquipmentID,out equipmentInfo))
        {
            return false;
        }

        string heroID = equipmentInfo.masterUID;

        // 如果成功脱下装备，通知FormHero显示
        if (PlayerInfoForUI.GetSingleton().GetOffEquipment(heroID, mEquipmentID))
        {
            // Unequipping refreshes the equipment list, which putting an item on does not do.
            form_hero.UpdateEquipmentList();

            label_FightSign.gameObject.active = false;

            if (FormHero.curShowHeroUID == heroID)
            {
                form_hero.ShowHeroInfo(heroID, true);
            }
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// 变卖装备
    /// </summary>
    /// <returns>
    /// The equipment.
    /// </returns>
    public bool SaleEquipment() 
    {
        PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();
        EquipmentInfoForUI equipmentInfo = playerInfo.GetEquipmentInfo(mEquipmentID);

        if (equipmentInfo == null)
            return false;

        // The owner is captured before the sale, because after it the item's record may no longer
        // be available.
        string heroID = equipmentInfo.masterUID;
        
        if(!playerInfo.SaleEquipment(mEquipmentID))
            return false;

        form_hero.UpdateEquipmentList();

        // The hero view is redrawn only if the sold item belonged to the hero on screen; an
        // unowned item skips this.
        if (!string.IsNullOrEmpty(heroID) && heroID.Equals(FormHero.curShowHeroUID))
        {
            form_hero.ShowHeroInfo(FormHero.curShowHeroUID, true);
        }

        return true;
    }
}
