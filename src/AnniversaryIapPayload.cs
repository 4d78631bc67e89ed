/*
 * Holds the client-side state and server calls for the anniversary purchase event in a singleton
 * created on first access. Config-backed properties read game config keys on every access and fall
 * back to 0 or an empty string when a key or item is missing, while AnniversaryIapData holds what
 * the server last sent. Every successful response and every pushed message goes through Decode,
 * which updates that data and then raises OnAnnvIapDataUpdated so open screens can refresh.
 * Initialize must be called to receive pushes; Dispose stops them and discards the data.
 */
using System;
using System.Collections;
using DB;
using UI;

public class AnniversaryIapPayload
{
    private static AnniversaryIapPayload _instance;

    private AnniversaryIapData _annvIapData;
    /// <summary>
    /// Raised with true after every message on the anniversary_package port, whether or not the
    /// message reported a purchase.
    /// </summary>
    public Action<bool> OnAnnvIapBuySuccess;
    public Action OnAnnvIapDataUpdated;

    private bool _isOpen;

    public AnniversaryIapPayload()
    {
    }

    public static AnniversaryIapPayload Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnniversaryIapPayload();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Created empty on first read and again after Dispose, so callers never receive null.
    /// </summary>
    public AnniversaryIapData AnnvIapData
    {
        get
        {
            if (_annvIapData == null)
            {
                _annvIapData = new AnniversaryIapData();
            }
            return _annvIapData;
        }
    }

    public bool IsOpen
    {
        get
        {
            return _isOpen;
        }
        set
        {
            _isOpen = value;
        }
    }

    public int TopupGoldNumber
    {
        get
        {
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("anniversary_get_item_gold");
            if (gameConfig != null)
            {
                return gameConfig.ValueInt;
            }
            return 0;
        }
    }

    public int TopupGoldReturnNumber
    {
        get
        {
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("anniversary_get_item_number");
            if (gameConfig != null)
            {
                return gameConfig.ValueInt;
            }
            return 0;
        }
    }

    /// <summary>
    /// Two lookups on every access: the config string names an item, and that item's internalId is
    /// returned; 0 if either the config key or the item is missing.
    /// </summary>
    public int NeedPropsId
    {
        get
        {
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("anniversary_get_item");
            if (gameConfig != null)
            {
                var item = ConfigManager.inst.DB_Items.GetItem(gameConfig.ValueString);
                if (item != null)
                {
                    return item.internalId;
                }
            }
            return 0;
        }
    }

