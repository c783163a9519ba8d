/*
 * Gives static access to a set of SkillEffectItem slots and starts the banner in a chosen slot
 * through ShowUIEffect.
 */
using UnityEngine;

using LitJson;

public class UISkillEffect : MonoBehaviour
{
	const float DEFAULTSCREENRATE = 1.5f;
	
	public SkillEffectItem[] mItemList;
	public static UISkillEffect self = null;

	void Awake()
	{
		self = this;
		
		// Width over height, compared with 1.5, which is a 960 by 640 layout.
		float curRate = (Screen.width * 1.0f/ Screen.height);
		if(curRate > DEFAULTSCREENRATE)
		{	
			float defaultWidth = 640;
			float curWidth = defaultWidth * curRate;
			// On a 16:9 screen the width is 640 × 1.778 ≈ 1137.8, so deltaX = (1137.8 − 960) / 2 ≈
			// 88 and the panel shifts 88 units left.
			int deltaX = (int)((curWidth - 960.0f)/2);
			this.transform.localPosition = new Vector3(transform.localPosition.x - deltaX, transform.localPosition.y, transform.localPosition.z);	
		}	
	}
	
	public static void ShowUIEffect(int index, string skillID)
	{
		if(self == null)
		{
			
			return;
		}
		// An index past the end of mItemList is ignored.
		if(self.mItemList.Length <= index)
		{
			return;
		}

		self.mItemList[index].gameObject.SetActiveRecursively(true);
		// The item is activated but its mSkillRoot is turned off before ShowSkillEffect runs.
		self.mItemList[index].mSkillRoot.gameObject.SetActiveRecursively(false);
		self.mItemList[index].ShowSkillEffect(skillID);
	}


}
