/*
 * Builds a lookup from audio id to file path out of a raw table. It reads the "headers" column
 * list, finds the "id" and "path" column indexes, then turns every remaining row into an
 * AudioData. Builded is true only after a complete build and becomes false again after Clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioData
{
    public string id;
    public string fullname;
}

public class ConfigAudio
{
    Dictionary<string, AudioData> _AudioPair = new Dictionary<string, AudioData>();
    public bool Builded = false;
    public void BuildDB(object res)
    {
        Hashtable itemData = res as Hashtable;
        if (itemData == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }
        ArrayList headers = itemData["headers"] as ArrayList;
        if (headers == null)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
            return;
        }

        var idIndex = ConfigManager.GetIndex(headers, "id");
        var filenameIndex = ConfigManager.GetIndex(headers, "path");
        // Removing the headers entry keeps it out of the row loop, but it also changes the
        // caller's Hashtable.
        itemData.Remove("headers");

        foreach (var k in itemData.Keys)
        {
            AudioData data = new AudioData();

            ArrayList o = itemData[k] as ArrayList;
            if (o == null)
                continue;

            data.id = ConfigManager.GetString(o, idIndex);
            data.fullname = ConfigManager.GetString(o, filenameIndex);

            // PushData keeps the first row seen for each id, and Hashtable order is unspecified,
            // so which duplicate survives is arbitrary.
            PushData(data.id, data);
        }

        Builded = true;
    }

    public void PushData(string id, AudioData data)
    {
        if (!_AudioPair.ContainsKey(id))
        {
            _AudioPair.Add(id, data);
        }

        return;
    }

    public void Clear()
    {
        if (_AudioPair != null)
            _AudioPair.Clear();
        Builded = false;
    }

    public AudioData GetData(string id)
    {
        AudioData data = null;
        // Unknown ids give null; a null id makes TryGetValue throw ArgumentNullException.
        _AudioPair.TryGetValue(id, out data);
        return data;
    }
}
