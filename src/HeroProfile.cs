using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// This config is player heroes.
/// </summary>
public class HeroProfileInfo
{
	public int internalId;
	/// <summary>
	/// the uniqueId of begin.
	/// </summary>
	[Config(Name = "id")]
	public string id;
	
	[Config(Name = "gender")]
	public string gender;
	
	/// <summary>
	/// the default name for this heroProfile.
	/// </summary>
	[Config(Name = "initial_name")]
	public string initialName;
	
	/// <summary>
	/// the portrait index for this heroProfile in sprite.
	/// </summary>
	[Config(Name = "image")]
	public int imageIndex;
	
	[Config(Name = "cost_id")]
	public int costId;
	
	[Config(Name = "cost_value")]
	public int costValue;
	
	/// <summary>
	/// 1: this is a new hero to be unlocked.
	/// </summary>
	[Config(Name = "is_new")]
	public int isNew;
	
	/// <summary>
	/// 1: this hero is locked by default.
	/// </summary>
	[Config(Name = "is_locked")]
	public int isLocked;

    /// <summary>
    /// the portrait in sprite.
    /// </summary> 
    public string Image
    {
        get
        {
            // Example: imageIndex 3 gives "player_portrait_3".
            return "player_portrait_" + imageIndex;
        }
    }


    public string ImagePath
    {
        get
        {
            return "Texture/Hero/" + Image;
        }
    }
	
	/// <summary>
	/// return false when the hero is not new.
	/// </summary>
	public bool IsNew
	{
		// Only the value 1 counts; any other number reads as false.
		get {return isNew == 1;}
	}
	
	/// <summary>
	/// return false when the hero can use by Player.
	/// </summary>
	public bool IsLocked
	{
		get {return isLocked == 1;}
	}
}

/// <summary>
/// avator of the hero
/// </summary>
public class ConfigHeroProfile
{
    private Dictionary<int, HeroProfileInfo> _dicByUniqueId;
    private Dictionary<string, HeroProfileInfo> _datas;
    private List<HeroProfileInfo> _heroProfileInfoList = new List<HeroProfileInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        // Keyed by the lower-case "id" field, unlike the other configs.
        parse.Parse<HeroProfileInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        _heroProfileInfoList.Clear();
        // Rows with an empty id are kept out of the list but stay reachable through the
        // dictionaries.
        foreach (var heroProfileInfo in _datas.Values)
        {
            if (null == heroProfileInfo)
                continue;
            if (string.IsNullOrEmpty(heroProfileInfo.id))
                continue;
            _heroProfileInfoList.Add(heroProfileInfo);
        }
        // The list follows internal id order, not dictionary order.
        _heroProfileInfoList.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    /// <summary>
    /// Nulls both maps without emptying the list, so Get and GetByImageIndex then throw while
    /// GetHeroProfileInfoList still returns the old entries.
    /// </summary>
    public void Clear()
    {
        if (_datas != null)
        {
            _datas.Clear();
            _datas = null;
        }
        if (_dicByUniqueId != null)
        {
            _dicByUniqueId.Clear();
            _dicByUniqueId = null;
        }
    }

    public List<HeroProfileInfo> GetHeroProfileInfoList()
    {
        return _heroProfileInfoList;
    }

    public HeroProfileInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
            return _dicByUniqueId[interalId];
        return null;
    }

    public HeroProfileInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
            return _datas[id];
        return null;
    }

    /// <summary>
    /// Dictionary order decides which hero is returned when several share an image index.
    /// </summary>
    public HeroProfileInfo GetByImageIndex(int index)
    {
        foreach (var item in _datas.Values)
        {
            if(index == item.imageIndex)
            {
                return item;
            }
        }
        return null;
    }
}
