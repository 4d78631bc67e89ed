/*
 * Parses the simulator forbidden table into a string-id dictionary and an int-id dictionary. Get
 * reads only the string-keyed one. It returns null for unknown keys or before a successful
 * BuildDB. Clear empties both dictionaries without releasing them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// 模拟器屏蔽表：SimulatorForbidden.csv
/// </summary>
public class ConfigSimulatorForbidden
{
    Dictionary<string, SimulatorForbiddenInfo> _stringIdData;
    Dictionary<int, SimulatorForbiddenInfo> _intIdData;

    public ConfigSimulatorForbidden()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        Hashtable resTable = res as Hashtable;
        // On bad input the error is logged and any existing dictionaries are left untouched.
        if (resTable == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }

        parse.Parse<SimulatorForbiddenInfo, string>(resTable, "ID", out _stringIdData,
            out _intIdData);
    }

    public SimulatorForbiddenInfo Get(string key)
    {
        SimulatorForbiddenInfo data = null;
        if (_stringIdData != null)
            _stringIdData.TryGetValue(key, out data);
        return data;
    }

    public void Clear()
    {
        if (_stringIdData != null)
        {
            _stringIdData.Clear();
        }

        if (_intIdData != null)
        {
            _intIdData.Clear();
        }
    }
}
