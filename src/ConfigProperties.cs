/*
 * Loads property definitions from a hashtable made of a "headers" list plus data rows, and indexes
 * them three ways: by numeric internal ID, by string ID, and by short key mapped to string ID.
 * BuildDB finds each column's position from the headers once, then checks each row whose key
 * parses as an integer. It validates the row's type and ID format, builds a PropertyDefinition and
 * hands it to Add. Add fills the maps and registers the definition with ConfigManager.inst. The
 * indexers and lookup methods read only those maps and return null or an empty string when nothing
 * is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigProperties
{
	/// <summary>
	/// Main store keyed by internal ID; PropertyIDs maps into it, so an ID lookup always goes
	/// through this dictionary.
	/// </summary>
	private Dictionary<int, PropertyDefinition> Properties = new Dictionary<int,PropertyDefinition>();
	/// <summary>
	/// Maps short key to string ID, not to internal ID, so turning a short key into a definition
	/// takes two lookups.
	/// </summary>
	private Dictionary<string, string> ShortKey2ID = new Dictionary<string, string>();
	/// <summary>
	/// Maps string ID to internal ID; the string indexer resolves through here and then Properties.
	/// </summary>
	private Dictionary<string, int> PropertyIDs = new Dictionary<string, int>();

	public ConfigProperties() { }


	public void BuildDB(System.Object res)
	{
		Hashtable table = res as Hashtable;
		if (null == table)
		{
			D.error("{0} load error - invalid hashtable", this.GetType());
			return;
		}
		
		ArrayList headers = table["headers"] as ArrayList;
		if (null == headers)
		{
			D.error("{0} load error - invalid header hashtable", this.GetType());
			return;
		}
		
		// GetIndex is called once per column so each row below reads by position; the order of the
		// header list decides which cell each field reads.
		int id_index = ConfigManager.GetIndex(headers, "id");
		int type_index = ConfigManager.GetIndex(headers, "type");
		int loc_key_index = ConfigManager.GetIndex(headers, "loc_key");
		int target_image_index = ConfigManager.GetIndex(headers, "target_image");
		int image_index = ConfigManager.GetIndex(headers, "image");
		int negative_index = ConfigManager.GetIndex(headers, "negative");
		int priority_index = ConfigManager.GetIndex(headers, "priority");
		int shortkey_index = ConfigManager.GetIndex(headers, "short_key");
		int category_index = ConfigManager.GetIndex(headers, "category");
        // Five fixed subproperty columns; every row reads all five whether they are filled or not.
        int[] subproperty_index = new int[5];
        subproperty_index[0] = ConfigManager.GetIndex(headers, "subproperty_1");
        subproperty_index[1] = ConfigManager.GetIndex(headers, "subproperty_2");
        subproperty_index[2] = ConfigManager.GetIndex(headers, "subproperty_3");
        subproperty_index[3] = ConfigManager.GetIndex(headers, "subproperty_4");
        subproperty_index[4] = ConfigManager.GetIndex(headers, "subproperty_5");
        
		// The headers entry is removed from the caller's own table so the loop below sees only
		// data rows.
		table.Remove("headers");
		foreach (System.Object elems in table.Keys)
		{
			string realID = elems.ToString();
			int internalID;
			// Rows whose key is not an integer are skipped without a log; the parsed key becomes
			// the internal ID, not the "id" column.
			if (int.TryParse(realID, out internalID))
			{
				ArrayList val = table[elems] as ArrayList;
				if (null != val)
				{
					
					PropertyDefinition.FormatType format = PropertyDefinition.ParseFormatType(ConfigManager.GetString(val, type_index));
					// A row whose type text does not parse is logged and dropped, so it never
					// reaches Add.
					if (format == PropertyDefinition.FormatType.Invalid)
					{
						D.error("Bad game data. Invalid type assigned to property {0}: '{1}'", (string)ConfigManager.GetString(val, id_index), ConfigManager.GetString(val, type_index));
					}
					else if (!ConfigManager.GetString(val, id_index).Contains("_value") && !ConfigManager.GetString(val, id_index).Contains("_percent"))
					{
						// Reached when the ID contains neither "_value" nor "_percent"; for
						// example "attack_value" passes but "attack" is logged and dropped.
						D.error("Bad game data. Invalid ID format for property: {0}", ConfigManager.GetString(val, id_index));
					}
					else
					{
						PropertyDefinition property = new PropertyDefinition(internalID, 
						                                                     ConfigManager.GetString(val, id_index), 
						                                                     format, 
						                                                     ConfigManager.GetString(val, loc_key_index), 
						                                                     ConfigManager.GetString(val, target_image_index), 
						                                                     ConfigManager.GetString(val, image_index),
						                                                     ConfigManager.GetBool(val, negative_index),
						                                                     ConfigManager.GetInt(val, priority_index),
						                                                     ConfigManager.GetString(val, shortkey_index),
						                                                     ConfigManager.GetString(val, category_index));
						// Add runs before the subproperties are attached, and it silently ignores
						// a second row with the same internal ID.
						Add(property);
                        for (int i = 0; i < subproperty_index.Length; ++i)
                        {
                            property.AddSubproperty(ConfigManager.GetInt(val, subproperty_index[i]));
                        }
					}
				}
			}
		}

	}


	public Dictionary<int, PropertyDefinition>.ValueCollection Values { get { return Properties.Values; } }
	private void Add(PropertyDefinition property)
	{
		// The first definition for an internal ID wins; a later duplicate is not stored, indexed
		// or passed to ConfigManager.
		if (!Properties.ContainsKey(property.InternalID))
		{
			Properties.Add(property.InternalID, property);
			// If two internal IDs share a string ID, the string lookup keeps pointing at the first
			// one added.
			if(!PropertyIDs.ContainsKey(property.ID))
			{
				PropertyIDs.Add(property.ID, property.InternalID);
			}

			// Null or empty short keys are not indexed, and for a repeated short key only the
			// first mapping is kept.
			if(!string.IsNullOrEmpty(property.ShortKey) && !ShortKey2ID.ContainsKey(property.ShortKey))
			{
				ShortKey2ID.Add(property.ShortKey, property.ID);
			}
			ConfigManager.inst.AddData(property.InternalID, property);
		}
	}

	public void Clear()
	{
		if( Properties != null)
			Properties.Clear();
		if(PropertyIDs != null)
			PropertyIDs.Clear();
	}

	public PropertyDefinition this[int internalID]
	{
		get
		{
			// Returns null instead of throwing when the internal ID is unknown.
			if(Properties.ContainsKey(internalID))
				return Properties[internalID];	
			return null;
		}
	}

	public string GetIDByShortKey(string key)
	{
		if(ShortKey2ID.ContainsKey(key))
		{
			return ShortKey2ID[key];
		}
		// Returns string.Empty when the short key is not found, so callers test with IsNullOrEmpty
		// rather than null.
		return string.Empty;
	}
	public PropertyDefinition this[string ID]
	{
		get
		{
			// Two-step lookup: string ID to internal ID, then internal ID to definition; it
			// returns null when the ID is not indexed.
			if(PropertyIDs.ContainsKey(ID))
				return Properties[PropertyIDs[ID]];	
			return null;
		}
	}

	public bool Contains(string ID)
	{
		return PropertyIDs.ContainsKey(ID);
	}
	public bool Contains(int internalID)
	{
		return Properties.ContainsKey(internalID);
	}
}
