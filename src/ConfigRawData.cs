/*
 * Indexes a raw config Hashtable: each key that parses as an int is an internal id, the first cell
 * of its row is the row's string id, and the two are mapped both ways, while the "headers" entry
 * is kept as the column names. TryConvertValue is the shared converter, reporting failure instead
 * of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class ConfigRawData
{
    public Dictionary<string, int> _s2i;
    public Dictionary<int, string> _i2s;
    public List<int> _ids;
    public Hashtable _raw;
    public ArrayList _header;

    public void Initialize(Hashtable raw)
    {
        _s2i = new Dictionary<string, int>();
        _i2s = new Dictionary<int, string>();
        _ids = new List<int>();
        _raw = raw;
        _header = _raw["headers"] as ArrayList;

        IDictionaryEnumerator eRecords = raw.GetEnumerator();
        while (eRecords.MoveNext())
        {
            int key;
            // "headers" and any other non-integer key are skipped here.
            if (!int.TryParse(eRecords.Key.ToString(), out key))
                continue;

            ArrayList record = eRecords.Value as ArrayList;
            if (null != record && record.Count > 0)
            {
                string id = record[0].ToString();
                // A string id repeated in two rows makes Add throw ArgumentException and stops
                // Initialize.
                _s2i.Add(id, key);
                _i2s.Add(key, id);
                // _ids follows Hashtable enumeration order, not numeric order.
                _ids.Add(key);
            }
            else
            {
                D.error("invalid row.");
            }
        }
    }

    public int GetFieldIndex(string fieldName)
    {
        return ConfigManager.GetIndex(_header, fieldName);
    }

    public bool TryGetRecordField(System.Type type, int internalId, int index, out object target)
    {
        string key = internalId.ToString();
        ArrayList record = _raw[key] as ArrayList;

        bool success = TryConvertValue(type, record[index], out target);
        return success;
    }

    public static bool TryConvertValue(System.Type type, object source, out object target)
    {
        bool success = false;
        target = null;

        try
        {
            if (type.IsEnum)
            {
                // Enum.IsDefined throws for a value of an integral type other than the enum's, and
                // the catch turns that into false.
                if(Enum.IsDefined(type, source))
                {
                    target = Enum.Parse(type, source.ToString());
                    success = true;
                }
            }
            else
            {
                // A null source for a value type throws InvalidCastException, reported as false.
                target = Convert.ChangeType(source, type);
                success = true;
            }
        }
        catch
        {
            success = false;
        }

        return success;
    }
}
