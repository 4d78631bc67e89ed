using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The magic store's offer as its requests ("magicStore:loadGoods", "buyGoods",
    /// "refreshGoods") answer it: the goods on sale (item internal ids, "goods") and how often the
    /// offer was bought or refreshed today ("buy_times"), which sets the refresh price.
    /// </summary>
    public class LocalMagicStoreDB
    {
        private List<int> _goods = new List<int>();
        private long _updateTime;

        public int buyTimes;

        public List<int> GetGoods()
        {
            return _goods;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data) || updateTime < _updateTime)
                return false;
            _updateTime = updateTime;
            bool changed = DatabaseTools.UpdateData(data, "goods", ref _goods);
            changed |= DatabaseTools.UpdateData(data, "buy_times", ref buyTimes);
            return changed;
        }
    }
}
