/*
 * Gives typed, lazily parsed access to a config table. Initialize builds the id maps of
 * ConfigRawData and maps each column name, a ConfigAttribute's Name or else the field's own name,
 * to a public field of T. Get parses a row on first request by pairing header i with cell i,
 * converts each value by custom parsing or TryConvertValue, and caches the instance by internal
 * id. Initialize must run before any other member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class ConfigField
{
    public FieldInfo field;
    public ConfigAttribute attrib;

    public ConfigField(FieldInfo field, ConfigAttribute attrib)
    {
        this.field = field;
        this.attrib = attrib;
    }
}

/// <summary>
/// 解析流程:
/// 1. 通过一个HashTable初始化
/// 2. 通过ID获得int型internalId
/// 3. 通过internalId获得某一行数据
/// 4. 通过字段类型转换、解析数据
/// 5. 将数据缓存
/// </summary>
public class ConfigParseEx<T> : ConfigRawData where T : new()
{
    private Dictionary<string, ConfigField> _fields;
    private Dictionary<int, T> _cache;

    /// <summary>
    /// It hides rather than overrides the base method, so a call through a ConfigRawData reference
    /// leaves _fields and _cache null.
    /// </summary>
    public new void Initialize(Hashtable raw)
    {
        base.Initialize(raw);

        _fields = new Dictionary<string, ConfigField>();
        _cache = new Dictionary<int, T>();

        FieldInfo[] typeFields = typeof(T).GetFields();

        foreach (var info in typeFields)
        {
            Object[] objs = info.GetCustomAttributes(typeof(ConfigAttribute), false);

            if (objs.Length > 0)
            {
                ConfigAttribute attrib = objs[0] as ConfigAttribute;
                // Two fields mapping to one column name make Add throw ArgumentException.
                _fields.Add(attrib.Name, new ConfigField(info, attrib));
            }
            else
            {
                _fields.Add(info.Name, new ConfigField(info, null));
            }
        }
    }
    /// <summary>
    /// 所有内部ID
    /// </summary>
    public List<int> InternalIds { get { return _ids; } }

    /// <summary>
    /// 字符串Id -> 整形内部Id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int s2i(string id)
    {
        // An unknown id returns 0, which looks like a real internal id 0; Contains tells them
        // apart.
        int internalId;
        _s2i.TryGetValue(id, out internalId);
        return internalId;
    }

    /// <summary>
    /// 包含指定id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool Contains(string id)
    {
        return _s2i.ContainsKey(id);
    }

    public bool Contains(int internalId)
    {
        return _i2s.ContainsKey(internalId);
    }

    public T Get(int internalId)
    {
        T instance;

        if (!_cache.TryGetValue(internalId, out instance))
        {
            // A row that fails to parse is not cached and default(T) is returned, so it is tried
            // again on the next call.
            if (ParseRecord(internalId, out instance))
                _cache.Add(internalId, instance);
        }

        return instance;
    }

    private bool ParseRecord(int internalId, out T instance)
    {
        instance = default(T);

        string key = internalId.ToString();
        ArrayList record = _raw[key] as ArrayList;
        if (null == record)
            return false;

        instance = new T();

        for (int i = 0; i < _header.Count; ++i)
        {
            string fieldKey = _header[i].ToString();
            // The row needs at least as many cells as there are headers, otherwise the indexer
            // throws.
            object fieldObject = record[i];

            ConfigField info;
            _fields.TryGetValue(fieldKey, out info);
            if (null == info)
                continue;

            ConfigAttribute attrib = info.attrib;

            // A failed conversion leaves the field at its default without error.
            if (null != attrib && attrib.CustomParse)
            {
                object fieldValue = CustomParse(attrib.CustomType, fieldObject);
                info.field.SetValue(instance, fieldValue);
            }
            else if(TryConvertValue(info.field.FieldType, fieldObject, out fieldObject))
            {
                info.field.SetValue(instance, fieldObject);
            }
        }

        return true;
    }

    // 自定义转换
    private static object CustomParse(System.Type typeinfo, object content)
    {
        // Returns null when the type does not implement ICustomParse.
        ICustomParse p = Activator.CreateInstance(typeinfo) as ICustomParse;
        if (null != p)
        {
            p.Parse(content);
        }

        return p;
    }
}
