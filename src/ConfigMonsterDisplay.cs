/*
 * Turns monster display rows into ready-to-use transforms. Each MonsterDisplayInfo holds the raw
 * "x,y,z" text for offset, scaling and rotation next to the parsed Vector3 or Quaternion. BuildDB
 * parses rows into a dictionary keyed by internalId, then walks them. For the first row seen of
 * each monster type, it converts the three strings and indexes that row by type. GetData and
 * GetDataByType are plain lookups that return null on a miss.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MonsterDisplayInfo
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;
    [ConfigAttribute(Name = "monster_type")]
    public string monsterType;
    [ConfigAttribute(Name = "offset")]
    public string offsetOrgValue;
    /// <summary>
    /// Filled by ConfigMonsterDisplay.BuildDB from offsetOrgValue, not read from the table
    /// directly.
    /// </summary>
    public Vector3 offsetValue;
    [ConfigAttribute(Name = "scaling")]
    public string scalingOrgValue;
    public Vector3 scalingValue;
    [ConfigAttribute(Name = "rotation")]
    public string rotationOrgValue;
    /// <summary>
    /// Built from rotationOrgValue, read as Euler angles in degrees.
    /// </summary>
    public Quaternion rotationValue;
}

public class ConfigMonsterDisplay
{
    public Dictionary<int, MonsterDisplayInfo> _datas;
    public Dictionary<string, MonsterDisplayInfo> _type2info = new Dictionary<string, MonsterDisplayInfo>();
    public void BuildDB(object res)
    {
        // Logs the whole input as JSON on every build.
        Debug.Log("res" + Utils.Object2Json(res));
        ConfigParse parse = new ConfigParse();
        parse.Clear();
        parse.Parse<MonsterDisplayInfo, int>(res as Hashtable, "internalId", out _datas);
        var itor = _datas.Values.GetEnumerator();
        while (itor.MoveNext())
        {
            // Only the first row of each monster type, in dictionary enumeration order, is
            // converted and indexed; later rows with the same type keep default vectors and a
            // default Quaternion.
            if (!_type2info.ContainsKey(itor.Current.monsterType))
            {
                var os = itor.Current.offsetOrgValue.Split(',');
                // Anything other than exactly three comma-separated parts falls back to a default:
                // "1,2" gives Vector3.zero here, Vector3.one for scaling and identity for
                // rotation.
                if (os.Length == 3)
                {
                    // float.Parse uses the invariant culture, so "0.5" reads the same on every
                    // locale.
                    itor.Current.offsetValue.x = float.Parse(os[0], CultureInfo.InvariantCulture);
                    // Field writes like this change the stored record in place, because
                    // MonsterDisplayInfo is a class and the vector is a field, not a property.
                    itor.Current.offsetValue.y = float.Parse(os[1], CultureInfo.InvariantCulture);
                    itor.Current.offsetValue.z = float.Parse(os[2], CultureInfo.InvariantCulture);
                }
                else
                {
                    itor.Current.offsetValue = Vector3.zero;
                }
                os = itor.Current.scalingOrgValue.Split(',');
                if (os.Length == 3)
                {
                    itor.Current.scalingValue.x = float.Parse(os[0], CultureInfo.InvariantCulture);
                    itor.Current.scalingValue.y = float.Parse(os[1], CultureInfo.InvariantCulture);
                    itor.Current.scalingValue.z = float.Parse(os[2], CultureInfo.InvariantCulture);
                }
                else
                {
                    // Missing scaling means unscaled (1,1,1) rather than zero scale.
                    itor.Current.scalingValue = Vector3.one;
                }
                os = itor.Current.rotationOrgValue.Split(',');
                if (os.Length == 3)
                {
                    Vector3 e = new Vector3();
                    e.x = float.Parse(os[0], CultureInfo.InvariantCulture);
                    e.y = float.Parse(os[1], CultureInfo.InvariantCulture);
                    e.z = float.Parse(os[2], CultureInfo.InvariantCulture);
                    // Setting eulerAngles converts the degrees to a rotation; for example,
                    // "0,90,0" turns 90 degrees about the Y axis.
                    itor.Current.rotationValue.eulerAngles = e;
                }
                else
                {
                    itor.Current.rotationValue = Quaternion.identity;
                }
                // GetDataByType searches this index, so it holds one record per type.
                _type2info.Add(itor.Current.monsterType, itor.Current);
            }
        }
    }
    public MonsterDisplayInfo GetData(int internalId)
    {
        if (_datas.ContainsKey(internalId))
        {
            return _datas[internalId];
        }
        return null;
    }
    public MonsterDisplayInfo GetDataByType(string type)
    {
        if (_type2info.ContainsKey(type))
        {
            return _type2info[type];
        }
        return null;
    }
}
