/*
 * Runs the first loading step: it applies SDK and tracking settings from build defines, then posts
 * a "manifest" request to the server URL chosen by NetApi. The response sets the server time and
 * stores the manifest on NetApi. It may also redirect to another server; in that case the batch is
 * reset and Prepare runs again against the new URL. Otherwise the code records the payment id,
 * fallback server ips, loading announcement and A/B tests, moves gateway and SDK endpoints as
 * those tests direct, turns on encryption if needed, and lets CheckVersion decide between
 * finishing and an update dialog.
 */
using System;
using System.Collections;
using System.Text;
using System.Linq;
using UnityEngine;
using System.Collections.Concurrent;
using Funplus.Passport.ChineseSocialFeature;
using I2.Loc;
using UI;

public class InitializeState : LoadBaseState
{
    public InitializeState(int step) : base(step) { }
    
    /// <summary>
    /// Count of forced-update prompts. It is read from PlayerPrefs in the NotSupported case and
    /// written back, incremented, by UpgradeApp.
    /// </summary>
    private static int update_time = 0;

    public override string Key
    {
        get { return "InitializeState"; }
    }
    
    protected override void Prepare()
    {
        base.Prepare();
        PreSetting();
        LoadRemote();
    }

    /// <summary>
    /// Once a redirect is taken this stays true. LoadRemote then keeps the redirected
    /// DefaultServerURL instead of rebuilding the URL from the gateway.
    /// </summary>
    private bool redirected;//是否重定向

    void LoadRemote()
    {
        Hashtable hashtable = new Hashtable();
        hashtable["class"] = "call";
        hashtable["method"] = "manifest";
        Hashtable paramsTable = new Hashtable();
        paramsTable.Add("os", NativeManager.inst.GetOS());
        var channel = CustomDefine.GetSeverChannel();
        if (!string.IsNullOrEmpty(channel))
        {
            paramsTable.Add("channel", channel);
        }
        paramsTable.Add("client_version", NativeManager.inst.AppMajorVersion);
        paramsTable.Add("client_full_version", NativeManager.inst.AppVersion);
        // client_lang is a fixed value. sys_lang falls back to en-US in hyphen form, unlike the
        // underscore form used by the init request.
        paramsTable.Add("client_lang", "zh-CN");
        
        string sys_lang = NativeManager.inst.SysLanguage;
        paramsTable.Add("sys_lang", string.IsNullOrEmpty(sys_lang) ? "en-US" : sys_lang);
        hashtable["params"] = paramsTable;
        // On the first pass the final server URL is built from the gateway. After a redirect this
        // is skipped, so BuildApiUrl uses the redirect target.
        if(redirected == false) NetApi.inst.BuildFinalServerURL();//根据构建的网关分配url
        string url = NetApi.inst.BuildApiUrl(string.Empty);
        
        LoaderInfo infoWrapper = GetLoaderInfo("manifest", url);
        infoWrapper.PostData = hashtable;
        
        batch.Add(infoWrapper);
        LoaderManager.inst.Add(batch, false);
    }
    
    private void PreSetting()
    {
        if (Application.isEditor)
        {
            return;
        }
        
        var adjust = CustomDefine.GetAdjustInfo();
        // The adjust info needs at least three entries; a shorter array skips configuration.
        if (adjust.Length > 2)
        {
            AdjustProxy.Instance.SetConfig(adjust[0], adjust[1], adjust[2]);
        }

        var channel = CustomDefine.GetChannel();
        if (!string.IsNullOrEmpty(channel))
        {
            Funplus.FunplusSdk.Instance.setGamePackageChannel(channel);
        }
        
        //热云SDK初始化
        if (CustomDefine.IsiOSCNDefine())
        {
            // The tracking init key depends on the build define. The iOS CN check comes first, and
            // builds matching neither define skip initialization.
            ReYunTrack.Instance.Track_Init("YOUR_REYUN_APP_KEY_IOS_CN","unknow");
        }
        else if (CustomDefine.IsOfficialDefine())
        {
            ReYunTrack.Instance.Track_Init("YOUR_REYUN_APP_KEY_OFFICIAL","unknow");
        }
    }
    
