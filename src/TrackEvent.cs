/*
 * Sends analytics events, either straight to the Facebook SDK or through Trace. Trace wraps the
 * event, queues it until FunplusSdk reports it is installed, and then flushes the queue in order
 * before sending the new event. Send records each event name under the player's uid key after
 * sending and skips names already recorded, so each such event goes out once per player. Adjust
 * events are mapped from event names to per-platform tokens held in two tables. The instance is
 * created on first access through Instance.
 */
using System.Collections.Generic;
using Funplus;

public class TrackEvent
{
    /// <summary>
    /// Bit flags. Send tests each bit, so (Type)5 sends to both Facebook and Adjust.
    /// </summary>
    public enum Type
    {
        None = 0x00,
        Facebook = 0x01,
        Adjust = 0x04,
    }

    public const int TRACK_LEVEL = 15;
    public const int TRACK_LEVEL_10 = 10;
    public const int TRACK_LEVEL_4 = 4;
    public const int TRACK_LEVEL_5 = 5;
    public const int TRACK_LOGIN_DAY_2 = 1;
    public const int TRACK_LOGIN_DAY_7 = 7;

    /// <summary>
    /// Both tables hold the same eight event names.
    /// </summary>
    private Dictionary<string, string> _adjustEventsAndroid = new Dictionary<string, string>();
    private Dictionary<string, string> _adjustEventsIOS = new Dictionary<string, string>();

    public TrackEvent()
    {
        _adjustEventsAndroid.Add("completed_tutorial", "ANDROID_TUTORIAL_TOKEN");
        _adjustEventsAndroid.Add("purchase", "ANDROID_PURCHASE_TOKEN");
        _adjustEventsAndroid.Add("paying_user", "ANDROID_PAYING_USER_TOKEN");
        _adjustEventsAndroid.Add("stronghold_level_10", "ANDROID_LEVEL_10_TOKEN");
        _adjustEventsAndroid.Add("day_2_login", "ANDROID_DAY_2_TOKEN");
        _adjustEventsAndroid.Add("day_7_login", "ANDROID_DAY_7_TOKEN");
        _adjustEventsAndroid.Add("stronghold_level_4", "ANDROID_LEVEL_4_TOKEN");
        _adjustEventsAndroid.Add("stronghold_level_5", "ANDROID_LEVEL_5_TOKEN");

        _adjustEventsIOS.Add("completed_tutorial", "IOS_TUTORIAL_TOKEN");
        _adjustEventsIOS.Add("purchase", "IOS_PURCHASE_TOKEN");
        _adjustEventsIOS.Add("paying_user", "IOS_PAYING_USER_TOKEN");
        _adjustEventsIOS.Add("stronghold_level_10", "IOS_LEVEL_10_TOKEN");
        _adjustEventsIOS.Add("day_2_login", "IOS_DAY_2_TOKEN");
        _adjustEventsIOS.Add("day_7_login", "IOS_DAY_7_TOKEN");
        _adjustEventsIOS.Add("stronghold_level_4", "IOS_LEVEL_4_TOKEN");
        _adjustEventsIOS.Add("stronghold_level_5", "IOS_LEVEL_5_TOKEN");
    }

