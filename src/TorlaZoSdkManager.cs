/*
 * Wraps an Android SDK's Java facade in an eagerly created singleton and keeps the account session
 * values used with it. The constructor takes Unity's current activity and the facade class, and
 * creates the persistent TorlaZoHelper object that TorlaZoIapAndroid later looks up. Each Call
 * method logs and then invokes one static Java method, passing game data as strings or ints in the
 * order the Java side expects. Login state lives in plain properties that Reset partly clears and
 * Cn37AccountReady checks.
 */
using System;

using I2.Loc;
using DB;
using UnityEngine;

public class TorlaZoSdkManager
{
    #region TorlaZo Field

    /// <summary>
    /// The same name is passed to registerContext and init37sdk and looked up by TorlaZoIapAndroid,
    /// so all of them must stay in step.
    /// </summary>
    private const string CallbackTargetGO = "TorlaZoHelper";
    private const int MaxRetry = 5;

    #endregion

    #region Private Field

    /// <summary>
    /// Java proxies created once in the constructor and reused by every Call method; unityActivity
    /// is the Unity player's current activity.
    /// </summary>
    private AndroidJavaClass unityPlayerClass;
    private AndroidJavaObject unityActivity;
    private AndroidJavaClass sqwFacade;
    private TorlaZoHelper _monoHelper;
    
    #endregion

    #region Instance 

    /// <summary>
    /// Runs once, from the static field below; the helper object survives scene loads, so its name
    /// keeps resolving for the facade and TorlaZoIapAndroid.
    /// </summary>
    private TorlaZoSdkManager()
    {
        // create unity android proxy classes
        unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        sqwFacade = new AndroidJavaClass("com.ixnelix.kingofavalon.TorlaZoFacade");

        // create Android mono bahavior
        GameObject obj = new GameObject(CallbackTargetGO);
        GameObject.DontDestroyOnLoad(obj);
        _monoHelper = obj.AddComponent<TorlaZoHelper>();  

        // init properties
        IsLogout = false;
        IsLoggedInGame = false;
    }

    /// <summary>
    /// Built when the type initializes, so Instance returns the same object every time.
    /// </summary>
    private static readonly TorlaZoSdkManager _instance = new TorlaZoSdkManager();

    #endregion

    #region TorlaZo Properties

    public string Token {get; set;}
    public string GID   {get; set;}
    public string PID   {get; set;}
    public string Refer {get; set;}
    public string Cn37Uid {get; set;}
    public bool IsLogout {get; set;}
	public bool IsLoggedInGame {get; set;}   
	public int AdultStatus {get; set;}
	public bool Inited {get; set;}
    public bool IsNewUser {get; set;}
    public int RoleCreateTime {get; set;}
    public string Help37Url {get; set;}
    public string Service37Url {get; set;}

    #endregion

    #region app update functions

    public string UpdateUrl { get; set; }

    #endregion

    #region Reset

    public void Reset()
    {
        Clear37AccountCache();
    }

	/// <summary>
	/// Clears the credentials and IsNewUser only; IsLogout, IsLoggedInGame, AdultStatus, Inited and
	/// the URLs keep their values.
	/// </summary>
	private void Clear37AccountCache() {
		Token = string.Empty;
		Cn37Uid = string.Empty;
        GID = string.Empty;
        PID = string.Empty;
        Refer = string.Empty;
		IsNewUser = false;
	}

    /// <summary>
    /// True only when Token, GID, PID and Refer are all non-empty; Cn37Uid is not checked, e.g. a
    /// token with an empty Refer gives false.
    /// </summary>
    public bool Cn37AccountReady() {
        var tokenSignal = !string.IsNullOrEmpty(Token);
        var gidSignal = !string.IsNullOrEmpty(GID);
        var pidSignal = !string.IsNullOrEmpty(PID);
        var referSignal = !string.IsNullOrEmpty(Refer);
        return tokenSignal && gidSignal && pidSignal && referSignal;
    }

    #endregion

    #region Interface
    public static TorlaZoSdkManager Instance
    {
        get {
            return _instance;
        }
    }

    public void RegisterListeners()
    {
        CallSetSwitchAccountListener();
        CallSetBackToGameLoginListener();
    }

    /// <summary>
    /// Sets IsLogout before requesting the deep restart; nothing in this class clears it, Reset
    /// included.
    /// </summary>
    public void Logout()
    {
        IsLogout = true;
        GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
    }

    public void ShowFAQs() {
        Application.OpenURL(Service37Url);
    }

    /// <summary>
    /// Stores the handler on the helper component; a later call replaces the earlier handler.
    /// </summary>
    public void SetLoginSuccessHandler(System.Action onSuccess) {
        _monoHelper.LoginSuccessHandler = onSuccess;
    }

