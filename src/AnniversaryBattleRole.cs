/*
 * Holds one participant of a tournament battle, filled by Decode from a Hashtable. Decode reads
 * each key only when it is present and non-null. The Name property builds the display name from
 * the decoded name, alliance acronym and world id, and UI code uses the decoded troop and kill
 * figures.
 */
using System.Collections;
using DB;

public class AnniversaryBattleRole
{
	public long uid;
    public long alliance_id;
    /// <summary>
    /// City level, troop count and troop power default to 1. A role that lacks those keys still
    /// shows 1 rather than 0.
    /// </summary>
    public string icon = string.Empty;
    public int city_level = 1;
    public int troopCount = 1;
    public string acronym = string.Empty;
    private string _name;
    public int portrait;
    /// <summary>
    /// Decode never reads troopPower or worldId, so they keep their field values.
    /// </summary>
    public int troopPower = 1;
    public int killTroopCount;
    public int symbolCode;
    public int worldId;
    public DB.DragonInfo dragon;

    public string Name
    {
        get
        {
            // Uids above 6000000000 get only the localized name, with no kingdom suffix.
            if (uid > 6000000000L)
            {
                return Utils.XLAT(_name);
            }
            else
            {
                // Example: uid 123, worldId 5, _name "x" and acronym "AB" give "(AB)x.K5". The
                // acronym branch uses _name without passing it through XLAT.
                string fullName = Utils.XLAT(_name) + ".K" + worldId;
                if (!string.IsNullOrEmpty(acronym))
                {
                    fullName = "(" + acronym + ")" + _name + ".K" + worldId;
                }

                return fullName;
            }
        }
    }
    public void Decode(object orgData)
    {
        Hashtable data = orgData as Hashtable;
        if (data != null)
        {
            // A fresh DragonInfo is created on every decode with a Hashtable, even when there is
            // no "dragon" key.
            dragon = new DB.DragonInfo();
            string v = string.Empty;
            if (data.ContainsKey("uid") && data["uid"] != null)
            {
                v = data["uid"].ToString();
                // A value that fails to parse leaves the field at 0, because TryParse writes its
                // default on failure.
                long.TryParse(v, out uid);
            }
            if (data.ContainsKey("alliance_id") && data["alliance_id"] != null)
            {
                v = data["alliance_id"].ToString();
                long.TryParse(v, out alliance_id);
            }
            if (data.ContainsKey("name") && data["name"] != null)
            {
                _name = data["name"].ToString();
            }
            if (data.ContainsKey("portrait") && data["portrait"] != null)
            {
                v = data["portrait"].ToString();
                int.TryParse(v, out portrait);
            }
            if (data.ContainsKey("icon") && data["icon"] != null)
            {
                icon = data["icon"].ToString();
            }
            if (data.ContainsKey("city_level") && data["city_level"] != null)
            {
                v = data["city_level"].ToString();
                int.TryParse(v, out city_level);
            }
            if (data.ContainsKey("start_total_troops") && data["start_total_troops"] != null)
            {
                v = data["start_total_troops"].ToString();
                // troopCount comes from "start_total_troops" and killTroopCount from
                // "kill_total_troops".
                int.TryParse(v, out troopCount);
            }
            if (data.ContainsKey("kill_total_troops") && data["kill_total_troops"] != null)
            {
                v = data["kill_total_troops"].ToString();
                int.TryParse(v, out killTroopCount);
            }
            if (data.ContainsKey("acronym") && data["acronym"] != null)
            {
                acronym = data["acronym"].ToString();
            }
            if (data.ContainsKey("symbol_code") && data["symbol_code"] != null)
            {
                v = data["symbol_code"].ToString();
                int.TryParse(v, out symbolCode);
            }
            if (data.ContainsKey("dragon") && data["dragon"] != null)
            {
                dragon.Decode(data["dragon"]);
            }
        }
    }
}
