/*
 * Lazily created singleton that holds the player's trading-hall listings and exchanges them with
 * the server. Each request builds a Hashtable, usually with the player uid and exchange fields,
 * and sends it through MessageHub on an "exchange:*" action. On success the returned ArrayList
 * goes to Decode, which updates the SELL or BUY side of TradingHallData and then raises
 * OnSellDataUpdated or OnBuyDataUpdated. Initialize loads sell data, hooks the tick that announces
 * expiring listings and subscribes to "exchange_sell" pushes. Dispose detaches both and drops the
 * data, which TradingData recreates empty on its next read. Config-backed properties supply shelf
 * limits, tax rate, refresh cooldown and unlock conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

public class TradingHallPayload
{
    #region Singleton
    /// <summary>
    /// Created on the first read of Instance and never replaced. Dispose clears the data but keeps
    /// this object.
    /// </summary>
    private static TradingHallPayload _instance;
    public static TradingHallPayload Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TradingHallPayload();
            }
            return _instance;
        }
    }
    #endregion

    #region Member Paramters
    private TradingHallData _tradingData = new TradingHallData();
    /// <summary>
    /// Maps server errno strings to localization keys for CheckErrorMessage. A code not listed here
    /// produces no toast.
    /// </summary>
    private Dictionary<string, string> _errorMessage = new Dictionary<string, string> { {"3000011", "toast_exchange_hall_item_sold_out"},
                                                                                        {"3000021", "toast_exchange_hall_purchase_fail_insufficient_gold"},
                                                                                        {"3000031", "toast_exchange_hall_purchase_fail_insufficient_items"},
                                                                                        {"3000041", "toast_exchange_hall_list_fail_insufficient_items"},
                                                                                        {"3000061", "exception_3000061"}};
    #endregion

    #region Event

    /// <summary>
    /// Raised by Decode after the SELL side changes, whether from a request reply or a server push.
    /// The sell view rebuilds its rows from TradingData when this fires.
    /// </summary>
    public Action OnSellDataUpdated;
    public Action OnBuyDataUpdated;

    #endregion


    public TradingHallData TradingData
    {
        get
        {
            // Recreated here after Dispose set the field to null, so callers never get null. Data
            // decoded before Dispose is gone.
            if (_tradingData == null)
            {
                _tradingData = new TradingHallData();
            }
            return _tradingData;
        }
    }

    public Dictionary<string ,string> ErrorMessage
    {
        get
        {
            return _errorMessage;
        }
    }

    public void Initialize()
    {
        RequestServerData();
        // Removing before adding leaves exactly one tick subscription even if Initialize runs more
        // than once.
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;
        MessageHub.inst.GetPortByAction("exchange_sell").AddEvent(ExchangeSellDataPush);
    }

    public void Dispose()
    {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        MessageHub.inst.GetPortByAction("exchange_sell").RemoveEvent(ExchangeSellDataPush);
        _tradingData = null;
    }

    public int HowManyDays(int seconds)
    {
        if (seconds > 0)
        {
            // Partial days round up: 90000 seconds is about 1.04 days and gives 2. Zero or
            // negative input gives 0.
            return UnityEngine.Mathf.CeilToInt(seconds * 1.0f / (24 * 60 * 60));
        }
        return 0;
    }

    public void GetCatalogId(TradingHallCatalog catalog,
        ref int catalog1Id,
        ref int catalog2Id,
        ref int catalog3Id)
    {
        // The method fills ids from the catalog's own level up through its parents, and leaves the
        // ids of deeper levels as the caller set them. For example, a level-2 catalog with id 12
        // under parent 3 sets catalog1Id to 3 and catalog2Id to 12 and leaves catalog3Id
        // unchanged. A null catalog, or any level outside 1 to 3, changes nothing.
        if (catalog == null)
        {
            return;
        }

        switch (catalog.CatalogLevel)
        {
            case 1:
                catalog1Id = catalog.CatalogId;
                break;
            case 2:
                catalog2Id = catalog.CatalogId;
                if (catalog.ParentCatalog != null)
                {
                    catalog1Id = catalog.ParentCatalog.CatalogId;
                }
                break;
            case 3:
                catalog3Id = catalog.CatalogId;
                if (catalog.ParentCatalog != null)
                {
                    catalog2Id = catalog.ParentCatalog.CatalogId;
                    if (catalog.ParentCatalog.ParentCatalog != null)
                    {
                        catalog1Id = catalog.ParentCatalog.ParentCatalog.CatalogId;
                    }
                }
                break;
        }
    }

    public TradingHallData.BuyGoodData GetBuyGoodDataById(int exchangeId)
    {
        // Returns the first buy entry with this id, or null if there is none.
        return TradingData.BuyGoodDataList.Find(x => x.ExchangeId == exchangeId);
    }

    public int GoodOverdueCount
    {
        get
        {
            // FindAll returns an empty list when nothing matches, so the count is 0 when no
            // listing has expired.
            var list = TradingData.SellGoodDataList.FindAll(x => !x.IsValid);
            return list != null ? list.Count : 0;
        }
    }

    public BagType GetBagType(int exchangeId)
    {
        // Only the "equipment" and "dk_equipment" item types map to a bag. Other types and unknown
        // ids give BagType.None.
        var bagType = BagType.None;
        var exchangeInfo = ConfigManager.inst.DB_ExchangeHall.Get(exchangeId);
        if (exchangeInfo != null)
        {
            if (exchangeInfo.itemType == "equipment")
            {
                bagType = BagType.Hero;
            }
            else if (exchangeInfo.itemType == "dk_equipment")
            {
                bagType = BagType.DragonKnight;
            }
        }
        return bagType;
    }

    public int GetEquipmentId(int exchangeId, int itemId)
    {
        var exchangeInfo = ConfigManager.inst.DB_ExchangeHall.Get(exchangeId);
        if (exchangeInfo != null)
        {
            // exchangeId only picks the bag table here; the item comes from the separate itemId
            // argument. The result is 0 if the exchange record, the item or the equipment entry is
            // missing.
            var bagType = GetBagType(exchangeId);
            var itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            if (itemInfo != null)
            {
                var configEquipmentInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetData(itemInfo.ID);
                if (configEquipmentInfo != null)
                {
                    return configEquipmentInfo.internalId;
                }
            }
        }
        return 0;
    }

    public int GetEquipmentEnhanced(int exchangeId)
    {
        var enhanced = 0;
        var exchangeInfo = ConfigManager.inst.DB_ExchangeHall.Get(exchangeId);
        if (exchangeInfo != null)
        {
            if (exchangeInfo.itemType == "equipment" || exchangeInfo.itemType == "dk_equipment")
            {
                // For equipment types, param1 holds the enhancement level. Non-numeric text leaves
                // 0, and other item types always return 0.
                int.TryParse(exchangeInfo.param1, out enhanced);
            }
        }
        return enhanced;
    }

    public int MaxShelfCount
    {
        get
        {
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("exchange_hall_field_num");
            if (gameConfig != null)
            {
                // This is 0 when the config row is missing. OnAgainSellBtnPressed then finds
                // CurrentShelfCount >= 0 and refuses every resell.
                return gameConfig.ValueInt;
            }
            return 0;
        }
    }

    public int CurrentShelfCount
    {
        get
        {
            // Only valid listings are counted, so expired ones do not fill a shelf slot here.
            var list = TradingData.SellGoodDataList.FindAll(x => x.IsValid);
            return list != null ? list.Count : 0;
        }
    }

    public bool ShouldShowTradingHall
    {
        get
        {
            // Each condition applies only when its config row exists; with neither row the hall is
            // shown. For example, a minimum level of 10 against stronghold level 9 gives false
            // whatever the open time.
            var shouldShow = true;
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("exchange_hall_stronghold_level_min");
            if (gameConfig != null)
            {
                shouldShow = gameConfig.ValueInt <= PlayerData.inst.CityData.mStronghold.mLevel;
            }

            gameConfig = ConfigManager.inst.DB_GameConfig.GetData("exchange_hall_kingdom_open_time_min");
            if (gameConfig != null)
            {
                // The days are converted to seconds (7 days is 604800) and added to
                // ServerOpenTime, and the result must be strictly earlier than server time. &=
                // keeps a failed level check false.
                shouldShow &= PlayerData.inst.ServerOpenTime + gameConfig.ValueInt * 24 * 3600 < NetServerTime.inst.ServerTimestamp;
            }
            return shouldShow;
        }
    }

    public float TaxRate
    {
        get
        {
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("exchange_hall_transaction_tax_rate");
            if (gameConfig != null)
            {
                // The config Value is cast to float, and 0 is returned when the row is missing.
                return (float)gameConfig.Value;
            }
            return 0.0f;
        }
    }

    public int AutoRefreshCD
    {
        get
        {
            var gameConfig = ConfigManager.inst.DB_GameConfig.GetData("exchange_hall_auto_refresh_cd");
            if (gameConfig != null)
            {
                return gameConfig.ValueInt;
            }
            return 0;
        }
    }

    public void RequestServerData()
    {
        // Loads SELL listings through SendLoader with no callback. A failed reply changes nothing.
        var postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);

        MessageHub.inst.GetPortByAction("exchange:getSellGoods").SendLoader(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as ArrayList, TradingHallData.ExchangeType.SELL);
            }
        });
    }

    /// <summary>
    /// 获取已上架商品
    /// </summary>
    public void GetSellGoods(bool blockScreen = true, Action<bool, object> callback = null)
    {
        // Same action as RequestServerData, but sent with SendRequest, an optional screen block
        // and a callback. The callback runs after Decode on success and also on failure, with ret
        // false.
        var postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);

        MessageHub.inst.GetPortByAction("exchange:getSellGoods").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as ArrayList, TradingHallData.ExchangeType.SELL);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        }, blockScreen);
    }

    /// <summary>
    /// 取回商品
    /// </summary>
    public void RetrieveGood(int exchangeId, int equipmentId, int price, Action<bool, object> callback = null)
    {
        var postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("exchange_id", exchangeId);
        postData.Add("price", price);
        // equipment_id is sent only for positive ids; listings without an equipment instance omit
        // it.
        if (equipmentId > 0)
        {
            postData.Add("equipment_id", equipmentId);
        }

        MessageHub.inst.GetPortByAction("exchange:retrieveGoods").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                // The reply replaces SELL data before the caller's callback sees the result.
                Decode(data as ArrayList, TradingHallData.ExchangeType.SELL);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        });
    }

    /// <summary>
    /// 上架商品
    /// </summary>
    /// <param name="exchangeId">商品序号</param>
    /// <param name="price">上架价格</param>
    /// <param name="amount">上架数量</param>
    /// <param name="equipmentId">装备Id</param>
    /// <param name="isResell">重新上架标记</param>
    /// <param name="originPrice">重新上架的上次价格</param>
    /// <param name="callback">回调</param>
    public void SellGood(int exchangeId, int price, int amount, int equipmentId, bool isResell, int originPrice, Action<bool, object> callback = null)
    {
        var postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("exchange_id", exchangeId);
        postData.Add("price", price);
        postData.Add("amount", amount);

        // re_sell and origin_price are added only for a resell. A first listing sends price and
        // amount alone.
        if (isResell)
        {
            postData.Add("re_sell", 1);
            postData.Add("origin_price", originPrice);
        }
        if (equipmentId > 0)
        {
            postData.Add("equipment_id", equipmentId);
        }

        MessageHub.inst.GetPortByAction("exchange:sell").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as ArrayList, TradingHallData.ExchangeType.SELL);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        });
    }

    /// <summary>
    /// 购买商品
    /// </summary>
    public void BuyGood(int exchangeId, int price, long amount, TradingHallCatalog catalog, Action<bool, object> callback = null)
    {
        var postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("exchange_id", exchangeId);
        postData.Add("price", price);
        postData.Add("amount", amount);

        // Levels that the catalog does not set go to the server as -1. A null catalog sends -1 for
        // all three.
        var catalog1Id = -1;
        var catalog2Id = -1;
        var catalog3Id = -1;
        Instance.GetCatalogId(catalog, ref catalog1Id, ref catalog2Id, ref catalog3Id);
        postData.Add("sort_1", catalog1Id);
        postData.Add("sort_2", catalog2Id);
        postData.Add("sort_3", catalog3Id);

        MessageHub.inst.GetPortByAction("exchange:buy").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as ArrayList, TradingHallData.ExchangeType.BUY);
                // The success toast is queued before the callback runs. The (int) cast keeps only
                // the low 32 bits of an amount above int.MaxValue.
                ShowBasicToast("toast_exchange_hall_buy_success", exchangeId, (int)amount);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        });
    }

    /// <summary>
    /// 获取待购商品
    /// </summary>
    /// <param name="callback"></param>
    public void GetBuyGoods(int catalog1Id, int catalog2Id, int catalog3Id, bool blockScreen = true, Action<bool, object> callback = null)
    {
        // Unlike the other requests, this one sends no uid, only the three sort ids.
        var postData = new Hashtable();
        postData.Add("sort_1", catalog1Id);
        postData.Add("sort_2", catalog2Id);
        postData.Add("sort_3", catalog3Id);

        MessageHub.inst.GetPortByAction("exchange:getList").SendRequest(postData, (ret, data) =>
        {
            if (ret)
            {
                Decode(data as ArrayList, TradingHallData.ExchangeType.BUY);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        }, blockScreen);
    }

    public void ShowFirstScene(int openTabIndex = 0)
    {
        UIManager.inst.OpenDlg(
            "TradingHall/TradingHallDlg", 
            new TradingHallDlg.Parameter() {openTabIndex = openTabIndex}, 
            true,
            true,
            true);
    }

    public void ShowBasicToast(string toastKey, int exchangeId, int amount)
    {
        var exchangeInfo = ConfigManager.inst.DB_ExchangeHall.Get(exchangeId);
        if (exchangeInfo != null)
        {
            var itemInfo = ConfigManager.inst.DB_Items.GetItem(exchangeInfo.itemId);
            if (itemInfo != null)
            {
                // The toast parameters are flat key/value pairs: "0" becomes the item's localized
                // name and "1" the amount. For example, amount 5 gives {"0", name, "1", "5"}.
                // Nothing is shown if either config lookup fails.
                ToastManager.Instance.AddBasicToast(toastKey, new string[]{"0", itemInfo.LocName, "1",amount.ToString()})
                    .SetPriority(-1);
            }
        }
    }

    public void CheckErrorMessage(Hashtable data)
    {
        // errno goes through ToString, so numeric and string codes both match the string keys. A
        // missing errno or an unlisted code does nothing.
        if (data != null && data.ContainsKey("errno"))
        {
            var errorCode = data["errno"].ToString();
            if (ErrorMessage.ContainsKey(errorCode))
            {
                UIManager.inst.toast.Show(Utils.XLAT(ErrorMessage[errorCode]));
            }
        }
    }

    void OnSecondEvent(int time)
    {
        CheckSellGoodsOverdue();
    }

    void ExchangeSellDataPush(object data)
    {
        if (data == null)
        {
            return;
        }
        // Payloads that are not a Hashtable are ignored. The sale toast is shown first, and the
        // list is decoded only when "sell_goods_list" is present.
        var htData = data as Hashtable;
        if (htData != null)
        {
            var exchangeId = 0;
            var amount = 0;
            DatabaseTools.UpdateData(htData, "exchange_id", ref exchangeId);
            DatabaseTools.UpdateData(htData, "amount", ref amount);
            ShowBasicToast("toast_exchange_hall_sell_success", exchangeId, amount);
            if (htData.ContainsKey("sell_goods_list"))
            {
                Decode(htData["sell_goods_list"] as ArrayList, TradingHallData.ExchangeType.SELL);
            }
        }
    }

    void CheckSellGoodsOverdue()
    {
        // Matches a listing whose ValidTime is exactly one second before server time, so each
        // listing toasts on a single tick. For example, ValidTime 1000 toasts when the timestamp
        // is 1001. Only the first match per tick is announced, and a skipped second announces
        // nothing.
        var sellGoodData = TradingData.SellGoodDataList.Find(x => x.ValidTime + 1 == NetServerTime.inst.ServerTimestamp);
        // Entries with no positive ExchangeId are not announced.
        if (sellGoodData != null && sellGoodData.ExchangeId > 0)
        {
            ShowBasicToast("toast_exchange_hall_listed_item_expired", sellGoodData.ExchangeId, sellGoodData.Amount);
        }
    }

    void Decode(ArrayList data, TradingHallData.ExchangeType type)
    {
        // The data is updated before the event fires, so handlers read the new state. Each type
        // raises only its own event.
        TradingData.Decode(data, type);
        if (type == TradingHallData.ExchangeType.SELL)
        {
            if (OnSellDataUpdated != null)
            {
                OnSellDataUpdated();
            }
        }
        else if (type == TradingHallData.ExchangeType.BUY)
        {
            if (OnBuyDataUpdated != null)
            {
                OnBuyDataUpdated();
            }
        }
    }
}
