/*
 * Holds the exchange hall item table and derives a three-level category tree from it. BuildDB
 * parses rows through ConfigParse into maps by string id and internal id, then keeps a list of the
 * rows with a non-empty id. The GetCatalog methods scan that list for distinct category ids and
 * sort them by the priority field of the Sort1, Sort2 and Sort3 tables in ConfigManager.
 * ExchangeHallInfo computes quality, required level and enhancement from the item table, the
 * equipment tables and the trading hall payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// One listed item; ConfigParse fills the Config fields from their named columns, and the
/// properties below are computed on each read.
/// </summary>
public class ExchangeHallInfo {

    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "item_id")]
    public int itemId;
    [Config(Name = "item_type")]
    public string itemType;
    [Config(Name = "para1")]
    public string param1;
    [Config(Name = "sort_1_id")]
    public int catalog1stId;
    [Config(Name = "sort_2_id")]
    public int catalog2ndId;
    [Config(Name = "sort_3_id")]
    public int catalog3rdId;
    [Config(Name = "freeze_time")]
    public int freezeTime;
    [Config(Name = "price")]
    public float itemPrice;
    [Config(Name = "price_scale_1")]
    public float itemPriceScale1;
    [Config(Name = "price_scale_2")]
    public float itemPriceScale2;
    [Config(Name = "price_scale_3")]
    public float itemPriceScale3;
    [Config(Name = "price_scale_4")]
    public float itemPriceScale4;
    [Config(Name = "price_scale_5")]
    public float itemPriceScale5;
    [Config(Name = "price_scale_6")]
    public float itemPriceScale6;
    [Config(Name = "price_scale_7")]
    public float itemPriceScale7;
    [Config(Name = "price_scale_8")]
    public float itemPriceScale8;
    [Config(Name = "price_scale_9")]
    public float itemPriceScale9;
    [Config(Name = "price_scale_10")]
    public float itemPriceScale10;
    [Config(Name = "price_scale_11")]
    public float itemPriceScale11;

    /// <summary>
    /// Builds a new 11-element array on each read, with index 0 holding price_scale_1 and index 10
    /// holding price_scale_11.
    /// </summary>
    public float[] PriceScaleArray {
        get {
            return new float[] { itemPriceScale1 , itemPriceScale2 , itemPriceScale3 , itemPriceScale4 
            , itemPriceScale5, itemPriceScale6 , itemPriceScale7 , itemPriceScale8 , itemPriceScale9 
            , itemPriceScale10 , itemPriceScale11  };
        }
    }

    /// <summary>
    /// 品质
    /// </summary>
    public int Quality {
        get {
            // An item missing from the item table gives quality 0.
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            if (itemInfo != null) {
                return itemInfo.Quality;
            }
            return 0;
        }
    }

    public bool IsEquipment {
        get {
            // An exact, case-sensitive match on the two equipment type names.
            if (itemType == "equipment" || itemType == "dk_equipment") {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 需求等级
    /// </summary>
    public int RequireLevel {
        get {
            int level = 0;

            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            if (null == itemInfo) {
                return level;
            }

            // Equipment takes its level from the equipment main table chosen by the bag type that
            // TradingHallPayload reports for this internalId. Only the Hero and DragonKnight bag
            // types are looked up, so any other bag type, or a missing equipment row, leaves the
            // level at 0. Items that are not equipment use the item table's RequireLev.
            if (IsEquipment) {
                BagType bagType = TradingHallPayload.Instance.GetBagType(internalId);

                if (bagType == BagType.Hero || bagType == BagType.DragonKnight) {
                    if (null != itemInfo) {
                        ConfigEquipmentMainInfo emInfo1 = ConfigManager.inst.GetEquipmentMain(bagType).GetData(itemInfo.ID);
                        if (null != emInfo1) {
                            level = emInfo1.heroLevelMin;
                        }
                    }
                }

            } else {

                level = itemInfo.RequireLev;
            }

            return level;
        }
    }

    /// <summary>
    /// 强化等级
    /// </summary>
    public int Enhanced {
        get {
            int enhanced = 0;
            // For equipment, para1 holds the enhancement as an integer; non-equipment rows or a
            // non-numeric para1 give 0.
            if (IsEquipment)
                int.TryParse(param1, out enhanced);
            return enhanced;
        }
    }

    /// <summary>
    /// 优先级
    /// </summary>
    public int Prority {
        get {
            int prority = 0;
            // The numeric value of id; a non-numeric id gives 0.
            int.TryParse(id, out prority);
            return prority;
        }
    }
};
public class ConfigExchangeHall {
    private Dictionary<string, ExchangeHallInfo> _datas;
    private Dictionary<int, ExchangeHallInfo> _dicByUniqueId;

    /// <summary>
    /// Rows with a non-empty id, in the id map's enumeration order; BuildDB appends to this list.
    /// </summary>
    private List<ExchangeHallInfo> _exchangeHallInfoList = new List<ExchangeHallInfo>();

    public ConfigExchangeHall() {
    }

    public void BuildDB(object res) {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ExchangeHallInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);

        // 简化数据
        using (Dictionary<string, ExchangeHallInfo>.ValueCollection.Enumerator etor
               = _datas.Values.GetEnumerator()) {
            while (etor.MoveNext()) {
                if (etor.Current == null)
                    continue;

                if (string.IsNullOrEmpty(etor.Current.id))
                    continue;

                _exchangeHallInfoList.Add(etor.Current);
            }
        }
    }

    public ExchangeHallInfo Get(int interalId) {
        if (_dicByUniqueId.ContainsKey(interalId)) {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ExchangeHallInfo Get(string id) {
        if (_datas.ContainsKey(id)) {
            return _datas[id];
        }
        return null;
    }

    public List<ExchangeHallInfo> GetExchangeHallInfoList() {
        // Returns the shared list itself, so changes a caller makes are seen by every later call.
        return _exchangeHallInfoList;
    }

    public List<int> GetCatalog1List() {
        List<int> list = new List<int>();
        // Collects distinct catalog1stId values in first-seen order; List.Contains keeps each id
        // only once.
        for (int i = 0; i < _exchangeHallInfoList.Count; i++) {
            if (!list.Contains(_exchangeHallInfoList[i].catalog1stId)) {
                list.Add(_exchangeHallInfoList[i].catalog1stId);
            }
        }
        // Sorts by ascending Sort1 priority, looking up each id through the Sort1 table's int
        // overload, which searches by internal id. When either id has no Sort1 row, the comparer
        // returns -1 whatever the order of the pair, so such ids have no consistent position.
        // Example: ids 3 and 5 with priorities 2 and 1 come out as 5, 3.
        list.Sort((int a, int b) => {
            ExchangeHallSort1Info info1 = ConfigManager.inst.DB_ExchangeHallSort1.Get(a);
            ExchangeHallSort1Info info2 = ConfigManager.inst.DB_ExchangeHallSort1.Get(b);
            if (info1 != null && info2 != null) {
                return info1.priority.CompareTo(info2.priority);
            }
            return -1;
        });
        return list;
    }

    public List<int> GetCatalog2List(int catalog1Id) {
        List<int> list = new List<int>();
        for (int i = 0; i < _exchangeHallInfoList.Count; i++) {
            // Works like GetCatalog1List but counts only rows under catalog1Id, and orders the
            // result by Sort2 priority.
            if (catalog1Id == _exchangeHallInfoList[i].catalog1stId && !list.Contains(_exchangeHallInfoList[i].catalog2ndId)) {
                list.Add(_exchangeHallInfoList[i].catalog2ndId);
            }
        }

        list.Sort((int a, int b) => {
            ExchangeHallSort2Info info1 = ConfigManager.inst.DB_ExchangeHallSort2.Get(a);
            ExchangeHallSort2Info info2 = ConfigManager.inst.DB_ExchangeHallSort2.Get(b);
            if (info1 != null && info2 != null) {
                return info1.priority.CompareTo(info2.priority);
            }
            return -1;
        });
        return list;
    }

    public List<int> GetCatalog3List(int catalog1Id, int catalog2Id) {
        List<int> list = new List<int>();
        for (int i = 0; i < _exchangeHallInfoList.Count; i++) {
            // Only rows that match both parent ids count; the result is ordered by Sort3 priority,
            // with the same -1 rule for ids that have no row.
            if (catalog1Id == _exchangeHallInfoList[i].catalog1stId
                && catalog2Id == _exchangeHallInfoList[i].catalog2ndId
                && !list.Contains(_exchangeHallInfoList[i].catalog3rdId)) {
                    list.Add(_exchangeHallInfoList[i].catalog3rdId);
                }
        }
        list.Sort((int a, int b) => {
            ExchangeHallSort3Info info1 = ConfigManager.inst.DB_ExchangeHallSort3.Get(a);
            ExchangeHallSort3Info info2 = ConfigManager.inst.DB_ExchangeHallSort3.Get(b);
            if (info1 != null && info2 != null) {
                return info1.priority.CompareTo(info2.priority);
            }
            return -1;
        });
        return list;
    }
};
