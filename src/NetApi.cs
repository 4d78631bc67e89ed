/*
 * Holds the client's network settings as a lazily created singleton. It chooses the game server
 * base URL and builds API, config and bundle URLs on CDN, local-cache and streaming-asset paths.
 * It also reads versions, push-connection settings and address lists from a server manifest
 * Hashtable. Most manifest-derived getters read the Hashtable assigned through Manifest on first
 * use and cache the result in a field, so Manifest must be set before they are read; Dispose
 * clears several of those caches. ReBuildUrl rotates a retried request through the manifest's
 * proxy or CDN lists, and every remote URL builder ends by passing its result through RandomUrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetApi
{

    public const string DATA_RETURN_PARAM                     = "ret";

    /// <summary>
    /// PlayerPrefs key read by BuildFinalServerURL.
    /// </summary>
    public const string ServerUrlField = "ServerURL";
    public const string ServerToolUrlFiled = "ServerToolURL";
    /// <summary>
    /// PlayerPrefsEx key holding server addresses separated by '|', from which Server_Ip picks one.
    /// </summary>
    public const string SERVER_IP = "server_ip";
    // Request keys of a tile's coordinates and of a player.
    public const string k = "k";
    public const string x = "x";
    public const string y = "y";
    public const string uid = "uid";
    // Request keys of an alliance, of an alliance building and of a tile's type.
    public const string alliance_id = "alliance_id";
    public const string building_id = "building_id";
    public const string tile_type = "tile_type";
    /// <summary>
    /// When true, RandomUrl appends a query key made of the server update time and a random value
    /// to every remote URL; it starts false.
    /// </summary>
    private bool UseRandomUrl = false;
    /// <summary>
    /// Base URL of game API requests, returned by GetCurrentUrl; BuildFinalServerURL overwrites it.
    /// </summary>
    public static string DefaultServerURL = "http://dw-us.game.example/api/";
    public static string DefaultToolServerURL = "http://tools-global.game.example:8080/";

	private string _token;
    private string _rtmToken;
    private string _assetform;
	private Hashtable _manifest = null;
	private Dictionary<string, string> _headers = null;
	private Dictionary<string, string> _encryptHeaders = null;
    private Dictionary<string, string> _configHeaders = null;
    private int _seqNum = 0;

    /// <summary>
    /// Caches filled lazily from the manifest's app_ver table; null or empty means not read yet, so
    /// each getter tries again until the manifest supplies a value.
    /// </summary>
    private string _bundlesVersion = null;
    private string _bundlesVersionR = null;
    private string _bundlesVersionG = null;
    private string _configFilesVersion = null;
    private string _upgradeUrl = null;
    private static NetApi _instance = null;
    private bool _inited  = false;
    private string _rootUrl;
    private string _adjustTracker = string.Empty;
    private RTMSTATE _RTM_Status = RTMSTATE.None;

    private OfficialUpdateState _needOfficialUpdate = OfficialUpdateState.Close;
    private string _officialUpgradeUrl = null;
    private object _hotfixBundleContent = null;
    private object _hotfixAssetContent = null;

    private string _server_ip;
    /// <summary>
    /// MatchCN compares against these codes exactly and case-sensitively, so for example "zh-TW" or
    /// "zh-cn" do not match.
    /// </summary>
    private List<string> CN_Languages = new List<string>{"zh-CN", "zh-Hans", "zh-Hans-CN" };

    public String AdjustTracker
    {
        get { return _adjustTracker; }
        set { _adjustTracker = value; }
    }

    public enum AppVersioState {
        Normal 			= 1, 						// 不需要更新
        Update 			= 0,						// 需要更新
        NotSupported 	= -1,						// 不再支持
        None            = 999                       // 未设置
    }

    public enum OfficialUpdateState
    {
        Close 			= 0, 						// 跳转到炉石
        Normal 			= 1,						// 正常，使用内更
        Open 			= 2							// 跳转到官更
    }

	/// <summary>
	/// None means not read yet; State keeps re-reading the manifest while it stays None.
	/// </summary>
	private AppVersioState _state = AppVersioState.None;
    #region RTM_SYSTEM field
    private string _rtmError = string.Empty;
    private string _rtmNodeHost = string.Empty;
    #endregion

    public NetApi() {}

    /// <summary>
    /// Creates the single instance on first access and runs Init on it.
    /// </summary>
    public static NetApi inst
    {

        get {

            if (_instance == null)
            {
                _instance = new NetApi();
                _instance.Init();
            }
            return _instance;
        }
    }

    public void Init()
    {
        _inited = false;
    }

	/// <summary>
	/// Returns cached versions, app state, server address and push status to their unread values,
	/// so later reads come again from the current manifest and PlayerPrefs; the token, manifest and
	/// header dictionaries are kept.
	/// </summary>
	public void Dispose()
	{
        _adjustTracker = string.Empty;
        _inited  = false;
        _bundlesVersion = null; 
        _bundlesVersionR = null;
	    _bundlesVersionG = null;
        _configFilesVersion = null;
        _upgradeUrl = null;
        _state = AppVersioState.None;
        _RTM_Status = RTMSTATE.None;
        _server_ip = null;
        _PZTest = null;
	}

    public static string GetCurrentUrl() {
        return DefaultServerURL;
    }

    public static string GetCurrentToolUrl() {
        return DefaultToolServerURL;
    }

    public string GetRootUrl()
    {
        return GetCurrentUrl();
    }

    /// <summary>
    /// Joins the root server URL and uri with a slash, then passes the result through RandomUrl.
    /// </summary>
    public string BuildApiUrl(string uri = "")
    {
        string url = string.Format("{0}/{1}", GetRootUrl(), uri);
        return RandomUrl(url);
    }

    /// <summary>
    /// With no domain, the domain comes from GetServerDomain; either way "/api/" is appended, so a
    /// domain "d" becomes "d/api/".
    /// </summary>
    public string BuildDefaultServerURL(string domain = null)
    {
        if ( string.IsNullOrEmpty(domain) )
        {
            return GetServerDomain() + "/api/";
        }
        else
        {
            return domain + "/api/";
        }
    }

    public void BuildFinalServerURL()
    {
        // The server chosen in the debug menu (PlayerPrefs "ServerURL", a ".../api/" URL) wins over
        // the manifest's server list and the built-in domains.
        DefaultServerURL = PlayerPrefs.HasKey(ServerUrlField) ? PlayerPrefs.GetString(ServerUrlField) : Server_Ip;
        // Server_Ip is null when no address list is stored or the system language is in
        // CN_Languages; then the URL is built from the domain chosen by GetServerDomain.
        if (DefaultServerURL == null)
        {
            DefaultServerURL = BuildDefaultServerURL();
        }
    }

    string GetServerDomain()
    {
        
        // The package check runs before the language check, so that package always gets its own
        // server whatever the system language.
        if (CustomDefine.IsTorlaZoPackage()) {
            return "http://dw-cn.game.example:8000";
        }
        if (MatchCN()) {
            return "http://koa-cn-gs-uc.game.example";
        } else {
            return "http://dw-us.game.example";
        }
    }


    public bool MatchCN()
    {
        String sysLanguage = NativeManager.inst.SysLanguage;
        return CN_Languages.Contains(sysLanguage);
    }

    /// <summary>
    /// Config files come from the first CDN address under a folder named by ConfigFilesVersion;
    /// AssetsAddrs must hold at least one entry or the indexer fails.
    /// </summary>
    public string BuildConfigUrl(string fileName)
    {
        string url = string.Format("{0}/{1}/{2}/{3}/{4}", AssetsAddrs[0], "assets", "config", ConfigFilesVersion, UrlEncode(fileName));
        return RandomUrl(url);

    }

    /// <summary>
    /// Uses the second CDN entry, so the manifest's cdn list needs at least two addresses here; the
    /// path is assets/bundle/BundlesVersion/AssetForm/escaped name.
    /// </summary>
    public string BuildAssetLocalServerUrl(string fileName)
    {
        string url = string.Format("{0}/{1}/{2}/{3}/{4}/{5}", AssetsAddrs[1], "assets", "bundle", BundlesVersion, AssetForm, UrlEncode(fileName));
        return RandomUrl(url);
        
    }

    public string BuildLocalUrl(string fileName)
    {
        return string.Format("file:///{0}/{1}", AssetConfig.localPath, fileName);
    }

    public string BuildLocalPath(string fileName)
    {
        return string.Format("{0}/{1}", AssetConfig.localPath, fileName);
    }

    public string BuildLocalBundleUrl(string fileName)
    {
        return string.Format("file:///{0}/{1}", AssetConfig.BundleCacheDir, fileName);
    }

    public string BuildLocalBundlePath(string fileName)
    {
        return string.Format("{0}/{1}",  AssetConfig.BundleCacheDir, fileName);
    }

    public string BuildStreamingAssetsPath(string fileName)
    {
        return string.Format("{0}/{1}", Application.streamingAssetsPath, fileName);
    }

    public string BuildStreamingAssetsCacheUrl(string fileName)
    {
        string url = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            url = string.Format("{0}/{1}", BuildConfig.BUNDLE_CACHE_FOLDER, fileName);
        }
        else
        {
            url = string.Format("file:///{0}/{1}", BuildConfig.BUNDLE_CACHE_FOLDER, fileName); 
        }

        return url;
    }

    /// <summary>
    /// Same platform rule as BuildStreamingAssetsCacheUrl, applied to the config cache folder.
    /// </summary>
    public string BuildStreamingConfigCacheUrl(string fileName)
    {
        string url = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            url = string.Format("{0}/{1}", BuildConfig.CONFIG_CACHE_FOLDER, fileName);
        }
        else
        {
            url = string.Format("file:///{0}/{1}", BuildConfig.CONFIG_CACHE_FOLDER, fileName); 
        }

        return url;
    }

    public string BuildStreamingAssetsCachePath(string fileName)
    {
        string url = string.Format("{0}/{1}", BuildConfig.BUNDLE_CACHE_FOLDER, fileName);
        return url; 
    }

    /// <summary>
    /// The version folder is given by the caller instead of being looked up per file as in
    /// BuildBundleUrl.
    /// </summary>
    public string BuildBundleUrlByVersion(string fileName, string bundleVersion)
    {
        string url = string.Format("{0}/{1}/{2}/{3}/{4}/{5}", AssetsAddrs[0], "assets", "bundle", bundleVersion, AssetForm, UrlEncode(fileName));
        return RandomUrl(url);
    }
    
    public string BuildBundleUrl(string fileName)
    {
        // The version folder comes from VersionManager for this file name; the rest of the path
        // matches BuildBundleUrlByVersion.
        string bundleVersionHead = VersionManager.Instance.GetBundleVersionHead(fileName);
        string url = string.Format("{0}/{1}/{2}/{3}/{4}/{5}", AssetsAddrs[0], "assets", "bundle", bundleVersionHead, AssetForm, UrlEncode(fileName));
        return RandomUrl(url);
    }

	public void Enqueue(string action, Hashtable ht = null, System.Action<Hashtable, Hashtable> callback = null)
	{ 
	}

    public string FacebookURL
    {
        get { return "https://www.facebook.com/koadw/"; }
    }

    /// <summary>
    /// count is the retry number; 0 or less returns the URL changed only by RandomUrl. Otherwise
    /// the address at index (count-1) mod n is replaced by the one at count mod n, using the proxy
    /// list for "/api/" URLs and the CDN list for "/assets/" URLs. With three proxies, count 1
    /// swaps entry 0 for 1, count 2 swaps 1 for 2, and count 3 swaps 2 back to 0. A URL not
    /// containing the expected entry is left as it is by Replace.
    /// </summary>
    public string ReBuildUrl(string url, int count)
    {
        if (count < 1)
        {
            return RandomUrl(url);
        }

        int index = 0;
        int replaceIndex = 0;

        string newUrl = url;

        // "/api/" is tested first, so a URL containing both markers is treated as an API URL.
        if (url.Contains("/api/") && ProxyAddrs != null && ProxyAddrs.Count > 0)
        {
             index = (count - 1) % ProxyAddrs.Count;
             replaceIndex = (count % ProxyAddrs.Count);
         
             newUrl = url.Replace(ProxyAddrs[index].ToString(), ProxyAddrs[replaceIndex].ToString());

            return RandomUrl(newUrl);
        }
        else if (url.Contains("/assets/") && AssetsAddrs != null && AssetsAddrs.Count > 0)
        {
            index = (count - 1) % AssetsAddrs.Count;
            replaceIndex = (count % AssetsAddrs.Count);
         
            newUrl = url.Replace(AssetsAddrs[index].ToString(), AssetsAddrs[replaceIndex].ToString());

            return RandomUrl(newUrl);
        }
		else 
		{
			return RandomUrl(newUrl);	
		}


    }

    /// <summary>
    /// Null passes through as null; otherwise characters that are not allowed in a URL are escaped.
    /// </summary>
    private string UrlEncode(string str)
    { 
        if (str == null)
            return null;
        return UnityEngine.WWW.EscapeURL(str);
    }

    /// <summary>
    /// With UseRandomUrl set, appends "?key=" followed by the server update time and a random
    /// float, so each call yields a different URL.
    /// </summary>
    private string RandomUrl(string url)
    {
        if (UseRandomUrl) {
            return string.Format("{0}?key={1}{2}", url, NetServerTime.inst.UpdateTime, UnityEngine.Random.value);
        } else {
            return url;    
        } 
    }

	public string Token
	{
		get { return _token; }
		set { _token = value; }
	}

    public string RtmToken
    {
        get { return _rtmToken; }
        set { _rtmToken = value; }
    }

	public Hashtable Manifest
	{
		get { return _manifest; }
		set { _manifest = value; }
	}

	public int SeqNum
	{
		get { return _seqNum; }
		set { _seqNum = value; }
	}

    /// <summary>
    /// The manifest's build table, or null when the manifest is unset or the entry is missing or
    /// not a Hashtable.
    /// </summary>
    public Hashtable MainVersion
    {
        get {
            if(_manifest != null)
            {
                return _manifest["build"] as Hashtable; 
            }
            return null;
        }
    }

    /// <summary>
    /// The rtm table read by all push-system getters below; when it is absent, each of them falls
    /// back to its own default.
    /// </summary>
    public Hashtable PushSystemInfo 
    {  
        get {
            if (_manifest != null && _manifest.ContainsKey("rtm"))
            {
                return _manifest["rtm"] as Hashtable;
            }
            return null;
        }
    }

    /// <summary>
    /// project_id must be stored as a string: a value of any other type reads as null through the
    /// as cast, fails TryParse and yields the default 10001.
    /// </summary>
    public int PushSystemId 
    {
        get {
            Hashtable hash = PushSystemInfo;
            string id= null;
            if (hash != null && hash.ContainsKey("project_id"))
            {
                id = hash["project_id"] as string;
                int result;
                if(int.TryParse(id, out result))
                {
                    return result;
                }
            }
            return 10001;
        }
    }

    public ArrayList PushSystemHosts
    {
        get {

            Hashtable hash = PushSystemInfo;
            if (hash != null && hash.ContainsKey("client_hosts"))
            {
                return hash["client_hosts"] as ArrayList;
            }
            return null;
        }
    }

    public ArrayList PushSystemNodes
    {
        get {
            Hashtable hash = PushSystemInfo;
            if (hash != null && hash.ContainsKey("client_nodes"))
            {
               return hash["client_nodes"] as ArrayList;
            }
            return null;
        }
    }

    public string RTM_URL { get; set; }

    public string RTMError
    {
        get { return _rtmError; }
        set { _rtmError = value; }
    }

    public RTMSTATE RTM_Status
    {
        get { return _RTM_Status; }
        set { _RTM_Status = value; }
    }

    public string RTMNodeHost
    {
        get { return _rtmNodeHost; }
        set { _rtmNodeHost = value; }
    }

    public void ResetRTM()
    {
        _RTM_Status = RTMSTATE.None;
        _rtmError = string.Empty;
    }

    public enum RTMSTATE
    {
        None,
        InConnection,
        DispatchError,
        ConnectionSuccess,
        ConnectionFail,
        InAuth,
        AuthFail,
        Success
    }

    /// <summary>
    /// Prefers connect_timeout; otherwise PushSystemTimeout divided by 1000 with integer division,
    /// so the default 30000 gives 30 and 2500 gives 2.
    /// </summary>
    public int ConnectTimout
    {
        get { 
            Hashtable hash = PushSystemInfo;
            int result = 0;
            if (hash != null && hash.ContainsKey("connect_timeout") && int.TryParse(hash["connect_timeout"] as string, out result))
            {
                return result;
            }
            result = PushSystemTimeout / 1000;
            return result;
        }
    }

    /// <summary>
    /// Reads timeout as a string, like the other rtm values; a missing or non-numeric value gives
    /// 30000.
    /// </summary>
    public int PushSystemTimeout 
    { 
        get { 

            Hashtable hash = PushSystemInfo;
            int result = 0;
            if (hash != null && hash.ContainsKey("timeout") && int.TryParse(hash["timeout"] as string, out result))
            {
                return result;
            }
            return 30000;
        }
    }

    /// <summary>
    /// ping falls back to 25000 in the same way.
    /// </summary>
    public int PushSystemPingTimeout
    {
        get {

            Hashtable hash = PushSystemInfo;
            int result = 0;
            if (hash != null && hash.ContainsKey("ping") && int.TryParse(hash["ping"] as string, out result))
            {
                return result;
            }
            return 25000;
        }
    }

    /// <summary>
    /// Read from app_ver.bundle_version and cached once non-empty; a null entry leaves the cache
    /// empty, so later reads try again.
    /// </summary>
    public string BundlesVersion
    {
        get {
            if (string.IsNullOrEmpty(_bundlesVersion))
            {
                if (_manifest != null && _manifest.ContainsKey("app_ver"))
                {
                    Hashtable hash = _manifest["app_ver"] as Hashtable;
                    if (hash != null && hash.ContainsKey("bundle_version"))
                    {
                        if (hash["bundle_version"] != null)
                        {
                            _bundlesVersion = hash["bundle_version"].ToString();
                        }
                    }
                }
            } 
            return _bundlesVersion;
        }
    }

    /// <summary>
    /// Same lazy rule as BundlesVersion, with its own key; BundlesVersionG below follows it as
    /// well.
    /// </summary>
    public string BundlesVersionR
    {
        get 
        {
            if (string.IsNullOrEmpty(_bundlesVersionR))
            {
                if (_manifest != null && _manifest.ContainsKey("app_ver"))
                {
                    Hashtable hash = _manifest["app_ver"] as Hashtable;
                    if (hash != null && hash.ContainsKey("bundle_version_r"))
                    {
                        if (hash["bundle_version_r"] != null)
                        {
                            _bundlesVersionR = hash["bundle_version_r"].ToString();
                        }
                    }
                }
            } 
            return _bundlesVersionR; 
        }
    }

    public string BundlesVersionG
    {
        get 
        {
            if (string.IsNullOrEmpty(_bundlesVersionG))
            {
                if (_manifest != null && _manifest.ContainsKey("app_ver"))
                {
                    Hashtable hash = _manifest["app_ver"] as Hashtable;
                    if (hash != null && hash.ContainsKey("bundle_version_g"))
                    {
                        if (hash["bundle_version_g"] != null)
                        {
                            _bundlesVersionG = hash["bundle_version_g"].ToString();
                        }
                    }
                }
            } 
            return _bundlesVersionG; 
        }
    }

    /// <summary>
    /// Unlike the bundle versions, a config_version that is present but null throws on ToString.
    /// </summary>
    public string ConfigFilesVersion
    {
        get {
            if (string.IsNullOrEmpty(_configFilesVersion))
            {
                if (_manifest != null && _manifest.ContainsKey("app_ver"))
                {
                    Hashtable hash = _manifest["app_ver"] as Hashtable;
                    if (hash != null && hash.ContainsKey("config_version"))
                    {
                        _configFilesVersion = hash["config_version"].ToString();
                    }
                }
            }
            return _configFilesVersion;
        }
    }

    /// <summary>
    /// state is parsed with int.Parse, so a non-numeric value throws, and any integer is cast to
    /// the enum, including values that are not members. A parsed value sticks, except None (999),
    /// which is read again on the next access.
    /// </summary>
    public AppVersioState State
    {
        get {

            if (_state == AppVersioState.None)
            {
                if (_manifest != null && _manifest.ContainsKey("app_ver")) 
                { 
                    Hashtable hash = _manifest["app_ver"] as Hashtable;
                    if(hash != null && hash.ContainsKey("state"))
                    {
                        int state = int.Parse(hash["state"].ToString());
                        _state = (AppVersioState)state;
                    }
                }
            }
            return _state;
        }
    }


    /// <summary>
    /// Read again on every access, with no caching: a missing key returns the last value read
    /// (Close at start), and a value that does not parse becomes 0, Close.
    /// </summary>
    public OfficialUpdateState NeedOfficialUpdate
    { 
        get {
            if (_manifest != null && _manifest.ContainsKey("update"))
            {
                int update = 0;
                string needPatch = _manifest["update"].ToString();
                int.TryParse(needPatch, out update);
                _needOfficialUpdate = (OfficialUpdateState)update;
            }
            return _needOfficialUpdate;
        }
    }

    /// <summary>
    /// Cached after the first non-empty read; Dispose does not clear it.
    /// </summary>
    public string OfficialUpdateURL
    {
        get {
            if (string.IsNullOrEmpty(_officialUpgradeUrl))
            {
                if (_manifest != null && _manifest.ContainsKey("app_ver"))
                {
                    Hashtable hash = _manifest["app_ver"] as Hashtable;
                    if (hash != null && hash.ContainsKey("official_url"))
                    {
                        if (hash["official_url"] != null)
                        {
                            _officialUpgradeUrl = hash["official_url"].ToString();
                        }
                    }
                }
            }
            return _officialUpgradeUrl;

        }
    }

    /// <summary>
    /// Cached as soon as the manifest has bundle_dict; the object is returned as stored, with no
    /// type check. HotfixAssetContent does the same with asset_dict.
    /// </summary>
    public object HotfixBundleContent
    {
        get { 
            if(_hotfixBundleContent == null)
            {
                if (_manifest != null && _manifest.ContainsKey("bundle_dict"))
                {
                    _hotfixBundleContent = _manifest["bundle_dict"];
                }
            }
            return _hotfixBundleContent;
        }
    }
    public object HotfixAssetContent
    {
        get { 
            if(_hotfixAssetContent == null)
            {
                if (_manifest != null && _manifest.ContainsKey("asset_dict"))
                {
                    _hotfixAssetContent = _manifest["asset_dict"];
                }
            }
            return _hotfixAssetContent;
        }
    }

    private string _PZTest = "0";

    public string PZTest
    {
        get { return _PZTest; }
        set { _PZTest = value; }
    }

	/// <summary>
	/// Taken from the SDK manager on each access, not from the manifest.
	/// </summary>
	public string UpdateURL
    {
		get {
            return TorlaZoSdkManager.Instance.UpdateUrl;
		}
	}


    /// <summary>
    /// A Hashtable indexer returns null for a missing key, so a manifest without proxy_ip gives
    /// null, as does a value that is not an ArrayList; AssetsAddrs reads cdn the same way.
    /// </summary>
    public ArrayList ProxyAddrs
    {
        get {
            if (_manifest != null) {
                return _manifest["proxy_ip"] as ArrayList;
            } else {
                return null;
            }
        }
    }

    public ArrayList AssetsAddrs
    {
        get {
            if (_manifest != null) {
                return _manifest["cdn"] as ArrayList;
            } else {
                return null;
            }
        }
    }

    public string ImType
    {
        get {
            if (_manifest != null) {
                return _manifest["im"] as string;
            } else {
                return null;
            }
        }
    }

	/// <summary>
	/// The en value is unboxed with a hard cast, so it must be a bool; any other type throws
	/// InvalidCastException.
	/// </summary>
	public bool Encrypted
	{
		get {
			if(_manifest != null && _manifest.ContainsKey("en"))
			{
				return (bool)_manifest["en"];
			}
			return false;
		}
	}

    /// <summary>
    /// Built once, and the same dictionary is returned on every call, so a caller that changes it
    /// changes the headers seen by all later callers.
    /// </summary>
    public Dictionary<string, string> Headers
    {
        get {
            if(_headers == null)
            {
                _headers = new Dictionary<string, string>();
                _headers["Content-Type"]     = "application/json";
                _headers["Accept-Encoding"]  = "gzip";
                _headers["Pragma"]           = "no-cache";
                _headers["Cache-Control"]    = "no-cache";
                _headers["Expires"]          = "0";
                _headers["Connection"]       = "Keep-Alive";
                _headers["GDataVer"]         = "v1";
            }

            return _headers;
        }
    }

    /// <summary>
    /// Differs from Headers only in Content-Type, which is octet-stream here.
    /// </summary>
    public Dictionary<string, string> EncryptHeaders
    {
        get {
            if (_encryptHeaders == null)
            {
                _encryptHeaders = new Dictionary<string, string>();
                _encryptHeaders["Content-Type"]     = "application/octet-stream";
                _encryptHeaders["Accept-Encoding"]  = "gzip";
                _encryptHeaders["Pragma"]           = "no-cache";
                _encryptHeaders["Cache-Control"]    = "no-cache";
                _encryptHeaders["Expires"]          = "0";
                _encryptHeaders["Connection"]       = "Keep-Alive";
                _encryptHeaders["GDataVer"]         = "v1";
            }

            return _encryptHeaders;
        }
    }

    /// <summary>
    /// Sets only the content type and gzip, without the no-cache and connection headers.
    /// </summary>
    public Dictionary<string, string> ConfigHeaders
    {
        get
        {
            if (_configHeaders == null)
            {
                _configHeaders = new Dictionary<string, string>();
                _configHeaders["Content-Type"] = "application/json";
                _configHeaders["Accept-Encoding"] = "gzip";
            }

            return _configHeaders;
        }
    }

    /// <summary>
    /// Constant path segment used in every bundle URL on all platforms.
    /// </summary>
    public string AssetForm
    {
        get { return "androidhd"; }
    }

    /// <summary>
    /// Returns null whenever the server_ip key is missing or MatchCN is true, even if an address
    /// was cached earlier. Otherwise one '|'-separated entry is picked at random on first use and
    /// kept until Dispose.
    /// </summary>
    public string Server_Ip
    {
        get {

            if ((!PlayerPrefsEx.HasKey(SERVER_IP)) || MatchCN()) {
                return null;
            }

            if (string.IsNullOrEmpty(_server_ip))
            {
                string ips = PlayerPrefsEx.GetString(SERVER_IP);
                string[] arrayIp = ips.Split('|');
                int ranga = UnityEngine.Random.Range(0, arrayIp.Length - 1);
                _server_ip = arrayIp[ranga];
            }

            return _server_ip;
        }
    }


    /// <summary>
    /// True only when Server_Ip has cached an address and DefaultServerURL contains it.
    /// </summary>
    public bool IsUseServerIP() {
        if (_server_ip == null) {
            return false;
        }
        if (DefaultServerURL.Contains(_server_ip)) {
            return true;
        }

        return false;
    }
    private string _ip = string.Empty;
    public string HostIp
    {
        get
        {
            if (string.IsNullOrEmpty(_ip))
            {
                _ip = GetIp();
            }
            return _ip;
        }
    }
    private string _mac = string.Empty;
    public string MacAddress
    {
        get { 
            if (string.IsNullOrEmpty(_mac))
            {
                _mac = GetMac();
            }
            return _mac;
        }
    }

    public string GetIp()
    {
        return string.Empty;
    }

    public string GetMac()
    {
        return string.Empty;
    }

    /// <summary>
    /// Maps a server environment name to its tools base URL after logging the name; unknown names
    /// fall back to the dev address, and global and China share one address.
    /// </summary>
    public static string GetServerToolUrl(string arg) {
        Debug.Log("GetServerToolUrl --------- " + arg);
        switch (arg) {
            case "SERVER_DW_DEV":
                return "http://koa-dev.game.example:8080/";
            case "SERVER_DW_DEVTEST":
                return "http://ci.game.example:8000/";
            case "SERVER_DW_GLOBAL":
                return "http://tools-global.game.example:8080/";
            case "SERVER_DW_CHINA":
                return "http://tools-global.game.example:8080/";        
            case "SERVER_DW_WONDER_WAR":
                return "http://tools-wonderwar.game.example:8080/";
            default:
                return "http://koa-dev.game.example:8080/";
        }
    }

    /// <summary>
    /// Same mapping for the config data URL; unknown names get the online address.
    /// </summary>
    public static string GetServerConfigUrl(string arg) {
        Debug.Log("GetServerConfigUrl --------- " + arg);
        switch (arg) {
            case "SERVER_DW_DEV":
                return "http://koa-dev.game.example:8080/data.php";
            case "SERVER_DW_DEVTEST":
                return "http://ci.game.example:8000/data.php";
            case "SERVER_DW_GLOBAL":
                return "http://dw-us-gm.game.example:555/data_online.php";
            case "SERVER_DW_CHINA":
                return "http://dw-us-gm.game.example:555/data_online.php";
            default:
                return "http://dw-us-gm.game.example:555/data_online.php";
        }
    }
}
