/*
 * Supplies display text by looking up TextID entries through LanguageSetting.GetLanguageText,
 * reached through a static self reference set in Awake. Each property runs the lookup on every
 * read and caches nothing, so the text is whatever the lookup returns at that moment. The two
 * methods map TargetType and CoinType values to their own text entries.
 */
using UnityEngine;

public class ChineseNotes : MonoBehaviour
{
    [HideInInspector]
    public static ChineseNotes self;

    void Awake()
    {
        // Each Awake overwrites self: it is null until the first Awake, and with several instances
        // it points at whichever woke last.
        self = this;
    }
    /// <summary>
    /// The four time-unit properties read UI10200 to UI10203 in order, from seconds up to days.
    /// </summary>
    public string Second//秒
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10200);
        }
    }
    public string Minute//分
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10201);
        }
    }
    public string Hour//小时
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10202);
        }
    }
    public string Day//天
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10203);
        }
    }
    /// <summary>
    /// Skill-name IDs step by two: SkillName_Soldiers_100 reads UI10300, _101 reads UI10302 and
    /// _102 reads UI10304.
    /// </summary>
    public string SkillName_Soldiers_100
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10300);
        }
    }
    public string SkillName_Soldiers_101
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10302);
        }
    }
    public string SkillName_Soldiers_102
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10304);
        }
    }
    /// <summary>
    /// Notes IDs run consecutively from UI10209. Notes3 spans four properties, Head, One, Two and
    /// Three, on UI10211 to UI10214, so from Notes4 onward the ID is UI10211 plus the note number;
    /// Notes10 reads UI10221 and Notes25 reads UI10236.
    /// </summary>
    public string Notes1
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10209);
        }
    }
    public string Notes2
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10210);
        }
    }
    public string Notes3_Head
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10211);
        }
    }
    public string Notes3_One
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10212);
        }
    }
    public string Notes3_Two
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10213);
        }
    }
    public string Notes3_Three
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10214);
        }
    }
    public string Notes4
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10215);
        }
    }
    public string Notes5
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10216);
        }
    }
    public string Notes6
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10217);
        }
    }
    public string Notes7
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10218);
        }
    }
    public string Notes8
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10219);
        }
    }
    public string Notes9
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10220);
        }
    }
    public string Notes10
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10221);
        }
    }
    public string Notes11
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10222);
        }
    }
    public string Notes12
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10223);
        }
    }
    public string Notes13
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10224);
        }
    }
    public string Notes14
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10225);
        }
    }
    public string Notes15
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10226);
        }
    }
    public string Notes16
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10227);
        }
    }
    public string Notes17
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10228);
        }
    }
    public string Notes18
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10229);
        }
    }
    public string Notes19
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10230);
        }
    }
    public string Notes20
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10231);
        }
    }
    public string Notes21
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10232);
        }
    }
    public string Notes22
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10233);
        }
    }
    public string Notes23
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10234);
        }
    }
    public string Notes24
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10235);
        }
    }
    public string Notes25
    {
        get
        {
            return LanguageSetting.GetLanguageText(TextID.UI10236);
        }
    }

    /// <summary>
    /// Unlike the properties above, these are plain fields that hold whatever the Inspector or
    /// other code assigned. They get no language lookup.
    /// </summary>
    public string upgarde_head;
    public string upgarde_end;

    /// <summary>
    /// None reads UI10204, Army UI10205, Air UI10206 and All UI10362. Any other value falls through
    /// the switch and returns an empty string.
    /// </summary>
    public string GetBuildingTargetType(TargetType mTargetType)
    {
        string result = string.Empty;
        switch (mTargetType)
        {
            case TargetType.None:
                result = LanguageSetting.GetLanguageText(TextID.UI10204);
                break;
            case TargetType.Air:
                result = LanguageSetting.GetLanguageText(TextID.UI10206);
                break;
            case TargetType.Army:
                result = LanguageSetting.GetLanguageText(TextID.UI10205);
                break;
            case TargetType.All:
                result = LanguageSetting.GetLanguageText(TextID.UI10362);
                break;
        }
        return result;
    }

    /// <summary>
    /// Gold reads UI10237, Elixir UI10238 and Gems UI10239; any value outside these three returns
    /// an empty string.
    /// </summary>
    public string GetCoinType(CoinType mCoinType)
    {
        string result = string.Empty;
        switch (mCoinType)
        {
            case CoinType.Elixir:
                result = LanguageSetting.GetLanguageText(TextID.UI10238);
                break;
            case CoinType.Gold:
                result = LanguageSetting.GetLanguageText(TextID.UI10237);
                break;
            case CoinType.Gems:
                result = LanguageSetting.GetLanguageText(TextID.UI10239);
                break;
        }
        return result;
    }
}
