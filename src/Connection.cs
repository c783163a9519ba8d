/*
 * Keeps one SmartFoxServer client connection, either the account connection or the logic
 * connection, and turns server extension replies into fields on this object and static flags on
 * Map that the rest of the game polls. Start builds the client and wires five event handlers, and
 * FixedUpdate pumps the queued events so every handler runs on the Unity main thread. Callers send
 * through SendMessageToSFX, whose coroutine connects on demand, waits for the login that
 * Connection_Response starts after a successful connect, and then sends an extension request.
 * Update runs two timers: a request timeout that raises an account error after
 * duration_CheckTimeout seconds without a reply, and a reconnection timer that retries the connect
 * until Connection_Response reports success. Extension_Response switches on the reply command
 * name, mostly storing payload strings and setting a finish, no-data or error flag for each
 * request.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// A MonoBehaviour that owns the SmartFox client for one connection role; a scene object carries
/// one instance per role, and Awake publishes it on Map so other code reaches it through
/// Map.AccountConnection or Map.LogicConnection.
/// </summary>
public class Connection : MonoBehaviour 
{
	/// <summary>
	/// Selects the role of this connection: it decides which Map slot Awake fills and which branch
	/// Login_Response takes after the server accepts the login.
	/// </summary>
	public enum ConnectionType
    {
        Account     ,
        Logic       ,        
    }
	
    #region Const string
    /// <summary>
    /// 空白
    /// </summary>
    const string EMPTY_CHAR = "";
    /// <summary>
    /// 完成
    /// </summary>
    const int DONE = 1;
    /// <summary>
    /// 错误
    /// </summary>
    const int ERROR = -1;    
    /// <summary>
    /// 成功
    /// </summary>
    const int SUCCESS = 200;
    /// <summary>
    /// 用户名已存在
    /// </summary>
    const int USERNAME_EXISTS = 304;
    /// <summary>
    /// 用户名太长
    /// </summary>
    const int USERNAME_TOO_LONG = 305;
    /// <summary>
    /// 用户名太短
    /// </summary>
    const int USERNAME_TOO_SHORT = 306;
    /// <summary>
    /// 用户名不能为空
    /// </summary>
    const int USERNAME_NOT_EMPTY = 400;
    /// <summary>
    /// 密码不一致
    /// </summary>
    const int PASSWORD_NOT_EQUALS = 401;
    /// <summary>
    /// 密码不能为空
    /// </summary>
    const int PASSWORD_NOT_EMPTY = 402;
    /// <summary>
    /// 密码太短
    /// </summary>
    const int PASSWORD_TOO_SHORT = 406;
    /// <summary>
    /// 密码太长
    /// </summary>
    const int PASSWORD_TOO_LONG = 407;
    /// <summary>
    /// 登录错误
    /// </summary>
    const int LOGIN_ERROR = 404;
    /// <summary>
    /// 参数不正确
    /// </summary>
    const int ARGUMENT_NOT_CORRECT = 405;
    /// <summary>
    /// 服务器错误
    /// </summary>
    const int SERVER_ERROR = 500;
    /// <summary>
    /// 服务器达到上限
    /// </summary>
    const int SERVER_QUOTA = 503;
    /// <summary>
    /// 重复登录
    /// </summary>
    const int ALREADY_LOGIN = 509;
    #endregion

    private const int TIMEOUT = 10;

    /// <summary>
    /// Host used by every Connect call; SetURL replaces it, and only connects made after the change
    /// use the new value.
    /// </summary>
    public string serverURL = "203.0.113.53";
    public int serverPort = 9933;
    /// <summary>
    /// Zone name passed in the LoginRequest that Connection_Response sends once the socket is open.
    /// </summary>
    public string serverZone = "CocExamples";

    /// <summary>
    /// Set in the inspector; any value other than Account is registered as the logic connection in
    /// Awake.
    /// </summary>
    public ConnectionType connectionType;

    /// <summary>
    /// 是否是与服务器的连接
    /// </summary>
    public bool isConnectionServer;

    public string errorText_NoNetwork;

    public string errorText_304;

    public string errorText_404;

    /// <summary>
    /// The three map parts are filled together by the map, random fight, revenge and replay replies
    /// from the "result", "WALL_JSON_1" and "WALL_JSON_2" payload keys, and they are written even
    /// when the reply reports a failure.
    /// </summary>
    public string MapInfoData_Part1 { get; set; }

    public string MapInfoData_Part2 { get; set; }

    public string MapInfoData_Part3 { get; set; }

    public string EnemyUserName { get; set; }

    public string EnemyInfo { get; set; }

    public string BarracksInfoData { get; set; }

    public string HeroInfoData { get; set; }

    public string ProductionInfoData { get; set; }

    public string AchievementInfoData { get; set; }

    public string GuestName { get; set; }

    public string UserArgument { get; set; }

    public string TrainQueueData { get; set; }

    public string EmallMessage { get; set; }

    /// <summary>
    /// Cups won and lost are copied from the random fight and revenge replies and are left
    /// unchanged by every other reply.
    /// </summary>
    public int SelfGetCups { get; set; }

    public int SelfLostCups { get; set; }

    public int CheckPoint_Golds { get; set; }

    public int CheckPoint_Elixirs { get; set; }

    /// <summary>
    /// Set to true only by a positive addFreeMapsInfoResp result and never reset by this class.
    /// </summary>
    public bool IsAddTotalFinish { get; set; }

    /// <summary>
    /// Read-only view of the login state: true between a LOGIN event and the next CONNECTION_LOST
    /// event.
    /// </summary>
    public bool IsLoginConnected
    {
        get
        {
            return isLoginConnected;
        }
    }

    /// <summary>
    /// Filled from the "balanceIp" value of each loginResp reply, whether or not that login
    /// succeeded.
    /// </summary>
    public string URL
    {
        get;
        set;
    }

    /// <summary>
    /// 等待请求超时
    /// </summary>
    private bool isCheckTimeout;

    /// <summary>
    /// 检查超时的持续时间
    /// </summary>
    private float duration_CheckTimeout = 20;

    /// <summary>
    /// 请求超时的时间
    /// </summary>
    private float curTime_CheckTimeout;

    /// <summary>
    /// Seconds the send coroutines wait between connect attempts while the client is not connected.
    /// </summary>
    private float requestTime = 1.0f;

    /// <summary>
    /// Created in Start, so a SendMessageToSFX call made before Start has run would dereference a
    /// null client.
    /// </summary>
    private SmartFox mSmartFox;

    /// <summary>
    /// 登录成功
    /// </summary>
    private bool isLoginConnected;

    /// <summary>
    /// 重连持续时间
    /// </summary>
    private float duration_Reconnection = 1.0f;

    /// <summary>
    /// 等待重连
    /// </summary>
    private bool isWaitReconnection;

    /// <summary>
    /// 当前重连时间
    /// </summary>
    private float curTime_Reconnection;

    /// <summary>
    /// Runs before Start, so the Map slot is filled before any connect happens; a second instance
    /// with the same role replaces the first in that slot.
    /// </summary>
    void Awake()
    {
        // Keeps the connection and its socket alive across scene loads instead of reconnecting in
        // each scene.
        DontDestroyOnLoad(gameObject);

        if (connectionType == ConnectionType.Account)
        {
            Map.AccountConnection = this;
        }
        else
        {
            Map.LogicConnection = this;
        }
    }

	/// <summary>
	/// Changes only the stored host; an open connection stays on the old host until it drops and
	/// reconnects.
	/// </summary>
	public void SetURL(string url)
	{
		serverURL = url;
	}


	// Use this for initialization
	void Start () 
	{
        // Prefetches the socket policy from the server on the web player and in the editor before
        // any connect is attempted.
        if (Application.isWebPlayer == true || Application.isEditor == true)
        {
            if (Security.PrefetchSocketPolicy(serverURL, serverPort, SERVER_ERROR) == false)
            {
            }
        }
               
        // The constructor argument turns on the client's debug output.
        mSmartFox = new SmartFox(true);

        RegisterSmartFox();

        // With isConnectionServer false no connection is opened here; it is made lazily by the
        // first send.
        if (isConnectionServer)
        {
            mSmartFox.Connect(serverURL, serverPort);
        } 
    }

    // Update is called once per frame
    void Update()
    {
        // The request timer counts up while isCheckTimeout is set; SendMessageToSFX resets it to
        // zero, and any extension reply or successful connect clears it.
        if (isCheckTimeout)
        {
            curTime_CheckTimeout += Time.deltaTime;
            // Example: with duration_CheckTimeout at 20 and a frame time of 0.5 seconds, the error
            // is raised on the fortieth frame after the request; the flag is then cleared so the
            // error fires once per armed timeout.
            if (curTime_CheckTimeout >= duration_CheckTimeout)
            {
                isCheckTimeout = false;
                // Sets the same Map error fields the login path uses, so the UI treats a timeout
                // like a failed account request with the UI10410 text.
                Map.IsAccountError = true;
                Map.RequestErrorText = LanguageSetting.GetLanguageText(TextID.UI10410);

                // The debug warning is shown only when both Managers.self and DebugManager.self
                // exist.
                if (Managers.self != null && DebugManager.self != null)
                {
                    DebugManager.self.WarningClientAndServerError(LanguageSetting.GetLanguageText(TextID.UI10410), "Request server time out !");
                }
            }
        }

        // Reconnection is armed by a failed connect or a refused login and disarmed only by a
        // successful CONNECTION event.
        if (isWaitReconnection)
        {
            curTime_Reconnection += Time.deltaTime;
            if (curTime_Reconnection >= duration_Reconnection)
            {
                // Subtracting the interval instead of zeroing keeps the leftover time: with a 1
                // second interval and 0.3 second frames the timer reads 0.3, 0.6, 0.9, 1.2, fires,
                // and restarts at 0.2.
                curTime_Reconnection -= duration_Reconnection;

                // ConnectToSFS does nothing while the client is already connected, so an extra
                // tick after the socket opens is harmless.
                ConnectToSFS();
            }
        }
    }
	
	/// <summary>
	/// Queued SmartFox events are dispatched here, so every handler registered below runs inside
	/// FixedUpdate at the fixed timestep rate rather than on the network thread.
	/// </summary>
	void FixedUpdate () 
	{
		if(mSmartFox != null)
		{			
			mSmartFox.ProcessEvents();
		}
	}
    /// <summary>
    /// Wires the five events this class reacts to; any other SmartFox event is ignored.
    /// </summary>
    private void RegisterSmartFox()
    {
        // Connection_Response starts the login, so the connect and login steps always happen in
        // that order.
        mSmartFox.AddEventListener(SFSEvent.CONNECTION, Connection_Response);
        mSmartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost_Response);
        mSmartFox.AddEventListener(SFSEvent.LOGIN, Login_Response);
        mSmartFox.AddEventListener(SFSEvent.LOGIN_ERROR, LoginError_Response);
        mSmartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, Extension_Response);
    }

    /// <summary>
    /// Opens the socket only when it is closed and arms the request timeout without resetting its
    /// counter, so time already counted toward the timeout is kept.
    /// </summary>
    private void ConnectToSFS()
    {
        if (mSmartFox.IsConnected == false)
        {
            isCheckTimeout = true;

            mSmartFox.Connect(serverURL, serverPort);
        }
    }

    /// <summary>
    /// Entry point for single-string requests: arms a fresh timeout, then hands the work to a
    /// coroutine so the caller never blocks on connecting or logging in.
    /// </summary>
    public void SendMessageToSFX(string key, string message, string requsetOperator)
    {
        isCheckTimeout = true;

        curTime_CheckTimeout = 0;

        StartCoroutine(AsynSendMessageToSFX(key, message, requsetOperator));
    }

    /// <summary>
    /// Wraps the message under the given key, connects if needed, and sends an extension request
    /// named by requsetOperator.
    /// </summary>
    private IEnumerator AsynSendMessageToSFX(string key, string message, string requsetOperator)
    {
        ISFSObject sfsObj = new SFSObject();
        sfsObj.PutUtfString(key, message);

        int times = 0;
        bool isWaitConnection = false;
        // While the socket is closed, a connect is issued every requestTime seconds; example: if
        // connecting takes 1.5 seconds, the loop runs twice and the coroutine resumes after 2
        // seconds.
        while (mSmartFox.IsConnected == false)
        {
            isWaitConnection = true;
            times++;
            ConnectToSFS();

            yield return new WaitForSeconds(requestTime);
        }

        // Only a send that had to connect waits here; it polls each frame until Login_Response
        // sets isLoginConnected, because the zone rejects extension requests before login. A send
        // that found the socket already open skips this wait.
        while (isWaitConnection)
        {
            if (isLoginConnected)
            {
                isWaitConnection = false;
                break;
            }

            yield return null;
        }

        mSmartFox.Send(new ExtensionRequest(requsetOperator, sfsObj));
    }

    /// <summary>
    /// Entry point for requests with several fields; keyList, dataList and typeList are read by the
    /// same index and must have the same length.
    /// </summary>
    public void SendMessageToSFX(List<string> keyList, List<string> dataList, List<SubmitDataType> typeList, string requsetOperator)
    {
        isCheckTimeout = true;

        curTime_CheckTimeout = 0;

        StartCoroutine(AsynSendMessageToSFX(keyList, dataList, typeList, requsetOperator));
    }

    /// <summary>
    /// Builds the payload before waiting for the connection, so a bad field stops the coroutine
    /// before any connect or send is attempted.
    /// </summary>
    private IEnumerator AsynSendMessageToSFX(List<string> keyList, List<string> dataList, List<SubmitDataType> typeList, string requsetOperator)
    {
        string operatorName = requsetOperator;
        ISFSObject sfsData = new SFSObject();
        for (int i = 0; i < keyList.Count; i++)
        {
            // Fields marked INT go through int.Parse, which throws on non-numeric text and ends
            // the coroutine without sending; every other type is sent as a UTF string.
            if (typeList[i] == SubmitDataType.INT)
            {
                sfsData.PutInt(keyList[i], int.Parse(dataList[i]));
            }
            else
            {
                sfsData.PutUtfString(keyList[i], dataList[i]);
            }
        }

        int times = 0;
        bool isWaitConnection = false;
        while (mSmartFox.IsConnected == false)
        {
            times++;
            isWaitConnection = true;
            ConnectToSFS();
            yield return new WaitForSeconds(requestTime);
        }

        // Same login wait as the single-string overload: only a coroutine that saw a closed socket
        // waits for isLoginConnected.
        while (isWaitConnection)
        {
            if (isLoginConnected)
            {
                isWaitConnection = false;
                break;
            }

            yield return null;
        }

        // A failing Send is logged as a warning with the object name and otherwise dropped; the
        // armed timeout then reports it if no reply comes.
        try
        {
            mSmartFox.Send(new ExtensionRequest(operatorName, sfsData));
        }
        catch (Exception e)
        {
            string errorTxt = e.ToString();
            Debug.LogWarning("Line 395 ---< " + gameObject.name + " >--- | Send Error : errorTxt : "+errorTxt);
        }
    }
    /// <summary>
    /// Handler for the socket open attempt; the "success" flag chooses between logging in and
    /// scheduling another connect.
    /// </summary>
    public void Connection_Response(BaseEvent evt)
    {
        bool success = (bool)evt.Params["success"];

        if (success)
        {
            // Logs in as the name stored in PlayerPrefs under "CurUserName" into serverZone; the
            // LOGIN or LOGIN_ERROR event that answers it goes to Login_Response or
            // LoginError_Response.
            mSmartFox.Send(new LoginRequest(PlayerPrefs.GetString("CurUserName"),
                string.Empty/*password*/, serverZone));

            // A successful connect stops both timers, so a later timeout counts only from the next
            // request.
            isWaitReconnection = false;
            curTime_Reconnection = 0;

            isCheckTimeout = false;
            curTime_CheckTimeout = 0;
        }
        else
        {
            // On failure the request timeout stays armed and keeps counting while the reconnection
            // timer retries from zero.
            isCheckTimeout = true;
            isWaitReconnection = true;
            curTime_Reconnection = 0;
        }
    }

    /// <summary>
    /// Only the login flag is cleared; the next send finds the socket closed and reconnects through
    /// ConnectToSFS.
    /// </summary>
    public void OnConnectionLost_Response(BaseEvent evt)
    {
        isLoginConnected = false;
    }
    /// <summary>
    /// Setting isLoginConnected first releases any send coroutine waiting for login, before the
    /// role-specific steps run.
    /// </summary>
    public void Login_Response(BaseEvent evt)
    {
        isLoginConnected = true;

        if (connectionType == ConnectionType.Account)
        {
            Map.IsConnectToServerSuccess_Account = true;
            // The account connection asks for the version right after login; the answer arrives as
            // getVersionResp in Extension_Response.
            VersionCheckout.GetVersionFromServer();
        }
        else if (connectionType == ConnectionType.Logic)
        {
            Map.IsConnectToServerSuccess_Logic = true;
            // The logic connection sets Map.IsConnectToServerSuccess_Logic and turns on
            // MusicManagers.self.IsHeartBeatTime; MusicManagers.self is used without a null check.
            MusicManagers.self.IsHeartBeatTime = true;
        }        
    }

    public void LoginError_Response(BaseEvent evt)
    {
        // A refused login is not sent again at once: the connection is closed and the
        // reconnection timer connects and logs in again after duration_Reconnection.
        if (mSmartFox.IsConnected)
        {
            mSmartFox.Disconnect();
        }
        isWaitReconnection = true;
        curTime_Reconnection = 0;
    }

    /// <summary>
    /// Returns a new random GUID as 32 hex digits with no hyphens, as produced by the "N" format.
    /// </summary>
    public static string getUUID()
    {
        System.Guid uu = System.Guid.NewGuid();
        return uu.ToString("N");
    }

    #region For Server
    private static Dictionary<string, int> hj = null;

    //接收服务器返回
    public void Extension_Response(BaseEvent evt)
    {
        // Any reply clears the request timeout, even one that answers a different request than the
        // last one sent.
        isCheckTimeout = false;
        curTime_CheckTimeout = 0;

        int tempResult = 0;
        
        //命令
        string responseName = (string)evt.Params["cmd"];

        //用户名
        string userName = string.Empty;
        //结果
        string result = string.Empty;
        string result_1 = string.Empty;
		string result_2 = string.Empty;
        //值容器
        ISFSObject serverVariable = (SFSObject)evt.Params["params"];

        switch (responseName)
        {
            #region 检查版本
            // Fills the Android and iOS version fields on VersionCheckout, then sets isGetVersion
            // last so a poller sees all six values together.
            case "getVersionResp":
                VersionCheckout.version_Android = serverVariable.GetUtfString("version_android");
                VersionCheckout.versionID_Android = serverVariable.GetInt("versionId_android");
                VersionCheckout.upgradeURL_Android = serverVariable.GetUtfString("url_android");

                VersionCheckout.version_IOS = serverVariable.GetUtfString("version_ios");
                VersionCheckout.versionID_IOS = serverVariable.GetInt("versionId_ios");
                VersionCheckout.upgradeURL_IOS = serverVariable.GetUtfString("url_ios");

                VersionCheckout.isGetVersion = true;
                break;
            #endregion

            #region 加载基地战斗记录
            // Map loading pattern shared by the four battle-map replies: store the parts, then on
            // REQUEST_FAILED clear Map.IsRequesting and warn, otherwise set
            // Map.IsLoadMapInfoFinish.
            case "mapInfoResp":
                result = serverVariable.GetUtfString("result");
                result_1 = serverVariable.GetUtfString("WALL_JSON_1");
                result_2 = serverVariable.GetUtfString("WALL_JSON_2");
                //1.set data
                MapInfoData_Part1 = result;
                MapInfoData_Part2 = result_1;
                MapInfoData_Part3 = result_2;
                //2.判断是否有数据
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsRequesting = false;

                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("mapInfoResp");
                    }
                }
                else
                {
                    Map.IsLoadMapInfoFinish = true;
                }
                break;
            #endregion

            #region 获取战报数据
            // Same as mapInfoResp, plus the enemy name, the attacked player data and the cup
            // changes for the random fight.
            case "addRandomFightResp":
                result = serverVariable.GetUtfString("result");
                result_1 = serverVariable.GetUtfString("WALL_JSON_1");
                result_2 = serverVariable.GetUtfString("WALL_JSON_2");
                EnemyUserName = serverVariable.GetUtfString("userName");
                EnemyInfo = serverVariable.GetUtfString("ATTACKED_USER_JSON");
                SelfGetCups = serverVariable.GetInt("selfGetCups");
                SelfLostCups = serverVariable.GetInt("selfLostCups");
                MapInfoData_Part1 = result;
                MapInfoData_Part2 = result_1;
                MapInfoData_Part3 = result_2;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsRequesting = false;

                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("addRandomFightResp");
                    }
                }
                else
                {
                    Map.IsLoadMapInfoFinish = true;
                }
                break;
            #endregion

			#region 获取复仇数据
			// Like addRandomFightResp but leaves EnemyUserName unchanged.
			case "revengeFightResp":
				result					= serverVariable.GetUtfString ("result");
				result_1				= serverVariable.GetUtfString ("WALL_JSON_1");
				result_2				= serverVariable.GetUtfString ("WALL_JSON_2");
				EnemyInfo				= serverVariable.GetUtfString ("ATTACKED_USER_JSON");
				SelfGetCups				= serverVariable.GetInt ("selfGetCups");
				SelfLostCups			= serverVariable.GetInt ("selfLostCups");
				MapInfoData_Part1 = result;
				MapInfoData_Part2 = result_1;
				MapInfoData_Part3 = result_2;
				if (result == SubmitString.REQUEST_FAILED)
				{
					Map.IsRequesting = false;
					
					if (DebugManager.self != null)
					{
						DebugManager.self.WarningClientAndServerError("revengeFightResp");
					}
				}
				else
				{
					Map.IsLoadMapInfoFinish = true;
				}
				break;
			#endregion
			

			#region 获取回放数据
			// Stores the recorded battle in Map.ReplayBattleInfo alongside the map parts, before
			// the failure check.
			case "replayResp":
				result					= serverVariable.GetUtfString ("result");
				result_1				= serverVariable.GetUtfString ("WALL_JSON_1");
				result_2				= serverVariable.GetUtfString ("WALL_JSON_2");
				Map.ReplayBattleInfo	= serverVariable.GetUtfString ("recordData");
				MapInfoData_Part1 		= result;
				MapInfoData_Part2 		= result_1;
				MapInfoData_Part3 		= result_2;
				if (result == SubmitString.REQUEST_FAILED)
				{
					Map.IsRequesting = false;
					
					if (DebugManager.self != null)
					{
						DebugManager.self.WarningClientAndServerError("replayResp");
					}
				}
				else
				{
					Map.IsLoadMapInfoFinish = true;
				}
				break;
			#endregion
			
			#region 
			// Gem-spending replies call ReduceGems with the amount and id already held by
			// TrackingManager, and only when ShowResult reports a positive result.
			case "addMapInfoResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "addMapInfoResp") && TrackingManager.self != null)
				{
					//扣减绿宝石
					TrackingManager.self.ReduceGems(TrackingManager.self.GemsCount, TrackingManager.self.GemsID);
				}
                break;
            #endregion

            #region 
            case "addContinuedResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "addContinuedResp") && TrackingManager.self != null)
				{
					//扣减绿宝石
					TrackingManager.self.ReduceGems(TrackingManager.self.GemsCount, TrackingManager.self.GemsID);
				}
                break;
            #endregion

            #region 
            // Plain acknowledgement replies: a result above zero is accepted silently and anything
            // else raises the named debug warning through ShowResult.
            case "updateMapInfoDataResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "updateMapInfoDataResp");
                break;
            #endregion

            #region 
            case "upgradeContinuedResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "upgradeContinuedResp");
                break;
            #endregion

            #region 
            case "upgradeMapInfoResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "upgradeMapInfoResp");
                break;
            #endregion

            #region 
            case "upgradeDoneMapInfoResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "upgradeDoneMapInfoResp");
                break;
            #endregion

            #region 
            case "cancelStructureUpgradeResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "cancelStructureUpgradeResp");
                break;
            #endregion

            #region 
            case "timeToGemsResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "timeToGemsResp") && TrackingManager.self != null)
				{
					//扣减绿宝石
					TrackingManager.self.ReduceGems(TrackingManager.self.GemsCount, TrackingManager.self.GemsID);
				}
                break;
            #endregion

            #region 
            case "addSoldierResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "addSoldierResp");
                break;
            #endregion

            #region 
            case "addBatchSoldierResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "addBatchSoldierResp");
                break;
            #endregion

            #region 
            case "updateWorkerHouseDataResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "updateWorkerHouseDataResp");
                break;
            #endregion

			#region 
			// Both payment replies pass the transaction id, user name, status, result and
			// first-payment state straight to Map without checking the result here.
			case "appleBuyGemsResp":
				Map.IOSPayResponseFromMyServer(serverVariable.GetUtfString("transactionId"), serverVariable.GetUtfString("userName"), 
				                               serverVariable.GetInt("status"), serverVariable.GetInt("result"), serverVariable.GetInt("firstPayState"));
				break;
			#endregion

            #region 安卓支付request
            case "tempResp":
				Map.AndroidPayResponseFromMyServer(serverVariable.GetUtfString("transactionId"), serverVariable.GetUtfString("userName"), 
				                               serverVariable.GetInt("status"), serverVariable.GetInt("result"), serverVariable.GetInt("firstPayState"));
				break;
			#endregion

			#region 
			// A result below 1 only warns; otherwise the battle screen shows the result using the
			// "cup" value from the reply.
			case "updateProgressRateFightResp":
				tempResult = serverVariable.GetInt ("result");
				if (tempResult < 1)
				{
					if (DebugManager.self != null)
					{
						DebugManager.self.WarningClientAndServerError ("updateProgressRateFightResp");
					}
				}
				else
				{
					Battle.self.ShowResultByNetwork (serverVariable.GetInt ("cup"));
				}
				break;
			#endregion

			#region 
			case "removeObjectsFightResp":
				tempResult = serverVariable.GetInt ("result");
				if (tempResult < 1 && DebugManager.self != null)
				{
					DebugManager.self.WarningClientAndServerError ("removeObjectsFightResp");
				}
				break;
			#endregion

			#region 
			// A result of 1 or more with type 1 completes a gem purchase: Pay.isBuying is cleared,
			// the charge is reported with Map.OrderID, Pay.count gems are added and shown, and the
			// product with Map.PurchaseID is consumed. Other types are accepted without any
			// action.
			case "treasureResp":
				tempResult = serverVariable.GetInt ("result");
				if (tempResult < 1)
				{
					if (DebugManager.self != null)
					{
						DebugManager.self.WarningClientAndServerError ("treasureResp");
					}
				}
				else
				{
					if (serverVariable.GetInt ("type") == 1)
					{
						Pay.isBuying = false;
						
						TDGAVirtualCurrency.OnChargeSuccess(Map.OrderID);
						
						Map.TotalGems += Pay.count;
						Map.RefreshMoney();
						
						GoogleIAB.consumeProduct(Map.PurchaseID);
					}
				}
				break;
			#endregion

			#region 
			case "changeTotalTrainTimeResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "changeTotalTrainTimeResp");
                break;
            #endregion

            #region 
            case "trainFinishResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "trainFinishResp");
                break;
            #endregion

            #region 
            case "addTrainQueuesResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "addTrainQueuesResp");
                break;
            #endregion

            #region 
            case "updateRecordTimeResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "updateRecordTimeResp");
                break;
            #endregion

            #region 
            case "removeElixirResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "removeElixirResp");
                break;
            #endregion

            #region 
            case "addElixirResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "addElixirResp");
                break;
            #endregion

            #region 
            case "addGoldResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "addGoldResp");
                break;
            #endregion

            #region 
            case "reduceGoldResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "reduceGoldResp");
                break;
            #endregion

            #region 
            case "saleDecorateResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "saleDecorateResp");
                break;
            #endregion

            #region 
            // The raw result goes straight to AttackWait, so values of zero or less are not warned
            // about here.
            case "getAttackedStatusResp":
                tempResult = serverVariable.GetInt("result");
                if (AttackWait.self != null)
                {
                    AttackWait.self.SetResult(tempResult);
                }
                break;
            #endregion

            #region 
            // The only gem reply that adds to the tracked gem count instead of reducing it.
            case "addGemsResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "addGemsResp") && TrackingManager.self != null)
				{
					//增加绿宝石
					TrackingManager.self.GetGems(TrackingManager.self.GemsCount, TrackingManager.self.GemsID);
				}
                break;
            #endregion

            #region 
            case "removeGemsResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "removeGemsResp") && TrackingManager.self != null)
				{
					//扣减绿宝石
					TrackingManager.self.ReduceGems(TrackingManager.self.GemsCount, TrackingManager.self.GemsID);
				}
                break;
            #endregion

            #region 
            case "endPauseTrainQueueResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "endPauseTrainQueueResp");
                break;
            #endregion

            #region 
            case "startPauseTrainQueueResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "startPauseTrainQueueResp");
                break;
            #endregion

            #region 
            case "settingNicknameResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "settingNicknameResp");
                break;
            #endregion

            #region 
            case "settingResourceResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "settingResourceResp");
                break;
            #endregion

            #region 
            // Heartbeat replies follow the same acknowledgement rule, so a failed heartbeat is
            // only warned about.
            case "heartBeatsResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "heartBeatsResp");
                break;
            #endregion

            #region 
            // On success the rewards of a local level are copied into Map.MLocalLevelGets before
            // the battle screen is told to show them.
            case "updatePVEResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "updatePVEResp"))
				{
					Map.MLocalLevelGets.golds = serverVariable.GetInt("golds");
					Map.MLocalLevelGets.elixirs = serverVariable.GetInt("elixirs");
					Map.MLocalLevelGets.exp = serverVariable.GetInt("exp");
					Map.MLocalLevelGets.equipInfo = serverVariable.GetUtfString("equip");
					Battle.self.ShowResultByNetwork(Map.MLocalLevelGets);
				}
				break;
            #endregion

            #region 
            case "restoreHeroResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "restoreHeroResp");
                break;
            #endregion

            #region 
            case "collectionResourceResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "collectionResourceResp");
                break;
            #endregion

            #region 
            case "quicklyRestoreHeroResp":
                tempResult = serverVariable.GetInt("result");
                ShowResult(tempResult, "quicklyRestoreHeroResp");
                break;
            #endregion

			#region 
			case "addProgressRateFightResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "addProgressRateFightResp");
				break;
			#endregion

			#region 
			case "addProtectResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "addProtectResp");
				break;
			#endregion
			
			#region 
			case "addObstacleResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "addObstacleResp");
				break;
			#endregion
			
			#region 
			case "updateSoldierRsearchStateResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "updateSoldierRsearchStateResp");
				break;
			#endregion
			
			#region 
			case "updateHeroInfoResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "updateHeroInfoResp");
				break;
			#endregion
			
			#region 
			case "sellEquipmentResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "sellEquipmentResp");
				break;
			#endregion
			
			#region 
			case "expandSlotResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "expandSlotResp");
				break;
			#endregion
			
			#region 
			case "devourHeroResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "devourHeroResp");
				break;
			#endregion
			
			#region 
			case "changeHeroFightStateResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "changeHeroFightStateResp");
				break;
			#endregion
			
			#region 
			case "changeEquipmentResp":
				tempResult = serverVariable.GetInt("result");
				ShowResult(tempResult, "changeEquipmentResp");
				break;
			#endregion
			
			#region 
			// The gem change from the reply is added to Map.TotalGems and the money display is
			// refreshed before ShowResult, so it is applied even when the result is zero or less.
			case "removeObstacleResp":
				tempResult = serverVariable.GetInt("result");
				int temp_Gems = serverVariable.GetInt("gems");
				Map.TotalGems += temp_Gems;
				Map.RefreshMoney();
				ShowResult(tempResult, "removeObstacleResp");
				break;
			#endregion
			
			#region 宝物挑战返回	
			// The result here is a string, passed unchanged with the uid, equipment id and
			// cooldown to the treasure hunt panel; if no object carries that tag the reply is
			// dropped.
			case "hurtTreasureResp":
				string tempResult_HurtTreasureResp;
				string uid;
				string equipmentID;
				int todayCD;
				tempResult_HurtTreasureResp = serverVariable.GetUtfString("result");
				uid = serverVariable.GetUtfString("uid");
				equipmentID = serverVariable.GetUtfString("equipmentID");
				todayCD = serverVariable.GetInt("todayCD");
				GameObject goHurtTreasure = GameObject.FindGameObjectWithTag("treasurehuntpanel");
				if(goHurtTreasure != null)
				{
					goHurtTreasure.GetComponent<TreasureHunt>().TreasureHuntResp(tempResult_HurtTreasureResp,uid,equipmentID,todayCD);
				}
				break;
			#endregion	
			
			#region 装备强化	
			case "addEquipmentLevelResp":
				// The integer result is turned into text because the strengthen panel takes it as
				// a string.
				string strengthenresult = serverVariable.GetInt("result").ToString();
				int strengthentype = serverVariable.GetInt("type");
				GameObject goStrengthen = GameObject.FindGameObjectWithTag("equipmentstrengthenpanel");
				if(goStrengthen != null)
				{
					goStrengthen.GetComponent<EquipmentStrengthen>().EquipmentStrengthenResp(strengthenresult,strengthentype);
				}
				break;
			#endregion	
			
			#region 获取用户记录
			case "getNoticeResp":
				string tempResult_GetNoticeResp = serverVariable.GetUtfString("result");
				int type = serverVariable.GetInt("type");
				// Type 1 goes to the hero recruitment panel; any other type goes to the treasure
				// hunt panel.
				if(type == 1)//英雄招募记录
				{
					GameObject GetHeroRecuit = GameObject.FindWithTag("herorecruited");
					if(GetHeroRecuit != null)
					{
						GetHeroRecuit.GetComponent<HeroRecreation>().NoticInfoCallBack(tempResult_GetNoticeResp);
					}
				}
				else
				{
					GameObject GetTreasureNotic = GameObject.FindGameObjectWithTag("treasurehuntpanel");
					if(GetTreasureNotic != null)
					{
						GetTreasureNotic.GetComponent<TreasureHunt>().NoticInfoCallBack(tempResult_GetNoticeResp);
					}
				}
				break;
			#endregion

			#region 获取首充奖励
			// On success the result string is handed to the player info UI singleton, which parses
			// the award data.
			case "getFirstPayAwardResp":
                result = serverVariable.GetUtfString("result");

                if (result == SubmitString.REQUEST_FAILED)
                {
                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("getFirstPayAwardResp");
                    }
                }
                else
                {
                    PlayerInfoForUI.GetSingleton().OnReceiveAwardData(result);
                }

                break;
            #endregion

            #region 进阶
            // On success Map receives the two equipment entity ids returned for the upgrade.
            case "updateBigInternalResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "updateBigInternalResp"))
                {
                    Map.MUpdateBigInternalReq_CallBack(serverVariable.GetUtfString("equip1EntityId"),
				                                      serverVariable.GetUtfString("equip2EntityId"));
                }
                break;
            #endregion


            #region 开启装备进化
            // The gem and the other evolution-unlock reply share the same Map callback, so Map
            // cannot tell which path unlocked it.
            case "updateBiginternalByGemsResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "updateBiginternalByGemsResp"))
                {
                    Map.MOpenBigInternalReq_CallBack();
                }
                break;
            #endregion

            #region 开启装备进化
            case "updateBiginternalBySnsResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "updateBiginternalBySnsResp"))
                {
                    Map.MOpenBigInternalReq_CallBack();
                }
                break;
            #endregion

            #region 增加体力
            case "updateInternalStageHpByGemsResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "updateInternalStageHpByGemsResp"))
                {
                    Map.MUpdateInternalStageHpByGemsReq_CallBack();
                }
                break;
            #endregion

            #region 刷新体力
            // No result check: the stamina value in the reply is passed on as is.
            case "getInternalStageHPStatusResp":
                int tempHp = serverVariable.GetInt("internalStageHp");
                Map.MGetInternalStageHPStatusReq_CallBack(tempHp);
                break;
            #endregion

            #region 每日登陆
			case "updateEveryDayLoginBonusResp":
                // The login count stands in for the result, so ShowResult warns when the count is
                // zero or less.
                tempResult = serverVariable.GetInt("loginCount");
                ShowResult(tempResult, "updateEveryDayLoginBonusResp");
                break;
            #endregion

            #region 
            case "addFreeMapsInfoResp":
                {   
                    tempResult = serverVariable.GetInt("result");
                    // The flag is set only for a positive result and ShowResult then passes
                    // without a warning; a result of zero or less leaves the flag as it was and
                    // warns.
                    if (tempResult > 0)
                    {
                        IsAddTotalFinish = true;
                    }

                    ShowResult(tempResult, "addFreeMapsInfoResp");
                }
                break;
            #endregion

            #region 
            case "cancelStructureAddResp":
                tempResult = serverVariable.GetInt("result");
                if (ShowResult(tempResult, "cancelStructureAddResp"))
                {
                    // On success the pending building placement is destroyed through
                    // Managers.self.CheckBuildingManager.
                    Managers.self.CheckBuildingManager.DestroyObj();
                }
                break;
            #endregion

            #region 
            // No failure check: whatever string arrives is stored in EmallMessage and the load is
            // marked finished.
            case "getAttackedMessageListResp":
                result = serverVariable.GetUtfString("result");

                EmallMessage = result;
                Map.IsLoadEmallInfoFinish = true;

                break;
            #endregion

            #region 
            // Forwards the result, uid and hero id to the recruitment panel, if one is present.
            case "recruitHeroResp":
                result = serverVariable.GetUtfString("result");
                string userID = serverVariable.GetUtfString("uid");
                string heroid = serverVariable.GetUtfString("heroID");
                GameObject goo = GameObject.FindWithTag("herorecruited");
                if (goo != null)
                {
                    goo.GetComponent<HeroRecreation>().HeroRecreationResp(result, userID, heroid);
                }
                break;
            #endregion

            #region 注册游客账号
            case "registGuestResp":
                result = serverVariable.GetUtfString("userName");
                // Any returned name other than EMPTY_CHAR counts as a successful registration;
                // otherwise nothing changes.
                if (result != EMPTY_CHAR)
                {
                    //注册成功的时候，表示当前的状态是没有Login的
                    Map.IsGetGuestUserName = true;
                    Map.UserName = result;
                    if (TrackingManager.self != null)
                    {
                        TrackingManager.self.SubmitData(TrackType.TRACK_TYPE_REGISTERS);
                    }
                }
                break;
            #endregion

            #region 登录
            case "loginResp":
                tempResult = serverVariable.GetInt("result");
                // The returned address is stored before the result is checked.
                URL = serverVariable.GetUtfString("balanceIp");
                // Only 200 (SUCCESS) counts as a login; any other code goes to CompareErrorID and
                // the Map error fields.
                if (tempResult == SUCCESS)
                {
                    // An explicit account login turns on auto-login for later sessions by writing
                    // YES to PlayerPrefs.
                    if (Map.IsAccountLogin == true)
                    {
                        Map.IsAccountLogin = false;
                        PlayerPrefs.SetString("IsAutoLogin", SubmitString.YES);
                    }

                    Map.IsLoginSuccess = true;
                    if (TrackingManager.self != null)
                    {
                        TrackingManager.self.SubmitData(TrackType.TRACK_TYPE_LOGIN);
                    }
                }
                else
                {
                    // Example: a 509 reply sets the UI10433 text, then RequestErrorID becomes 509
                    // and IsAccountError is raised.
                    CompareErrorID(tempResult);
                    Map.RequestErrorID = tempResult;
                    Map.IsAccountError = true;
                }

                break;
            #endregion

            #region 游客转成正式账户
            case "convertNormalResp":
                tempResult = serverVariable.GetInt("result");
                if (tempResult == SUCCESS)
                {
                    Map.IsGuestBindAccountSuccess = true;
                    // The player level from the reply is saved in PlayerPrefs under "UserLevel"
                    // when the binding succeeds.
                    PlayerPrefs.SetInt("UserLevel", serverVariable.GetInt("level"));
                    if (TrackingManager.self != null)
                    {
                        TrackingManager.self.SubmitData(TrackType.TRACK_TYPE_BINDING);
                    }
                }
                else
                {
                    CompareErrorID(tempResult);
                    Map.RequestErrorID = tempResult;
                    Map.IsGuestBindAccountError = true;
                }
                break;
            #endregion

            #region 注册正式账户信息
            case "registNormalResp":
                tempResult = serverVariable.GetInt("result");
                if (tempResult == SUCCESS)
                {
                    Map.IsAccountRegisterSuccess = true;
                    if (TrackingManager.self != null)
                    {
                        TrackingManager.self.SubmitData(TrackType.TRACK_TYPE_ACCOUNT_REGISTERS);
                    }
                }
                else
                {
                    CompareErrorID(tempResult);
                    Map.RequestErrorID = tempResult;
                    Map.IsAccountRegisterError = true;
                }
                break;
            #endregion

            #region 加载兵营数据
            // Three outcomes: REQUEST_FAILED resets the requesting flag and warns, NO_DATA marks a
            // barracks without soldiers, and anything else marks the data as loaded.
            case "barracksResp":
                result = serverVariable.GetUtfString("result");
                BarracksInfoData = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsBarracksRequesting = false;

                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("barracksResp");
                    }
                }
                else if (result == SubmitString.NO_DATA)
                {
                    Map.IsBarracksNoSoldiers = true;
                }
                else
                {
                    Map.IsLoadBarracksInfoFinish = true;
                }
                break;
            #endregion

            #region 加载训练队列
            // Same three-way rule as barracksResp, applied to the training queue data.
            case "getTrainQueuesResp":
                result = serverVariable.GetUtfString("result");
                TrainQueueData = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsTrainQueueRequesting = false;

                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("getTrainQueuesResp");
                    }
                }
                else if (result == SubmitString.NO_DATA)
                {
                    Map.IsTrainQueueNoData = true;
                }
                else
                {
                    Map.IsLoadTrainQueueInfoFinish = true;
                }
                break;
            #endregion

            #region 加载游客账号是否存在
            // A failure only logs a warning; no Map flag is set, so nothing polling
            // IsLoadGuestExistStateFinish is told about it.
            case "getGuestAccountNameResp":
                result = serverVariable.GetUtfString("result");
                GuestName = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Debug.LogWarning("Line 579 ---< " + gameObject.name + " >--- | Warning : getGuestAccountNameResp failed!");
                }
                else
                {
                    Map.IsLoadGuestExistStateFinish = true;
                }
                break;
            #endregion

            #region 加载玩家属性数据
            case "getUserArgumentResp":
                result = serverVariable.GetUtfString("result");
                // The obstacle count is copied into Map before the result is checked.
                Map.ObstacleCount = serverVariable.GetInt("obstacleCount");
                UserArgument = result;

                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsUserArgumentRequesting = false;

                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("getUserArgumentResp");
                    }
                }
                else
                {
                    Map.IsLoadUserArgumentInfoFinish = true;
                }
                break;
            #endregion

            #region 加载访问玩家属性数据
            // Shares UserArgument and its Map flags with getUserArgumentResp, so whichever reply
            // arrives last wins; this one leaves Map.ObstacleCount unchanged.
            case "getVisitArgumentResp":
                result = serverVariable.GetUtfString("result");
                UserArgument = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsUserArgumentRequesting = false;

                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("getVisitArgumentResp");
                    }
                }
                else
                {
                    Map.IsLoadUserArgumentInfoFinish = true;
                }
                break;
            #endregion

            #region 加载Dota数据
            // The Dota data replies clear their requesting flag on failure without raising the
            // debug warning.
            case "getDotaUserDataResp":
                result = serverVariable.GetUtfString("result");
                Map.DotaUserData = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsDotaUserDataRequesting = false;
                }
                else
                {
                    Map.IsLoadDotaUserDataFinish = true;
                }
                break;
            #endregion

            #region 加载选择的英雄Dota数据
            case "getSelectHeroInfoResp":
                result = serverVariable.GetUtfString("result");
                Map.DotaSelectHeroData = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsDotaUserSelectHeroDataRequesting = false;
                }
                else
                {
                    Map.IsLoadDotaUserSelectHeroDataFinish = true;
                }
                break;
            #endregion

            #region 加载士兵的等级Bata数据
            // Like the other Dota replies, but a failure is also written to the log.
            case "getSoldiersLevelResp":
                result = serverVariable.GetUtfString("result");
                Map.DotaSoldierLevelData = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Debug.LogWarning("Line 1037 ---< " + gameObject.name + " >--- | Warning : getSoldiersLevelResp | result == REQUEST_FAILED !");
                    Map.IsDotaSoldierLevelDataRequesting = false;
                }
                else
                {
                    Map.IsLoadDotaSoldierLevelDataFinish = true;
                }
                break;
            #endregion

            #region 加载关卡信息
            case "getInternalStagesResp":
				// All five level fields are stored before the check, and the load counts as failed
				// when either of the two JSON strings equals REQUEST_FAILED.
				Map.MLocalLevelInfo.bigLevelData   = serverVariable.GetUtfString("JSON_BIG_DATA");
				Map.MLocalLevelInfo.smallLevelData = serverVariable.GetUtfString("JSON_SMALL_DATA");
				Map.MLocalLevelInfo.hp             = serverVariable.GetInt("internalStageHp");
				Map.MLocalLevelInfo.buyCount       = serverVariable.GetInt("buyCount");
				Map.MLocalLevelInfo.recoverTime    = serverVariable.GetInt("recoverTime");
				if (Map.MLocalLevelInfo.bigLevelData.Equals(SubmitString.REQUEST_FAILED) || 
				    Map.MLocalLevelInfo.smallLevelData.Equals(SubmitString.REQUEST_FAILED))
                {
                    Map.IsAllCheckPointRequesting = false;

                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("getInternalStagesResp");
                    }
                }
                else
                {
                    Map.IsLoadAllCheckPointInfoFinish = true;
                }
                break;
            #endregion
			
            #region 加载产金币数据
            // Stores the production data; a failure only clears the requesting flag.
            case "getResourceProduceResp":
                result = serverVariable.GetUtfString("result");
                ProductionInfoData = result;
                if (result == SubmitString.REQUEST_FAILED)
                {
                    Map.IsProductionInfoRequesting = false;
                }
                else
                {
                    Map.IsLoadProductionInfoFinish = true;
                }
                break;
            #endregion

            #region 加载排名数据
            case "getRankingResp":
                result = serverVariable.GetUtfString("result");
                if (result == SubmitString.REQUEST_FAILED)
                {
                    if (DebugManager.self != null)
                    {
                        DebugManager.self.WarningClientAndServerError("getRankingResp");
                    }
                }
                else
                {
                    // On success the ranking string goes to RankFormScript.self for display.
                    RankFormScript.self.OnReceiveRankData(result);
                }
                break;
            #endregion
        }
    }

    /// <summary>
    /// Maps the account error codes that have UI text: 304, 404 and 509. Any other code leaves
    /// Map.RequestErrorText as it was.
    /// </summary>
    private void CompareErrorID(int error)
    {
        switch (error)
        {
            case USERNAME_EXISTS:
                Map.RequestErrorText = LanguageSetting.GetLanguageText(TextID.UI10411);
                break;
            case LOGIN_ERROR:
                Map.RequestErrorText = LanguageSetting.GetLanguageText(TextID.UI10412);
                break;
            case ALREADY_LOGIN:
                Map.RequestErrorText = LanguageSetting.GetLanguageText(TextID.UI10433);
                break;
        }
    }

    /// <summary>
    /// Shared result rule for the extension replies: a result above zero returns true; zero or
    /// below raises the named debug warning when DebugManager exists and returns false.
    /// </summary>
    private bool ShowResult(int tempResult, string operatorName)
    {
        if (tempResult > 0)
        {
            return true;
        }

        if (DebugManager.self != null)
        {
            DebugManager.self.WarningClientAndServerError(operatorName);
        }

        return false;
    }
	#endregion
	
	#region For Client

    /// <summary>
    /// Call when close client
    /// </summary>
    public void Disconnect()
    {
        // Closes the socket but keeps the listeners, so a later connect reuses the same handlers.
        if (mSmartFox != null)
        {
            mSmartFox.Disconnect();
        }
    }

    /// <summary>
    /// Removes the listeners before disconnecting so that no handler runs on a half-torn-down
    /// object, then closes the socket and its handling on the client side.
    /// </summary>
    public void OnApplicationQuit()
    { 
        if (mSmartFox != null)
        {
            mSmartFox.RemoveAllEventListeners();
            mSmartFox.Disconnect();
            mSmartFox.HandleClientDisconnection("kill");
        }
    }

    /// <summary>
    /// Reuses the quit teardown so that destroying this object also detaches the listeners and
    /// closes the socket.
    /// </summary>
    void OnDestroy()
    {
        OnApplicationQuit();
    }
	#endregion
}
