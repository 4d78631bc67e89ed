/*
 * Lazily created singleton that caches super-login activity states keyed by activity id.
 * RequestServerData and ReceiveDailyReward call the server, and on success Decode replaces the
 * whole cache. CanActivityShow checks a cached entry against server time, and CurrentDay derives a
 * day count from config. Initialize starts a silent fetch and Dispose empties the cache.
 */
using System.Collections;
using System.Collections.Generic;

public class SuperLoginPayload
{
    /// <summary>
    /// EXPIRED is pinned to -1, so CAN_GET starts at 0 and the rest follow.
    /// </summary>
    public enum DailyRewardState
    {
        EXPIRED = -1, // 已过期
        CAN_GET, // 可领取
        HAS_GOT, // 已领取
        CANT_GET, // 不能领取
        INVALID, // 无效
    }
    #region Internal


    static SuperLoginPayload instance;
    /// <summary>
    /// Keyed by activity id and rebuilt from scratch by every successful Decode.
    /// </summary>
    Dictionary<string, SuperLoginBaseData> _superLoginDataDict = new Dictionary<string, SuperLoginBaseData>();

    #endregion

    public static SuperLoginPayload Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SuperLoginPayload();
            }

            return instance;
        }
    }

    public Dictionary<string, SuperLoginBaseData> SuperLoginDataDict { get { return _superLoginDataDict; } }

    /// <summary>
    /// With a callback, SendRequest honours blockScreen, and the callback runs on both success and
    /// failure, after any decode. Without a callback, SendLoader is used with both flags false and
    /// blockScreen is not read.
    /// </summary>
    public void RequestServerData(System.Action<bool, object> callback = null, bool blockScreen = true)
    {
        if (callback != null)
        {
            MessageHub.inst.GetPortByAction("Activity:getSuperLoginState").SendRequest(null, (ret, data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }

                if (callback != null)
                {
                    callback(ret, data);
                }
            }, blockScreen);
        }
        else
        {
            MessageHub.inst.GetPortByAction("Activity:getSuperLoginState").SendLoader(null, (ret, data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }
            },
            false,
            false);
        }
    }

    /// <summary>
    /// Posts day and activity_id. The reply replaces the cached states, and the callback runs only
    /// on success.
    /// </summary>
    public void ReceiveDailyReward(int whichDay, string activityId, System.Action<bool, object> callback = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("day", whichDay);
        postData.Add("activity_id", activityId);
        MessageHub.inst.GetPortByAction("Activity:receiveSuperLoginReward").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as Hashtable);

                if (callback != null)
                {
                    callback(ret, data);
                }
            }
        },
        true);
    }

    /// <summary>
    /// True only for a cached non-null entry with StartTime &lt;= server time &lt; EndTime, so a
    /// time equal to EndTime already counts as hidden.
    /// </summary>
    public bool CanActivityShow(string activityId)
    {
        if (Instance.SuperLoginDataDict.ContainsKey(activityId))
        {
            SuperLoginBaseData superLoginBaseData = Instance.SuperLoginDataDict[activityId];

            if (superLoginBaseData != null)
            {
                return NetServerTime.inst.ServerTimestamp >= superLoginBaseData.StartTime && NetServerTime.inst.ServerTimestamp < superLoginBaseData.EndTime;
            }
        }

        return false;
    }

    /// <summary>
    /// Always measured from the start date of the 1-year celebration config, whatever activity is
    /// asked about. Days round up: 1.5 days elapsed gives 2, the exact start gives 0, and missing
    /// config gives 0.
    /// </summary>
    public int CurrentDay
    {
        get
        {
            SuperLoginGroupInfo info = ConfigManager.inst.DB_SuperLoginGroup.Get("super_log_in_1_year_celebration");

            if (info != null)
            {
                string anniversaryStartTimeStr = string.Format("{0}-{1}-{2}" , info.startYear , info.startMonth , info.startDate);

                int startTime = (int)Utils.DateTime2ServerTime(anniversaryStartTimeStr , "-");

                return UnityEngine.Mathf.CeilToInt((NetServerTime.inst.ServerTimestamp - startTime) / 86400f);
            }

            return 0;
        }
    }


    public void Initialize()
    {
        RequestServerData();
    }

    public void Dispose()
    {
        _superLoginDataDict.Clear();
    }

    /// <summary>
    /// Clears the cache first, so null or non-Hashtable data leaves it empty. Only the two known
    /// keys build entries, the Christmas one as its own subclass. Other keys are skipped, and a
    /// duplicate key keeps the first entry.
    /// </summary>
    private void Decode(Hashtable data)
    {
        _superLoginDataDict.Clear();

        if (data != null)
        {
            IDictionaryEnumerator enumerator = data.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Key.ToString();
                SuperLoginBaseData superLoginBaseData = null;

                switch (key)
                {
                    case "super_log_in_christmas":
                        superLoginBaseData = new SuperLoginChristmasEveData();
                        break;
                    case "super_log_in_1_year_celebration":
                        superLoginBaseData = new SuperLoginBaseData();
                        break;
                }

                if (superLoginBaseData != null)
                {
                    superLoginBaseData.Decode(enumerator.Value as Hashtable);
                    if (!_superLoginDataDict.ContainsKey(key))
                    {
                        _superLoginDataDict.Add(key, superLoginBaseData);
                    }
                }
            }
        }
    }
}
