/*
 * Answers gem questions for the UI and sends gem actions to the server. The questions cover bag
 * space, level chains, experience and grouping for display. Level questions walk the equipment-gem
 * config table, where each entry points to the next through nextLevelId, and a lookup that finds
 * no config marks the end of the chain. Embed, Destroy, Reclaim, BuyAndReclaim and Upgrade build a
 * Hashtable of arguments and pass the caller's callback on, either to a server action or to the
 * item bag. Init and Dispose must be called as a pair, because each Init adds one more
 * OnGameModeReady handler.
 */
using System.Collections.Generic;
using System.Collections;

using System.Text;
using DB;

public class GemManager
{
    #region Singleton Pattern
    public GemManager()
    { }
    /// <summary>
    /// Created when the class is first used, so Instance is never null. The constructor is still
    /// public, so other instances can exist beside it.
    /// </summary>
    private static GemManager instance = new GemManager();
    public static GemManager Instance
    {
        get { return instance; }
    }
    #endregion

    #region Life Cycle
    public void Init()
    {
        GameEngine.Instance.OnGameModeReady += OnGameModeReady;
    }
    public void Dispose()
    {
        GameEngine.Instance.OnGameModeReady -= OnGameModeReady;
    }
    void OnGameModeReady()
    {
    }
    #endregion

    #region Data Utility
    public int GetGemBagCapacity()
    {
        // Capacity comes from the "max_gem_number" game config entry, and is 0 when that entry is
        // missing.
        GameConfigInfo gccfg = ConfigManager.inst.DB_GameConfig.GetData("max_gem_number");
        if (gccfg != null)
        {
            return gccfg.ValueInt;
        }
        return 0;
    }

    /// <summary>
    /// 可容纳的宝石数量
    /// 可容纳的等于总数量 - 已经使用的
    /// </summary>
    public int GetGemBagLeftCapacity(GemConstant.SlotType slotType)
    {
        List<GemData> normalGemList = DBManager.inst.DB_Gems.GetNotInlaidGemList(slotType);
        List<GemData> expGemList = DBManager.inst.DB_Gems.GetExpGemList(slotType);
        // Exp gems are subtracted from the non-inlaid count, so they do not take up space. For
        // example, capacity 100 with 30 non-inlaid gems, 5 of them exp, gives 100 - 25 = 75. The
        // result can drop below zero.
        int usedCount = normalGemList.Count - expGemList.Count;
        int totalCount = GetGemBagCapacity();
        int leftCapacity =  totalCount - usedCount;
        return leftCapacity;
    }
    /// <summary>
    /// 背包宝石满了
    /// </summary>
    public bool IsGemBagFull(GemConstant.SlotType slotType)
    {
        return GetGemBagLeftCapacity(slotType) <= 0;
    }
    /// <summary>
    /// 满级
    /// </summary>
    public bool IsGemMaxLevel(int gemConfigId)
    {
        ConfigEquipmentGemInfo nextGemInfo = GetNextLevelGemConfig(gemConfigId);
        // True when the next level has no config, and also when gemConfigId itself has none,
        // because GetNextLevelGemConfig returns null in both cases.
        return nextGemInfo == null;
    }
    public ConfigEquipmentGemInfo GetNextLevelGemConfig(int gemConfigId)
    {
        int curId = gemConfigId;
        ConfigEquipmentGemInfo curConfig = ConfigManager.inst.DB_EquipmentGem.GetData(curId);
        if (curConfig == null)
        {
            return null;
        }
        int nextId = curConfig.nextLevelId;
        ConfigEquipmentGemInfo nextConfig = ConfigManager.inst.DB_EquipmentGem.GetData(nextId);
        return nextConfig;
    }
    //经验宝石？
    public bool IsExpGem(GemData gemData)
    {
        if (gemData == null)
        {
            return false;
        }
        return gemData.GemType == GemConstant.GemType.EXP;
    }
    public long GetGemTotalExp(GemData gemData)
    {
        long totalExp = 0;
        if (gemData == null)
        {
            return totalExp;
        }
        ConfigEquipmentGemInfo configData = ConfigManager.inst.DB_EquipmentGem.GetData(gemData.ConfigId);
        if(configData == null)
        {
            return 0;
        }
        // A gem's worth is its own accumulated Exp plus the expContain of its config, and it
        // counts as 0 when the gem or its config is missing.
        totalExp = gemData.Exp + configData.expContain;
        return totalExp;
    }
    public long GetGemListTotalExp(List<GemData> list)
    {
        if(list == null)
        {
            return 0;
        }
        long totalExp = 0;
        foreach(var item in list)
        {
            totalExp += GetGemTotalExp(item);
        }
        return totalExp;
    }

