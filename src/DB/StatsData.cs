using System.Collections;

namespace DB
{
    /// <summary>
    /// One of the player's counters kept by the server, by name (for example "pay_count" or
    /// "casino_play"): its value and when it last changed.
    /// </summary>
    public class StatsData : BaseData
    {
        public string name;
        public long count;
        public long mtime;

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "name", ref name);
            changed |= DatabaseTools.UpdateData(data, "value", ref count);
            changed |= DatabaseTools.UpdateData(data, "mtime", ref mtime);
            return changed;
        }
    }
}
