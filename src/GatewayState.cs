using System.Collections;
using System.Text;

/// <summary>
/// Asks the gateway which game servers this client should use. The reply's "server_ip" list is
/// kept like the manifest's, so the next stages address one of those servers. A gateway that
/// cannot be reached twice ("gateway", then "gateway_retry") leaves the default route in place.
/// </summary>
public class GatewayState : LoadBaseState
{
    private const string ACTION = "gateway";
    private const string RETRY_ACTION = "gateway_retry";

    private string _action;

    public GatewayState(int step) : base(step) { }

    public override string Key
    {
        get { return "GatewayState"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.Gateway; }
    }

    protected override void Prepare()
    {
        base.Prepare();
        Load(ACTION);
    }

    private void Load(string action)
    {
        _action = action;
        NetApi.inst.BuildFinalServerURL();

        Hashtable paramsTable = new Hashtable();
        paramsTable["os"] = NativeManager.inst.GetOS();
        paramsTable["client_version"] = NativeManager.inst.AppMajorVersion;
        var channel = CustomDefine.GetSeverChannel();
        if (!string.IsNullOrEmpty(channel))
            paramsTable["channel"] = channel;

        Hashtable postData = new Hashtable();
        postData["class"] = "call";
        postData["method"] = "gateway";
        postData["params"] = paramsTable;

        LoaderInfo info = GetLoaderInfo(action, NetApi.inst.BuildApiUrl(string.Empty));
        // A failure comes back at once, so the retry below runs instead of the loader's own.
        info.AutoRetry = false;
        info.PostData = postData;
        batch.Add(info);
        LoaderManager.inst.Add(batch, false);
    }

    protected override void OnAllFileFinish(LoaderBatch finished)
    {
        LoaderInfo info = finished.GetResultInfo(_action);
        if (info == null || info.ResData == null)
        {
            if (_action == ACTION)
            {
                ResetBatch();
                Load(RETRY_ACTION);
                return;
            }
            Finish();
            return;
        }

        Hashtable result = Utils.Json2Object(Encryptor.LoaderDecode(info), true) as Hashtable;
        if (result != null && result.ContainsKey("ok") && !CheckResult(info))
            return;

        Hashtable payload = result != null ? result["payload"] as Hashtable : null;
        ArrayList ipList = payload != null ? payload[NetApi.SERVER_IP] as ArrayList : null;
        if (ipList != null && ipList.Count > 0)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var ip in ipList)
            {
                builder.Append("http://");
                builder.Append(ip);
                builder.Append("/api/");
                builder.Append("|");
            }
            PlayerPrefsEx.SetString(NetApi.SERVER_IP, builder.ToString());
        }
        Finish();
    }

    protected override void Retry()
    {
        ResetBatch();
        Load(ACTION);
    }

    protected override void Finish()
    {
        if (IsDestroy)
            return;
        base.Finish();
        RefreshProgress();
        Preloader.OnGatewayStateFinish();
    }
}
