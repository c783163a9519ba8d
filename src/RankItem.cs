/*
 * Displays one ranking row. A click selects the row and shows the parent form's visit button, and
 * a drag hides that button.
 */
using UnityEngine;
public class RankItem : MonoBehaviour {

	
	public Transform rankItemPool;
	public Transform visitItem;
	public RankFormScript mParentForm;
	public UISprite mRankIcon;
	public UILabel mRankText;
	public UILabel mLevelText;
	public UILabel mNickName;
	public UILabel mCupNum;
	public UISlicedSprite mSelectBG;
	public string mUserName;
	
	
	public void InitRankItem(RankInfo rankInfo)
	{
		if(rankInfo == null)
		{
			Debug.Log("rankInfo == null");
			gameObject.SetActiveRecursively(false);
			// A null entry hides the row and parks it under rankItemPool without filling any
			// labels.
			transform.parent = rankItemPool;
			return;
		}
		mUserName = rankInfo.userName;
		// The rank comes from the last three characters of the name set by RankFormScript, for
		// example RankItem_10004 gives 4.
		int rank = int.Parse(gameObject.name.Substring(gameObject.name.Length - 3));
		// Ranks 1 to 3 show the medal sprites rank_1 to rank_3 instead of a number.
		if(rank <= 3)
		{
			mRankIcon.spriteName = "rank_" + rank;
			mRankIcon.gameObject.active = true;
			mRankText.gameObject.active = false;
		}
		else
		{
			mRankIcon.gameObject.active = false;
			mRankText.gameObject.active = true;
			mRankText.text = rank.ToString();
		}
		mLevelText.text = rankInfo.level.ToString();
		mNickName.text = rankInfo.nickName;
		mCupNum.text = rankInfo.cupNum.ToString();
		// The logged-in player's own row stays highlighted.
		if(mUserName.Equals(PlayerPrefs.GetString("CurUserName")))
		{
			mSelectBG.gameObject.active = true;
			mSelectBG.spriteName = "header_bg";
			mSelectBG.color = new Color(255,255,0,255);
		}
		else
		{
			mSelectBG.gameObject.active = false;
			mSelectBG.spriteName = "select_bg";
			mSelectBG.color = Color.white;
		}
	}
	
	void OnClick()
	{
		// The player's own row cannot be visited, so clicking it only hides the button.
		if(mUserName.Equals(PlayerPrefs.GetString("CurUserName")))
		{
			mParentForm.HideVisitItem();
		}
		else
		{
			mSelectBG.gameObject.active = true;
			if((mParentForm.mSelectedItem != null) && (!mParentForm.mSelectedItem.Equals(this)))
			{
				mParentForm.mSelectedItem.mSelectBG.gameObject.active = false;
			}
			mParentForm.mSelectedItem = this;
			mParentForm.ShowVisitItem(transform);
		}
	}
	void OnDrag(Vector2 delta)
	{
		// Dragging scrolls the list and would leave the button misplaced, so it is hidden.
		if(enabled && gameObject.active)
			mParentForm.HideVisitItem();
	}
}
