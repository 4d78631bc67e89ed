/*
 * Wraps the Adjust SDK behind a singleton that is created on first use. It holds the app,
 * first-launch and tracker tokens and the start-up flags. It picks the SDK environment from build
 * defines. When attribution changes, it passes the click label and the Adjust device ID on to
 * other systems.
 */
using UnityEngine;
using com.adjust.sdk;



public class AdjustProxy
{
    private string appToken;

    private string firstLaunchEventToken;
    private string trackerToken;


    private bool startManually = true;
    private bool eventBuffering;
    private bool sendInBackground;
    private bool printAttribution = true;
    private bool launchDeferredDeeplink = true;

    bool isInit = false;

    private static AdjustProxy _instance;
    /// <summary>
    /// Created on first read, and every later read returns the same object.
    /// </summary>
    public static AdjustProxy Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new AdjustProxy();
            }

            return _instance;
        }
    }

    public void SetConfig(string appToken, string firstLaunchEventToken, string trackerToken)
    {
    }

    private void Setup()
    {
    }

    /// <summary>
    /// Starts at Production. A production define keeps Production, and a sandbox define switches to
    /// Sandbox. The sandbox check runs last, so it wins if both defines report true.
    /// </summary>
    AdjustEnvironment GetEnironment()
    {
        AdjustEnvironment adjustEnv = AdjustEnvironment.Sandbox;

        adjustEnv = AdjustEnvironment.Production;

        if (CustomDefine.IsProductionSDK())
        {
            adjustEnv = AdjustEnvironment.Production;
        }
        if (CustomDefine.IsSandboxSDK())
        {
            adjustEnv = AdjustEnvironment.Sandbox;
        }

        return adjustEnv;
    }


    public void SendOpenEvent()
    {
    }

    public void TraceEvent(string token)
    {
    }

    /// <summary>
    /// A non-null click label is logged and recorded through AccountManager under the key "label".
    /// After that, the Adjust device ID is read, and if it is non-empty it is forwarded to another
    /// tracker's trackEvent.
    /// </summary>
    private void AttributionChangedCallback(AdjustAttribution attributionData)
    {
        if (attributionData.trackerName != null)
        {
        }

        if (attributionData.clickLabel != null)
        {
            string label = attributionData.clickLabel;
            UnityEngine.Debug.Log("adjust git label=" + label);
            AccountManager.Instance.AddGift("label", label);
        }
        
        var deviceId = Adjust.getAdid();
        if (!string.IsNullOrEmpty(deviceId))
            Funplus.FunplusAdjust.Instance.trackEvent(deviceId);
    }

    private void EventSuccessCallback(AdjustEventSuccess eventSuccessData)
    {
    }

    private void EventFailureCallback(AdjustEventFailure eventFailureData)
    {
    }
}
