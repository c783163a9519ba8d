/*
 * Drives the login screen through three panels: a first choice between guest play and sign-in, a
 * username/password panel with optional auto sign-in, and a registration panel that can also bind
 * an existing guest. The PlayerPrefs key SaveLocal picks the mode. Local mode checks credentials
 * against PlayerPrefs and loads the next scene directly. Server mode sends requests through
 * Map.AccountConnection, and Update polls the static Map result flags, clearing each one as it
 * handles it. All requests share the parallel keyList/dataList/typeList payload, and any
 * successful login ends in LoadNextScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StartGame : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Awake; the last StartGame to wake owns it.
	/// </summary>
	[HideInInspector]
	public static StartGame self;
	
	/// <summary>
	/// Fixed password sent with every guest login, both from Update after guest registration and
	/// from Button_GetGuestUserName.
	/// </summary>
	private const string GUESTPASSWORD = "guestpwd";
	
	public string verson = "1.0";
	
	public GameObject dontTouch;
	public GameObject root_Tutorial;
	
	public GameObject firstPanel;
	public UISprite titleSprite_firstPanel;
	public UILabel label_Warning_firstPanel;
	public UILabel label_Test;
	
	public GameObject secondPanel;
	public GameObject secondPanel_Button;
	public GameObject button_Cancel;
	public GameObject button_SignIn;
	public GameObject secondPanel_AutoSignIn;
	public GameObject secondPanel_warningObj;
	public GameObject loginWait;
	public GameObject secondPanel_AutoSignIn_Cancel;
	public UILabel label_Warning_UserName_secondPanel;
	public UILabel label_Warning_Password_secondPanel;
	public UILabel label_Warning_secondPanel;
	
	public GameObject threePanel;
	public UICheckbox threePanel_Checkbox;
	public UILabel label_UserName_threePanel;
	public UILabel label_Password_threePanel;
	public UILabel label_Password_Again_threePanel;
	public GameObject threePanel_warningObj;
	public UILabel label_Warning_UserName_threePanel;
	public UILabel label_Warning_Password_threePanel;
	public UILabel label_Warning_Password_Again_threePanel;
	public UILabel label_Warning_threePanel;
	
	public UILabel label_UserName;
	public UILabel label_Password;
	
	public string warningStr0;
	public string warningStr1;
	public string errorStr0;
	
	private AsyncOperation operater;
	
	public string nextScene;
	
	public UILabel label_Debug;
	
	public bool IsTutorial{ get; set; }
	
	/// <summary>
	/// Parallel lists: index i of each describes one request field (name, value, type), so every
	/// add must touch all three. Builders clear them before refilling.
	/// </summary>
	private List<string> keyList;
	private List<string> dataList;
	private List<SubmitDataType> typeList;
	
	/// <summary>
	/// Latches after the first LoadNextScene call and is never reset here, so the scene load starts
	/// at most once.
	/// </summary>
	private bool isPress = false;
	
	private string username;
	private string password;
	
	/// <summary>
	/// Holds the guest name from the server, or the marker NO_DATA (no guest) or BIND_FINISH (guest
	/// already bound to an account).
	/// </summary>
	private string guestUserName;
	private bool isGuestExist;
	
	private bool isSaveLocal = true;
	
	/// <summary>
	/// Captured in Awake. The sign-in button moves to x = 0 whenever the Cancel button is hidden,
	/// and returns here otherwise.
	/// </summary>
	Vector3 originPos_Button_SignIn;
	
	void Awake(){
		self = this;
		// Keeps the tutorial root alive across the scene load that LoadScene starts.
		DontDestroyOnLoad(root_Tutorial);
		
		// Only the exact string "Yes" enables local mode; a missing key reads as an empty string
		// and gives server mode.
		if(PlayerPrefs.GetString("SaveLocal") == "Yes")
			this.isSaveLocal = true;
		else
			this.isSaveLocal = false;
		
		this.keyList = new List<string>();
		this.dataList = new List<string>();
		this.typeList = new List<SubmitDataType>();
		
		this.originPos_Button_SignIn = this.button_SignIn.transform.localPosition;
		
		// Language index 0 selects the Chinese title sprite and any other value the English one;
		// MakePixelPerfect then resizes the sprite to its native size.
		if(Map.GetSystemLanuage(Map.IsAutoGetLanuage) == 0){
			this.titleSprite_firstPanel.spriteName = "title_chinese";
		}
		else{
			this.titleSprite_firstPanel.spriteName = "title_english";
		}
		this.titleSprite_firstPanel.MakePixelPerfect();
	}
	
	// Use this for initialization
	void Start () {
		// -1 is SleepTimeout.NeverSleep, so the screen does not dim while waiting on login.
		Screen.sleepTimeout = -1;
		// Server mode asks the server for guest state first. Local mode shows only the sign-in
		// panel, with Cancel hidden and the button centred.
		if(!this.isSaveLocal)
			StartCoroutine( this.CheckoutShow() );
		else{
			this.secondPanel.SetActiveRecursively(true);
			this.secondPanel_AutoSignIn.SetActiveRecursively(false);
			this.secondPanel_warningObj.SetActiveRecursively(false);
			this.threePanel.SetActiveRecursively(false);
			this.button_Cancel.SetActiveRecursively(false);
			this.button_SignIn.transform.localPosition = new Vector3(0f, this.originPos_Button_SignIn.y, this.originPos_Button_SignIn.z);
		}
	}
	
	/// <summary>
	/// Each branch clears its Map flag, so it reacts once per signal. IsAccountError is the
	/// exception: it is cleared midway, after the panel fallback.
	/// </summary>
	void Update(){
		// Set once a registGuestReq reply arrives. The new guest name is stored and a guest login
		// is sent at once.
		if(Map.IsGetGuestUserName){
			Map.IsGetGuestUserName = false;
			if(this.firstPanel.active)
				this.firstPanel.SetActiveRecursively(false);
			PlayerPrefs.SetString("GuestUserName", Map.UserName);
			this.guestUserName = Map.UserName;
			this.isGuestExist = true;
			PlayerPrefs.SetString("IsGuestLogin", "Yes");
			PlayerPrefs.SetString("IsAutoLogin", string.Empty);
			
			this.loginWait.SetActiveRecursively(true);
			this.secondPanel_Button.SetActiveRecursively(false);
			if(this.firstPanel.active)
				this.firstPanel.SetActiveRecursively(false);
			// Leaves userName and password as the first two fields; deviceToken is appended after
			// them to make a three-field loginReq.
			SubmitAccountInfo(guestUserName, GUESTPASSWORD);
			
			this.keyList.Add("deviceToken");
			this.dataList.Add( Map.IOSDeviceToken );
			this.typeList.Add(SubmitDataType.String);
			
			// Cleared before sending, so only a reply to this request triggers the success branch
			// below.
			Map.IsLoginSuccess = false;
			if(Map.AccountConnection == null){
				Debug.LogWarning("Line 98 ---< " + this.gameObject.name + " >--- | Warning : Map.AccountConnection == null !");
			}
			else
				Map.AccountConnection.SendMessageToSFX(this.keyList, this.dataList, this.typeList, "loginReq");
		}
		// Points the logic connection at the same URL the account login used, saves the username
		// and password fields, then loads the next scene.
		if(Map.IsLoginSuccess){
			Map.IsLoginSuccess = false;
			Map.LogicConnection.SetURL( Map.AccountConnection.URL );
			PlayerPrefs.SetString("UserName", username);
			PlayerPrefs.SetString("Password", password);
			this.LoadNextScene();
		}
		// Bind success and register success are handled the same way: save the new credentials and
		// return to the sign-in panel with the username prefilled.
		if(Map.IsGuestBindAccountSuccess){
			Map.IsGuestBindAccountSuccess = false;
			PlayerPrefs.SetString ("UserName", this.username);
	        PlayerPrefs.SetString ("Password", this.password);
			this.threePanel.SetActiveRecursively(false);
			this.secondPanel.SetActiveRecursively(true);
			this.button_SignIn.transform.localPosition = this.originPos_Button_SignIn;
			this.secondPanel_AutoSignIn.SetActiveRecursively(false);
			this.secondPanel_warningObj.SetActiveRecursively(false);
			this.label_UserName.text = this.username;
		}
		if(Map.IsAccountRegisterSuccess){
			Map.IsAccountRegisterSuccess = false;
			PlayerPrefs.SetString ("UserName", this.username);
	        PlayerPrefs.SetString ("Password", this.password);
			this.threePanel.SetActiveRecursively(false);
			this.secondPanel.SetActiveRecursively(true);
			this.button_SignIn.transform.localPosition = this.originPos_Button_SignIn;
			this.secondPanel_AutoSignIn.SetActiveRecursively(false);
			this.secondPanel_warningObj.SetActiveRecursively(false);
			this.label_UserName.text = this.username;
		}
		// The error text goes to the registration panel's warning only when the first panel is
		// hidden; otherwise only a log entry is written.
		if(Map.IsGuestBindAccountError){
			Map.IsGuestBindAccountError = false;
			if( !(this.firstPanel.active) ){
				this.label_Warning_threePanel.text = Map.RequestErrorText;
				this.label_Warning_threePanel.gameObject.active = true;
			}
			Debug.LogWarning("Line 124 ---< StartGame.cs >--- | The guset binding to user account error !");
		}
		if(Map.IsAccountRegisterError){
			Map.IsAccountRegisterError = false;
			if( !(this.firstPanel.active) ){
				this.label_Warning_threePanel.text = Map.RequestErrorText;
				this.label_Warning_threePanel.gameObject.active = true;
			}
			Debug.LogWarning("Line 132 ---< StartGame.cs >--- | The user account register error ! | Map.RequestErrorText : " + Map.RequestErrorText);
		}
		// Login failure: hide the wait indicator, restore the sign-in buttons, and centre Sign In
		// when the guest is already bound (no Cancel shown).
		if(Map.IsAccountError){
			this.loginWait.SetActiveRecursively(false);
			if(this.secondPanel.active){
				this.secondPanel_Button.SetActiveRecursively(true);
				if(this.guestUserName == "BIND_FINISH"){
					this.button_Cancel.SetActiveRecursively(false);
					this.button_SignIn.transform.localPosition = new Vector3(0f, this.originPos_Button_SignIn.y, this.originPos_Button_SignIn.z);
				}
				else
					this.button_SignIn.transform.localPosition = this.originPos_Button_SignIn;
			}
			// If no other panel is visible, reopen the first panel; the check below then routes
			// the error text to it.
			if(!this.secondPanel.active && !this.threePanel.active)
				this.firstPanel.SetActiveRecursively(true);
			Map.IsAccountError = false;
			if( !(this.firstPanel.active) ){
				this.label_Warning_secondPanel.text = Map.RequestErrorText;
				this.label_Warning_secondPanel.gameObject.active = true;
			}
			else{
				Debug.Log("Map.RequestErrorText : "+Map.RequestErrorText);
				this.label_Warning_firstPanel.text = Map.RequestErrorText;
				this.label_Warning_firstPanel.gameObject.active = true;
			}
			// Also stops a pending AutoLogin and clears the auto-login preference, so a failed
			// auto login does not repeat.
			if(this.secondPanel_AutoSignIn.active)
				Button_Cancel_AutoSignIn();
		}
		
	}
	
	/// <summary>
	/// dontTouch blocks input while the guest-state reply is awaited. The loop waits one frame per
	/// pass with no time limit.
	/// </summary>
	private IEnumerator CheckoutShow(){
		this.dontTouch.active = true;
		
		Map.IsLoadGuestExistStateFinish = false;
		if(Map.AccountConnection == null){
			Debug.LogWarning("Line 188 ---< " + this.gameObject.name + " >--- | Warning : Map.AccountConnection == null!");
		}
		else
			Map.AccountConnection.SendMessageToSFX("uid", Map.GUID, "getGuestAccountNameReq");
		while(!Map.IsLoadGuestExistStateFinish)
			yield return 1;
		
		this.guestUserName = Map.AccountConnection.GuestName;
		
		// The same test drives both the stored IsGuestExist preference and the field; NO_DATA or
		// BIND_FINISH means no guest to log in as.
		if(this.guestUserName != "NO_DATA" && this.guestUserName != "BIND_FINISH")	//判斷遊客是否存在
			PlayerPrefs.SetString("IsGuestExist", "Yes");
		else
			PlayerPrefs.SetString("IsGuestExist", "No");
		
		if(this.guestUserName != "NO_DATA" && this.guestUserName != "BIND_FINISH")		//判斷遊客是否存在
			this.isGuestExist = true;
		else
			this.isGuestExist = false;
			
		PlayerPrefs.SetString("GuestUserName", this.guestUserName);
		
		// A bound guest cannot play as guest again, so only the sign-in panel is shown, without
		// Cancel. Auto login starts if it was left on.
		if(this.guestUserName == "BIND_FINISH"){
			this.secondPanel.SetActiveRecursively(true);
			this.secondPanel_AutoSignIn.SetActiveRecursively(false);
			this.secondPanel_warningObj.SetActiveRecursively(false);
			this.threePanel.SetActiveRecursively(false);
			this.button_Cancel.SetActiveRecursively(false);
			this.button_SignIn.transform.localPosition = new Vector3(0f, this.originPos_Button_SignIn.y, this.originPos_Button_SignIn.z);
			if(PlayerPrefs.GetString("IsAutoLogin") == "Yes"){
				this.secondPanel_AutoSignIn.SetActiveRecursively(true);
				this.secondPanel_Button.SetActiveRecursively(false);
				StartCoroutine("AutoLogin");
			}
		}
		else{	//未綁定過Guest
			this.firstPanel.SetActiveRecursively(true);
			this.label_Warning_firstPanel.gameObject.active = false;
			this.threePanel.SetActiveRecursively(false);
			this.button_SignIn.transform.localPosition = this.originPos_Button_SignIn;
			if(PlayerPrefs.GetString("IsAutoLogin") == "Yes"){
				this.secondPanel.SetActiveRecursively(true);
				this.secondPanel_Button.SetActiveRecursively(false);
				this.secondPanel_warningObj.SetActiveRecursively(false);
				this.threePanel.SetActiveRecursively(false);
				StartCoroutine("AutoLogin");
			}
		}
		this.dontTouch.active = false;
	}

	/// <summary>
	/// Entry point for every successful path; the isPress latch makes repeat calls no-ops.
	/// </summary>
	private void LoadNextScene(){
		if(isPress)
			return;
		isPress = true;
		StartCoroutine( this.LoadScene() );
	}
	
	/// <summary>
	/// Sets DotaTutorial's IsStopCheck, starts its tutorial check, and waits a frame at a time
	/// until that check clears the flag. If DotaTutorial.self is missing, it logs and continues.
	/// </summary>
	private IEnumerator LoadScene(){
		
		if(DotaTutorial.self != null){
			DotaTutorial.self.IsStopCheck = true;
			StartCoroutine(DotaTutorial.self.CheckoutTheTutorialIsFinish());
			while(DotaTutorial.self.IsStopCheck)
				yield return null;
		}
		else
			Debug.LogError("Line 321 ---< " + this.gameObject.name + " >--- | Error : DotaTutorial.self == null ! | Method : LoadScene()");
		
		PlayerPrefs.SetString("ShowLoading", "Yes");

		PlayerPrefs.SetString("IsStartGame", "Yes");
		PlayerPrefs.SetString("IsStartGame2", "Yes");
		Map.IsFromStartGame = true;
		// Map.NextScene records MainLogic, while the scene actually loaded is the inspector value
		// nextScene.
		Map.NextScene = "MainLogic";
		Map.M_BattleMode = BattleMode.None;
		
		Application.LoadLevelAsync( this.nextScene );
	}
	
	/// <summary>
	/// 啟動遊客模式
	/// </summary>
	private void Button_GetGuestUserName(){
		// Local mode skips the server. In server mode a known guest logs in directly; otherwise
		// registGuestReq is sent and Update finishes the login when IsGetGuestUserName arrives.
		if(this.isSaveLocal){
			this.firstPanel.SetActiveRecursively(false);
			this.LoadNextScene();
		}
		else{
			if(Map.AccountConnection != null){
				if(PlayerPrefs.GetString("IsGuestExist") == "Yes"){
					PlayerPrefs.SetString("IsGuestLogin", "Yes");
					PlayerPrefs.SetString("IsAutoLogin", string.Empty);
					this.SubmitAccountInfo(PlayerPrefs.GetString("GuestUserName"), GUESTPASSWORD);
					
					this.keyList.Add("deviceToken");
					this.dataList.Add( Map.IOSDeviceToken );
					this.typeList.Add(SubmitDataType.String);
					
					this.loginWait.SetActiveRecursively(true);
					this.secondPanel_Button.SetActiveRecursively(false);
					if(this.firstPanel.active)
						this.firstPanel.SetActiveRecursively(false);
					Map.IsLoginSuccess = false;
					Map.AccountConnection.SendMessageToSFX(this.keyList, this.dataList, this.typeList, "loginReq");
				}
				else{
					// Cleared before the request so Update reacts only to this reply.
					Map.IsGetGuestUserName = false;
					Map.AccountConnection.SendMessageToSFX("GUID", Map.GUID, "registGuestReq");
				}
			}
			else{ 
				Debug.LogWarning("Line 341 ---< " + this.gameObject.name + " >--- | Connection.self == null !");
				return;
			}
		}
	}
	/// <summary>
	/// 啟動登入註冊遊客模式
	/// </summary>
	private void Button_SignIn_FirstPanel(){
		// Switches from the first panel to the sign-in panel with auto sign-in and warnings
		// hidden.
		this.firstPanel.SetActiveRecursively(false);
		this.secondPanel.SetActiveRecursively(true);
		this.secondPanel_AutoSignIn.SetActiveRecursively(false);
		this.secondPanel_warningObj.SetActiveRecursively(false);
	}
	/// <summary>
	/// 是否自動登入
	/// </summary>
	private IEnumerator AutoLogin(){
		// Started by name, so Button_Cancel_AutoSignIn's StopCoroutine("AutoLogin") can end it
		// during the 2-second wait. After the wait the cancel button is hidden and the saved
		// credentials are sent as a three-field loginReq.
		this.firstPanel.SetActiveRecursively(false);
		
		yield return new WaitForSeconds(2f);
		
		this.secondPanel_AutoSignIn_Cancel.SetActiveRecursively(false);
		this.username = PlayerPrefs.GetString ("UserName");
        this.password = PlayerPrefs.GetString ("Password");
		PlayerPrefs.SetString ("CurUserName", this.username);
        PlayerPrefs.SetString ("CurPassword", this.password);
		
		this.keyList.Clear();
		this.dataList.Clear();
		this.typeList.Clear();
		
		this.keyList.Add("userName");
        this.dataList.Add(username);
		this.typeList.Add(SubmitDataType.String);
        this.keyList.Add("password");
        this.dataList.Add(password);
		this.typeList.Add(SubmitDataType.String);
		this.keyList.Add("deviceToken");
        this.dataList.Add( Map.IOSDeviceToken );
		this.typeList.Add(SubmitDataType.String);
		
		PlayerPrefs.SetString("IsGuestLogin", "No");
		
		// Marks this as an account login and clears any stale error before sending, so Update
		// reacts only to this reply.
		Map.IsAccountLogin = true;
		Map.IsAccountError = false;
		if(Map.AccountConnection == null){
			Debug.LogWarning("Line 249 ---< " + this.gameObject.name + " >--- | Warning : Map.AccountConnection == null !");
			yield break;
		}
		Map.AccountConnection.SendMessageToSFX(this.keyList, this.dataList, this.typeList, "loginReq");
	}
	/// <summary>
	/// 啟動註冊介面
	/// </summary>
	private void Button_Register(){
		// The bind-guest checkbox appears only when a guest exists. The sign-in fields are emptied
		// so old input is not carried back.
		this.firstPanel.SetActiveRecursively(false);
		this.secondPanel.SetActiveRecursively(false);
		this.threePanel.SetActiveRecursively(true);
		this.threePanel_warningObj.SetActiveRecursively(false);
		if(this.isGuestExist)
			this.threePanel_Checkbox.gameObject.SetActiveRecursively(true);
		else
			this.threePanel_Checkbox.gameObject.SetActiveRecursively(false);
		this.label_UserName.text = string.Empty;
		this.label_Password.text = string.Empty;
	}
	/// <summary>
	/// 在輸入完帳號密碼後啟動登入
	/// </summary>
	private void Button_SignIn_SecondPanel(){
		// Checks run in order: username empty, username format, password empty, password format.
		// The first failure shows its warning and returns. Local mode then needs an exact match
		// with the saved credentials; server mode sends loginReq.
		this.secondPanel_warningObj.SetActiveRecursively(false);
		this.username = this.label_UserName.text;
		this.password = this.label_Password.text;
		
		if(this.username == string.Empty){
			this.label_Warning_UserName_secondPanel.text = LanguageSetting.GetLanguageText(TextID.UI10307);
			this.label_Warning_UserName_secondPanel.gameObject.active = true;
			return;
		}
		if( !WJ_Math.Checkout_String_MeetTheRequirements(this.username) ){
			this.label_Warning_UserName_secondPanel.text = LanguageSetting.GetLanguageText(TextID.UI10308);
			this.label_Warning_UserName_secondPanel.gameObject.active = true;
			return;
		}
		if(this.password == string.Empty){
			this.label_Warning_Password_secondPanel.text = LanguageSetting.GetLanguageText(TextID.UI10307);
			this.label_Warning_Password_secondPanel.gameObject.active = true;
			return;
		}
		if( !WJ_Math.Checkout_String_MeetTheRequirements(this.password) ){
			this.label_Warning_Password_secondPanel.text = LanguageSetting.GetLanguageText(TextID.UI10308);
			this.label_Warning_Password_secondPanel.gameObject.active = true;
			return;
		}
		if(this.isSaveLocal){
			// Saved abc/123 with typed abc/124 fails here, shows the UI10361 warning, and loads
			// nothing.
			if(PlayerPrefs.GetString("UserName") != this.username || PlayerPrefs.GetString("Password") != this.password){
				this.label_Warning_secondPanel.text = LanguageSetting.GetLanguageText(TextID.UI10361);
				this.label_Warning_secondPanel.gameObject.active = true;
				return;
			}
			this.LoadNextScene();
		}
		else{
			this.loginWait.SetActiveRecursively(true);
			this.secondPanel_Button.SetActiveRecursively(false);
			if(this.firstPanel.active)
				this.firstPanel.SetActiveRecursively(false);
			PlayerPrefs.SetString("IsGuestLogin", "No");
			
			Map.IsAccountLogin = true;
			this.SubmitAccountInfo(username, password);
			
			this.keyList.Add("deviceToken");
			this.dataList.Add( Map.IOSDeviceToken );
			this.typeList.Add(SubmitDataType.String);
			
			Map.IsLoginSuccess = false;
			Map.IsAccountError = false;
			if(Map.AccountConnection == null){
				Debug.LogWarning("Line 316 ---< " + this.gameObject.name + " >--- | Warning : Map.AccountConnection == null !");
				return;
			}
			Map.AccountConnection.SendMessageToSFX(this.keyList, this.dataList, this.typeList, "loginReq");
		}
	}
	/// <summary>
	/// 啟動回到firstPanel
	/// </summary>
	private void Button_Cancel(){
		// Returns to the first panel and hides any stale warning there.
		this.secondPanel.SetActiveRecursively(false);
		this.firstPanel.SetActiveRecursively(true);
		this.label_Warning_firstPanel.gameObject.active = false;
	}
	/// <summary>
	/// 取消自動登入
	/// </summary>
	private void Button_Cancel_AutoSignIn(){
		// Runs from the auto sign-in cancel button and from Update on a login error. Clearing
		// IsAutoLogin keeps the next start from auto logging in.
		this.secondPanel_AutoSignIn.SetActiveRecursively(false);
		this.secondPanel_Button.SetActiveRecursively(true);
		if(this.guestUserName == "BIND_FINISH")
			this.button_Cancel.SetActiveRecursively(false);
		this.label_UserName.text = PlayerPrefs.GetString("UserName");
		StopCoroutine("AutoLogin");
		PlayerPrefs.SetString("IsAutoLogin", string.Empty);
	}
	/// <summary>
	/// 回到secondPanel
	/// </summary>
	private void Button_Back(){
		// Returns to the sign-in panel, keeps Cancel hidden for a bound guest, and wipes the
		// registration fields.
		this.threePanel.SetActiveRecursively(false);
		this.secondPanel.SetActiveRecursively(true);
		this.secondPanel_AutoSignIn.SetActiveRecursively(false);
		this.secondPanel_warningObj.SetActiveRecursively(false);
		if(this.guestUserName == "BIND_FINISH")
			this.button_Cancel.SetActiveRecursively(false);
		this.label_UserName_threePanel.text = string.Empty;
		this.label_Password_threePanel.text = string.Empty;
		this.label_Password_Again_threePanel.text = string.Empty;
	}
	/// <summary>
	/// 在輸入完帳號密碼後啟動註冊
	/// </summary>
	private void Button_OK(){
		// Seven checks run in order, the last requiring the confirmation to equal the password;
		// the first failure marks its field with X and returns. Local mode just saves the
		// credentials. Server mode sends convertNormalReq or registNormalReq, whose result flags
		// Update handles.
		this.threePanel_warningObj.SetActiveRecursively(false);
		this.username = this.label_UserName_threePanel.text;
		this.password = this.label_Password_threePanel.text;
		
		string tempStr = this.label_Password_Again_threePanel.text;
		
		if(this.username == string.Empty){
			this.label_Warning_UserName_threePanel.text = "X";
			this.label_Warning_UserName_threePanel.gameObject.active = true;
			return;
		}
		if( !WJ_Math.Checkout_String_MeetTheRequirements(this.username) ){
			this.label_Warning_UserName_threePanel.text = "X";
			this.label_Warning_UserName_threePanel.gameObject.active = true;
			return;
		}
		if(this.password == string.Empty){
			this.label_Warning_Password_threePanel.text = "X";
			this.label_Warning_Password_threePanel.gameObject.active = true;
			return;
		}
		if( !WJ_Math.Checkout_String_MeetTheRequirements(this.password) ){
			this.label_Warning_Password_threePanel.text = "X";
			this.label_Warning_Password_threePanel.gameObject.active = true;
			return;
		}
		if(tempStr == string.Empty){
			this.label_Warning_Password_Again_threePanel.text = "X";
			this.label_Warning_Password_Again_threePanel.gameObject.active = true;
			return;
		}
		if( !WJ_Math.Checkout_String_MeetTheRequirements(tempStr) ){
			this.label_Warning_Password_Again_threePanel.text = "X";
			this.label_Warning_Password_Again_threePanel.gameObject.active = true;
			return;
		}
		if(this.password != tempStr){
			this.label_Warning_Password_Again_threePanel.text = "X";
			this.label_Warning_Password_Again_threePanel.gameObject.active = true;
			return;
		}
		
		if(this.isSaveLocal){
			PlayerPrefs.SetString ("UserName", this.username);
		    PlayerPrefs.SetString ("Password", this.password);
			this.threePanel.SetActiveRecursively(false);
			this.secondPanel.SetActiveRecursively(true);
			this.secondPanel_AutoSignIn.SetActiveRecursively(false);
			this.secondPanel_warningObj.SetActiveRecursively(false);
			this.label_UserName.text = this.username;
		}
		else{
			// The checkbox must be both checked and visible. A tick left over while hidden, when
			// no guest exists, falls through to plain registration.
			if(this.threePanel_Checkbox.isChecked && this.threePanel_Checkbox.gameObject.active){
				this.keyList.Clear();
				this.dataList.Clear();
				this.typeList.Clear();
				
				this.keyList.Add("GUID");
		        this.dataList.Add(Map.GUID);
				this.typeList.Add(SubmitDataType.String);
				this.keyList.Add("originalName");
		        this.dataList.Add(PlayerPrefs.GetString("GuestUserName"));
				this.typeList.Add(SubmitDataType.String);
		        this.keyList.Add("userName");
		        this.dataList.Add(this.username);
				this.typeList.Add(SubmitDataType.String);
		        this.keyList.Add("password");
		        this.dataList.Add(this.password);
				this.typeList.Add(SubmitDataType.String);
		        this.keyList.Add("rePassword");
		        this.dataList.Add(tempStr);
				this.typeList.Add(SubmitDataType.String);
				
				// Stored on Map before sending, together with cleared result flags, so only this
				// request's reply is seen.
				Map.GuestOriginUserName = PlayerPrefs.GetString("GuestUserName");
				Map.GuestNewUserName = this.username;
				Map.IsGuestBindAccountSuccess = false;
				Map.IsGuestBindAccountError = false;
				if(Map.AccountConnection == null){
					Debug.LogWarning("Line 588 ---< " + this.gameObject.name + " >--- | Warning : Map.AccountConnection == null !");
					return;
				}
				Map.AccountConnection.SendMessageToSFX(this.keyList, this.dataList, this.typeList, "convertNormalReq");
			}
			else{
				this.keyList.Clear();
				this.dataList.Clear();
				this.typeList.Clear();
				
				this.keyList.Add("GUID");
		        this.dataList.Add(Map.GUID);
				this.typeList.Add(SubmitDataType.String);
		        this.keyList.Add("userName");
		        this.dataList.Add(this.username);
				this.typeList.Add(SubmitDataType.String);
		        this.keyList.Add("password");
		        this.dataList.Add(this.password);
				this.typeList.Add(SubmitDataType.String);
		        this.keyList.Add("rePassword");
		        this.dataList.Add(tempStr);
				this.typeList.Add(SubmitDataType.String);
				
				Map.IsAccountRegisterSuccess = false;
				Map.IsAccountRegisterError = false;
				if(Map.AccountConnection == null){
					Debug.LogWarning("Line 618 ---< " + this.gameObject.name + " >--- | Warning : Map.AccountConnection == null !");
					return;
				}
				Map.AccountConnection.SendMessageToSFX(this.keyList, this.dataList, this.typeList, "registNormalReq");
			}
		}
	}
	/// <summary>
	/// 將使用者名稱與密碼記下
	/// </summary>
	/// <param name="userName">Username.</param>
	/// <param name="password">Password.</param>
	private void SubmitAccountInfo(string userName, string password){
		// Resets the payload to exactly userName and password and records them as the current
		// credentials; callers append deviceToken afterwards.
		this.keyList.Clear();
		this.dataList.Clear();
		this.typeList.Clear();
		
		this.keyList.Add("userName");
        this.dataList.Add(userName);
		this.typeList.Add(SubmitDataType.String);
		PlayerPrefs.SetString ("CurUserName", userName);
        this.keyList.Add("password");
        this.dataList.Add(password);
		this.typeList.Add(SubmitDataType.String);
		PlayerPrefs.SetString("CurPassword", password);
	}
}
