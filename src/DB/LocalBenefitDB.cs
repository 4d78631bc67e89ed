using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's own benefits by property id. Rows are {"uid": player, "<property id or short
    /// key>": {"<source>": value, ...}, ...}; the server sends them and the city adds what it
    /// works out itself (Update). Rows of other players are ignored.
    /// </summary>
    public class LocalBenefitDB
    {
        public const string KEY = "user_benefit";

        private readonly Dictionary<string, BenefitInfo> _datas = new Dictionary<string, BenefitInfo>();
        private long _updateTime;

        /// <summary>
        /// Raised with the property id whose benefit changed.
        /// </summary>
        public event System.Action<string> onDataChanged;

        /// <summary>
        /// The property id of a short key; a full id is given back as it is.
        /// </summary>
        public string GetLongID(string key)
        {
            if (string.IsNullOrEmpty(key))
                return key;
            string longId = ConfigManager.inst.DB_Properties.GetIDByShortKey(key);
            return string.IsNullOrEmpty(longId) ? key : longId;
        }

        /// <summary>
        /// The short key of a property id; empty when the property has none.
        /// </summary>
        public string GetShortID(string id)
        {
            if (string.IsNullOrEmpty(id) || !ConfigManager.inst.DB_Properties.Contains(id))
                return string.Empty;
            return ConfigManager.inst.DB_Properties[id].ShortKey;
        }

        /// <summary>
        /// The benefit of a property (by id or short key); zero in every source when the player
        /// has none.
        /// </summary>
        public BenefitInfo Get(string key)
        {
            BenefitInfo info;
            if (key != null && _datas.TryGetValue(GetLongID(key), out info))
                return info;
            return new BenefitInfo();
        }

        /// <summary>
        /// The benefit of a property by its internal id; zero in every source when the player
        /// has none or the id names no property.
        /// </summary>
        public BenefitInfo Get(int internalId)
        {
            PropertyDefinition property = ConfigManager.inst.DB_Properties[internalId];
            return property == null ? new BenefitInfo() : Get(property.ID);
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data) || updateTime < _updateTime)
                return false;
            long uid = 0;
            if (DatabaseTools.UpdateData(data, "uid", ref uid) && uid != PlayerData.inst.uid)
                return false;
            _updateTime = updateTime;

            foreach (DictionaryEntry entry in data)
            {
                Hashtable sources = entry.Value as Hashtable;
                if (sources == null)
                    continue;
                string longId = GetLongID(entry.Key.ToString());
                BenefitInfo info;
                if (!_datas.TryGetValue(longId, out info))
                {
                    info = new BenefitInfo();
                    _datas.Add(longId, info);
                }
                if (info.Decode(sources) && onDataChanged != null)
                    onDataChanged(longId);
            }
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
    }
}
