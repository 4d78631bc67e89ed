using System.Collections;

namespace DB
{
    /// <summary>
    /// The player's vault, from the bank that "player:loadUserBank" answers with, or the rows of
    /// "user_bank" in a reply's data.
    /// </summary>
    public class TreasuryDB
    {
        public const string KEY = "user_bank";

        private TreasuryData _data;

        public event System.Action<TreasuryData> onDataUpdate;

        public TreasuryData GetTreasuryData()
        {
            return _data;
        }

        public void UpdateDatas(Hashtable orgData, long updateTime)
        {
            if (orgData == null)
                return;
            if (_data == null)
                _data = new TreasuryData();
            if (_data.Decode(orgData, updateTime) && onDataUpdate != null)
                onDataUpdate(_data);
        }
    }
}
