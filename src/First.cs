/*
 * Starts config loading at startup. Once the needed flags are up, it either shows a forced-upgrade
 * panel or loads nextScene asynchronously. With isSaveLocal only FileDataInit's completion is
 * awaited; otherwise the account connection, the directory read, the server version and the device
 * token must also be ready.
 */
using UnityEngine;

public class First : MonoBehaviour {
	[HideInInspector]
	public static First self;
	
	public Language mLanguage;
	
	public bool isAutoGetLanuage = false;
	public string version = "1.0.0";
	public int versionId = 100;
	
	public bool isSaveLocal = true;
	
	public GameObject upgradePanel;
	public UILabel label_Notes;
	
	public int bigLevelCount = 15;
	public int bigLevelDifficultyCount = 3;
	public int smallLevelCount = 5;
	
	public string nextScene = "StartGame";
	
	private bool isGetDeviceToken;
	private float curTime_GetDeviceToken;
	public float duration_GetDeviceToken = 5f;
	
	void Awake () {
		self = this;
		
		// Only iOS starts without a device token, and Map gets a placeholder token there.
		isGetDeviceToken = (Application.platform == RuntimePlatform.IPhonePlayer)? false : true;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Map.IOSDeviceToken = "IOS_Default";
		}
		else {
			Map.IOSDeviceToken = string.Empty;
		}
	}

	void Start () {
		StartCoroutine(FileDataInit.self.InitConfigInfo());
		
		if (isSaveLocal) {
			PlayerPrefs.SetString("SaveLocal", "Yes");
		}
		else {
			PlayerPrefs.SetString("SaveLocal", "No");
		}
		
		Map.IsAutoGetLanuage = isAutoGetLanuage;
		Map.SetSystemLanuage(Map.GetSystemLanuage(true));
		
		curTime_GetDeviceToken = 0;
	}

	void Update () {
		/**
		 * 确保数据读取完成 再进行加载
		 */
		if ((isSaveLocal && FileDataInit.self.IsInitFinish)
			|| (FileDataInit.self.IsInitFinish && Map.IsConnectToServerSuccess_Account
			&& ObjectPools.self.IsReadFinish && VersionCheckout.isGetVersion
			&& isGetDeviceToken)
			) {
			
			// Clearing the flags, IsInitFinish above all, keeps this block from running again on
			// later frames.
			FileDataInit.self.IsInitFinish = false;
			VersionCheckout.isGetVersion = false;
			Map.IsConnectToServerSuccess_Account = false;
			Map.IsConnectToServerSuccess_Logic = false;
			ObjectPools.self.IsReadFinish = false;
			
			int serverVersionID = Application.platform == RuntimePlatform.IPhonePlayer ? VersionCheckout.versionID_IOS : VersionCheckout.versionID_Android;
			
			// With VersionCheckout's initial ids of 100 and a versionId of 100, 100 < 100 is false
			// and the scene loads.
			if (versionId < serverVersionID) {
				// force upgrade
				upgradePanel.SetActiveRecursively(true);
			}
			else {
				
				Application.LoadLevelAsync(nextScene);
			}
		}
	}
		
	void Button_Ok_Upgrade () {
		// force upgrade
		string tempURL = Application.platform == RuntimePlatform.IPhonePlayer ? VersionCheckout.upgradeURL_IOS : VersionCheckout.upgradeURL_Android;
		
		// Opens the iOS or Android upgrade address held by VersionCheckout.
		Application.OpenURL(tempURL);
	}
	
	public void ShowWarning (string txt) {
		label_Notes.text = txt;
		label_Notes.GetComponent<UILabel>().color = Color.red;
	}
}
