/*
 * Builds typed objects from a Hashtable config table by reflection. The table holds a "headers"
 * ArrayList of column names and rows keyed by numeric strings, each an ArrayList of cells. Init
 * maps every ConfigAttribute column name to its header position, ParseOne checks a key and creates
 * an instance, and Set walks the type's public fields, reading cells through that map and
 * converting them with CovertValue. The Parse overloads gather instances into a list or into
 * dictionaries keyed by internal id or by a named field's value. Headers, index map, field list
 * and row type are shared state, set by the first Parse (or by SetHeader, SetFiledIndexs and
 * SetFiledInfos) and kept until Clear, so one instance serves one row type at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


/// <summary>
/// Named converter chosen by a ConfigAttribute's ParseFuncKey in CovertValue; it receives the raw
/// cell, and its return value is written to the field as is.
/// </summary>
public delegate object ParseFunc(object value);

public class ConfigParse
{
    // type is (int ) id标志
    const string INTERNAL_ID = "internalId";
    /// <summary>
    /// Handlers keyed by name; AddParseFunc keeps the first one per key, and Clear empties them, so
    /// they must be added again after Clear.
    /// </summary>
    Dictionary<string, ParseFunc> parseFuncs = new Dictionary<string, ParseFunc>();
    /// <summary>
    /// Column name to header position. Array attributes add one entry per slot, named Name plus a
    /// 1-based suffix: Name "reward" with ArraySize 3 gives "reward1", "reward2" and "reward3".
    /// </summary>
    Dictionary<string, int> indexs;
    /// <summary>
    /// Row type recorded by Init; the keyed Parse overloads look up keyName on it.
    /// </summary>
    System.Type typeInfo;
    /// <summary>
    /// Null means the parser isn't set up yet; every Parse overload calls Init only in that case.
    /// </summary>
    ArrayList headers;
    /// <summary>
    /// Public fields of the row type; Set visits each of them for every row.
    /// </summary>
    FieldInfo[] fieldInfos;

    public ConfigParse()
    {
    }

    /// <summary>
    /// Setting headers counts as set-up, so later Parse calls skip Init; the index map and field
    /// list then have to come from SetFiledIndexs and SetFiledInfos before Set can run.
    /// </summary>
    public void SetHeader(ArrayList header)
    {
        headers = header ;
    }

    // 转换所有数据，保存到list中
    public void Parse<T>(Hashtable sources, out List<T> container)
    {
        // State from an earlier call is reused as is, so a different T is only set up again after
        // Clear has put headers back to null.
        if (headers == null)
        {
            Init<T>(sources);
        }

        container = new List<T>();

        // The "headers" entry and any other key that isn't an Int32 are enumerated too; ParseOne
        // rejects them and they are skipped.
        IEnumerator keys = sources.Keys.GetEnumerator();
        while (keys.MoveNext())
        {
            // A value that isn't an ArrayList becomes null here, which ParseOne also rejects.
            ArrayList attribs = sources[keys.Current.ToString()] as ArrayList;

            int int_key = -1;

            T instance;
            if (!ParseOne(attribs, keys.Current.ToString(), out instance, out int_key))
            {
                continue;
            }
            Set(instance, attribs, int_key);
            // Entries are added in Hashtable enumeration order, which does not follow the ids.
            container.Add(instance);
        }
    }

    /// <summary>
    /// A second handler for a key already present is ignored without notice.
    /// </summary>
    public void AddParseFunc(string key, ParseFunc handler) {
        if (!parseFuncs.ContainsKey(key)) {
            parseFuncs.Add(key, handler);
        }
    }

    /// <summary>
    /// Returns false when the key is not an Int32, the row is null or headers is unset; the
    /// instance is created before these checks, so the out value is a fresh object even on false.
    /// </summary>
    public bool ParseOne<T>(ArrayList datas, object htKey, out T instance, out int internalId)
    {
        instance = Activator.CreateInstance<T>();

        //internalId
        if (!System.Int32.TryParse(htKey.ToString(), out internalId))
        {
            return false;
        }

        // atributes
        if (datas == null)
        {
            return false;
        }
        if (headers == null)
        {
            D.error("config parse is not init!");
            return false;
        }
        // Set reads fieldInfos and indexs, which a non-null headers alone does not guarantee.
        Set(instance, datas, internalId);
        return true;
    }

    /// <summary>
    /// Same checks as the int version, but the key is parsed as Int64, so "3000000000", which fails
    /// Int32.TryParse, is accepted; it feeds the Parse overload whose second dictionary is keyed by
    /// long.
    /// </summary>
    protected bool ParseOne<T>(ArrayList datas, object htKey, out T instance, out long internalId)
    {
        instance = Activator.CreateInstance<T>();

        //internalId
        if (!System.Int64.TryParse(htKey.ToString(), out internalId))
        {
            return false;
        }

        // atributes
        if (datas == null)
        {
            return false;
        }
        if (headers == null)
        {
            D.error("config parse is not init!");
            return false;
        }

        Set(instance, datas, internalId);
        return true;
    }

    public void Parse<T>(Hashtable sources, out Dictionary<int, T> container)
    {
        if (headers == null)
        {
            Init<T>(sources);
        }

        container = new Dictionary<int, T>();

        IEnumerator keys = sources.Keys.GetEnumerator();
        while (keys.MoveNext())
        {
            ArrayList attribs = sources[keys.Current.ToString()] as ArrayList;

            int int_key = -1;

            T instance;
            if (!ParseOne(attribs, keys.Current.ToString(), out instance, out int_key))
            {
                continue;
            }
            // Different keys can parse to the same id, e.g. "1" and "01", and then Add throws
            // ArgumentException.
            container.Add(int_key, instance);
        }
    }

    // 通过某个数据值作为key来存储
    public void Parse<T, T1>(Hashtable sources, string keyName, out Dictionary<T1, T> container, out Dictionary<int, T> container1)
    {
        if (headers == null)
        {
            Init<T>(sources);
        }

        container = new Dictionary<T1, T>();
        container1 = new Dictionary<int, T>();

        IEnumerator keys = sources.Keys.GetEnumerator();
        while (keys.MoveNext())
        {
            ArrayList attribs = sources[keys.Current.ToString()] as ArrayList;

            int int_key = -1;
            int internalId;

            T instance;
            if (!ParseOne<T>(attribs, keys.Current.ToString(), out instance, out internalId))
            {
                continue;
            }

            // GetField finds only public fields; if keyName names none, field is null and the next
            // line throws.
            FieldInfo field = typeInfo.GetField(keyName);
            // Convert.ChangeType brings the field's value to T1, e.g. an int field holding 5 with
            // T1 string gives "5"; a null value with a value-type T1 throws InvalidCastException.
            T1 value = (T1)Convert.ChangeType(field.GetValue(instance), typeof(T1));

            // Two rows with the same keyName value make Add throw ArgumentException; both
            // dictionaries hold the same instance objects.
            container.Add(value, instance);
            container1.Add(internalId, instance);
        }
    }
    /// <summary>
    /// Twin of the overload above, with internal ids parsed as Int64 for ids outside the int range.
    /// </summary>
    public void Parse<T, T1>(Hashtable sources, string keyName, out Dictionary<T1, T> container, out Dictionary<long, T> container1)
    {
        if (headers == null)
        {
            Init<T>(sources);
        }

        container = new Dictionary<T1, T>();
        container1 = new Dictionary<long, T>();

        IEnumerator keys = sources.Keys.GetEnumerator();
        while (keys.MoveNext())
        {
            ArrayList attribs = sources[keys.Current.ToString()] as ArrayList;

            long int_key = -1;
            long internalId;

            T instance;
            if (!ParseOne<T>(attribs, keys.Current.ToString(), out instance, out internalId))
            {
                continue;
            }

            FieldInfo field = typeInfo.GetField(keyName);
            T1 value = (T1)Convert.ChangeType(field.GetValue(instance), typeof(T1));

            container.Add(value, instance);
            container1.Add(internalId, instance);
        }
    }

    /// <summary>
    /// Only the keyName dictionary is produced; internal ids serve just to accept or reject rows.
    /// </summary>
    public void Parse<T, T1>(Hashtable sources, string keyName, out Dictionary<T1, T> container)
    {
        if (headers == null)
        {
            Init<T>(sources);
        }

        container = new Dictionary<T1, T>();

        IEnumerator keys = sources.Keys.GetEnumerator();
        while (keys.MoveNext())
        {
            ArrayList attribs = sources[keys.Current.ToString()] as ArrayList;

            int int_key = -1;
            int internalId;

            T instance;
            if (!ParseOne<T>(attribs, keys.Current.ToString(), out instance, out internalId))
            {
                continue;
            }
            Set(instance, attribs, internalId);

            FieldInfo field = typeInfo.GetField(keyName);
            T1 value = (T1)Convert.ChangeType(field.GetValue(instance), typeof(T1));

            container.Add(value, instance);
        }
    }

    /// <summary>
    /// Everything is reset, so the next Parse calls Init for its own T.
    /// </summary>
    public void Clear()
    {
        if (indexs != null)
        {
            indexs.Clear();
            indexs = null;
        }
        headers = null;

        typeInfo = null;
        fieldInfos = null;

        parseFuncs.Clear();
    }

    /// <summary>
    /// The dictionary is kept by reference, and Init clears and refills whatever map is stored, so
    /// a map handed in here is emptied if a Parse call later triggers Init.
    /// </summary>
    public void SetFiledIndexs(Dictionary<string, int> indexs)
    {
        this.indexs = indexs;
    }

    /// <summary>
    /// Fills indexs from sources["headers"] for each field carrying ConfigAttribute and records the
    /// type's public fields for Set; it runs only while headers is null.
    /// </summary>
    void Init<T>(Hashtable sources)
    {
        if (null != indexs)
        {
            indexs.Clear();
        }
        else
        {
            indexs = new Dictionary<string, int>();
        }
        typeInfo = typeof(T);

        // A missing or non-ArrayList headers entry leaves headers null; every row then fails
        // ParseOne's header check, so Parse returns an empty container and tries Init again next
        // time.
        headers = sources["headers"] as ArrayList;
        if (headers == null)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", typeInfo.FullName);
            return;
        }

        // 获得序列化的表结构 字段
        fieldInfos = typeInfo.GetFields();
        for (int i = 0; i < fieldInfos.Length; i++)
        {
            FieldInfo info = fieldInfos[i];

            // 得到字段的CustomAttributes
            Object[] objs = info.GetCustomAttributes(typeof(ConfigAttribute), false);

            if (objs == null || objs.Length == 0)
                continue;
            // Only the first ConfigAttribute of a field has its columns registered here.
            ConfigAttribute attrib = (ConfigAttribute)objs[0];
            int index = -1;
            string name = string.Empty;
            if (attrib.IsArray)
            {
                for (int j = 0; j < attrib.ArraySize; j++)
                {
                    // Set rebuilds the same names with Name + (k + 1), so both sides must agree on
                    // the 1-based suffix.
                    name = string.Format("{0}{1}", attrib.Name, j + 1);

                    index = ConfigManager.GetIndex(headers, name);
                    // Two fields that declare the same column name make Add throw
                    // ArgumentException.
                    indexs.Add(name, index);
                }
            }
            else
            {
                name = attrib.Name;

                index = ConfigManager.GetIndex(headers, attrib.Name);
                indexs.Add(name, index);
            }


        }
        // An empty map doesn't stop parsing: headers stays set, rows still pass ParseOne, and Set
        // can then fill only the internalId field.
        if (indexs.Count == 0)
        {
            D.error(" can not parse empty configAttribute array !");
            return;
        }
    }

    /// <summary>
    /// Fills one instance from one row. A field named internalId receives the row id; a field
    /// without ConfigAttribute is read only when its own name is a key in indexs; attributed fields
    /// read their column, or for array attributes every numbered column, converted by CovertValue.
    /// An empty cell leaves the field at its default.
    /// </summary>
    public void Set<T>(T instance, ArrayList datas, int internalId)
    {
        // fieldInfos must already be set by Init or SetFiledInfos; it is dereferenced here.
        if (fieldInfos.Length > 0)
        {
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                FieldInfo info = fieldInfos[i];
                if (info.Name == INTERNAL_ID)
                {
                    info.SetValue(instance, internalId);
                }
                else
                {
                    Object[] objs = info.GetCustomAttributes(typeof(ConfigAttribute), false);
                    if (objs.Length == 0 && indexs.ContainsKey(info.Name))
                    {
                        int index = indexs[info.Name];
                        object value = ConfigManager.GetRawData(datas, index);
                        // Empty text is skipped rather than converted, since Convert.ChangeType
                        // rejects "" for numbers; an int field with an empty cell keeps 0.
                        if (string.IsNullOrEmpty(value.ToString()))
                        {
                            continue;
                        }
                        object realValue = CovertValue(info.FieldType, value);
                        info.SetValue(instance, realValue);
                    }

                    if (objs.Length > 0)
                    {
                        for (int j = 0; j < objs.Length; j++)
                        {
                            ConfigAttribute in_attribute = objs[j] as ConfigAttribute;
                            if (!in_attribute.IsArray)
                            {
                                // The attribute's name must be in indexs, otherwise the indexer
                                // throws KeyNotFoundException.
                                int index = indexs[in_attribute.Name];
                                object value = ConfigManager.GetRawData(datas, index);
                                if (string.IsNullOrEmpty(value.ToString()))
                                {
                                    // This continue moves on to the field's next attribute, not to
                                    // the next field.
                                    continue;
                                }
                                object realValue = CovertValue(info.FieldType, value, in_attribute);
                                info.SetValue(instance, realValue);
                            }
                            else
                            {
                                ArrayList value = new ArrayList();
                                for (int k = 0; k < in_attribute.ArraySize; k++)
                                {
                                    string name = in_attribute.Name + (k + 1);
                                    int index = indexs[name];
                                    object data = ConfigManager.GetRawData(datas, index);
                                    if (string.IsNullOrEmpty(data.ToString()))
                                    {
                                        // Empty cells are dropped, not kept as gaps: cells "5",
                                        // "", "7" give a two-element array {5, 7}.
                                        continue;
                                    }
                                    string type = info.FieldType.ToString();
                                    // The element type name comes from cutting "[]" off the array
                                    // type's name, e.g. "System.Int32[]" becomes "System.Int32";
                                    // Type.GetType with a name lacking an assembly resolves only
                                    // core-library types and types of the executing assembly.
                                    type = type.Substring(0, type.Length - 2);

                                    System.Type arrayType = System.Type.GetType(type);
                                    value.Add(CovertValue(arrayType, data, in_attribute));
                                }
                                // ToArray builds an array of the field's element type, so typed
                                // array fields such as int[] receive a matching array.
                                info.SetValue(instance, value.ToArray(info.FieldType.GetElementType()));
                            }
                        }
                    }
                }
            }
        }
    }

    public void SetFiledInfos(FieldInfo[] infos)
    {
        this.fieldInfos = infos;
    }

    /// <summary>
    /// Same as the int version, except that the long id is what goes into the internalId field.
    /// </summary>
    public void Set<T>(T instance, ArrayList datas, long internalId)
    {
        if (fieldInfos.Length > 0)
        {
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                FieldInfo info = fieldInfos[i];
                if (info.Name == INTERNAL_ID)
                {
                    info.SetValue(instance, internalId);
                }
                else
                {
                    Object[] objs = info.GetCustomAttributes(typeof(ConfigAttribute), false);
                    if (objs.Length == 0 && indexs.ContainsKey(info.Name))
                    {
                        int index = indexs[info.Name];
                        object value = ConfigManager.GetRawData(datas, index);
                        if (string.IsNullOrEmpty(value.ToString()))
                        {
                            continue;
                        }
                        object realValue = CovertValue(info.FieldType, value);
                        info.SetValue(instance, realValue);
                    }

                    if (objs.Length > 0)
                    {
                        for (int j = 0; j < objs.Length; j++)
                        {
                            ConfigAttribute in_attribute = objs[j] as ConfigAttribute;
                            if (!in_attribute.IsArray)
                            {
                                int index = indexs[in_attribute.Name];
                                object value = ConfigManager.GetRawData(datas, index);
                                if (string.IsNullOrEmpty(value.ToString()))
                                {
                                    continue;
                                }
                                object realValue = CovertValue(info.FieldType, value, in_attribute);
                                info.SetValue(instance, realValue);
                            }
                            else
                            {
                                ArrayList value = new ArrayList();
                                for (int k = 0; k < in_attribute.ArraySize; k++)
                                {
                                    string name = in_attribute.Name + (k + 1);
                                    int index = indexs[name];
                                    object data = ConfigManager.GetRawData(datas, index);
                                    if (string.IsNullOrEmpty(data.ToString()))
                                    {
                                        continue;
                                    }
                                    string type = info.FieldType.ToString();
                                    type = type.Substring(0, type.Length - 2);

                                    System.Type arrayType = System.Type.GetType(type);
                                    value.Add(CovertValue(arrayType, data, in_attribute));
                                }
                                info.SetValue(instance, value.ToArray(info.FieldType.GetElementType()));
                            }
                        }
                    }
                }
            }
        }
    }

    // 自定义转换
    private object CustomParse(System.Type typeinfo, object content)
    {
        // The type is built with its parameterless constructor; if it implements ICustomParse it
        // fills itself from content, otherwise the unfilled instance is returned.
        object instance = Activator.CreateInstance(typeinfo);
        if (instance is ICustomParse)
        {
            ICustomParse p = (ICustomParse)instance;
            p.Parse(content);
        }
        return instance;
    }

    /// <summary>
    /// Turns one raw cell into a field value. Checks run in order: enum, date to seconds, numeric
    /// bool text, list-valued attributes, custom parsing (a named handler before CustomType), and
    /// finally Convert.ChangeType on the trimmed text.
    /// </summary>
    private object CovertValue(System.Type targetType, object value, ConfigAttribute att = null)
    {
        object result = null;
        if (targetType.IsEnum)
        {
            // For a string cell Enum.IsDefined checks member names; an undefined value yields
            // null.
            if (Enum.IsDefined(targetType, value))
            {
                result = Enum.Parse(targetType, value.ToString());
            }
        }
        else
        {
            if (att != null && att.IsTimeSpan)
            {
                // The date becomes seconds since 1970-01-01 UTC as a double, e.g. one day after
                // that moment gives 86400; ToUniversalTime treats an unspecified time as local.
                DateTime times = Convert.ToDateTime(value);
                TimeSpan span = times.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                value = span.TotalSeconds;
            }

            // The trimmed text feeds only the final ChangeType; the list and custom branches get
            // the untrimmed value.
            string val = value.ToString();
            val = val.Trim();
            if (targetType.ToString() == typeof(bool).ToString())
            {//把数字转成true false
                // "1" becomes "true" and "0" becomes "false"; other text such as "True" passes on
                // unchanged, while "2" makes the final conversion throw FormatException.
                if (val == "0" || val == "1")
                {
                    val = val == "0" ? "false" : "true";
                }
            }

            if (att != null)
            {
                if (att.IsArrayList)
                {
                    // A cell that is already an ArrayList has its elements copied or custom-parsed
                    // below; any other cell is read as a Hashtable whose keys form the list.
                    ArrayList array = value as ArrayList;
                    ArrayList result_array = new ArrayList();
                    if (array == null)
                    {
                        
                        array = new ArrayList();
                        
                        Hashtable ht = value as Hashtable;
                        List<string> sortedKeys = null;
                        Dictionary<string, string> valueAndkey = null;
                        if (att.NeedValueSort)
                        {
                            valueAndkey = new Dictionary<string, string>();
                            sortedKeys = new List<string>();
                        }

                        if (ht != null)
                        {
                            IEnumerator keys = ht.Keys.GetEnumerator();

                            while (keys.MoveNext())
                            {
                                string key = keys.Current.ToString();
                                result_array.Add(key);

                                if (valueAndkey != null)
                                {

                                    // A repeated sort value makes Add throw before sortedKeys.Add,
                                    // and the catch drops that key: values a:"2", b:"1", c:"2"
                                    // give [b, a] with c left out, or [b, c] with a left out,
                                    // depending on enumeration order.
                                    try
                                    {
                                        string sortValue = ht[keys.Current].ToString();
                                        valueAndkey.Add(sortValue, key);
                                        sortedKeys.Add(sortValue);
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }

                            }
                        }

                        if (att.NeedValueSort)
                        {
                            // Compare orders numeric texts by value; texts that are not Int32
                            // compare equal to everything, and List.Sort is unstable, so their
                            // order is not fixed.
                            sortedKeys.Sort(Compare);
                            // Without NeedValueSort the keys stay in Hashtable order; with it they
                            // are replaced by the sorted keys.
                            result_array.Clear();
                            for (int i = 0; i < sortedKeys.Count; i++)
                            {
                                string k = sortedKeys[i];
                                result_array.Add(valueAndkey[k]);
                            }
                        }
                        // A cell that is neither an ArrayList nor a Hashtable yields an empty
                        // list.
                        return result_array;
                    }

                    for (int i = 0; i < array.Count; i++)
                    {
                        if (att.CustomType != null && att.CustomParse)
                        {
                            object content = CustomParse(att.CustomType, array[i]);
                            result_array.Add(content);
                        }
                        else
                        {
                            result_array.Add(array[i]);
                        }
                    }
                    return result_array;
                }
                else if (att.CustomParse)
                {
                    // A handler registered under ParseFuncKey wins over CustomType and receives
                    // the raw value, already turned into seconds when IsTimeSpan is set.
                    if (!string.IsNullOrEmpty(att.ParseFuncKey) && parseFuncs.ContainsKey(att.ParseFuncKey)) {
                        ParseFunc handler = parseFuncs[att.ParseFuncKey];
                        return handler(value);

                    }
                    else {
                        return CustomParse(att.CustomType, value);
                    }

                }
            }
            // Example: " 42 " for an int field trims to "42" and converts to 42; text that does
            // not fit the type throws FormatException.
            result = Convert.ChangeType(val, targetType);
        }
        return result;
    }

    /// <summary>
    /// Numeric order: "9" sorts before "10", unlike string order; if either side is not an Int32
    /// the pair counts as equal.
    /// </summary>
    private int Compare(object a, object b)
    {
        int valueA;
        bool Aresult = System.Int32.TryParse(a.ToString(), out valueA);
        int valueB;
        bool Bresult = System.Int32.TryParse(b.ToString(), out valueB);
        if (Aresult && Bresult)
        {
            return valueA.CompareTo(valueB);
        }
        else
        {
            return 0;
        }
    }
}
