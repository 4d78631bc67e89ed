/*
 * Loads the drop group table into two dictionaries through ConfigParse, one keyed by internal id
 * and one by string ID. BuildDB must run first; both getters return null through TryGetValue when
 * the key is absent.
 */
using System.Collections;
using System.Collections.Generic;

public class DropGroupData
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public int Type;
}

public class ConfigDropGroup
{
    private Dictionary<int, DropGroupData> m_DropGroupDataDictByInternalId;
    private Dictionary<string, DropGroupData> m_DropGroupDataDictByUniqueId;

    public void BuildDB(object result)
    {
        ConfigParse parse = new ConfigParse();
        // The string-keyed dictionary is the first out argument and the int-keyed one is the
        // second.
        parse.Parse<DropGroupData, string>(result as Hashtable, "ID", out m_DropGroupDataDictByUniqueId, out m_DropGroupDataDictByInternalId);
    }

    public DropGroupData GetByInternalId(int internalId)
    {
        DropGroupData data;
        m_DropGroupDataDictByInternalId.TryGetValue(internalId, out data);
        return data;
    }

    public DropGroupData GetByUniqueId(string uniqueId)
    {
        DropGroupData data;
        m_DropGroupDataDictByUniqueId.TryGetValue(uniqueId, out data);
        return data;
    }
}
