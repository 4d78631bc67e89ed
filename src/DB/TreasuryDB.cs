using System.Collections;

namespace DB
{
    /// <summary>
    /// The player's vault, from the bank that "player:loadUserBank" answers with, or the
    /// "user_bank" of a reply's data.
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

        /// <summary>
        /// updateTime is the server time of the answer.
        /// </summary>
        public void UpdateDatas(Hashtable orgData, long updateTime)
        {
            if (orgData == null)
                return;
            if (_data == null)
                _data = new TreasuryData();
            if (_data.Decode(orgData) && onDataUpdate != null)
                onDataUpdate(_data);
        }
    }
}
