/*
 * Loads parliament seats and keeps them in three forms: by string id, by internal id, and as a
 * list sorted by priority. BuildDB parses the table once into both maps. It then copies entries
 * with a non-empty id into the list and sorts the list by ascending priority.
 */
using System.Collections;
using System.Collections.Generic;

public class ParliamentInfo {
    public int internalId;

    [ConfigAttribute(Name = "id")]
    public string id;

    [ConfigAttribute(Name = "unlock_level")]
    public int unlockLevel;

    [ConfigAttribute(Name = "name")]
    public string name;

    [ConfigAttribute(Name = "priority")]
    public int priority;

    [ConfigAttribute(Name = "image")]
    public string image;

    [ConfigAttribute(Name = "position_type")]
    public int positionType;

    public string Name { 
        get { 
           return Utils.XLAT(name);
        }
    }

    public string ImagePath
    {
        get
        {
            // Resource path under Texture/HeroCard; for example, image "a1" gives
            // "Texture/HeroCard/a1".
            return string.Format("Texture/HeroCard/{0}",image);
        }
    }

    /// <summary>
    /// Reads the id as a seat number; an id that is not an integer gives 0.
    /// </summary>
    public int GetPosition()
    {
        int position = 0;
        int.TryParse(id, out position);
        return position;
    }
}

public class ConfigParliament {
    private Dictionary<string, ParliamentInfo> _datas;
    private Dictionary<int, ParliamentInfo> _dicByUniqueId;

    private List<ParliamentInfo> _parliamentInfoList = new List<ParliamentInfo>();
    public ConfigParliament() {

    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        // Parse parliament info.
        parse.Parse<ParliamentInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        var ie = _datas.Values.GetEnumerator();
        while (ie.MoveNext())
        {
            // Null entries and entries without an id can still be reached through the maps but are
            // left out of the list.
            if (ie.Current == null)
            {
                continue;
            }
            if (string.IsNullOrEmpty(ie.Current.id))
            {
                continue;
            }
            _parliamentInfoList.Add(ie.Current);
        }
        // List.Sort is not stable, so seats with equal priority may come out in any order.
        _parliamentInfoList.Sort((ParliamentInfo a, ParliamentInfo b) =>
        {
            return a.priority.CompareTo(b.priority);
        });
    }
    /// <summary>
    /// Returns the live list, so a caller that changes it changes what every later caller sees.
    /// </summary>
    public List<ParliamentInfo> GetParliamentInfoList()
    {
        return _parliamentInfoList;
    }

    public ParliamentInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ParliamentInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
            return _datas[id];

        return null;
    }
}
