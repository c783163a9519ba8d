/*
 * A remote hero whose image bobs up and down in a loop. FlyHeroImageInit adds a ping-pong,
 * ease-in-out position tween to humanModel and starts it; humanModel and humanModelTrans must
 * already be assigned. flyHeight sets the offset and flyLoopDuration the length of each half
 * swing.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Human/Hero/Remote Hero/Hero010")]
public class Hero010 : RemoteHero 
{
    // 飞行兵相关

    /// <summary>
    /// 英雄图片的TweenPosition(非LifeObj上的)
    /// </summary>
    private TweenPosition  humanModel_TweenPos;
    /// <summary>
    /// 英雄图片的UIButtonTween(非LifeObj上的)
    /// </summary>
    private UIButtonTween  humanModel_Tween;

    /// <summary>
    /// 飞行兵的飞行高度
    /// </summary>
    public float flyHeight                      = 0.05f;

    /// <summary>
    /// 飞行兵的循环一次的时间的一半
    /// </summary>
    public float flyLoopDuration                = 0.5f;

    /// <summary>
    /// 初始化飞行兵影像
    /// </summary>
    protected override void FlyHeroImageInit()
    {
        humanModel_TweenPos  = humanModel.AddComponent<TweenPosition>();
        humanModel_Tween     = humanModel.AddComponent<UIButtonTween>();

        humanModel_TweenPos.method    = UITweener.Method.EaseInOut;
        humanModel_TweenPos.style     = UITweener.Style.PingPong;
        humanModel_TweenPos.duration  = flyLoopDuration;
        // The range is symmetric about the current y: y 0.2 with flyHeight 0.05 swings between
        // 0.15 and 0.25. Each call adds a new pair of components.
        humanModel_TweenPos.from      = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y-flyHeight, humanModelTrans.localPosition.z);
        humanModel_TweenPos.to        = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y+flyHeight, humanModelTrans.localPosition.z);

        humanModel_Tween.Play(true);
    }
}
