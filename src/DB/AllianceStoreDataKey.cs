using System.Collections;

namespace DB
{
    /// <summary>
    /// The key of an alliance store's stock: the alliance and the shop row (AllianceShopInfo) in
    /// stock. A value type, for use as a dictionary key.
    /// </summary>
    public struct AllianceStoreDataKey
    {
        public static class Params
        {
            public const string ALLIANCE_ID = "alliance_id";
            public const string ITEM_ID = "item_id";
        }

        public long allianceId;

        public int itemId;

        public bool Decode(Hashtable data)
        {
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.ITEM_ID, ref itemId);
            return ret;
        }
    }
}
