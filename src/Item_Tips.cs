/*
 * One row of the attack report: name, level, and formatted elapsed time with a localized suffix,
 * filled by Init from an EmallInfo.
 */
using UnityEngine;

public class Item_Tips : MonoBehaviour {

	public UILabel label_Name;
	public UILabel label_Level;
	public UILabel label_Time;



	public void Init(EmallPanel.EmallInfo mEmallInfo)
	{
		label_Name.text 	= mEmallInfo.name;
		label_Level.text 	= mEmallInfo.level.ToString();
		label_Time.text 	= WJ_Math.FormatTime(mEmallInfo.time) + " " + LanguageSetting.GetLanguageText(TextID.UI10473);
	}

}