    /// <summary>
    /// 经验宝石升级后的信息
    /// </summary>
    public bool GetLeveledUpGemInfo(GemData gemData, long addExp,ref ConfigEquipmentGemInfo gemConfig, ref long curExp,ref bool isMaxLevel)
    {
        if(gemData == null)
        {
            return false;
        }
        // gemConfig, curExp and isMaxLevel are written back through ref, so the caller sees the
        // level reached and the leftover experience. isMaxLevel is only assigned inside the loop.
        // If no level is gained, it keeps whatever value the caller passed in.
        gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemData.ConfigId);
        if (gemConfig == null)
        {
            return false;
        }
        curExp = gemData.Exp + addExp;
        long requireExp = gemConfig.expReqToNext;
        // Example: Exp 50 plus 80 gives 130. With 100 needed for the next level, the gem moves up
        // one level and 30 is left over, which is then compared against the new level's
        // expReqToNext.
        while (curExp >= requireExp)
        {
            if(gemConfig.nextLevelId > 0)
            {
                //如果有下一级
                isMaxLevel = false;
                gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemConfig.nextLevelId);
                if(gemConfig == null)
                {
                    D.error("GetLeveledUpGemInfo error, gem config is null");
                    return false;
                }
                curExp -= requireExp;
                requireExp = gemConfig.expReqToNext;
            }
            else
            {
                //最高等级了
                isMaxLevel = true;
                // On reaching the top level, curExp still holds the unspent excess, which is not
                // reduced further.
                return true;
            }
            
        }
        return true;
    }
    /// <summary>
    /// 再加上经验后，是否会达到宝石的最高等级
    /// </summary>
    public bool WillGemReachMaxLevel(GemData gemData, long addExp)
    {
        if (gemData == null)
        {
            D.error("IsGemFullExp error, gemData is null");
            return false;
        }
        // IsGemMaxLevel also returns true when the gem's config is missing, so such a gem is
        // reported as already at max level.
        if (IsGemMaxLevel(gemData.ConfigId))
        {
            //自己就是满级
            return true;
        }
        ConfigEquipmentGemInfo gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemData.ConfigId);
        if(gemConfig == null)
        {
            D.error("IsGemFullExp error, gem config is null");
            return false;
        }
        long totalExp = gemData.Exp + addExp;
        long requireExp = gemConfig.expReqToNext;
        // Each pass moves to the next config and stops as soon as that level has no successor.
        // Example: levels needing 100 then 200, Exp 20 and addExp 300 gives 320. That reaches
        // level two with 220 left, and if level two is then the top, the result is true.
        while(totalExp >= requireExp)
        {
            gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemConfig.nextLevelId);
            if(IsGemMaxLevel(gemConfig.internalId))
            {
                return true;
            }
            totalExp -= requireExp;
            requireExp = gemConfig.expReqToNext;
        }
        return false;
    }
    /// <summary>
    /// 展示多少经验才能升级到满级
    /// </summary>
    public long GetExpNeedToMaxLevel(GemData gemData)
    {
        if(IsGemMaxLevel(gemData.ConfigId))
        {
            return 0;
        }
        ConfigEquipmentGemInfo gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemData.ConfigId);
        // Starting from minus the current Exp subtracts progress already made. With steps of 100
        // and 200 and Exp 30, the result is -30 + 100 + 200 = 270.
        long maxExp = 0 - gemData.Exp;
        while(!IsGemMaxLevel(gemConfig.internalId))
        {
            maxExp += gemConfig.expReqToNext;
            gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemConfig.nextLevelId);
        } 
        return maxExp;
    }
    /// <summary>
    /// 获取宝石的文字描述
    /// </summary>
    public string GetGemBenefitsDescription(Benefits benefits)
    {
        if(benefits != null)
        {
            List<Benefits.BenefitValuePair> benefitsPairs = benefits.GetBenefitsPairs();
            StringBuilder description = new StringBuilder();
            foreach(var pair in benefitsPairs)
            {
                // Each benefit pair's text is followed by a newline, so a non-empty result ends
                // with a trailing newline.
                description.Append(string.Format("{0}\n", pair.ToString()));
            }
            return description.ToString();
        }
        return string.Empty;
    }
    public List<GemDataWrapper> GetGemDataWrapper(List<GemData> gemDatas)
    {
        // Normal gems are grouped by ConfigId into one wrapper each, kept at the position of the
        // first gem seen. Every exp or other gem gets its own wrapper with count 1.
        Dictionary<int, int> _count = new Dictionary<int, int>();
        List<GemDataWrapper> _gemDatas = new List<GemDataWrapper>();
        foreach(var data in gemDatas)
        {
            if(data.GemType == GemConstant.GemType.NORMAL)
            {
                if (_count.ContainsKey(data.ConfigId))
                {
                    _count[data.ConfigId] += 1;
                }
                else
                {
                    _count.Add(data.ConfigId, 1);
                    _gemDatas.Add(new GemDataWrapper(data, 1));
                }
            }
            else
            {
                _gemDatas.Add(new GemDataWrapper(data, 1));
            }
        } 
        // Counts are only final after the whole list has been seen, so a second pass copies them
        // into the grouped wrappers. Example: three normal gems of config 7 and one exp gem give
        // two wrappers, with counts 3 and 1.
        foreach(var data in _gemDatas)
        {
            if (data.GemData.GemType == GemConstant.GemType.NORMAL)
            {
                data.GemCount = _count[data.GemData.ConfigId];
            }
        }
        return _gemDatas;
    }

    public List<GemDataWrapper> GetGemDataWrapper(List<long> gemDBIds)
    {
        // A null list gives an empty result. Otherwise each database ID is looked up and the gems
        // are grouped by the overload above.
        if(gemDBIds == null)
        {
            return new List<GemDataWrapper>();
        }
        List<GemData> gemDatas = new List<GemData>();
        foreach(var id in gemDBIds)
        {
            gemDatas.Add(DBManager.inst.DB_Gems.GetGemData(id));
        }
        return GetGemDataWrapper(gemDatas);
    }
    #endregion

    public void Embed(GemData gemData, InventoryItemData inventoryData, int slotIndex, System.Action<bool, object> callback)
    {
        Hashtable args = new Hashtable();
        args["gem_id"] = gemData.ID;
        // The server tells inventories apart by number: 1 for the hero bag and 2 for any other bag
        // type.
        args["inventory_type"] = inventoryData.bagType == BagType.Hero ? 1 : 2;
        args["inventory_id"] = inventoryData.identifier.itemId;
        //从0开始
        args["slot_id"] = slotIndex;
        MessageHub.inst.GetPortByAction("UserGem:inlayGem").SendRequest(args, callback, true);
    }
    public void Destroy(InventoryItemData inventoryData, int slotIndex, System.Action<bool, object> callback)
    {
        Hashtable args = new Hashtable();
        args["inventory_type"] = inventoryData.bagType == BagType.Hero ? 1 : 2;
        args["inventory_id"] = inventoryData.identifier.itemId;
        args["slot_id"] = slotIndex;
        MessageHub.inst.GetPortByAction("UserGem:destroyGem").SendRequest(args, callback, true);

    }
    public void Reclaim(InventoryItemData inventoryData, int slotIndex, System.Action<bool, object> callback)
    {
        Hashtable args = new Hashtable();
        args["inventory_type"] = inventoryData.bagType == BagType.Hero ? 1 : 2;
        args["inventory_id"] = inventoryData.identifier.itemId;
        args["slot_id"] = slotIndex;
        // Reclaim is done by using the gemstone-reclaim shop item with these slot arguments, while
        // BuyAndReclaim buys that item first and then uses it.
        ItemBag.Instance.UseItemByShopItemID("shopitem_gemstone_reclaim", args, callback, 1);
    }
    public void BuyAndReclaim(InventoryItemData inventoryData, int slotIndex, System.Action<bool, object> callback)
    {
        Hashtable args = new Hashtable();
        args["inventory_type"] = inventoryData.bagType == BagType.Hero ? 1 : 2;
        args["inventory_id"] = inventoryData.identifier.itemId;
        args["slot_id"] = slotIndex;
        ItemBag.Instance.BuyAndUseShopItem("shopitem_gemstone_reclaim", args, callback, 1);
    }
    /// <summary>
    /// 升级宝石
    /// </summary>
    public void Upgrade(long mainGemId, List<long> ateGemIds, System.Action<bool, object> callback)
    {
        Hashtable args = new Hashtable();
        // The server receives the player's uid, the gem being upgraded, and the list of gem IDs it
        // consumes.
        args.Add("uid", PlayerData.inst.uid);
        args.Add("id", mainGemId);
        args.Add("ate_ids", ateGemIds);
        MessageHub.inst.GetPortByAction("UserGem:upgradeGem").SendRequest(args, callback, true);
    }
}
