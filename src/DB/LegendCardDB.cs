/*
 * Stores hero cards in a two-level map, owner uid to legend id to LegendCardData, fed by
 * UpdateDatas and RemoveDatas with lists of server rows. Update finds or creates the card named by
 * the row's uid and legend_id and decodes the row into it. RemoveDatas deletes a card when its
 * stored update time passes CheckUpdateTime. Listeners see every arrival, change and removal
 * through onDataChanged; a known card that changed also raises onDataUpdate, which fires first.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' hero cards (LegendCardData rows), by owner uid and hero. Removal takes rows
    /// {"uid", "legend_id"}.
    /// </summary>
    public class LegendCardDB
    {
        public const string KEY = "user_legend_card";

        /// <summary>
        /// The inner map for a uid is created with the first card of that uid and is kept after its
        /// cards are removed.
        /// </summary>
        private readonly Dictionary<long, Dictionary<int, LegendCardData>> _datas = new Dictionary<long, Dictionary<int, LegendCardData>>();

        /// <summary>
        /// Raised for every card that came, changed or went.
        /// </summary>
        public event System.Action<LegendCardData> onDataChanged;

        /// <summary>
        /// Raised for a card already known whose row changed.
        /// </summary>
        public event System.Action<LegendCardData> onDataUpdate;

        /// <summary>
        /// Returns null when either the uid or the legend id is missing, so callers need not check
        /// the two levels.
        /// </summary>
        public LegendCardData Get(long uid, int legendId)
        {
            Dictionary<int, LegendCardData> cards;
            LegendCardData data;
            if (_datas.TryGetValue(uid, out cards) && cards.TryGetValue(legendId, out data))
                return data;
            return null;
        }

        public LegendCardData GetLegendCardData(long uid, int legendId)
        {
            return Get(uid, legendId);
        }

        /// <summary>
        /// Returns a new list on each call, empty for an unknown uid, so callers can change it
        /// without touching the store.
        /// </summary>
        public List<LegendCardData> GetLegendCardDataListByUid(long uid)
        {
            Dictionary<int, LegendCardData> cards;
            return _datas.TryGetValue(uid, out cards) ? new List<LegendCardData>(cards.Values) : new List<LegendCardData>();
        }

        /// <summary>
        /// The player's cards that can be appointed to a council post.
        /// </summary>
        public List<LegendCardData> GetLegendListByPosition(int position)
        {
            // Filters the player's cards on OriginPosition; e.g. with cards at positions 1, 2 and
            // 1, asking for position 1 returns two cards.
            return GetLegendCardDataListByUid(PlayerData.inst.uid).FindAll(x => x.OriginPosition == position);
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            int legendId = 0;
            // A row missing either uid or legend_id is rejected before any map or card is created.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid)
                || !DatabaseTools.UpdateData(hash, "legend_id", ref legendId))
                return false;
            Dictionary<int, LegendCardData> cards;
            if (!_datas.TryGetValue(uid, out cards))
            {
                cards = new Dictionary<int, LegendCardData>();
                _datas.Add(uid, cards);
            }
            LegendCardData data;
            // known is taken before the add below, so it still tells whether the card existed and
            // onDataUpdate should fire.
            bool known = cards.TryGetValue(legendId, out data);
            if (!known)
            {
                data = new LegendCardData();
                cards.Add(legendId, data);
            }
            // When Decode returns false neither event fires.
            if (!data.Decode(hash, updateTime))
                return false;
            if (known && onDataUpdate != null)
                onDataUpdate(data);
            if (onDataChanged != null)
                onDataChanged(data);
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row;
                long uid = 0;
                int legendId = 0;
                Dictionary<int, LegendCardData> cards;
                LegendCardData data;
                if (!DatabaseTools.CheckAndParseOrgData(rows[i], out row) || !DatabaseTools.UpdateData(row, "uid", ref uid)
                    || !DatabaseTools.UpdateData(row, "legend_id", ref legendId) || !_datas.TryGetValue(uid, out cards)
                    || !cards.TryGetValue(legendId, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                // The removed card object is still passed to onDataChanged, but Get no longer
                // finds it.
                cards.Remove(legendId);
                if (onDataChanged != null)
                    onDataChanged(data);
            }
        }
    }
}
