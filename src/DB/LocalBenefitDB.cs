using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's benefits, by property id ("prop_food_generation_percent"), split by source.
    /// The server names a benefit by the property's short key: its rows ("user_benefit") are
    /// {"uid", short key: {source: value}}. A benefit the player has none of reads as zero.
    /// </summary>
    public class LocalBenefitDB
    {
        public const string KEY = "user_benefit";
        private const string UID = "uid";

        private readonly Dictionary<string, BenefitInfo> _datas = new Dictionary<string, BenefitInfo>();

        /// <summary>
        /// Raised with the property id of a benefit that changed.
        /// </summary>
        public event System.Action<string> onDataChanged;

        public BenefitInfo Get(string longId)
        {
            BenefitInfo info;
            if (longId == null)
                return new BenefitInfo();
            if (!_datas.TryGetValue(longId, out info))
            {
                info = new BenefitInfo();
                _datas.Add(longId, info);
            }
            return info;
        }

        /// <summary>
        /// The property id of a short key, or the key itself when no property has it.
        /// </summary>
        public string GetLongID(string shortId)
        {
            string longId = ConfigManager.inst.DB_Properties.GetIDByShortKey(shortId);
            return string.IsNullOrEmpty(longId) ? shortId : longId;
        }

        /// <summary>
        /// The short key of a property id, or null when no property has the id.
        /// </summary>
        public string GetShortID(string longId)
        {
            PropertyDefinition property = ConfigManager.inst.DB_Properties[longId];
            return property != null ? property.ShortKey : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            DatabaseTools.UpdateData(hash, UID, ref uid);
            if (uid != PlayerData.inst.uid)
                return false;
            bool changed = false;
            foreach (DictionaryEntry entry in hash)
            {
                Hashtable sources = entry.Value as Hashtable;
                if (sources == null)
                    continue;
                string longId = GetLongID(entry.Key.ToString());
                if (Get(longId).Decode(sources))
                {
                    changed = true;
                    if (onDataChanged != null)
                        onDataChanged(longId);
                }
            }
            return changed;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
            {
                Update(orgDatas, updateTime);
                return;
            }
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }
    }
}