    public void SetLoginFailureHandler(System.Action onFailure) {
        _monoHelper.LoginFailureHandler = onFailure;
    }

    #endregion

    #region TorlaZo SDK Call
    public void CallRegisterContext()
    {
        Log ("CallRegisterContext");
        // Passes the activity and the helper object's name; init37sdk receives the same pair.
        sqwFacade.CallStatic("registerContext", unityActivity, CallbackTargetGO);
    }

    public void CallInit()
    {
        Log ("CallInit");
        sqwFacade.CallStatic("init37sdk", unityActivity, CallbackTargetGO);
    }

    public void CallSetSwitchAccountListener()
    {
        Log ("SetSwitchAccountListener");
        sqwFacade.CallStatic("setSwitchAccountListener");
    }

    public void CallSetBackToGameLoginListener()
    {
        Log ("SetBackToGameLoginListener");
        sqwFacade.CallStatic("setBackToGameLoginListener");
    }

    public void CallLogin()
    {
        Log ("Login");
        sqwFacade.CallStatic("login");
    }

    /// <summary>
    /// Reasons passed to CallLoginRetry; here they appear only in the error report text.
    /// </summary>
    public enum LoginRetry {
        Unknow,
        EmptyToken,
        LoginFail
    }

    /// <summary>
    /// The caller supplies retryTime and it is not incremented here; at MaxRetry (5) or more the
    /// localized restart-or-quit prompt is shown, otherwise login is called again, e.g. 4 retries
    /// and 5 stops.
    /// </summary>
    public void CallLoginRetry(int retryTime, LoginRetry reason)
    {
        if(retryTime >= MaxRetry)
        {
            retryTime = 0;
            var title = ScriptLocalization.Get("network_error_title", true);
            var message = ScriptLocalization.Get("network_error_login_fail_description", true);

            // The error report is sent only when the detector is not already ready to restart.
            if (!NetWorkDetector.Instance.IsReadyRestart()) {
                NetWorkDetector.Instance.Send37LoginError2RUM(String.Format("[TorlaZoSdkManager]CallLoginRetry Reason {0}, retry times {1}", reason, retryTime));
            }

            NetWorkDetector.Instance.RestartOrQuitGame(message, title);
        }
        else
        {
            sqwFacade.CallStatic("login");
        }
    }

    public void CallChangeAccount()
    {
        Log ("ChangeAccount");
        sqwFacade.CallStatic("changeAccount");
    }

    /// <summary>
    /// Forwarded to the Java pay method in exactly this order, the last three as ints;
    /// TorlaZoIapAndroid calls this from its init-tid callback.
    /// </summary>
    public void CallPay(string doid,
                        string dpt,
                        string dcn,
                        string dsid,
                        string dsname,
                        string dext,
                        string drid,
                        string drname,
                        int    drlevel,
                        int    dmoney,
                        int    dradio)
    {
        Log (String.Format("Pay doid:{0}, dpt:{1}, dcn:{2}, dsid:{3}, dsname:{4}, dext:{5}, drid:{6}, drname:{7}, drlevel:{8}, dmoney:{9}, dradio:{10}", doid,dpt,dcn,dsid,dsname,dext,drid,drname,drlevel,dmoney,dradio));
        sqwFacade.CallStatic("pay", doid,dpt,dcn,dsid,dsname,dext,drid,drname,drlevel,dmoney,dradio);

    }

