/*
 * Stores the local player's profile values as named longs, which Update merges in from server
 * Hashtables and Get reads back. Update rejects data older than the last accepted updateTime, and
 * data tagged with another user's uid. It then stores each numeric value under its key and raises
 * onDataChanged with that key.
 */
using System.Collections;
using System.Collections.Generic;

public class UserProfileDB {
    #region Propertys
    public const string KEY = "user_profile";
    #endregion

    #region Private Member
    private long _updateTime;
    private Dictionary<string, long> _profiles = new Dictionary<string, long>();
    #endregion

    public System.Action<string> onDataChanged;

    #region override
    public long GetMemorySize() {
        return DatabaseUtils.GetMemorySize(typeof(long), _profiles.Count);
    }
    #endregion

    #region 触发器
    public void Publish_onDataChanged(string benefitId) {
        if (onDataChanged != null)
            onDataChanged(benefitId);
    }
    #endregion


    public bool Update(object orgData, long updateTime) {
        if (updateTime < _updateTime) {
            //update time is earlier than the stored one
            return false;
        }
        // The time is recorded before parsing, so a call whose data then fails to parse or belongs
        // to another user still advances it; an equal time passes the check.
        _updateTime = updateTime;

        Hashtable data;
        if (!DB.BaseData.CheckAndParseOrgData(orgData, out data))
            return false;

        if (data.Contains("uid")) {
            long userId;
            long.TryParse(data["uid"].ToString(), out userId);

            if (userId != PlayerData.inst.uid)
                return false;
        }

        IDictionaryEnumerator kv = data.GetEnumerator();
        while (kv.MoveNext()) {
            long value;
            // Non-numeric values are skipped; numeric ones, the uid entry included, are added or
            // overwritten.
            bool bInt = long.TryParse((kv.Value).ToString(), out value);

            if (bInt) {
                if (_profiles.ContainsKey(kv.Key.ToString())) {
                    if (bInt) _profiles[kv.Key.ToString()] = value;
                } else {
                    _profiles.Add(kv.Key.ToString(), value);
                }

                Publish_onDataChanged(kv.Key.ToString());
            }
        }
        return true;
    }

    /// <summary>
    /// Adds the datas.
    /// </summary>
    /// <param name="orgDatas">Org datas.</param>
    /// <param name="updateTime">Update time.</param>
    public void UpdateDatas(object orgDatas, long updateTime) {
        var array = orgDatas as ArrayList;
        if (array == null)
            return;

        var size = array.Count;
        for (int i = 0; i < size; i++) {
            // All entries share one updateTime, which passes the check each time because equal
            // times are accepted.
            Update(array[i], updateTime);

        }
    }

    #region 获取属性
    public long Get(string orgKey) {
        // A missing key returns 0, the same as a stored 0.
        if (_profiles.ContainsKey(orgKey))
            return _profiles[orgKey];

        return 0;
    }
    #endregion
}
