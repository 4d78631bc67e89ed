/*
 * Runs the loading step that logs the player in. Prepare starts Login, which builds a parameter
 * table from account, device and SDK state and queues one encrypted "call init" request on the
 * shared batch; meanwhile a per-frame handler eases the progress bar toward this phase's target.
 * When the batch completes, OnAllFileFinish decodes the response and pushes payload fields into
 * many managers. Only when every required piece is present does it load user data, take the uid
 * from the token and call Finish, which loads the language source and notifies Preloader. Failures
 * lead to a retry prompt or a restart-or-quit dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security;
using DB;
using I2.Loc;

public class InitUserDataState : LoadBaseState
{
    public InitUserDataState(int step) : base(step) { }
    
    /// <summary>
    /// Set to true as the first step of every Login call, retries included; nothing in this class
    /// sets it back.
    /// </summary>
    public static bool Visited = false;

    public override string Key
    {
        get { return "InitUserDataState"; }
    }
    
    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.LoadUserData; }
    }
    
    protected override void Prepare()
    {
        base.Prepare();
        Login();
        // Runs every frame until Finish or OnDispose unhooks it. Both of those check
        // Oscillator.IsAvailable first, so teardown skips the oscillator when it is unavailable.
        Oscillator.Instance.updateEvent += UpdateEventHandler;//每帧更新进度Tip
    }
    
    private void UpdateEventHandler(double t)
    {
        float targetValue = SplashDataConfig.GetValue(CurrentPhase);
        // Moves the shared iTweenValue 2% of the remaining gap each frame, so it approaches the
        // target without quite reaching it. For example, going from 0.5 toward 0.8 gives 0.506
        // after one frame. The value lives on GameEngine, so the next loading state starts from
        // wherever this one left it.
        GameEngine.Instance.iTweenValue = Mathf.Lerp(GameEngine.Instance.iTweenValue, targetValue, 0.02f);
        RefreshProgress(GameEngine.Instance.iTweenValue);
    }

    protected override void OnDispose()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= UpdateEventHandler;  
        }
    }

    /// <summary>
    /// Builds the init request in a fixed order. Base client and account fields come first,
    /// optional tracker, channel and device ids are added only when non-empty, then the session
    /// override, then the SDK-account gate, which aborts the login if it fails. Only after that
    /// gate are OS, device, currency and ad ids added and the request queued, so a failed gate
    /// sends nothing.
    /// </summary>
    void Login()
    {
        InitUserDataState.Visited = true;
        // These initializers run before any request is built. Retry calls Login again, so they
        // also run again on each retry.
        Language.Instance.Initialize();
        PerformanceConfiguration.Instance.Initialize();
        Hashtable newParams = new Hashtable();
        newParams.Add("app_version", AppSetting.AppVersion);
        newParams.Add("fpid", AccountManager.Instance.AccountId);
        // lang is a fixed value here; the device language goes separately as sys_lang below.
        newParams.Add("lang", "zh-CN");
        newParams.Add("client_version", NativeManager.inst.AppMajorVersion);
        newParams.Add("kingdom_id", AccountManager.Instance.KingdomID);//登录时 需要在包里指定国家
        newParams.Add("cv", NetApi.inst.ConfigFilesVersion);
        if (!string.IsNullOrEmpty(NetApi.inst.AdjustTracker))
        {
            newParams.Add("adjust_tracker", NetApi.inst.AdjustTracker);
        }
        var channel = CustomDefine.GetSeverChannel();
        if (!string.IsNullOrEmpty(channel))
        {
            newParams.Add("channel", channel);
        }
        
        //新增argus需要获取的参数
        string imei="";
        // The IMEI is only queried for official builds on Android, and only sent when the SDK
        // returns a non-empty value.
        if (CustomDefine.IsOfficialDefine() && Application.platform == RuntimePlatform.Android)
        {
            imei = Funplus.FunplusSdkUtils.Instance.GetAndroidIMEI();
            if (!string.IsNullOrEmpty(imei))
            {
                newParams.Add("imei", imei);
            }
        }
        string sys_lang = NativeManager.inst.SysLanguage;
        // Falls back to en_US (underscore form) when the native layer reports no system language.
        newParams.Add("sys_lang", string.IsNullOrEmpty(sys_lang) ? "en_US" : sys_lang);
        
        // A non-empty FunplusID replaces the fpid set from AccountId above. The indexer overwrites
        // the duplicate key instead of throwing. The session key is sent only in this case.
        if (!String.IsNullOrEmpty(AccountManager.Instance.FunplusID))
        {
            newParams["fpid"] = AccountManager.Instance.FunplusID;
            newParams.Add("session_key", AccountManager.Instance.SessionKey);
        }
        
        // If TorlaZoSdkManager has no ready account, the request is never queued. The player
        // instead gets a localized network-error dialog that restarts or quits.
        if (TorlaZoSdkManager.Instance.Cn37AccountReady())
        {
            newParams.Add("token_37", TorlaZoSdkManager.Instance.Token);
            newParams.Add("sub_channel", TorlaZoSdkManager.Instance.Refer);
            newParams.Add("gid", TorlaZoSdkManager.Instance.GID);
            newParams.Add("pid", TorlaZoSdkManager.Instance.PID);
        }
        else
        {
            var title = ScriptLocalization.Get("network_error_title", true);
            var description = ScriptLocalization.Get("network_error_login_fail_description", true);
            // The report is sent only while IsReadyRestart is false. The token itself is never
            // logged, only whether it is empty or present.
            if (!NetWorkDetector.Instance.IsReadyRestart())
            {
                NetWorkDetector.Instance.Send37LoginError2RUM(
                    string.Format("[InitUserDataState]Login token:{0},gid:{1},pid:{2},refer:{3}",
                        string.IsNullOrEmpty(TorlaZoSdkManager.Instance.Token) ? "empty" : "present",
                        TorlaZoSdkManager.Instance.GID, TorlaZoSdkManager.Instance.PID,
                        TorlaZoSdkManager.Instance.Refer));
            }
            NetWorkDetector.Instance.RestartOrQuitGame(description, title);
            return;
        }
        
        // From here on the code uses indexer assignment, so keys are set or overwritten rather
        // than added.
        newParams["social_id"] = string.Empty;
        newParams["os"] = NativeManager.inst.GetOS();
        newParams["os_version"] = Funplus.FunplusSdkUtils.Instance.GetOsVersion();
        // On iOS the advertising id and vendor id are each sent only when non-empty; one local
        // holds both in turn.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var idfa = Funplus.FunplusSdkUtils.Instance.GetIDFA();
            if (!string.IsNullOrEmpty(idfa))
            {
                newParams["idfa"] = idfa;
            }
            
            idfa = Funplus.FunplusSdkUtils.Instance.GetIDFV();
            if (!string.IsNullOrEmpty(idfa))
            {
                newParams["idfv"] = idfa;
            }
        }
        newParams["currency_code"] = PaymentManager.Instance.GetCurrencyCode();
        newParams["time_zone"] = Funplus.FunplusSdkUtils.Instance.GetCountry();
        newParams["device_lang"] = Funplus.FunplusSdkUtils.Instance.GetLanguage();
        if (Application.platform == RuntimePlatform.Android)
        {
            var android_id = Funplus.FunplusSdkUtils.Instance.GetAndroidID();
            if (!string.IsNullOrEmpty(android_id))
            {
                newParams["android_id"] = android_id;
            }
        }
        // gaid is always present in the request. It starts empty and is replaced on Android by the
        // native value when that is non-empty.
        newParams["gaid"] = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            var gaid = NativeManager.inst.GAID;
            if (!String.IsNullOrEmpty(gaid))
            {
                newParams["gaid"] = gaid;
            }
        }
        
        Hashtable postData = new Hashtable();
        postData["class"] = "call";
        postData["method"] = "init";
        postData["params"] = newParams;
        // The loader is registered under the key "call init", which OnAllFileFinish uses to find
        // the response.
        var loaderInfo = GetLoaderInfo("call init", NetApi.inst.BuildApiUrl(string.Empty));
        loaderInfo.PostData = postData;
        // ForceEncrypt is set on this request, and the response is read back through
        // Encryptor.LoaderDecode.
        loaderInfo.ForceEncrypt = true;
        batch.Add(loaderInfo);
        // batch comes from the base class. Retry clears it with ResetBatch before Login adds a new
        // loader to it.
        LoaderManager.inst.Add(batch, false);
    }

    /// <summary>
    /// Builds a reduced init request keyed by the given fpid, using the localization language
    /// instead of a fixed one. It queues the request under "call init" followed by the fpid, e.g.
    /// "call init42" for fpid 42.
    /// </summary>
    void CallInit(int fpid){
        Hashtable newParams = new Hashtable();
        newParams.Add("app_version", AppSetting.AppVersion);
        newParams.Add("fpid", fpid);
        newParams.Add("lang", Language.Instance.GetLocalizationLanguage());
        newParams.Add("kingdom_id", AccountManager.Instance.KingdomID);//登录时 需要在包里指定国家
        
        string sys_lang = Funplus.FunplusSdkUtils.Instance.GetLanguage();
        newParams.Add("sys_lang", string.IsNullOrEmpty(sys_lang) ? "en_US" : sys_lang);
        
        if (!String.IsNullOrEmpty(AccountManager.Instance.FunplusID))
        {
            newParams["fpid"] = AccountManager.Instance.FunplusID;
            newParams.Add("session_key", AccountManager.Instance.SessionKey);
        }
        
        Hashtable postData = new Hashtable();
        postData["class"] = "call";
        postData["method"] = "init";
        postData["params"] = newParams;
        batch.Add("call init" + fpid, NetApi.inst.BuildApiUrl(string.Empty), postData, false, 3, true);
        LoaderManager.inst.Add(batch, false);
    }

    /// <summary>
    /// Used as the callback of the retry prompt shown when a failed response has no msg. It clears
    /// the batch and runs the whole Login again, including the account gate and the initializers.
    /// </summary>
    protected override void Retry()
    {
        ResetBatch();
        
        Login();
    }

    protected override void OnAllFileFinish(LoaderBatch batch)
    {
        
        base.OnAllFileFinish(batch);
        var call_init = batch.GetResultInfo("call init");
        // A null body returns here with no dialog from this method.
        if (call_init.ResData == null)
        {
            return;
        }
        
        if (!CheckResult(call_init))
        {
            return;
        }
        
        //check login freqence
        int last_login_timestamp = PlayerPrefsEx.GetInt("login_time", 0);
        // Copies the stored login time into last_login before overwriting login_time with the
        // current server time. last_login therefore holds the previous login; on a first run both
        // start from 0.
        PlayerPrefsEx.SetInt("last_login", last_login_timestamp);
        PlayerPrefsEx.SetInt("login_time", NetServerTime.inst.ServerTimestamp);
        // recommend_package is reset to 0 on every response that passes CheckResult, before the ok
        // flag is checked.
        PlayerPrefsEx.SetInt("recommend_package", 0);

        string data = Encryptor.LoaderDecode(call_init);
        object jsonData = Utils.Json2Object(data, true);
        Hashtable result = jsonData as Hashtable;
        
        string ok = string.Empty;
        // ok stays empty when absent; only "1" counts as success below.
        if (result.Contains("ok"))
            ok = result["ok"].ToString();
        
        long serverTime = 0;
        if (result.ContainsKey("time") && result["time"] != null)
        {
            // time is in milliseconds; it is divided by 1000 before SetServerTime below.
            serverTime = long.Parse(result["time"].ToString());
        }
        
        Hashtable payload = null;
        Hashtable kingdom = null;
        string token = string.Empty;
        // Payload fields are applied to their managers as they are read, even if the success check
        // below then fails.
        if (result.Contains("payload") && result["payload"] != null)
        {
            payload = result["payload"] as Hashtable;
            if (payload.ContainsKey("is_alipay_open") && payload["is_alipay_open"] != null)
            {
                bool isAlipayOpen = false;
                DB.DatabaseTools.UpdateData(payload, "is_alipay_open", ref isAlipayOpen);
                IapPaymentModePopup.AlipayEnabled = isAlipayOpen;
            }

            if (payload.ContainsKey("kingdom") && payload["kingdom"] != null)
            {
                kingdom = payload["kingdom"] as Hashtable;
                // kingdom is loaded into the map data and also kept, because a missing kingdom
                // fails the success check.
                PVPMapData.LoadKingdom(kingdom);
            }

            if (payload.ContainsKey("token") && payload["token"] != null)
            {
                token = payload["token"].ToString();
            }
            
            if (payload.ContainsKey("is_open_account_unbind") && payload["is_open_account_unbind"] != null)
            {
                string isOpenAccountUnbind = payload["is_open_account_unbind"].ToString();
                isOpenAccountUnbind = isOpenAccountUnbind.Trim();
                isOpenAccountUnbind = isOpenAccountUnbind.ToLower();
                // The value is trimmed and lower-cased first, so " True " counts as true. Any
                // other value locks account replacement.
                if (isOpenAccountUnbind != "true")
                {
                    AccountManager.Instance.LockReplaceAccount();
                }
            }
            
            if (payload.ContainsKey("chat_token") && payload["chat_token"] != null)
            {
                NetApi.inst.RtmToken = payload["chat_token"].ToString();
            }
            
            // Reads up to five linked accounts from account_name_1 to account_name_5 with the
            // matching account_type_N. A slot is added only when it has both a name and a type. A
            // missing or unparsable account_mtime_N leaves the last login time at 0.
            for (int i = 0; i < 5; i++)
            {
                var accountName = "account_name_" + (i + 1);
                var type = "account_type_" + (i + 1);
                var mtime = "account_mtime_" + (i + 1);
                if (payload.ContainsKey(accountName) && payload[accountName] != null
                                                     && payload.ContainsKey(type) && payload[type] != null)
                {
                    var name = payload[accountName].ToString();
                    var typeName = payload[type].ToString();
                    int lastLoginTimestamp = 0;
                    if (payload[mtime] != null)
                    {
                        var timestamp = payload[mtime].ToString();
                        int.TryParse(timestamp, out lastLoginTimestamp);
                    }

                    AccountManager.Instance.AddAccount(name, typeName, lastLoginTimestamp);
                }
            }

            if (payload.ContainsKey("alliance_treasury_vault_count"))
            {
                int count = 0;
                // An unparsable count is ignored, so the chest count is left unchanged.
                if (int.TryParse(payload["alliance_treasury_vault_count"].ToString(), out count))
                {
                    AllianceTreasuryCountManager.Instance.SetUnopendChestCount(count);
                }
            }

            if (payload.ContainsKey("mail_constraint"))
            {
                Hashtable mailConstraint = payload["mail_constraint"] as Hashtable;
                if (mailConstraint != null)
                {
                    if (mailConstraint.ContainsKey("enabled") && mailConstraint["enabled"] != null)
                    {
                        bool isEnabled = false;
                        // Same trimmed, lower-cased comparison as the unbind flag: only "true"
                        // enables the constraint.
                        string enabledText = mailConstraint["enabled"].ToString();
                        enabledText = enabledText.Trim();
                        enabledText = enabledText.ToLower();
                        if (enabledText == "true")
                        {
                            isEnabled = true;
                        }
                        else
                        {
                            isEnabled = false;
                        }

                        ChatAndMailConstraint.Instance.SwitchState = isEnabled;
                    }

                    if (mailConstraint.ContainsKey("level") && mailConstraint["level"] != null)
                    {
                        int level = int.Parse(mailConstraint["level"].ToString());
                        ChatAndMailConstraint.Instance.LevelLimit = level;
                    }
                }
            }

            if (payload.ContainsKey("country") && payload["country"] != null)
            {
                string country = payload["country"].ToString();
                PlayerData.inst.Country = country;
            }
            else
            {
                // Country is cleared when absent, so a value set by an earlier response does not
                // remain.
                PlayerData.inst.Country = null;
            }

            if (payload.ContainsKey("is_adult"))
            {
                int adultStatus = 0;
                // The as-string cast yields null for a non-string value; TryParse then leaves the
                // status at 0.
                int.TryParse(payload["is_adult"] as string, out adultStatus);
                TorlaZoSdkManager.Instance.AdultStatus = adultStatus;
            }

            if (payload.ContainsKey("user_ctime"))
            {
                int createTime = 0;
                int.TryParse(payload["user_ctime"] as string, out createTime);
                TorlaZoSdkManager.Instance.RoleCreateTime = createTime;
                // The presence of user_ctime alone marks the player as new. That later triggers
                // create-role info and new-user logging.
                TorlaZoSdkManager.Instance.IsNewUser = true;
            }

            if (payload.ContainsKey("roleCTime"))
            {
                int createTime = 0;
                // roleCTime is read after user_ctime, so when both exist it overwrites the
                // creation time.
                int.TryParse(payload["roleCTime"] as string, out createTime);
                TorlaZoSdkManager.Instance.RoleCreateTime = createTime;
            }
            
            if (payload.ContainsKey("help_37"))
            {
                TorlaZoSdkManager.Instance.Help37Url = payload["help_37"] as string;
            }
            
            if (payload.ContainsKey("id_37"))
            {
                TorlaZoSdkManager.Instance.Cn37Uid = payload["id_37"].ToString();
            }
            
            if (payload.ContainsKey("update_37"))
            {
                TorlaZoSdkManager.Instance.UpdateUrl = payload["update_37"] as string;
            }
        }

        object userDataSource = null;
        if (result.ContainsKey("data") && result["data"] != null)
        {
            userDataSource = result["data"];
        }
        
        // Success needs all of these: ok equal to "1", a nonzero time, the payload, the data block
        // and the kingdom. Otherwise the failure branch below runs.
        if (ok == "1" && serverTime != 0 && token != null && payload != null && userDataSource != null  && kingdom != null)
        {
            // Converts milliseconds to seconds, e.g. 1234567890123 becomes 1234567890.123.
            NetServerTime.inst.SetServerTime((double)serverTime/1000);
            NetServerTime.inst.StartSyncTime();
            Funplus.FunplusPayment.Instance.SetCurrencyWhitelist(null);
            NetApi.inst.Token = token;
            AccountManager.Instance.CheckAccountType();
            
            // The uid comes from decoding the token. If decoding yields no uid, the error is only
            // logged and loading continues.
            Hashtable dTokem = (Hashtable)JWT.JsonWebToken.DecodeToObject(token, "YOUR_JWT_SECRET", true); 
            if (dTokem != null && dTokem["uid"] != null)
                PlayerData.inst.hostPlayer.SetUid(long.Parse(dTokem["uid"].ToString()));
            else
            {
                Debug.LogError("token decode fail!!!");
            }    
            
            // User data is loaded into DBManager before PlayerData.InitData, and the same data
            // object also feeds the moderator info.
            DBManager.inst.LoadDatas(userDataSource, serverTime);
            PlayerData.inst.InitData(payload);
            PlayerData.inst.moderatorInfo.InitFromHashtable(userDataSource as Hashtable);
            if (payload.ContainsKey("annv_data") && payload["annv_data"]!= null)
            {
                AnniversaryManager.Instance.SetUp(payload["annv_data"]);
                AnniversaryIapPayload.Instance.IsOpen = true;
            }

            if (payload.ContainsKey("is_certifying_required") && payload["is_certifying_required"]!= null)
            {
                AccountManager.Instance.SetCertifyingRequired(payload["is_certifying_required"].ToString());
            }


            LanguageSDK.Instance.SetBiLanguage(true);
            // Finish runs before the SDK and tracking calls below, which read the uid set above.
            this.Finish();
            
            // New users log both a new-user event and a login event; returning users log only the
            // login.
            if (TorlaZoSdkManager.Instance.IsNewUser)
            {
                TorlaZoSdkManager.Instance.CallCreateRoleInfo();
                Funplus.FunplusSdk.Instance.LogNewUser(PlayerData.inst.uid.ToString());
                Funplus.FunplusSdk.Instance.LogUserLogin(PlayerData.inst.uid.ToString());
            }
            else
            {
                Funplus.FunplusSdk.Instance.LogUserLogin(PlayerData.inst.uid.ToString());
            }
            
            TorlaZoSdkManager.Instance.CallSubmitRoleInfo();
            
            if (PaymentManager.Instance.IsPaidUser)
            {
                TrackEvent.Instance.Trace("paying_user", TrackEvent.Type.Adjust);
            }

            LogLoginAdjust();
        }
        else  //重试
        {
            string msg = string.Empty;
            if (result.Contains("msg"))
                msg = result["msg"].ToString();
            
            var title = ScriptLocalization.Get("data_error_title", true);
            var description = ScriptLocalization.Get("data_error_initialization3_description", true);
            // A server msg ends in restart or quit after an error report. With no msg, the player
            // is offered Retry with a different description.
            if (!string.IsNullOrEmpty(msg))
            {
                if (!NetWorkDetector.Instance.IsReadyRestart())
                {
                    NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Loading,
                        "InitUserDataFail", msg);
                }

                NetWorkDetector.Instance.RestartOrQuitGame(description, title);
            }
            else
            {
                description = ScriptLocalization.Get("data_error_initialization1_description", true);
                NetWorkDetector.Instance.RetryTip(Retry, title, description);   
            }
        }
    }
    
    /// <summary>
    /// 登录adjust歇菜统计日志
    /// </summary>
    private void LogLoginAdjust()
    {
        //1. 计算出账号创建当天的时间戳
        int aDay = 60 * 60 * 24;
        // Integer division rounds the creation time down to a multiple of one day. For example,
        // CTime 100000 gives 86400; a server time of 173300 then gives diffTime 86900 and diffDay
        // 1, which fires day_2_login.
        int ctime = (int) PlayerData.inst.userData.CTime / aDay * aDay;
        //2. 用完整的当前时间戳减去零时区时间戳
        int diffTime = NetServerTime.inst.ServerTimestamp - ctime;
        //3. 然后除以一天 得到是第几天登录了
        int diffDay = diffTime / aDay; // 0 1 2 3 4 5 6 7
        
        //案子要求  只提交第2、第8天的数据
        if (diffDay == 1)
        {
            TrackEvent.Instance.Trace("day_2_login", TrackEvent.Type.Adjust);
        }
        
        // diffDay 7 is the eighth calendar day counted from creation; the event sent for it is
        // named day_7_login.
        if (diffDay == 7)
        {
            TrackEvent.Instance.Trace("day_7_login", TrackEvent.Type.Adjust);
        }
    }
    
    /// <summary>
    /// The IsDestroy guard makes Finish do nothing once the state is destroyed. Otherwise it
    /// unhooks the progress handler and switches localization to the player's saved language. Only
    /// when that language's source asset has loaded does it set the global sources (the player
    /// language plus I2Loading) and notify Preloader.
    /// </summary>
    protected override void Finish()
    {
        if (IsDestroy)
        {
            return;
        }
        
        base.Finish();
        RefreshProgress();
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= UpdateEventHandler;  
        }
        LocalizationManager.CurrentLanguageCode = PlayerData.inst.userData.language;
        var lanname = GetLanguageSourceNameFromCode(PlayerData.inst.userData.language);
        AssetManager.Instance.LoadAsync(lanname,(obj, ret) =>
        {
            LocalizationManager.GlobalSources = new List<string> {lanname,"I2Loading"}.ToArray();
            LocalizationManager.UpdateSources();
            Preloader.OnInitDataFinish();
        });
    }
    
    string GetLanguageSourceNameFromCode(string code)
    {
        // For example, code "en" maps to "I2Languages_en".
        return "I2Languages_" + code;
    }
}
