/*
 * Scales and raises a hero-book item by its horizontal distance from a point 300 units to the
 * right of the parent panel's clip x. Items near that point look larger and higher and get a light
 * that fades with distance. The stored book ID is what HeroBookScript reads when the item is
 * centered.
 */
using UnityEngine;

public class HeroBookItemScript : MonoBehaviour
{
    public string mHeroBookID;
    public UISprite mHeroBookImage;
    private UIPanel panel;
    public Dynamiclight lightScript;

    void Start()
    {
        if (panel == null)
        {
            panel = NGUITools.FindInParents<UIPanel>(this.gameObject);
        }
    }

    void Update()
    {
        if (panel == null)
        {
            return;
        }

        // Worked values: dis 0 gives size 1 and y 60. dis 150 gives size about 0.80, y 30 and
        // light 0.505. dis 300 or more gives size 0.6, y 0 and the light off. Under 10 units the
        // light's on or off state is left unchanged.
        float center = panel.clipRange.x + 300f;
        float dis = Mathf.Abs(center - this.transform.localPosition.x);
        float yOffset = 0f;
        float size = 0f;
        if (dis >= 300f)
        {
            size = 0.6f;
            yOffset = 0f;
            lightScript.gameObject.SetActiveRecursively(false);
        }
        else if (dis < 10f)
        {
            size = -0.00133f * dis + 1;
            yOffset = -0.2f * dis + 60;
        }
        else
        {
            size = -0.00133f * dis + 1;
            yOffset = -0.2f * dis + 60;
            lightScript.gameObject.SetActiveRecursively(true);
            lightScript.SetLight(- 0.0033f * dis +1);

        }
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, yOffset, this.transform.localPosition.z);
        this.transform.localScale = new Vector3(size, size, 1);
    }

    public void SetItemInfo(string heroBookID)
    {
        mHeroBookID = heroBookID;
    }


}
