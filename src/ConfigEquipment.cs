/*
 * Holds the equipment config tables (main equipment rows, enhance-level properties, forging
 * scrolls and scroll chips) plus a parser for gem slot rules. Each table class fills its
 * dictionaries from a parsed Hashtable through ConfigParse in BuildDB, then builds secondary
 * indexes by item id, suit group, equipment id or equipment type that its getters read, so BuildDB
 * must run first. Scroll rows reach their equipment rows through ConfigManager.GetEquipmentMain
 * with a BagType, which selects the equipment table used. Equipment rows take their image and
 * names from the item table by itemID, and gem slot rules are parsed lazily from a string column
 * on first access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parsed list of gem slot requirements, each pairing a gem type with a required level.
/// </summary>
public class GemSlotConditions
{
	public struct Condition
	{
		public GemConstant.GemType	gemType;
		public int 					requiredLv;
	}
	
	private List<Condition> list = new List<Condition>();
	
	public GemSlotConditions()
	{
	}
	
	/// <summary>
	/// Input is entries split by '|', each written as type#level; e.g. "1#3|2#5" yields two
	/// conditions, type 1 at level 3 and type 2 at level 5, when both types are defined in GemType.
	/// Every call starts from a cleared list, and null or empty input leaves it empty.
	/// </summary>
	public void Parse(string content)
	{
		list.Clear();
		
		if(string.IsNullOrEmpty(content))
			return;
		
		string[] condList = content.Split('|');
		foreach(string cond in condList)
		{
			Condition c = new Condition();
			string[] val = cond.Split('#');
			// An entry without exactly one '#' is skipped silently.
			if(val.Length != 2)
				continue;
			// int.Parse throws FormatException on a non-numeric part, which stops the rest of the
			// parse.
			int type = int.Parse (val[0]);
			c.requiredLv = int.Parse(val[1]);
			// Undefined type numbers are logged and skipped rather than cast, so every stored
			// gemType is a defined enum value.
			if(Enum.IsDefined(typeof(GemConstant.GemType), type))
			{
				c.gemType = (GemConstant.GemType)type;
			}
			else
			{
				D.error("GemSlotConditions parse error. Not defined type {0}", type);
				continue;
			}
			list.Add (c);
		}
	}
	
	/// <summary>
	/// The live list, which the next Parse call clears and refills.
	/// </summary>
	public List<Condition> ConditionList
	{
		get 
		{
			return list;
		}
	}
}

//装备表
public class ConfigEquipmentMainInfo
{
	//图片路径前缀
	public const string ICON_PATH_PREFIX = "Texture/ItemIcons/";
	/// <summary>
	/// Quality is appended to form a frame path, e.g. quality 3 gives this prefix followed by 3.
	/// </summary>
	public const string FRAME_PATH_PREFIX = "Texture/Equipment/frame_equipment_";
	public const string CATEGORY_PATH_PREFIX = "Texture/Equipment/icon_equipment_";

	public int internalId;
	
	[ConfigAttribute(Name = "id")]
	public string ID;
	
	[ConfigAttribute(Name = "item_id")]
	public int itemID;
	
	[ConfigAttribute(Name = "type")]
	public int type;
	
	[ConfigAttribute(Name = "quality")]
	public int quality;
	
	[ConfigAttribute(Name = "hero_level_min")]
	public int heroLevelMin;
	
	[ConfigAttribute(Name = "tendency")]
	public int tendency;
	
	[ConfigAttribute(Name = "name")]
	public string name;

	/// <summary>
	/// Each access looks the item up again in the item table by itemID; ImagePath, LocNameId and
	/// LocName all come from that item row, not from this row's image field.
	/// </summary>
	public string ImagePath 
	{
		get
		{
			ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(this.itemID);
			return staticInfo.ImagePath;
		}
	}
	
	public string QualityImagePath 
	{
		get
		{
			return  FRAME_PATH_PREFIX + quality;
		}
	}

	public string LocNameId
	{
		get
		{
			ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(this.itemID);
			return staticInfo.Loc_Name_Id;
		}
	}

	public string LocName
	{
		get
		{
			ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(this.itemID);
			return staticInfo.LocName;
		}
	}

	/// <summary>
	/// Gets the category path.
	/// </summary>
	/// <returns>The category path.</returns>
	/// <param name="itemType">Item type.</param>
	/// <param name="bagType">Bag type.</param>
	public static string GetCategoryPath(HeroItemType itemType,BagType bagType)
	{
		// A ring in the DragonKnight bag uses the fixed icon_equipment_9 texture; every other
		// combination appends the numeric HeroItemType to CATEGORY_PATH_PREFIX.
		if(bagType==BagType.DragonKnight && itemType==HeroItemType.RING){
			return "Texture/Equipment/icon_equipment_9";
		}else{
			return ConfigEquipmentMainInfo.CATEGORY_PATH_PREFIX+((int)itemType);
		}
	}

	/// <summary>
	/// Gets the quality image path by prefix.
	/// </summary>
	/// <returns>The quality image path by prefix.</returns>
	/// <param name="prefix">Prefix.</param>
	public string GetQualityImagePathByPrefix(string prefix)
	{
		// The prefix goes between the folder and the file name, e.g. prefix "a_" with quality 4
		// gives Texture/Equipment/a_frame_equipment_4.
		return  "Texture/Equipment/"+ prefix + "frame_equipment_" + quality;
	}
	
	
	[ConfigAttribute(Name = "image")]
	public string image;

	[ConfigAttribute(Name = "suit_group")]
	public int suitGroup;
	
	[ConfigAttribute(Name = "gem_slot_param")]
	public string gemSlotParam;

	private GemSlotConditions gemSlotConditions;
	/// <summary>
	/// Parsed on first access and then cached, so gemSlotParam must already be set by then; later
	/// changes to it are not parsed again.
	/// </summary>
	public GemSlotConditions GemSlotConditions
	{
		get
		{
			if(gemSlotConditions == null)
			{
				gemSlotConditions = new GemSlotConditions();
				gemSlotConditions.Parse(gemSlotParam);
			}
			
			return gemSlotConditions;
		}
	}
}

public class ConfigEquipmentMain
{
	private Dictionary<string, ConfigEquipmentMainInfo> datas;
	private Dictionary<int, ConfigEquipmentMainInfo> dicByUniqueId;
	private Dictionary<int, ConfigEquipmentMainInfo> dicByLevel;
	private ConfigParse parse = new ConfigParse();
	/// <summary>
	/// dicByItemIds maps an item id to its equipment row; allEquipmentSuit maps a suit group to its
	/// rows sorted by type.
	/// </summary>
	private Dictionary<int,ConfigEquipmentMainInfo> dicByItemIds;
	private Dictionary<int,List<ConfigEquipmentMainInfo> > allEquipmentSuit;

	public void BuildDB(object res)
	{
		parse.Parse<ConfigEquipmentMainInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		allEquipmentSuit  = new Dictionary<int, List<ConfigEquipmentMainInfo>> ();
		dicByItemIds = new  Dictionary<int, ConfigEquipmentMainInfo> ();
		foreach(ConfigEquipmentMainInfo info in datas.Values){
			// When several rows share an itemID, only the first one enumerated is kept.
			if(!dicByItemIds.ContainsKey(info.itemID)){
				dicByItemIds.Add(info.itemID,info);
			}
			// suitGroup 0 means the row belongs to no suit.
			if(info.suitGroup!=0){
				if(!allEquipmentSuit.ContainsKey(info.suitGroup)){
					allEquipmentSuit.Add(info.suitGroup,new List<ConfigEquipmentMainInfo>());
				}
				allEquipmentSuit[info.suitGroup].Add(info);
			}
		}
		// Each suit list is ordered by type ascending, e.g. types 3, 1, 2 become 1, 2, 3.
		foreach(KeyValuePair<int,List<ConfigEquipmentMainInfo> > pair in allEquipmentSuit){
			pair.Value.Sort ((ConfigEquipmentMainInfo x, ConfigEquipmentMainInfo y) => {
				return x.type.CompareTo(y.type);
			});
		}
	}
	
	public ConfigEquipmentMainInfo GetData(int internalID)
	{
		if (dicByUniqueId.ContainsKey(internalID))
		{
			return dicByUniqueId[internalID];
		}
		
		return null;
	}
	
	public ConfigEquipmentMainInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		
		return null;
	}
	/// <summary>
	/// Gets the data by item internal identifier.
	/// </summary>
	/// <returns>The data by item internal identifier.</returns>
	/// <param name="itemId">Item identifier.</param>
	public ConfigEquipmentMainInfo GetDataByItemInternalId(int itemId)
	{
		if (dicByItemIds.ContainsKey(itemId))
		{
			return dicByItemIds[itemId];
		}
		return null;
	}
	/// <summary>
	/// Gets all equipments by equipment suit group.
	/// </summary>
	/// <returns>The all in equipment suit.</returns>
	/// <param name="equipmentSuitGroupId">Equipment suit group identifier.</param>
	public List<ConfigEquipmentMainInfo> GetAllInEquipmentSuit(int equipmentSuitGroupId){
		// Returns the shared sorted list, or null when the group has no rows or BuildDB has not
		// run.
		if(allEquipmentSuit!=null && allEquipmentSuit.ContainsKey(equipmentSuitGroupId)){
			return allEquipmentSuit[equipmentSuitGroupId];
		}
		return null;
	}

	/// <summary>
	/// allEquipmentSuit is released along with the parsed dictionaries, while dicByItemIds keeps
	/// its entries.
	/// </summary>
	public void Clear()
	{
		if (datas != null)
		{
			datas.Clear();
			datas = null;
		}
		if (dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}

		if(allEquipmentSuit!=null){
			allEquipmentSuit.Clear();
			allEquipmentSuit = null;
		}

	}
}

//装备精炼配置表
public class ConfigEquipmentPropertyInfo
{
	public int internalId;
	
	[ConfigAttribute(Name = "id")]
	public string ID;
	
	[ConfigAttribute(Name = "equip_id")]
	public int equipID;
	
	[ConfigAttribute(Name = "enhance_level")]
	public int enhanceLevel;
	
	[ConfigAttribute(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits benefits;
	
	[ConfigAttribute(Name = "scroll_id")]
	public int scrollID;
	
	[ConfigAttribute(Name = "steel_value")]
	public long steelValue;
	
	[ConfigAttribute(Name = "scroll_value")]
	public long scrollValue;

	[ConfigAttribute(Name = "Materials", CustomParse = true, CustomType = typeof(Materials))]
	public Materials Materials;
}

public class ConfigEquipmentProperty
{
	private Dictionary<string, ConfigEquipmentPropertyInfo> datas;
	private Dictionary<int, ConfigEquipmentPropertyInfo> dicByUniqueId;
	/// <summary>
	/// Equipment id to all its enhance-level rows, appended in the enumeration order of
	/// dicByUniqueId.
	/// </summary>
	private Dictionary<int, List<ConfigEquipmentPropertyInfo>> dicByEquipID;
	private ConfigParse parse = new ConfigParse();
	
	public void BuildDB(object res)
	{
		parse.Parse<ConfigEquipmentPropertyInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		dicByEquipID = new Dictionary<int, List<ConfigEquipmentPropertyInfo>>();
		var iter = dicByUniqueId.GetEnumerator();
		while(iter.MoveNext())
		{
			if (!dicByEquipID.ContainsKey(iter.Current.Value.equipID))
			{
				dicByEquipID.Add(iter.Current.Value.equipID, new List<ConfigEquipmentPropertyInfo>());
			}
			dicByEquipID[iter.Current.Value.equipID].Add(iter.Current.Value);
		}
	}
	
	public ConfigEquipmentPropertyInfo GetData(int internalID)
	{
		ConfigEquipmentPropertyInfo config = null;
		this.dicByUniqueId.TryGetValue(internalID,out config);
		return config;
	}
	
	/// <summary>
	/// Compares every key with equipmentId and returns the row for an exact match, or null when
	/// none matches.
	/// </summary>
	public ConfigEquipmentPropertyInfo GetData(string equipmentId)
	{
		var iter = datas.Keys.GetEnumerator();
		while(iter.MoveNext())
		{
			if (iter.Current==equipmentId)
			{
				return datas[iter.Current];
			}
		}
		return null;
	}

	/// <summary>
	/// Scans the equipment's rows and returns the first whose enhanceLevel matches; null for an
	/// unknown equipment or level.
	/// </summary>
	public ConfigEquipmentPropertyInfo GetDataByEquipIDAndEnhanceLevel(int equipID,int enhanceLevel)
	{
		if (!dicByEquipID.ContainsKey(equipID))
		{
			return null;
		}
		for(int i=0;i<dicByEquipID[equipID].Count;i++)
		{
			if (dicByEquipID[equipID][i].enhanceLevel == enhanceLevel)
			{
				return dicByEquipID[equipID][i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Row count minus one, which is the top enhance level when levels run from 0 without gaps;
	/// e.g. rows for levels 0..5 give 6 - 1 = 5. An unknown equipID throws KeyNotFoundException.
	/// </summary>
	public int GetMaxEnhanceLevel(int equipID)
	{
		return dicByEquipID[equipID].Count -1;
	}
	
	public void Clear()
	{
		if (datas != null)
		{
			datas.Clear();
			datas = null;
		}
		if (dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
		if (dicByEquipID != null)
		{
			dicByEquipID.Clear();
			dicByEquipID = null;
		}
	}
}

//装备卷轴配置表
public class ConfigEquipmentScrollInfo
{
	public int internalId;
	
	[ConfigAttribute(Name = "id")]
	public string ID;
	
	[ConfigAttribute(Name = "item_id")]
	public int itemID;
	
	[ConfigAttribute(Name = "equipment_id")]
	public int equipmenID;
	
	[ConfigAttribute(Name = "level")]
	public int level;
	
	[ConfigAttribute(Name = "quality")]
	public int quality;
	
	[ConfigAttribute(Name = "tendency")]
	public int tendency;
	
	[ConfigAttribute(Name = "sell_wood")]
	public int sellWood;
	
	[ConfigAttribute(Name = "forge_duration")]
	public int forgeDuration;
	
	[ConfigAttribute(Name = "Materials", CustomParse = true, CustomType = typeof(Materials))]
	public Materials Materials;

	/// <summary>
	/// Gets the equipment type image path.
	/// </summary>
	/// <returns>The equipment type image path.</returns>
	/// <param name="type">Type.</param>
	public string EquipmentTypeImagePath(BagType type)
	{
		// Looks the target equipment up in the table for the given bag type and builds the icon
		// path from its type, e.g. type 2 gives Texture/Equipment/icon_equipment_2.
		ConfigEquipmentMainInfo equipeMent = ConfigManager.inst.GetEquipmentMain(type).GetData(this.equipmenID);
		return "Texture/Equipment/icon_equipment_" + equipeMent.type;
	}

	/// <summary>
	/// Gets the image path.
	/// </summary>
	/// <returns>The path.</returns>
	/// <param name="type">Type.</param>
	public string ImagePath(BagType type)
	{
		ConfigEquipmentMainInfo equipeMent = ConfigManager.inst.GetEquipmentMain(type).GetData(this.equipmenID);
		return equipeMent.ImagePath;
	}
	
	public string QualityImagePath 
	{
		get{return "Texture/Equipment/frame_equipment_" + quality;}
	}
}

public class ConfigEquipmentScroll
{
	private Dictionary<string, ConfigEquipmentScrollInfo> datas;
	private Dictionary<int, ConfigEquipmentScrollInfo> dicByUniqueId;
	/// <summary>
	/// dicByEquipmentType groups scrolls by equipment type and is built lazily for the bag type
	/// stored in dicByEquipmentTypeBagType.
	/// </summary>
	private Dictionary<int, List<ConfigEquipmentScrollInfo>> dicByEquipmentType;
	private BagType dicByEquipmentTypeBagType;
	private Dictionary<int, ConfigEquipmentScrollInfo> dicByEquipmentId;
	private Dictionary<int, ConfigEquipmentScrollInfo> dicByItemId;
	private ConfigParse parse = new ConfigParse();
	
	/// <summary>
	/// Indexes each scroll by its item id and by its equipment id; Dictionary.Add throws
	/// ArgumentException if two scrolls share either id.
	/// </summary>
	public void BuildDB(object res)
	{
		parse.Parse<ConfigEquipmentScrollInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		dicByItemId = new Dictionary<int, ConfigEquipmentScrollInfo>();
		dicByEquipmentId = new Dictionary<int, ConfigEquipmentScrollInfo>();
		var iter = dicByUniqueId.GetEnumerator();
		while(iter.MoveNext())
		{
			dicByItemId.Add(iter.Current.Value.itemID, iter.Current.Value);
			dicByEquipmentId.Add(iter.Current.Value.equipmenID, iter.Current.Value);
		}
	}
	
	public ConfigEquipmentScrollInfo GetData(int internalID)
	{
		ConfigEquipmentScrollInfo config;
		this.dicByUniqueId.TryGetValue(internalID,out config);
		return config;
	}
	
	public ConfigEquipmentScrollInfo GetDataByItemID(int itemID)
	{
		ConfigEquipmentScrollInfo config;
		this.dicByItemId.TryGetValue(itemID, out config);
		return config;
	}
	
	public ConfigEquipmentScrollInfo GetDataByEquipmentID(int equipmentID)
	{
		ConfigEquipmentScrollInfo config;
		dicByEquipmentId.TryGetValue(equipmentID, out config);
		return config;
	}
	
	/// <summary>
	/// According to the equipment type to get the config of scroll.
	/// </summary>
	/// <returns>The scroll list by equipment type.</returns>
	/// <param name="type">Equipment type.</param>
	/// <param name="bagType">Bag type.</param>
	public List<ConfigEquipmentScrollInfo> GetScrollListByEquipmentType(int type,BagType bagType)
	{
		// Built on first call, using the bag type of that call. A call with a different bagType
		// rebuilds the grouping, and Clear does not reset it.
		if (dicByEquipmentType == null || dicByEquipmentTypeBagType != bagType)
		{
			dicByEquipmentType = new Dictionary<int, List<ConfigEquipmentScrollInfo>>();
			dicByEquipmentTypeBagType = bagType;
			var iter = dicByUniqueId.GetEnumerator();
			while (iter.MoveNext())
			{
				// Each scroll's equipment row comes from the bag type's table, using equipmenID as
				// an internal id, and that row's type becomes the grouping key.
				ConfigEquipmentMainInfo equipMentConfig = ConfigManager.inst.GetEquipmentMain(bagType).GetData(iter.Current.Value.equipmenID);
				if (!dicByEquipmentType.ContainsKey(equipMentConfig.type))
				{
					dicByEquipmentType.Add(equipMentConfig.type, new List<ConfigEquipmentScrollInfo>());
				}
				dicByEquipmentType[equipMentConfig.type].Add(iter.Current.Value);
			}
		}
		
		if(dicByEquipmentType.ContainsKey(type))
		{
			// The cached list itself is returned and is shared between callers.
			return dicByEquipmentType[type];
		}
		
		// A missing type yields a new empty list rather than null, so callers can iterate without
		// a null check.
		return (new List<ConfigEquipmentScrollInfo>());
	}
	
	/// <summary>
	/// Only datas and dicByUniqueId are released; the item, equipment and type indexes keep their
	/// entries.
	/// </summary>
	public void Clear()
	{
		if (datas != null)
		{
			datas.Clear();
			datas = null;
		}
		if (dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
	}
}


//装备碎片配置表
public class ConfigEquipmentScrollChipInfo
{
	public int internalId;
	
	[ConfigAttribute(Name = "id")]
	public string ID;
	
	[ConfigAttribute(Name = "item_id")]
	public int itemID;
	
	[ConfigAttribute(Name = "level")]
	public int level;
	
	[ConfigAttribute(Name = "quality")]
	public int quality;
	
	[ConfigAttribute(Name = "combine_req_value")]
	public int combineReqValue;
	
	[ConfigAttribute(Name = "sell_wood")]
	public int sellWood;

	/// <summary>
	/// Scroll chips use the quality 0 frame regardless of their quality field.
	/// </summary>
	public string QualityImagePath 
	{
		get{return "Texture/Equipment/frame_equipment_" + 0;}
	}
}
