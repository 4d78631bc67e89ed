/*
 * Base leaderboard row holding rank, score, display names and the alliance tag, plus a static
 * Parse that turns one server Hashtable into the matching row type. Parse picks alliance,
 * dragon-level, lord-level or player data by which key the table carries. It fills the
 * type-specific fields first, then the common ones, including the alliance name and kingdom id,
 * which have no setters and can only be set by code inside this class.
 */
using UnityEngine;
using System.Collections;

public class RankData
{

    private string _name;
    private int _KingdomId;
    private string _AllianceName = string.Empty;
    public RankData()
    {
    }

    public int Rank { get; set; }
    public long Score { get; set; }
    public virtual string Image { get; set;}

    public string OrginName { get { return _name; } }
    /// <summary>
    /// A non-empty Tag is prefixed in brackets: Tag "ABC" and name "Bob" read as "[ABC]Bob".
    /// OrginName keeps the bare name.
    /// </summary>
    public string Name
    {
        get
        {
            if (!string.IsNullOrEmpty(Tag))
            {
                return "[" + Tag + "]" + _name;
            }

            return _name;
        }
        set { _name = value; }
    }

    /// <summary>
    /// Adds ".K" and the kingdom id when that id is above 0, e.g. "[ABC]Bob.K12". Its setter writes
    /// the same field as Name.
    /// </summary>
    public string FullName
    {
        get
        {
            string retValue = string.Empty;
            if (!string.IsNullOrEmpty(Tag))
            {
                retValue = "[" + Tag + "]" + _name;
            }
            else
            {
                retValue = _name;
            }

            if (KingdomId > 0)
            {
                retValue = retValue + ".K" + KingdomId;
            }
            return retValue;
        }
        set { _name = value; }
    }

    public int KingdomId { get { return _KingdomId; } }
    public string AllianceName { get { return _AllianceName; } }
    public static RankData Parse(Hashtable source)
    {
        RankData retValue = null;

        // A null table gives null. Every other table must carry score and rank, because parsing
        // them throws when they are missing or malformed.
        if (source == null)
        {
            return null;
        }


        // The checks run in this order, so a table with both alliance_id and dragon_level becomes
        // alliance data. Alliance rows also need lang and member.
        if (IsAllianceData(source))
        {
            retValue = new AllianceRankData()
            {
                AllianceId = int.Parse(source["alliance_id"].ToString()),
                Lang = source["lang"].ToString(),
                Member = int.Parse(source["member"].ToString()),
                Rank = int.Parse(source["rank"].ToString())
            };
        }
        else if (IsDragonData(source))
        {
            // Dragon and lord rows need their level and exp; icon, portrait and power are read
            // only when present and non-null.
            DragonLevelRankData data = new DragonLevelRankData();
            data.DragonLevel = int.Parse(source["dragon_level"].ToString());
            data.DragonExp = long.Parse(source["dragon_exp"].ToString());
            if (source.ContainsKey("icon") && source["icon"] != null)
            {
                data.CustomIconUrl = source["icon"].ToString();
            }
            if (source.ContainsKey("portrait") && source["portrait"] != null)
            {
                data.Portrait = int.Parse(source["portrait"].ToString());
            }
            if (source.ContainsKey("power") && source["power"] != null)
            {
                data.Power = long.Parse(source["power"].ToString());
            }

            retValue = data;
        }
        else if (IsLordData(source))
        {
            LordLevelRankData data = new LordLevelRankData();
            data.LordLevel = int.Parse(source["lord_level"].ToString());
            data.LordExp = long.Parse(source["lord_exp"].ToString());
            if (source.ContainsKey("icon") && source["icon"] != null)
            {
                data.CustomIconUrl = source["icon"].ToString();
            }
            if (source.ContainsKey("portrait") && source["portrait"] != null)
            {
                data.Portrait = int.Parse(source["portrait"].ToString());
            }
            if (source.ContainsKey("power") && source["power"] != null)
            {
                data.Power = long.Parse(source["power"].ToString());
            }


            retValue = data;
        }
        else
        {
            // A table without any of the three marker keys becomes a plain player row with all
            // fields optional.
            var data = new PlayerRankData();
            if (source.ContainsKey("portrait") && source["portrait"] != null)
            {
                data.Portrait = int.Parse(source["portrait"].ToString());
            }
            if (source.ContainsKey("power") && source["power"] != null)
            {
                data.Power = long.Parse(source["power"].ToString());
            }
            if (source.ContainsKey("icon") && source["icon"] != null)
            {
                data.CustomIconUrl = source["icon"].ToString();
            }
            retValue = data;
        }

        // Name is optional here, unlike score and rank.
        if (source.ContainsKey("name") && source["name"] != null)
        {
            retValue.Name = source["name"].ToString();
        }
        retValue.Score = long.Parse(source["score"].ToString());
        retValue.Rank = int.Parse(source["rank"].ToString());
        if (source.ContainsKey("uid"))
        {
            retValue.UID = source["uid"].ToString();
        }

        // A present tag requires its alliance symbol code as well.
        if (source.ContainsKey("tag"))
        {
            retValue.Tag = source["tag"].ToString();
            retValue.Symbol = int.Parse(source["symbol_code"].ToString());
        }
        if (source.ContainsKey("alliance_name"))
        {
            retValue._AllianceName = source["alliance_name"].ToString();
        }

        // TryParse leaves the kingdom id at 0 for a non-numeric value, and FullName then omits the
        // kingdom suffix.
        if (source.ContainsKey("world_id"))
        {
            int.TryParse(source["world_id"].ToString(), out retValue._KingdomId);
        }

        return retValue;
    }

    /// <summary>
    /// Each of these tests only checks that its marker key exists, not its value.
    /// </summary>
    private static bool IsAllianceData(Hashtable source)
    {
        return source.ContainsKey("alliance_id");
    }

    private static bool IsDragonData(Hashtable source)
    {
        return source.ContainsKey("dragon_level");
    }

    private static bool IsLordData(Hashtable source)
    {
        return source.ContainsKey("lord_level");
    }

    public string UID { get; set;}
    public string Tag { get; set; }
    public int Symbol { get; set; }
}
