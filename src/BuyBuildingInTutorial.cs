/*
 * Walks the player through buying one building in the tutorial as a chain of three prompt buttons
 * and a finish button. Show arms the first button, and each button handler hides itself and
 * reveals the next. Button_One stores the shop that Button_Two and Button_Three then use, so the
 * handlers must run in order. After ShowButtonFinish, the finish step runs either on a press or by
 * itself once the Update timer reaches its duration, and a flag keeps it from running twice.
 */
using UnityEngine;

public class BuyBuildingInTutorial : MonoBehaviour
{
    #region Public Visable Field

    // Who do you buy?
    public AllBuildingName mBuildingName;

    // Who do you buy need to say what?
    public TutorialDialogId mDialogId;

    // The first, you need to click this button.
    public GameObject button_One;

    // The second, It will appear this button as soon as you operator one, you need to click it.
    public GameObject button_Two;

    // The third, It will appear this button as soon as you operator two, you need to click it.
    public GameObject button_Three;

    public GameObject buttonFinish;
    

    #endregion Public Visable Field

    #region Private Invisable Field

    private Shop tempShop;
    private bool isPress_FinishNow = false;

    private bool isTime_FinishNow = false;
    private float curTime_FinishNow = 0;
    /// <summary>
    /// Seconds before the finish step fires by itself; it is counted with Time.deltaTime, so the
    /// wait stops while the time scale is zero.
    /// </summary>
    private float duration_FinishNow = 3.0f;
    
    #endregion Private Invisable Field

    #region Internal Method

    void Update()
    {
        if (isTime_FinishNow)
        {
            curTime_FinishNow += Time.deltaTime;

            if (curTime_FinishNow >= duration_FinishNow)
            {
                isTime_FinishNow = false;
                curTime_FinishNow = 0;

                ButtonFinish();
            }
        }
        
    }
    #endregion Internal Method

    #region Private Method

    /// <summary>
    /// Also clears mBuildingName to Null, so a building must be assigned again before the next
    /// Show.
    /// </summary>
    public void Reset()
    {
        button_One.active = false;
        button_Two.active = false;
        button_Three.active = false;

        buttonFinish.active = false;
        isPress_FinishNow = false;

        isTime_FinishNow    = false;
        curTime_FinishNow   = 0;

        mBuildingName   = AllBuildingName.Null;
        tempShop        = null;
    }

    public void Show()
    {
       button_One.active    = true;
       button_Two.active    = false;
       button_Three.active  = false;

       buttonFinish.active  = false;
       isPress_FinishNow    = false;

       isTime_FinishNow = false;
       curTime_FinishNow = 0;

       // The second button is placed at the main menu arrow for the building's name; for example,
       // Army_04 contains "Army" and lands on the army arrow position.
       button_Two.transform.localPosition = MainMenu.self.GetArrowPos(mBuildingName.ToString());

       DotaTutorial.self.ShowTips(TutorialDiglogSet.GetDialogText(mDialogId));
       DotaTutorial.self.SetFingerPos(button_One.transform, "leftBottom");
    }

    void Button_One()
    {
        button_One.active = false;
        DotaTutorial.self.HideTips();
        DotaTutorial.self.SetFingerPos(button_Two.transform, "normal");

        button_Two.active = true;
        // The shop returned here is kept for the next two steps, which both call into it.
        tempShop = Managers.self.Button_Shop();
        tempShop.IsTutorialMode = true;
    }

    void Button_Two()
    {
        button_Two.active = false;
        DotaTutorial.self.SetFingerPos(button_Three.transform, "normal");

        button_Three.active = true;
        tempShop.ShowSpecificalBuilding(new AllBuildingName[] { mBuildingName });
    }

    void Button_Three()
    {
        button_Three.active = false;
        DotaTutorial.self.IsNeedSelectBuilding = true;
        Managers.self.IsStopBigmapOperator = false;
        DotaTutorial.self.IsShowBuildingArrow = true;
        DotaTutorial.self.IsCloseCancelButton = true;

        DotaTutorial.self.CurBuildingName = mBuildingName;
        // The shop is closed only after the tutorial flags and current building are set, and
        // before the purchase starts in tutorial shop mode.
        tempShop.Button_Close();
        DotaTutorial.self.HideFinger();
        Managers.self.BuyBuilding(mBuildingName, BuyBuildingMode.Tutorial_Shop);
        Managers.self.BuyBuildingManager.ShowTutorialArrow("Button_OK");
    }

    public void ShowButtonFinish()
    {
        Managers.self.IsStopBigmapOperator = true;
        Managers.self.CheckBuildingManager.HideTutorialArrow();

        // Worker houses and Army_04 skip the finish button: the tutorial moves on at once and the
        // timer is never started.
        if (mBuildingName == AllBuildingName.WorkerHouse || mBuildingName == AllBuildingName.Army_04)
        {
            DotaTutorial.self.ContinueBuyBuilding();

            Debug.LogWarning("Line 96 ---< " + gameObject.name + " >--- | mBuildingName == " + mBuildingName.ToString() + " !");
            return;
        }
        buttonFinish.active = true;
        DotaTutorial.self.ShowFinger();
        DotaTutorial.self.SetFingerPos(buttonFinish.transform, "rightBottom");

        // Clearing the press flag and restarting the timer lets ButtonFinish run once, either from
        // a press or from Update after three seconds.
        isPress_FinishNow = false;

        isTime_FinishNow    = true;
        curTime_FinishNow   = 0;
    }

    void ButtonFinish()
    {
        // Stops a second run when both a press and the timer reach this method.
        if (isPress_FinishNow)
        {
            return;
        }
        isPress_FinishNow = true;

        isTime_FinishNow = false;
        curTime_FinishNow = 0;

        buttonFinish.active = false;
        Managers.self.CheckBuildingManager.Button_FinishNow();
        Managers.self.CheckBuildingManager.IsCheck = false;
        Managers.self.CheckBuildingManager.MoveFinish();
        DotaTutorial.self.IsShowBuildingArrow = false;

        DotaTutorial.self.ContinueBuyBuilding();
    }

    #endregion Private Method
}
