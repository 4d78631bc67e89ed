using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Holds the game's config tables. LoadConfigFilesState downloads the files of the server's config
/// list into the local config folder (NetApi.BuildLocalPath); each DB_* table is built from its file
/// by its own BuildDB the first time it is asked for, and kept until ClearData. A file is one JSON
/// object: "headers" is the list of column names, every other key is a row's internal id and holds
/// that row's cells in header order. The static Get* helpers read one cell of such a row.
/// </summary>
public partial class ConfigManager
{
    private static ConfigManager _inst;

    public static ConfigManager inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = new ConfigManager();
            }
            return _inst;
        }
    }

    /// <summary>
    /// Built tables by config file name.
    /// </summary>
    private Dictionary<string, object> _tables = new Dictionary<string, object>();

    /// <summary>
    /// Every row the tables registered, by internal id. Internal ids are shared by all the tables,
    /// so the first row registered under an id keeps it.
    /// </summary>
    private Dictionary<int, object> _datas = new Dictionary<int, object>();

    public void Init()
    {
        ClearData();
    }

    /// <summary>
    /// Drops every table and registered row; the tables are built again from the files on their
    /// next use.
    /// </summary>
    public void ClearData()
    {
        _tables.Clear();
        _datas.Clear();
    }

    public void AddData(int internalId, object data)
    {
        if (_datas.ContainsKey(internalId))
        {
            D.warn("ConfigManager: internal id {0} is already used by {1}; {2} is not registered", internalId, _datas[internalId].GetType(), data == null ? "null" : data.GetType().ToString());
            return;
        }
        _datas.Add(internalId, data);
    }

    /// <summary>
    /// The table kept for fileName, built by build from the file on first use. While the file is
    /// missing or unreadable an empty table is handed out and nothing is kept, so the table is
    /// built once the file is there.
    /// </summary>
    private T GetTable<T>(string fileName, Action<T, object> build) where T : new()
    {
        object table;
        if (_tables.TryGetValue(fileName, out table))
        {
            return (T)table;
        }
        T created = new T();
        object res = LoadConfig(fileName);
        if (res == null)
        {
            return created;
        }
        build(created, res);
        _tables[fileName] = created;
        return created;
    }

    /// <summary>
    /// The parsed content of a local config file, or null when it is missing or not JSON.
    /// </summary>
    private object LoadConfig(string fileName)
    {
        string path = NetApi.inst.BuildLocalPath(fileName);
        if (!File.Exists(path))
        {
            D.error("ConfigManager: config file {0} is missing", path);
            return null;
        }
        object res = Utils.Json2Object(File.ReadAllText(path, Encoding.UTF8), true);
        if (res == null)
        {
            D.error("ConfigManager: config file {0} is not valid JSON", path);
        }
        return res;
    }

    /// <summary>
    /// Position of a column in the header row, or -1 when the table has no such column.
    /// </summary>
    public static int GetIndex(ArrayList headers, string name)
    {
        if (headers == null)
        {
            return -1;
        }
        for (int i = 0; i < headers.Count; i++)
        {
            if (headers[i] != null && headers[i].ToString() == name)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The cell at index, or an empty string for a missing column, a short row or a null cell,
    /// so the result is never null.
    /// </summary>
    public static object GetRawData(ArrayList datas, int index)
    {
        if (datas == null || index < 0 || index >= datas.Count || datas[index] == null)
        {
            return string.Empty;
        }
        return datas[index];
    }

    public static string GetString(ArrayList datas, int index)
    {
        return GetRawData(datas, index).ToString();
    }

    /// <summary>
    /// The cell as a number: an empty or non-numeric cell gives 0, a fraction is cut toward zero.
    /// </summary>
    public static int GetInt(ArrayList datas, int index)
    {
        return (int)GetDouble(datas, index);
    }

    public static float GetFloat(ArrayList datas, int index)
    {
        return (float)GetDouble(datas, index);
    }

    public static double GetDouble(ArrayList datas, int index)
    {
        object raw = GetRawData(datas, index);
        if (raw is bool)
        {
            return (bool)raw ? 1 : 0;
        }
        double value;
        if (double.TryParse(raw.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return 0;
    }

    /// <summary>
    /// true for a true cell, "true" in any case, or a non-zero number; false otherwise.
    /// </summary>
    public static bool GetBool(ArrayList datas, int index)
    {
        object raw = GetRawData(datas, index);
        if (raw is bool)
        {
            return (bool)raw;
        }
        string text = raw.ToString().Trim();
        bool value;
        if (bool.TryParse(text, out value))
        {
            return value;
        }
        return GetDouble(datas, index) != 0;
    }
}
