/*
 * Plays the devour animation and then the result screen. InitForm records the main hero's old star
 * level, HP, DPS and experience, then calls DevourHero, which changes the player data at once;
 * everything after that only animates toward the result. Update waits about 0.9 s before enabling
 * the food fly tweens and moves the shown experience toward mTargetExp by showSpeed each frame.
 * OnEatHero hides the food and sets the first target. OnSliderChange, at a full bar, raises the
 * cached star level and carries the leftover experience into the next level. ShowResult shows the
 * before and after values, and Return refreshes the hero list and hides the effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeroUpgradeEffect : MonoBehaviour
{
    public Transform form_hero;
    public GameObject mEffect;
    public GameObject mResult;

    public UILabel mGetExpText;
    public UILabel mExpBarText;
    public UISlider mProgressBar;

    public GameObject mMainHero;
    public GameObject mResultHero;
    public GameObject mEatHeroParent;
    public Transform[] mEatHeros;
    public UISprite[] mStars;

    private bool bShowResult = false;
    private int mTargetExp = 0;
    private int addStarExp = 0;
    private int starExp = 0;
    private int upStarExp = 0;
    private int showStarExp = 0;
    private int oldStarLevel = 0;
    private int cacheHeroStarLevel = 0;
    private int oldDPS = 0;
    private int oldHP = 0;

    public UISprite[] mOldStars;
    public UISprite[] mNewStars;
    public UILabel mResultBarText;
    public UISlider mResultBar;
    public UILabel mOldDPS;
    public UILabel mNewDPS;
    public UILabel mOldHP;
    public UILabel mNewHP;

    private float mDelayTime = -1f;
    private float mStartTime = 1f;
    private int showSpeed = 5;

    private string mainHeroUID = string.Empty;

    /// <summary>
    /// Reapplied to the main hero image on every InitForm before its scale tween is reset.
    /// </summary>
    private Vector3 cacheMainHeroScale = new Vector3(30000f, 40000f, 0f);

    void OnEnable()
    {
        // The layout is written only for exactly five food slots: one top, two upper sides and two
        // lower sides.
        if (mEatHeros.Length != 5)
        {
            return;
        }

        for (var i = 0; i < mEatHeros.Length; i++)
        {
            TweenPosition tFly = mEatHeros[i].GetComponent<TweenPosition>();
            if (tFly != null)
            {
                tFly.Reset();
                tFly.enabled = false;
            }
        }

        mEatHeros[0].localPosition = new Vector3(0f, 180f, 0f);
        mEatHeros[1].localPosition = new Vector3(-170f, 70f, 0f);
        mEatHeros[2].localPosition = new Vector3(-120f, -140f, 0f);
        mEatHeros[3].localPosition = new Vector3(120f, -140f, 0f);
        mEatHeros[4].localPosition = new Vector3(170f, 70f, 0f);
    }

    void Update()
    {
        // mDelayTime is positive only while waiting. It counts from 0.1 up to mStartTime (1), then
        // the tweens start and it is set to -1.
        if (mDelayTime > 0f)
        {
            if (mDelayTime < mStartTime)
            {
                mDelayTime += Time.deltaTime;
            }
            else
            {
                for (var i = 0; i < mEatHeros.Length; i++)
                {
                    TweenPosition tFly = mEatHeros[i].GetComponent<TweenPosition>();
                    if (tFly != null)
                    {
                        tFly.enabled = true;
                    }
                }
                mDelayTime = -1f;
            }
        }

        // Example: a gain of 250 gives showSpeed ceil(2.5) = 3, so going from 100 to a target of
        // 200 takes 34 frames, with the last step capped at 200.
        if (showStarExp < mTargetExp)
        {
            showStarExp += showSpeed;
            if (showStarExp >= mTargetExp)
            {
                showStarExp = mTargetExp;
            }

            mProgressBar.sliderValue = (float)showStarExp / (float)upStarExp;
            mExpBarText.text = showStarExp + "/" + upStarExp;
        }
    }

    public void InitForm(string heroUID, List<string> targetList)
    {
        PlayerInfoForUI tmpPlayer = PlayerInfoForUI.GetSingleton();

        HeroInfoForUI mainHero = tmpPlayer.GetHeroInfo(heroUID);
        if (mainHero == null)
        {
            return;
        }

        mainHeroUID = heroUID;

        // Reactivates the whole effect, including any food slots hidden last time, before the
        // result part is turned off again.
        base.gameObject.SetActiveRecursively(true);
        mResult.SetActiveRecursively(false);
        mDelayTime = 0.1f;
        mStartTime = 1f;
        mTargetExp = 0;
        addStarExp = 0;
        starExp = 0;
        upStarExp = 0;
        bShowResult = false;
        cacheHeroStarLevel = mainHero.starLevel;

        Texture tex;
        tex = Resources.Load("Images/BigHeroImage/" + mainHero.name) as Texture;
        if (tex != null)
        {
            mMainHero.renderer.material.mainTexture = tex;
        }
        mMainHero.transform.localScale = cacheMainHeroScale;
        TweenScaleEx tmpTweenScale = mMainHero.gameObject.GetComponent<TweenScaleEx>();
        if (tmpTweenScale != null)
        {
            tmpTweenScale.Reset();
            tmpTweenScale.enabled = false;
        }
        mEatHeroParent.transform.rotation = Quaternion.identity;
        // Each slot with a matching entry shows that food hero and has its rotation reset. Slots
        // beyond the list are hidden.
        for (var i = 0; i < mEatHeros.Length; i++)
        {
            if (i < targetList.Count)
            {
                // 初始化吃掉的英雄
                ChooseHeroItemScript item = mEatHeros[i].GetComponentInChildren<ChooseHeroItemScript>();
                if (item == null)
                {
                    continue;
                }
                item.SetItemInfo(targetList[i]);
                mEatHeros[i].rotation = Quaternion.identity;
            }
            else
            {
                mEatHeros[i].gameObject.SetActiveRecursively(false);
            }
        }

        ShowStars(mStars, cacheHeroStarLevel);

        // 显示数据到UI
        starExp = mainHero.starExp;
        showStarExp = starExp;
        upStarExp = mainHero.upStarExp;
        mExpBarText.text = starExp + "/" + upStarExp;
        mProgressBar.sliderValue = (float)starExp / (float)upStarExp;

        oldStarLevel = cacheHeroStarLevel;
        oldHP = mainHero.hp;
        oldDPS = mainHero.dps;

        // DevourHero returns the experience gained. Example: starExp 80, upStarExp 100 and a gain
        // of 50 give 130, which is at least 100, so bShowResult is set.
        addStarExp = tmpPlayer.DevourHero(mainHeroUID, targetList);
        // Steps of about 1% of the gain make the fill take roughly 100 frames, whatever the
        // amount.
        showSpeed = Mathf.CeilToInt((float)addStarExp * 0.01f);
        starExp += addStarExp;
        mGetExpText.text = LanguageSetting.GetLanguageText(TextID.UI10527, addStarExp);
        if (starExp >= upStarExp)
        {
            bShowResult = true;
        }
    }

    private void ShowStars(UISprite[] stars, int starLevel)
    {
        for (var i = 0; i < stars.Length; i++)
        {
            if (i < starLevel)
            {
                stars[i].gameObject.active = true;
            }
            else
            {
                stars[i].gameObject.active = false;
            }
        }
    }

    public void OnEatHero()
    {
        mEatHeroParent.SetActiveRecursively(false);
        UpdateTargetExp();
    }

    /// <summary>
    /// At a full bar the cached star level goes up by one. At level 5 the animation stops.
    /// Otherwise the threshold is subtracted (130 − 100 leaves 30), the next level's threshold is
    /// fetched and the bar restarts from 0.
    /// </summary>
    public void OnSliderChange(float sliderValue)
    {
        if (sliderValue == 1f)
        {
            cacheHeroStarLevel++;
            ShowStars(mStars, cacheHeroStarLevel);
            HeroInfoForUI tmpInfo = PlayerInfoForUI.GetSingleton().GetHeroInfo(mainHeroUID);
            if (tmpInfo == null)
            {
                return;
            }
            if (cacheHeroStarLevel == 5)
            {
                return;
            }
            starExp -= upStarExp;
            upStarExp = HeroInfoForUI.GetUpStarLevelExp(tmpInfo.name, cacheHeroStarLevel);
            UpdateTargetExp();
            showStarExp = 0;
            mProgressBar.sliderValue = 0f;
        }
    }

    /// <summary>
    /// Clamps the target to the current level's threshold, so the bar stops at exactly full when
    /// there is more experience than the level holds.
    /// </summary>
    private void UpdateTargetExp()
    {
        if (starExp > upStarExp)
        {
            mTargetExp = upStarExp;
        }
        else
        {
            mTargetExp = starExp;
        }
    }

    /// <summary>
    /// True only when the gain reached the next level's threshold. ShowResult clears it.
    /// </summary>
    public bool IsShowResult()
    {
        return bShowResult;
    }

    /// <summary>
    /// The new values are read again from the player data that DevourHero already changed. The old
    /// values are the ones InitForm stored.
    /// </summary>
    public void ShowResult()
    {
        bShowResult = false;

        mEffect.SetActiveRecursively(false);
        mResult.SetActiveRecursively(true);

        HeroInfoForUI mainHero = PlayerInfoForUI.GetSingleton().GetHeroInfo(mainHeroUID);
        if (mainHero == null)
        {
            return;
        }

        Texture tex;
        tex = Resources.Load("Images/BigHeroImage/" + mainHero.name) as Texture;
        if (tex != null)
        {
            mResultHero.renderer.material.mainTexture = tex;
        }
        ShowStars(mOldStars, oldStarLevel);
        ShowStars(mNewStars, mainHero.starLevel);

        mResultBarText.text = mainHero.starExp + "/" + mainHero.upStarExp;
        mResultBar.sliderValue = (float)mainHero.starExp / (float)mainHero.upStarExp;

        mOldDPS.text = oldDPS.ToString();
        mOldHP.text = oldHP.ToString();

        mNewDPS.text = mainHero.dps.ToString();
        mNewHP.text = mainHero.hp.ToString();
    }

    /// <summary>
    /// Asks FormHero to refresh its hero list for the main hero before the effect is hidden.
    /// </summary>
    public void Return()
    {
        form_hero.GetComponent<FormHero>().UpdateHeroList(mainHeroUID);
        gameObject.SetActiveRecursively(false);
    }
}
