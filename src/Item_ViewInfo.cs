/*
 * Holds one item's background, icon, count and level widgets.
 */
using UnityEngine;
using LitJson;

public class Item_ViewInfo : MonoBehaviour
{
    public UISprite background;
    public UISprite icon;
    public UILabel labe_Num;
    public UILabel labe_Level;
}
