/*
 * Builds the research table. Each numbered row becomes a Tech with its ID, image, tree, row and
 * tier, stored by internal id and by string ID and registered with ConfigManager.inst. Name and
 * description are localized once, in the constructor, so the stored text reflects the moment
 * BuildDB ran.
 */
using System.Collections;
using System.Collections.Generic;

public class Tech : IGameData
{
	private int _internalID;
	
	private string _id;
	
	private string _name;

	private string _desc;

	private string _image;

	private int _tier;

	private int _row;

	private int _tree;

	/// <summary>
	/// The localization keys are the ID plus these suffixes, so an ID of "a" gives "a_name" and
	/// "a_discription".
	/// </summary>
	private static readonly string NameKey = "_name";

	private static readonly string DescKey = "_discription";

	public Tech (int internalID, string ID, string image, int tree, int row, int tier ) {
		_internalID = internalID;
		_id = ID;
		_image = image;
		_tree = tree;
		_row = row;
		_tier = tier;
		// Resolved once here, not on each read.
		_name = I2.Loc.ScriptLocalization.Get(ID + NameKey);
		_desc = I2.Loc.ScriptLocalization.Get(ID + DescKey);
	}

	public int InternalID {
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
		get {
			return _name;
		}
	}

	public string Desc
	{
		get {
			return _desc;
		}
	}

	public string Image	{
		get {
			return _image;
		}
	}

	public string IconPath {
		// Prefixes the resource folder, so an Image of "x" gives "Texture/ResearchIcons/x".
		get { return "Texture/ResearchIcons/" + Image; }
	}

	public int tree {
		get { return _tree; }
	}

	public int Row {
		get { return _row; }	
	}

	public int Tier {get { return _tier; } }
}

public class ConfigTechs
{
	public Dictionary<int, Tech> Techs = new Dictionary<int, Tech>();
	
	private Dictionary<string, int> TechIDs = new Dictionary<string, int>();
	
	public ConfigTechs() {}
	
	public void BuildDB(object res) {
		var datas = res as Hashtable;
		if (datas == null) {
			D.error("{0} load error - invalid hashtable", this.GetType());
			return;
		}
		var header = datas["headers"] as ArrayList;
		if (header == null) {
			D.error("{0} load error - invalid header hashtable", this.GetType());
			return;
		}
		
		var idIdx = ConfigManager.GetIndex(header, "id");

		var imageIdx = ConfigManager.GetIndex(header, "image");

		var treeIdx = ConfigManager.GetIndex(header, "tree");

		var rowIdx = ConfigManager.GetIndex(header, "row");

		var tierIdx = ConfigManager.GetIndex(header, "tier");

		// The header entry is removed before the loop, since removing it during enumeration would
		// throw. Non-numeric keys and non-list rows are then skipped.
		datas.Remove("headers");
		int internalId;
		foreach(object key in datas.Keys) {
			if (!int.TryParse(key.ToString(), out internalId))
				continue;
			
			var item = datas[key] as ArrayList;
			if (item == null)
				continue;

			Add(new Tech(internalId,
				         ConfigManager.GetString(item, idIdx),
				         ConfigManager.GetString(item, imageIdx),
				         ConfigManager.GetInt(item, treeIdx),
				         ConfigManager.GetInt(item, rowIdx),
				         ConfigManager.GetInt(item, tierIdx)));
		}
	}

	private void Add(Tech tech)
	{
		// The first row for an internal id wins, and only that row is registered. A duplicate
		// string ID keeps its first mapping.
		if (!Techs.ContainsKey(tech.InternalID)) {
			Techs.Add(tech.InternalID, tech);
			if (!TechIDs.ContainsKey(tech.ID)) {
				TechIDs.Add(tech.ID, tech.InternalID);
			}
			ConfigManager.inst.AddData(tech.InternalID, tech);
		}
	}

	public void Clear()
	{
		if(Techs != null)
		{
			Techs.Clear();
		}
		if(TechIDs != null)
		{
			TechIDs.Clear();
		}
	}
	
	public Tech this[string ID] {
		get { return GetData (ID); }
	}

	public Tech this[int internalID] {
		get { return GetData (internalID); }
	}

	/// <summary>
	/// Checks for presence by string ID without fetching the Tech.
	/// </summary>
	public bool Contains(string ID) {
		return TechIDs.ContainsKey(ID);
	}

	public bool Contains(int internalID) {
		return Techs.ContainsKey(internalID);
	}
	
	private Tech GetData (int internalID)
	{
		if (Techs.ContainsKey (internalID))
			return Techs [internalID];
		return null;
	}
	
	/// <summary>
	/// Goes through TechIDs to the internal id and then to Techs, returning null when the ID is
	/// unknown.
	/// </summary>
	private Tech GetData (string ID)
	{
		if (TechIDs.ContainsKey (ID))
			return Techs[TechIDs[ID]];
		return null;
	}
}