    protected override void OnAllFileFinish(LoaderBatch batch)
    {
        base.OnAllFileFinish(batch);
        var manifest = batch.GetResultInfo("manifest");
        if (manifest.ResData == null)
        {
            return;
        }
        
        if (!CheckResult(manifest))
        {
            return;
        }
        
        // The manifest is read as plain bytes, unlike the init response, because encryption is
        // only opened at the end of this method.
        var data = Utils.ByteArray2String(manifest.ResData);
        var jsonData = Utils.Json2Object(data, true);
        Hashtable result = jsonData as Hashtable;
        
        string ok = string.Empty;
        if (result.Contains("ok"))
            ok = result["ok"].ToString();
        
        // A missing ok or any value other than "1" is treated as a broken manifest. It is reported
        // only while IsReadyRestart is false, then ends in restart or quit.
        if (string.IsNullOrEmpty(ok) || ok != "1")
        {
            string msg = string.Empty;
            if (result.ContainsKey("msg"))
            {
                msg = result["msg"].ToString();
            }
            var t = ScriptLocalization.Get("data_error_title", true);
            var d = ScriptLocalization.Get("data_error_file_parse_description", true);
            if (!NetWorkDetector.Instance.IsReadyRestart())
            {
                NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Loading,
                    "Manifest", msg);
            }
            NetWorkDetector.Instance.RestartOrQuitGame(d, t);
            return;
        }
        
        string time = string.Empty;
        if(result.ContainsKey("time") && result["time"] != null)
        {
            time = result["time"].ToString();
            // time is in milliseconds and is divided by 1000. The raw string is kept for the SDK
            // init below.
            long v = long.Parse(time);
            NetServerTime.inst.SetServerTime((double)v/1000);
        }
        
        if (result.ContainsKey("payload") && result["payload"] != null)
        {
            NetApi.inst.Manifest = result["payload"] as Hashtable;
            // A redirect abandons this response. Payment, ips, A/B tests and encryption are not
            // applied, and a new manifest is fetched from the new URL.
            if(CheckRedirect()) //是否重定向
            {
                ResetBatch();
                Prepare();
                return;
            }
            
            if (NetApi.inst.Manifest.ContainsKey("payment"))
            {
                var id = NetApi.inst.Manifest["payment"].ToString();
                PaymentManager.Instance.PaymentServerId = id;
            }

            // The saved ip list is deleted first, so a manifest without server_ip leaves none
            // stored.
            PlayerPrefsEx.DeleteKey("server_ip");
            if (NetApi.inst.Manifest.ContainsKey("server_ip"))
            {
                var ipList = NetApi.inst.Manifest["server_ip"] as ArrayList;

                StringBuilder builder = new StringBuilder();
                foreach (var ip in ipList)
                {
                    builder.Append("http://");
                    builder.Append(ip);
                    builder.Append("/api/");
                    builder.Append("|");
                }

                PlayerPrefsEx.SetString("server_ip", builder.ToString());
            }

            // The announcement is cleared when absent or null, so an earlier value is not shown.
            if (NetApi.inst.Manifest.ContainsKey("loadingAnnounce") && NetApi.inst.Manifest["loadingAnnounce"] != null)
            {
                var gameLoadingAnnouncement = NetApi.inst.Manifest["loadingAnnounce"].ToString();
                GameLoadingAnnouncementPayload.Instance.AnnouncementContent = gameLoadingAnnouncement;
            }
            else
            {
                GameLoadingAnnouncementPayload.Instance.AnnouncementContent = null;
            }
            
            // A/B tests must be initialized before CheckGateWay and CheckSDK, which query them.
            ABTestManager.Instance.Init(NetApi.inst.Manifest["abtest"] as Hashtable);
            
            CheckGateWay();//切换server ip的A/B Test功能
            CheckSDK();//切换server ip的A/B Test功能
            if (NetApi.inst.Manifest !=null && NetApi.inst.Manifest.ContainsKey("sdk"))
            {
                // The sdk section is turned back into JSON and passed with the time string, which
                // stays empty when the response had no time.
                var config = Utils.Object2Json(NetApi.inst.Manifest["sdk"]);
                Funplus.FunplusSdk.Instance.FunplusSDKInit(config, time);
            }
        }
        
        // Encryption is opened only after the manifest has been handled, so it affects only the
        // requests that follow.
        if (NetApi.inst.Encrypted)//manifest之后的消息加密启用
        {
            Encryptor.Open(string.Empty);
        }
        
