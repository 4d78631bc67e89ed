using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' benefit counters (UserBenefitParamData) by uid.
    /// </summary>
    public class UserBenefitParamDB
    {
        public const string KEY = "user_benefit_param";

        private readonly Dictionary<long, UserBenefitParamData> _datas = new Dictionary<long, UserBenefitParamData>();

        public UserBenefitParamData Get(long uid)
        {
            UserBenefitParamData data;
            _datas.TryGetValue(uid, out data);
            return data;
        }

        /// <summary>
        /// Marks every row held as changed outside the timed rows (a kingdom buff push), so the
        /// server's next row for it is taken.
        /// </summary>
        public void MarkDataDirty()
        {
            foreach (UserBenefitParamData data in _datas.Values)
                data.MarkDirty();
        }

        private void Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid))
                return;
            UserBenefitParamData data;
            if (!_datas.TryGetValue(uid, out data))
            {
                data = new UserBenefitParamData();
                _datas.Add(uid, data);
            }
            data.Decode(hash, updateTime);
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
