/*
 * Keeps the client's copy of world marches, keyed by march id, and sorts each one into the current
 * player's own marches, marches aimed at the player, or marches of others. Server payloads arrive
 * as Hashtables through Add, UpdateDatas and RemoveDatas. Each payload is decoded into a
 * MarchData, stored or re-filed through _AddMarch and _RemoveMarch, and announced through chained
 * events: a create, update or remove event always also raises the matching changed event. Ids
 * whose march reached the done state are remembered, so later payloads cannot bring them back.
 * Init must run before any data arrives, because filing indexes the per-type lists it builds.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace DB
{
    /// <summary>
    /// Holds every known march plus derived per-player indexes that must stay consistent with
    /// _datas: every id in marchOwner, marchTarget or their per-type lists is also a key of _datas.
    /// </summary>
    public class MarchDB
    {
        /// <summary>
        /// Sorted by march id, so every enumeration below (Marches, GetMarchListByUserId,
        /// GetErrorMarchData) visits marches in ascending id order.
        /// </summary>
        private SortedDictionary<long, MarchData> _datas = new SortedDictionary<long, MarchData>();
        /// <summary>
        /// Ids of the player's own marches, excluding rally_attack, gve_rally_attack and
        /// rab_rally_attack; Publish_OnDataUpdate checks membership here to decide whether owner
        /// events fire.
        /// </summary>
        public List<long> marchOwner = new List<long>();
        /// <summary>
        /// Ids of marches whose target is the player, excluding rally marches.
        /// </summary>
        public List<long> marchTarget = new List<long>();
        /// <summary>
        /// One list per MarchType value below ShowCount, indexed by the type's integer value; each
        /// owner id sits in exactly the list of its current type, because _AddMarch clears the
        /// others first.
        /// </summary>
        public List<List<long>> marchOwnerList = new List<List<long>>();
        public List<List<long>> marchTargetList = new List<List<long>>();
        /// <summary>
        /// Marches in which the player is neither owner nor target.
        /// </summary>
        public List<long> othersMarch = new List<long>();

        /// <summary>
        /// Ids that reached the done state or were removed through Remove; Add and Update refuse
        /// these ids, so a stale payload cannot re-create a finished march. ClearThirdPartMarch
        /// does not add to it, so cleared marches can be added again later.
        /// </summary>
        private List<long> _doneList = new List<long>();
        /// <summary>
        /// Counts owner marches whose IsMarchTypeNeedCount is true; incremented only the first time
        /// an id enters marchOwner and decremented when it leaves.
        /// </summary>
        private int _marchOwnerCount = 0;

        public int marchOwnerCount
        {
            get
            {
                return this._marchOwnerCount;
            }
        }

        /// <summary>
        /// 返回占用的总内存大小（字节为单位）
        /// </summary>
        public long GetMemorySize()
        {
            // The estimate uses only the entry type and the number of stored marches, not the
            // contents of any march.
            return DatabaseUtils.GetMemorySize(typeof(MarchData), _datas.Count);
        }

        public event System.Action<long> onDataChanged;
        public event System.Action<long> onDataCreate;
        public event System.Action<long> onDataUpdate;
        public event System.Action<long> onDataRemove;
        public event System.Action onDataRemoved;

        public event System.Action<long> onOwnerDataChanged;
        public event System.Action<long> onOwnerDataCreate;
        public event System.Action<long> onOwnerDataUpdate;
        public event System.Action<long> onOwnerDataRemove;
        public event System.Action<long> onOwnerDataRemoved;

        public event System.Action<long> onTargetDataChanged;
        public event System.Action<long> onTargetDataCreate;
        public event System.Action<long> onTargetDataUpdate;
        public event System.Action<long> onTargetDataRemove;
        public event System.Action<long> onTargetDataRemoved;

        public void Init()
        {
            // Builds one empty owner list and one empty target list per type below ShowCount;
            // calling Init twice would append a second set, and skipping it makes the first
            // _AddMarch index an empty list and throw.
            for (int i = 0, count = (int)MarchData.MarchType.ShowCount; i < count; ++i)
            {
                marchOwnerList.Add(new List<long>());
                marchTargetList.Add(new List<long>());
            }
        }

        /// <summary>
        /// 得到行军信息修复的bug信息
        /// </summary>
        public string GetErrorMarchData()
        {
            // Returns a description of the first of the player's marches, in id order, that has
            // outlived its timing, or an empty string if none has.
            SortedDictionary<long, DB.MarchData>.Enumerator e = _datas.GetEnumerator();
            string str = string.Empty;
            while (e.MoveNext())
            {
                DB.MarchData d = e.Current.Value;
                if (d.ownerUid != PlayerData.inst.uid)
                    continue;
                // A returning march whose endTime has already passed on the server clock should
                // have been finished by the server.
                if (d.state == MarchData.MarchState.returning && d.endTime < NetServerTime.inst.ServerTimestamp)
                {
                    str = (d.marchId + " MarchNotDone From returning");
                    return str;
                }
                else if (d.state == MarchData.MarchState.marching)
                {
                    if (d.type == MarchData.MarchType.city_attack || d.type == MarchData.MarchType.monster_attack ||
                        d.type == MarchData.MarchType.world_boss_attack || d.type == MarchData.MarchType.scout)
                    {
                        // Attack and scout marches get a grace period equal to their own travel
                        // time; e.g. startTime 1000 and endTime 1060 give a period of 60, so the
                        // march is flagged only once server time passes 1120.
                        int timePeriod = d.endTime - d.startTime;
                        if (d.endTime + timePeriod < NetServerTime.inst.ServerTimestamp)
                        {
                            str = (d.marchId + " MarchNotDone From marching");
                            return str;
                        }
                    }
                }
            }
            return string.Empty;
        }

        public bool HasMarchTowardTargetLocation(Coordinate targetLocation)
        {
            // Checks all stored marches, including other players', and compares target locations
            // with Coordinate.Equals.
            SortedDictionary<long, MarchData>.Enumerator e = _datas.GetEnumerator();
            while (e.MoveNext())
            {
                DB.MarchData d = e.Current.Value;
                if (d.targetLocation.Equals(targetLocation))
                {
                    return true;
                }
            }
            return false;
        }

        #region Event Rise

        /// <summary>
        /// Base event raised by every create, update and remove publisher below, so a listener on
        /// onDataChanged alone sees all three kinds of change.
        /// </summary>
        public void Publish_OnDataChanged(long marchId)
        {
            if (onDataChanged != null)
            {
                onDataChanged(marchId);
            }
        }

        public void Publish_OnDataCreate(long marchId)
        {
            if (onDataCreate != null)
            {
                onDataCreate(marchId);
            }
            Publish_OnDataChanged(marchId);
        }

        /// <summary>
        /// Owner and target update events fire only for ids already filed; a march filed for the
        /// first time during this update gets a create event from _AddMarch instead, which runs
        /// after this call in Update.
        /// </summary>
        public void Publish_OnDataUpdate(long marchId)
        {
            if (onDataUpdate != null)
            {
                onDataUpdate(marchId);
            }
            Publish_OnDataChanged(marchId);
            if (marchOwner.Contains(marchId))
                Publish_OnOwnerDataUpdate(marchId);
            if (marchTarget.Contains(marchId))
                Publish_OnTargetDataUpdate(marchId);
        }

        public void Publish_OnDataRemove(long marchId)
        {
            if (onDataRemove != null)
            {
                onDataRemove(marchId);
            }
            Publish_OnDataChanged(marchId);
        }

        /// <summary>
        /// Raised after the march has left _datas, unlike onDataRemove, which fires while the entry
        /// is still retrievable through Get.
        /// </summary>
        public void Publish_OnDataRemoved()
        {
            if (onDataRemoved != null)
            {
                onDataRemoved();
            }
        }

        /// <summary>
        /// The owner and target publishers are private and are raised only from
        /// Publish_OnDataUpdate, _AddMarch and _RemoveMarch.
        /// </summary>
        private void Publish_OnOwnerDataChanged(long marchId)
        {
            if (onOwnerDataChanged != null)
            {
                onOwnerDataChanged(marchId);
            }
        }

        private void Publish_OnOwnerDataCreate(long marchId)
        {
            if (onOwnerDataCreate != null)
            {
                onOwnerDataCreate(marchId);
            }
            Publish_OnOwnerDataChanged(marchId);
        }

        private void Publish_OnOwnerDataUpdate(long marchId)
        {
            if (onOwnerDataUpdate != null)
            {
                onOwnerDataUpdate(marchId);
            }
            Publish_OnOwnerDataChanged(marchId);
        }

        private void Publish_OnOwnerDataRemove(long marchId)
        {
            if (onOwnerDataRemove != null)
            {
                onOwnerDataRemove(marchId);
            }
            Publish_OnOwnerDataChanged(marchId);
        }

        private void Publish_OnOwnerDataRemoved(long marchId)
        {
            if (onOwnerDataRemoved != null)
            {
                onOwnerDataRemoved(marchId);
            }
        }

        private void Publish_OnTargetDataChanged(long marchId)
        {
            if (onTargetDataChanged != null)
            {
                onTargetDataChanged(marchId);
            }
        }

        private void Publish_OnTargetDataCreate(long marchId)
        {
            if (onTargetDataCreate != null)
            {
                onTargetDataCreate(marchId);
            }
            Publish_OnTargetDataChanged(marchId);
        }

        private void Publish_OnTargetDataUpdate(long marchId)
        {
            if (onTargetDataUpdate != null)
            {
                onTargetDataUpdate(marchId);
            }
            Publish_OnTargetDataChanged(marchId);
        }

        private void Publish_OnTargetDataRemove(long marchId)
        {
            if (onTargetDataRemove != null)
            {
                onTargetDataRemove(marchId);
            }
            Publish_OnTargetDataChanged(marchId);
        }

        private void Publish_OnTargetDataRemoved(long marchId)
        {
            if (onTargetDataRemoved != null)
            {
                onTargetDataRemoved(marchId);
            }
        }
        #endregion
        
        /// <summary>
        /// 添加数据
        /// </summary>
        /// <returns>true==插入成功 false==插入失败。原因数据非法或已存在</returns>
        public bool Add(object orgData, long updateTime)
        {
            // Rejections, in order: null, non-Hashtable, a march_id that is missing a valid number
            // or equals 0, an id already marked done, an id already stored.
            if (orgData == null)
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;

            long key = CheckKeyFromData(data);
            if (key == 0)
                return false;

            if (_doneList.Contains(key))
            {
                return false;
            }

            if (_datas.ContainsKey(key))
            {
                return false;
            }

            MarchData md = new MarchData();
            // The duplicate check uses the decoded marchId while the entry is stored under the
            // payload key, so both must be free.
            if (md.Decode(data, updateTime) && !_datas.ContainsKey(md.marchId))
            {
                // A march that arrives already done is never stored; its id is only marked done,
                // so later updates for it are ignored too.
                if (md.state == MarchData.MarchState.done)
                {
                    if (!_doneList.Contains(key))
                        _doneList.Add(key);
                    return false;
                }

                _datas.Add(key, md);

                //add march to ownerlist
                _AddMarch(md);

                Publish_OnDataCreate(key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Private per-item step of UpdateDatas; an unknown id falls through to Add, so an update
        /// can create a march the client never saw.
        /// </summary>
        bool Update(object orgData, long updateTime)
        {
            if (orgData == null)
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;

            long key = CheckKeyFromData(data);
            if (key == 0)
                return false;

            if (_doneList.Contains(key))
                return false;

            if (_datas.ContainsKey(key))
            {
                // When Decode reports no change the march is not re-filed and no event fires.
                if (_datas[key].Decode(data, updateTime))
                {
                    Publish_OnDataUpdate(key);

                    // Listeners receive the update event before the done march is removed; if
                    // Remove rejects the update time, the done march stays stored and filed.
                    if (_datas[key].state == MarchData.MarchState.done)
                    {
                        Remove(key, updateTime);
                    }
                    else
                    {
                        //add march to ownerlist
                        _AddMarch(_datas[key]);
                    }


                    return true;
                }
                return false;
            } else
			{
                //recover no found data
                return Add(orgData, updateTime);
            }
        }

        /// <summary>
        /// Non-ArrayList input is ignored; each element goes through Update independently, so one
        /// rejected element does not stop the others.
        /// </summary>
        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList listData = orgDatas as ArrayList;
            if (listData == null)
                return;

            for (int i = 0, count = listData.Count; i < count; ++i)
                Update(listData[i], updateTime);
        }

        private bool Remove(long id, long updateTime)
        {
            // The stored march's CheckUpdateTime decides whether this timestamp may remove it; if
            // it refuses, nothing changes and the id is not marked done.
            if (_datas.ContainsKey(id) && _datas[id].CheckUpdateTime(updateTime))
            {
                _datas[id].Dispose();
                // Remove listeners run while the entry is still in _datas, then the indexes are
                // cleared, then the entry is dropped, and only then is onDataRemoved raised.
                Publish_OnDataRemove(id);
                _RemoveMarch(_datas[id]);
                _datas.Remove(id);

                if (!_doneList.Contains(id))
                    _doneList.Add(id);
                Publish_OnDataRemoved();
                return true;
            }
            return false;
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList listData = orgDatas as ArrayList;
            if (listData == null)
                return;

            // Each element is parsed from its string form; a non-numeric element makes long.Parse
            // throw, which stops the loop for the remaining ids.
            for (int i = 0, count = listData.Count; i < count; ++i)
                Remove(long.Parse(listData[i].ToString()), updateTime);
        }

        public MarchData Get(long id)
        {
            // Returns null for unknown ids, so callers must check.
            if (_datas.ContainsKey(id))
                return _datas[id];
            return null;
        }

        /// <summary>
        /// Scans all marches, not the owner index, so it works for any user id and also returns
        /// rally_attack types.
        /// </summary>
        public List<MarchData> GetMarchListByUserId(long uid)
        {
            List<MarchData> list = new List<MarchData>();
            foreach (KeyValuePair<long, MarchData> km in _datas)
            {
                if (km.Value.ownerUid == uid)
                {
                    list.Add(km.Value);
                }
            }
            return list;
        }

        public List<long> GetOwnerListByType(MarchData.MarchType marchType)
        {
            // Returns the live internal list, not a copy; a caller that modifies it changes the
            // index, and a type value at or above ShowCount throws.
            return marchOwnerList[(int)marchType];
        }


        public List<long> GetTargetListByType(MarchData.MarchType marchType)
        {
            return marchTargetList[(int)marchType];
        }

        public bool IsTargetUserBeReinforced(long uid)
        {
            // Only the player's own reinforce marches are checked, so this answers whether the
            // player is reinforcing the given user. Get cannot return null here because
            // _RemoveMarch unfiles an id before it leaves _datas.
            for (int i = 0; i < marchOwnerList[(int)DB.MarchData.MarchType.reinforce].Count; i++)
            {
                if (Get(marchOwnerList[(int)DB.MarchData.MarchType.reinforce][i]).targetUid == uid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Files a march into the owner, target or others index and raises owner or target create
        /// events; called for new marches and again after each accepted update.
        /// </summary>
        private void _AddMarch(MarchData marchData)
        {
            if (marchData == null)
                return;
            if (marchData.ownerUid == GameEngine.Instance.PlayerData.uid && marchData.type != MarchData.MarchType.rally_attack && marchData.type != MarchData.MarchType.gve_rally_attack &&
                marchData.type != MarchData.MarchType.rab_rally_attack)
            {
                // On re-filing, the id is removed from every type list so a type change leaves no
                // stale entry; the count is not touched a second time.
                if (marchOwner.Contains(marchData.marchId))
                {
                    for (int i = 0; i < this.marchOwnerList.Count; ++i)
                    {
                        if (this.marchOwnerList[i].Contains(marchData.marchId))
                            this.marchOwnerList[i].Remove(marchData.marchId);
                    }
                }
                else
                {
                    marchOwner.Add(marchData.marchId);
                    if (marchData.IsMarchTypeNeedCount)
                        _marchOwnerCount++;
                }

                marchOwnerList[(int)marchData.type].Add(marchData.marchId);
                // The owner create event fires on every re-filing, not only the first, so
                // listeners must tolerate repeats.
                Publish_OnOwnerDataCreate(marchData.marchId);
            }

            // Owner and target checks are independent, so a march both sent and aimed at the
            // player is filed in both indexes.
            if (marchData.targetUid == GameEngine.Instance.PlayerData.uid && marchData.type != MarchData.MarchType.rally)
            {
                if (marchTarget.Contains(marchData.marchId))
                {
                    for (int i = 0; i < this.marchTargetList.Count; ++i)
                    {
                        if (this.marchTargetList[i].Contains(marchData.marchId))
                            this.marchTargetList[i].Remove(marchData.marchId);
                    }
                }
                else
                    marchTarget.Add(marchData.marchId);
                marchTargetList[(int)marchData.type].Add(marchData.marchId);

                Publish_OnTargetDataCreate(marchData.marchId);
            }

            // A march that becomes related to the player on a later update is not removed from
            // othersMarch here.
            if (marchData.ownerUid != GameEngine.Instance.PlayerData.uid &&
                marchData.targetUid != GameEngine.Instance.PlayerData.uid &&
                !othersMarch.Contains(marchData.marchId))
            {
                othersMarch.Add(marchData.marchId);
            }
        }

        /// <summary>
        /// Mirrors _AddMarch: each index is cleared only if the id is in it; the remove event fires
        /// before the list change and the removed event after it.
        /// </summary>
        private void _RemoveMarch(MarchData marchData)
        {
            if (marchData == null)
                return;

            if (marchOwner.Contains(marchData.marchId))
            {
                Publish_OnOwnerDataRemove(marchData.marchId);
                marchOwner.Remove(marchData.marchId);
                // Removes from the list of the march's current type, which matches where _AddMarch
                // last filed it.
                marchOwnerList[(int)marchData.type].Remove(marchData.marchId);
                Publish_OnOwnerDataRemoved(marchData.marchId);
                if (marchData.IsMarchTypeNeedCount)
                    _marchOwnerCount--;
            }

            if (marchTarget.Contains(marchData.marchId))
            {
                Publish_OnTargetDataRemove(marchData.marchId);
                marchTarget.Remove(marchData.marchId);
                marchTargetList[(int)marchData.type].Remove(marchData.marchId);
                Publish_OnTargetDataRemoved(marchData.marchId);
            }

            if (othersMarch.Contains(marchData.marchId))
            {
                othersMarch.Remove(marchData.marchId);
            }
        }

        public List<MarchData> GetAttackMarchesByAllianceId(long checkAllianceId)
        {
            List<MarchData> datas = new List<MarchData>();
            foreach (MarchData unitData in _datas.Values)
            {
                // Keeps marches whose state value shares any bit with the constant mask, so
                // MarchState is used as a bit field here.
                if (((int)unitData.state & 8224) > 0)
                {
                    // Both branches add the same march, so a march whose owner and target
                    // alliances both match is still added once.
                    if (unitData.ownerAllianceId == checkAllianceId && (unitData.type == MarchData.MarchType.city_attack || unitData.type == MarchData.MarchType.fortress_attack))
                    {
                        datas.Add(unitData);
                    }
                    else if (unitData.targetAllianceId == checkAllianceId && (unitData.type == MarchData.MarchType.city_attack || unitData.type == MarchData.MarchType.fortress_attack))
                    {
                        datas.Add(unitData);
                    }
                }
            }
            // Result is ordered by startTime ascending, earliest departure first.
            datas.Sort(delegate(MarchData a, MarchData b)
            {
                return a.startTime.CompareTo(b.startTime);
            });
            return datas;
        }

        public List<MarchData> GetMarchesByAllianceIdInCurrentKingdom(long checkAllianceId)
        {
            List<MarchData> datas = new List<MarchData>();
            foreach (MarchData unitData in _datas.Values)
            {
                // Alliance 0 is not excluded, so passing 0 returns marches with no owner or target
                // alliance.
                if (unitData.worldId == PlayerData.inst.playerCityData.cityLocation.K)//kingdom == k
                {
                    if (unitData.ownerAllianceId == checkAllianceId || unitData.targetAllianceId == checkAllianceId)
                    {
                        datas.Add(unitData);
                    }
                }
            }
            return datas;
        }

        public List<MarchData> Marches
        {
            get
            {
                // Builds a new list on every read, so repeated access in a loop copies all marches
                // each time.
                List<MarchData> data = new List<MarchData>();
                SortedDictionary<long, MarchData>.Enumerator e = _datas.GetEnumerator();
                while (e.MoveNext())
                {
                    KeyValuePair<long, MarchData> kv = e.Current;
                    data.Add(kv.Value);
                }
                return data;
            }
        }

        /// <summary>
        /// Includes reinforcements from any owner that are still marching or already stationed;
        /// returning or other states are left out.
        /// </summary>
        public List<MarchData> GetReinforceByUid(long uid)
        {
            List<MarchData> data = new List<MarchData>();
            foreach (MarchData unitData in _datas.Values)
            {
                if (unitData.type == MarchData.MarchType.reinforce && unitData.targetUid == uid)
                {
                    if (unitData.state == MarchData.MarchState.marching || unitData.state == MarchData.MarchState.reinforcing)
                    {
                        data.Add(unitData);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 清除第三方行军
        /// </summary>
        public void ClearThirdPartMarch()
        {
            //Remove all third party marches
            List<long> lstMarchIdRemoved = new List<long>();
            // First pass only collects ids; the second pass does the removal.
            foreach (MarchData unitData in _datas.Values)
            {
                if (unitData == null)
                    continue;

                // Marches owned by or aimed at the player are always kept.
                if (unitData.ownerUid == PlayerData.inst.uid || unitData.targetUid == PlayerData.inst.uid)
                    continue;

                if (unitData.type == MarchData.MarchType.city_attack || unitData.type == MarchData.MarchType.encamp_attack || unitData.type == MarchData.MarchType.gather_attack
                    || unitData.type == MarchData.MarchType.rally_attack || unitData.type == MarchData.MarchType.fortress_attack || unitData.type == MarchData.MarchType.temple_attack
                    || unitData.type == MarchData.MarchType.wonder_attack || unitData.type == MarchData.MarchType.rally || unitData.type == MarchData.MarchType.gve_rally || unitData.type == MarchData.MarchType.gve_rally_attack)
                {
                    // For attack and rally types the march is kept if either side's alliance is
                    // the player's; the non-zero checks stop two alliance-less players from
                    // matching on 0.
                    if ((unitData.ownerAllianceId != 0 && unitData.ownerAllianceId == PlayerData.inst.allianceId) || (unitData.targetAllianceId != 0 && unitData.targetAllianceId == PlayerData.inst.allianceId))
                        continue;
                }
                else if (unitData.type == MarchData.MarchType.reinforce || unitData.type == MarchData.MarchType.temple_reinforce || unitData.type == MarchData.MarchType.wonder_reinforce || unitData.type == MarchData.MarchType.fortress_reinforce)
                {
                    // For reinforce types only the sender's alliance counts, so a foreign
                    // reinforcement into an allied target is removed.
                    if (unitData.ownerAllianceId != 0 && unitData.ownerAllianceId == PlayerData.inst.allianceId)
                        continue;
                }

                // Types in neither group are removed whenever the player is not involved.
                lstMarchIdRemoved.Add(unitData.marchId);
            }

            //调用removed方法会导致迭代器抛错
            for (int i = 0; i < lstMarchIdRemoved.Count; i++)
            {
                // These removals skip CheckUpdateTime and are not added to _doneList, so later
                // payloads can add these marches again.
                _datas[lstMarchIdRemoved[i]].Dispose();
                Publish_OnDataRemove(lstMarchIdRemoved[i]);
                _RemoveMarch(_datas[lstMarchIdRemoved[i]]);
                _datas.Remove(lstMarchIdRemoved[i]);
                Publish_OnDataRemoved();
            }
        }

        /// <summary>
        /// Keeps marches near the block at left, top plus marches tied to the player or, for a
        /// player with an alliance, to that alliance; everything else is removed.
        /// </summary>
        public void ClearThirdPartMarch(int left, int top)
        {
            //Remove all third party marches
            List<long> lstMarchIdRemoved = new List<long>();
            foreach (MarchData unitData in _datas.Values)
            {
                if (unitData == null)
                    continue;

                if (unitData.ownerUid == PlayerData.inst.uid || unitData.targetUid == PlayerData.inst.uid)
                    continue;
                // For a player without an alliance, alliance matching is skipped entirely, which
                // also keeps marches whose alliance id is 0 from matching.
                if (PlayerData.inst.allianceId == 0)
                {
                    if (!CheckBlock(unitData, left, top))
                        lstMarchIdRemoved.Add(unitData.marchId);
                    continue;
                }

                if (unitData.ownerAllianceId == PlayerData.inst.allianceId || unitData.targetAllianceId == PlayerData.inst.allianceId)
                    continue;
                //check in block
                if (CheckBlock(unitData, left, top))
                    continue;

                lstMarchIdRemoved.Add(unitData.marchId);
            }

            //调用removed方法会导致迭代器抛错
            for (int i = 0; i < lstMarchIdRemoved.Count; i++)
            {
                _datas[lstMarchIdRemoved[i]].Dispose();
                Publish_OnDataRemove(lstMarchIdRemoved[i]);
                _RemoveMarch(_datas[lstMarchIdRemoved[i]]);
                _datas.Remove(lstMarchIdRemoved[i]);
                Publish_OnDataRemoved();
            }
        }

        private bool CheckBlock(MarchData marchData, int left, int top)
        {
            // The window spans one block before through two blocks after; e.g. TilesPerBlock.x 10
            // and left 100 give X from 90 up to but excluding 120, three blocks wide, with the
            // same rule on Y.
            int checkLeft = left - (int)marchData.MapData.TilesPerBlock.x;
            int checkTop = top - (int)marchData.MapData.TilesPerBlock.y;
            int checkRight = left + 2 * (int)marchData.MapData.TilesPerBlock.x;
            int checkBot = top + 2 * (int)marchData.MapData.TilesPerBlock.y;

            // A march is near if either endpoint lies inside the window.
            if ((marchData.startLocation.X >= checkLeft && marchData.startLocation.X < checkRight &&
                marchData.startLocation.Y >= checkTop && marchData.startLocation.Y < checkBot) ||
                (marchData.endLocation.X >= checkLeft && marchData.endLocation.X < checkRight &&
                marchData.endLocation.Y >= checkTop && marchData.endLocation.Y < checkBot))
            {
                return true;
            }

            // Otherwise the march path is tested against both diagonals of the window, so a path
            // crossing the window with both endpoints outside is still kept.
            return CheckCross(marchData.startLocation.X, marchData.startLocation.Y, marchData.endLocation.X, marchData.endLocation.Y, checkLeft, checkTop, checkRight, checkBot) ||
                CheckCross(marchData.startLocation.X, marchData.startLocation.Y, marchData.endLocation.X, marchData.endLocation.Y, checkLeft, checkBot, checkRight, checkTop);
        }

        /// <summary>
        /// Segment test using cross products: each segment's endpoints must lie on opposite sides
        /// of, or on, the other segment's line. Because of &lt;= 0, touching or collinear cases
        /// count as crossing. E.g. (0,0)-(10,10) against (0,10)-(10,0) gives -100 times 100 for
        /// both factor pairs, so it returns true.
        /// </summary>
        private bool CheckCross(int a1x, int a1y, int a2x, int a2y, int b1x, int b1y, int b2x, int b2y)
        {
            return (Product(b1x - a1x, b1y - a1y, b2x - a1x, b2y - a1y) * Product(b1x - a2x, b1y - a2y, b2x - a2x, b2y - a2y) <= 0) &&
                (Product(a1x - b1x, a1y - b1y, a2x - b1x, a2y - b1y) * Product(a1x - b2x, a1y - b2y, a2x - b2x, a2y - b2y) <= 0);
        }

        /// <summary>
        /// Two-dimensional cross product; the int coordinates are widened to long, so products of
        /// large map coordinates do not overflow int.
        /// </summary>
        private long Product(long x1, long y1, long x2, long y2)
        {
            long p = x1 * y2 - y1 * x2;
            return p;
        }

        public void ShowInfo()
        {
            string info = "<color=blue>March Database Info </color>\n";
            info += "MarchData Count : " + _datas.Count + "\n";
            info += "Owner count : " + marchOwner.Count + "\n";
            info += "Target count : " + marchTarget.Count + "\n";
            for (int i = 0; i < (int)MarchData.MarchType.ShowCount; i++)
            {
                info += "March (" + (MarchData.MarchType)i + ") Owner: " + marchOwnerList[i].Count + "\n";
                info += "March (" + (MarchData.MarchType)i + ") Target: " + marchTargetList[i].Count + "\n";
            }
            info += "Done List : " + _doneList.Count + "\n";
            for (int i = 0, count = _doneList.Count; i < count; ++i)
                info += "\t" + _doneList[i] + "\n";
        }

        private long CheckKeyFromData(object orgData)
        {
            if (orgData == null)
                return 0;

            // A boxed long is returned as its own value.
            if (orgData is long)
                return long.Parse(orgData.ToString());

            Hashtable data = orgData as Hashtable;
            if (data == null)
                return 0;

            long result = 0;
            // Reads the march_id entry and parses its string form; a non-numeric value yields 0,
            // which every caller treats as a rejection.
            if ((long.TryParse(data["march_id"].ToString(), out result)))
                return result;
            return 0;
        }
    }
}
