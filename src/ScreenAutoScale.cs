/*
 * Sets the UIRoot's manualHeight at Awake so a 960x640 design fits the screen: narrower screens
 * get a taller virtual height that keeps 960 units across, while wider ones keep 640.
 */
using UnityEngine;

public class ScreenAutoScale : MonoBehaviour {

    private const float DEFAULTSCREENRATE = 1.5f;   //默认屏幕比例

    private UIRoot mRoot;

    void Awake()
    {
        mRoot = gameObject.GetComponent<UIRoot>();
        if(mRoot == null)
        {
            Debug.LogError("Line 22 ---< ScreenAutoScale.cs >--- | mRoot == null!");
            return;
        }

        float screenScale = Screen.width * 1.0f / Screen.height;

        //根据屏幕适配比例, 修改manualHeight的值
        //定义一个 宽960 , 高640 , 比例为 1.5的值
        if (screenScale <= DEFAULTSCREENRATE)
        {
            // E.g. at 4:3 the ratio is 1.333, so the height becomes 960/1.333 = 720.
            mRoot.manualHeight = (int)(960f / screenScale);
        }
        else
        {
            mRoot.manualHeight = 640;
        }
    }
}
