/*
 * Parses the sign-in table and indexes its rows by internal id, by string id and by the Times
 * column. Lookups use TryGetValue, so a missing key gives null. All three lookups need BuildDB to
 * have filled the dictionaries first.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class ConfigSignIn
{
    private Dictionary<int, SignInData> m_SignInDataDictByInternalId;
    private Dictionary<string, SignInData> m_SignInDataDictByUniqueId;
    private Dictionary<int, SignInData> m_SignInDataDictByTimes;

    public ConfigSignIn()
    {
    }

    public void BuildDB(object result)
    {
        ConfigParse config = new ConfigParse();
        config.Parse<SignInData, string>(result as Hashtable, "ID", out m_SignInDataDictByUniqueId, out m_SignInDataDictByInternalId);

        m_SignInDataDictByTimes = new Dictionary<int, SignInData>();
        var it = m_SignInDataDictByInternalId.GetEnumerator();
        while (it.MoveNext())
        {
            // Uses indexer assignment, so when two rows share the same Times, the one enumerated
            // later replaces the earlier one.
            m_SignInDataDictByTimes[it.Current.Value.Times] = it.Current.Value;
        }
    }

    public SignInData GetByInternalId(int internalId)
    {
        SignInData info = null;
        m_SignInDataDictByInternalId.TryGetValue(internalId, out info);
        return info;
    }

    public SignInData GetByUniqueId(string uniqueId)
    {
        SignInData info = null;
        m_SignInDataDictByUniqueId.TryGetValue(uniqueId, out info);
        return info;
    }

    public SignInData GetByTimes(int times)
    {
        SignInData info = null;
        m_SignInDataDictByTimes.TryGetValue(times, out info);
        return info;
    }
}
