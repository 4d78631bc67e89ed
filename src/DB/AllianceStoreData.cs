using System.Collections;

namespace DB
{
    /// <summary>
    /// An item in stock in an alliance's honor store, which the alliance's leaders fill from the
    /// fund and the members buy with honor.
    /// </summary>
    public class AllianceStoreData : BaseData
    {
        public static class Params
        {
            public const string KEY = "alliance_store";
            public const string QUANTITY = "quantity";
        }

        public AllianceStoreDataKey dataKey;

        public int quantity;

        public bool Decode(Hashtable data, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime) || data == null)
                return false;
            bool ret = dataKey.Decode(data);
            ret |= DatabaseTools.UpdateData(data, Params.QUANTITY, ref quantity);
            return ret;
        }
    }
}