    /// <summary>
    /// Role level falls back to "0" without hero data, alliance name to empty without an alliance,
    /// and VIP level comes from points cast to int; roleLevelMTime is "-1" here.
    /// </summary>
    public void CallCreateRoleInfo()
    {
        Log ("CallCreateRoleInfo");
        string serverId = PlayerData.inst.userData.world_id.ToString();
        string serverName = string.Format("王国: {0}", PlayerData.inst.userData.world_id);
        string roleId = PlayerData.inst.uid.ToString();
        string roleName = PlayerData.inst.userData.userName;
        var heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        string roleLevel = "0";
        if(heroData != null) {
            roleLevel = heroData.level.ToString();
        }
        string gold = PlayerData.inst.userData.currency.gold.ToString();
        DB.AllianceData allianceData = PlayerData.inst.allianceData;
        string allianceName = allianceData != null ? allianceData.allianceName : string.Empty;
        var vipInfo = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)PlayerData.inst.userData.vipPoint);
        string vipLevel = vipInfo.Level.ToString();
        string roleCTime = RoleCreateTime.ToString();
        string roleLevelMTime = "-1";

        Log (String.Format("CreateRoleInfo detail, serverId:{0}, serverName:{1}, roleId:{2}, roleName:{3}, roleLevel:{4}, gold:{5}, allianceName:{6}, vipLevel:{7}, roleCTime:{8}, roleLevelMTime:{9}", serverId, serverName, roleId, roleName, roleLevel, gold, allianceName, vipLevel, roleCTime, roleLevelMTime));
        sqwFacade.CallStatic("createRoleInfo", serverId, serverName, roleId, roleName, roleLevel, gold, allianceName, vipLevel, roleCTime, roleLevelMTime);
    }

    /// <summary>
    /// Gathers the same fields as CallCreateRoleInfo, including roleLevelMTime "-1", and sends them
    /// to submitRoleInfo.
    /// </summary>
    public void CallSubmitRoleInfo()
    {
        Log ("CallSubmitRoleInfo");
        string serverId = PlayerData.inst.userData.world_id.ToString();
        string serverName = string.Format("王国: {0}", PlayerData.inst.userData.world_id);
        string roleId = PlayerData.inst.uid.ToString();
        string roleName = PlayerData.inst.userData.userName;
        var heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        string roleLevel = "0";
        if(heroData != null) {
            roleLevel = heroData.level.ToString();
        }
        string gold = PlayerData.inst.userData.currency.gold.ToString();
        DB.AllianceData allianceData = PlayerData.inst.allianceData;
        string allianceName = allianceData != null ? allianceData.allianceName : string.Empty;
        var vipInfo = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)PlayerData.inst.userData.vipPoint);
        string vipLevel = vipInfo.Level.ToString();
        string roleCTime = RoleCreateTime.ToString();
        string roleLevelMTime = "-1";
        
        Log (String.Format("SubmitRoleInfo detail, serverId:{0}, serverName:{1}, roleId:{2}, roleName:{3}, roleLevel:{4}, gold:{5}, allianceName:{6}, vipLevel:{7}, roleCTime:{8}, roleLevelMTime:{9}", serverId, serverName, roleId, roleName, roleLevel, gold, allianceName, vipLevel, roleCTime, roleLevelMTime));
        sqwFacade.CallStatic("submitRoleInfo", serverId, serverName, roleId, roleName, roleLevel, gold, allianceName, vipLevel, roleCTime, roleLevelMTime);
    }

    /// <summary>
    /// Same fields as CallCreateRoleInfo except roleLevelMTime, which is the current server
    /// timestamp.
    /// </summary>
    public void CallUpgradeRoleInfo()
    {
        Log ("CallUpgradeRoleInfo");
        string serverId = PlayerData.inst.userData.world_id.ToString();
        string serverName = string.Format("王国: {0}", PlayerData.inst.userData.world_id);
        string roleId = PlayerData.inst.uid.ToString();
        string roleName = PlayerData.inst.userData.userName;
        var heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        string roleLevel = "0";
        if(heroData != null) {
            roleLevel = heroData.level.ToString();
        }
        string gold = PlayerData.inst.userData.currency.gold.ToString();
        DB.AllianceData allianceData = PlayerData.inst.allianceData;
        string allianceName = allianceData != null ? allianceData.allianceName : string.Empty;
        var vipInfo = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)PlayerData.inst.userData.vipPoint);
        string vipLevel = vipInfo.Level.ToString();
        string roleCTime = RoleCreateTime.ToString();
        string roleLevelMTime = NetServerTime.inst.ServerTimestamp.ToString();

        Log (String.Format("UpgradeRoleInfo detail, serverId:{0}, serverName:{1}, roleId:{2}, roleName:{3}, roleLevel:{4}, gold:{5}, allianceName:{6}, vipLevel:{7}, roleCTime:{8}, roleLevelMTime:{9}", serverId, serverName, roleId, roleName, roleLevel, gold, allianceName, vipLevel, roleCTime, roleLevelMTime));
        sqwFacade.CallStatic("upgradeRoleInfo", serverId, serverName, roleId, roleName, roleLevel, gold, allianceName, vipLevel, roleCTime, roleLevelMTime);
    }

    public void CallShowExitDialog() {
        Log ("ShowExitDialog");
        sqwFacade.CallStatic("showExitDialog");
    }

    public void CallSubmitStatisticInfo(string key, string value)
    {
        Log("SubmitStatisticInfo");
        sqwFacade.CallStatic("submitStatisticInfo", key, value);
    }

    public void CallGetAppConfig()
    {
        Log("GetAppConfig");
        sqwFacade.CallStatic("getAppConfig");
    }

    public void CallShowSQPersonalDialog()
    {
        Log("ShowSQPersonalDialog");
        sqwFacade.CallStatic("showSQPersonalDialog");
    }

    #endregion

    #region CommonTools
    /// <summary>
    /// Prefixes every message with a fixed SDK tag before writing it to the Unity log.
    /// </summary>
    public static void Log(string msg)
    {
        Debug.Log ((string.Format ("37WanSDK: {0}", msg)));
    }
    #endregion
}
