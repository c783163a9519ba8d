/*
 * Holds one message popup that other code reaches through the static self, which is set in Start;
 * ShowNotice does nothing before then. ShowNotice fills the labels, activates the panel and opens
 * it through PopupEffect. BtnOKClick runs the optional onBtnOKClick and closes the panel, and the
 * close callback clears that delegate so it fires for one notice only.
 */
using UnityEngine;

public class CommonNotice : MonoBehaviour
{
    public UILabel mLblTitle;
    public UILabel mLblText;

    public delegate void OnBtnOKClick();
    public OnBtnOKClick onBtnOKClick;

    public static CommonNotice self = null;

    // Use this for initialization
    void Start()
    {
        self = this;
    }

    public static void ShowNotice(string info, string title = "")
    {
        if(self==null)
        {
            return;
        }
        // An empty title keeps whatever title the last notice showed.
        if(!string.IsNullOrEmpty(title))
        {
            self.mLblTitle.text = title;
        }
        self.mLblText.text = info;
        self.gameObject.SetActiveRecursively(true);
        PopupEffect.self.OpenPanel(self.gameObject, null);
    }

    public void Close()
    {
        PopupEffect.self.ClosePanel(this.gameObject, OnCloseCallBack);
    }
    private void OnCloseCallBack()
    {
        this.onBtnOKClick = null;
        this.gameObject.SetActiveRecursively(false);
    }

    public void BtnOKClick()
    {
        if (this.onBtnOKClick != null)
        {
            this.onBtnOKClick();
        }
        Close();
    }
}
