/*
 * Plays a short banner for a used skill: an icon rises from y 0, holds at stopPos while sub
 * effects and the name pop in, then fades and keeps rising. After mLiftTime seconds the object
 * hides itself. ShowSkillEffect reads the skill's JSON from Config, sets the name and icon, and
 * picks an entry of mEffectList from the id's last two digits. It then calls StartEffect, which
 * resets colours, tweens and timers. Update chooses among the three phases from the icon's y and
 * stopTimer.
 */
using UnityEngine;

using LitJson;
public class SkillEffectItem : MonoBehaviour
{
    /// <summary>
    /// Total seconds the banner lives, counted in mBornTime from StartEffect.
    /// </summary>
    public float mLiftTime = 2f;
    public float moveSpeed = 1f;
    public float stopPos = 100f;

    public float stopInterval = 0.5f;
    public UISprite mSkillIcon;
    public UILabel mSkillName;

    public Transform mSkillRoot;
	public UISprite mBackGround;
	
	public float mBornTime = 0;

    private bool isStart = false;
    private float stopTimer = 0;

    /// <summary>
    /// Index into mEffectList, taken from the skill id's last two digits minus one.
    /// </summary>
    private int effectIndex = 0;

    public GameObject[] mEffectList;
    public UILabel selectSkill;


    // Use this for initialization
    void Start()
    {

    }

	// Update is called once per frame
	void Update ()
	{
        if(isStart == false) return;

		mBornTime += Time.deltaTime;
        // Past mLiftTime the whole object is hidden, and only ShowSkillEffect or StartEffect sets
        // isStart again.
        if (mBornTime > mLiftTime)
        {
            mBornTime = 0;
            gameObject.SetActiveRecursively(false);
            isStart = false;
            return;
        }

        TweenScale ts;
		
        // Hold phase: once the icon reaches stopPos it is pinned there for stopInterval seconds
        // and its effect is switched on each frame.
        if (mSkillIcon.transform.localPosition.y >= stopPos && stopTimer < stopInterval)
		{
            stopTimer += Time.deltaTime;

            mSkillIcon.transform.localPosition = new Vector3(mSkillIcon.transform.localPosition.x, stopPos, mSkillIcon.transform.localPosition.z);

            // An effect with no children is played itself; otherwise each child is played and the
            // parent is left as it is.
            if (mEffectList[effectIndex].transform.childCount == 0)
            {
                ShowSubEffect(mEffectList[effectIndex]);
            }
            else
            {
                foreach (Transform child in mEffectList[effectIndex].transform)
                {
                    ShowSubEffect(child.gameObject);
                }
            }

            if (!mSkillName.gameObject.active)
            {
                mSkillName.gameObject.active = true;
                // The name starts at scale 200, and its TweenScale, if present, is restarted to
                // animate from there.
                mSkillName.transform.localScale = new Vector3(200, 200, 1);
                ts = mSkillName.GetComponent<TweenScale>();
                if (ts != null)
                {
                    ts.Reset();
                    ts.enabled = true;
                }
            }
		}else if(mSkillIcon.transform.localPosition.y.Equals(stopPos) && stopTimer > stopInterval)
        {
            if (mEffectList[effectIndex].transform.childCount == 0)
            {
                if (mEffectList[effectIndex].active)
                {
                    mEffectList[effectIndex].active = false;
                }
            }
            else
            {
                // A parent effect is deactivated with its children, so ShowSubEffect will start
                // them again next time.
                mEffectList[effectIndex].SetActiveRecursively(false);
            }

            // mSkillIcon, mBackGround and mSkillName each need a TweenColor component here.
            if(mSkillIcon.GetComponent<TweenColor>().enabled == false)
            {
                mSkillIcon.GetComponent<TweenColor>().Reset();
                mSkillIcon.GetComponent<TweenColor>().enabled = true;
            }

            if(mBackGround.GetComponent<TweenColor>().enabled == false)
            {
                mBackGround.GetComponent<TweenColor>().Reset();
                mBackGround.GetComponent<TweenColor>().enabled = true;
            }

            if (mSkillName.GetComponent<TweenColor>().enabled == false)
            {
                mSkillName.GetComponent<TweenColor>().Reset();
                mSkillName.GetComponent<TweenColor>().enabled = true;
            }


            mSkillIcon.transform.localPosition = new Vector3(mSkillIcon.transform.localPosition.x, mSkillIcon.transform.localPosition.y + moveSpeed * Time.deltaTime, mSkillIcon.transform.localPosition.z);
        }
		else
		{
			mSkillIcon.transform.localPosition = new Vector3(mSkillIcon.transform.localPosition.x, mSkillIcon.transform.localPosition.y + moveSpeed * Time.deltaTime, mSkillIcon.transform.localPosition.z);
		}
	}

