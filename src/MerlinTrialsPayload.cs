/*
 * Lazily created singleton that ties the trials to the server. It supplies the trial coin's
 * display text and icon, and defines the rank and war-log records built from server hashtables.
 * Initialize subscribes to the purchase push and asks the helper for the trial status; Dispose
 * removes the same handler, so the two calls are meant to come in pairs. When a pushed package id
 * matches a trials shop entry, the handler shows the account bind prompt and a purchase success
 * popup. The remaining methods each send one request on a named MessageHub action and hand the
 * result to the caller's callback.
 */
using System;
using System.Collections;
using UI;
using DB;

public class MerlinTrialsPayload
{
    #region Singleton
    private static MerlinTrialsPayload _instance;

    /// <summary>
    /// Created on first access and reused afterwards; there is no reset.
    /// </summary>
    public static MerlinTrialsPayload Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MerlinTrialsPayload();
            }

            return _instance;
        }
    }
    #endregion

    public string MerlinCoinName
    {
        get
        {
            return Utils.XLAT("merlin_coin_name");
        }
    }

    public string MerlinCoinDescription
    {
        get
        {
            return Utils.XLAT("merlin_coin_description");
        }
    }

    public string MerlinCoinImagePath
    {
        get
        {
            // Fixed texture path that reward slots and the collect effect use for the coin icon.
            return "Texture/ItemIcons/item_melin_coin";
        }
    }

    /// <summary>
    /// One leaderboard row as sent by the server; the rank dialog also reads the "me" entry of the
    /// response into this type.
    /// </summary>
    public class RankData
    {
        public long uid;
        public long worldId;
        public string name;
        public string portrait;
        public string icon;
        public long number;
        public long lostedNumber;
        public int rank;
        public string allianceTag;
        public string allianceName;
        public string allianceSymbolCode;

        /// <summary>
        /// Server keys differ from field names: "died" fills lostedNumber, "world_id" fills
        /// worldId, "symbol_code" and "tag" fill the alliance fields. A null table leaves every
        /// field at its default.
        /// </summary>
        public RankData(Hashtable data)
        {
            if (null != data)
            {
                DatabaseTools.UpdateData(data, "uid", ref uid);
                DatabaseTools.UpdateData(data, "world_id", ref worldId);
                DatabaseTools.UpdateData(data, "name", ref name);
                DatabaseTools.UpdateData(data, "portrait", ref portrait);
                DatabaseTools.UpdateData(data, "icon", ref icon);
                DatabaseTools.UpdateData(data, "number", ref number);
                DatabaseTools.UpdateData(data, "died", ref lostedNumber);
                DatabaseTools.UpdateData(data, "rank", ref rank);
                DatabaseTools.UpdateData(data, "symbol_code", ref allianceSymbolCode);
                DatabaseTools.UpdateData(data, "tag", ref allianceTag);
                DatabaseTools.UpdateData(data, "alliance_name", ref allianceName);
            }
        }

        /// <summary>
        /// Builds a placeholder row from a rank alone, e.g. rank 5 gets the name "PlayerName#5" and
        /// no other data.
        /// </summary>
        public RankData(int rank)
        {
            this.rank = rank;
            this.name = string.Format("PlayerName#{0}", rank);
        }
    }

    public class HistoryData
    {
        public long logId;
        public int time;
        public int mainId;
        public bool winOrLost;

        /// <summary>
        /// The server field "now" is stored as the log time.
        /// </summary>
        public HistoryData(Hashtable data)
        {
            if (data != null)
            {
                DatabaseTools.UpdateData(data, "logId", ref logId);
                DatabaseTools.UpdateData(data, "now", ref time);
                DatabaseTools.UpdateData(data, "mainId", ref mainId);
                DatabaseTools.UpdateData(data, "winOrLost", ref winOrLost);
            }
        }

        /// <summary>
        /// Placeholder log whose result comes from the id's parity: id 4 gives a win (true) and id
        /// 7 a loss.
        /// </summary>
        public HistoryData(int logId)
        {
            this.logId = logId;
            this.winOrLost = (logId % 2 == 0);
        }

        public bool WinOrLost { get { return winOrLost; } }
    }

    public void Initialize()
    {
        // Registers the purchase push handler that Dispose removes again; the status request
        // passes no callback.
        MessageHub.inst.GetPortByAction("merlin_pay_success").AddEvent(BuyPackageSuccessPush);
        MerlinTrialsHelper.inst.RequestMerlinStatus(null);
    }

    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("merlin_pay_success").RemoveEvent(BuyPackageSuccessPush);
    }

    private void BuyPackageSuccessPush(object data)
    {
        // Pushes without a "package_id" key are ignored; an id that fails to parse stays 0 and
        // then goes through the config lookup like any other id.
        Hashtable ht = data as Hashtable;
        if (ht != null && ht.ContainsKey("package_id"))
        {
            int shopId = 0;
            int.TryParse(ht["package_id"].ToString(), out shopId);
            MerlinTrialsShopSpecificInfo specificInfo = ConfigManager.inst.DB_MerlinTrialsShopSpecific.Get(shopId);
            // Only package ids that exist in the trials shop config react, so purchases of other
            // packages pass through silently.
            if (specificInfo != null)
            {
                AccountManager.Instance.ShowBindPop();
                UIManager.inst.OpenPopup("MerlinTrials/MerlinBuySuccessPopup",
                    new MerlinBuySuccessPopup.Parameter()
                    {
                        shopInfo = specificInfo
                    });
            }
        }
    }

    void GetLeaderBoard(int type, int groupId = 0, System.Action<bool, object> callback = null)
    {
        Hashtable res = new Hashtable();
        // Type 0 sends the group id as text, e.g. group 3 becomes "3"; any other type sends
        // "total".
        res.Add("groupId", type == 0 ? groupId.ToString() : "total");// 0: single group, 1: total
        MessageHub.inst.GetPortByAction("Merlin:getLeaderBoard").SendRequest(res, callback, true);
    }

    public void ExchangeMerlinReward(MerlinTrialsShopInfo shopInfo, int amount, System.Action<bool, object> callback = null)
    {
        Hashtable res = new Hashtable();
        // The server receives the shop row's internalId, not the object, together with the
        // requested amount.
        res.Add("shopId", shopInfo.internalId);
        res.Add("amount", amount);
        MessageHub.inst.GetPortByAction("Merlin:buy").SendRequest(res, callback, true);
    }

    public void GetWarLogs(System.Action<bool, object> callback = null)
    {
        Hashtable res = new Hashtable();
        // Logs are requested for the current player's uid.
        res.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("Merlin:getLogs").SendRequest(res, callback, true);
    }

    public void GetWarLog(long logId, System.Action<bool, object> callback = null)
    {
        Hashtable res = new Hashtable();
        res.Add("uid", PlayerData.inst.uid);
        res.Add("logId", logId);
        MessageHub.inst.GetPortByAction("Merlin:getOneLog").SendRequest(res, callback, true);
    }
}
