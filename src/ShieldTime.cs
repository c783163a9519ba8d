/*
 * Counts a shield timer down in whole seconds. Init loads the seconds and starts Update, which
 * adds frame time. Each time a full second builds up, Update decrements the count and reformats
 * the label. At zero it shows the ready text and sets IsCooling. Clear stops the count early and
 * does the same.
 */
using UnityEngine;

//计算护盾剩余时间计时器 , 计算为 秒
public class ShieldTime : MonoBehaviour
{
    [HideInInspector]
    public static ShieldTime self;

    public UILabel label;

    //冷却中
    public bool IsCooling { get; set; }

    private static float duration = 1f;

    private bool isTime;  //时间倒计
    private float curTime;  //当前的时间
    private int secondCounts;  //剩余秒数

    void Awake()
    {
        self = this;
    }

    void Update()
    {
        if (isTime)
        {
            curTime += Time.deltaTime;
            if (curTime >= duration)
            {
                // Subtracting instead of zeroing keeps the leftover; a total of 1.02 s leaves 0.02
                // toward the next second.
                curTime -= duration;
                secondCounts--;

                label.text = WJ_Math.FormatTime(secondCounts);//格式化输出 3m 30s

                if (secondCounts <= 0)
                {
                    isTime = false;
                    curTime = 0.0f;
                    label.text = LanguageSetting.GetLanguageText(TextID.UI10204);    //"Ready !";
                    IsCooling = true;
                }
            }
        }
    }

    //时间初始化
    public void Init(int shieldTime)
    {
        // Zero or negative input shows the ready text at once and starts nothing; isTime is left
        // as it was, so a countdown that is already running keeps ticking.
        if (shieldTime <= 0)
        {
            label.text = LanguageSetting.GetLanguageText(TextID.UI10204);
            IsCooling = true;
        }
        else
        {
            IsCooling = false;
            isTime = true;
            curTime = 0.0f;
            secondCounts = shieldTime;
            label.text = WJ_Math.FormatTime(secondCounts);//格式化输出 3m 30s
        }
    }

    public void Clear()
    {
        isTime = false;
        curTime = 0.0f;
        label.text = LanguageSetting.GetLanguageText(TextID.UI10204); 
        IsCooling = true;
    }
	
	public void ChangeLanguage()
	{
		// Only the ready text depends on the language; a running countdown label is rewritten on
		// its next second.
		if(IsCooling)
		{
			label.text = LanguageSetting.GetLanguageText(TextID.UI10204);
		}
	}
}
