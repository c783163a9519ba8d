/*
 * Holds the parts of a shield card and switches between its faces. ShowBehind hides the front
 * background, light, forward group and image, and shows the back sprite and labels. HideBehind
 * reverses this. OnEnable resets the rotation and shows the front, and Limit turns the card grey.
 */
using UnityEngine;

public class Shield_Item : MonoBehaviour
{
    public UISlicedSprite background;
    public UISprite light_bg;
    public UISlicedSprite behind;
    public GameObject button_Behind;
    public GameObject button_Info;
    public GameObject forward;
    public ButtonItem mButtonItem;
    public Price_Icon mPrice_Icon;
    public Image_Icon mImage_Icon;
    public UIButtonTween tween;
    public UILabel label_Name;
    public UILabel label_BehindName;
    public UILabel label_Price;
    public UILabel label_Description;

    //购买该建筑需要的价格
    public int Price { get; set; }

    //购买该建筑以后需要增加的界面时间
    public string ShieldTime { get; set; }

    private int originBackgroundDepth;
    void Awake()
    {
        // Captured once in Awake, so both faces work from the original depth rather than from one
        // that ShowBehind has already raised.
        originBackgroundDepth = background.depth;
    }
    void OnEnable()
    {
        // Rotation returns to zero so that a card left rotated shows again unrotated, matching the
        // front face that HideBehind restores.
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        HideBehind();
    }

    public void ShowBehind()
    {
        // E.g. a background depth of 10 puts the back at 16, so it draws above widgets of lower
        // depth.
        behind.depth = originBackgroundDepth + 6;
        background.gameObject.active = false;
        light_bg.gameObject.active = false;
        behind.gameObject.active = true;
        label_BehindName.gameObject.active = true;
        label_Description.gameObject.active = true;
        forward.SetActiveRecursively(false);
        mImage_Icon.gameObject.SetActiveRecursively(false);
    }

    public void HideBehind()
    {
        behind.depth = originBackgroundDepth;
        background.gameObject.active = true;
        light_bg.gameObject.active = true;
        behind.gameObject.active = false;
        label_BehindName.gameObject.active = false;
        label_Description.gameObject.active = false;
        forward.SetActiveRecursively(true);
        mImage_Icon.gameObject.SetActiveRecursively(true);
    }

    //设置不能激活的灰色样子
    public void Limit()
    {
        // Limit has no reverse here; the colours stay grey until other code sets them.
        background.color = Color.gray;
        light_bg.color = Color.gray;
        mPrice_Icon.icon.color = Color.gray;
        mImage_Icon.icon.color = Color.gray;

        label_Name.color = Color.gray;
        label_BehindName.color = Color.gray;
        label_Price.color = Color.gray;
        label_Description.color = Color.gray;

        // The button's background is tinted through the UISprite found on that object.
        mButtonItem.background.GetComponent<UISprite>().color = Color.gray;
    }
}
