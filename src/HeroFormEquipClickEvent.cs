/*
 * Handles a click on an equipment slot in the hero form. A "Locked" slot shows a notice chosen by
 * CanExtendEquipmentSlot: a value of 0 or more offers the extension with OK bound to
 * ExtendEquipmentSlot, and -1 and -2 show their own messages. An owned item opens the equipment
 * detail form and moves the highlight from the previously selected item to this one.
 */
using UnityEngine;

public class HeroFormEquipClickEvent : MonoBehaviour
{
    public EquipmentItemScript targetScript;

    void OnClick()
    {
        if (targetScript == null)
        {
            return;
        }

        string tEquipmentUID = targetScript.mEquipmentID;

        if (tEquipmentUID == "Locked")
        {
            string title = LanguageSetting.GetLanguageText(TextID.UI10523);
            string message = string.Empty;

            // A value of 0 or more is formatted into the offer text together with ExtendCount.
            int canExtend = PlayerInfoForUI.GetSingleton().CanExtendEquipmentSlot();
            if (canExtend >= 0)
            {
                message = LanguageSetting.GetLanguageText(TextID.UI10524, canExtend, PlayerInfoForUI.GetSingleton().ExtendCount);
                CommonNotice.self.onBtnOKClick = ExtendEquipmentSlot;
            }
            else if (canExtend == -1)
            {
                message = LanguageSetting.GetLanguageText(TextID.UI10522);
            }
            else if (canExtend == -2)
            {
                message = LanguageSetting.GetLanguageText(TextID.UI10210);
            }
            CommonNotice.ShowNotice(message, title);
            return;
        }

        if (string.IsNullOrEmpty(tEquipmentUID))
        {
            return;
        }

        if (targetScript.form_hero == null)
        {
            return;
        }

        EquipmentInfoForUI tmpEquipment = PlayerInfoForUI.GetSingleton().GetEquipmentInfo(tEquipmentUID);
        if (tmpEquipment == null)
        {
            return;
        }

        // The detail form also keeps the slot script, so it can refer back to the clicked item.
        targetScript.form_hero.subEquipmentDetailForm.ShowEquipmentDetail(tmpEquipment);
        targetScript.form_hero.subEquipmentDetailForm.mItemScript = targetScript;

        // Turns off the previous highlight, so only one equipment item is lit at a time.
        if (targetScript.form_hero.selectedEquipmentItem != null)
        {
            targetScript.form_hero.selectedEquipmentItem.sprite_BgLight.active = false;
        }

        targetScript.sprite_BgLight.active = true;
        targetScript.form_hero.selectedEquipmentItem = targetScript;
    }

    public void ExtendEquipmentSlot()
    {
        PlayerInfoForUI.GetSingleton().ExtendEquipmentSlot();
    }
    /// <summary>
    /// Gives outside callers the same behaviour as the OnClick message.
    /// </summary>
    public void OnClickForGuide()
    {
        this.OnClick();
    }
}
