/*
 * Caches user records from server responses in a SortedDictionary keyed by uid, and raises events
 * when entries are created, updated or removed. UpdateDatas and RemoveDatas take ArrayLists from
 * responses and pass each entry to Update or Remove. Update decodes into the existing UserData, or
 * hands an unknown user to Add, which builds and stores a new one. Every create, update and remove
 * also raises onDataChanged, so a listener to that event alone sees all changes. Get checks NPC
 * config before the cache, and Remove never removes the local player's own entry.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB {
    /// <summary>
    /// UserID - UserInfo 字典，辅助从服务器获取的数据建立索引
    /// </summary>
    public class UserDB {
        #region 数据
        private SortedDictionary<long, UserData> _datas = new SortedDictionary<long, UserData>();
        #endregion

        #region Handler
        public event System.Action<long> onDataChanged;
        public event System.Action<long> onDataUpdate;
        public event System.Action<long> onDataRemove;
        public event System.Action<long> onDataCreate;
        #endregion

        #region override
        public long GetMemorySize() {
            return DatabaseUtils.GetMemorySize(typeof(UserData), this._datas.Count);
        }
        #endregion

        #region 事件
        public void Publish_OnDataChanged(long uid) {
            if (onDataChanged != null)
                onDataChanged(uid);
        }
        /// <summary>
        /// Create and update raise their own event before onDataChanged; Publish_OnDataRemove does
        /// the reverse and raises onDataChanged first.
        /// </summary>
        private void Publish_OnDataCreate(long uid) {
            if (onDataCreate != null)
                onDataCreate(uid);
            Publish_OnDataChanged(uid);
        }
        private void Publish_OnDataUpdate(long uid) {
            if (onDataUpdate != null)
                onDataUpdate(uid);
            Publish_OnDataChanged(uid);
        }
        private void Publish_OnDataRemove(long uid) {
            Publish_OnDataChanged(uid);
            if (onDataRemove != null)
                onDataRemove(uid);
        }
        #endregion

        private bool Add(object orgData, long updateTime) {
            //加载数据检测
            if (orgData == null)
                return false;

            var hash = orgData as Hashtable;
            if (hash == null)
                return false;

            var data = new UserData();

            //成功decode后再加入数据
            if (data.Decode(hash, updateTime)) {
                // A record that decodes but has uid 0, or a uid that is already cached, is
                // dropped, and Add returns false without raising events.
                if (data.uid != 0 && !_datas.ContainsKey(data.uid)) {
                    _datas.Add(data.uid, data);

                    Publish_OnDataCreate(data.uid);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates a user, or adds it if it is not known yet.
        /// </summary>
        /// <param name="orgData">Org data.</param>
        /// <param name="updateTime">Update time.</param>
        public bool Update(object orgData, long updateTime) {
            if (orgData == null)
                return false;
            var hash = orgData as Hashtable;
            if (hash == null)
                return false;

            // The key comes from the raw "uid" entry, parsed as a long; a missing or unparsable
            // uid gives 0 and the call is rejected.
            long key = CheckKeyFromData(hash);

            if (key == 0)
                return false;

            if (_datas.ContainsKey(key)) {
                //没有成功decode，不需要刷新
                bool bdecode = _datas[key].Decode(hash, updateTime);
                if (bdecode) {
                    Publish_OnDataUpdate(key);
                    return true;
                }
                return false;
            } else {
                //加载数据
                return this.Add(orgData, updateTime);
            }
        }

        /// <summary>
        /// 从服务器回应的数据更新
        /// </summary>
        /// <param name="orgDatas">Datas for the user.</param>
        /// <param name="updateTime">Update time.</param>
        public void UpdateDatas(object orgDatas, long updateTime) {
            var array = orgDatas as ArrayList;
            if (array == null)
                return;
            var size = array.Count;
            for (int i = 0; i < size; i++) {
                // Entries share one updateTime, and each call's result is ignored, so a rejected
                // entry does not stop the rest.
                Update(array[i], updateTime);
            }
        }
        /// <summary>
        /// 如果数据包有延迟，且在延迟内收到自己的命令，删除了数据，此时收到的数据可能引起数据不同步
        /// 请在使用updateTime做为验证, 是否有刷新这个数据 
        /// </summary>
        /// <returns><c>true</c>, if the user was removed, <c>false</c> otherwise.</returns>
        /// <param name="id">User identifier.</param>
        /// <param name="updateTime">Update time.</param>
        private bool Remove(long id, long updateTime) {
            // An entry is removed only if it is cached, its CheckUpdateTime accepts updateTime,
            // and its id is not the local player's uid.
            if (_datas.ContainsKey(id) && _datas[id].CheckUpdateTime(updateTime) && id != PlayerData.inst.uid) //do not delete self
            {
                // Removal publishes onDataChanged and onDataRemove for entries removed here.
                _datas.Remove(id);
                Publish_OnDataRemove(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 发送DELETE命令时的回应
        /// </summary>
        /// <param name="orgDatas">Org datas.</param>
        /// <param name="updateTime">Update time.</param>
        public void RemoveDatas(object orgDatas, long updateTime) {
            var array = orgDatas as ArrayList;
            if (array == null)
                return;
            var size = array.Count;
            for (int i = 0; i < size; i++) {
                // Each entry is parsed with long.Parse from its string form, so a non-numeric
                // entry throws and the ids after it are not processed.
                Remove(long.Parse(array[i].ToString()), updateTime);
            }
        }

        #region 获取数据
        /// <summary>
        /// Get UserData by provided UserData UID or NPC config ID
        /// </summary>
        /// <param name="id"> user uid or npc config id</param>
        /// <returns></returns>
        public UserData Get(long id) {
            // NPC config ids are checked first, so an NPC match shadows any cached user with the
            // same id.
            if (ConfigManager.inst.DB_NPC != null) {
                NPC_Info npcData = ConfigManager.inst.DB_NPC.GetDataByUid(id);
                if (npcData != null) {
                    // The NPC record is built fresh on each call and never cached, so edits to it
                    // are lost and two calls return different objects.
                    UserData data = new UserData();
                    data.Set(id, npcData.LOC_Name, 0, npcData.iconIndex, 0);
                    return data;
                }
            }

            if (_datas.ContainsKey(id))
                return _datas[id];
            return null;
        }

        public UserData GetUserByChannelId(long channelId) {
            // Scans all cached users in order and returns the first whose channelId matches, or
            // null if none does.
            SortedDictionary<long, UserData>.ValueCollection.Enumerator enumerator = _datas.Values.GetEnumerator();

            while (enumerator.MoveNext()) {
                if (enumerator.Current.channelId == channelId)
                    return enumerator.Current;
            }

            return null;
        }

        #endregion
        #region debug
        public void ShowInfo() {
            string infostr;

            infostr = "<color=blue>User Database Info </color>\n";

            infostr += "User count : " + _datas.Count + "\n";

            foreach (long key in _datas.Keys) {
                infostr += "" + key + "\n";
            }
        }
        #endregion

        #region 类函数
        private long CheckKeyFromData(object orgData) {
            if (orgData == null)
                return 0;

            var hash = orgData as Hashtable;
            // A boxed long is taken as the key itself, before any Hashtable lookup.
            if (orgData is long)
                return long.Parse(orgData.ToString());

            if (hash == null)
                return 0;

            long newKey = 0;
            object uidValue = hash["uid"];
            // Any value whose string form parses as a long is accepted, so both numeric strings
            // and boxed integers work.
            if (uidValue != null && long.TryParse(uidValue.ToString(), out newKey))
                return newKey;

            return 0;
        }
        #endregion
    }
}
