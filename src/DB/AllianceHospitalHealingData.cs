using System.Collections;

namespace DB
{
    /// <summary>
    /// A member's wounded troops of one unit in the alliance hospital: how many are there and
    /// how many of them are being healed.
    /// </summary>
    public class AllianceHospitalHealingData
    {
        public static class Params
        {
            public const string TOTAL = "total";
            public const string HEALING = "healing";
        }

        public long total;

        public long healing;

        public bool Decode(Hashtable data)
        {
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.TOTAL, ref total);
            ret |= DatabaseTools.UpdateData(data, Params.HEALING, ref healing);
            return ret;
        }
    }
}
