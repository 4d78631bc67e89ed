/*
 * Caches alliance counters in two levels, alliance id then counter name, and creates entries on
 * demand as rows arrive.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliances' counters, by alliance id and name.
    /// </summary>
    public class AllianceInfoStatsDB
    {
        public const string KEY = AllianceInfoStatsData.Params.KEY;

        private Dictionary<long, Dictionary<string, AllianceInfoStatsData>> _datas = new Dictionary<long, Dictionary<string, AllianceInfoStatsData>>();

        public AllianceInfoStatsData Get(long allianceId, string name)
        {
            Dictionary<string, AllianceInfoStatsData> stats;
            AllianceInfoStatsData data = null;
            // A null name returns null without any lookup, since a Dictionary key cannot be null.
            if (name != null && _datas.TryGetValue(allianceId, out stats))
                stats.TryGetValue(name, out data);
            return data;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row = rows[i] as Hashtable;
                long allianceId = 0;
                string name = null;
                DatabaseTools.UpdateData(row, AllianceInfoStatsData.Params.ALLIANCE_ID, ref allianceId);
                DatabaseTools.UpdateData(row, AllianceInfoStatsData.Params.NAME, ref name);
                // A row without a name cannot be keyed and is skipped, while a missing alliance_id
                // leaves 0.
                if (name == null)
                    continue;
                AllianceInfoStatsData data = Get(allianceId, name);
                if (data == null)
                {
                    data = new AllianceInfoStatsData();
                    Dictionary<string, AllianceInfoStatsData> stats;
                    // The per-alliance table is created on first use and always gets a counter at
                    // once, so _datas never holds an alliance with no counters.
                    if (!_datas.TryGetValue(allianceId, out stats))
                    {
                        stats = new Dictionary<string, AllianceInfoStatsData>();
                        _datas.Add(allianceId, stats);
                    }
                    stats.Add(name, data);
                }
                // Decode runs on both new and existing entries, and a new entry is already stored
                // by this point.
                data.Decode(row, updateTime);
            }
        }
    }
}
