/*
 * Holds one leaderboard row built from a server Hashtable. Decode takes the rank from a separate
 * string and the player, alliance and world fields from the table. The two read-only properties
 * then format those fields for display.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;
using I2.Loc;

public class ActivityRankData
{
    public ActivityRankData()
    {
    }
    public int rank;
    public string playerName;
    public string acronym;
    public long worldId;
    public long allianceId;
    string _worldName;

    /// <summary>
    /// Prefers the kingdom name sent by the server. Failing that, it fills parameter "0" of the
    /// localized "kingdom_name" template with the world id, and it returns an empty string when the
    /// world id is 0 or less.
    /// </summary>
    public string WorldName
    {
        get
        {
            if (!string.IsNullOrEmpty(_worldName))
            {
                return _worldName;
            }
            if (worldId > 0)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("0", worldId.ToString());
                return ScriptLocalization.GetWithPara("kingdom_name", parameters, true);
            }
            return string.Empty;
        }
    }

    public bool Decode(string rankContent, object orgData)
    {
        Hashtable data = orgData as Hashtable;
        if (data == null)
            return false;
        // A rank that is not an integer rejects the whole row before any other field is read: "7"
        // gives rank 7, while "7th" returns false.
        if(!int.TryParse(rankContent, out rank))
        {
            return false;
        }
        playerName = data["name"].ToString();
        acronym = data["acronym"].ToString();
        string id = string.Empty;
        // Alliance and world ids are optional, and TryParse leaves 0 in the field when the text
        // does not parse.
        if (data.ContainsKey("aid") && data["aid"] != null)
        {
            id = data["aid"].ToString();
            long.TryParse(id, out allianceId);
        }
        if (data.ContainsKey("world_id") && data["world_id"] != null)
        {
            id = data["world_id"].ToString();
            long.TryParse(id, out worldId);
        }
            
        if (data.ContainsKey("kingdom_name") && data["kingdom_name"] != null)
        {
            _worldName = data["kingdom_name"].ToString();
        }
        return true;
    }

    /// <summary>
    /// With acronym "ABC" and name "Bob" this gives "[ABC] Bob"; with no acronym it gives only the
    /// player name.
    /// </summary>
    public string FullName
    {
        get
        {
            if (string.IsNullOrEmpty(acronym))
            {
                return playerName;
            }
            return "[" + acronym + "] " + playerName;
        }
    }
}
