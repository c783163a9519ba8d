/*
 * Drives a two-part life bar: Show plays both tweens forward and Hide plays them in reverse. Reset
 * turns both sprites white, and setting M_LifeBarType chooses the fill sprite's name.
 */
using UnityEngine;

public class Life : MonoBehaviour
{
    public UIFilledSprite lifeBar;

    public UIButtonTween tween_fill;
    public UIButtonTween tween_background;

    public UIFilledSprite mFillSprite;
    public UISprite mBackgroundSprite;

    private LifeBarType mLifeBarType;

    public LifeBarType M_LifeBarType
    {
        get
        {
            return mLifeBarType;
        }
        set
        {
            mLifeBarType = value;
            // LifeBarType.Self selects "Yourself_hp" and any other value selects "Myself_hp".
            mFillSprite.spriteName = mLifeBarType == LifeBarType.Self ? "Yourself_hp" : "Myself_hp";


        }
    }

    public void Show()
    {
        tween_background.Play(true);
        tween_fill.Play(true);
    }

    public void Hide()
    {
        tween_background.Play(false);
        tween_fill.Play(false);
    }
    public void Reset()
    {
        mFillSprite.color = Color.white;
        mBackgroundSprite.color = Color.white;
    }
}
