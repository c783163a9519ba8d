using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The treasure chest panel (tag "treasurehuntpanel", opened by Managers.Button_TreasureHunt once
/// the player reaches Config "BOX1".level). A chest is free once its cooldown has run out, and
/// otherwise costs BOX1.cost in BOX1.coinType (1 gold, else gems). Opening sends hurtTreasureReq; the
/// server's hurtTreasureResp (Connection → TreasureHuntResp) names the equipment found and the
/// next cooldown, kept in PlayerPrefs TreasureHuntCD / TreasureHuntCDBegin as DotaUtils seeds them.
/// </summary>
public class TreasureHunt : MonoBehaviour {
	//变量 -- start
	public UILabel 		CountDowmLable;//计时器（倒计时）
	public Transform 	HuntBtn;//开箱按钮Btn
	public GameObject 	ResultPanel;//开出装备的结果panel
	public UILabel 		ResultName;//装备名字
	public UISprite 	ResultIcon;//装备图标
	public UISprite[] 	StarLevel;//星级
	public UILabel 		ResultHP;//装备hp加成
	public UILabel 		ResultDPS;//装备DPS加成
	public GameObject 	TipsPanel;//tips
	public UILabel 		TipsLable;//tips信息
	public Transform 	TipOKBtn;//tipsOK按钮Btn

	private double 		mCountDown;//倒计时变量
	private int 		mCostType;//开箱需要消费的类型
	private int 		mTreasureCost;//开箱需要消费的数量

	//动画变量 start
	public GameObject 	AnimationPanel;//开箱动画panel
	public TweenScale 	BoxScale;//宝箱的比例变化，播放完毕调用OnAnimationFinish
	bool 			animationFinish;
	bool 			serverCallBack;
	string			equipmentUID;//开箱结果UID
	string			equipmentID;//开箱结果装备ID
	//动画变量 --end

	//Notice start
	public GameObject Notice;//Notice开箱公告
	private float 	askForNoticeCountdown;
	private List<NoticPair> noticeInfoMap = new List<NoticPair>();
	//Notice end
	//变量  -- end

	//结构  -- start
	struct NoticPair{
		public string name;
		public string id;
	}
	//结构  -- end

	// Update is called once per frame
	void Update () {
		//开箱倒计时刷新
		if(mCountDown>0){
			mCountDown-=Time.deltaTime;
			CountDowmLable.text = WJ_Math.FormatTime((int)mCountDown);
			if(mCountDown<=0){
				UpdateHuntBtn();
			}
		}
		//Notice相关
		if(askForNoticeCountdown>0){
			askForNoticeCountdown-=Time.deltaTime;
			if(askForNoticeCountdown<=0){
				askForNoticeCountdown = 0;
				AskForNoticInfo();
			}
		}
	}

	public void Init(){
		TipsPanel.SetActiveRecursively(false);
		AnimationPanel.SetActiveRecursively(false);
		ResultPanel.SetActiveRecursively(false);

		// The chest animation and the notice tween report their end here.
		BoxScale.eventReceiver = gameObject;
		BoxScale.callWhenFinished = "OnAnimationFinish";
		TweenPosition noticeTween = Notice.GetComponent<TweenPosition>();
		if(noticeTween != null){
			noticeTween.eventReceiver = gameObject;
			noticeTween.callWhenFinished = "OnNoticeFinish";
		}

		string content = Config.GetString("BOX1");
		JsonData box = JsonMapper.ToObject<JsonData>(content);
		mTreasureCost = (int)box["cost"];
		mCostType = (int)box["coinType"];

		mCountDown = GetCountDown();
		UpdateHuntBtn();

		//notice start
		if(noticeInfoMap.Count==0){
			Notice.active = false;
			AskForNoticInfo();
		}
		//notice end
	}

	/// <summary>
	/// Seconds left of the free chest's cooldown, from the stored cooldown and its start. With no
	/// start stored, the cooldown counts from now.
	/// </summary>
	double GetCountDown(){
		string timestr = PlayerPrefs.GetString("TreasureHuntCDBegin");
		int key = PlayerPrefs.GetInt("TreasureHuntCD");
		DateTime beginTime;
		if(!DateTime.TryParse(timestr, out beginTime)){
			return key;
		}
		int offsettime = (int)((DateTime.Now-beginTime).Ticks/10000000);//拿到离上次离这次的时间值
		return key-offsettime;
	}

	//按钮：免费 或 消费数量
	void UpdateHuntBtn(){
		if(mCountDown <= 0){
			CountDowmLable.text = LanguageSetting.GetLanguageText(TextID.UI10813);
			CountDowmLable.text = CountDowmLable.text.Replace("<number>","1");
			HuntBtn.FindChild("SpriteMomey").gameObject.active = false;
			HuntBtn.FindChild("Label").GetComponent<UILabel>().text = LanguageSetting.GetLanguageText(TextID.UI10835);
		}else{
			CountDowmLable.text = WJ_Math.FormatTime((int)mCountDown);
			HuntBtn.FindChild("SpriteMomey").gameObject.active = true;
			HuntBtn.FindChild("Label").GetComponent<UILabel>().text = mTreasureCost.ToString();
			HuntBtn.FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
				mCostType==1?"coin_big":"gem_big";
		}
	}

	//开箱
	void OnTreasureHunt(){
		PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();
		// The chest gives one piece of equipment, so one free slot is needed.
		if(playerInfo.CurEquipmentNum >= playerInfo.MaxEquipmentNum){
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10570),Color.red);
			return;
		}
		if(mCountDown <= 0){
			TreasureHuntInfoSubmit(1);
			StartAnimation();
		}else{
			ShowTips();
		}
	}

	//开始动画
	void StartAnimation(){
		AnimationPanel.SetActiveRecursively(true);
		ResultPanel.SetActiveRecursively(false);
		animationFinish = false;
		serverCallBack = false;
		BoxScale.Reset();
		BoxScale.enabled = true;
	}

	//关闭
	public void OnClose(){
		PopupEffect.self.ClosePanel(gameObject,CloseCallBack);
	}

	void CloseCallBack(){
		gameObject.SetActiveRecursively(false);
	}

	//发送开箱信息到server：costType 1 免费，2 消费
	void TreasureHuntInfoSubmit(int costType){
		List<string> 			strKeyList =  new List<string>();
		List<string>			strValueList = new List<string>();
		List<SubmitDataType>	typeList = new List<SubmitDataType>();
		//userName
		strKeyList.Add("userName");
		strValueList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);
		//GUID
		strKeyList.Add("GUID");
		strValueList.Add(Map.GUID);
		typeList.Add(SubmitDataType.STRING);
		//costType
		strKeyList.Add("costType");
		strValueList.Add(costType.ToString());
		typeList.Add(SubmitDataType.INT);

		if(Map.LogicConnection != null)
			Map.LogicConnection.SendMessageToSFX(strKeyList,strValueList,typeList,"hurtTreasureReq");
	}

	//显示TIPS
	void ShowTips(){
		TipsPanel.SetActiveRecursively(true);
		PopupEffect.self.OpenPanel(TipsPanel,null);
		TipsLable.text = mCostType==1? LanguageSetting.GetLanguageText(TextID.UI10839)
											:LanguageSetting.GetLanguageText(TextID.UI10815);
		TipsLable.text = TipsLable.text.Replace("<number>",mTreasureCost.ToString());
		TipOKBtn.FindChild("Label").GetComponent<UILabel>().text = mTreasureCost.ToString();
		TipOKBtn.FindChild("SpriteMoney").GetComponent<UISprite>().spriteName =
			mCostType==1?"coin_big":"gem_big";
	}

	//Tips OK
	void OnTipsOK(){
		PopupEffect.self.ClosePanel(TipsPanel,CloseTipsCallBack);
		if(ToolsManagers.self != null)
		{
			ToolsManagers.self.SuccessCallBack += TipsOKCallBack;
			ToolsManagers.self.UseMoney(mTreasureCost,mCostType==1 ? CoinType.Gold : CoinType.Gems);
		}
	}

	void TipsOKCallBack(){
		if(ToolsManagers.self != null){
			ToolsManagers.self.SuccessCallBack -= TipsOKCallBack;
		}
		TreasureHuntInfoSubmit(2);
		StartAnimation();
	}

	//Tips Cancel
	void OnTipsCancel(){
		PopupEffect.self.ClosePanel(TipsPanel,CloseTipsCallBack);
	}

	void CloseTipsCallBack(){
		TipsPanel.SetActiveRecursively(false);
	}

	//动画播放完毕
	void OnAnimationFinish(){
		animationFinish = true;
		if(serverCallBack){
			ShowResult();
		}
	}

	//server返回开出的装备信息——需要显示
	public void TreasureHuntResp(string result, string uid, string equipmentID, int todayCD){
		if(result.Equals("REQUEST_FAILED")){
			if(DebugManager.self != null)
				DebugManager.self.WarningClientAndServerError("TreasureHuntResp");
			return;
		}

		//存储下次免费开箱的倒计时
		PlayerPrefs.SetString("TreasureHuntCDBegin",DateTime.Now.ToString());
		PlayerPrefs.SetInt("TreasureHuntCD",todayCD);
		mCountDown = todayCD;
		UpdateHuntBtn();

		this.equipmentID = equipmentID;
		equipmentUID = uid;
		serverCallBack = true;
		if(animationFinish){
			ShowResult();
		}
	}

	//显示开出的装备信息
	void ShowResult(){
		EquipmentInfoForUI ei = new EquipmentInfoForUI();
		ei.name = equipmentID;
		ei.level = 1;
		ei.masterUID = string.Empty;
		ei.InitEquipmentInfo();

		PlayerInfoForUI playerInfo = PlayerInfoForUI.GetSingleton();
		if(!string.IsNullOrEmpty(equipmentUID) && !playerInfo.equipmentInfoMap.ContainsKey(equipmentUID)){
			playerInfo.equipmentInfoMap.Add(equipmentUID,ei);//加入新开出的装备
		}

		ResultPanel.SetActiveRecursively(true);
		AnimationPanel.SetActiveRecursively(false);

		int hp = 0;
		int dps = 0;
		ei.addProp.TryGetValue("hp",out hp);
		ei.addProp.TryGetValue("dps",out dps);
		// Without a config entry the item has no name; its id is shown instead.
		ResultName.text = string.IsNullOrEmpty(Config.GetString(ei.name)) ? ei.name : ei.GetEquipmentName();
		ResultHP.text = LanguageSetting.GetLanguageText(TextID.UI10804)+" :  [ffff00]"+hp.ToString()+"[-]";
		ResultDPS.text = LanguageSetting.GetLanguageText(TextID.UI10803)+" :  [ffff00]"+dps.ToString()+"[-]";
		ResultIcon.spriteName = ei.photo;

		for(int i=0;i<StarLevel.Length;++i)
		{
			StarLevel[i].gameObject.active = i < ei.starLevel;
		}
	}

	//关闭结果画面
	public void OnResultClose(){
		ResultPanel.SetActiveRecursively(false);
	}

	//再开一次
	void OnOpenAgain(){
		ResultPanel.SetActiveRecursively(false);
		OnTreasureHunt();
	}

	void AskForNoticInfo(){
		List<string> 			strKeyList =  new List<string>();
		List<string>			strValueList = new List<string>();
		List<SubmitDataType>	typeList = new List<SubmitDataType>();
		//userName
		strKeyList.Add("userName");
		strValueList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);
		//type 2：开箱记录（1 为英雄招募记录）
		strKeyList.Add("type");
		strValueList.Add("2");
		typeList.Add(SubmitDataType.INT);
		if(Map.LogicConnection != null &&(byte)Map.M_TutorialStep==0)
			Map.LogicConnection.SendMessageToSFX(strKeyList,strValueList,typeList,"getNoticeReq");
	}

	public void NoticInfoCallBack(string result){
		if(result.Equals("NO_DATA"))
		{
			askForNoticeCountdown = 30;
			return;
		}

		JsonData noticeInfos = JsonMapper.ToObject<JsonData>(result);
		JsonData noticeList = noticeInfos["notice"];

		for(int i = 0;i!=noticeList.Count;++i){
			NoticPair pair = new NoticPair();
			pair.name = (string)noticeList[i]["userName"];
			pair.id = (string)noticeList[i]["targetID"];
			noticeInfoMap.Add(pair);
		}

		if(!Notice.active && noticeInfoMap.Count > 0){
			ShowNotice();
			Notice.active = true;
		}
	}

	//公告播放结束
	void OnNoticeFinish(){
		if(noticeInfoMap.Count == 0){
			askForNoticeCountdown = 30;
			return;
		}
		ShowNotice();
		Notice.GetComponent<TweenPosition>().Reset();
		Notice.GetComponent<TweenPosition>().enabled = true;
	}

	//显示下一条公告：谁开出了什么装备
	void ShowNotice(){
		NoticPair pair = noticeInfoMap[0];
		EquipmentInfoForUI ei = new EquipmentInfoForUI();
		ei.name = pair.id;
		string equipmentName = string.IsNullOrEmpty(Config.GetString(ei.name)) ? ei.name : ei.GetEquipmentName();

		Notice.GetComponent<UILabel>().text = LanguageSetting.
			GetLanguageText(TextID.UI10862,pair.name,equipmentName);
		noticeInfoMap.RemoveAt(0);
		if(noticeInfoMap.Count == 0)
			AskForNoticInfo();
	}

	/// <summary>
	/// Whether a free chest is waiting (the red dot on the village's chest button, Managers.Update).
	/// </summary>
	public bool GetHasFreeTreasure(){
		return GetCountDown() <= 0;
	}
}