    private static TrackEvent _instance = null;
    /// <summary>
    /// Created lazily on first access.
    /// </summary>
    public static TrackEvent Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TrackEvent();
            }
            return _instance;
        }
    }

    #region Facebook event

    public struct FacebookEventNames
    {
        public const string STRONGHOLD_LEVEL = "Stronghold Level";
        public const string COMPLETED_TUTORIAL = "Completed Tutorial";
        public const string JOIN_ALLIANCE = "Join Group";
        public const string PURCHASE = "purchase";
    }

    public struct Name
    {
        public const string JOIN_ALLIANCE = "join_alliance";
        public const string STRONGHOLD_LEVEL = "stronghold_level_15";
        public const string COMPLETED_TUTORIAL = "completed_tutorial";
        public const string PURCHASE = "purchase";
        public const string PAYING_USER = "paying_user";
        public const string STRONGHOLD_LEVEL_10 = "stronghold_level_10";
        public const string STRONGHOLD_LEVEL_5 = "stronghold_level_5";
        public const string STRONGHOLD_LEVEL_4 = "stronghold_level_4";
        public const string LOGIN_2_DAY = "day_2_login";
        public const string LOGIN_7_DAY = "day_7_login";
    }

    public void TraceEventToFB(string eventName, params string[] param)
    {
        // Nothing is sent when CustomDefine.IsTorlaZoPackage() is true or in the editor.
        if (CustomDefine.IsTorlaZoPackage())
            return;

        if (UnityEngine.Application.isEditor)
            return;

        Dictionary<string, object> parm = null;
        if (param != null && param.Length > 0)
        {
            parm = new Dictionary<string, object>();
            // The params are key/value pairs. An odd count throws on the last key, and a repeated
            // key throws from Add.
            for (int i = 0; i < param.Length; i += 2)
            {
                parm.Add(param[i], param[i + 1]);
            }
        }

        Facebook.Unity.FB.LogAppEvent(eventName, parameters: parm);
    }

    public void TracePurchaseToFB(float price, string curreny, Dictionary<string, object> param = null)
    {
        if (CustomDefine.IsTorlaZoPackage())
            return;
        if (UnityEngine.Application.isEditor)
            return;
        // Purchases reach Facebook only on Android.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            Facebook.Unity.FB.LogPurchase(price, curreny, param);
    }
    #endregion

    #region FunSdk event
    public void Trace(string eventName, Type type = Type.Facebook, params string[] datas)
    {
        // Special channels, Type.None and the editor send nothing.
        if (CustomDefine.IsSpecialChannel())
            return;
        
        if (type == Type.None)
            return;
        if (UnityEngine.Application.isEditor)
            return;

        Dictionary<string, string> parm = new Dictionary<string, string>();
        // Same pair rule as TraceEventToFB: an odd count or a repeated key throws.
        for (int i = 0; i < datas.Length; i += 2)
            parm.Add(datas[i], datas[i + 1]);

        EventTrackData eventTrackData = new EventTrackData();

        eventTrackData.type = type;
        eventTrackData.eventName = eventName;
        eventTrackData.param = parm;

 
        // Queued events go out before the new one, so the original order is kept.
        if (FunplusSdk.Instance.IsSdkInstalled())
        {
            while (caches.Count > 0)
            {
                Send(caches.Dequeue());
            }
            Send(eventTrackData);
        }
        else
        {
            // Cached events wait in memory until a later Trace call finds the SDK installed.
            caches.Enqueue(eventTrackData);
        }
    }
    #endregion

    private class EventTrackData
    {
        public string eventName;
        public Type type;
        public Dictionary<string, string> param;

        public string GetContent()
        {
            return eventName;
        }
    }

    Queue<EventTrackData> caches = new Queue<EventTrackData>();

    private bool HadSend(string type)
    {
        // True once SetIntByUid has stored this event name for the current uid.
        return PlayerPrefsEx.HasUidKey(type);
    }

    private void Send(EventTrackData data)
    {
        if (HadSend(data.eventName))
            return;

        if ((data.type & Type.Facebook) > 0)
        {
            FunplusFacebook.Instance.LogEvent(data.GetContent());
        }

        if ((data.type & Type.Adjust) > 0)
        {
            string adjustId = string.Empty;
            // The key check uses the iOS table for both platforms.
            if (_adjustEventsIOS.ContainsKey(data.eventName))
            {
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                {
                    adjustId = _adjustEventsAndroid[data.eventName];
                }
                else
                {
                    adjustId = _adjustEventsIOS[data.eventName];
                }
            }
            AdjustProxy.Instance.TraceEvent(adjustId);
        }

        // Marks the name as sent, so later Send calls for it return early.
        PlayerPrefsEx.SetIntByUid(data.eventName, 1);
    }
}