        CheckVersion();
    }
    
    /// <summary>
    /// Does nothing in the editor. Each of three A/B tests, when running and yielding a non-empty
    /// string, overrides one SDK server endpoint. The payment and passport branches also allow a
    /// null condition.
    /// </summary>
    private void CheckSDK()
    {
        if (Application.isEditor)
        {
            return;
        }
        
        if (ABTestManager.Instance.IsTestRunning("config_server"))
        {
            StringABCondtion cf = ABTestManager.Instance.GetCondition<StringABCondtion>("config_server");
            var conditionValue = cf.ConditionValue();
            if (!String.IsNullOrEmpty(conditionValue))
            {
                Funplus.FunplusSdk.Instance.setConfigServerEndpoint(cf.ConditionValue());
            }
        }
        
        if (ABTestManager.Instance.IsTestRunning("payment_server"))
        {
            StringABCondtion p = ABTestManager.Instance.GetCondition<StringABCondtion>("payment_server");
            var pc = String.Empty;
            if (p != null)
            {
                pc = p.ConditionValue();
                if (!String.IsNullOrEmpty(pc))
                {
                    Funplus.FunplusSdk.Instance.setPaymentServerEndpoint(pc);
                }
            }   
        }
        
        if (ABTestManager.Instance.IsTestRunning("passport_server"))
        {
            StringABCondtion p = ABTestManager.Instance.GetCondition<StringABCondtion>("passport_server");
            var pc = String.Empty;
            if (p != null)
            {
                pc = p.ConditionValue();
                if (!String.IsNullOrEmpty(pc))
                {
                    Funplus.FunplusSdk.Instance.setPassportServerEndpoint(pc);
                }
            }
        }
    }

    /// <summary>
    /// Both tests may run; when both do, the android gateway is applied second and wins. This
    /// changes only DefaultServerURL for later URL builds, because the manifest request has already
    /// been sent.
    /// </summary>
    private void CheckGateWay()
    {
        if (ABTestManager.Instance.IsTestRunning("ios_gateway"))
        {
            StringABCondtion c = ABTestManager.Instance.GetCondition<StringABCondtion>("ios_gateway");
            NetApi.DefaultServerURL = NetApi.inst.BuildDefaultServerURL(c.ConditionValue());
        }

        if (ABTestManager.Instance.IsTestRunning("android_gateway"))
        {
            StringABCondtion c = ABTestManager.Instance.GetCondition<StringABCondtion>("android_gateway");
            NetApi.DefaultServerURL = NetApi.inst.BuildDefaultServerURL(c.ConditionValue());
        }
    }
    
    /// <summary>
    /// The editor always finishes here. Normal and Update clear the stored prompt count.
    /// NotSupported loads the count before UpgradeApp increments it. Any other state is treated as
    /// a broken manifest and ends in restart or quit.
    /// </summary>
    void CheckVersion()
    {
        if (Application.isEditor)
        {
            Finish();
            return;
        }
        switch (NetApi.inst.State)
        {
            case NetApi.AppVersioState.Normal:
                PlayerPrefs.DeleteKey("update_time");
                Finish();
                break;
            case NetApi.AppVersioState.Update:
                PlayerPrefs.DeleteKey("update_time");
                ChooseUpdate();
                break;
            case NetApi.AppVersioState.NotSupported:
                //非官网包，记录 更新弹窗提示的次数
                update_time = PlayerPrefs.GetInt("update_time", 0);
                UpgradeApp();
                break;
            default:
                var t = ScriptLocalization.Get("data_error_title", true);
                var d = ScriptLocalization.Get("data_error_file_parse_description", true);
                if (!NetWorkDetector.Instance.IsReadyRestart())
                {
                    NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Loading,
                        "Manifest", "no state found in app_ver");
                }
                NetWorkDetector.Instance.RestartOrQuitGame(d, t);
                break;
        }
    }
    
    /// <summary>
    /// Redirects only when the target differs from the current DefaultServerURL, so a manifest
    /// pointing at the server already in use does not trigger another fetch.
    /// </summary>
    bool CheckRedirect()
    {
        if (NetApi.inst.Manifest.ContainsKey("redirect") && NetApi.DefaultServerURL != NetApi.inst.Manifest["redirect"].ToString())
        {
            redirected = true;
            NetApi.DefaultServerURL = NetApi.inst.Manifest["redirect"].ToString();
            return true;
        }
        return false;
    }

    //升级选择弹窗
    private void ChooseUpdate()
    {
        //升级还是取消
        var d = ScriptLocalization.Get("update_choice_description", true);
        var yes = ScriptLocalization.Get("update_choice_yes", true);
        var no = ScriptLocalization.Get("update_choice_no", true);
        var title = ScriptLocalization.Get("update_title", true);
        // Yes opens the update URL and quits. The No callback and the third callback both call
        // Finish, so declining continues loading on the current version.
        UIManager.inst.ShowConfirmationBox(title, d,yes, no, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmUpdateCallBack, Finish, () => Finish());

    }
    
    //升级并提示已过期弹窗
    private void UpgradeApp()
    {
        // The count is written before the dialog shows: the first forced prompt stores 1, so the
        // next launch reads update_time 1.
        PlayerPrefs.SetInt("update_time", update_time + 1);

        //第一个层按钮的类型
        var state = ChooseConfirmationBox.ButtonState.OK_CENTER;
        var third = ScriptLocalization.Get("update_official_site_button", true); 
        // NeedOfficialUpdate 为0： 客户端弹框不提示按钮【前往官网】，也就是第二个按钮显示的是CANCLE
        //                   为1： 客户端弹框正常显示【前往官网】按钮，就是一直都是两个按钮
        //                   为2： 客户端只有第二次弹出才会显示【前往官网】按钮，如果继续点击取消则又回到了一个按钮
        if (NetApi.inst.NeedOfficialUpdate == NetApi.OfficialUpdateState.Open)
        {
            // Open shows two buttons on Android at every prompt. Normal shows them on Android only
            // from the second prompt on, when update_time is at least 1. In all other cases one OK
            // button is shown.
            if (Application.platform == RuntimePlatform.Android)
            {
                //挪动端弹出两个按钮
                state = ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT;
            }    
        }
        else if(NetApi.inst.NeedOfficialUpdate == NetApi.OfficialUpdateState.Normal 
                && update_time >= 1 && Application.platform == RuntimePlatform.Android)
        {
            //挪动端弹出两个按钮
            state = ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT;
        }
        
        var d = ScriptLocalization.Get("update_no_choice_description", true);
        var yes = ScriptLocalization.Get("update_choice_yes", true);
        var title = ScriptLocalization.Get("update_title", true);
        // None of the three callbacks calls Finish; every button leads to an update URL.
        UIManager.inst.ShowConfirmationBox(title, d, yes, third, 
            state, ConfirmUpdateCallBack, ConfirmUpdateFromOfficial, ConfirmUpdateCallBack);
    }

    /// <summary>
    /// 跳转到官网去下载更新
    /// </summary>
    private void ConfirmUpdateFromOfficial()
    {
        // Outside Android, or when no official URL is set, it falls back to the regular update
        // URL.
        if (Application.platform != RuntimePlatform.Android)
        {
            ConfirmUpdateCallBack();
            return;
        }
        
        if (!string.IsNullOrEmpty(NetApi.inst.OfficialUpdateURL))
        {
            Application.OpenURL(NetApi.inst.OfficialUpdateURL);
            Application.Quit();
        }
        else
        {
            ConfirmUpdateCallBack();
        }
    }
    
    private void ConfirmUpdateCallBack()
    {
        // With an empty UpdateURL this method does nothing.
        if (!string.IsNullOrEmpty(NetApi.inst.UpdateURL))
        {
            Application.OpenURL(NetApi.inst.UpdateURL);
            Application.Quit();
        }
    }

    /// <summary>
    /// Repeats only the manifest request; PreSetting is not run again and the redirect flag keeps
    /// its value.
    /// </summary>
    protected override void Retry()
    {
        ResetBatch();
        LoadRemote();
    }

    protected override void Finish()
    {
        if (IsDestroy)
        {
            return;
        }
        
        base.Finish();
        RefreshProgress();
        // Preloader is notified only after the base finish and the progress refresh.
        Preloader.OnInitFinish();
    }
    
    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.Init; }
    }
}
