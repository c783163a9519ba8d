/*
 * Holds an icon sprite, name and cost labels, and a gems object.
 */
using UnityEngine;

public class ButtonItemEx : MonoBehaviour
{

    public UISprite icon;

    public UILabel label_Name;
    public UILabel label_Cost;
    public GameObject icon_Gems;
}
