/*
 * Shows a ranking list fetched from the server, caches it, and fills a grid with rows from an
 * object pool, a few rows per frame. Open either sends a request and starts a five-second timeout,
 * or builds rows from the cache. OnReceiveRankData parses the reply, stops the timeout and builds
 * the rows if the form is showing. Close plays the close effect, and its callback returns every
 * row to the pool. Clicked rows set mSelectedItem and position the shared visit button, which
 * GoVisit then acts on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
public class RankFormScript : MonoBehaviour {
	
	
	public YJ_ObjectPool rankItemPool;
	public UIGrid Grid;
	public Transform visitItem;
	public RankItem mSelectedItem;
	public UIPanel mRankPanel;
	public float offsetY;
	public float offsetX;
	public UISprite topImageText;
	/// <summary>
	/// Cached rank entries; they are kept across Close, so later Opens skip the server request.
	/// </summary>
	private List<RankInfo> mRankInfoList = new List<RankInfo>();
	/// <summary>
	/// Rows taken from the pool for the current display, handed back in OnCloseCallBack.
	/// </summary>
	private List<GameObject> mRankItemList = new List<GameObject>();
	
	// Use this for initialization
	public static RankFormScript self = null;
	void Start () {
		self = this;
	}
	
	// Update is called once per frame
	float waitingTime = 20f;
	/// <summary>
	/// Timeout clock: waitingTime of 5 or more means no request is pending, so the 20 set at start
	/// and in OnReceiveRankData keeps this idle; Open sets it to 0 to start counting.
	/// </summary>
	void Update () 
	{
		if(waitingTime >= 5f)
			return;
		waitingTime += Time.deltaTime;
		// Five seconds without a reply: report the failure, drop the loading indicator and close.
		if(waitingTime >= 5f)
		{
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10572), Color.red);
			MainMenu.self.HideLoading();
			Close();
		}
	}
	
	public void Open()
	{
		if(Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese)
		{
			topImageText.spriteName = "image_text";
		}
		else
		{
			topImageText.spriteName = "image_text_en";
		}
		topImageText.MakePixelPerfect();
		gameObject.SetActiveRecursively(true);
		visitItem.gameObject.SetActiveRecursively(false);
		// Reset the panel position and clip offset so the list opens at its top.
		mRankPanel.transform.localPosition = new Vector3(0f,-66.8f,0f);	
		Vector4 rankPanelClipRange = mRankPanel.clipRange;
		mRankPanel.clipRange = new Vector4(0,0,rankPanelClipRange.z,rankPanelClipRange.w);	
		if(mRankInfoList.Count == 0)
		{
			List<string> keys = new List<string>();
			List<string> values = new List<string>();
			List<SubmitDataType> types = new List<SubmitDataType>();
			if(Map.LogicConnection != null)
			{
				Map.LogicConnection.SendMessageToSFX(keys, values, types, "getRankingReq");	
			}
			MainMenu.self.ShowLoading();
			waitingTime = 0;
		}
		else
		{
			StartCoroutine(InitRankList());
		}
	}
	
	public void Close()
	{
		PopupEffect.self.ClosePanel(gameObject, OnCloseCallBack);
	}
	
	public void OnCloseCallBack()
	{
		for(int count = 0; count < mRankItemList.Count; count ++)
		{
			rankItemPool.addChild(mRankItemList[count]);
		}
		mRankItemList.Clear();
		gameObject.SetActiveRecursively(false);
	}
	
	public void OnReceiveRankData(string rankData)
	{
		if(string.IsNullOrEmpty(rankData))
			return;
		JsonData jd = JsonMapper.ToObject<JsonData>(rankData);
		JsonData ranklist = jd["data"];
		// A reply replaces the whole cache. It expects a "data" array whose entries carry
		// username, nickname, cup and level.
		mRankInfoList.Clear();
		for(int i = 0; i < ranklist.Count; i++)
		{
			RankInfo rankinfo = new RankInfo();
			rankinfo.userName = (string)ranklist[i]["username"];
			rankinfo.nickName = (string)ranklist[i]["nickname"];
			rankinfo.cupNum = (int)ranklist[i]["cup"];
			rankinfo.level = (int)ranklist[i]["level"];
			mRankInfoList.Add(rankinfo);
		}	
		// When the form is hidden, the data stays cached and is shown on the next Open.
		if(gameObject.active)
			StartCoroutine(InitRankList());
		waitingTime = 20f;
		MainMenu.self.HideLoading();
	}
	
	
	IEnumerator InitRankList()
	{
		// Skip building while rows are still parented to the grid, so a second call does not
		// duplicate them.
		if(Grid.transform.childCount == 0)
		{	
			int rankInfoCount = mRankInfoList.Count;
			GameObject go = null;
			for(int i = 0; i < rankInfoCount; i++)
			{
				go = rankItemPool.getChild(Grid.gameObject);
				if(go != null)
				{
					mRankItemList.Add(go);
					// The name encodes the rank that RankItem reads from its last three
					// characters: index 0 gives RankItem_10001, rank 1; index 11 gives
					// RankItem_10012, rank 12. The name must be set before InitRankItem.
					go.name = "RankItem_" + (i + 10001).ToString();
					go.GetComponent<RankItem>().InitRankItem(mRankInfoList[i]);
					go.GetComponent<RankItem>().mParentForm = this;
					go.transform.localScale = Vector3.one;
					// Rows sit 60 units apart, from top to bottom.
					go.transform.localPosition = new Vector3(0,-i * 60,0f);
					// Yielding after indexes 0, 5, 10 and so on spreads row creation across
					// frames.
					if(i % 5 == 0)
					{
						yield return null;
					}
				}
			}
		}
	}
	
	public void ShowVisitItem(Transform rankItem)
	{
		Vector4 rankPanelClipRange = mRankPanel.clipRange;
		RankItem rankItemScript = rankItem.GetComponent<RankItem>();
		Vector2 nickNameSize = rankItemScript.mNickName.relativeSize;
		// Horizontal anchor: the nickname's x plus half its text width, which is the relative size
		// scaled by the label's scale.
		float x = rankItemScript.mNickName.transform.localPosition.x + rankItemScript.mNickName.transform.localScale.y * nickNameSize.x / 2;
		// Subtracting the clip offset keeps the button beside the row after the list has scrolled.
		visitItem.localPosition = new Vector3(x + offsetX,
												offsetY + rankItem.localPosition.y - rankPanelClipRange.y,visitItem.localPosition.z);
		visitItem.gameObject.SetActiveRecursively(true);
	}
	public void HideVisitItem()
	{
		visitItem.gameObject.SetActiveRecursively(false);
	}
	public void GoVisit()
	{
		// Nothing is selected until a row other than the player's own is clicked.
		if(mSelectedItem == null)
			return;
		MainMenu.self.Visit(mSelectedItem.mUserName);
	}
}
