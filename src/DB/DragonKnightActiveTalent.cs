using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The active talents a dragon knight has played (the "active_talents" of its row:
    /// {"&lt;talent id&gt;": {"active_time", "job_id"}}), by talent internal id.
    /// </summary>
    public class DragonKnightActiveTalent
    {
        public class Talent
        {
            public int TalentId;

            /// <summary>
            /// Server time until which the talent cools down once its effect is over.
            /// </summary>
            public int ActiveTime;

            /// <summary>
            /// The job of the effect while it lasts; 0 when the talent is not in effect.
            /// </summary>
            public long JobId;
        }

        private readonly Dictionary<int, Talent> _talents = new Dictionary<int, Talent>();

        /// <summary>
        /// The talent's state, or null when the knight has not played it.
        /// </summary>
        public Talent GetTalent(int talentId)
        {
            Talent talent;
            return _talents.TryGetValue(talentId, out talent) ? talent : null;
        }

        public void Decode(Hashtable data)
        {
            _talents.Clear();
            if (data == null)
                return;
            foreach (DictionaryEntry entry in data)
            {
                int talentId;
                Hashtable row = entry.Value as Hashtable;
                if (row == null || !int.TryParse(entry.Key.ToString(), out talentId))
                    continue;
                Talent talent = new Talent { TalentId = talentId };
                DatabaseTools.UpdateData(row, "active_time", ref talent.ActiveTime);
                DatabaseTools.UpdateData(row, "job_id", ref talent.JobId);
                _talents[talentId] = talent;
            }
        }
    }
}
