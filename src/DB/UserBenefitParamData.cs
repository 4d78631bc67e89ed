using System.Collections;

namespace DB
{
    /// <summary>
    /// A player's counters behind benefits with a daily limit (rows {"uid", "kingdom_train_left",
    /// "kingdom_train_total"}): how many uses of the king's after_war_training boost the player
    /// has left today, out of how many a day.
    /// </summary>
    public class UserBenefitParamData : BaseData
    {
        public long uid;
        public int KingdomTrainLeft;
        public int KingdomTrainTotal;

        private bool _dirty;

        /// <summary>
        /// The counters changed outside the server's timed rows: the next row is taken even when
        /// stamped before the data held.
        /// </summary>
        public void MarkDirty()
        {
            _dirty = true;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || (!_dirty && !CheckUpdateTime(updateTime)))
                return false;
            _dirty = false;
            _updateTime = updateTime;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "kingdom_train_left", ref KingdomTrainLeft);
            changed |= DatabaseTools.UpdateData(data, "kingdom_train_total", ref KingdomTrainTotal);
            return changed;
        }
    }
}
