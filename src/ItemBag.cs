using System.Collections;
using System.Collections.Generic;
using System;
using DB;
using UI;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Item bag.
/// </summary>
public class ItemBag
{
    /// <summary>
    /// Item type
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Values are explicit because other code casts raw integers straight to this enum, for
        /// example the resource keys of the cost tables in CalculateInstantCost and CalculateCost;
        /// 98 is declared after 99, which changes reading order only, not any value.
        /// </summary>
        Invalid = 0,//非法

        refresh = 1,//刷新产生的武将时间
        speedup = 2,//加速产生的武将时间
        heroxp = 3,//武将经验提升
        boost = 4,//增加产野怪产生的能量比例
        marchspeed = 5,//降低部队行军时间
        marchsize = 6,//增加部队负重
        attack = 7,//增加部队攻击力
        defense = 8,//增加部队防御力
        beginnerteleport = 9,//谁传送点
        randomteleport = 10,//随机传送
        targetteleport = 11,//定点传送
        food = 12,//立即获得食物
        wood = 13,
        ore = 14,
        silver = 15,
        chest = 16,//宝箱
        casino = 17,//赌场道具
        vip = 18,//vip道具
        material = 19,//材料
        gem = 20,//宝石道具
        buildingreq = 21,//限定建筑时间
        warrally = 22,//联盟部队道具
        starterpack = 23,//新手礼包
        attackbundle = 24,//战争打捆
        defensebundle = 25,//防御打捆
        resourcebundle = 26,//资源打捆
        strongholdbundle = 27,//要塞打捆
        socketkey = 28,//宝石孔钥匙
        skillreset = 29,//玩家技能重置道具
        monsterattack = 30,//野怪攻击
        resourceboost = 31,//资源提升
        foodboost = 32,//食物产出加成
        oreboost = 33,//魔法产出加成
        silverboost = 34,//金币产出加成
        woodboost = 35,//木材产出加成
        gemsaver = 36,//保宝石率
        pvetrophy = 37,//PVE胜利奖杯
        rename = 38,//改名卡
        upkeepreduction = 39,//部队维护费减免
        runes = 40,//槽位卡
        buildingdeconstruct = 41,//拆除建筑
        equipmentgamble = 42,//装备赌博机
        buildingrelocate = 43,//迁移要塞
        herorevive = 44,//painkiller
        questchest = 45,//want_more
        dailyrefresh = 46,//宝箱刷新
        alliancerefresh = 47,//联盟商店刷新
        heroprofile = 48,//武将头像
        alliancechest = 49,//联盟礼包
        marchrecall = 50,
        peaceshield = 51,
        antiscout = 52,
        refreshcasino = 53,
        gatherspeed = 54,
        playerportrait = 55,
        energy = 56,//体力不可使用的道具
        vippoint = 57,
        player_rename = 58,
        alliance_rename = 59,
        dragonrename = 60,
        lordexp = 61,
        dragonexp = 62,
        dragondark = 63,
        dragonlight = 64,
        dragonskillresetall = 65,
        dragonskillresetsingle = 66,
        wish_well_gem = 67,
        gold = 68,
        allianceteleport = 69,
        buildqueue = 70,
        equipment = 71,
		equipment_scroll_chip = 72,
		equipment_material = 73,
		equipment_scroll = 74,
		steel = 75,
		megaphone = 76,
		casino1 = 77,
		casino2 = 78,
		alliance_boss_energy = 79,
		boss_summoner = 80,
        castle_display = 81,
        dragon_knight_xp = 82,//武将骑士经验提升道具
        dragon_knight_talent_reset = 83,//武将骑士技能重置
        dk_equipment = 84,
        dk_equipment_scroll_chip=85,
        dk_equipment_scroll=86,
        dk_equipment_material=87,
        training_speedup=88,//训练时间缩短
        healing_speedup=89,//治疗时间缩短
        building_speedup=90,//建造时间缩短
        research_speedup=91,//研究研究加速
        forge_speedup=92,//制造时间缩短
        trap_speedup=93,//陷阱制造时间缩短
        dungeon_cd_speedup=94,//副本冷却时间加速

        treasure_map = 95, //藏宝图
        buytroop = 96,//购买兵
        dragon_knight_rename=97,//改武将骑士名卡
        fortress_teleport = 99, // 要塞迁移
        equipment_gem = 100, //宝石配方
        item_postman = 98, // 邮递工人

