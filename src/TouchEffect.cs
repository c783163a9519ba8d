/*
 * A click shows the upgrade result if it is ready, otherwise it calls Return.
 */
using UnityEngine;
public class TouchEffect : MonoBehaviour {

	public HeroUpgradeEffect mParentScript;
	void OnClick()
	{
		if(mParentScript.IsShowResult())
				mParentScript.ShowResult();
			else
				mParentScript.Return();
	}
}
