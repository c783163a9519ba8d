/*
 * Shows one soldier in the research list with its level, lock state, tip and upgrade cost read
 * from config, and passes clicks to the parent ResearchUI. SetItemInfo must run first, because it
 * sets the state that Update and OnClick read.
 */
using UnityEngine;
using LitJson;
public class SoldierItem : MonoBehaviour {

	public ResearchUI mParentForm;
	public UISprite mIcon;
	public UILabel mLevelText;
	public UILabel mTips;
	public GameObject mLock;
	public GameObject mMask;
	public GameObject mCostRoot;
	public UILabel mCostText;
	public GameObject mCostIcon;

	private string mSoldierID;
	private SoldierState mState;
	private JsonData mJD;
	/// <summary>
	/// Direction of the alpha pulse: -1 fades out, 1 fades in.
	/// </summary>
	private int dir = -1;
	void Start () 
	{
	}
	
	void Update () 
	{
		if(!mState.Equals(SoldierState.STATE_UPDATING))
			return;
		// While upgrading, alpha moves one unit per second between 1 and about 0.2, so a fade from
		// full takes about 0.8 seconds.
		float alpha = mIcon.color.a + Time.deltaTime * dir;
		if(alpha >= 1)
		{
			alpha = 1;
			dir = -1;
		}
		else if(alpha < 0.2f)
		{
			dir = 1;
		}
		mIcon.color = new Color(mIcon.color.r,mIcon.color.g,mIcon.color.b,alpha);
	}
	
	public void SetItemInfo(string soldierID, SoldierState state, int level)
	{
		mSoldierID = soldierID;
		mState = state;
		// Config entries are keyed by id and level, for example id_3. A missing entry returns
		// early and leaves the previous display.
		string jsonValue = Config.GetString(mSoldierID + "_" + level);
		if(string.IsNullOrEmpty(jsonValue))
			return;
		mJD = JsonMapper.ToObject<JsonData>(jsonValue);
		int top = (int)mJD["sTopLevel"];
		mIcon.spriteName = "Icon_" + soldierID;
		mIcon.color = Color.white;
		mLevelText.text = "lv." + level;
		if(mState.Equals(SoldierState.STATE_LOCK))
		{
			mLock.active = true;
			mMask.active = true;
			mTips.gameObject.active = false;
			mCostRoot.SetActiveRecursively(false);
			return;
		}
		else if(mState.Equals(SoldierState.STATE_LEVEL_LIMIT))
		{
			mLock.active = false;
			mMask.active = true;
			// Level-limited: the tip names the laboratory level needed.
			int limitLevel = (int)mJD["spLaboratoryLevel"];
			mTips.text = LanguageSetting.GetLanguageText(TextID.UI10562, limitLevel);
			mTips.gameObject.active = true;
			mCostRoot.SetActiveRecursively(false);
			return;
		}
		mCostRoot.SetActiveRecursively(true);
		int cost = (int)mJD["spUpgradePrice"];
		// At the top level there is no upgrade: cost becomes 0 and the max-level text replaces the
		// price.
		if(level == top)
		{
			cost = 0;
			mCostIcon.SetActiveRecursively(false);
			mCostText.text = LanguageSetting.GetLanguageText(TextID.UI10568);
		}
		else
		{
			mCostText.text = cost.ToString();
			mCostIcon.SetActiveRecursively(true);	
		}
		// Red marks a price above the player's elixirs.
		if(cost > Map.TotalElixirs)
		{
			mCostText.color = Color.red;
		}
		else
		{
			mCostText.color = Color.white;
		}
		mLock.active = false;
		mMask.active = false;
		mTips.gameObject.active = false;
	}
	
	void OnClick()
	{
		if(mState.Equals(SoldierState.STATE_LOCK))
			return;
		else if(mState.Equals(SoldierState.STATE_LEVEL_LIMIT))
		{
			// A level-limited item repeats its tip as a red broadcast instead of opening details.
			BroadcastText.self.ShowBroadCast(mTips.text, Color.red);
			return;
		}
		
		mParentForm.ShowSoldierDetailInfo(mSoldierID);
	}
}
