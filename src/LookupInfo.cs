/*
 * Read-only lookup entry. The constructor resolves its localized name once, substitutes
 * "icon_missing" for an empty image, and stores everything else as given. TryParseLookupType maps
 * sheet type strings onto the Type enum.
 */
using System;

public class LookupInfo
{
	public enum Type
	{
		Invalid = -1,
		None = 0,
		Resource = 1,
		UnitClass = 2,
		BuildingClass = 3,
		Property = 4,
	}
	
	//Currencies that a player must have.
	public const string RESOURCE_FOOD = "food";
	public const string RESOURCE_WOOD = "wood";
	public const string RESOURCE_ORE = "ore";
	public const string RESOURCE_SILVER = "silver";
	public const string HERO_XP = "xp";
    public const string PLAYER_CURRENCY = "currency"; 
    
    int _internalID = 0;
	string _ID;
	string _name;
	string _image;
	Type _type;
	
	public LookupInfo(int internalID, string ID, Type type, string locID, string image)
	{
		_internalID = internalID;
		_ID = ID;
		_type = type;
		// For example, locID "gold" is looked up as "gold_name". The name is resolved once here,
		// so a later language change does not update it.
		_name = (locID == null || locID.Length == 0) ? string.Empty : I2.Loc.ScriptLocalization.Get(locID + "_name");
		_image = (image == null || image.Length == 0) ? "icon_missing" : image;
	}
	
	public int InternalID
	{
		get
		{
			return _internalID;
		}
	}
	
	public string ID
	{
		get
		{
			return _ID;
		}
	}
	
	public Type type
	{
		get
		{
			return _type;
		}
	}
	
	public string Name
	{
		get
		{
			return _name;
		}
	}
	
	public string Image
	{
		get
		{
			return _image;
		}
	}
	
	/// <summary>
	/// The match is exact and case-sensitive. A null, empty or unrecognised string gives Invalid,
	/// which is distinct from the None returned for "none".
	/// </summary>
	public static Type TryParseLookupType(string type)
	{
		if (type != null && type.Length > 0)
		{
			switch (type)
			{
			case "none":
				return Type.None;
			case "resource":
				return Type.Resource;
			case "unit_class":
				return Type.UnitClass;
			case "building_class":
				return Type.BuildingClass;
			case "property":
				return Type.Property;
			}
		}
		
		return Type.Invalid;
	}
}
