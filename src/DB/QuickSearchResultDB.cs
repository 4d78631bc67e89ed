using System.Collections;

namespace DB
{
    /// <summary>
    /// One tile found by the map's quick search: where it is and what stands on it (resource type,
    /// config id and level).
    /// </summary>
    public class QuickSearchResultDB
    {
        public Coordinate location;
        public int resource_id;
        public int resource_type;
        public int resource_level;

        public bool Decode(object orgData)
        {
            Hashtable data;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;
            bool changed = false;
            changed |= location.Decode(data[Coordinate.Params.KEY]);
            changed |= DatabaseTools.UpdateData(data, "resource_id", ref resource_id);
            changed |= DatabaseTools.UpdateData(data, "resource_type", ref resource_type);
            changed |= DatabaseTools.UpdateData(data, "resource_level", ref resource_level);
            return changed;
        }
    }
}
