/*
 * Drives one hero slot in the hero list. SetItemInfo puts the slot in one of three states:
 * "Locked", empty, or a hero UID. A hero UID shows the portrait, level, star frame, fight sign
 * and, when reviverTime is in the future, a revive countdown. Update ticks that countdown once per
 * second. A click on a locked slot offers a slot extension, and a click on a hero shows it in the
 * upgrade sub-form if that is open, otherwise in the hero form. The revive button offers to pay
 * gems for the remaining seconds; on OK, spending goes through ToolsManagers, whose success
 * callback revives the hero.
 */
using System;
using System.Text;
using UnityEngine;
using LitJson;

public class HeroItemScript : MonoBehaviour
{
    private FormHero form_hero;
    public string mHeroUID = string.Empty;

    public UISprite sprite_Bg;
    public GameObject sprite_BgLight;
    public UISprite sprite_Photo;
    public UISprite sprite_Locked;
    public UILabel label_Level;
    public UILabel label_FightSign;

    public GameObject powerBarRoot;
    public UILabel label_CD_Text;

    /// <summary>
    /// Seconds left before revive. Any negative value means no countdown, and Update then does
    /// nothing.
    /// </summary>
    private int reviverCD = -1;
    /// <summary>
    /// Starts at 2 so the first tick refreshes at once. After that it must build up past 1 second
    /// before the next decrement. SetItemInfo does not reset it.
    /// </summary>
    private float tickTime = 2.0f;

    void Awake()
    {
        GameObject tFormRoot = GameObject.FindWithTag("formHero");
        if (tFormRoot != null)
        {
            form_hero = tFormRoot.GetComponent<FormHero>();
        }
    }

    void Update()
    {
        if (reviverCD < 0)
        {
            return;
        }

        // Example with reviverCD 3: the label shows 3, 2, 1 and 0 about a second apart, then the
        // counter reaches -1 and the bar is hidden.
        if (tickTime < 1.0f)
        {
            tickTime += Time.deltaTime;
            return;
        }

        tickTime = 0f;
        label_CD_Text.text = WJ_Math.FormatTime(reviverCD);
        reviverCD--;

        if (reviverCD < 0)
        {
            powerBarRoot.SetActiveRecursively(false);
        }
    }

    public void SetItemInfo(string heroUID)
    {
        mHeroUID = heroUID;
        sprite_BgLight.active = false;
        // Re-enabled on every call because the empty state disables the component to stop Update.
        this.enabled = true;
        if (heroUID == "Locked")
        {
            label_Level.gameObject.active = false;
            label_FightSign.gameObject.active = false;
            sprite_Photo.gameObject.active = false;
            this.sprite_Bg.spriteName = "hero_frame_1";
            sprite_Locked.gameObject.active = true;
            powerBarRoot.SetActiveRecursively(false);
            return;
        }

        sprite_Locked.gameObject.active = false;

        if (string.IsNullOrEmpty(heroUID))
        {
            this.label_Level.gameObject.active = false;
            this.label_FightSign.gameObject.active = false;
            this.sprite_Photo.gameObject.active = false;
            this.sprite_Bg.spriteName = "hero_frame_1";
            powerBarRoot.SetActiveRecursively(false);
            this.enabled = false;
            return;
        }

        PlayerInfoForUI tmpPlayer = PlayerInfoForUI.GetSingleton();
        // For an unknown UID the portrait, level and frame keep whatever the slot showed before.
        if (!tmpPlayer.heroInfoMap.ContainsKey(heroUID))
        {
            return;
        }

        HeroInfoForUI tmpInfo = tmpPlayer.heroInfoMap[heroUID];

        sprite_Photo.spriteName = tmpInfo.name;
        sprite_Photo.gameObject.active = true;
        label_Level.text = "Lv:" + tmpInfo.curLevel;
        label_Level.gameObject.active = true;
        // The frame sprite follows the star level, for example "hero_frame_3".
        sprite_Bg.spriteName = "hero_frame_" + tmpInfo.starLevel;

        if (tmpInfo.onFight.Equals("NONE"))
        {
            label_FightSign.gameObject.active = false;
        }
        else
        {
            label_FightSign.gameObject.active = true;
        }

        if (string.IsNullOrEmpty(tmpInfo.reviverTime))
        {
            reviverCD = -1;
            powerBarRoot.SetActiveRecursively(false);
        }
        else
        {
            // One tick is 100 ns. Integer division truncates to whole seconds, so 95,000,000 ticks
            // gives 9. A reviverTime that DateTime.Parse cannot read throws FormatException.
            long tmp = (DateTime.Parse(tmpInfo.reviverTime) - DateTime.Now).Ticks;
            if (tmp > 0)
            {
                // 一秒有10,000,000刻度
                reviverCD = (int)(tmp / 10000000);
                powerBarRoot.SetActiveRecursively(true);
                label_CD_Text.text = WJ_Math.FormatTime(reviverCD);
            }
            else
            {
                reviverCD = -1;
                powerBarRoot.SetActiveRecursively(false);
            }
        }
    }

