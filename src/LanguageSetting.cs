/*
 * Fills the UILabel on the same object with localized text each time the object is enabled, and
 * offers static lookups of the same text for code. Entries live in Config under "Text_" plus an
 * ID, as JSON with a Chinese and an English message. The ID comes from the TextID enum or, when
 * isUseEnum is off, from textId_Str.
 */
using UnityEngine;
using LitJson;

[AddComponentMenu("WJ_Script/Language/LanguageSetting")]
public class LanguageSetting : MonoBehaviour 
{
	public TextID textId;

	private UILabel label;

	public string textId_Str = "Empty";
	
	private Vector3 originScale;
	public float factor_english = 1f; //当语言切换为 ‘英文’ 时 放大的比例

	public bool isUseEnum = true;

	private void Awake()
	{
        label = GetComponent<UILabel>();
		if(label == null)
		{
			Debug.LogWarning("Line 15 ---< " + gameObject.name + " >--- | Warning : label is null!");	
		}
		
		originScale = transform.localScale;
    }

	private void OnEnable()
	{
		SetLanguageText();
	}

	public void SetLanguageText()
	{
		// Whichever key source is active, its "Empty" value means no text is assigned, and the
		// label is left alone.
		if(isUseEnum)
		{
	       if(textId == TextID.Empty)
		   {
			 return;
		   }
		}
		else
		{
			if(textId_Str.Equals("Empty"))
			{
				return;
			}
		}


		string strData = Config.GetString("Text_" + (isUseEnum ? textId.ToString() : textId_Str) , "null");
		
		// Config returns the "null" default when no entry exists, and the label keeps its current
		// text.
		if(strData == "null")
		{
			return;
		}
		
		else 
		{
			JsonData mJsonData = JsonMapper.ToObject<JsonData>(strData);
			string mStr = string.Empty;
			
			// English also scales the object by factor_english from the scale saved in Awake, and
			// Chinese restores that scale, so switching languages never compounds it. Any other
			// language leaves mStr empty, which clears the label.
			switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage))
			{
			case Language.Chinese :
				mStr = (string)mJsonData["tChineseMessage"];
				transform.localScale = originScale;
				break;
			case Language.English :
				mStr = (string)mJsonData["tMessage"];
				transform.localScale = originScale * factor_english;
				break;
			}

			label.text = mStr.Trim();
			mJsonData = null;
			mStr = null;
		}
	}

	
	/// <summary>
	/// 获取指定id 的 tips [ 多国语言 ]
	/// </summary>
	/// <returns>tips 的方法体.</returns>
	/// <param name="id">NGUILanguage_Id.</param>
	public static string GetLanguageText(TextID id)
	{
		if(id == TextID.Empty)
		{
			return string.Empty;
		}
		
		string strData = Config.GetString("Text_" + id.ToString() , "null");
		
		if(strData == "null")
		{
			// A missing entry returns a readable placeholder naming the ID instead of empty text.
			return  id.ToString() + " is null ! < GetLanguageText(TextID id) >";
		}
		
		else 
		{
			JsonData mJsonData = JsonMapper.ToObject<JsonData>(strData);
			string mStr = string.Empty;

			switch (Map.GetSystemLanuage(Map.IsAutoGetLanuage))
			{
            case Language.Chinese :
				mStr = (string)mJsonData["tChineseMessage"];
				break;
			case Language.English :
				mStr = (string)mJsonData["tMessage"];
				break;
			}

			return mStr.Trim();
		}
	}

	/// <summary>
	/// 获取指定id 的 tips 中的参数替换 [ 多国语言 ].
	/// </summary>
	/// <returns>参数Format 转换后的方法体.</returns>
	/// <param name="id">指定的NGUILanguage_Id.</param>
	/// <param name="paramlist">数据列表.</param>
	public static string GetLanguageText(TextID id, params object[] paramlist)
	{
		string strData = LanguageSetting.GetLanguageText(id);
		int count = paramlist.Length;
		string paramStr = string.Empty;

		// Placeholders are filled by position through plain replacement. "Need {0} gems for {1}"
		// with 50 and "Archer" gives "Need 50 gems for Archer", and any other braces stay as they
		// are.
		for(int i = 0; i < count; i++)
		{
			paramStr = "{" + i + "}";
			strData = strData.Replace(paramStr, paramlist[i].ToString());
		}
		
		return strData.Trim();
	}
}
