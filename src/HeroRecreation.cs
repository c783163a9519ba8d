/*
 * Drives a hero-recruitment screen with three recruit buttons, each behind a cooldown whose start
 * time and length are kept in PlayerPrefs, so it carries over between sessions. Init restores the
 * cooldowns and sets each button's label, and Update ticks them down every frame. The
 * OnHeroRecreation handlers either recruit for free and restart the cooldown, or open a cost
 * prompt whose OK path spends money through ToolsManagers before submitting. A recruit request
 * starts a tween animation and a server request side by side, and ShowResult runs only once both
 * OnAnimationFinish and HeroRecreationResp have fired. Separately, a notice label shows a queue of
 * other players' recruit announcements fetched from the server, asking again after 30 seconds when
 * the server has none.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;using LitJson;
using System.Globalization;

public class HeroRecreation : MonoBehaviour {
	//变量 -- start
	public UILabel 		CountDowmLable1;//计时器1（倒计时）
	public UILabel 		CountDowmLable2;//计时器2（倒计时）
	public UILabel 		CountDowmLable3;//计时器3（倒计时）
	public GameObject 	ResultPanel;//生成英雄的结果panel
	public GameObject 	RecreationPanel;//招募英雄Panel
	public GameObject 	TipsPanel;//tips
	public UILabel 		TipsLable;//tips信息
	public UISprite[] 	StarLevel;//星级
	public UILabel 		ResultDPS;//based-in DPS信息
	public UILabel 		ResultHP;//based-in hp信息
	public UILabel 		ResultAttackLevel;//based-in 攻击等级信息
	public UILabel 		ResultAttackType;//based-in 攻击类型信息
	public UILabel 		ResultHeroName;//生成英雄的名字
	public GameObject 	ResultIcon;//生成英雄的头像
	public GameObject 	Background;

	public GameObject[] heroOutline;

	public Transform[]  RecreationBtn;//招募按钮Btn
	public Transform 	TipOKBtn;//tipsOK按钮Btn
	
	/// <summary>
	/// Seconds left on each button's cooldown. A value of zero or below means the button is ready;
	/// Init can leave it negative when more time has passed than the stored length.
	/// </summary>
	private double 		mCountDown1;//倒计时变量
	private double 		mCountDown2;//倒计时变量
	private double 		mCountDown3;//倒计时变量
	/// <summary>
	/// 1 selects coin wording and the coin sprite in ShowTips and Gold in OnTipsOK; any other value
	/// selects gems.
	/// </summary>
	private int         mCostType;//招募需要消费的类型
	private int 		mHeroRecteationGem;//招募需要消费的宝石
	/// <summary>
	/// Last button pressed (1 to 3). TipsOKCallBack reads it after the player confirms a paid
	/// recruit, and OnOpenAgain reads it to repeat the same recruit.
	/// </summary>
	private int 		mHeroRecteationType;//招募类型
	/// <summary>
	/// Indexed by the recruited hero's favoriteHeroType in ShowResult, so that value must be 0 to
	/// 3.
	/// </summary>
	private TextID[] 	HeroTypeText = new TextID[]{
			TextID.UI10516,
			TextID.UI10518,
			TextID.UI10517,
			TextID.UI10363
		};

	//动画变量 start
	public GameObject 	AnimationPanel;//动画panel
	public TweenColor	WhiteFlash;//闪烁
	public TweenPosition 	IconPos;
	public TweenScale	IconScale;
	/// <summary>
	/// The animation and the server reply can finish in either order. These two flags let whichever
	/// comes second call ShowResult. Every recruit start clears both.
	/// </summary>
	bool 			animationFinish;
	bool 			serverCallBack;
	string			heroUID;//招募结果UID
	string			heroID;//招募结果HeroID
	//动画变量 --end

	//Notice start
	public GameObject Notice;//Noitce发光招募英雄
	/// <summary>
	/// Seconds until AskForNoticInfo is called again. It is 0 when no request is pending.
	/// </summary>
	private float 	askForNoticeCountdown;
	/// <summary>
	/// FIFO queue of announcements not yet shown. Items are taken from index 0.
	/// </summary>
	private List<NoticPair> noticeInfoMap = new List<NoticPair>();
	//Notice end

	//变量  -- end

	//结构  -- start
	struct NoticPair{
		public string name;
		public string id;		
	}
	//结构  -- end

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		//招募倒计时刷新
		if(mCountDown1>0){
			// The label shows whole seconds. The cast truncates, so 12.7 seconds left is passed as
			// 12.
			mCountDown1-=Time.deltaTime;
			CountDowmLable1.text = WJ_Math.FormatTime((int)mCountDown1);
			// Runs only on the frame the countdown crosses zero and switches the button to its
			// free label. Button 1's text also shows the PlayerPrefs free-use count out of 5.
			if(mCountDown1<=0){
				//免费--消费字眼
				string numberText = PlayerPrefs.GetInt("HeroRecruiedFreeTimes").ToString()+"/5";
				CountDowmLable1.text = LanguageSetting.GetLanguageText(TextID.UI10813);
				CountDowmLable1.text = CountDowmLable1.text.Replace("<number>",numberText);
				RecreationBtn[0].FindChild("SpriteMomey").gameObject.active = false;
				RecreationBtn[0].FindChild("Label").GetComponent<UILabel>().text = LanguageSetting.GetLanguageText(TextID.UI10835);
			}else{
				// While the cooldown is running, the cost and coin sprite are read from config and
				// the JSON is parsed again on every frame.
				RecreationBtn[0].FindChild("SpriteMomey").gameObject.active = true;
				string content = Config.GetString("RC1");
				JsonData recreation = JsonMapper.ToObject<JsonData>(content);
				RecreationBtn[0].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
				RecreationBtn[0].FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
					((int)recreation["coinType"])==1?"coin_big":"gem_big";
			}
		}
		if(mCountDown2>0){
			mCountDown2-=Time.deltaTime;
			CountDowmLable2.text = WJ_Math.FormatTime((int)mCountDown2);
			if(mCountDown2<=0){
				//免费--消费字眼
				CountDowmLable2.text = LanguageSetting.GetLanguageText(TextID.UI10813);
				CountDowmLable2.text = CountDowmLable2.text.Replace("<number>","1");
				RecreationBtn[1].FindChild("SpriteMomey").gameObject.active = false;
				RecreationBtn[1].FindChild("Label").GetComponent<UILabel>().text = LanguageSetting.GetLanguageText(TextID.UI10835);
			}else{
				RecreationBtn[1].FindChild("SpriteMomey").gameObject.active = true;
				string content = Config.GetString("RC2");
				JsonData recreation = JsonMapper.ToObject<JsonData>(content);
				RecreationBtn[1].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
				RecreationBtn[1].FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
					((int)recreation["coinType"])==1?"coin_big":"gem_big";
			}
		}
		if(mCountDown3>0){
			mCountDown3-=Time.deltaTime;
			CountDowmLable3.text = WJ_Math.FormatTime((int)mCountDown3);
			if(mCountDown3<=0){
				//免费--消费字眼
				CountDowmLable3.text = LanguageSetting.GetLanguageText(TextID.UI10813);
				CountDowmLable3.text = CountDowmLable3.text.Replace("<number>","1");
				RecreationBtn[2].FindChild("SpriteMomey").gameObject.active = false;
				RecreationBtn[2].FindChild("Label").GetComponent<UILabel>().text = LanguageSetting.GetLanguageText(TextID.UI10835);
			}else{
				RecreationBtn[2].FindChild("SpriteMomey").gameObject.active = true;
				string content = Config.GetString("RC3");
				JsonData recreation = JsonMapper.ToObject<JsonData>(content);
				RecreationBtn[2].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
				RecreationBtn[2].FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
					((int)recreation["coinType"])==1?"coin_big":"gem_big";
			}
		}
		//Notice相关
		if(askForNoticeCountdown>0){
			// Once this reaches zero it is clamped to 0, so the notice request fires exactly once
			// per countdown.
			askForNoticeCountdown-=Time.deltaTime;
			if(askForNoticeCountdown<=0){
				askForNoticeCountdown = 0;
				AskForNoticInfo();
			}
		}
	}

	public void Init(){
		// Hides the prompt, animation and result panels so the screen always opens on the three
		// buttons.
		TipsPanel.SetActiveRecursively(false);
		AnimationPanel.SetActiveRecursively(false);
		ResultPanel.SetActiveRecursively(false);

		// These textures are loaded here and unloaded in CloseCallBack, so they are only held in
		// memory while the screen is open.
		Texture2D texture = Resources.Load("Image_JALVALIN/herorecruited_bg") as Texture2D;
		Background.GetComponent<MeshRenderer>().material.mainTexture = texture;

		// The integer Range excludes the upper bound, so this picks outline set 0, 1 or 2. Each
		// outline object i gets texture hero_outline_<set>_<i>.
		int colorRandom = UnityEngine.Random.Range(0,3);
		for(int i=0;i<heroOutline.Length;++i){
			Texture2D textureOutline = Resources.Load("Image_JALVALIN/hero_outline_"+colorRandom+"_"+i) as Texture2D;
			heroOutline[i].GetComponent<MeshRenderer>().material.mainTexture = textureOutline;
		}

		//通过key将上次的时间取出来
		//计时器1
		string timestr = PlayerPrefs.GetString("HeroRecruiedCDBegin_1");//拿到key为HeroRecruiedCDBegin_1对应id的value
		int key = PlayerPrefs.GetInt("HeroRecruiedCD_1");//拿到key为HeroRecruiedCD_1对应id的value
		// 10,000,000 ticks make one second, so this is the whole number of seconds since the
		// cooldown was stored.
		int offsettime = (int)((System.DateTime.Now-System.DateTime.Parse(timestr)).Ticks/10000000);//拿到离上次离这次的时间值
		// Example: a stored length of 600 that began 250 seconds ago leaves 350. If it began 900
		// seconds ago the result is -300, which the checks below treat as ready.
		mCountDown1 = key-offsettime;//拿到剩余时间
		//计时器2
		string timestr2 = PlayerPrefs.GetString("HeroRecruiedCDBegin_2");//拿到key为HeroRecruiedCDBegin_2对应id的value
		int key2 = PlayerPrefs.GetInt("HeroRecruiedCD_2");//拿到key为HeroRecruiedCD_2对应id的value
		int offsettime2 = (int)((System.DateTime.Now-System.DateTime.Parse(timestr2)).Ticks/10000000);
		mCountDown2 = key2-offsettime2;
		//计时器3
		string timestr3 = PlayerPrefs.GetString("HeroRecruiedCDBegin_3");//拿到key为HeroRecruiedCDBegin_3对应id的value
		int key3 = PlayerPrefs.GetInt("HeroRecruiedCD_3");//拿到key为HeroRecruiedCD_3对应id的value
		int offsettime3 = (int)((System.DateTime.Now-System.DateTime.Parse(timestr3)).Ticks/10000000);
		mCountDown3 = key3-offsettime3;
		
		// Button 1 is free only while its cooldown is over and the PlayerPrefs free count is above
		// zero. With a count of 0 it shows the configured cost.
		if(mCountDown1 <= 0){
			string numberText = PlayerPrefs.GetInt("HeroRecruiedFreeTimes").ToString()+"/5";
			CountDowmLable1.text = LanguageSetting.GetLanguageText(TextID.UI10813);
			CountDowmLable1.text = CountDowmLable1.text.Replace("<number>",numberText);
			if(PlayerPrefs.GetInt("HeroRecruiedFreeTimes")==0){
				RecreationBtn[0].FindChild("SpriteMomey").gameObject.active = true;
				string content = Config.GetString("RC1");
				JsonData recreation = JsonMapper.ToObject<JsonData>(content);
				RecreationBtn[0].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
			}else{
				RecreationBtn[0].FindChild("SpriteMomey").gameObject.active = false;
				RecreationBtn[0].FindChild("Label").GetComponent<UILabel>().text = LanguageSetting.GetLanguageText(TextID.UI10835);
			}
		}else{
			RecreationBtn[0].FindChild("SpriteMomey").gameObject.active = true;
			string content = Config.GetString("RC1");
			JsonData recreation = JsonMapper.ToObject<JsonData>(content);
			RecreationBtn[0].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
			RecreationBtn[0].FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
				((int)recreation["coinType"])==1?"coin_big":"gem_big";
		}
		
		// Buttons 2 and 3 have no use count, so they are free whenever their cooldown is over.
		if(mCountDown2 <= 0){
			CountDowmLable2.text = LanguageSetting.GetLanguageText(TextID.UI10813);
			CountDowmLable2.text = CountDowmLable2.text.Replace("<number>","1");
			RecreationBtn[1].FindChild("SpriteMomey").gameObject.active = false;
			RecreationBtn[1].FindChild("Label").GetComponent<UILabel>().text = LanguageSetting.GetLanguageText(TextID.UI10835);
		}else{
			RecreationBtn[1].FindChild("SpriteMomey").gameObject.active = true;
			string content = Config.GetString("RC2");
			JsonData recreation = JsonMapper.ToObject<JsonData>(content);
			RecreationBtn[1].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
			RecreationBtn[1].FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
				((int)recreation["coinType"])==1?"coin_big":"gem_big";
		}
		
		if(mCountDown3 <= 0){
			CountDowmLable3.text = LanguageSetting.GetLanguageText(TextID.UI10813);
			CountDowmLable3.text = CountDowmLable3.text.Replace("<number>","1");
			RecreationBtn[2].FindChild("SpriteMomey").gameObject.active = false;
			RecreationBtn[2].FindChild("Label").GetComponent<UILabel>().text = LanguageSetting.GetLanguageText(TextID.UI10835);
		}else{
			RecreationBtn[2].FindChild("SpriteMomey").gameObject.active = true;
			string content = Config.GetString("RC3");
			JsonData recreation = JsonMapper.ToObject<JsonData>(content);
			RecreationBtn[2].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
			RecreationBtn[2].FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
					((int)recreation["coinType"])==1?"coin_big":"gem_big";
		}

		//notice start
		if(noticeInfoMap.Count==0){
			// The notice is hidden and fetched only when nothing is queued. A queue left from an
			// earlier opening keeps its current state.
			Notice.active = false;
			AskForNoticInfo();
		}
		//notice end
	}

	void OnHeroRecreation1(){
		// Recruiting is blocked when hero slots are full. In that case the player is offered a
		// slot extension through OnCommonOk.
		if(PlayerInfoForUI.GetSingleton().CurHeroNum < PlayerInfoForUI.GetSingleton().MaxHeroNum){
			//此处需要向服务器发送招募消息
			if(mCountDown1 <= 0 && PlayerPrefs.GetInt("HeroRecruiedFreeTimes")>0){
				// The free count is decremented before the request goes out, so it drops even if
				// the server later replies REQUEST_FAILED.
				PlayerPrefs.SetInt("HeroRecruiedFreeTimes",PlayerPrefs.GetInt("HeroRecruiedFreeTimes")-1);
				HeroRecreationInfoSubmit(1,1);
				// While free uses remain, a new 600-second cooldown starts and is stored. When the
				// last one is used, no cooldown is stored and the button switches straight to its
				// paid cost with a 0/5 count.
				if(PlayerPrefs.GetInt("HeroRecruiedFreeTimes")!=0){
					string timestr = System.DateTime.Now.ToString();
					//存储时间
					PlayerPrefs.SetString("HeroRecruiedCDBegin_1",timestr);
					mCountDown1 = 600;
					PlayerPrefs.SetInt("HeroRecruiedCD_1",(int)mCountDown1);
				}else{
					CountDowmLable1.text = LanguageSetting.GetLanguageText(TextID.UI10813);
					CountDowmLable1.text = CountDowmLable1.text.Replace("<number>","0/5");
					RecreationBtn[0].FindChild("SpriteMomey").gameObject.active = true;
					string content = Config.GetString("RC1");
					JsonData recreation = JsonMapper.ToObject<JsonData>(content);
					RecreationBtn[0].FindChild("Label").GetComponent<UILabel>().text = ((int)recreation["cost"]).ToString();
					RecreationBtn[0].FindChild("SpriteMomey").GetComponent<UISprite>().spriteName =
						((int)recreation["coinType"])==1?"coin_big":"gem_big";
				}
				//开始动画
				AnimationPanel.SetActiveRecursively(true);
				// This animation start block appears again in OnHeroRecreation2, OnHeroRecreation3
				// and TipsOKCallBack. Each copy resets and enables the three tweens and clears
				// both completion flags.
				ResultPanel.SetActiveRecursively(false);
				animationFinish = false;
				serverCallBack = false;
				//闪烁
				WhiteFlash.Reset();
				WhiteFlash.enabled = true;
				//Icon位置
				IconPos.Reset();
				IconPos.enabled = true;
				//Icon的比例变化
				IconScale.Reset();
				IconScale.enabled = true;
			}else{		
				//消费钻石招募
				string content = Config.GetString("RC1");
				// Paid path: the cost and currency are stored in fields because the spend happens
				// later, in OnTipsOK.
				JsonData recreation = JsonMapper.ToObject<JsonData>(content);
				mHeroRecteationGem = (int)recreation["cost"];
				mCostType = (int)recreation["coinType"];
				ShowTips();
			}
			// Set after the branch, but before the player can press OK on the prompt, so
			// TipsOKCallBack sees the right type.
			mHeroRecteationType = 1;
		}else{
			// The notice's OK handler is reassigned here. Pressing OK leads to the slot-extension
			// offer.
			CommonNotice.ShowNotice(LanguageSetting.GetLanguageText(TextID.UI10843),string.Empty);
			CommonNotice.self.onBtnOKClick = OnCommonOk;		
		}
	}

	void OnHeroRecreation2(){
		if(PlayerInfoForUI.GetSingleton().CurHeroNum < PlayerInfoForUI.GetSingleton().MaxHeroNum){
			//此处需要向服务器发送招募消息
			if(mCountDown2 <= 0){
				string timestr = System.DateTime.Now.ToString();
				//存储时间
				PlayerPrefs.SetString("HeroRecruiedCDBegin_2",timestr);//字符串
				// 24*60*60 gives a one-day cooldown, in seconds.
				mCountDown2 = 24*60*60;
				PlayerPrefs.SetInt("HeroRecruiedCD_2",(int)mCountDown2);//int
				// The second argument 1 marks a free recruit. The paid path in TipsOKCallBack
				// sends 2.
				HeroRecreationInfoSubmit(2,1);
				//开始动画
				AnimationPanel.SetActiveRecursively(true);
				ResultPanel.SetActiveRecursively(false);
				animationFinish = false;
				serverCallBack = false;
				//闪烁
				WhiteFlash.Reset();
				WhiteFlash.enabled = true;
				//Icon位置
				IconPos.Reset();
				IconPos.enabled = true;
				//Icon的比例变化
				IconScale.Reset();
				IconScale.enabled = true;
			}else{		
				//消费钻石招募
				string content = Config.GetString("RC2");
				JsonData recreation = JsonMapper.ToObject<JsonData>(content);
				mHeroRecteationGem = (int)recreation["cost"];
				mCostType = (int)recreation["coinType"];
				ShowTips();
			}
			mHeroRecteationType = 2;
		}else{
			CommonNotice.ShowNotice(LanguageSetting.GetLanguageText(TextID.UI10843),string.Empty);
			CommonNotice.self.onBtnOKClick = OnCommonOk;
		}
	}
	void OnCommonOk()
	{
		// The offer is opened one frame later, after the current notice's OK handling has
		// returned.
		StartCoroutine(PopUpExtendHero());
	}
	IEnumerator PopUpExtendHero()
	{
		yield return null;
		string title = LanguageSetting.GetLanguageText(TextID.UI10519);
		string info = string.Empty;
		// A value of 0 or more is the extension price. -1 and -2 each show their own red
		// broadcast. Any other negative value shows nothing.
		int cost = PlayerInfoForUI.GetSingleton().CanExtendHeroSlot();
		if(cost >= 0 ){
			info = LanguageSetting.GetLanguageText(TextID.UI10520,cost,PlayerInfoForUI.GetSingleton().ExtendCount);
			// The handler is set before ShowNotice, so OK on this second notice calls
			// ExtendHeroSlot.
			CommonNotice.self.onBtnOKClick = ExtendHeroSlot;
			CommonNotice.ShowNotice(info,title);
		}else if(cost == -1){
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10521),Color.red);
		}else if(cost == -2){
			BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10210),Color.red);
		}
		yield break;
	}

	/// <summary>
	/// Extends the slots through PlayerInfoForUI and shows a green confirmation. The result of the
	/// extension is not checked.
	/// </summary>
	void ExtendHeroSlot()
	{
		PlayerInfoForUI.GetSingleton().ExtendHeroSlot();
		BroadcastText.self.ShowBroadCast(LanguageSetting.GetLanguageText(TextID.UI10551),Color.green);
	}

	void OnHeroRecreation3(){
		if(PlayerInfoForUI.GetSingleton().CurHeroNum < PlayerInfoForUI.GetSingleton().MaxHeroNum){
			//此处需要向服务器发送招募消息
			if(mCountDown3 <= 0){
				string timestr = System.DateTime.Now.ToString();
				PlayerPrefs.SetString("HeroRecruiedCDBegin_3",timestr);
				// 3*24*60*60 gives a three-day cooldown, in seconds.
				mCountDown3 = 3*24*60*60;
				PlayerPrefs.SetInt("HeroRecruiedCD_3",(int)mCountDown3);
				HeroRecreationInfoSubmit(3,1);
				//开始动画
				AnimationPanel.SetActiveRecursively(true);
				ResultPanel.SetActiveRecursively(false);
				animationFinish = false;
				serverCallBack = false;
				//闪烁
				WhiteFlash.Reset();
				WhiteFlash.enabled = true;
				//Icon位置
				IconPos.Reset();
				IconPos.enabled = true;
				//Icon的比例变化
				IconScale.Reset();
				IconScale.enabled = true;
			}else{		
				//消费钻石招募
				string content = Config.GetString("RC3");
				JsonData recreation = JsonMapper.ToObject<JsonData>(content);
				mHeroRecteationGem = (int)recreation["cost"];
				mCostType = (int)recreation["coinType"];
				ShowTips();
			}
			mHeroRecteationType = 3;
		}else{
			CommonNotice.ShowNotice(LanguageSetting.GetLanguageText(TextID.UI10843),string.Empty);
			CommonNotice.self.onBtnOKClick = OnCommonOk;
		}
	}

	//关闭
	public void OnClose(){
		// The screen is hidden and its textures freed only in CloseCallBack, after the close
		// effect finishes.
		PopupEffect.self.ClosePanel(gameObject,CloseCallBack);
	}

	/// <summary>
	/// Deactivates the screen, then unloads the background and outline textures loaded in Init.
	/// </summary>
	void CloseCallBack()
	{
		//关闭招募英雄界面关闭前的卸载比较有效而且不影响效率考虑这里处理
		gameObject.SetActiveRecursively(false);
		Texture backgroundTexture = Background.GetComponent<MeshRenderer>().material.mainTexture;
		// Each material's reference is cleared before the texture is unloaded, so nothing is left
		// pointing at the freed asset.
		Background.GetComponent<MeshRenderer>().material.mainTexture = null;
		Resources.UnloadAsset(backgroundTexture);//只会删除同名素材

		for(int i=0;i<heroOutline.Length;++i){
			Texture outlineTexture = heroOutline[i].GetComponent<MeshRenderer>().material.mainTexture;
			heroOutline[i].GetComponent<MeshRenderer>().material.mainTexture = null;
			Resources.UnloadAsset(outlineTexture);//只会删除同名素材
		}
	}

	//发送招募信息到server
	void HeroRecreationInfoSubmit(int type,int free){
		// Three parallel lists: entry i of each holds one field's key, its value as a string, and
		// its type.
		List<string> 			strKeyList =  new List<string>();
		List<string>			strValueList = new List<string>();
		List<SubmitDataType>	typeList = new List<SubmitDataType>();
		//userName
		strKeyList.Add("userName");
		strValueList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.String);
		//GUID
		strKeyList.Add("GUID");
		strValueList.Add(Map.GUID);
		typeList.Add(SubmitDataType.String);
		//type
		strKeyList.Add("type");
		strValueList.Add(type.ToString());
		typeList.Add(SubmitDataType.Int);
		//costTYPE
		strKeyList.Add("costType");
		// The free parameter is sent under the key costType: 1 from the free paths, 2 from
		// TipsOKCallBack.
		strValueList.Add(free.ToString());
		typeList.Add(SubmitDataType.Int);

		// With no connection nothing is sent, and no response arrives to set serverCallBack.
		if(Map.LogicConnection != null)
			Map.LogicConnection.SendMessageToSFX(strKeyList,strValueList,typeList,"recruitHeroReq");
	}

	//显示TIPS
	void ShowTips(){
		// The cost in mHeroRecteationGem is put into the prompt text's <number> placeholder and
		// onto the OK button label.
		TipsPanel.SetActiveRecursively(true);
		PopupEffect.self.OpenPanel(TipsPanel,null);
		// mCostType 1 picks the coin text and coin sprite; any other value picks the gem versions.
		TipsLable.text = mCostType==1? LanguageSetting.GetLanguageText(TextID.UI10839)
											:LanguageSetting.GetLanguageText(TextID.UI10815);
		TipsLable.text = TipsLable.text.Replace("<number>",mHeroRecteationGem.ToString());
		TipOKBtn.FindChild("Label").GetComponent<UILabel>().text = mHeroRecteationGem.ToString();
		TipOKBtn.FindChild("SpriteMoney").GetComponent<UISprite>().spriteName = 
			mCostType==1?"coin_big":"gem_big";
	}

	//Tips OK
	void OnTipsOK(){
		// The prompt closes whether or not the money is spent.
		PopupEffect.self.ClosePanel(TipsPanel,CloseTipsCallBack);
		if(ToolsManagers.self != null)
		{
			// The handler is attached before UseMoney so it is in place if success is reported
			// during that call.
			ToolsManagers.self.SuccessCallBack += TipsOKCallBack;
			// The amount and currency come from the values stored by the OnHeroRecreation handler
			// that opened the prompt.
			ToolsManagers.self.UseMoney(mHeroRecteationGem,mCostType==1 ? CoinType.Gold : CoinType.Gems);
		}
	}

	/// <summary>
	/// Runs only on a successful spend. It detaches itself first so later purchases elsewhere do
	/// not trigger another recruit.
	/// </summary>
	void TipsOKCallBack()
	{
		if(ToolsManagers.self != null){
			ToolsManagers.self.SuccessCallBack -= TipsOKCallBack;
		}
		// Repeats the last button's type with cost code 2, then starts the same animation as the
		// free paths.
		HeroRecreationInfoSubmit(mHeroRecteationType,2);
		//开始动画
		AnimationPanel.SetActiveRecursively(true);
		ResultPanel.SetActiveRecursively(false);
		animationFinish = false;
		serverCallBack = false;
		//闪烁
		WhiteFlash.Reset();
		WhiteFlash.enabled = true;
		//Icon位置
		IconPos.Reset();
		IconPos.enabled = true;
		//Icon的比例变化
		IconScale.Reset();
		IconScale.enabled = true;
	}

	//Tips Cancel
	void OnTipsCancel(){
		// Closing without spending leaves the cooldowns and free count unchanged.
		PopupEffect.self.ClosePanel(TipsPanel,CloseTipsCallBack);
	}

	/// <summary>
	/// Called by PopupEffect when the prompt's close effect finishes.
	/// </summary>
	void CloseTipsCallBack()
	{
		TipsPanel.SetActiveRecursively(false);
	}

	//动画播放完毕
	void OnAnimationFinish(){
		// Pairs with HeroRecreationResp: whichever of the two runs second calls ShowResult.
		animationFinish = true;
		// If the reply has not arrived, the animation panel stays up until HeroRecreationResp sets
		// the flag.
		if(serverCallBack){
			ShowResult();
		}
	}


	//server返回catch的英雄信息——需要显示
	public void HeroRecreationResp(string result,string UID, string ID){
		// On failure the method returns without setting serverCallBack, so no result is shown
		// after the animation ends.
		if(result.Equals("REQUEST_FAILED")){
			if(DebugManager.self != null)
				DebugManager.self.WarningClientAndServerError("HeroRecreationResp");
			return;
		}
		
		// The IDs are stored before the flag is set, so ShowResult always reads this reply's
		// values.
		heroID = ID;
		heroUID = UID;
		serverCallBack = true;
		// If the animation is still running, OnAnimationFinish calls ShowResult later.
		if(animationFinish){
			ShowResult();
		}
	}

	//显示招到的英雄信息
	void ShowResult(){
		// Builds a level-1 hero record from the server's heroID, then fills in its stats from
		// config.
		HeroInfoForUI hi = new HeroInfoForUI();
		//把头像读取出来
		string HeroName = heroID.Substring(0,heroID.IndexOf('_'));
		hi.uid = heroUID;//uid
		hi.name = HeroName;
		// Takes everything after the first underscore: 3 for Hero004_3. int.Parse turns it into
		// the star level.
		string level_str = heroID.Substring(heroID.IndexOf('_')+1,heroID.Length - heroID.IndexOf('_') - 1);
		hi.starLevel = int.Parse(level_str);
		hi.curLevel = 1;//当前等级
		hi.starExp = 0;//英雄熟练度
		hi.levelExp = 0;//英雄等级经验
		hi.onFight = "NONE";//出战位置
		hi.UpdateProp();//各种属性计算

		// The config key joins the name and star level again, for example Hero004_3. If no entry
		// is found, the stat fields are not set from config and the hero is not added to
		// heroInfoMap.
		string content = Config.GetString(hi.name+"_"+hi.starLevel);
		if(!string.IsNullOrEmpty(content)){
			JsonData herojson = JsonMapper.ToObject<JsonData>(content);
			hi.type = (int)herojson["type"];
			hi.maxLevel = (int)herojson["topLevel"];
			// lvupPerDamage is stored as a string, parsed with the invariant culture, and
			// truncated to int before scaling. At level 1 the level-up terms are multiplied by 0,
			// so dps is perDamage alone.
			hi.dps = (int)herojson["perDamage"] + (int)(float.Parse((string)herojson["lvupPerDamage"], CultureInfo.InvariantCulture))*(hi.curLevel - 1);
			hi.hp = (int)herojson["health"] + (int)herojson["lvupHealth"]*(hi.curLevel - 1);
			hi.attackType = (int)herojson["attackType"];
			hi.favoriteHeroType = (int)herojson["favoriteHeroType"];
			hi.favoriteTarget = (string)herojson["favoriteTarget"];
			hi.skillList.Add((string)herojson["skill_1"]);
			hi.skillList.Add((string)herojson["skill_2"]);
			hi.skillList.Add((string)herojson["skill_3"]);
			hi.skillList.Add((string)herojson["skill_4"]);

			// An empty UID, as passed by TutorialRecreation, shows the result without adding the
			// hero to the player's roster.
			if(!heroUID.Equals(string.Empty)){
				PlayerInfoForUI.GetSingleton().heroInfoMap.Add(heroUID,hi);//加入新招到的英雄
			}
		}

		ResultPanel.SetActiveRecursively(true);
		AnimationPanel.SetActiveRecursively(false);
		
		ResultHeroName.text = hi.GetHeroName();
		ResultDPS.text = LanguageSetting.GetLanguageText(TextID.UI10803)+" :  [ffff00]"+hi.dps.ToString()+"[-]";
		ResultHP.text = LanguageSetting.GetLanguageText(TextID.UI10804)+" :  [ffff00]"+hi.hp.ToString()+"[-]";
		// The attack-level line takes its text from HeroTypeText at favoriteHeroType.
		ResultAttackLevel.text = LanguageSetting.GetLanguageText(TextID.UI10817)+" :  [ffff00]"
			+LanguageSetting.GetLanguageText(HeroTypeText[hi.favoriteHeroType])+"[-]";
		int attackType = hi.attackType;
		if(attackType == 1){
			ResultAttackType.text = LanguageSetting.GetLanguageText(TextID.UI10818)+" :  [ffff00]"
				+LanguageSetting.GetLanguageText(TextID.UI10537)+"[-]";
		}else{
			ResultAttackType.text = LanguageSetting.GetLanguageText(TextID.UI10818)+" :  [ffff00]"
				+LanguageSetting.GetLanguageText(TextID.UI10538)+"[-]";
		}
		// The large portrait is loaded by hero name and unloaded again in OnResultClose.
		Texture2D texture = Resources.Load("Images/BigHeroImage/"+hi.name) as Texture2D;
		ResultIcon.GetComponent<MeshRenderer>().material.mainTexture = texture;

		// Shows one star per star level. For example, starLevel 3 turns on stars 0 to 2 and turns
		// off the rest.
		for(int i=0;i<StarLevel.Length;++i)
		{
			if( i < hi.starLevel ){
				StarLevel[i].gameObject.active = true;
			}else{
				StarLevel[i].gameObject.active = false;
			}
		}	
	}

	//关闭动画播放画面
	public void OnResultClose(){
		// Unloads the portrait that ShowResult loaded, clearing the material reference first.
		ResultPanel.SetActiveRecursively(false);
		//关闭动画播放画面卸载资源
		Texture Resulttexture = ResultIcon.GetComponent<MeshRenderer>().material.mainTexture;
		ResultIcon.GetComponent<MeshRenderer>().material.mainTexture = null;
		Resources.UnloadAsset(Resulttexture);//只会删除同名素材
	}

	//再启动一次招募
	void OnOpenAgain(){
		// Hides the result, then repeats the last recruit type. That recruit is checked again
		// against slots, cooldown and free count.
		ResultPanel.SetActiveRecursively(false);
		// If no recruit has happened yet, mHeroRecteationType is 0 and nothing runs.
		switch(mHeroRecteationType){
		case 1:
			OnHeroRecreation1();
			break;
		case 2:
			OnHeroRecreation2();
			break;
		case 3:
			OnHeroRecreation3();
			break;
		}
	}

	/// <summary>
	/// Requests queued recruit announcements. The reply is handled by NoticInfoCallBack.
	/// </summary>
	void AskForNoticInfo(){
		List<string> 			strKeyList =  new List<string>();
		List<string>			strValueList = new List<string>();
		List<SubmitDataType>	typeList = new List<SubmitDataType>();
		//userName
		strKeyList.Add("userName");
		strValueList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.String);
		//type
		strKeyList.Add("type");
		strValueList.Add("1");
		typeList.Add(SubmitDataType.Int);
		// Sent only with a live connection and a tutorial step of 0.
		if(Map.LogicConnection != null &&(byte)Map.M_TutorialStep==0)
			Map.LogicConnection.SendMessageToSFX(strKeyList,strValueList,typeList,"getNoticeReq");
	}

	/// <summary>
	/// NO_DATA schedules another request in 30 seconds through Update. Any other reply is parsed as
	/// JSON with a notice array of userName and targetID entries.
	/// </summary>
	public void NoticInfoCallBack(string result){

		if(result.Equals("NO_DATA"))
		{
			askForNoticeCountdown = 30;
			return;
		}

		// The array entries are appended to the queue in order.
		JsonData LoginInfos = JsonMapper.ToObject<JsonData>(result);
		JsonData noticeList = LoginInfos["notice"];

		for(int i = 0;i!=noticeList.Count;++i){
			NoticPair pair = new NoticPair();
			pair.name = (string)noticeList[i]["userName"];
			pair.id = (string)noticeList[i]["targetID"];
			noticeInfoMap.Add(pair);
		}

		// Starts showing notices only if the label is idle. Otherwise the new entries wait for
		// OnNoticeFinish.
		if(!Notice.active){

			NoticPair pair = noticeInfoMap[0];
			//把英雄名字取出来
			string content = Config.GetString(pair.id);
			JsonData heroInfo = JsonMapper.ToObject<JsonData>(content);
			// A system language of 0 uses the hero's chineseName from config; any other value uses
			// englishName.
			string heroName = ((int)Map.GetSystemLanuage(Map.IsAutoGetLanuage)==0) ? 
				(string)heroInfo["chineseName"] : (string)heroInfo["englishName"];

			 Notice.GetComponent<UILabel>().text = LanguageSetting.
				GetLanguageText(TextID.UI10862,pair.name,heroName);
			Notice.active = true;
			// Once the shown entry is removed and the queue is empty, more are requested at once.
			noticeInfoMap.RemoveAt(0);	
			if(noticeInfoMap.Count == 0)
				AskForNoticInfo();
		}
	}

	//公告播放结束
	void OnNoticeFinish(){
		// When the queue is empty, the next request is scheduled in 30 seconds rather than sent at
		// once.
		if(noticeInfoMap.Count == 0){
			askForNoticeCountdown = 30;
			return;
		}
		// Shows the next queued announcement and restarts the label's position tween.
		NoticPair pair = noticeInfoMap[0];
		//把英雄名字取出来
		string content = Config.GetString(pair.id);
		JsonData heroInfo = JsonMapper.ToObject<JsonData>(content);
		string heroName = ((int)Map.GetSystemLanuage(Map.IsAutoGetLanuage)==0) ? 
			(string)heroInfo["chineseName"] : (string)heroInfo["englishName"];

		Notice.GetComponent<UILabel>().text = LanguageSetting.
				GetLanguageText(TextID.UI10862,pair.name,heroName);

		Notice.GetComponent<TweenPosition>().Reset();
		Notice.GetComponent<TweenPosition>().enabled = true;
		// Same rule as in NoticInfoCallBack: the queue is refilled as soon as its last entry is
		// shown.
		noticeInfoMap.RemoveAt(0);	
		if(noticeInfoMap.Count == 0)
			AskForNoticInfo();
	}

	/// <summary>
	/// Shows a fixed result without contacting the server. The result appears when the animation's
	/// finish event arrives, or at once if animationFinish is already true.
	/// </summary>
	public void TutorialRecreation(){
		AnimationPanel.SetActiveRecursively(true);
		// Any result other than REQUEST_FAILED counts as success. The empty UID keeps this hero
		// out of heroInfoMap, and Hero004_3 gives name Hero004 and three stars.
		HeroRecreationResp("1", string.Empty, "Hero004_3");
	}

	/// <summary>
	/// Works out the same three remaining times as Init from PlayerPrefs, without changing the
	/// running countdown fields.
	/// </summary>
	public bool GetHasFreeRecreatio(){
		//第一个招募是否可以看
		//通过key将上次的时间取出来
		//计时器1
		string timestr = PlayerPrefs.GetString("HeroRecruiedCDBegin_1");//拿到key为HeroRecruiedCDBegin_1对应id的value
		int key = PlayerPrefs.GetInt("HeroRecruiedCD_1");//拿到key为HeroRecruiedCD_1对应id的value
		// Ticks divided by 10,000,000 gives whole elapsed seconds, as in Init.
		int offsettime = (int)((System.DateTime.Now-System.DateTime.Parse(timestr)).Ticks/10000000);//拿到离上次离这次的时间值
		int CountDown_1 = key-offsettime;//拿到剩余时间
		//计时器2
		string timestr2 = PlayerPrefs.GetString("HeroRecruiedCDBegin_2");//拿到key为HeroRecruiedCDBegin_2对应id的value
		int key2 = PlayerPrefs.GetInt("HeroRecruiedCD_2");//拿到key为HeroRecruiedCD_2对应id的value
		int offsettime2 = (int)((System.DateTime.Now-System.DateTime.Parse(timestr2)).Ticks/10000000);
		int CountDown_2 = key2-offsettime2;
		//计时器3
		string timestr3 = PlayerPrefs.GetString("HeroRecruiedCDBegin_3");//拿到key为HeroRecruiedCDBegin_3对应id的value
		int key3 = PlayerPrefs.GetInt("HeroRecruiedCD_3");//拿到key为HeroRecruiedCD_3对应id的value
		int offsettime3 = (int)((System.DateTime.Now-System.DateTime.Parse(timestr3)).Ticks/10000000);
		int CountDown_3 = key3-offsettime3;

		// True if any button is free. Button 1 also needs a free count above zero, matching the
		// free check in OnHeroRecreation1.
		if( (CountDown_1 <= 0 && PlayerPrefs.GetInt("HeroRecruiedFreeTimes")>0) ||
		   (CountDown_2 <= 0) || (CountDown_3 <= 0) ){
			return true;
		}else{
			return false;
		}
	}
}
