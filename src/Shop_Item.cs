/*
 * Same front/back flip as Shield_Item, plus count and time labels. A Limit/CancelLimit pair
 * switches the card between grey and white: its sprites, both icons, all six labels and the button
 * background.
 */
using UnityEngine;

public class Shop_Item : MonoBehaviour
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
    public UILabel label_Count;
    public UILabel label_Time;
    public UILabel label_Description;

    //是否是开启限购建筑
    public bool IsLimitBuy { get; set; }

    private int originBackgroundDepth;
    void Awake()
    {
        // Captured before any flip, so ShowBehind and HideBehind both derive depth from the
        // original value.
        originBackgroundDepth = background.depth;
    }
    void OnEnable()
    {
        // Reset is also public, so callers can bring the card back to its unrotated front face
        // without disabling it.
        Reset();
    }

    public void ShowBehind()
    {
        background.gameObject.active = false;
        light_bg.gameObject.active = false;
        behind.gameObject.active = true;
        // The back goes to the original depth plus 6; e.g. 10 becomes 16, and HideBehind puts it
        // back to 10.
        behind.depth = originBackgroundDepth + 6;
        label_BehindName.gameObject.active = true;
        label_Description.gameObject.active = true;
        forward.SetActiveRecursively(false);
        mImage_Icon.gameObject.SetActiveRecursively(false);
    }

    public void HideBehind()
    {
        background.gameObject.active = true;
        light_bg.gameObject.active = true;
        behind.gameObject.active = false;
        behind.depth = originBackgroundDepth;
        label_BehindName.gameObject.active = false;
        label_Description.gameObject.active = false;
        forward.SetActiveRecursively(true);
        mImage_Icon.gameObject.SetActiveRecursively(true);
    }
    
    //工人建筑限购取消
    public void CancelLimit()
    {
        //本体背景恢复
        background.color = Color.white;
        light_bg.color = Color.white;

        //Icon颜色恢复
        mPrice_Icon.icon.color = Color.white;
        mImage_Icon.icon.color = Color.white;

        //字体颜色恢复
        label_Name.color = Color.white;
        label_BehindName.color = Color.white;
        label_Price.color = Color.white;
        // CancelLimit sets plain white rather than restoring earlier colours, so any tint applied
        // before Limit is lost.
        label_Count.color = Color.white;
        label_Time.color = Color.white;
        label_Description.color = Color.white;

        //恢复按钮的颜色
        mButtonItem.background.GetComponent<UISprite>().color = Color.white;
    }

    //工人建筑限购开启
    public void Limit()
    {
        //本体背景变灰
        background.color = Color.gray;
        light_bg.color = Color.gray;

        //Icon颜色变灰
        mPrice_Icon.icon.color = Color.gray;
        mImage_Icon.icon.color = Color.gray;

        //字体颜色变灰
        label_Name.color = Color.gray;
        label_BehindName.color = Color.gray;
        label_Price.color = Color.gray;
        // Limit also greys label_Count and label_Time, which Shield_Item does not have.
        label_Count.color = Color.gray;
        label_Time.color = Color.gray;
        label_Description.color = Color.gray;

        //按钮的颜色变灰
        mButtonItem.background.GetComponent<UISprite>().color = Color.gray;
    }

    public void Reset()
    {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        HideBehind();
    }
}