    public void OnClick()
    {
       // The skill id comes from the text of the selectSkill label.
       string id = selectSkill.text.Trim();
        ShowSkillEffect(id);

    }

    public void StartEffect()
    {
        // Icon, background and name go back to opaque white with their fades off, and the icon
        // returns to y 0. Both timers are zeroed; mSkillRoot and mEffectList are left untouched.
        mSkillIcon.GetComponent<TweenColor>().enabled = false;
        mSkillIcon.color = Color.white;
        mSkillIcon.gameObject.active = true;
        mSkillIcon.transform.localPosition = new Vector3(mSkillIcon.transform.localPosition.x, 0, mSkillIcon.transform.localPosition.z);


        mBackGround.gameObject.active = true;
        mBackGround.color = Color.white;
        mBackGround.GetComponent<TweenColor>().enabled = false;

        mSkillName.color = Color.white;
        mSkillName.GetComponent<TweenColor>().enabled = false;

        isStart = true;
        stopTimer = 0;
        mBornTime = 0;
    }

    public void ShowSkillEffect(string skillID)
    {
        if(string.IsNullOrEmpty(skillID))
        {
            return;
        }
        string skillBriefInfo = Config.GetString(skillID);
        // An empty Config entry returns before anything on the item changes.
        if(string.IsNullOrEmpty(skillBriefInfo))
        {
            return;
        }
        JsonData skillData = JsonMapper.ToObject<JsonData>(skillBriefInfo);
        // A language value of 0 picks chineseName; any other value picks englishName.
        mSkillName.text = ((int)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0 ? (string)skillData["chineseName"] : (string)skillData["englishName"]);
        mSkillIcon.spriteName = skillID;
        // An id ending in "03" gives index 2. An id shorter than two characters, or not ending in
        // two digits, makes Substring or int.Parse throw.
        effectIndex = int.Parse(skillID.Substring(skillID.Length - 2)) - 1;
        
        // An index out of range returns without StartEffect, though the name and icon set above
        // stay changed.
        if(effectIndex < 0 || effectIndex >= mEffectList.Length)
        {
            effectIndex = 0;
            return;
        }
        StartEffect();
    }

    private void ShowSubEffect(GameObject obj)
    {
        // Objects already active are skipped, so the per-frame calls in the hold phase start each
        // tween only once.
        if(obj.active == true)
        {
            return;
        }

        obj.active = true;

        // Each kind of tween found on the object is reset and enabled, so one object can carry
        // several.
        TweenScale ts = obj.GetComponent<TweenScale>();
        if(ts != null)
        {
            ts.Reset();
            ts.enabled = true;
        }

        TweenScaleEx tse = obj.GetComponent<TweenScaleEx>();
        if(tse != null)
        {
            tse.Reset();
            tse.enabled = true;
        }

        TweenColorEx tcs = obj.GetComponent<TweenColorEx>();
        if (tcs != null)
        {
            tcs.Reset();
            tcs.enabled = true;
        }
        TweenColor tcsc = obj.GetComponent<TweenColor>();
        if (tcsc != null)
        {
            tcsc.Reset();
            tcsc.enabled = true;
        }

        TweenPositionEx tps = obj.GetComponent<TweenPositionEx>();
        if (tps != null)
        {
            tps.Reset();
            tps.enabled = true;
        }
        TweenPosition tpss = obj.GetComponent<TweenPosition>();
        if (tpss != null)
        {
            tpss.Reset();
            tpss.enabled = true;
        }
    }
}
