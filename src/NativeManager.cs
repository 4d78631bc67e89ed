/*
 * Reports device and build facts through a lazily created singleton: version parts, platform
 * names, network reachability, identifiers and a language tag, many read from Unity's Application
 * and SystemInfo. On Android it also asks the Funplus SDK for a GAID, which arrives later through
 * the IDelegate callback.
 */
using UnityEngine;
using System;

using Funplus;

public class NativeManager : FunplusSdkUtils.IDelegate
{
    private static NativeManager _instance = null;
    /// <summary>
    /// Created on first access; this is a plain C# object, not a MonoBehaviour.
    /// </summary>
    public static NativeManager inst
    {
        get
        {
            if(_instance == null)
            {
                _instance = new NativeManager();
            }

            return _instance;
        }
    }

    private string _appMajorVersion;
	public string AppMajorVersion{
        get{ return _appMajorVersion; }
		set{ _appMajorVersion = value; }
    }

    public void OnFunplusSdkUtilsGetGaidCallback(string gaid) {
        GAID = gaid;
    }

    /// <summary>
    /// Acts only on Android; elsewhere GAID stays null. On Android, GAID is also null until the SDK
    /// calls OnFunplusSdkUtilsGetGaidCallback.
    /// </summary>
    public void GetGaid() {
        if (Application.platform == RuntimePlatform.Android) {
            var sdk = FunplusSdkUtils.Instance;
            sdk.SetDelegate(this);
            sdk.GetGAID();
        }
    }

    public string GAID { get; private set; }
	
	/// <summary>
	/// Any platform other than iPhone, the editor included, reports android.
	/// </summary>
	public string GetOS()
	{
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "android";
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            default:
                return "android";
        }
	}
	private string _appMinorVersion;
	public string AppMinorVersion{
		get{ return _appMinorVersion; }
		set{ _appMinorVersion = value; }
	}
	private string _buildNumber;
	public string BuildNumber{
		get{ return _buildNumber; }
		set{ _buildNumber = value; }
	}

    string _versionContent;
    public string VersionContent
    {
        get { return _versionContent; }
        set { _versionContent = value; }
    }

    /// <summary>
    /// Joins the three parts with dots: major 2, minor 5 and build 130 give 2.5.130. An unset part
    /// shows as an empty segment, as in 2..130.
    /// </summary>
    public string AppVersion
    {
        get { return string.Format("{0}.{1}.{2}", _appMajorVersion, _appMinorVersion, _buildNumber); }
    }

    public string DeviceName
    {
        get { return Application.platform.ToString(); }
    }

    public string DeviceVersion
    {
        get { return "0.0.00"; }
    }

    public string OperatingSystem
    {
        get { return SystemInfo.operatingSystem; }
    }

    public bool IsReachableViaLocalAreaNetwork
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    public bool IsReachableViaCarrierDataNetwork
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork; }
    }

    /// <summary>
    /// Idfa, Idfv and AndroidId always return empty strings; DeviceId is the only identifier here
    /// with a value.
    /// </summary>
    public string Idfa
    {
        get
        {
            return string.Empty;
        }
    }

    public string Idfv
    {
        get
        {
            return string.Empty;
        }
    }

    public string AndroidId
    {
        get
        {
            return string.Empty;
        }
    }

    public string DeviceId
    {
        get
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    /// <summary>
    /// Builds a tag from the SDK language and upper-cased country, so en and us give en-US. A
    /// missing country leaves just en. A missing language gives an empty string, because the
    /// country is then never queried.
    /// </summary>
    public string SysLanguage
    {
        get
        {
            string lan = string.Empty;

            string funLan = FunplusSdkUtils.Instance.GetLanguage();
            if (!string.IsNullOrEmpty(funLan))
            {
                lan = funLan;
                string funCou = FunplusSdkUtils.Instance.GetCountry();
                if (!string.IsNullOrEmpty(funCou))
                {
                    lan = funLan + "-" + funCou.ToUpper();
                }
            }

            return lan;
        }
    }
}
