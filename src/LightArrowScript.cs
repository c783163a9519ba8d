/*
 * Blinks the UISprite on its own object by moving its alpha between 0 and 1 at factor per second
 * while the component is enabled. Begin enables it, and Stop resets the colour to opaque white and
 * disables it. Stop relies on Start having found the sprite first.
 */
using UnityEngine;

public class LightArrowScript : MonoBehaviour {

    public float factor = 1;
   
    private UISprite light_arrow;
    private int Dir = 1;
    private static float a = 1;

    void Start()
    {
        if (light_arrow == null)
        {
            light_arrow = this.gameObject.GetComponent<UISprite>();
        }
    }

    public void Begin()
    {
        this.enabled = true;
    }

    public void Stop()
    {
        light_arrow.color = Color.white;
        this.enabled = false;
    }

    void Update()
    {
       if (light_arrow == null)
            return;
        
        a = light_arrow.color.a + Time.deltaTime * Dir * factor;

        light_arrow.color = new Color(light_arrow.color.r, light_arrow.color.g, light_arrow.color.b, a);

        // Alpha is clamped at each end and Dir flips, so factor 1 gives one second per fade in and
        // one per fade out.
        if (light_arrow.color.a >= 1f)
        {
            light_arrow.color = new Color(light_arrow.color.r, light_arrow.color.g, light_arrow.color.b, 1);
            Dir = -1;
        }
        else if (light_arrow.color.a <= 0f)
        {
            light_arrow.color = new Color(light_arrow.color.r, light_arrow.color.g, light_arrow.color.b, 0);
            Dir = 1;
        }
    }
}
