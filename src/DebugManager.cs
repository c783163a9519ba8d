/*
 * Provides floating text popups and a global error and exit handler. DataText keeps a free list of
 * TextItem children; ShowText takes the first free item or pulls a new one from ObjectPools, and
 * TextItem.PlayEnd puts the item back on the list and hides it. DebugManager pauses the game
 * through Time.timeScale while its warning or exit panels are open. After a warning is confirmed,
 * it disconnects, reloads the start scene asynchronously and keeps an input blocker up until the
 * load reports done.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataText : MonoBehaviour
{
    #region Public Static Type

    [HideInInspector]
    public static DataText self;
    
    #endregion Public Static Type

    #region Private Field
    
    private Transform mTransform;

    #endregion Private Field

    #region Public Visable Field

    public int TextPosZ = -500;
    public bool isShow = true;
    
    #endregion Public Visable Field

    #region Private Invisable Field

    private List<TextItem> textList = new List<TextItem>();
    
    #endregion Private Invisable Field

    #region Public Property

    public List<TextItem> TextList
    {//属性

        get { return textList; }
    }

    #endregion Public Property

    #region Internal Method

    void Awake()
    {
        self = this;
        mTransform = transform;

        // Each child present at Awake becomes a free entry in the list.
        for (int i = 0, length = transform.GetChildCount(); i < length; i++)
        {
            textList.Add(mTransform.GetChild(i).gameObject.GetComponent<TextItem>());
        }
    }


    public void ShowText(Vector3 showPos, string text, Color color)
    {
        if (!isShow)
        {
            return;
        }

        // Free items are taken from the front. When none are left, a pooled item is parented here
        // instead, and it joins the free list once its PlayEnd runs, so the list can grow.
        if (textList.Count > 0)
        {

            textList[0].gameObject.SetActiveRecursively(true);
            textList[0].ShowText(showPos, text, color);
            textList.RemoveAt(0);
        }
        else
        {
            GameObject obj = ObjectPools.self.GetNeedObject("TextItem");

            obj.transform.parent = mTransform;

            obj.GetComponent<TextItem>().ShowText(showPos, text, color);
        }
    }

    #endregion Internal Method
}



public class TextItem : MonoBehaviour
{
    #region Private Field

    private Transform mTransform;
    
    #endregion Private Field

    #region Public Visable Field

    public float duration = 2.0f;
    public float offsetY = 5.0f;
    public Transform childTrans;
    public UILabel label;
    public TweenPosition mTweenPos;
    public TweenScaleEx mTweenScaleEx;
    public UIButtonTween mTweenToggle;
    
    #endregion Public Visable Field

    #region Internal Method

    void Awake()
    {
        mTransform = transform;
        
        SetTweenDuration();
    }

    public void ShowText(Vector3 showPos, string text, Color color)
    {
        // Z comes from DataText.TextPosZ, so every popup sits at the same depth whatever showPos.z
        // is.
        mTransform.position = new Vector3(showPos.x, showPos.y, DataText.self.TextPosZ);

        mTweenPos.from = mTransform.position;
        // The text rises by offsetY world units, e.g. from y 10 to y 15 with the default of 5.
        mTweenPos.to = new Vector3(mTransform.position.x, mTransform.position.y + offsetY, mTransform.position.z);

        label.color = color;
        label.text = text;

        mTweenToggle.Play(true);
    }

    /// <summary>
    /// Runs only in Awake, so changing duration afterwards does not reach the tweens.
    /// </summary>
    void SetTweenDuration()
    {
        mTweenPos.duration = duration;
        mTweenScaleEx.duration = duration;
    }

    void PlayEnd()
    {
        DataText.self.TextList.Add(this);

        gameObject.SetActiveRecursively(false);
    }
    #endregion Internal Method

}







public class DebugManager : MonoBehaviour
{
    #region Public Type

    public enum DebugType : byte
    {
        Normal          = 0x00,
        Warning         = 0x01,
        Error           = 0x02 
    }
    #endregion Public Type

    #region Public Static Type

    [HideInInspector]
    public static DebugManager self;

    #endregion Public Static Type

    #region Public Visable Field

    public GameObject root;
    public GameObject dontTouch;
    public GameObject warningPanel;
    public GameObject exitNotePanel;
    public UILabel label_Text;
    public bool isDebug = false;
    public bool isShowText = false;
    
    #endregion Public Visable Field

    #region Private Invisable Field
   
    private AsyncOperation loadOperator = null;
    private bool isLoadScene = false;

    #endregion Private Invisable Field

    #region Internal Method

    void Awake()
    {
        self = this;
        // Keeps root alive across scene loads such as the StartGame load started in
        // Button_Ok_Warning.
        DontDestroyOnLoad(root);
    }

    void Update()
    {
        if (isLoadScene)
        {
            // Polls the load begun in Button_Ok_Warning and lifts the input blocker once it
            // completes.
            if (loadOperator.isDone)
            {
                isLoadScene = false;
                dontTouch.active = false;
            }
        }

        // The Escape check is nested under the platform test, so it runs only on Android; it
        // freezes game time until one of the exit buttons sets the scale back to 1.
        if(Application.platform == RuntimePlatform.Android)
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Time.timeScale = 0;

            exitNotePanel.SetActiveRecursively(true);
        }
    }

    public void Log(string text, DebugType debugType)
    {
    }

    public void WarningClientAndServerError(string operatorName)
    {
        // Only a call made while the panel is closed pauses the game; later calls do nothing until
        // the panel is dismissed.
        if (!warningPanel.active)
        {
            Time.timeScale = 0;

            warningPanel.SetActiveRecursively(true);
        }
        
    }

    public void WarningClientAndServerError(string text, string operatorName)
    {
        if (!warningPanel.active)
        {
            Time.timeScale = 0;

            warningPanel.SetActiveRecursively(true);
            // The text is set only when the panel opens, so a second message that arrives while it
            // is open is dropped.
            label_Text.text = text;
        }
    }
    #endregion Internal Method

    #region Private Method

   void Button_Ok_Warning()
    {
        Time.timeScale = 1.0f;

        // The blocker stays on until Update sees the StartGame load finish.
        dontTouch.active = true;
        isLoadScene = true;
        warningPanel.SetActiveRecursively(false);


        if (Map.LogicConnection != null)
        {
            // Tell server will clost conncetion
            Map.LogicConnection.Disconnect();
            

        }
        // Coroutines on this component are stopped before the scene load begins.
        StopAllCoroutines();
        loadOperator = Application.LoadLevelAsync("StartGame");
    }

    void Button_Exit_Ok()
    {
        Time.timeScale = 1.0f;
        Application.Quit();
    }

    void Button_Exit_Cancel()
    {
        Time.timeScale = 1.0f;
        exitNotePanel.SetActiveRecursively(false);
    }

    #endregion Private Method
}
