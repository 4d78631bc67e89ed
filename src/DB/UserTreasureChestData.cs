using System.Collections;

namespace DB
{
    /// <summary>
    /// A personal treasure chest a player holds for the alliance: its chest config, whether it
    /// has been sent already, and until when it can be sent.
    /// </summary>
    public class UserTreasureChestData : BaseData
    {
        public long uid;
        public int ConfigId;
        public bool AlreadySend;
        public long expireTime;

        public bool Expired
        {
            get { return expireTime > 0 && expireTime <= NetServerTime.inst.ServerTimestamp; }
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "type", ref ConfigId);
            changed |= DatabaseTools.UpdateData(data, "is_send", ref AlreadySend);
            changed |= DatabaseTools.UpdateData(data, "expire_time", ref expireTime);
            return changed;
        }
    }
}
