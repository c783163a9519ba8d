/*
 * Fills a purchase prompt. Each overload renames button_Buy to buttonName, builds the title and
 * body from localized texts, and puts the amount in yellow NGUI colour markup before showing the
 * price. The second overload uses a fixed title and leaves the building title out of the body.
 */
using UnityEngine;

public class DiamondTipPanel : MonoBehaviour {
	
	public GameObject button_Buy;
	
	public UILabel label_Price;
	public UILabel label_Text;
	public UILabel label_Title;
	
	public string head_Title;
	public string end_Title;
	
	public string head_Text;
	public string end_Text;
	
	public void ShowInfo (AllBuildingName mBuildingName, string buttonName, string title, string text, string price)
	{
		// The button's object name is set from the caller's argument, so the same button can be
		// reused for different purchases.
		button_Buy.name = buttonName;
		label_Title.text = LanguageSetting.GetLanguageText(TextID.UI10381) + " " + title + " " + LanguageSetting.GetLanguageText(TextID.UI10236);
		label_Text.text = LanguageSetting.GetLanguageText(TextID.UI10382) + " [FFFF00]" + text + " " + title + "[-] " + LanguageSetting.GetLanguageText(TextID.UI10236);
		
		label_Price.text = price;
	}
	
	public void ShowInfo (AllBuildingName mBuildingName, string buttonName,string text, string price)
	{
		button_Buy.name = buttonName;
		label_Title.text = LanguageSetting.GetLanguageText(TextID.UI10383);
		
		label_Text.text = LanguageSetting.GetLanguageText(TextID.UI10382) + " [FFFF00]" + text + "[-] " + LanguageSetting.GetLanguageText(TextID.UI10236);
		
		label_Price.text = price;
	}
	
}
