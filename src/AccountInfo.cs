/*
 * Drives an account panel where a guest binds a username and password, or a registered player sees
 * their stored name and can log out. Button_OK checks the three input labels, then either saves
 * the credentials to PlayerPrefs or sends a "convertNormalReq" through Map.AccountConnection.
 * Update then polls Map flags: on bind success it sends a "loginReq" with the same credentials,
 * and on login success it saves them and closes the panel. The username and password fields carry
 * Button_OK's values to those later Update passes. dontTouch blocks input while a request is
 * pending and is hidden on login success or bind error.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;


public class AccountInfo : MonoBehaviour {
	public GameObject threePanel;
	public GameObject threePanel_Button_LogOut;
	
	public UILabel label_UserName_threePanel;
	public UILabel label_Password_threePanel;
	public UILabel label_Password_Again_threePanel;
	
	public GameObject threePanel_warningObj;
	public UILabel label_Warning_UserName_threePanel;
	public UILabel label_Warning_Password_threePanel;
	public UILabel label_Warning_Password_Again_threePanel;
	
	public GameObject threePanel_logOutObj;
	public UILabel label_Warning_threePanel;
	
	public GameObject accountPanel;
	public UILabel label_account_info;
	
	public GameObject registerPanel;
	
	public GameObject dontTouch;

	public string accountInfo0 ; 
	public string accountInfo1 ; 
	
	private string username;
	private string password;
	
	public string preSceneName = "StartGame";
	
	
	/// <summary>
	/// Read from the "SaveLocal" preference in Start; when true, Button_OK stores the credentials
	/// locally and sends nothing.
	/// </summary>
	private bool isSaveLocal = true;
	
	
	/// <summary>
	/// Parallel lists: entry i of keyList, dataList and typeList together describe one request
	/// field, and they are cleared and refilled before each send.
	/// </summary>
	private List<string> keyList;
	private List<string> dataList;
	private List<SubmitDataType> typeList;
	
	
	#region UNITY FUNCTION.
	
	void Start () {
		// Only the exact string "Yes" gives true; a missing key reads as an empty string and gives
		// false.
		isSaveLocal = PlayerPrefs.GetString("SaveLocal") == "Yes" ? true : false ;
		
		keyList = new List<string>();
		dataList = new List<string>();
		typeList = new List<SubmitDataType>();
	}
	
	void Update () {
		// The flag is reset first so this block runs once per success, not every frame.
		if(Map.IsGuestBindAccountSuccess){
			Map.IsGuestBindAccountSuccess = false;
			
			// These are the values captured by the last Button_OK, reused here for the follow-up
			// login.
			PlayerPrefs.SetString("UserName", username);
			PlayerPrefs.SetString("Password", password);
			
			keyList.Clear();
			dataList.Clear();
			typeList.Clear();
			
			keyList.Add("userName");
			dataList.Add(username);
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("password");
			dataList.Add(password);
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("deviceToken");
			dataList.Add(Map.IOSDeviceToken);
			typeList.Add(SubmitDataType.STRING);
			
			// Both flags are cleared before sending, so the next checks react only to the answer
			// to this login.
			Map.IsLoginSuccess = false;
			Map.IsAccountError = false;
			
			if(Map.AccountConnection == null){
				Debug.LogWarning("Line 316 ---< " + gameObject.name + " >--- | Warning : Map.AccountConnection == null !");
			}else{
				Map.AccountConnection.SendMessageToSFX(keyList,dataList,typeList,"loginReq");
			}
		}

		// Marks the session as non-guest, so the next ShowAccountMenu takes the registered-user
		// branch.
		if(Map.IsLoginSuccess){
			Map.IsLoginSuccess = false;
			
			PlayerPrefs.SetString("UserName", username);
			PlayerPrefs.SetString("Password", password);
			PlayerPrefs.SetString("IsGuestLogin","No");
			
			threePanel.SetActiveRecursively(false);
			
			dontTouch.active = false;
		}
		
		// The blocker is removed so the player can try again, and Map.RequestErrorText is shown in
		// the log-out warning label.
		if(Map.IsGuestBindAccountError){
			dontTouch.active = false;
			Map.IsGuestBindAccountError = false;
			
			label_Warning_threePanel.text = Map.RequestErrorText;
			label_Warning_threePanel.gameObject.active = true;
			
			Debug.LogWarning("Line 124 ---< AccountInfo.cs >--- | The guset binding to user account error !");
		}
	}
	
	#endregion	
	
	#region CUSTOM FUNCTION.
	
	/// <summary>
	/// Guests get the register panel without a log-out button; registered players get the account
	/// panel with their stored name.
	/// </summary>
	public void ShowAccountMenu ()
	{
		threePanel.SetActiveRecursively(true);
		threePanel_warningObj.SetActiveRecursively(false);
		threePanel_logOutObj.SetActiveRecursively(false);

		if (PlayerPrefs.GetString ("IsGuestLogin") == "Yes") {
			accountPanel.SetActiveRecursively (false);
			threePanel_Button_LogOut.SetActiveRecursively (false);
		} else {
			registerPanel.SetActiveRecursively (false);

			string tempStr = LanguageSetting.GetLanguageText (TextID.UI10111);
			// The localized text is split at its first and last double quote, and the quoted part
			// is replaced by the coloured name; e.g. `Hi "x" now` with name Tom gives `Hi
			// [71C671]Tom[-]  now`. The text must contain a quote, or Substring gets length -1 and
			// throws.
			label_account_info.text = tempStr.Substring (0, tempStr.IndexOf ('"')) + " [71C671]" + PlayerPrefs.GetString ("UserName") + "[-] " + tempStr.Substring (tempStr.LastIndexOf ('"') + 1);
		}
	}
	
	void Button_Back ()
	{
		threePanel.SetActiveRecursively(false);
		
		// Clearing the inputs means the panel opens empty next time.
		label_UserName_threePanel.text = string.Empty;
		label_Password_threePanel.text = string.Empty;
		label_Password_Again_threePanel.text = string.Empty;
	}
	
	void Button_OK ()
	{
		// The checks run in order (name, password, repeat), and the first failure marks its field
		// with "X" and returns, so at most one warning appears per press.
		threePanel_warningObj.SetActiveRecursively(false);
		
		username = label_UserName_threePanel.text;
		password = label_Password_threePanel.text;
		
		string repassword = label_Password_Again_threePanel.text;
		
		if(username == string.Empty){
			label_Warning_UserName_threePanel.text = "X";
			label_Warning_UserName_threePanel.gameObject.active = true;
			return;
		}else if(!WJ_Math.Checkout_String_MeetTheRequirements(username)){
			label_Warning_UserName_threePanel.text = "X";
			label_Warning_UserName_threePanel.gameObject.active = true;
			return;
		}

		if(password == string.Empty){
			label_Warning_Password_threePanel.text = "X";
			label_Warning_Password_threePanel.gameObject.active = true;
			return;
		}else if(!WJ_Math.Checkout_String_MeetTheRequirements(password)){
			label_Warning_Password_threePanel.text = "X";
			label_Warning_Password_threePanel.gameObject.active = true;
			return;
		}
		
		if(repassword == string.Empty){
			label_Warning_Password_Again_threePanel.text = "X";
			label_Warning_Password_Again_threePanel.gameObject.active = true;
			return;
		}else if(!WJ_Math.Checkout_String_MeetTheRequirements(repassword)){
			label_Warning_Password_Again_threePanel.text = "X";
			label_Warning_Password_Again_threePanel.gameObject.active = true;
			return;
		}
		
		// Both passwords have already passed the checks above; a mismatch is flagged on the repeat
		// field.
		if(password != repassword){
			label_Warning_Password_Again_threePanel.text = "X";
			label_Warning_Password_Again_threePanel.gameObject.active = true;
			return;
		}
		
		// Input stays blocked until the bind result arrives; in local mode it is released right
		// away.
		dontTouch.active = true;
		
		if(isSaveLocal)
		{
			PlayerPrefs.SetString("UserName", username);
			PlayerPrefs.SetString("Password", password);
			
			threePanel.SetActiveRecursively(false);
			
			dontTouch.active = false;
		}
		else
		{
			keyList.Clear();
			dataList.Clear();
			typeList.Clear();
			
			keyList.Add("GUID");
			dataList.Add(Map.GUID);
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("originalName");
			dataList.Add(PlayerPrefs.GetString("GuestUserName"));
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("userName");
			dataList.Add(username);
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("password");
			dataList.Add(password);
			typeList.Add(SubmitDataType.STRING);
			
			keyList.Add("rePassword");
			dataList.Add(repassword);
			typeList.Add(SubmitDataType.STRING);
			
			Map.GuestOriginUserName = PlayerPrefs.GetString("GuestUserName");
			Map.GuestNewUserName = username;
			
			// Cleared before sending, so Update reacts only to this request's outcome.
			Map.IsGuestBindAccountSuccess = false;
			Map.IsGuestBindAccountError = false;
			
			Map.AccountConnection.SendMessageToSFX(keyList,dataList,typeList,"convertNormalReq");
		}
	}
	
	void LoadPreviousScene ()
	{
		// Scene loading is asynchronous, so the dontTouch set by the caller keeps blocking input
		// meanwhile.
		Application.LoadLevelAsync(preSceneName);
	}
	
	void Button_LogOut ()
	{
		threePanel_logOutObj.SetActiveRecursively(true);
	}
	
	void Button_OK_LogOut ()
	{
		// Disconnects if a connection exists, then clears the stored credentials and the
		// auto-login preference before returning to preSceneName.
		dontTouch.active = true;
		
		if(Map.LogicConnection != null){
			Map.LogicConnection.Disconnect();
		}

		PlayerPrefs.SetString("UserName",string.Empty);
		PlayerPrefs.SetString("Password",string.Empty);
		PlayerPrefs.SetString("IsAutoLogin",string.Empty);
		
		LoadPreviousScene();
	}
	
	void Button_Cancel_LogOut ()
	{
		threePanel_logOutObj.SetActiveRecursively(false);
	}
	
	#endregion	
}
