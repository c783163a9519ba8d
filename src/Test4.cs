using UnityEngine;

public class Test4 : MonoBehaviour {

    public tk2dAnimatedSprite mAnimation;

    public UILabel label_Action;
    public UILabel label_Direction;

    /// <summary>
    /// Throws if the current animation name has no underscore, because LastIndexOf then returns -1.
    /// </summary>
    void Button_Play() {

        // strip the last "_" part from the current animation name
        string name = mAnimation.anim.name.Substring(0, mAnimation.anim.name.LastIndexOf("_"));

        // build animation name from action and direction
        string animationName = name + "_1_" + label_Action.text + "_" + label_Direction.text;

        // play animation
        mAnimation.Play(animationName);
    }
}