    public string PropsImagePath
    {
        get
        {
            var info = ConfigManager.inst.DB_Items.GetItem(NeedPropsId);
            if (info != null)
            {
                return info.ImagePath;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Quantity of the token item the player holds, read from the player's item DB; 0 when the
    /// player has none.
    /// </summary>
    public int PropsAmount
    {
        get
        {
            var item = DBManager.inst.DB_Item.Get(NeedPropsId);
            if (item != null)
            {
                return item.quantity;
            }
            return 0;
        }
    }

    public long StartTime
    {
        get
        {
            return GetTimeStamp("anniversary_iap_show_time");
        }
    }

    public long TournamentStartTime
    {
        get
        {
            return GetTimeStamp("anniversary_champion_start_time");
        }
    }

    /// <summary>
    /// A positive end time from AnniversaryManager takes precedence; 0 or below falls back to the
    /// configured champion end time.
    /// </summary>
    public long EndTime
    {
        get
        {
            if (AnniversaryManager.Instance.EndTime > 0)
            {
                return AnniversaryManager.Instance.EndTime;
            }
            else
            {
                return GetTimeStamp("anniversary_champion_end_time");
            }
        }
    }

    public long TournamentShowTime
    {
        get
        {
            var showTime = GetTimeStamp("anniversary_champion_show_time");
            // Returns the earlier of the two: show 1000 and start 900 gives 900, so the result is
            // never later than TournamentStartTime.
            return showTime > TournamentStartTime ? TournamentStartTime : showTime;
        }
    }

    public string FormatTimeStamp(string start, string end, long replaceEndTime = 0)
    {
        var iapStartData = ConfigManager.inst.DB_GameConfig.GetData(start);
        var iapEndData = ConfigManager.inst.DB_GameConfig.GetData(end);
        if (iapStartData != null && iapEndData != null)
        {
            var startStamp = Utils.DateTime2ServerTime(iapStartData.ValueString);
            // A positive replaceEndTime replaces only the configured end; the start always comes
            // from config.
            var endStamp = replaceEndTime > 0 ? replaceEndTime : Utils.DateTime2ServerTime(iapEndData.ValueString);
            // Dates are formatted with dots and then stripped of the year, so the result has the
            // form "MM.DD-MM.DD"; either config key missing gives an empty string.
            var startTime = RemoveTimeYY(Utils.FormatTimeYYYYMMDD(startStamp, "."));
            var endTime = RemoveTimeYY(Utils.FormatTimeYYYYMMDD(endStamp, "."));
            return string.Format("{0}-{1}", startTime, endTime);
        }
        return string.Empty;
    }

    public string RemoveTimeYY(string yymmdd)
    {
        var array = yymmdd.Split(new char[] { '.' });
        // Anything other than exactly three dot-separated parts yields an empty string instead of
        // partial text.
        if (array != null && array.Length == 3)
        {
            return string.Format("{0}.{1}", array[1], array[2]);
        }
        return string.Empty;
    }

    public long GetTimeStamp(string configTime)
    {
        // A missing key gives 0, which is what StartTime and the other time properties then
        // return.
        var showTimeData = ConfigManager.inst.DB_GameConfig.GetData(configTime);
        if (showTimeData != null)
        {
            var time = Utils.DateTime2ServerTime(showTimeData.ValueString);
            return time;
        }
        return 0;
    }

    public bool ShouldShowAnnvIap
    {
        get
        {
            // Half-open window: true from StartTime up to, but not including, EndTime.
            return NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.StartTime &&
                NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime;
        }
    }

    public int GetIapPackageRemained(int annvIapPackageId)
    {
        // Server counts take precedence; a package absent from PackageDict gets its config BuyMax
        // as the full allowance, and an unknown id gives 0.
        if (AnnvIapData.PackageDict.ContainsKey(annvIapPackageId))
        {
            return AnnvIapData.PackageDict[annvIapPackageId];
        }
        else
        {
            var data = ConfigManager.inst.DB_AnniversaryIapMain.Get(annvIapPackageId);
            if (data != null)
            {
                return data.BuyMax;
            }
        }
        return 0;
    }

    public void Initialize()
    {
        // Each Initialize should be paired with one Dispose, which removes the same handler from
        // the same port.
        MessageHub.inst.GetPortByAction("anniversary_package").AddEvent(AnnvPackageDataPush);
    }

    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("anniversary_package").RemoveEvent(AnnvPackageDataPush);
        _annvIapData = null;
    }

    private void AnnvPackageDataPush(object data)
    {
        var ht = data as Hashtable;
        if (ht != null && ht.ContainsKey("buy_iap_id"))
        {
            int iap_id = 0;
            // A value that does not parse leaves iap_id at 0, and the config lookup then decides
            // whether any popup opens.
            int.TryParse(ht["buy_iap_id"].ToString(), out iap_id);

            var iapMainInfo = ConfigManager.inst.DB_AnniversaryIapMain.Get(iap_id);
            if (iapMainInfo != null)
            {
                // The bind prompt and the success popup appear only when the id matches an
                // anniversary config entry.
                AccountManager.Instance.ShowBindPop();
                UIManager.inst.OpenPopup("IAPBuySuccessPopup", new IAPBuySuccessPopup.Parameter { annvIapMainInfo = iapMainInfo });
            }
        }

        // Decode runs for every push, including ones without buy_iap_id.
        Decode(ht);
        if (OnAnnvIapBuySuccess != null)
        {
            OnAnnvIapBuySuccess(true);
        }
    }

    public void RequestServerData(Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        // With a null callback the request goes through SendLoader and no result is reported;
        // otherwise SendRequest is used and the callback is called on both success and failure.
        if (callback == null)
        {
            MessageHub.inst.GetPortByAction("anniversary:getPackageInfo").SendLoader(postData, (ret, data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }
            }, true, false);
        }
        else
        {
            MessageHub.inst.GetPortByAction("anniversary:getPackageInfo").SendRequest(postData, (ret, data) =>
            {
                if (ret)
                {
                    // Decode runs before the callback so the callback already reads refreshed
                    // AnnvIapData.
                    Decode(data as Hashtable);
                }
                callback(ret, data);
            }, true);
        }
    }

    public void AnnvExchangePackage(int iapId, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        // pid carries the package internalId to exchange.
        postData.Add("pid", iapId);
        MessageHub.inst.GetPortByAction("anniversary:exchangePackage").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as Hashtable);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        }, true);
    }

    public void AnnvClaimProps(Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("anniversary:claim").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as Hashtable);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        }, true);
    }

    /// <summary>
    /// All responses and pushes pass through here, so OnAnnvIapDataUpdated always fires after the
    /// data has changed; the main dialog refreshes its header from it.
    /// </summary>
    private void Decode(Hashtable data)
    {
        AnnvIapData.Decode(data);
        if (OnAnnvIapDataUpdated != null)
        {
            OnAnnvIapDataUpdated();
        }
    }
}
