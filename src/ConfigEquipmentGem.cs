/*
 * Holds the equipment gem table. BuildDB passes the raw Hashtable to ConfigParse, which fills one
 * map keyed by the string ID column and one keyed by internal id. BuildDB then walks the
 * internal-id map to build an item-id index and a list per slot type. The lookups read these maps,
 * while GetDatas and GetDatasBySlotType return new lists. Clear drops all four maps, so BuildDB
 * has to run again before any lookup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One row of the gem table; ConfigParse fills each Config field from its named column and reads
/// benefits through the custom parse path as a Benefits value.
/// </summary>
public class ConfigEquipmentGemInfo {
    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "item_id")]
    public int itemID;
    [Config(Name = "slot_type")]
    public GemConstant.SlotType slotType;
    [Config(Name = "level")]
    public int level;
    [Config(Name = "gem_type")]
    public GemConstant.GemType gemType;
    [Config(Name = "Benefits", CustomParse=true, CustomType=typeof(Benefits))]
    public Benefits benefits;
    [Config(Name = "exp_req_to_next")]
    public long expReqToNext;
    [Config(Name = "next_level_id")]
    public int nextLevelId;
    [Config(Name = "exp_contain")]
    public long expContain;
    [Config(Name = "handbook_id")]
    public int handbookId;
    /// <summary>
    /// Resolves the icon through the item table by itemID; an unknown item gives an empty string
    /// rather than null.
    /// </summary>
    public string IconPath
    {
        get
        {

            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemID);

            if (null == itemInfo)
            {
                return string.Empty;
            }

            return itemInfo.ImagePath;
        }
    }
};
public class ConfigEquipmentGem {
    private Dictionary<string, ConfigEquipmentGemInfo> datas;
    private Dictionary<int, ConfigEquipmentGemInfo> dicByUniqueId;
    private Dictionary<int, ConfigEquipmentGemInfo> dicByItemId;
    private Dictionary<GemConstant.SlotType, List<ConfigEquipmentGemInfo>> dicBySlotType;
    private ConfigParse parse = new ConfigParse();

    public ConfigEquipmentGem() {
    }

    public void BuildDB(object res) {
        // Parse fills both out maps, keyed by the "ID" column and by internal id; if res is not a
        // Hashtable it arrives here as null.
        this.parse.Parse<ConfigEquipmentGemInfo, string>(res as Hashtable, "ID", out this.datas, out this.dicByUniqueId);
        this.dicByItemId = new Dictionary<int, ConfigEquipmentGemInfo>();
        this.dicBySlotType = new Dictionary<GemConstant.SlotType, List<ConfigEquipmentGemInfo>>();

        using (Dictionary<int, ConfigEquipmentGemInfo>.Enumerator etor
            = this.dicByUniqueId.GetEnumerator()) {
            while (etor.MoveNext()) {
                int itemID = etor.Current.Value.itemID;
                // Add throws ArgumentException if two gems share an itemID, so each item id must
                // map to exactly one gem.
                this.dicByItemId.Add(itemID, etor.Current.Value);

                GemConstant.SlotType slotType = etor.Current.Value.slotType;
                // Each slot list follows the enumeration order of the internal-id map.
                if(!dicBySlotType.ContainsKey(slotType)) {
                    dicBySlotType[slotType] = new List<ConfigEquipmentGemInfo>();
                }
                this.dicBySlotType[slotType].Add(etor.Current.Value);
            }
        }
    }

    public ConfigEquipmentGemInfo GetData(string id) {
        ConfigEquipmentGemInfo val = null;
        this.datas.TryGetValue(id, out val);
        return val;
    }

    public ConfigEquipmentGemInfo GetData(int internalId) {
        ConfigEquipmentGemInfo val = null;
        this.dicByUniqueId.TryGetValue(internalId, out val);
        return val;
    }

    public ConfigEquipmentGemInfo GetDataByItemId(int itemId) {
        ConfigEquipmentGemInfo val = null;
        this.dicByItemId.TryGetValue(itemId, out val);
        return val;
    }

    /// <summary>
    /// Copies the matching slot list into a new list, so callers can change the result without
    /// touching the index. An unknown slot type gives an empty list.
    /// </summary>
    public List<ConfigEquipmentGemInfo> GetDatasBySlotType(GemConstant.SlotType slotType) {
        List<ConfigEquipmentGemInfo> datas = new List<ConfigEquipmentGemInfo>();
        using (Dictionary<GemConstant.SlotType, List<ConfigEquipmentGemInfo>>.Enumerator etor
            = this.dicBySlotType.GetEnumerator()) {
            while (etor.MoveNext()) {
                if (slotType == etor.Current.Key) {
                    List<ConfigEquipmentGemInfo> list = this.dicBySlotType[etor.Current.Key];
                    for(int i = 0; i < list.Count; ++i) {
                        datas.Add(list[i]);
                    }
                    break;
                }
            }
        }
        return datas;
    }

    /// <summary>
    /// Returns a new list of every row in the ID map, in that map's enumeration order.
    /// </summary>
    public List<ConfigEquipmentGemInfo> GetDatas() {
        List<ConfigEquipmentGemInfo> datas = new List<ConfigEquipmentGemInfo>();
        using (Dictionary<string, ConfigEquipmentGemInfo>.Enumerator etor
            = this.datas.GetEnumerator()) {
            while (etor.MoveNext()) {
                datas.Add(etor.Current.Value);
            }
        }
        return datas;
    }

    /// <summary>
    /// Each map is set to null after it is cleared, so every lookup needs a fresh BuildDB before
    /// use.
    /// </summary>
    public void Clear() {
        if (null != datas) {
            datas.Clear();
            datas = null;
        }

        if (null != dicByUniqueId) {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }

        if (null != dicByItemId) {
            dicByItemId.Clear();
            dicByItemId = null;
        }

        if (null != dicBySlotType) {
            dicBySlotType.Clear();
            dicBySlotType = null;
        }
    }
};
