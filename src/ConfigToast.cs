/*
 * Turns a loaded table of toast rows into ToastData records, stored locally by their id string and
 * also registered with ConfigManager under their numeric row key. BuildDB finds column positions
 * in the "headers" list, fills one record per row and passes it to PushData, which keeps only the
 * first record for each id. GetData reads records back, and Clear empties the local map.
 */
using System.Collections;
using System.Collections.Generic;

public class ConfigToast
{
    private Dictionary<string, ToastData> _toasts = new Dictionary<string, ToastData>();

    public void BuildDB(System.Object res)
    {
        Hashtable data = res as Hashtable;
        if (data == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }

        ArrayList headers = data["headers"] as ArrayList;
        if (headers == null)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
            return;
        }

        int idIndex = ConfigManager.GetIndex(headers, "id");
        int imageIndex = ConfigManager.GetIndex(headers, "image");
        int textIndex = ConfigManager.GetIndex(headers, "text");
        int titleIndex = ConfigManager.GetIndex(headers, "title");

        // Taken out before the loop so the enumeration never meets it, because changing a
        // Hashtable inside its foreach would throw; this also strips it from the caller's table.
        data.Remove("headers");

        foreach (var key in data.Keys)
        {
            ToastData newData = new ToastData();

            // Row keys must parse as integers, e.g. "12" gives internalId 12; any other key is
            // skipped.
            if (!int.TryParse(key.ToString(), out newData.internalId))
                continue;

            ArrayList row = data[key] as ArrayList;

            if (row == null) continue;

            newData.id = ConfigManager.GetString(row, idIndex);
            newData.icon = ConfigManager.GetString(row, imageIndex);
            newData.title = ConfigManager.GetString(row, titleIndex);
            newData.content = ConfigManager.GetString(row, textIndex);

            PushData(newData.id, newData);
        }
    }

    public void PushData(string id, ToastData data)
    {
        // A repeated id keeps the first record; the later one is neither stored nor registered
        // with ConfigManager.
        if (!_toasts.ContainsKey(id))
        {
            _toasts.Add(id, data);
            ConfigManager.inst.AddData(data.internalId, data);
        }
    }

    public void Clear()
    {
        if (_toasts != null)
        {
            _toasts.Clear();
        }
    }

    public ToastData GetData(string type)
    {
        ToastData temp = null;
        _toasts.TryGetValue(type, out temp);
        return temp;
    }
}
