/*
 * Wraps a ConfigParseEx of ItemStaticInfo rows. BuildDB hands the raw table to the parser, and
 * every lookup goes through GetItem(int), which stamps the requested internal id onto the row it
 * returns. String ids are first turned into internal ids by s2i.
 */
using DB;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigItem
{
    private ConfigParseEx<ItemStaticInfo> _parse = new ConfigParseEx<ItemStaticInfo>();

    public ConfigItem()
    {
    }

    public void BuildDB(object raw)
    {
        _parse.Initialize(raw as Hashtable);
    }

    /// <summary>
    /// Scans the parser's InternalIds in order and keeps each row whose Type matches. Returns an
    /// empty list when no row has the type.
    /// </summary>
    public List<ItemStaticInfo> GetItemListByType(ItemBag.ItemType type)
    {

        List<ItemStaticInfo> returnValue = new List<ItemStaticInfo>();
        List<int> keys = _parse.InternalIds;
        for (int i = 0; i < keys.Count; i++)
        {
            ItemStaticInfo info = GetItem(keys[i]);
            if (info.Type == type) 
            {
                returnValue.Add(info);
            }
        }
        return returnValue;
    }

    public void Clear()
    {
    }

    public bool Contains(string id)
    {
        return _parse.Contains(id);
    }

    public bool Contains(int internalIds)
    {
        return _parse.Contains(internalIds);
    }

    public ItemStaticInfo GetItem(int internalId)
    {
        ItemStaticInfo info = _parse.Get(internalId) ;
        if (info != null) 
        {
            info.internalId = internalId;
        }
        return info;
    }

    public ItemStaticInfo GetItem(string id)
    {
        int iid = _parse.s2i(id);
        return GetItem(iid);
    }
}
