/*
 * A remote hero whose image bobs gently in a loop. FlyHeroImageInit attaches a ping-pong,
 * ease-in-out position tween to humanModel and plays it at once; it relies on humanModel and
 * humanModelTrans being assigned first.
 */
using UnityEngine;

[AddComponentMenu("WJ_Script/Human/Hero/Remote Hero/Hero019")]
public class Hero019 : RemoteHero 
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
    public float flyHeight                      = 0.01f;

    /// <summary>
    /// 飞行兵的循环一次的时间的一半
    /// </summary>
    public float flyLoopDuration                = 0.5f;

    /// <summary>
    /// The bob spans y ± flyHeight around the image's current local position, so y 0.2 swings from
    /// 0.19 to 0.21, each leg taking flyLoopDuration seconds. Each call adds new components.
    /// </summary>
    protected override void FlyHeroImageInit()
    {
        humanModel_TweenPos  = humanModel.AddComponent<TweenPosition>();
        humanModel_Tween     = humanModel.AddComponent<UIButtonTween>();

        humanModel_TweenPos.method    = UITweener.Method.EaseInOut;
        humanModel_TweenPos.style     = UITweener.Style.PingPong;
        humanModel_TweenPos.duration  = flyLoopDuration;
        humanModel_TweenPos.from      = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y-flyHeight, humanModelTrans.localPosition.z);
        humanModel_TweenPos.to        = new Vector3(humanModelTrans.localPosition.x, humanModelTrans.localPosition.y+flyHeight, humanModelTrans.localPosition.z);

        humanModel_Tween.Play(true);
    }
}
