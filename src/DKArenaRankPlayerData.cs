/*
 * Holds one leaderboard entry decoded from a server hash table and builds the display name, adding
 * the alliance tag in front when there is one. Decode sets only the fields whose keys are present
 * and non-null, so absent keys keep the defaults, including a score of 1000. The rank is set by
 * the caller from the table key, not by Decode.
 */
using System;
using System.Collections;
using UnityEngine;

public class DKArenaRankPlayerData
{
    public int rank = 0;
    public long uid = 0;
    public string name = null;
    public string icon = null;
    public int portrait = 0;
    public string alliance = null;
    public long score = 1000;

    /// <summary>
    /// Example: alliance "X" and name "Y" give "[X]Y"; a null or empty alliance gives just the
    /// name.
    /// </summary>
    public string UserName
    {
        get
        {
            if (!string.IsNullOrEmpty(alliance))
            {
                return "[" + alliance + "]" + name;
            }
            else
            {
                return name;
            }
        }
    }

    public void Decode(object orgs)
    {
        // Numeric fields are parsed from their string form; a value that does not parse sets the
        // field to 0, because TryParse writes 0 on failure.
        string str = string.Empty;
        // The argument is expected to be a hash table, since the key checks run on the cast result
        // directly.
        var data = orgs as Hashtable;
        if (data.ContainsKey("uid") && data["uid"] != null)
        {
            str = data["uid"].ToString();
            Int64.TryParse(str, out this.uid);
        }
        if (data.ContainsKey("portrait") && data["portrait"] != null)
        {
            str = data["portrait"].ToString();
            Int32.TryParse(str, out this.portrait);
        }
        if (data.ContainsKey("icon") && data["icon"] != null)
        {
            this.icon = data["icon"].ToString();
        }
        if (data.ContainsKey("name") && data["name"] != null)
        {
            this.name = data["name"].ToString();
        }
        if (data.ContainsKey("alliance") && data["alliance"] != null)
        {
            this.alliance = data["alliance"].ToString();
        }
        if (data.ContainsKey("score") && data["score"] != null)
        {
            str = data["score"].ToString();
            Int64.TryParse(str, out this.score);
        }
    }
}