        parliament_hero_exp = 101,
        parliament_hero_card = 102,
        parliament_hero_card_chip = 103,
        altar_summon=104//祭坛

    }

    /// <summary>
    /// Private, so the lazily created Instance is the only object of this class.
    /// </summary>
    ItemBag()
    {
        
    }
    
    #region Unity3D
    /// <summary>
    /// Splits every shop config entry by server time. Each entry goes to exactly one of the on-sale
    /// and not-yet-on-sale lists, and separately also to the leaving list when its limited-sale end
    /// is still ahead.
    /// </summary>
    void InitShowShelves()
    {
        // Fresh lists are made on every call, so a rebuild discards whatever Process had moved
        // earlier.
        _CurrentSaleShopItem = new List<ShopStaticInfo>();
        _WillStaleShopItems = new List<ShopStaticInfo>();
        _WillTakeOffShelves = new List<ShopStaticInfo>();
        Dictionary<string, ShopStaticInfo> data = ConfigManager.inst.DB_Shop.GetTotalShopStaticDatas();
        foreach (var item in data)
        {
            // An entry whose start equals the current timestamp already counts as on sale,
            // matching the >= test in Process.
            if (NetServerTime.inst.ServerTimestamp >= item.Value.Sale_Start_Time)
            {
                _CurrentSaleShopItem.Add(item.Value);

            }
            else
            {
                _WillStaleShopItems.Add(item.Value);
            }
            // An entry with Limited_Sales_End_Time 0 or already in the past never joins the
            // leaving list, so Process never takes it off sale.
            if (item.Value.Limited_Sales_End_Time > NetServerTime.inst.ServerTimestamp)
            {
                _WillTakeOffShelves.Add(item.Value);
            }
        }
    }
    /// <summary>
    /// Backing field for Instance; stays null until the first access.
    /// </summary>
    private static ItemBag m_Instance = null;
    public static ItemBag Instance
    {

        // Creates the object on first read; the constructor does nothing, so no sale lists exist
        // until StartSyncTime or GetCurrentSaleShopItems builds them.
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ItemBag();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The lists are built before the tick handler is attached, so Process never runs against the
    /// null lists left by a previous StopSyncTime.
    /// </summary>
    public void StartSyncTime()
    {
        InitShowShelves();
        // Process then runs once per second tick; calling StartSyncTime twice attaches it twice
        // and rebuilds the lists.
        Oscillator.Instance.secondEvent += Process;
    }
    /// <summary>
    /// Moves entries whose sale start has arrived into the on-sale list and removes entries whose
    /// limited-sale end has passed from it. The time argument is ignored; every comparison uses
    /// NetServerTime.
    /// </summary>
    void Process(int time)
    {
        // StopSyncTime nulls all three lists together, so this single check also covers
        // _WillTakeOffShelves below.
        if (_WillStaleShopItems == null)
            return;
        // Removals are collected here and applied after both scans, because changing a List while
        // its enumerator is active makes the next MoveNext throw.
        List<ShopStaticInfo> removeList = new List<ShopStaticInfo>();
        if (_WillStaleShopItems.Count > 0)
        {
            var enumer = _WillStaleShopItems.GetEnumerator();
            while (enumer.MoveNext())
            {
                if (NetServerTime.inst.ServerTimestamp >= enumer.Current.Sale_Start_Time)
                {
                    removeList.Add(enumer.Current);
                    // The Contains check keeps an entry from being added twice if it is somehow
                    // already on sale.
                    if (!_CurrentSaleShopItem.Contains(enumer.Current))
                    {
                        _CurrentSaleShopItem.Add(enumer.Current);
                    }
                }
            }
        }

        // Example: an entry ending at 1000 is removed from the on-sale list on the first tick
        // where the server time is 1000 or more.
        if (_WillTakeOffShelves.Count > 0)
        {
            var enumer = _WillTakeOffShelves.GetEnumerator();
            while (enumer.MoveNext())
            {
                if (NetServerTime.inst.ServerTimestamp >= enumer.Current.Limited_Sales_End_Time)
                {
                    removeList.Add(enumer.Current);
                    if (_CurrentSaleShopItem.Contains(enumer.Current))
                    {
                        _CurrentSaleShopItem.Remove(enumer.Current);
                    }
                }
            }
        }

        // One shared removeList holds entries from both scans, so each removal is re-tested
        // against its own list before it is applied.
        if (removeList.Count > 0)
        {
            var enumer = removeList.GetEnumerator();
            while (enumer.MoveNext())
            {
                // The extra time test matters for an entry that entered removeList only because
                // its start arrived: it stays in the leaving list until its end time also passes.
                if (_WillTakeOffShelves.Contains(enumer.Current) && NetServerTime.inst.ServerTimestamp >= enumer.Current.Limited_Sales_End_Time)
                    _WillTakeOffShelves.Remove(enumer.Current);
                if (_WillStaleShopItems.Contains(enumer.Current))
                    _WillStaleShopItems.Remove(enumer.Current);
            }
        }
    }
    /// <summary>
    /// Detaches the tick handler and drops all three lists; a later GetCurrentSaleShopItems call
    /// rebuilds them without restarting the ticks.
    /// </summary>
    public void StopSyncTime()
    {
        // Oscillator.IsAvailable is checked before touching Oscillator.Instance, so shutdown does
        // not go through that accessor once the oscillator is gone.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= Process;

        if (_CurrentSaleShopItem != null)
        {
            _CurrentSaleShopItem.Clear();
            _CurrentSaleShopItem = null;
        }

        if (_WillStaleShopItems != null)
        {
            _WillStaleShopItems.Clear();
            _WillStaleShopItems = null;
        }
        if (_WillTakeOffShelves != null)
        {
            _WillTakeOffShelves.Clear();
            _WillTakeOffShelves = null;
        }

    }

    /// <summary>
    /// Returns the visible on-sale entries in location "shop" (any category) that sell the given
    /// item internal id; the defaults of the overload called below supply those filters.
    /// </summary>
    public List<ShopStaticInfo> GetCurrentSaleShopItemsByItem_InternalId(int item_internalId)
    {
        List<ShopStaticInfo> data = new List<ShopStaticInfo>();
        List<ShopStaticInfo> rawData = GetCurrentSaleShopItems();
        var enumer = rawData.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current.Item_InternalId == item_internalId)
            {
                data.Add(enumer.Current);
            }
        }
        return data;
    }

    /// <summary>
    /// 获得当前显示在商店里面的
    /// </summary>
    /// <returns></returns>
    public List<ShopStaticInfo> GetCurrentSaleShopItems(string location, ItemType Type)
    {
        // Narrows the location-filtered on-sale list to goods whose item config has the given
        // ItemType; goods with no item config are skipped. CalculateInstantCost uses this with
        // "shop" to find speedup and resource goods.
        List<ShopStaticInfo> data = new List<ShopStaticInfo>();
        List<ShopStaticInfo> rawData = GetCurrentSaleShopItems(location);
        var enumer = rawData.GetEnumerator();
        while (enumer.MoveNext())
        {
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(enumer.Current.Item_InternalId);
            if (item != null && item.Type == Type)
            {
                data.Add(enumer.Current);
            }
        }
        return data;
    }

    /// <summary>
    /// 获得当前显示在商店里面的
    /// </summary>
    /// <returns></returns>
    public List<ShopStaticInfo> GetCurrentSaleShopItems(string location = "shop", string category = "")
    {
        // The result is a new list in on-sale order, so callers can change it without touching the
        // cached on-sale list.
        List<ShopStaticInfo> data = new List<ShopStaticInfo>();
        if (_CurrentSaleShopItem == null)
        {
            // Lazily builds the lists if StartSyncTime was never called or StopSyncTime cleared
            // them; in that case Process is not running, so the on-sale list stays as built until
            // the next rebuild.
            InitShowShelves();
        }
        for (int i = 0; i < _CurrentSaleShopItem.Count; ++i)
        {
            ShopStaticInfo info = _CurrentSaleShopItem[i];
            // Visible 0 hides an entry even while it is on sale.
            if (info.Location != location || info.Visible == 0) continue;
            // An empty or null category turns the category filter off; otherwise it must match
            // exactly.
            if(!string.IsNullOrEmpty(category) && info.Category != category) continue;
            data.Add(info);
        }
        return data;
    }
    #endregion

    #region Static Help Functions

    /// <summary>
    /// 判断是有加速道具
    /// </summary>
    /// <returns></returns>
    public bool HasSpeedupItem()
    {
        // Counts bag records whose item config type is speedup, through GetSpeedUpItemsByType; a
        // record counts whatever its quantity.
        return GetSpeedUpItems().Count > 0;
    }

    /// <summary>
    /// 免费加速
    /// </summary>
    /// <param name="job_id"></param>
    /// <param name="callback"></param>
    public void UseFreeSpeedup(long job_id, System.Action<bool, System.Object> callback)
    {
        // Only the job id is posted; the callback receives the server's success flag and payload.
        Hashtable postData = new Hashtable();
        postData["job_id"] = job_id;
   
        MessageHub.inst.GetPortByAction("City:freeSpeedup").SendRequest(postData, callback, true);
    }
    /// <summary>
    /// 赌博
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="callback"></param>
    public void SendGamble(long itemId, System.Action<bool, System.Object> callback)
    {
        // Buys the item with the "essence" currency through the consumable item purchase action.
        Hashtable postData = new Hashtable();
        postData["item_id"] = itemId;
        postData["currency"] = "essence";

        MessageHub.inst.GetPortByAction("Item:buyConsumableItem").SendRequest(postData, callback, true);
    }
    /// <summary>
    /// Calculates the instant cost.
    /// </summary>
    /// <returns>The item list and the gold cost.</returns>
    /// <param name="ht">Required time, resources and items.</param>
    public static Hashtable CalculateInstantCost(Hashtable ht)
    {
        // Builds the list of goods and the total gold price needed to cover whatever the "time",
        // "resources" and "items" entries of ht ask for. The result holds "itemList" (an
        // ArrayList) and "cost" (an int). Each part is independent and optional; an empty ht
        // returns an empty list and cost 0.
        int gold_cost = 0;
        Hashtable ret = new Hashtable();
        List<ShopStaticInfo> shopInfos = new List<ShopStaticInfo>();
        ArrayList itemList = new ArrayList();
        int left = 0;
        if (ht.ContainsKey("time"))
        {
            // Time goods are chosen by AddToList from visible "shop" speedup goods; because
            // AddToList skips speedup items when adding to the list, the time part only adds to
            // the cost.
            left = int.Parse(ht["time"].ToString());
            shopInfos = Instance.GetCurrentSaleShopItems("shop", ItemType.speedup);
            AddToList(shopInfos, ref itemList, left, ref gold_cost);
            shopInfos.Clear();
        }
        if (ht.ContainsKey("resources"))
        {
            Hashtable resourcesCost = ht["resources"] as Hashtable;

            ItemType tempItemType = ItemType.Invalid;

            int temp = 0;

            DB.CityData cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);

            // Keys must be boxed ints matching ItemType values; a key outside food, wood, silver
            // and ore keeps the FOOD default for the city resource lookup.
            IDictionaryEnumerator iter = resourcesCost.GetEnumerator();
            while (iter.MoveNext())
            {
                CityResourceInfo.ResourceType cityResourceType = DB.CityResourceInfo.ResourceType.FOOD;
                tempItemType = (ItemType)(int)iter.Key;
                switch (tempItemType)
                {
                    case ItemType.food:
                        cityResourceType = DB.CityResourceInfo.ResourceType.FOOD;
                        break;
                    case ItemType.wood:
                        cityResourceType = DB.CityResourceInfo.ResourceType.WOOD;
                        break;
                    case ItemType.silver:
                        cityResourceType = DB.CityResourceInfo.ResourceType.SILVER;
                        break;
                    case ItemType.ore:
                        cityResourceType = DB.CityResourceInfo.ResourceType.ORE;
                        break;
                }

                shopInfos = Instance.GetCurrentSaleShopItems("shop", tempItemType);

                temp = int.Parse(iter.Value.ToString());
                // The city's current amount is truncated to int before comparing with the
                // requirement.
                int leftVal = (int)cityData.resources.GetCurrentResource(cityResourceType);
                // If the city already holds enough of this resource, no goods are bought for it.
                // Otherwise goods are chosen to cover only the shortfall.
                if (leftVal >= temp)
                {
                    tempItemType = ItemType.Invalid;
                    continue;
                }
                // Example: 5000 wood needed with 3200 held gives a shortfall of 1800, which
                // AddToList covers with wood goods, adding each chosen good's shop internal id to
                // itemList.
                AddToList(shopInfos, ref itemList, temp - leftVal, ref gold_cost);
                
                tempItemType = ItemType.Invalid;

            }
        }
        if (ht.ContainsKey("items"))
        {
            Hashtable items = ht["items"] as Hashtable;
            var enumer = items.Keys.GetEnumerator();
            while (enumer.MoveNext())
            {
                // The value is then read back with this string form, so the items table must use
                // string keys; the key is a shop internal id and a non-numeric key parses to 0 and
                // is skipped.
                string key = enumer.Current.ToString();
                int count = int.Parse(items[key].ToString());
                int itemInnerID = -1;

                int.TryParse(key, out itemInnerID);
                if (itemInnerID > 0)
                {
                    ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(itemInnerID);
                    if (info != null && count > 0)
                    {
                        // Only the part not already in the bag is bought. Example: 5 needed with 2
                        // owned adds 3 copies of the ShopStaticInfo itself (not its id) and 3
                        // discounted prices; owning 5 or more adds nothing.
                        count -= Instance.GetItemCount(info.Item_InternalId);
                        for (int index = 0; index < count; index++)
                        {
                            itemList.Add(info);
                            gold_cost += Instance.GetShopItemPrice(info.ID);
                        }
                    }
                }
            }
        }
        ret.Add("itemList", itemList);
        ret.Add("cost", gold_cost);

        return ret;
    }

    /// <summary>
    /// 计算gold花费
    /// </summary>
    /// <param name="time">需要瞬间完成的时间</param>
    /// <returns></returns>
    public static int CalculateCost(int time, int price = 0)
    {
        // Converts seconds into gold by ceiling division; zero or negative time costs nothing.
        if (time <= 0)
            return 0;

        int gold_cost = 0;
        // A price of 0 means the rate is read from the "time_per_gold" config, falling back to 1
        // when that entry is missing.
        if (price == 0)
        {
            price = 1;
            GameConfigInfo gameConfig = ConfigManager.inst.DB_GameConfig.GetData("time_per_gold");
            if (gameConfig != null)
            {
                price = gameConfig.ValueInt;
            }
        }

        // Example: time 125 with price 60 gives 2 from the division plus 1 for the remainder 5, so
        // 3 gold.
        gold_cost += (time / price);
        if (time % price > 0)
        {
            gold_cost += 1;
        }
        return gold_cost;

    }
    /// <summary>
    /// Sums gold for resource shortfalls, remaining time and missing items in ht into one double
    /// and truncates it to int on return. Unlike CalculateInstantCost it prices resources and time
    /// at config rates rather than by choosing shop goods.
    /// </summary>
    public static int CalculateCost(Hashtable ht)
    {
        double gold_cost = 0;

        //资源
        if (ht.ContainsKey("resources"))
        {
            Hashtable resourcesCost = ht["resources"] as Hashtable;

            ItemBag.ItemType tempItemType = ItemBag.ItemType.Invalid;

            long temp = 0;

            DB.CityData cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
           
            IDictionaryEnumerator iter = resourcesCost.GetEnumerator();
            while (iter.MoveNext())
            {
                DB.CityResourceInfo.ResourceType cityResourceType = DB.CityResourceInfo.ResourceType.FOOD;
                // Each key selects both the city resource and the "<resource>_per_gold" rate; any
                // other key keeps FOOD and a rate of 1.
                tempItemType = (ItemBag.ItemType)(int)iter.Key;
                int gem_per_num = 1;
                GameConfigInfo info = null;
                switch (tempItemType)
                {
                    case ItemType.food:
                        cityResourceType = DB.CityResourceInfo.ResourceType.FOOD;
                        info = ConfigManager.inst.DB_GameConfig.GetData("food_per_gold");
                        break;
                    case ItemType.wood:
                        cityResourceType = DB.CityResourceInfo.ResourceType.WOOD;
                        info = ConfigManager.inst.DB_GameConfig.GetData("wood_per_gold");
                        break;
                    case ItemType.silver:
                        cityResourceType = DB.CityResourceInfo.ResourceType.SILVER;
                        info = ConfigManager.inst.DB_GameConfig.GetData("silver_per_gold");
                        break;
                    case ItemType.ore:
                        cityResourceType = DB.CityResourceInfo.ResourceType.ORE;
                        info = ConfigManager.inst.DB_GameConfig.GetData("ore_per_gold");
                        break;
                    case ItemType.steel:
                        // Steel still names ORE for the city lookup, but the held amount is
                        // replaced by the player's steel currency below.
                        cityResourceType = DB.CityResourceInfo.ResourceType.ORE;
                        info = ConfigManager.inst.DB_GameConfig.GetData("steel_per_gold");
                        break;
                }
                if (info != null)
                {
                    gem_per_num = info.ValueInt;
                }
                temp = int.Parse(iter.Value.ToString());
                
                double resourceVal = cityData.resources.GetCurrentResource(cityResourceType);


                if (tempItemType == ItemType.steel)
                {
                    resourceVal = (int)PlayerData.inst.userData.currency.steel;
                }

                // Resources already covered add nothing to the total.
                if (resourceVal >= temp)
                {
                    tempItemType = ItemBag.ItemType.Invalid;
                    continue;
                }
                double left = temp - resourceVal;
                // The quotient is added as a double and one more when a remainder exists. Example:
                // 250 short at a rate of 100 adds 2.5 + 1 = 3.5 before the final truncation.
                gold_cost += (left / gem_per_num);
                if (left % gem_per_num > 0)
                {
                    gold_cost += 1;
                }
                tempItemType = ItemBag.ItemType.Invalid;
            }
        }

        //时间
        int left_time = 0;
        if (ht.ContainsKey("time"))
        {
            left_time = int.Parse(ht["time"].ToString());
            GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData("time_per_gold");
            int time_per_num = 1;
            if (info != null)
            {
                time_per_num = info.ValueInt;
            }
            // Time uses integer division, so this part is a true ceiling. Example: 125 seconds at
            // 60 per gold adds 3.
            gold_cost += (left_time / time_per_num);
            if (left_time % time_per_num > 0)
            {
                gold_cost += 1;
            }
        }

        //道具
        if (ht.ContainsKey("items"))
        {
            Hashtable items = ht["items"] as Hashtable;
            var enumer = items.Keys.GetEnumerator();
            while (enumer.MoveNext())
            {
                // Same rules as the items part of CalculateInstantCost: string keys holding shop
                // internal ids, and only copies beyond the owned count are priced.
                string key = enumer.Current.ToString();
                int count = int.Parse(items[key].ToString());
                int itemInnerID = -1;

                int.TryParse(key, out itemInnerID);
                if (itemInnerID > 0)
                {
                    ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(itemInnerID);
                    if (info != null && count > 0)
                    {
                        count -= Instance.GetItemCount(info.Item_InternalId);
                        for (int index = 0; index < count; index++)
                        {
                            gold_cost += Instance.GetShopItemPrice(info.ID);
                        }
                    }
                }
            }
        }


        return (int)gold_cost;
    }

    /// <summary>
    /// Maps an icon texture path to the amount still missing for each resource in ht["resources"]
    /// that the city, or for steel the player currency, cannot cover; covered resources are left
    /// out. The time and items parts of ht are ignored.
    /// </summary>
    public static Dictionary<string, long> CalculateLackResources(Hashtable ht)
    {
        // Four slots are reserved up front; the dictionary grows if more resource kinds are
        // missing.
        Dictionary<string, long> dictRet = new Dictionary<string, long>(4);
        int gold_cost = 0;
        Hashtable ret = new Hashtable();
        List<ShopStaticInfo> shopInfos = new List<ShopStaticInfo>();
        ArrayList itemList = new ArrayList();

        //资源
        if (ht.ContainsKey("resources"))
        {
            Hashtable resourcesCost = ht["resources"] as Hashtable;

            ItemType tempItemType = ItemType.Invalid;

            long temp = 0;

            DB.CityData cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);

            IDictionaryEnumerator iter = resourcesCost.GetEnumerator();
            while (iter.MoveNext())
            {
                CityResourceInfo.ResourceType cityResourceType = DB.CityResourceInfo.ResourceType.FOOD;
                tempItemType = (ItemType)(int)iter.Key;
                switch (tempItemType)
                {
                    case ItemType.food:
                        cityResourceType = DB.CityResourceInfo.ResourceType.FOOD;
                        break;
                    case ItemType.wood:
                        cityResourceType = DB.CityResourceInfo.ResourceType.WOOD;
                        break;
                    case ItemType.silver:
                        cityResourceType = DB.CityResourceInfo.ResourceType.SILVER;
                        break;
                    case ItemType.ore:
                        cityResourceType = DB.CityResourceInfo.ResourceType.ORE;
                        break;
                }
                // This shop lookup is not used in the result.
                shopInfos = Instance.GetCurrentSaleShopItems("shop", tempItemType);

                temp = long.Parse(iter.Value.ToString());
               
                long resource = (long)cityData.resources.GetCurrentResource(cityResourceType);

                if (tempItemType == ItemType.steel)
                {
                    resource = (long)PlayerData.inst.userData.currency.steel;
                }

                if (resource >= temp)
                {
                    tempItemType = ItemType.Invalid;
                    continue;
                }
                //计算UI资源图片地址

                string strTexturePath = string.Format("Texture/BuildingConstruction/{0}_icon", tempItemType.ToString());

                dictRet.Add(strTexturePath, temp - resource);

                tempItemType = ItemType.Invalid;
            }
        }
        return dictRet;
    }

    /// <summary>
    /// Maps each missing item's image path to how many more are needed, for entries of ht["items"]
    /// whose key is a shop internal id with both shop and item config. Unlike the cost methods it
    /// reads each value from the enumerator, so the keys may be of any type whose string form
    /// parses.
    /// </summary>
    public static Dictionary<string, int> CalculateLackItems(Hashtable ht)
    {
        Dictionary<string, int> dictRet = new Dictionary<string, int>(4);
        //资源
        if (ht.ContainsKey("items"))
        {
            Hashtable resourcesCost = ht["items"] as Hashtable;

            IDictionaryEnumerator iter = resourcesCost.GetEnumerator();
            while (iter.MoveNext())
            {
                string key = iter.Key.ToString();
                int count = int.Parse(iter.Value.ToString());
                int itemInnerID = -1;

                int.TryParse(key, out itemInnerID);
                if (itemInnerID > 0)
                {
                    ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(itemInnerID);
                    if (info != null && ConfigManager.inst.DB_Items.GetItem(info.Item_InternalId) != null)
                    {
                        int have_count = Instance.GetItemCount(info.Item_InternalId);
                        //计算UI资源图片地址
                        ItemStaticInfo item_info = ConfigManager.inst.DB_Items.GetItem(info.Item_InternalId);
                        int left_count = count;
                        string strTexturePath = item_info.ImagePath;
                        // When two shop entries share an image path, only the first one met is
                        // recorded. Example: 4 needed with 1 owned records 3; owning 4 or more
                        // records nothing.
                        if (have_count < left_count && !dictRet.ContainsKey(strTexturePath))
                        {
                            dictRet.Add(strTexturePath, left_count - have_count);
                        }
                    }
                }

            }
        }
        return dictRet;
    }

    /// <summary>
    /// Greedily picks goods until their combined item Value covers left, adding each chosen good's
    /// shop price to cost. Each pass takes the first good in list order whose Value alone covers
    /// what remains, or the last good if none does. Example: values [300, 3600] and left 5000: the
    /// first pass takes 3600 (left 1400), the second takes 3600 again (left -2200), so two copies
    /// are priced. A null or empty list returns with nothing added.
    /// </summary>
    private static void AddToList(List<ShopStaticInfo> list, ref ArrayList addToList, int left, ref int cost)
    {
        if (list == null || list.Count == 0)
            return;

        int dummyTime = 0;
        while (left > 0)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(list[i].Item_InternalId);

                dummyTime = (int)item.Value;
                if (dummyTime >= left)
                {
					// Speedup goods are priced but not added; other goods are added by shop
					// internal id.
					if (item.Type != ItemType.speedup)
					{
						addToList.Add(list[i].internalId);
					}
                    left -= dummyTime;
                    cost = cost + Instance.GetShopItemPrice(list[i].ID);
                    break;
                }
                else if (i == list.Count - 1)
                {
                    //剩下的得用i这个来减去才可以计算
					if (item.Type != ItemType.speedup)
					{
						addToList.Add(list[i].internalId);
					}
                    left -= dummyTime;
                    cost = cost + Instance.GetShopItemPrice(list[i].ID);
                    break;
                }
            }
        }

    }
    /// <summary>
    /// Buys an item through the seven-day event action. The reward animation is queued and played
    /// before the request is sent, so it shows even if the server later refuses.
    /// </summary>
    public void BuySevenDayItem(int itemId, int amount = 1, Hashtable extra = null, System.Action<bool, object> callback = null)
    {
        var info = ConfigManager.inst.DB_Items.GetItem(itemId);

        RewardsCollectionAnimator.Instance.Clear();

        // The config lookup result is used without a null check here and in the callback below.
        ItemRewardInfo.Data data = new ItemRewardInfo.Data() { count = amount, icon = info.ImagePath };
        RewardsCollectionAnimator.Instance.items.Add(data);

        RewardsCollectionAnimator.Instance.CollectItems(true);

        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("item_id", itemId);
        postData.Add("amount", amount);
        // Caller extras are copied only for keys not already present, so uid, item_id and amount
        // cannot be overridden.
        if (extra != null)
        {
            IDictionaryEnumerator iter = extra.GetEnumerator();
            while (iter.MoveNext())
            {
                if (!postData.ContainsKey(iter.Key))
                {
                    postData[iter.Key] = iter.Value;
                }
            }
        }

        MessageHub.inst.GetPortByAction("sevenDays:buyItems").SendRequest(postData, (bool arg1, object arg2) =>
        {
            // On success the icon is written onto the toast config entry looked up by the same key
            // that AddBasicToast receives, then the purchase sound plays.
            if (arg1)
            {
                var ToastData = ConfigManager.inst.DB_Toast.GetData("toast_item_buy_item");
                ToastData.icon = info.ImagePath;
                AudioManager.Instance.PlaySound("sfx_item_buy", false);
                ToastManager.Instance.AddBasicToast("toast_item_buy_item", new string[] { "item_name", info.LocName, "num", amount.ToString() }).SetPriority(-1);
            }
            // The caller's callback runs after the toast handling, on failure as well as success.
            if (callback != null)
            {
                callback(arg1, arg2);
            }
        }, true);
    }
    /// <summary>
    /// Buys shop goods by shop internal id. When CheckCanBuyShopItem fails nothing is sent, no tip
    /// is shown and the callback is never called.
    /// </summary>
    public void BuyShopItem(int shopItemID, int amount = 1, Hashtable extra = null, System.Action<bool, object> callback = null)
    {
        ShopStaticInfo sinfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopItemID);
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(sinfo.Item_InternalId);
        if (CheckCanBuyShopItem(sinfo.ID))
        {

            RewardsCollectionAnimator.Instance.Clear();
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(sinfo.Item_InternalId);
            ItemRewardInfo.Data data = new ItemRewardInfo.Data() { count = amount, icon = itemInfo.ImagePath };
            RewardsCollectionAnimator.Instance.items.Add(data);
            RewardsCollectionAnimator.Instance.CollectItems(true);

            Hashtable postData = new Hashtable();
            postData.Add("uid", PlayerData.inst.uid);
            // The server receives the shop internal id as goods_id, not the string shop ID used
            // for the local checks.
            postData.Add("goods_id", sinfo.internalId);
            postData.Add("amount", amount);
            // current_world_id is sent only when it is positive.
            if (PlayerData.inst.userData.current_world_id > 0)
            {
                postData.Add("current_world_id", PlayerData.inst.userData.current_world_id);
            }
            if (extra != null)
            {
                IDictionaryEnumerator iter = extra.GetEnumerator();
                while (iter.MoveNext())
                {
                    if (!postData.ContainsKey(iter.Key))
                    {
                        postData[iter.Key] = iter.Value;
                    }
                }
            }

            // Unlike SellItem, this callback is also called on failure, with the server's flag and
            // payload.
            MessageHub.inst.GetPortByAction("Item:buyConsumableGoods").SendRequest(postData, (bool arg1, object arg2) =>
            {
                if (arg1)
                {
                    var ToastData = ConfigManager.inst.DB_Toast.GetData("toast_item_buy_item");
                    ToastData.icon = info.ImagePath;
                    AudioManager.Instance.PlaySound("sfx_item_buy", false);
                    ToastManager.Instance.AddBasicToast("toast_item_buy_item", new string[] { "item_name", info.LocName, "num", amount.ToString() }).SetPriority(-1);
                }
                if (callback != null)
                {
                    callback(arg1, arg2);
                }
            }, true);
        }

    }
    /// <summary>
    /// Runs the purchase checks in a fixed order and stops at the first failure, showing that
    /// failure's tip only when displayTip is true: limited sale ended, VIP level, alliance
    /// membership for alliance goods, required building level, alliance level, then currency.
    /// </summary>
    public bool CheckCanBuyShopItem(string shopItemID, bool displayTip = false)
    {
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData(shopItemID);
        // Limited_Sales_End_Time 0 means no sale deadline; a deadline exactly equal to the current
        // time still passes.
        if (info.Limited_Sales_End_Time > 0 &&
            info.Limited_Sales_End_Time < NetServerTime.inst.ServerTimestamp
        )
        {
            if (displayTip)
                DisplayTip("buy_shopitem_takeoffshlaves");
            return false;
        }
        if (info.Req_Vip_Level > PlayerData.inst.hostPlayer.VIPLevel)
        {
            if (displayTip)
                DisplayTip("buy_shopitem_failvip");
            return false;
        }
        if (info.Location == "alliance" && PlayerData.inst.allianceId <= 0)
        {
            if (displayTip)
                DisplayTip("buy_shopitem_nojoinalliance");
            return false;
        }
        if (!string.IsNullOrEmpty(info.Req_Id_1))
        {

            // Req_Id_1 names a building config whose type must exist in the city at or above that
            // config's level.
            BuildingInfo building_info = ConfigManager.inst.DB_Building.GetData(info.Req_Id_1);
            BuildingController building = CitadelSystem.inst.GetBuildingByType(building_info.Type);
            if (building == null || building.mBuildingItem.mLevel < building_info.Building_Lvl)
            {
                if (displayTip)
                    DisplayTip("buy_shopitem_nobuilding");
                return false;
            }
        }
        // Req_Id_2 of 0 or less means no alliance level requirement.
        if ((info.Req_Id_2 > 0) && info.Req_Id_2 > PlayerData.inst.allianceData.allianceLevel)
        {
            if (displayTip)
                DisplayTip("buy_shopitem_alliancelevel");
            return false;
        }

        // Affordability uses the discounted price from GetShopItemPrice, not the raw config price.
        int price = GetShopItemPrice(shopItemID);
        if (info.Currency_Buy_type == "gold")
        {
            if (price > PlayerData.inst.hostPlayer.Currency)
            {
                if (displayTip)
                    DisplayTip("buy_shopitem_noenoughgold");
                return false;
            }
        }
        else if (info.Currency_Buy_type == "loyalty")
        {
            // Loyalty goods are paid in honor; when allianceData is null this check is skipped and
            // the method returns true.
            DB.UserData user = DB.DBManager.inst.DB_User.Get(PlayerData.inst.uid);
            if (PlayerData.inst.allianceData != null && price > user.currency.honor)
            {
                if (displayTip)
                    DisplayTip("buy_shopitem_noenoughhonur");
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Resolves a shop internal id to its string ID and prices it through the overload below.
    /// </summary>
    public int GetShopItemPrice(int shopId)
    {
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopId);
        return GetShopItemPrice(info.ID);
    }
    /// <summary>
    /// Price after discount, rounded up. A discount of 0 means full price. Example: price 150 at
    /// discount 0.75 gives 112.5, rounded up to 113.
    /// </summary>
    public int GetShopItemPrice(string shopItemID)
    {
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData(shopItemID);
        int originPrice = info.Price;
        float discountRate = GetShopItemDiscount(shopItemID);
        if (discountRate == 0)
        {
            discountRate = 1;
        }
        originPrice = (int)System.Math.Ceiling(discountRate * originPrice);
        return originPrice;
    }
    /// <summary>
    /// Returns the limited-time discount only while the current time is strictly between its start
    /// and end and the rate is above 0; otherwise the base DisCount, which may itself be 0.
    /// </summary>
    public float GetShopItemDiscount(string shopItemID)
    {

        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData(shopItemID);
        float discount = info.DisCount;

        if (info.Limit_Discount_Start_Time < NetServerTime.inst.ServerTimestamp &&
            info.Limit_Discount_End_Time > NetServerTime.inst.ServerTimestamp &&
            info.Discount_In_Limit_Time > 0)
        {
            discount = info.Discount_In_Limit_Time;
        }
        return discount;
    }
    /// <summary>
    /// The three arguments are localization keys, turned into text before the one-button message
    /// box opens; the box has no OK callback.
    /// </summary>
    public void DisplayTip(string tip, string title = "shop_buy_failtitle", string label = "shop_buy_okbtlabel")
    {
        tip = ScriptLocalization.Get(tip, true);
        title = ScriptLocalization.Get(title, true);
        label = ScriptLocalization.Get(label, true);
        MessageBoxWith1Button.Parameter info = new MessageBoxWith1Button.Parameter();
        info.Title = title;
        info.Content = tip;
        info.Okay = label;
        info.OkayCallback = null;
        UIManager.inst.OpenPopup("MessageBoxWith1Button", info);
    }
    /// <summary>
    /// Returns how many of the sold item the player owns, by mapping the shop entry to its item and
    /// asking the item database.
    /// </summary>
    public int GetShopStaticQuanlity(string shopItemID)
    {
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData(shopItemID);
        ItemStaticInfo item_info = ConfigManager.inst.DB_Items.GetItem(info.Item_InternalId);

        return DB.DBManager.inst.DB_Item.GetQuantity(item_info.internalId);
    }
    /// <summary>
    /// Sends shop goods as a gift to the player's alliance. Without an alliance, or when
    /// CheckCanBuyShopItem fails, it returns silently and the callback is not called.
    /// </summary>
    public void BuyAllianceGift(string shopItemID, int amount = 1, Hashtable extra = null, Action<bool, object> callback = null)
    {
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData(shopItemID);
        if (PlayerData.inst.allianceId <= 0)
        {
            return;
        }
        if (CheckCanBuyShopItem(info.ID))
        {
            Hashtable postData = new Hashtable();
            postData.Add("uid", PlayerData.inst.uid);
            // his_uid carries the alliance id.
            postData.Add("his_uid", PlayerData.inst.allianceId);
            postData.Add("amount", amount);
            // Unlike BuyShopItem, goods_id here is the string shop ID.
            postData.Add("goods_id", shopItemID);
            if (PlayerData.inst.userData.current_world_id > 0)
            {
                postData.Add("current_world_id", PlayerData.inst.userData.current_world_id);
            }
            if (extra != null)
            {
                IDictionaryEnumerator iter = extra.GetEnumerator();
                while (iter.MoveNext())
                {
                    if (!postData.ContainsKey(iter.Key))
                    {
                        postData[iter.Key] = iter.Value;
                    }
                }
            }

            MessageHub.inst.GetPortByAction("Item:buyConsumableGoodsAsGift").SendRequest(postData, callback, true);

        }
    }

    /// <summary>
    /// An item can be used straight from the store only if its config allows use and its type is
    /// none of the seven excluded here.
    /// </summary>
    public static bool CanShopItemBeUsedInStore(ShopStaticInfo shopInfo)
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);

        bool isCanBeUsedInStore = item.CanUse &&
                  item.Type != ItemType.marchrecall &&
                  item.Type != ItemType.speedup &&
                  item.Type != ItemType.marchspeed &&
                  item.Type != ItemType.targetteleport &&
                  item.Type != ItemType.buildingdeconstruct &&
                  item.Type != ItemType.buildingrelocate &&
                  item.Type != ItemType.rename;
        return isCanBeUsedInStore;
    }

    /// <summary>
    /// Bag use follows the item's CanUse flag, except boss summoners and treasure maps, which also
    /// need a player who is neither foreigner nor IsPit.
    /// </summary>
    public static bool CanUseInItemBag(int item_id)
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(item_id);
        bool ret = item.CanUse;
        switch (item.Type)
        {
            case ItemType.boss_summoner:
            case ItemType.treasure_map:

                UserData ud = PlayerData.inst.userData;
                return !ud.IsForeigner && ret && !ud.IsPit;
            default:
                return ret;
        }
    }

    /// <summary>
    /// Returns the item config's RemainTime, or 0 when the id has no item config.
    /// </summary>
    public static int GetItemLeftCdTime(int itemId)
    {
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (info != null)
        {
            return info.RemainTime;
        }
        return 0;
    }


    /// <summary>
    /// 根据道具类型筛选掉龙的道具
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static bool IsDragonItemUse(int item_id)
    {
        // Dragon rename, experience, dark and light items are usable only once the player has
        // dragon data; every other type passes.
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(item_id);
        bool isUse = true;
        switch (item.Type)
        {
            case ItemType.dragonrename:
            case ItemType.dragonexp:
            case ItemType.dragondark:
            case ItemType.dragonlight:
                isUse = PlayerData.inst.dragonData != null;
                break;
        }
        return isUse;
    }

    /// <summary>
    /// 根据道具类型筛选掉武将骑士的道具
    /// </summary>
    /// <param name="item_id"></param>
    /// <returns></returns>
    public static bool IsDragonKnightItemUse(int item_id)
    {
        // Dragon knight experience and rename items need dragon knight data; every other type
        // passes.
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(item_id);
        bool isUse = true;
        switch (item.Type)
        {
            case ItemType.dragon_knight_xp:
            case ItemType.dragon_knight_rename:
                isUse = PlayerData.inst.dragonKnightData != null;
                break;
        }
        return isUse;
    }

    /// <summary>
    /// 获取物品数量
    /// </summary>
    /// <param name="itemInternalId"></param>
    /// <returns></returns>
    public int GetItemCount(int itemInternalId)
    {
        // Quantity held in the bag for an item internal id, read from the item database.
        return DBManager.inst.DB_Item.GetQuantity(itemInternalId);
    }

    /// <summary>
    /// Owned count of the item sold by the shop entry with this string ID, or 0 when no such entry
    /// exists.
    /// </summary>
    public int GetItemCountByShopID(string shopID)
    {
        var shopInfo = ConfigManager.inst.DB_Shop.GetShopData(shopID);
        if(shopInfo == null)
        {
            return 0;
        }
        return GetItemCount(shopInfo.Item_InternalId);
    }

    /// <summary>
    /// Same as above but looked up by shop internal id.
    /// </summary>
    public int GetItemCountByShopID(int shopInternalId)
    {
        var shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopInternalId);
        if(shopInfo == null)
        {
            return 0;
        }
        return GetItemCount(shopInfo.Item_InternalId);
    }

	/// <summary>
	/// Resolves the string item id to its internal id first; an unknown id gives 0.
	/// </summary>
	public int GetItemCount(string itemId)
	{
		int count = 0;

		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);

		if (info != null)
		{
			count = DB.DBManager.inst.DB_Item.GetQuantity(info.internalId);
		}

		return count;
	}

    /// <summary>
    /// Resolves the shop entry's item and uses it through UseItem; note the argument order differs
    /// from the int overload it calls.
    /// </summary>
    public void UseItemByShopItemID(string shopId, Hashtable extra = null, System.Action<bool, object> callback = null, int useCount = 1)
    {
        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopData(shopId);
        ItemStaticInfo ItemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        UseItem(ItemInfo.internalId, useCount, extra, callback);
    }

    /// <summary>
    /// String-id form of UseItem; it only reorders arguments and maps the id to the internal id.
    /// </summary>
    public void UseItem(string itemID, Hashtable extra = null, System.Action<bool, object> callback = null, int useCount = 1)
    {
        ItemStaticInfo ItemInfo = ConfigManager.inst.DB_Items.GetItem(itemID);
        UseItem(ItemInfo.internalId, useCount, extra, callback);
    }
    /// <summary>
    /// An item is usable only when the stronghold level is at least the item's RequireLev.
    /// </summary>
    public bool CheckCanUse(int item_id)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
        return CityManager.inst.mStronghold.mLevel >= itemInfo.RequireLev;
    }
    /// <summary>
    /// Uses useCount of an owned item. A failed level check shows a toast and returns; if the bag
    /// has no record or fewer than useCount, nothing is sent and the callback is not called.
    /// </summary>
    public void UseItem(int itemInternalId, int useCount, Hashtable extra, System.Action<bool, object> callback)
    {
        DB.ConsumableItemData item = DBManager.inst.DB_Item.Get(itemInternalId);
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemInternalId);
        if (!CheckCanUse(itemInternalId))
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("num", info.RequireLev.ToString());
            // The required level is passed as the "num" parameter of the localized tip.
            string content = ScriptLocalization.GetWithPara("toast_item_requirement_tip",param, true);
            UIManager.inst.toast.Show(content, null, 4, false);
            return;
        }
        if (item != null)
        {
            Hashtable postData = new Hashtable();
            postData.Add("uid", PlayerData.inst.uid);
            postData.Add("item_id", itemInternalId);
            postData.Add("city_id", PlayerData.inst.cityId);
            postData.Add("amount", useCount);
            if (PlayerData.inst.userData.current_world_id > 0)
            {
                postData.Add("current_world_id", PlayerData.inst.userData.current_world_id);
            }
            if (extra != null)
            {
                IDictionaryEnumerator iter = extra.GetEnumerator();
                while (iter.MoveNext())
                {
                    if (!postData.ContainsKey(iter.Key))
                    {
                        postData[iter.Key] = iter.Value;
                    }
                }
            }
            if (item.quantity >= useCount)
            {
                // The quantity check runs locally before sending, so the server only sees requests
                // the client believes it can cover.
                MessageHub.inst.GetPortByAction("Item:useConsumableItem").SendRequest(postData, (bool ret, object data) =>
                {
                    if (ret)
                    {
                        // Chest results open a popup with the raw server payload; equipment gem
                        // results open a popup built from the item id and used count.
                        if (info.Type == ItemType.chest)
                        {
                            UIManager.inst.OpenPopup("ChestItemDetailPopup", new ChestItemDetailPopup.Parameter()
                            {
                                result = data
                            });
                        }
                        else if (info.Type == ItemType.equipment_gem)
                        {
                            UIManager.inst.OpenPopup("Gem/GemUsedDetailPopup", new GemUsedDetailPopup.Parameter()
                            {
                                itemId = item.internalId,
                                itemCount = useCount
                            });
                        }
                        // The item-use toast and sound follow any popup and run for every item
                        // type on success.
                        var ToastData = ConfigManager.inst.DB_Toast.GetData("toast_item_use_item");
                        ToastData.icon = info.ImagePath;

                        ToastManager.Instance.AddBasicToast("toast_item_use_item", new string[] { "item_name", info.LocName, "num", useCount.ToString() }).SetPriority(-1);

                        AudioManager.Instance.PlaySound("sfx_item_use", false);
                    }
                    // The callback runs on failure as well as success.
                    if (callback != null)
                    {
                        callback(ret, data);
                    }

                }, true);
            }
        }
    }
    /// <summary>
    /// Reorders arguments to reach the int overload further down, which takes amount before extra
    /// and callback.
    /// </summary>
    public void BuyAndUseShopItem(int shopInternalId, System.Action<bool, object> callback = null, Hashtable extra = null, int amount = 1)
    {
        BuyAndUseShopItem(shopInternalId, amount, extra, callback);
    }
    /// <summary>
    /// Maps the string shop ID to its internal id; the shop entry is used without a null check.
    /// </summary>
    public void BuyAndUseShopItem(string shopID, Hashtable extra = null, System.Action<bool, object> callback = null, int amount = 1)
    {
        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopData(shopID);
        BuyAndUseShopItem(shopInfo.internalId, amount, extra, callback);
    }
    /// <summary>
    /// Lists bag records whose item config type matches; Invalid returns null rather than an empty
    /// list.
    /// </summary>
    public List<ConsumableItemData> GetSpeedUpItemsByType(ItemBag.ItemType speedupType)
    {
        if (speedupType == ItemType.Invalid)
        {
            return null;
        }
        List<ConsumableItemData> ret = new List<ConsumableItemData>();
        var enumer = DBManager.inst.DB_Item.Datas.GetEnumerator();
        while (enumer.MoveNext())
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)enumer.Current.Key);
            if (info == null)
            {
                // Bag records with no item config are logged and skipped.
                D.error("can not found item ! internal id is " + (int)enumer.Current.Key);
                continue;
            }
            if (info.Type == speedupType)
            {
                ret.Add(enumer.Current.Value);
            }
        }
        return ret;
    }


    /// <summary>
    /// Shortcut for the generic speedup type only; the specific speedup types need the overload
    /// below.
    /// </summary>
    public List<ConsumableItemData> GetSpeedUpItems()
    {
        return GetSpeedUpItemsByType(ItemType.speedup);

    }


    /// <summary>
    /// Same as GetSpeedUpItemsByType, including the null result for Invalid.
    /// </summary>
    public List<ConsumableItemData> GetSpeedUpItems(ItemBag.ItemType itemType)
    {
        return GetSpeedUpItemsByType(itemType);
    }

    /// <summary>
    /// Hero bags get equipment scrolls, dragon knight bags get their own scrolls; any other BagType
    /// gives an empty list. Records without item config are skipped without a log here.
    /// </summary>
    public List<ConsumableItemData> GetConsumableScrollItems(BagType bagType)
    {
        List<ConsumableItemData> ret = new List<ConsumableItemData>();
        var enumer = DBManager.inst.DB_Item.Datas.GetEnumerator();
        while (enumer.MoveNext())
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)enumer.Current.Key);
            if (info != null)
            {
                if (bagType == BagType.Hero && info.Type == ItemType.equipment_scroll)
                    ret.Add(enumer.Current.Value);
                else if (bagType == BagType.DragonKnight && info.Type == ItemType.dk_equipment_scroll)
                    ret.Add(enumer.Current.Value);
            }
        }
        return ret;
    }

    /// <summary>
    /// Same split as the scroll lookup, for scroll chips; unknown items are logged as warnings.
    /// </summary>
    public List<ConsumableItemData> GetConsumableScrollChipItems(BagType bagType)
    {
        List<ConsumableItemData> ret = new List<ConsumableItemData>();
        var enumer = DBManager.inst.DB_Item.Datas.GetEnumerator();
        while (enumer.MoveNext())
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)enumer.Current.Key);
            if (info == null)
            {
                D.warn("itemInfo not foud ! id =" + (int)enumer.Current.Key);
                continue;
            }

            if (bagType == BagType.Hero && info.Type == ItemType.equipment_scroll_chip)
                ret.Add(enumer.Current.Value);
            else if (bagType == BagType.DragonKnight && info.Type == ItemType.dk_equipment_scroll_chip)
                ret.Add(enumer.Current.Value);
        }
        return ret;
    }

    /// <summary>
    /// Same split again, for equipment materials.
    /// </summary>
    public List<ConsumableItemData> GetConsumableEquipmentMaterialItems(BagType bagType)
    {
        List<ConsumableItemData> ret = new List<ConsumableItemData>();
        var enumer = DBManager.inst.DB_Item.Datas.GetEnumerator();
        while (enumer.MoveNext())
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)enumer.Current.Key);
            if (info == null)
            {
                D.warn("itemInfo not foud ! id =" + (int)enumer.Current.Key);
                continue;
            }

            if (bagType == BagType.Hero && info.Type == ItemType.equipment_material)
                ret.Add(enumer.Current.Value);
            else if (bagType == BagType.DragonKnight && info.Type == ItemType.dk_equipment_material)
                ret.Add(enumer.Current.Value);
        }
        return ret;
    }

    /// <summary>
    /// Reads from item config, so it lists every defined VIP item, owned or not.
    /// </summary>
    public List<ItemStaticInfo> GetVIPItems()
    {
        return ConfigManager.inst.DB_Items.GetItemListByType(ItemType.vip);
    }

    /// <summary>
    /// Every defined steel item from config, regardless of bag contents.
    /// </summary>
    public List<ItemStaticInfo> GetSteelItems()
    {
        return ConfigManager.inst.DB_Items.GetItemListByType(ItemType.steel);
    }

    /// <summary>
    /// Every defined VIP point item from config.
    /// </summary>
    public List<ItemStaticInfo> GetVIPPointItems()
    {
        return ConfigManager.inst.DB_Items.GetItemListByType(ItemType.vippoint);
    }

    /// <summary>
    /// Every defined boost item from config.
    /// </summary>
    public List<ItemStaticInfo> GetBoostItems()
    {
        return ConfigManager.inst.DB_Items.GetItemListByType(ItemType.boost);
    }
    /// <summary>
    /// 获取不在商店出售的加速道具
    /// </summary>
    /// <returns></returns>
    public List<ConsumableItemData> GetItemsNoInShop(ItemBag.ItemType speedupType= ItemType.Invalid)
    {
        // Keeps bag records whose item has no shop entry or whose shop entry's Value is not 1,
        // optionally limited to one item type; Invalid means every type.
        List<ConsumableItemData> ret = new List<ConsumableItemData>();
        var enumer = DBManager.inst.DB_Item.Datas.GetEnumerator();
        while (enumer.MoveNext())
        {
            ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(enumer.Current.Value.internalId);

            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem((int)enumer.Current.Key);

            //如果是赌博的话不显示
            if (shopInfo == null || shopInfo.Value != 1)
            {
                if (speedupType==ItemType.Invalid || info.Type == speedupType)
                    ret.Add(enumer.Current.Value);
            }

        }
        return ret;
    }

    /// <summary>
    /// Buys and immediately uses shop goods in one request. The item's level requirement is checked
    /// before the purchase checks, and either failure stops the method without calling the
    /// callback.
    /// </summary>
    public void BuyAndUseShopItem(int shopInternalId, int amount = 1, Hashtable extra = null, System.Action<bool, object> callback = null)
    {
        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopInternalId);
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        if (!CheckCanUse(item.internalId))
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("num", item.RequireLev.ToString());
            string content = ScriptLocalization.GetWithPara("toast_item_requirement_tip", param, true);
            UIManager.inst.toast.Show(content, null, 4, false);
            return;
        }
        if (CheckCanBuyShopItem(shopInfo.ID))
        {
            Hashtable postData = new Hashtable();
            postData.Add("uid", PlayerData.inst.uid);
            postData.Add("goods_id", shopInternalId);
            postData.Add("city_id", PlayerData.inst.cityId);
            postData.Add("amount", amount);
            // is_mod is 1 only when the player is a moderator with mod mode switched on.
            bool isModer = PlayerData.inst.moderatorInfo.IsModerator && PlayerData.inst.moderatorInfo.OpenModMode;
            postData.Add("is_mod", isModer ? 1 : 0);
            if (PlayerData.inst.userData.current_world_id > 0)
            {
                postData.Add("current_world_id", PlayerData.inst.userData.current_world_id);
            }
            if (extra != null)
            {
                IDictionaryEnumerator iter = extra.GetEnumerator();
                while (iter.MoveNext())
                {
                    if (!postData.ContainsKey(iter.Key))
                    {
                        postData[iter.Key] = iter.Value;
                    }
                }
            }

            MessageHub.inst.GetPortByAction("Item:buyAndUseConsumableGoods").SendRequest(postData, (bool ret, object data) =>
            {
                if (ret)
                {
                    // Chest results open the chest popup with the server payload; unlike UseItem,
                    // no gem popup and no sound follow.
                    if (item.Type == ItemType.chest)
                    {
                        UIManager.inst.OpenPopup("ChestItemDetailPopup", new ChestItemDetailPopup.Parameter()
                        {
                            result = data
                        });
                    }
                    var ToastData = ConfigManager.inst.DB_Toast.GetData("toast_item_use_item");
                    ToastData.icon = item.ImagePath;
                    ToastManager.Instance.AddBasicToast("toast_item_use_item", new string[] { "item_name", item.LocName, "num", amount.ToString() }).SetPriority(-1);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            }, true);
        }


    }


    /// <summary>
    /// 当前的物品是否是新的
    /// </summary>
    /// <returns><c>true</c> if this instance is new item the specified itemId; otherwise, <c>false</c>.</returns>
    /// <param name="itemId">Item identifier.</param>
    public bool IsNewItem(int itemId)
    {
        // True when the item is flagged as newly gained.
        return newItems.IndexOf(itemId) > -1;
    }
    /// <summary>
    /// 是否包含新的道具缓存
    /// </summary>
    /// <returns><c>true</c> if this instance had new items; otherwise, <c>false</c>.</returns>
    public bool HadNewItems()
    {
        // True while at least one item is flagged.
        return newItems.Count > 0;
    }
    /// <summary>
    /// 清除道具标记
    /// </summary>
    public void ClearNewItems()
    {
        // Clears every flag and notifies listeners even if nothing was flagged.
        newItems.Clear();
        if (OnNewItemChange != null)
        {
            OnNewItemChange();
        }
    }
    /// <summary>
    /// Unflags one item without raising OnNewItemChange, unlike OnRemoveHandler.
    /// </summary>
    public void RemoveNew(int itemId)
    {
        if (newItems.Contains(itemId))
        {
            newItems.Remove(itemId);
        }
    }
    /// <summary>
    /// Adds the flag once but notifies on every call, including for an item already flagged.
    /// </summary>
    public void MarkNewItem(int itemId)
    {
        if (!newItems.Contains(itemId))
        {
            newItems.Add(itemId);
        }
        if (OnNewItemChange != null)
        {
            OnNewItemChange();
        }
    }
    /// <summary>
    /// 道具里面缓存新的道具的缓存
    /// </summary>
    List<int> newItems = new List<int>();

    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize()
    {
        // Call once per Dispose; each call adds another set of database handlers.
        AddEventHandler();
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public void Dispose()
    {
        // Removes the handlers added by Initialize; the new-item flags themselves are kept.
        RemoveEventHandler();
    }
    /// <summary>
    /// 添加事件
    /// </summary>
    private void AddEventHandler()
    {
        // All three item database events feed the new-item flags, keyed by item internal id.
        DBManager.inst.DB_Item.onDataCreated += OnCreateHandler;
        DBManager.inst.DB_Item.onDataUpdated += OnUpdateHandler;
        DBManager.inst.DB_Item.onDataRemoved += OnRemoveHandler;
    }

    /// <summary>
    /// A removed item loses its flag, and listeners are told only if it had one.
    /// </summary>
    private void OnRemoveHandler(int itemId)
    {
        if (newItems.Contains(itemId))
        {
            newItems.Remove(itemId);
            if (OnNewItemChange != null)
            {
                OnNewItemChange();
            }
        }
    }

    /// <summary>
    /// Only updates that increase a record's quantity flag the item, and only when its config is
    /// missing or marks it InStore.
    /// </summary>
    private void OnUpdateHandler(int itemId)
    {
        DB.ConsumableItemData item = DBManager.inst.DB_Item.Get(itemId);
        if (item == null)
        {
            return;
        }
        if (item.IsIncrease)
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);

            if (info != null && !info.InStore) return;
            MarkNewItem(itemId);
        }
    }

    /// <summary>
    /// A newly created record is flagged unless its item config says it is not InStore; a missing
    /// config still flags it.
    /// </summary>
    private void OnCreateHandler(int itemId)
    {
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (info != null && !info.InStore) return;
        MarkNewItem(itemId);
    }

    /// <summary>
    /// Declared for listeners of on-sale list changes; Process and InitShowShelves do not raise it.
    /// </summary>
    public event System.Action OnCurrentSaleShopItemUpdate;

    /// <summary>
    /// Raised by MarkNewItem, ClearNewItems and OnRemoveHandler.
    /// </summary>
    public event System.Action OnNewItemChange;


    /// <summary>
    /// Goods currently on sale, kept by InitShowShelves and Process; null before the first build
    /// and after StopSyncTime.
    /// </summary>
    List<ShopStaticInfo> _CurrentSaleShopItem;
    /// <summary>
    /// Goods whose sale start is still ahead; Process moves them into the on-sale list when it
    /// arrives.
    /// </summary>
    List<ShopStaticInfo> _WillStaleShopItems;
    /// <summary>
    /// Goods with a future limited-sale end; Process takes them off sale once that end passes.
    /// </summary>
    List<ShopStaticInfo> _WillTakeOffShelves;
    /// <summary>
    /// 删除事件
    /// </summary>
    private void RemoveEventHandler()
    {
        // Must use the same handler methods as AddEventHandler for the removals to take effect.
        DBManager.inst.DB_Item.onDataCreated -= OnCreateHandler;
        DBManager.inst.DB_Item.onDataUpdated -= OnUpdateHandler;
        DBManager.inst.DB_Item.onDataRemoved -= OnRemoveHandler;
    }

    public void SellItem(int itemID,int count, Action<bool, object> callback = null)
    {
        Hashtable ht = new Hashtable();
        ht.Add("item_id", itemID);
        ht.Add("amount", count);
        // The callback runs only on success; a failed sale calls nothing back.
        MessageHub.inst.GetPortByAction("Blacksmith:sellItem").SendRequest(ht, (ret, data) => { if (ret && callback != null) callback(ret, data); }, true);
    }
    #endregion
}
