/*
 * Reads one column of a raw config table for each record on demand and memoizes each result by
 * internal id. Initialize must run first; it resolves the column index from the key once.
 */
using System;
using Hashtable = System.Collections.Hashtable;
using ArrayList = System.Collections.ArrayList;
using Type = System.Type;
using System.Collections.Generic;

public class ConfigFieldCache<T>
{
    private ConfigRawData _rawCache;
    private Dictionary<int, T> _cache;
    private Type _type;
    private int _index;

    public void Initialize(ConfigRawData rawCache, string key)
    {
        _rawCache = rawCache;
        _cache = new Dictionary<int, T>();
       
        _type = typeof(T);
        _index = _rawCache.GetFieldIndex(key);
    }

    /// <summary>
    /// The first result for an id is stored, including a fallback to defaultValue, so later calls
    /// for that id return it even when they pass a different default.
    /// </summary>
    public T Get(int internalId, T defaultValue = default(T))
    {
        T value;
        if (_cache.TryGetValue(internalId, out value))
            return value;

        object valueObj;
        if (_rawCache.TryGetRecordField(_type, internalId, _index, out valueObj))
            value = (T)valueObj;
        else
            value = defaultValue;
        _cache.Add(internalId, value);

        return value;
    }
}
