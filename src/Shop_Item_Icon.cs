using UnityEngine;

//Price挂载在 Shop_Item 下的 Sign 上
public class Price_Icon : MonoBehaviour
{
    /// <summary>
    /// Shop_Item and Shield_Item set this sprite's colour directly when graying.
    /// </summary>
    public UISprite icon;
}

//Image挂载在 Shop_Item 下的 Sprit 上
public class Image_Icon : MonoBehaviour
{
    /// <summary>
    /// Shop_Item and Shield_Item set this sprite's colour directly when graying.
    /// </summary>
    public UISprite icon;
}