    public void ShowHeroInfo(string heroUID)
    {
        if (heroUID == "Locked")
        {
            string title = LanguageSetting.GetLanguageText(TextID.UI10519);
            string message = string.Empty;

            // Uses the same result codes as equipment slots, but here -1 and -2 appear as red
            // broadcasts instead of a notice.
            int canExtend = PlayerInfoForUI.GetSingleton().CanExtendHeroSlot();
            if (canExtend >= 0)
            {
                message = LanguageSetting.GetLanguageText(TextID.UI10520, canExtend, PlayerInfoForUI.GetSingleton().ExtendCount);
                CommonNotice.self.onBtnOKClick = ExtendHeroSlot;
                CommonNotice.ShowNotice(message, title);
            }
            else if (canExtend == -1)
            {
                BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10521),Color.red);
            }
            else if (canExtend == -2)
            {
                BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10210), Color.red);
            }

            return;
        }

        if (string.IsNullOrEmpty(heroUID))
        {
            return;
        }

        if (form_hero == null)
        {
            return;
        }

        // Refreshes with update true so the panel redraws even for the hero already shown.
        if (form_hero.subUpgradeForm.isOpen)
        {
            form_hero.subUpgradeForm.GetComponent<FormHeroUpdate>().ShowHeroInfo(heroUID, true);
        }
        else
        {
            form_hero.ShowHeroInfo(heroUID, true);
        }

        if (form_hero.selectedHeroItem != null)
        {
            form_hero.selectedHeroItem.sprite_BgLight.active = false;
        }

        sprite_BgLight.active = true;
        form_hero.selectedHeroItem = this;
    }

    void OnClick()
    {
        this.ShowHeroInfo(mHeroUID);
    }

    public void ExtendHeroSlot()
    {
        PlayerInfoForUI.GetSingleton().ExtendHeroSlot();
        BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10551), Color.green);
    }

    //英雄复活
    private void OnReviverBtnClick()
    {
        if (reviverCD <= 0)
        {
            return;
        }

        int needGemsCount = WJ_Math.CalculateTimeConvertGemsCount(reviverCD);
        CommonNotice.self.onBtnOKClick = OnCommonOk;

        HeroInfoForUI tmpInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(mHeroUID);
        if (tmpInfo == null)
        {
            return;
        }

        string tHeroConfig = Config.GetString(tmpInfo.name + "_" + tmpInfo.starLevel);
        if (string.IsNullOrEmpty(tHeroConfig))
        {
            return;
        }

        JsonData tmpHeroJD = JsonMapper.ToObject<JsonData>(tHeroConfig);

        string tmpHeroName = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)tmpHeroJD["chineseName"] : (string)tmpHeroJD["englishName"];

        CommonNotice.ShowNotice(LanguageSetting.GetLanguageText(TextID.UI10552, needGemsCount, tmpHeroName), string.Empty);
    }

    /// <summary>
    /// Recomputes the cost from reviverCD at confirmation, since the countdown keeps running while
    /// the notice is open.
    /// </summary>
    private void OnCommonOk()
    {
        if (reviverCD <= 0)
        {
            return;
        }

        int needGemsCount = WJ_Math.CalculateTimeConvertGemsCount(reviverCD);
        if (ToolsManagers.self != null)
        {
            // Subscribes before UseMoney. ReviverHero unsubscribes itself, so each confirmation
            // triggers at most one revive.
            ToolsManagers.self.SuccessCallBack += ReviverHero;
            ToolsManagers.self.UseMoney(needGemsCount, CoinType.Gems);
        }
    }

    private void ReviverHero()
    {
        if (ToolsManagers.self != null)
        {
            ToolsManagers.self.SuccessCallBack -= ReviverHero;
        }
        // The countdown is cleared only if HeroInfoForUI.ReviverHero reports success.
        if (HeroInfoForUI.ReviverHero(mHeroUID))
        {
            reviverCD = -1;
            powerBarRoot.SetActiveRecursively(false);
            BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10554), Color.green);
        }
    }
}
