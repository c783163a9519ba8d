/*
 * Runs the hero star-upgrade sub-panel. It shows one hero's name, star level, star-experience bar,
 * stats and big image, and keeps a list of hero UIDs chosen as food to be devoured. Open moves the
 * panel to the origin and refills the food slots. Close moves it off screen, unloads the big image
 * texture and empties the selection. While the hero is below five stars, ShowHeroInfo previews
 * what the selected food would give by applying its experience to a clone of the hero.
 * OnEatFoodClick hands the hero and the selection to HeroUpgradeEffect, which performs the devour.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class FormHeroUpdate : MonoBehaviour
{
    private Transform mTransform;

    public GameObject mParentForm;

    /// <summary>
    /// ShowHeroInfo compares against this to skip redundant refreshes, and UpdateGetStarExp uses it
    /// as the hero receiving the experience.
    /// </summary>
    public string mCurHeroID = string.Empty;
    public GameObject mHeroBigImage;

    public UISprite[] spriteStars;
    public UILabel labelName;
    public UILabel labelCurLevel;
    public UILabel labelPropHP;
    public UILabel labelPropDPS;
    public UISprite spriteType;
    public UILabel labelBarValue;
    public UISlider experienceBar;

    public UILabel labelAddStarExp;
    public UILabel labelAddHp;
    public UILabel labelAddDps;
    public UILabel mBtnEatText;

    public GameObject[] mStars;
    public GameObject objMaxLevel;
    public GameObject objBtns;

    public HeroUpgradeEffect upgradeEffect;

    /// <summary>
    /// Indexed by HeroInfoForUI.type, so the type must be 0, 1 or 2.
    /// </summary>
    private string[] mHeroTypes = { "power", "agility", "brains" };
    public ChooseHero chooseHero;

    /// <summary>
    /// Order matters: entry i fills mFoodList slot i. The list is cleared on Close and after each
    /// devour.
    /// </summary>
    public List<string> selectedHeroList = new List<string>();
    public bool isOpen = false;

    public ChooseHeroItemScript[] mFoodList;

    void Awake()
    {
        this.mTransform = this.transform;
    }

    void Start()
    {
        this.mBtnEatText.text = LanguageSetting.GetLanguageText(TextID.UI10511);
    }

    public void Open()
    {
        isOpen = true;
        // The panel is shown and hidden by moving it, not by deactivating it: y 0 is visible and y
        // -2000 is off screen.
        mTransform.localPosition = new Vector3(0f, 0f, 0f);
        UpdateFoodList();
    }

    /// <summary>
    /// Passes update true so the hero is redrawn even if it is the one already shown.
    /// </summary>
    public void Open(string heroID)
    {
        Open();
        ShowHeroInfo(heroID, true);
    }

    public void Close()
    {
        // Releases the Resources texture that ShowHeroInfo loaded, so it does not stay in memory
        // while the panel is hidden.
        if (mHeroBigImage.renderer.material.mainTexture != null)
        {
            Resources.UnloadAsset((Texture)mHeroBigImage.renderer.material.mainTexture);
        }

        isOpen = false;
        mTransform.localPosition = new Vector3(0f, -2000f, 0f);
        selectedHeroList.Clear();
    }

    public void OnAddFoodClick()
    {
        chooseHero.Open(this);
    }

    public void OnEatFoodClick()
    {
        // With nothing selected there is nothing to devour, so no effect is started.
        if (selectedHeroList.Count == 0)
        {
            return;
        }

        // InitForm applies the devour to the player data and starts the animation. The selection
        // is cleared afterwards so that every food slot falls back to "Locked".
        upgradeEffect.InitForm(mCurHeroID, selectedHeroList);
        selectedHeroList.Clear();
        UpdateFoodList();
    }

    /// <summary>
    /// When update is false and the hero is already shown, nothing happens. mCurHeroID is set
    /// before the lookups, so an unknown hero or a missing config still changes the recorded ID but
    /// leaves the UI as it was.
    /// </summary>
    public void ShowHeroInfo(string heroID, bool update = false)
    {
        if (!update && heroID == mCurHeroID)
        {
            return;
        }

        mCurHeroID = heroID;

        PlayerInfoForUI tmpPlayer = PlayerInfoForUI.GetSingleton();
        if (!tmpPlayer.heroInfoMap.ContainsKey(heroID))
        {
            return;
        }

        HeroInfoForUI tmpInfo = tmpPlayer.heroInfoMap[heroID];
        if (tmpInfo == null)
        {
            return;
        }

        // The config holds one JSON entry per hero and star level, keyed like "name_3" for star
        // level 3.
        string tHeroConfig = Config.GetString(tmpInfo.name + "_" + tmpInfo.starLevel);
        if (string.IsNullOrEmpty(tHeroConfig))
        {
            return;
        }

        JsonData tmpHeroJD = JsonMapper.ToObject<JsonData>(tHeroConfig);

        labelName.text = Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese ? (string)tmpHeroJD["chineseName"] : (string)tmpHeroJD["englishName"];
        labelCurLevel.text = LanguageSetting.GetLanguageText(TextID.UI10565) + ":" + tmpInfo.starLevel;
        spriteType.spriteName = mHeroTypes[tmpInfo.type];

        // Guards against division by zero. Example: 30/120 gives 0.25. When upStarExp is 0 the
        // slider keeps its previous value but the text still reads "30/0".
        if (tmpInfo.upStarExp != 0)
        {
            experienceBar.sliderValue = (float)tmpInfo.starExp / (float)tmpInfo.upStarExp;
        }
        labelBarValue.text = tmpInfo.starExp + "/" + tmpInfo.upStarExp;

        // Unloads the previous hero's texture before the new one is loaded, so switching heroes
        // does not accumulate textures.
        Texture tex = mHeroBigImage.renderer.material.mainTexture;
        if (tex != null)
        {
            Resources.UnloadAsset(tex);
        }
        tex = Resources.Load("Images/BigHeroImage/" + tmpInfo.name) as Texture;
        if (tex != null)
        {
            mHeroBigImage.renderer.material.mainTexture = tex;
        }

        // 显示星级
        ShowStarLevel(tmpInfo.starLevel);

        // Star level 5 counts as max. The branch that is not at max also runs the experience
        // preview, so it must come after ShowStarLevel has reset the star animations.
        ShowMaxLevel(tmpInfo.starLevel == 5);

        ShowPropInfo(heroID);
    }

    /// <summary>
    /// Example: with 2 heroes selected and 5 slots, slots 0 and 1 show those heroes and slots 2 to
    /// 4 are set to "Locked".
    /// </summary>
    public void UpdateFoodList()
    {
        for (var i = 0; i < mFoodList.Length; i++)
        {
            if (i < selectedHeroList.Count)
            {
                mFoodList[i].SetItemInfo(selectedHeroList[i]);
            }
            else
            {
                mFoodList[i].SetItemInfo("Locked");
            }
        }
    }

    /// <summary>
    /// Adds up getDevourHeroExp for each selected hero. The sum is applied to a Clone so the real
    /// hero data is unchanged, and the clone is then compared with the original to show the gains.
    /// </summary>
    private void UpdateGetStarExp()
    {
        int sumStarExp = 0;
        for (var i = 0; i < selectedHeroList.Count; i++)
        {
            sumStarExp += PlayerInfoForUI.GetSingleton().getDevourHeroExp(mCurHeroID, selectedHeroList[i]);
        }

        if (sumStarExp > 0)
        {
            HeroInfoForUI tHero = PlayerInfoForUI.GetSingleton().GetHeroInfo(mCurHeroID);
            // 如果有升级
            HeroInfoForUI tmpHero = tHero.Clone();
            tmpHero.AddStarExp(sumStarExp);

            labelAddStarExp.text = "+ " + sumStarExp;
            labelAddStarExp.gameObject.active = true;

            // HP and DPS gains appear only when a star is gained. Example: going from 2 to 4 stars
            // lights mStars[2] and mStars[3] and starts their LightArrowScript.
            if (tmpHero.starLevel > tHero.starLevel)
            {
                labelAddHp.text = "+ " + (tmpHero.hp - tHero.hp);
                labelAddDps.text = "+ " + (tmpHero.dps - tHero.dps);
                labelAddHp.gameObject.active = true;
                labelAddDps.gameObject.active = true;

                // 显示升级星星
                for (var i = tHero.starLevel; i < tmpHero.starLevel; i++)
                {
                    mStars[i].gameObject.active = true;
                    mStars[i].GetComponent<LightArrowScript>().Begin();
                }
            }
            else
            {
                labelAddHp.gameObject.active = false;
                labelAddDps.gameObject.active = false;
            }
        }
        else
        {
            labelAddStarExp.gameObject.active = false;
            labelAddHp.gameObject.active = false;
            labelAddDps.gameObject.active = false;
        }
    }

    public void UpdateShowInfo()
    {
        ShowHeroInfo(mCurHeroID, true);
    }

    // 显示星级
    private void ShowStarLevel(int starLevel)
    {
        int leng = mStars.Length;
        for (var i = 0; i < leng; i++)
        {
            if (i < starLevel)
            {
                mStars[i].active = true;
            }
            else
            {
                mStars[i].active = false;
            }

            mStars[i].GetComponent<LightArrowScript>().Stop();
        }
    }

    /// <summary>
    /// Shows each stat as its base value plus the bonus from GetHeroAddProp. The number is wrapped
    /// in the NGUI colour tags [E9E329]…[-].
    /// </summary>
    private void ShowPropInfo(string heroUID)
    {
        HeroInfoForUI tInfo;
        if (!PlayerInfoForUI.GetSingleton().heroInfoMap.TryGetValue(heroUID, out tInfo))
        {
            return;
        }

        // 技能加成数据
        int extraDPS = PlayerInfoForUI.GetSingleton().GetHeroAddProp(heroUID, "dps");
        int extraHP = PlayerInfoForUI.GetSingleton().GetHeroAddProp(heroUID, "hp");

        int tmpDPS = tInfo.dps + extraDPS;
        int tmpHP = tInfo.hp + extraHP;

        labelPropDPS.text = LanguageSetting.GetLanguageText(TextID.UI10325)+"       [E9E329]" + tmpHP + "[-]";
        labelPropHP.text = LanguageSetting.GetLanguageText(TextID.UI10086) + ": [E9E329]" + tmpDPS + "[-]";
    }

    // 已经满级: 真，没有: 假
    private void ShowMaxLevel(bool isMaxLevel)
    {
        if (isMaxLevel)
        {
            objMaxLevel.active = true;
            objBtns.transform.localPosition = new Vector3(0f, -2000f, 0f);
            labelAddStarExp.gameObject.active = false;
            labelAddHp.gameObject.active = false;
            labelAddDps.gameObject.active = false;
        }
        else
        {
            objMaxLevel.active = false;
            objBtns.transform.localPosition = new Vector3(0f, 0f, 0f);
            UpdateGetStarExp();
        }
    }

    /// <summary>
    /// Tells whether a hero UID is already in the food selection.
    /// </summary>
    public bool InSeletedFoodList(string heroUID)
    {
        return selectedHeroList.Contains(heroUID);
    }
}
