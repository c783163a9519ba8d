/*
 * Fills a skill detail panel from the skill's JSON config and picks the Chinese or English name
 * and description by system language. Placeholders in the description are replaced with values
 * from the same JSON.
 */
using UnityEngine;
using LitJson;
using System.Text.RegularExpressions;
using System.Globalization;

public class SkillDetail : MonoBehaviour {
	
	public UISprite mIcon;
    public UILabel mName;
    public UILabel mCoolDown;
    public UILabel mDesc;
    public void ShowSkillInfo(string skillID)
    {
        // An empty id clears the panel; a missing config entry leaves it as it was.
        if (string.IsNullOrEmpty(skillID))
        {
			mIcon.spriteName = string.Empty;
            mName.text = string.Empty;
            mCoolDown.text = string.Empty;
            mDesc.text = string.Empty;
            return;
        }
        string skillDataValue = Config.GetString(skillID);
        if (string.IsNullOrEmpty(skillDataValue))
            return;
		JsonData jd = JsonMapper.ToObject<JsonData>(skillDataValue);
        mIcon.spriteName = skillID;
        mName.text = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)jd["chineseName"] : (string)jd["englishName"];
        mCoolDown.text = LanguageSetting.GetLanguageText(TextID.UI10512, jd["cd"]);
        string desc = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)jd["chineseDes"] : (string)jd["englishDes"];
        mIcon.spriteName = skillID;
        // Placeholders look like <key> or <key:...>; group 1 holds the text inside the brackets.
        MatchCollection matchs = Regex.Matches(desc, @"\<([\w:%]*)\>");
        string tmpValue = string.Empty;
        if(matchs.Count > 0)
        {
            for (int i = 0; i < matchs.Count; i++)
            {
                tmpValue = matchs[i].Groups[1].Value;
                // A colon marks a fraction shown as a percentage: for <rate:%> with rate "0.25",
                // 0.25 × 100 gives 25%. The value must be a JSON string, parsed with invariant
                // culture.
                if(tmpValue.Contains(":"))
                {
                    tmpValue = tmpValue.Split(':')[0];
                    tmpValue = (float.Parse((string)jd[tmpValue], CultureInfo.InvariantCulture) * 100f).ToString() + "%";
                }
                else
                {
                    tmpValue = jd[tmpValue].ToString();
                }
                // Trim trailing zeros and a bare point: 1.50 becomes 1.5, and 2.0 becomes 2.
                if(tmpValue.Contains("."))
                {
                    tmpValue = Regex.Replace(tmpValue, @"[\.0]0*$", string.Empty);
                }
                // Replace covers every copy of this placeholder at once.
                desc = desc.Replace(matchs[i].Value, tmpValue);
            }
        }
        mDesc.text = desc;
    }
	
}
