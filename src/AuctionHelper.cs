/*
 * Keeps a cache of auction lots from the server, one entry per auction type, and turns server
 * replies into AuctionItemInfo lists. ShowAuctionScene, LoadAuctionData and bid replies all end in
 * Decode. Decode copies the previous cache into a backup, replaces the entry for the type named in
 * the reply, and raises onAuctionItemDataUpdated so listeners redraw. UpdateData can then copy the
 * player's earlier bid prices from that backup onto the new lots. Records of finished auctions are
 * fetched separately and passed straight to a callback without being cached. Initialize and
 * Dispose must be called in pairs to add and remove the world-auction push handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

public class AuctionHelper
{
    /// <summary>
    /// The numeric values are sent to the server as the "type" field, and Decode casts the integer
    /// in a reply straight back to this enum.
    /// </summary>
    public enum AuctionType
    {
        PUBLIC_AUCTION = 0,
        NON_PUBLIC_AUCTION = 1,
        WORLD_AUCTION = 2
    }

    public enum AuctionHistoryType
    {
        OTHER_WIN = 0,
        AUCTION_OTHER_WIN_RETURN = 1,
        YOU_WIN = 2,
        AUCTION_HIGHER_PRICE_RETURN = 3,
        AUCTION_BLACK_MARKET_YOU_WIN = 4
    }

    /// <summary>
    /// Display category of a lot. INVALID is returned when there is no item info or no config
    /// entry, and ARTIFACT takes precedence over the item's own config type.
    /// </summary>
    public enum AuctionItemType
    {
        INVALID = 0,
        PROPS,
        EQUIPMENT,
        EQUIPMENT_SCROLL,
        ARTIFACT,
        DK_EQUIPMENT,
        DK_EQUIPMENT_SCROLL
    }

    private static AuctionHelper _instance = null;

    /// <summary>
    /// Created on first access; every caller shares this instance and its cache.
    /// </summary>
    public static AuctionHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AuctionHelper();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 
    /// Auction System Event Handling 
    ///
    /// </summary>
    public Action<bool> onAuctionItemDataUpdated;

    /// <summary>
    /// World Auction Flag
    /// -true--World Auction Scene is open
    /// -false-World Auction Scene isn't open
    /// </summary>
    private bool _isWorldAuctionOpen = false;

    /// <summary>
    /// Set from outside; while it is false, world-auction push messages are ignored.
    /// </summary>
    public bool IsWorldAuctionOpen
    {
        get { return _isWorldAuctionOpen; }
        set { _isWorldAuctionOpen = value; }
    }

    /// <summary>
    /// True only when the world auction type is cached and its list holds at least one lot; a type
    /// that was never loaded counts as empty.
    /// </summary>
    public bool HasWorldAuctionGoods
    {
        get
        {
            if (_auctionItemInfoDict.ContainsKey(AuctionType.WORLD_AUCTION))
                return _auctionItemInfoDict[AuctionType.WORLD_AUCTION].AuctionItemInfoList.Count > 0;

            return false;
        }
    }

    /// <summary>
    /// Dependency cache
    /// </summary>
    private Dictionary<AuctionType, AuctionData>        _auctionItemInfoDict            = new Dictionary<AuctionType, AuctionData>();
    /// <summary>
    /// Copy of the cache taken at the start of each Decode. UpdateData uses it to carry over the
    /// player's earlier bid prices; it is null until the first decode.
    /// </summary>
    private Dictionary<AuctionType, AuctionData>        _auctionItemInfoBackupDict      = null;
    public AuctionHelper() { }

    /// <summary>
    /// Entry function
    /// </summary>
    public void Initialize()
    {
        // Must be balanced by Dispose, otherwise the handler stays attached to the message port.
        MessageHub.inst.GetPortByAction("world_auction_exceeded").AddEvent(OnPushWorldAuctionExceeded);
    }

    /// <summary>
    /// Release dependency configuration, watch events and other operations
    /// </summary>
    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("world_auction_exceeded").RemoveEvent(OnPushWorldAuctionExceeded);
    }

    /// <summary>
    /// World auction record event
    /// </summary>
    /// <param name="orgData">Org data.</param>
    private void OnPushWorldAuctionExceeded(object orgData)
    {
        // Pushes are dropped while the world auction is closed, so no toast is shown for them.
        if(!IsWorldAuctionOpen)
        {
            return;
        }

        Hashtable data = orgData as Hashtable;
        if (data != null)
        {
            int itemId = 0;
            int itemCount = 0;

            // Missing keys leave the values at 0, and an item id with no config entry produces no
            // toast.
            DatabaseTools.UpdateData(data, "item_id", ref itemId);
            DatabaseTools.UpdateData(data, "count", ref itemCount);

            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
            if(info != null)
            {
                // The toast key is followed by placeholder pairs: "0" gets the item's localized
                // name and "1" gets the count.
                ToastManager.Instance.AddBasicToast("world_auction_exceeded", "0", info.LocName, "1", itemCount.ToString()).SetPriority(-1);
            }
        }
    }

    /// <summary>
    /// Returns 0 when the type has not been loaded.
    /// </summary>
    public long GetReturnGoldAmount(AuctionType auctionType)
    {
        if(_auctionItemInfoDict.ContainsKey(auctionType))
        {
            return _auctionItemInfoDict[auctionType].ReturnGoldAmount;
        }

        return 0L;
    }

    /// <summary>
    /// Fetches the day's finished auctions for the type and builds one record per Hashtable entry,
    /// skipping entries of any other kind. The results are not cached.
    /// </summary>
    public void ShowAuctionRecord(AuctionType auctionType, Action<bool, List<AuctionRecordItemInfo>> callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("type", (int)auctionType);

        MessageHub.inst.GetPortByAction("auction:getTodayAuction").SendRequest(postData, (bool ret, object orgData) =>
        {
            if (ret)
            {
                ArrayList data = orgData as ArrayList;
                List<AuctionRecordItemInfo> auctionList = new List<AuctionRecordItemInfo>();

                if (data != null)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        Hashtable info = data[i] as Hashtable;

                        if (info != null)
                        {
                            int itemId = 0;
                            int itemCount = 0;
                            int itemWinTime = 0;
                            int itemArtifactId = 0;
                            long itemWinPrice = 0;
                            string winerName = string.Empty;

                            DatabaseTools.UpdateData(info, "item_id", ref itemId);
                            DatabaseTools.UpdateData(info, "number", ref itemCount);
                            // mtime is the win time and is the sort key used below.
                            DatabaseTools.UpdateData(info, "mtime", ref itemWinTime);
                            DatabaseTools.UpdateData(info, "artifact", ref itemArtifactId);
                            DatabaseTools.UpdateData(info, "winner_price", ref itemWinPrice);
                            DatabaseTools.UpdateData(info, "name", ref winerName);

                            AuctionRecordItemInfo auctionItemInfo = new AuctionRecordItemInfo();
                            auctionItemInfo.itemId = itemId;
                            auctionItemInfo.itemCount = itemCount;
                            auctionItemInfo.itemWinTime = itemWinTime;
                            auctionItemInfo.itemArtifactId = itemArtifactId;
                            auctionItemInfo.itemWinPrice = itemWinPrice;
                            auctionItemInfo.winerName = winerName;

                            auctionList.Add(auctionItemInfo);
                        }
                    }
                }

                // The callback runs only on a successful reply and only when one was supplied; on
                // failure nothing is called back.
                if(callback != null)
                {
                    // Sorts newest first: win times 100, 300 and 200 come out as 300, 200, 100.
                    auctionList.Sort((a, b) => {return b.itemWinTime.CompareTo(a.itemWinTime);});
                    callback.Invoke(ret, auctionList);
                }
            }
        }, true);
    }

    public void ShowAuctionScene(AuctionType auctionType)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("type", (int)auctionType);

        MessageHub.inst.GetPortByAction("auction:getAuction").SendRequest(postData, (bool ret, object orgData) =>
        {
            if (ret)
            {
                // The whole cache, backup included, is emptied before decoding, so afterwards only
                // the type named in the reply is cached.
                ClearAuctionCache();
                Decode(orgData as Hashtable);

                // The dialog opens only after the cache is filled, so it can read the lots through
                // GetAuctionItemInfoList.
                UIManager.inst.OpenDlg("Auction/AuctionHallDlg",
                                       new AuctionHallDlg.Parameter()
                                       {
                                           auctionType = auctionType
                                       },
                                       true,
                                       true,
                                       true);
            }
        }, true);
    }

    /// <summary>
    /// load the data to dependency cache
    /// </summary>
    /// <param name="auctionType">Auction type.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="blockScreen">If set to <c>true</c> block screen.</param>
    public void LoadAuctionData(AuctionType auctionType, Action<bool, object> callback = null, bool blockScreen = false)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("type", (int)auctionType);

        // With a callback the request goes through SendRequest and uses blockScreen; without one
        // it goes through SendLoader, and blockScreen is not used.
        if (callback != null)
        {
            MessageHub.inst.GetPortByAction("auction:getAuction").SendRequest(postData, (bool ret, object orgData) =>
            {
                if (ret)
                {
                    // The cache is updated before the callback runs, so the callback sees the new
                    // lists. On failure the callback is not invoked.
                    UpdateData(auctionType, orgData as Hashtable);
                    callback.Invoke(ret, orgData);
                }
            }, blockScreen);
        }
        else
        {
            MessageHub.inst.GetPortByAction("auction:getAuction").SendLoader(postData, (ret, orgData) =>
            {
                if (ret)
                {
                    UpdateData(auctionType, orgData as Hashtable);
                }
            }, true);
        }

    }

    /// <summary>
    /// Gets the auction item info list by auction type.
    /// </summary>
    /// <returns>The auction item info list.</returns>
    /// <param name="auctionType">Auction type.</param>
    public List<AuctionItemInfo> GetAuctionItemInfoList(AuctionType auctionType)
    {
        // Returns null rather than an empty list when the type has not been loaded, so callers
        // must check for null.
        if (_auctionItemInfoDict.ContainsKey(auctionType))
        {
            return _auctionItemInfoDict[auctionType].AuctionItemInfoList;
        }

        return null;
    }

    public AuctionItemType GetAuctionItemType(AuctionItemInfo itemInfo)
    {
        if(itemInfo == null)
        {
            return AuctionItemType.INVALID;
        }

        // The artifact flag is checked before the item id, so an artifact lot is never classified
        // by its item config.
        if(itemInfo.IsArtifact)
        {
            return AuctionItemType.ARTIFACT;
        }

        return GetAuctionItemType(itemInfo.itemId);
    }

    /// <summary>
    /// Maps the item config type to a display category. Equipment, equipment scrolls and their dk_
    /// variants each get their own value, every other configured item is PROPS, and an id missing
    /// from config is INVALID.
    /// </summary>
    public AuctionItemType GetAuctionItemType(int itemId)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        if(itemInfo != null)
        {
            if(itemInfo.Type == ItemBag.ItemType.equipment)
            {
                return AuctionItemType.EQUIPMENT;
            }
            else if(itemInfo.Type == ItemBag.ItemType.equipment_scroll)
            {
                return AuctionItemType.EQUIPMENT_SCROLL;
            }
            else if (itemInfo.Type == ItemBag.ItemType.dk_equipment)
            {
                return AuctionItemType.DK_EQUIPMENT;
            }
            else if (itemInfo.Type == ItemBag.ItemType.dk_equipment_scroll)
            {
                return AuctionItemType.DK_EQUIPMENT_SCROLL;
            }
            else
            {
                return AuctionItemType.PROPS;
            }
        }
        return AuctionItemType.INVALID;
    }

    /// <summary>
    /// Does nothing when the type is not cached.
    /// </summary>
    public void ResetReturnGold2Zero(AuctionType auctionType)
    {
        if(_auctionItemInfoDict.ContainsKey(auctionType))
        {
            _auctionItemInfoDict[auctionType].ReturnGoldAmount = 0;
        }
    }

    /// <summary>
    /// Decodes the reply into the cache. When updateWithBackup is set, it then copies
    /// itemYourBidPrice from the earlier copy onto the matching new lots of auctionType. Lots with
    /// no match keep the bid price from the reply.
    /// </summary>
    public void UpdateData(AuctionType auctionType, Hashtable data, bool refresh = true, bool updateWithBackup = false)
    {
        Decode(data, refresh);

        List<AuctionItemInfo> auctionItemList = GetAuctionItemInfoList(auctionType);
        List<AuctionItemInfo> auctionItemInfoBackupList = null;
        if(_auctionItemInfoBackupDict != null && _auctionItemInfoBackupDict.ContainsKey(auctionType))
        {
            auctionItemInfoBackupList = _auctionItemInfoBackupDict[auctionType].AuctionItemInfoList;
        }

        if(updateWithBackup && auctionItemList != null)
        {
            auctionItemList.ForEach(x => 
            {
                if(auctionItemInfoBackupList != null)
                {
                    // A lot matches only when auction type, item id and lot index are all equal.
                    // For example, a new lot with type 1, item 500 and index 7 takes the bid price
                    // of the old lot with those same three values.
                    AuctionItemInfo itemInfo = auctionItemInfoBackupList.Find(y => y.auctionType == x.auctionType && y.itemId == x.itemId && y.itemIndex == x.itemIndex);
                    if(itemInfo != null)
                    {
                        x.itemYourBidPrice = itemInfo.itemYourBidPrice;
                    }
                }
            });
        }
    }

    /// <summary>
    /// decode
    /// </summary>
    private void Decode(Hashtable data, bool refresh = true)
    {
        if (data == null)
        {
            return;
        }

        // The copy is taken before the entry is replaced below, so it holds the state from before
        // this reply.
        _auctionItemInfoBackupDict = new Dictionary<AuctionType, AuctionData>(_auctionItemInfoDict);

        List<AuctionItemInfo>   auctionItemInfoList = new List<AuctionItemInfo>();
        long                    returnGoldAmount    = 0;
        int                     auctionType         = 0;
        ArrayList               auctionInfoList     = new ArrayList();

        // When refresh is false, return_gold is not read and the new entry stores 0, replacing any
        // earlier amount.
        if (refresh)
        {
            DatabaseTools.UpdateData(data, "return_gold", ref returnGoldAmount);
        }

        // A reply without "type" decodes as 0, which is PUBLIC_AUCTION.
        DatabaseTools.UpdateData(data, "type", ref auctionType);
        DatabaseTools.CheckAndParseOrgData(data["auction_item"], out auctionInfoList);
        if (auctionInfoList != null)
        {
            for (int i = 0; i < auctionInfoList.Count; i++)
            {
                Hashtable auctionItem = auctionInfoList[i] as Hashtable;

                if (auctionItem != null)
                {
                    int         auctionItemIndex        = 0,
                                auctionItemCount        = 0,
                                auctionItemId           = 0,
                                auctionItemRemainedTime = 0,
                                auctionServerType       = 0,
                                auctionIsSelf           = 0,
                                auctionArtifactId       = 0;
                    long        auctionItemCurrentPrice = 0,
                                auctionItemMinAddPrice  = 0,
                                auctionItemFeePrice     = 0,
                                auctionItemYourBidPrice = 0;
                    long        topBidUser              = 0;

                    DatabaseTools.UpdateData(auctionItem, "id", ref auctionItemIndex);
                    DatabaseTools.UpdateData(auctionItem, "number", ref auctionItemCount);
                    DatabaseTools.UpdateData(auctionItem, "item_id", ref auctionItemId);
                    // end_time is stored in itemRemainedTime unchanged; the renderer subtracts the
                    // server timestamp from it to get the time left.
                    DatabaseTools.UpdateData(auctionItem, "end_time", ref auctionItemRemainedTime);
                    DatabaseTools.UpdateData(auctionItem, "server_type", ref auctionServerType);
                    DatabaseTools.UpdateData(auctionItem, "artifact", ref auctionArtifactId);
                    DatabaseTools.UpdateData(auctionItem, "price", ref auctionItemCurrentPrice);
                    DatabaseTools.UpdateData(auctionItem, "min_add_price", ref auctionItemMinAddPrice);
                    DatabaseTools.UpdateData(auctionItem, "is_self", ref auctionIsSelf);
                    DatabaseTools.UpdateData(auctionItem, "top_uid", ref topBidUser);

                    DatabaseTools.UpdateData(auctionItem, "fee", ref auctionItemFeePrice);
                    DatabaseTools.UpdateData(auctionItem, "bid", ref auctionItemYourBidPrice);

                    AuctionItemInfo itemInfo = new AuctionItemInfo();
                    itemInfo.itemIndex = auctionItemIndex;
                    itemInfo.itemCurrentPrice = auctionItemCurrentPrice;
                    itemInfo.itemId = auctionItemId;
                    itemInfo.itemCount = auctionItemCount;
                    itemInfo.itemMinAddAmount = auctionItemMinAddPrice;
                    itemInfo.itemRemainedTime = auctionItemRemainedTime;
                    itemInfo.itemServerType = auctionServerType;
                    itemInfo.itemArtifactId = auctionArtifactId;
                    itemInfo.itemFeePrice = auctionItemFeePrice;
                    itemInfo.itemYourBidPrice = auctionItemYourBidPrice;
                    // Marks the lot as led by this player when the top bidder's uid equals the
                    // local uid.
                    itemInfo.isYourBiddingPrice = (topBidUser == PlayerData.inst.uid);
                    itemInfo.auctionType = (AuctionType)auctionType;

                    auctionItemInfoList.Add(itemInfo);
                }
            }
        }

        AuctionType type = (AuctionType)auctionType;
        AuctionData aData = new AuctionData(type, returnGoldAmount, auctionItemInfoList);
        // The entry for the type is replaced as a whole, so any lot missing from the reply
        // disappears from the cache.
        if (_auctionItemInfoDict.ContainsKey(type))
        {
            _auctionItemInfoDict[type] = aData;
        }
        else
        {
            _auctionItemInfoDict.Add(type, aData);
        }

        // Listeners receive the refresh flag; renderers ignore updates where it is false.
        if(onAuctionItemDataUpdated != null)
        {
            onAuctionItemDataUpdated(refresh);
        }
    }

    /// <summary>
    /// Empties both the cache and its backup copy; it is called from ShowAuctionScene before
    /// decoding.
    /// </summary>
    private void ClearAuctionCache()
    {
        if(_auctionItemInfoDict != null)
        {
            _auctionItemInfoDict.Clear();
        }

        if(_auctionItemInfoBackupDict != null)
        {
            _auctionItemInfoBackupDict.Clear();
        }
    }
}
