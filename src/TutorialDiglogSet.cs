/*
 * Puts localized tutorial dialog text on the UILabel of the same object each time the object is
 * enabled, and offers a static lookup for code. Entries live in Config under the dialog ID's own
 * name, as JSON with "des_ch" and "des_en" strings.
 */
using UnityEngine;
using LitJson;

public class TutorialDiglogSet : MonoBehaviour {

	public TutorialDialogId dialogId;

	private UILabel label;
	private Vector3 originScale;
	public float factor_english = 1f;

	private void Awake()
	{
		label = GetComponent<UILabel>();
		
		if(label == null)
		{
			Debug.LogWarning("Line 21 ---< " + gameObject.name + " >--- | Warning : label is null!");	
		}
		
		originScale = transform.localScale;
	}

	private void OnEnable()
	{
		SetDialogText();
	}

	public void SetDialogText()
	{
		if(dialogId == TutorialDialogId.Empty)
		{
			return;
		}

		string strData = Config.GetString(dialogId.ToString(), "null");

		// The "null" default means no entry exists, so the label keeps its text.
		if(strData == "null")
		{
			return;
		}
		
		else 
		{
			JsonData mJsonData = JsonMapper.ToObject<JsonData>(strData);
			string mStr = string.Empty;
			
			switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage))
			{
			case Language.Chinese :
				mStr = (string)mJsonData["des_ch"];
				break;
			case Language.English :
				mStr = (string)mJsonData["des_en"];
				break;
			}

			label.text = mStr.Trim();
			// Unlike LanguageSetting, the factor applies whatever the language. It always starts
			// from the scale saved in Awake, so it never compounds.
			transform.localScale = originScale * factor_english;

			mJsonData = null;
			mStr = null;
		}
	}

	/// <summary>
	/// 获取指定id 的 tips [ 多国语言 ]
	/// </summary>
	/// <returns>tips 的方法体.</returns>
	/// <param name="id">NGUILanguage_Id.</param>
    public static string GetDialogText(TutorialDialogId id)
	{

        if (id == TutorialDialogId.Empty)
		{
			return string.Empty;
		}

		string strData = Config.GetString(id.ToString(), "null");

		if(strData == "null")
		{
			// A missing entry returns a placeholder naming the ID, not empty text.
			return  id.ToString() + " is null ! < GetDialogText(TutorialDialogId id) >";
		}

		else 
		{
			JsonData mJsonData = JsonMapper.ToObject<JsonData>(strData);
			string mStr = string.Empty;
			
			switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage))
			{
			case Language.Chinese :
				mStr = (string)mJsonData["des_ch"];
				break;
			case Language.English :
				mStr = (string)mJsonData["des_en"];
				break;
			}
			
			return mStr.Trim();
		}
	}
}
