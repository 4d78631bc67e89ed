/*
 * Parses the research-level table. The hashtable's "headers" entry lists the column names, and
 * every other entry is a row keyed by its numeric internal id. Each row becomes a TechLevelData
 * with building and research requirements, four resource costs and up to five effects. The result
 * is stored by internal id and by string ID, and registered with ConfigManager.inst. Both indexers
 * return the same object for either key, or null when the key is absent.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One level of a research. Name and Description go through localization on every read; NameLocKey
/// is built from the ID.
/// </summary>
public class TechLevelData : IGameData
{
	/// <summary>
	/// Both lists are filled by BuildDB after construction and hold only positive ids.
	/// </summary>
	public List<int> RequiredBuildingLevels = new List<int>();
	public List<int> RequiredTechLevels = new List<int>();
	
	/// <summary>
	/// BuildDB always adds four entries here, in the order silver, food, wood, ore, even when a
	/// cost is zero.
	/// </summary>
	public List<KeyValuePair<DB.CityResourceInfo.ResourceType, int>> Costs = new List<KeyValuePair<DB.CityResourceInfo.ResourceType, int>>();
	
	public List<Effect> Effects = new List<Effect>();
	
	private int _internalID;
	
	private string _id;
	
	private int _power;
	
	private int _duration;
	
	private int _techInternalID;
	
	private int _techLevel;

	private string _description;

	private string _treeName;

	private string _treeDescription;

	private string _loc_research_name_id;

	private string _loc_research_description_id;

	/// <summary>
	/// NameLocKey appends this suffix to the ID, so an ID of "a" gives "a_name".
	/// </summary>
	private static readonly string NameKey = "_name";

	private static readonly string DescKey = "_description";

	public TechLevelData (int internalID, string ID, int power, int duration, int techInternalID, int techLevel,
						  string loc_research_name_id, string loc_research_description_id) {
		_internalID = internalID;
		_id = ID;
		_power = power;
		_duration = duration;
		_techInternalID = techInternalID;
		_techLevel = techLevel;
		_loc_research_name_id = loc_research_name_id;
		_loc_research_description_id = loc_research_description_id;
	}
	
	public int InternalID
	{
		get {
			return _internalID;
		}
	}
	
	public string ID
	{
		get {
			return _id;
		}
	}
	
	public string Name
	{
		// The text is fetched from localization at each read rather than stored.
		get { return I2.Loc.ScriptLocalization.Get(_loc_research_name_id); }
	}

	public string NameLocKey {
		get { return _id + NameKey; }
	}

	public string Description
	{
		get { return I2.Loc.ScriptLocalization.Get(_loc_research_description_id); }
	}
	
	public int Power
	{
		get {
			return _power;
		}
	}
	
	public int TechInternalID
	{
		get {
			return _techInternalID;
		}
	}
	
	public int TechLevel
	{
		get {
			return _techLevel;
		}
	}

	public int Duration
	{
		get {
			return _duration;
		}
	}
}

public class ConfigTechLevels
{
	private Dictionary<int, TechLevelData> TechLevels = new Dictionary<int, TechLevelData>();
	
	private Dictionary<string, int> TechLevelIDs = new Dictionary<string, int>();
	
	/// <summary>
	/// There are four research-requirement columns (req_id_3 to req_id_6) and five benefit
	/// type/value column pairs.
	/// </summary>
	private static readonly int REQUIREMENT_COUNT = 4;
	private static readonly int EFFECT_COUNT = 5;
	
	public ConfigTechLevels() {}
	
	public void BuildDB(object res) {
		var datas = res as Hashtable;
		if (datas == null) {
			D.error("{0} load error - invalid hashtable", this.GetType());
			return;
		}
		
		// Column positions come from the header once per load, and every row is then read by those
		// positions.
		var header = datas["headers"] as ArrayList;
		if (header == null) {
			D.error("{0} load error - invalid header hashtable", this.GetType());
			return;
		}
		
		var idIdx = ConfigManager.GetIndex(header, "id");
		var researchIdIdx = ConfigManager.GetIndex(header, "researches_id");
		
		var levelIdx = ConfigManager.GetIndex(header, "level");
		
		var durationIdx = ConfigManager.GetIndex(header, "duration");
		
		var powerIdx = ConfigManager.GetIndex(header, "power");
		
		var foodIdx = ConfigManager.GetIndex(header, "food");
		var woodIdx = ConfigManager.GetIndex(header, "wood");
		var oreIdx = ConfigManager.GetIndex(header, "ore");
		var silverIdx = ConfigManager.GetIndex(header, "silver");
		
		// req_id_1 and req_id_2 feed RequiredBuildingLevels. req_id_3 to req_id_6 feed
		// RequiredTechLevels.
		var reqBuildingsIdx1 = ConfigManager.GetIndex(header, "req_id_1");
		var reqBuildingsIdx2 = ConfigManager.GetIndex(header, "req_id_2");
		
		int[] reqIdx = new int[REQUIREMENT_COUNT];
		reqIdx[0] = ConfigManager.GetIndex(header, "req_id_3");
		reqIdx[1] = ConfigManager.GetIndex(header, "req_id_4");
		reqIdx[2] = ConfigManager.GetIndex(header, "req_id_5");
		reqIdx[3] = ConfigManager.GetIndex(header, "req_id_6");

		var loc_research_name_id = ConfigManager.GetIndex(header, "loc_research_name_id");
		var loc_research_description_id = ConfigManager.GetIndex(header, "loc_research_description_id");
		
		int[] effectTypeIdx = new int[EFFECT_COUNT];
		effectTypeIdx[0] = ConfigManager.GetIndex(header, "benefit_id_1");
		effectTypeIdx[1] = ConfigManager.GetIndex(header, "benefit_id_2");
		effectTypeIdx[2] = ConfigManager.GetIndex(header, "benefit_id_3");
		effectTypeIdx[3] = ConfigManager.GetIndex(header, "benefit_id_4");
		effectTypeIdx[4] = ConfigManager.GetIndex(header, "benefit_id_5");
		
		int[] effectValueIdx = new int[EFFECT_COUNT];
		effectValueIdx[0] = ConfigManager.GetIndex(header, "benefit_value_1");
		effectValueIdx[1] = ConfigManager.GetIndex(header, "benefit_value_2");
		effectValueIdx[2] = ConfigManager.GetIndex(header, "benefit_value_3");
		effectValueIdx[3] = ConfigManager.GetIndex(header, "benefit_value_4");
		effectValueIdx[4] = ConfigManager.GetIndex(header, "benefit_value_5");
		
		// The header entry is removed from the caller's hashtable before enumeration. Removing it
		// inside the foreach would change the collection while it is being enumerated and throw.
		datas.Remove("headers");
		int internalId;
		foreach(object key in datas.Keys) {
			// Entries whose key is not an integer, or whose value is not an ArrayList, are skipped
			// silently.
			if (!int.TryParse(key.ToString(), out internalId))
				continue;
			
			var item = datas[key] as ArrayList;
			if (item == null)
				continue;
			
			var techLvlData = new TechLevelData(internalId,
			                                    ConfigManager.GetString(item, idIdx),
			                                    ConfigManager.GetInt(item, powerIdx),
			                                    ConfigManager.GetInt(item, durationIdx),
			                                    ConfigManager.GetInt(item, researchIdIdx),
			                                    ConfigManager.GetInt(item, levelIdx),
			                                    ConfigManager.GetString(item, loc_research_name_id),
			                                    ConfigManager.GetString(item, loc_research_description_id));
			
			// Only positive values are kept, so 0 or an unparsed cell means no requirement.
			if (ConfigManager.GetInt(item, reqBuildingsIdx1) > 0)
				techLvlData.RequiredBuildingLevels.Add(ConfigManager.GetInt(item, reqBuildingsIdx1));
			
			if (ConfigManager.GetInt(item, reqBuildingsIdx2) > 0)
				techLvlData.RequiredBuildingLevels.Add(ConfigManager.GetInt(item, reqBuildingsIdx2));
			
			for (int i = 0; i < REQUIREMENT_COUNT; i++) {
				if (ConfigManager.GetInt(item, reqIdx[i]) > 0)
					techLvlData.RequiredTechLevels.Add(ConfigManager.GetInt(item, reqIdx[i]));
			}
			
			techLvlData.Costs.Add(new KeyValuePair<DB.CityResourceInfo.ResourceType, int>(DB.CityResourceInfo.ResourceType.SILVER, ConfigManager.GetInt(item,silverIdx)));
			techLvlData.Costs.Add(new KeyValuePair<DB.CityResourceInfo.ResourceType, int>(DB.CityResourceInfo.ResourceType.FOOD, ConfigManager.GetInt(item,foodIdx)));
			techLvlData.Costs.Add(new KeyValuePair<DB.CityResourceInfo.ResourceType, int>(DB.CityResourceInfo.ResourceType.WOOD, ConfigManager.GetInt(item,woodIdx)));
			techLvlData.Costs.Add(new KeyValuePair<DB.CityResourceInfo.ResourceType, int>(DB.CityResourceInfo.ResourceType.ORE, ConfigManager.GetInt(item,oreIdx)));
			
			for (int i = 0; i < EFFECT_COUNT; i++) {
				// A benefit slot counts only when its type cell reads as a non-empty string. The
				// type is then read again as an int and the value as a float. The effect's source
				// id is the research's TechInternalID, not the level's own id.
				if (ConfigManager.GetString(item, effectTypeIdx[i]).Length > 0)
					techLvlData.Effects.Add(new Effect(ConfigManager.GetInt(item, effectTypeIdx[i]),
													   0,
			                                           ConfigManager.GetFloat(item, effectValueIdx[i]),
			                                           Effect.SourceType.Research,
			                                           (long)techLvlData.TechInternalID,
			                                           0,
			                                           Effect.ConditionType.all));
			}

			Add(techLvlData);
		}
	}

	public Dictionary<int, TechLevelData>.ValueCollection Values {
		get { return TechLevels.Values; }
	}

	private void Add(TechLevelData techLevelData)
	{
		// The first row seen for an internal id wins, and later duplicates are dropped, including
		// their ConfigManager registration. A repeated string ID still keeps pointing at the first
		// internal id.
		if (!TechLevels.ContainsKey(techLevelData.InternalID)) {
			TechLevels.Add(techLevelData.InternalID, techLevelData);
			if (!TechLevelIDs.ContainsKey(techLevelData.ID)) {
				TechLevelIDs.Add(techLevelData.ID, techLevelData.InternalID);
			}
			ConfigManager.inst.AddData(techLevelData.InternalID, techLevelData);
		}
	}

	public void Clear()
	{
		// The dictionaries stay allocated, so a later BuildDB can refill them.
		if(TechLevels != null)
		{
			TechLevels.Clear();
		}
		if(TechLevelIDs != null)
		{
			TechLevelIDs.Clear();
		}
	}

	public TechLevelData this[int internalID] {
		get { return GetData (internalID); }
	}
	
	public TechLevelData this[string ID] {
		get { return GetData (ID); }
	}
	
	private TechLevelData GetData (int internalID)
	{
		if (TechLevels.ContainsKey (internalID))
			return TechLevels [internalID];
		return null;
	}
	
	private TechLevelData GetData (string ID)
	{
		// A string lookup goes through TechLevelIDs to the internal id and then to TechLevels.
		if (TechLevelIDs.ContainsKey (ID))
			return TechLevels[TechLevelIDs[ID]] ;
		return null;
	}
}
