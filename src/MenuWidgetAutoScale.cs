/*
 * On screens wider than 3:2, moves the builder button left and the shield button right by a sixth
 * of the extra width, measured against a 960x640 layout.
 */
using UnityEngine;

public class MenuWidgetAutoScale : MonoBehaviour {

    private const float DEFAULTSCREENRATE = 1.5f; //默认的屏幕比例

    public Transform button_Builder;
    public Transform button_Shield;
	// Use this for initialization
	void Start () 
    {
        float screenScale = Screen.width * 1.0f / Screen.height;
        if(screenScale > DEFAULTSCREENRATE)
        {
            float offsetX = 0;
            float tempWidth = 640 * screenScale;
            // E.g. at 16:9, tempWidth is 640*1.778≈1137.8, so offsetX≈(1137.8-960)/6≈29.6 units
            // each way.
            offsetX = (tempWidth - 960) / 6;

            button_Builder.localPosition = new Vector3(button_Builder.localPosition.x - offsetX, button_Builder.localPosition.y, button_Builder.localPosition.z);
            button_Shield.localPosition = new Vector3(button_Shield.localPosition.x + offsetX, button_Shield.localPosition.y, button_Shield.localPosition.z);
        }
    }
}
