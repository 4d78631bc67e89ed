using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance gifts waiting for the player to open them, as the server sends them (rows
    /// with "gift_id"), by gift id.
    /// </summary>
    public class AllianceGiftDB
    {
        public const string KEY = "alliance_gift";

        public const string GIFT_ID = "gift_id";

        private Dictionary<long, Hashtable> _datas = new Dictionary<long, Hashtable>();

        public Dictionary<long, Hashtable>.ValueCollection Values
        {
            get { return _datas.Values; }
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row = rows[i] as Hashtable;
                long giftId = 0;
                if (DatabaseTools.UpdateData(row, GIFT_ID, ref giftId))
                    _datas[giftId] = row;
            }
        }

        /// <summary>
        /// Rows {"gift_id"} of the gifts opened or expired.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long giftId = 0;
                if (DatabaseTools.UpdateData(rows[i] as Hashtable, GIFT_ID, ref giftId))
                    _datas.Remove(giftId);
            }
        }
    }
}
