/*
 * Holds the per-platform version ids and upgrade addresses that First compares and opens, plus the
 * isGetVersion flag that First polls. GetVersionFromServer sends getVersionReq over the account
 * connection, or logs and returns if there is none.
 */
using UnityEngine;

public class VersionCheckout : MonoBehaviour {
	public static bool isGetVersion = false;
	
	public static string version_Android = "1.0.0";
	public static int versionID_Android = 100;
	public static string upgradeURL_Android = "default_upgradeURL_Android";
	
	public static string version_IOS = "1.0.0";
	public static int versionID_IOS = 100;
	public static string upgradeURL_IOS = "default_upgradeURL_IOS";
	
	public static void GetVersionFromServer () {
		if (Map.AccountConnection == null) {
			Debug.LogWarning("Line 24 ---< " + "VersionCheckout.cs" + " >--- | Error : Map.AccountConnection == null ! (Not get the server's version)");
			return ;
		}
		
		Map.AccountConnection.SendMessageToSFX(string.Empty, string.Empty, "getVersionReq");
	}
}
