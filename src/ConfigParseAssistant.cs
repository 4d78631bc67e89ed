/*
 * Looks up single config rows in raw JSON text without parsing whole files. AddConfigData stores
 * each file's text by name; lookups scan that text for a quoted key, cut out a row's array text,
 * and hand it with cached headers, index map and field list to one shared ConfigParse, whose Set
 * fills the object. Headers, index maps and field lists are cached per config name until Dispose,
 * so each name is tied to the first row type requested for it. SetHeaders has to run before
 * GetIndexs, which reads the cached headers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


public class ConfigParseAssistant
{
    /// <summary>
    /// config file names
    /// </summary>
    public struct ConfigFileNames
    {
        public const string QUESTS_GROUP = "quest_group_main.json";   //group
        public const string QUESTS = "quests.json";
        public const string ITEMS = "itemlist.json";
        public const string SHOP = "shop.json";
        public const string RESEARCH = "researches.json";
        public const string TECH = "tech.json";
        public const string DROP_MAIN = "drop_main.json";
        public const string SIGN = "sign_in.json";
    }


    static ConfigParseAssistant _instance;
    Dictionary<string, string> contents = new Dictionary<string, string>();
    Dictionary<string, ArrayList> headers = new Dictionary<string, ArrayList>();
    Dictionary<string, Dictionary<string, int>> indexs = new Dictionary<string, Dictionary<string, int>>();
    Dictionary<string, FieldInfo[]> fieldInfos = new Dictionary<string, FieldInfo[]>();

    ConfigParse parse = new ConfigParse();

    /// <summary>
    /// Created on first access and shared by every caller afterwards.
    /// </summary>
    public static ConfigParseAssistant Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ConfigParseAssistant();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Replacing text keeps the headers, indexes and field list already cached for that key until
    /// Dispose.
    /// </summary>
    public void AddConfigData(string key, string content)
    {
        if (!contents.ContainsKey(key))
        {
            contents.Add(key, content);
        }
        else
        {
            contents[key] = content;
        }
    }

    /// <summary>
    /// Only this object's text and caches are cleared; the shared ConfigParse keeps whatever it was
    /// last given.
    /// </summary>
    public void Dispose()
    {
        contents.Clear();
        headers.Clear();
        indexs.Clear();
        fieldInfos.Clear();
    }

    //only parse field CustomAttribute
    Dictionary<string, int> GetIndexs<T>(string configKey)
    {
        // The map is cached per config name, not per type, so a later T for the same name gets the
        // first type's map.
        if (indexs.ContainsKey(configKey))
            return indexs[configKey];

        System.Type typeInfo = typeof(T);
        FieldInfo[] typeFields;
        Dictionary<string, int> result = new Dictionary<string, int>();

        // Throws KeyNotFoundException unless SetHeaders has already cached headers for this name.
        ArrayList headerInfos = headers[configKey];
        typeFields = typeInfo.GetFields();
        // The field list is stored once per name, so it too stays tied to the first T.
        if (!fieldInfos.ContainsKey(configKey))
            fieldInfos.Add(configKey, typeFields);

        for (int i = 0; i < typeFields.Length; i++)
        {
            FieldInfo info = typeFields[i];

            object[] objs = info.GetCustomAttributes(typeof(ConfigAttribute), false);

            if (objs == null || objs.Length == 0)
                continue;
            ConfigAttribute attrib = (ConfigAttribute)objs[0];
            int index = -1;
            string name = string.Empty;
            if (attrib.IsArray)
            {
                for (int j = 0; j < attrib.ArraySize; j++)
                {
                    name = string.Format("{0}{1}", attrib.Name, j + 1);
                    index = ConfigManager.GetIndex(headerInfos, name);
                    result.Add(name, index);
                }
            }
            else
            {
                name = attrib.Name;
                index = ConfigManager.GetIndex(headerInfos, attrib.Name);
                result.Add(name, index);
            }
        }
        indexs.Add(configKey, result);
        return result;

    }

    /// <summary>
    /// Returns default(T) when the name is unknown or no quoted key equals the id; otherwise the
    /// row's array text is filled into a new T through the shared parser.
    /// </summary>
    public T Find<T>(string key, int internalId)
    {
        // Find matches the id text only as a whole quoted key, so id 7 does not match "17".
        string objectString = Find(key, internalId);
        if (string.IsNullOrEmpty(objectString))
        {
            return default(T);
        }

        SetHeaders(key);

        Dictionary<string, int> indexs = GetIndexs<T>(key);
        FieldInfo[] fieldInfos = this.fieldInfos[key];
        T result = System.Activator.CreateInstance<T>();

        ArrayList datas = (ArrayList)Utils.Json2Object(objectString, true);
        // The shared parser's index map and field list are replaced on every lookup, so they match
        // the config being read.
        parse.SetFiledIndexs(indexs);
        parse.SetFiledInfos(fieldInfos);

        parse.Set(result, datas, internalId);
        return result;
    }

    /// <summary>
    /// Returns null for an unknown config name and an empty list when no row contains the key; a
    /// value-type T is always added, since it is never null.
    /// </summary>
    public List<T> FindAll<T>(string configName, string key)
    {
        if (IsEmpty(configName))
        {
            return null;
        }
        // The key is matched as quoted text anywhere in a row, so it can hit an id or any string
        // cell.
        List<string> objectStrings = FindAll(contents[configName], key);
        List<T> results = new List<T>();
        if (objectStrings == null)
        {
            return results;
        }

        for (int i = 0; i < objectStrings.Count; i++)
        {
            string content = objectStrings[i];
            T result = ParseOne<T>(configName, content);
            if (result != null)
            {
                results.Add(result);
            }
        }
        return results;
    }

    /// <summary>
    /// Expects text shaped like a quoted id, a colon and an array, as cut out by FindAll or
    /// FindOne; null, or text with no colon, gives default(T).
    /// </summary>
    T ParseOne<T>(string configName, string content)
    {
        if (content == null)
        {
            return default(T);
        }

        // Splits on the first colon only, so colons in cell values stay in the row.
        string[] contentInfos = content.Split(new char[] { ':' }, 2);

        if (contentInfos.Length < 2)
        {
            return default(T);
        }

        //源id
        string source_id = contentInfos[0];
        if (source_id.IndexOf('"') > -1)
        {
            // Removes the surrounding quote characters by dropping the first and last character.
            source_id = source_id.Substring(1, source_id.Length - 2);
        }

        // A non-numeric id throws FormatException.
        int id = int.Parse(source_id);

        content = contentInfos[1];


        SetHeaders(configName);

        Dictionary<string, int> indexs = GetIndexs<T>(configName);
        FieldInfo[] fieldInfos = this.fieldInfos[configName];
        T result = System.Activator.CreateInstance<T>();

        ArrayList datas = (ArrayList)Utils.Json2Object(content, true);
        parse.SetFiledIndexs(indexs);
        parse.SetFiledInfos(fieldInfos);

        parse.Set(result, datas, id);

        return result;
    }

    /// <summary>
    /// Parses the row holding the first occurrence of the quoted key; when the key is absent
    /// FindOne returns null and the result is default(T).
    /// </summary>
    public T Find<T>(string configName, string key)
    {
        if (IsEmpty(configName))
        {
            return default(T);
        }
        string content = contents[configName];
        string objectString = FindOne(content, key);

        return ParseOne<T>(configName, objectString);
    }

    /// <summary>
    /// Reuses cached headers when present; otherwise cuts the "headers" row out of the stored text
    /// and caches it. For an unknown name it returns without touching the parser, which keeps its
    /// previous headers.
    /// </summary>
    void SetHeaders(string key)
    {
        ArrayList configHeader = null;
        if (headers.ContainsKey(key))
        {
            configHeader = headers[key];
            parse.SetHeader(configHeader);
            return;
        }

        if (!contents.ContainsKey(key))
        {
            return;
        }
        string content = contents[key];
        string headerKey = "headers";
        content = Find(content, headerKey);
        configHeader = (ArrayList)Utils.Json2Object(content, true);
        headers.Add(key, configHeader);

        parse.SetHeader(configHeader);
    }

    /// <summary>
    /// Finds key where it is preceded by a quote and followed, after one more character, by ':',
    /// then returns the text from after the ':' through the first ']'. For {"7":[1,2]} and key "7",
    /// the match at position 2 passes both checks, the cut starts at 5 and ends at the ']' at 9,
    /// giving "[1,2]".
    /// </summary>
    string Find(string content, string key)
    {
        string requestKey = key;
        int index = -1;
        int offSet = 0;

        int startIndex = 0;
        int endIndex = 0;
        int charLength = 0;

        index = content.IndexOf(requestKey, offSet);

        if (index == -1)
            return null;


        //get the target character locations
        while (true)
        {
            char c = content[(index + requestKey.Length + 1)];

            if (c == ':' && index > 0 && content[index - 1] == '"')
            {
                startIndex = index + requestKey.Length + 2;
                // The cut ends at the first ']' after the start, so a nested array inside the row
                // ends it early.
                endIndex = content.IndexOf(']', startIndex);
                charLength = (endIndex - startIndex);
                break;
            }
            else
            {
                offSet = index + 1;
                index = content.IndexOf(requestKey, offSet);
                if (index == -1)
                    return null;
            }
        }


        string result = content.Substring(startIndex, charLength + 1);
        return result;
    }

    /// <summary>
    /// True when nothing is stored under the key; stored empty text counts as present.
    /// </summary>
    public bool IsEmpty(string key)
    {
        return !contents.ContainsKey(key);
    }

    string Find(string key, int internalId)
    {
        if (!contents.ContainsKey(key))
        {
            return null;
        }
        string content = contents[key];

        string internalIdString = internalId.ToString();

        return Find(content, internalIdString);
    }

    /// <summary>
    /// Collects the quoted-id-plus-array text of each row containing the quoted key: it searches
    /// back from the match for '[', forward for ']', then back to the row key's opening quote. For
    /// "3":["x"] with key x, '[' is at 4, ']' at 8 and the quote at 0, giving the whole text.
    /// </summary>
    List<string> FindAll(string content, string key)
    {
        List<string> result = new List<string>();
        string requestKey = "\"" + key + "\"";
        int index = -1;
        int offSet = 0;

        int startIndex = 0;
        int endIndex = 0;
        int charLength = 0;
        int contentLength = content.Length;

        index = content.IndexOf(requestKey, offSet);

        if (index < 0)
            return null;

        while (offSet < contentLength)
        {
            //get the target character locations
            int rowStart = FindCharIndex(content, '[', index, -1, false);
            int rowEnd = FindCharIndex(content, ']', index, contentLength - index, true);
            // Starting at rowStart - 2 skips the ':' before '[' and the key's closing quote,
            // which lands on the key's opening quote.
            rowStart = FindCharIndex(content, '"', rowStart - 2, -1, false);

            // After the last match IndexOf gives -1, the backward searches from there find
            // nothing, and the loop ends here.
            if (rowStart > -1)
            {
                charLength = (rowEnd - rowStart);
                startIndex = rowStart;
                string insert_content = content.Substring(startIndex, charLength + 1);
                result.Add(insert_content);
                offSet = rowEnd;
                // The next search starts at this row's ']', so a key repeated inside the same row
                // adds the row only once.
                index = content.IndexOf(requestKey, offSet);
            }
            else
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// One pass of FindAll's search: null when the key is absent, an empty string when no row
    /// bounds are found.
    /// </summary>
    string FindOne(string content, string key)
    {
        string result = string.Empty;
        string requestKey = "\"" + key + "\"";
        int index = -1;
        int offSet = 0;

        int startIndex = 0;
        int endIndex = 0;
        int charLength = 0;
        int contentLength = content.Length;

        index = content.IndexOf(requestKey, offSet);

        if (index < 0)
            return null;

        if (offSet < contentLength)
        {
            //get the target character locations
            int rowStart = FindCharIndex(content, '[', index, -1, false);
            int rowEnd = FindCharIndex(content, ']', index, contentLength - index, true);
            rowStart = FindCharIndex(content, '"', rowStart - 2, -1, false);

            if (rowStart > -1)
            {
                charLength = (rowEnd - rowStart);
                startIndex = rowStart;
                result = content.Substring(startIndex, charLength + 1);
            }
        }

        return result;
    }

    /// <summary>
    /// Moves one step before each test, so startIndex itself is never tested; stops at endIndex,
    /// which is excluded, or at either end of the string, returning -1 when c is not found. With
    /// endIndex -1 a backward search covers every position down to 0.
    /// </summary>
    int FindCharIndex(string content, char c, int startIndex, int endIndex, bool add = false)
    {
        int index = startIndex;
        int contentLength = content.Length;
        while (index != endIndex)
        {
            if (add)
            {
                index++;
                if (contentLength <= index)
                    break;
            }
            else
            {
                index--;
                if (index < 0)
                    break;
            }
            if (index == endIndex)
            {
                break;
            }
            if (content[index] == c)
            {
                return index;
            }
        }
        return -1;
    }

    void ParseAll()
    {

    }
}
