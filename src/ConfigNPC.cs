/*
 * Loads NPC rows keyed by internal id and adds a second index by uid. During BuildDB, the first
 * NPC for each uid is also given an iconIndex taken from the number at the end of its icon name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPC_Info
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;
    [ConfigAttribute(Name = "uid")]
    public long uid;
    [ConfigAttribute(Name = "name")]
    public string name;
    [ConfigAttribute(Name = "icon")]
    public string icon;
    [ConfigAttribute(Name = "para_1")]
    public int para_1;
    [ConfigAttribute(Name = "para_2")]
    public string para_2;
    [ConfigAttribute(Name = "type")]
    public string type;
    /// <summary>
    /// Set only in ConfigNPC.BuildDB, from the numeric suffix of the icon name.
    /// </summary>
    public int iconIndex;
    public string Description;

    public string LOC_Name
    {
        get
        {
            return Utils.XLAT(name);
        }
    }

    public string iconPath
    {
        get
        {
            // Returns the icon name as stored, with no folder prefix.
            return icon;
        }
    }
}

public class ConfigNPC
{
    public Dictionary<int, NPC_Info> _datas;
    public Dictionary<long, NPC_Info> _uid2info = new Dictionary<long, NPC_Info>();
    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Clear();
        parse.Parse<NPC_Info, int>(res as Hashtable, "internalId", out _datas);
        var itor = _datas.Values.GetEnumerator();
        while (itor.MoveNext())
        {
            // A repeated uid keeps the first NPC, and later NPCs with that uid get no iconIndex.
            if (!_uid2info.ContainsKey(itor.Current.uid))
            {
                _uid2info.Add(itor.Current.uid, itor.Current);
                // Strips the text to leave the number: "player_portrait_icon_7" gives 7. If what
                // remains is not an integer, TryParse stores 0.
                int.TryParse(itor.Current.icon.Replace("player_portrait_icon_", string.Empty), out itor.Current.iconIndex);
            }
        }
    }
    public NPC_Info GetData(int internalId)
    {
        if (_datas.ContainsKey(internalId))
        {
            return _datas[internalId];
        }
        return null;
    }
    public NPC_Info GetDataByUid(long uid)
    {
        if (_uid2info.ContainsKey(uid))
        {
            return _uid2info[uid];
        }
        return null;
    }
}
