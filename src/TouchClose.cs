/*
 * A click hides the assigned parent object and does nothing when none is assigned.
 */
using UnityEngine;
public class TouchClose : MonoBehaviour {
	
	public GameObject mParent;
	void OnClick()
	{
		if(mParent == null)
			return;
		mParent.SetActiveRecursively(false);
	}
}
