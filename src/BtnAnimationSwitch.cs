/*
 * Each click flips isOpen, then calls Show on every listed ButtonAnimation if it is now true, else
 * Hide.
 */
using UnityEngine;

public class BtnAnimationSwitch : MonoBehaviour {
	
	public ButtonAnimation[] mBtnAnimationList;
	public bool isOpen = true;
    // Use this for initialization
    void Start () {
	
	}
	
	void OnClick() {
		isOpen = !isOpen;
		for (int i=0;i<mBtnAnimationList.Length;i++) {
			if (isOpen) {
				mBtnAnimationList[i].Show();
			} else {
				mBtnAnimationList[i].Hide();
			}
		}
	}
}
