/*
 * Keeps the client's copy of alliance war data: rally capacity records keyed by rally id, a list
 * of march arrival times, knight march entries, a map from rally id to wonder tile id, and a paged
 * war log. List replies come through LoadDataCallback, which rebuilds these collections from one
 * reply in UpdateDatas and then fires loadDatasCallback. LoadWarDetalData updates one rally record
 * and the wonder map, and LoadDatas limits list requests to one per ten seconds of real time.
 * RallyBuildingData.Create reads the rally-wonder map for wonder-tower rallies, so a list or
 * detail load must fill it before that lookup finds a tile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// 联盟战争数据管理
/// </summary>
public class AllianceWarManager
{
    /// <summary>
    /// Set by the first OnGameModeReady call whether or not the player has an alliance, so every
    /// later call does nothing.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// Minimum gap in seconds between two list requests sent by LoadDatas.
    /// </summary>
    private const int _LOAD_LIST_TIME_STEP = 10;
    /// <summary>
    /// Invoked only after a successful list reply has gone through UpdateDatas; a failed request
    /// skips it.
    /// </summary>
    public Action loadDatasCallback;

    //战争界面武力增益(联盟自身BUFF)
    public Dictionary<long, WarData> warRallys = new Dictionary<long, WarData>();
    //战争界面军队列表 到达时间列表
    public List<long> warMarchs = new List<long>();
    //战争界面骑兵军队列表
    public List<KnightWarData> knightMarches = new List<KnightWarData>();

    /// <summary>
    /// Starts at -11 so the first LoadDatas call passes the throttle: near startup
    /// realtimeSinceStartup is about 0, and 0 - (-11) = 11 is greater than 10.
    /// </summary>
    private float _lastLoadListTime = -11f;
    /// <summary>
    /// Raised only through RequestRefreshRallyDetail; the loads in this class do not raise it
    /// themselves.
    /// </summary>
    public event Action OnRefreshRallyDetail;

    #region 联盟战争额外数据
    /// <summary>
    /// 集结 额外丛林数据 key为rallyId value为wonder地块Id
    /// </summary>
    private Dictionary<long, long> _rallyWonderData = new Dictionary<long, long>();
    #endregion

    public void Init()
    {
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// 根据集结id获取丛林Tile
    /// </summary>
    public long GetRallyWonderData(long rallyId)
    {
        // Returns -1 when the rally has no entry; the parser stores only positive tile ids, so any
        // result above 0 is a real entry.
        if (_rallyWonderData.ContainsKey(rallyId))
        {
            return _rallyWonderData[rallyId];
        }
        return -1;
    }

    /// <summary>
    /// 解析集结额外信息数据
    /// </summary>
    private void ParseRallyExtraData(Hashtable data)
    {
        // Cleared first, so every call replaces the whole map and a reply without "rally_wonder"
        // leaves it empty instead of keeping old entries.
        _rallyWonderData.Clear();
        //解析丛林数据
        if (data.ContainsKey("rally_wonder"))
        {
            Hashtable rallyWonderHashTable = data["rally_wonder"] as Hashtable;
            if (rallyWonderHashTable != null)
            {
                // Keys and values may arrive as strings or numbers, so both are turned to text and
                // parsed; the key is the rally id and the value the wonder tile id.
                var iter = rallyWonderHashTable.Keys.GetEnumerator();
                while (iter.MoveNext())
                {
                    //tower index
                    if (iter.Current != null && rallyWonderHashTable[iter.Current] != null)
                    {
                        string towerValue = rallyWonderHashTable[iter.Current].ToString();
                        string towerKey = iter.Current.ToString();
                        long towerV = -1;
                        long towerK = -1;
                        long.TryParse(towerValue, out towerV);//tower
                        long.TryParse(towerKey, out towerK);//rallyId
                        // TryParse leaves 0 on failure, so an unparsable or non-positive key or
                        // value is dropped; for example "12" mapped to "0" adds nothing.
                        if (towerV > 0 && towerK > 0)
                        {
                            _rallyWonderData.Add(towerK, towerV);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 加入联盟重新拉取一次数据
    /// </summary>
    public void OnGameModeReady()
    {
        // Fetches the war list only when the player already belongs to an alliance (id above 0),
        // and it does this at most once per instance.
        if (!initialized)
        {
            if (PlayerData.inst.allianceId > 0)
            {
                RequestManager.inst.SendLoader("Alliance:loadWarList", null, null, true, false);
            }
            initialized = true;
        }
    }

    /// <summary>
    /// 战斗信息界面专门需要的刷新回调
    /// </summary>
    public void RequestRefreshRallyDetail()
    {
        // Only raises the event; each subscriber decides what to reload.
        if (OnRefreshRallyDetail != null)
        {
            OnRefreshRallyDetail();
        }
    }

    /// <summary>
    /// Asks the server for one rally's detail. On success the reply replaces the rally-wonder map,
    /// and an entry for this rally under "rally_limit" is decoded into the existing WarData or a
    /// new one. The callback gets the rally id on any successful reply, even when no rally entry
    /// was found; on failure nothing runs.
    /// </summary>
    public void LoadWarDetalData(long rallyId, long alliance_id, System.Action<long> callback = null)
    {
        RequestManager.inst.SendRequest("Alliance:loadWarDetail", Utils.Hash(
            "rally_id", rallyId,
            "alliance_id", alliance_id), (bool ret, object orgData) =>
        {
            if (ret)
            {
                var data = orgData as Hashtable;
                ParseRallyExtraData(data);
                if (data != null && data.ContainsKey("rally_limit"))
                {
                    var warData = data["rally_limit"] as Hashtable;
                    // The inner table is keyed by the rally id as text, so rally 42 is looked up
                    // under "42".
                    if (warData != null && warData.ContainsKey(rallyId.ToString()))
                    {
                        warData = warData[rallyId.ToString()] as Hashtable;
                        // Decoding into the existing object means references held elsewhere see
                        // the new values.
                        if (warRallys.ContainsKey(rallyId))
                        {
                            warRallys[rallyId].Decode(warData);
                        }
                        else
                        {
                            WarData march = new WarData();
                            march.Decode(warData);
                            warRallys.Add(rallyId, march);
                        }
                    }
                }
                if (callback != null)
                {
                    callback(rallyId);
                }
            }
        }, true);
    }

    /// <summary>
    /// </summary>
    /// <returns>true to post 'get_data' to server,else return false</returns>
    public bool LoadDatas()
    {
        // With a request sent at 100 s, calls up to 110 s return false and send nothing; the time
        // is recorded when the request is sent, not when it is answered.
        if (Time.realtimeSinceStartup - _lastLoadListTime > _LOAD_LIST_TIME_STEP)
        {
            _lastLoadListTime = Time.realtimeSinceStartup;
            // Sends the counts of marches, rallies and knight marches held now as "m", "r" and
            // "k".
            RequestManager.inst.SendRequest(
                "Alliance:loadWarList",
                Utils.Hash("m", warMarchs.Count, "r", warRallys.Count, "k", knightMarches.Count),
                LoadDataCallback, true);
            return true;
        }
        return false;
    }

    void LoadDataCallback(bool result, object orgData)
    {
        // A failed reply leaves every list untouched and skips loadDatasCallback.
        if (result)
        {
            UpdateDatas(orgData);

            if (loadDatasCallback != null)
                loadDatasCallback();
        }
    }

    void UpdateDatas(object orgData)
    {
        Hashtable data = null;
        // If the reply can't be read as a table, all collections keep their old contents.
        if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out data))
        {
            return;
        }

        //通知的集结数据方式
        var rallyLimit = data["rally_limit"] as Hashtable;
        // A missing "rally_limit" gives null from the Hashtable indexer and keeps the old rally
        // records; a present table replaces them all.
        if (rallyLimit != null)
        {
            warRallys.Clear();
            long rallyId;
            var iter = rallyLimit.Keys.GetEnumerator();
            while (iter.MoveNext())
            {
                // A rally whose key isn't numeric or whose value fails to decode is skipped, so it
                // can drop out of the dictionary after a reload.
                if (long.TryParse(iter.Current.ToString(), out rallyId) && !warRallys.ContainsKey(rallyId))
                {
                    WarData march = new WarData();
                    if (march.Decode(rallyLimit[iter.Current]))
                    {
                        warRallys.Add(rallyId, march);
                    }
                }
            }
        }
        //到达时间列表
        var marchList = data["march_list"] as ArrayList;
        // As with rallies, a missing "march_list" keeps the previous list; each entry must be
        // numeric text because long.Parse is used.
        if (marchList != null)
        {
            warMarchs.Clear();
            for (int i = 0; i < marchList.Count; i++)
            {
                warMarchs.Add(long.Parse(marchList[i].ToString()));
            }
        }
        //骑士加入。
        knightMarches.Clear();
        // The knight list is cleared on every parsed reply, unlike the rally and march lists, so a
        // reply without "knight_limit" leaves it empty. The rally-wonder map is rebuilt from the
        // same reply.
        ParseRallyExtraData(data);
        marchList = data["knight_limit"] as ArrayList;
        if (marchList != null)
        {
            for (int i = 0; i < marchList.Count; i++)
            {
                KnightWarData kData = new KnightWarData();
                // Each knight entry also looks up its march record, so knightInfo is filled only
                // when the march table already holds that march.
                kData.Decode(marchList[i]);
                knightMarches.Add(kData);
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown rally instead of creating a record.
    /// </summary>
    public WarData GetData(long rallyId)
    {
        if (warRallys.ContainsKey(rallyId))
        {
            return warRallys[rallyId];
        }
        return null;
    }

    public KnightWarData GetKnightWarData(long marchId)
    {
        KnightWarData result = null;
        // Scans the whole list and keeps the last match, so with duplicate march ids the later
        // entry wins; null if none match.
        for (int i = 0; i < knightMarches.Count; ++i)
        {
            if(knightMarches[i].marchId == marchId)
            {
                result = knightMarches[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Limits and head counts for one rally: the troop cap and joiner count on the rally side and
    /// on the defense side, read from the four keys in Params.
    /// </summary>
    public class WarData
    {
        /// <summary>
        /// 部队加入总武力上限
        /// </summary>
        public long rallyCapacity = 0;
        /// <summary>
        /// 部队加入人数
        /// </summary>
        public int rallyCount = 0;

        /// <summary>
        /// 城防加入总武力上限
        /// </summary>
        public long defenseCapacity = 0;
        /// <summary>
        /// 城墙加入人数
        /// </summary>
        public int defenseCount = 0;

        /// <summary>
        /// 解析数据
        /// </summary>
        public bool Decode(object orgData)
        {
            Hashtable hashTable = null;
            // Returns false without touching any field when the data isn't a table, and
            // UpdateDatas then skips that rally.
            if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out hashTable))
                return false;

            DB.DatabaseTools.UpdateData(hashTable, Params.RALLY_CAPACITY, ref rallyCapacity);
            DB.DatabaseTools.UpdateData(hashTable, Params.RALLY_COUNT, ref rallyCount);
            DB.DatabaseTools.UpdateData(hashTable, Params.REINFORCE_CAPACITY, ref defenseCapacity);
            DB.DatabaseTools.UpdateData(hashTable, Params.REINFORCE_COUNT, ref defenseCount);


            return true;
        }

        public struct Params
        {
            public const string RALLY_CAPACITY = "rally_limit";
            public const string RALLY_COUNT = "rally_number";
            public const string REINFORCE_CAPACITY = "defense_limit";
            public const string REINFORCE_COUNT = "defense_number";
        }
    }

    public class KnightWarData
    {
        public long marchId;
        public int defenseCount;

        public NPC_Info knightInfo;
        /// <summary>
        /// 解析数据
        /// </summary>
        public bool Decode(object orgData)
        {
            Hashtable hashTable = null;
            if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out hashTable))
                return false;
            DB.DatabaseTools.UpdateData(hashTable, Params.MARCH_ID, ref marchId);
            DB.DatabaseTools.UpdateData(hashTable, Params.REINFORCE_COUNT, ref defenseCount);
            // Once marchId is read, the march record's owner uid is used as the NPC uid for
            // knightInfo; with no march record knightInfo keeps its previous value.
            DB.MarchData mData = DBManager.inst.DB_March.Get(marchId);
            if (mData != null)
            {
                knightInfo = ConfigManager.inst.DB_NPC.GetDataByUid(mData.ownerUid);
            }
            return true;
        }

        public struct Params
        {
            public const string MARCH_ID = "march_id";
            public const string REINFORCE_COUNT = "defense_number";
        }
    }
    //日志
    public List<LogData> logs = new List<LogData>();
    /// <summary>
    /// Ids of the logs already held, used to drop duplicates when pages overlap.
    /// </summary>
    private List<long> _logId = new List<long>();

    /// <summary>
    /// Id of the most recently appended log; only LoadLogs with index 0 resets it to 0.
    /// </summary>
    public long lastLogIndex { get; private set; }
    /// <summary>
    /// Pages the war log. Index 0 clears the log, the id list and lastLogIndex before the reply is
    /// merged; any other index appends to what is held. The callback runs only on success.
    /// </summary>
    public void LoadLogs(long lastIndex, System.Action callback)
    {
        RequestManager.inst.SendLoader("Alliance:loadWarLog", Utils.Hash(
            "index", lastIndex),
            (bool ret, object orgData) =>
        {
            if (ret)
            {
                // The clearing happens inside the reply handler, so the old log stays in place
                // until the first page arrives.
                if (lastIndex == 0)
                {
                    logs.Clear();
                    _logId.Clear();
                    lastLogIndex = 0;
                }
                UpdateLogs(orgData);
                if (callback != null)
                {
                    callback();
                }
            }
        },
        true, false);
    }

    /// <summary>
    /// Appends entries from "war_log" in reply order and skips any that fail to decode or whose id
    /// is already held. lastLogIndex ends at the last accepted id: ids 5, 6, 6, 7 add three logs
    /// and leave it at 7.
    /// </summary>
    public void UpdateLogs(object orgData)
    {
        Hashtable data = null;
        if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out data))
        {
            return;
        }
        ArrayList list = null;
        if (!DatabaseTools.CheckAndParseOrgData(data["war_log"], out list))
        {
            return;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            LogData log = new LogData();
            if (log.Decode(list[i]) && !_logId.Contains(log.index))
            {
                logs.Add(log);
                _logId.Add(log.index);
                lastLogIndex = log.index;
            }
        }
    }

    /// <summary>
    /// One war log entry between an owner side and a target side; the side whose alliance id equals
    /// the player's counts as the ally.
    /// </summary>
    public class LogData
    {
        public long index;
        public long win_id;
        public int endTime;
        public AllianceWarPlayerData owner = new AllianceWarPlayerData();
        public AllianceWarPlayerData target = new AllianceWarPlayerData();

        /// <summary>
        /// The owner is the ally when it is in the player's alliance; otherwise the target is, even
        /// if neither side matches.
        /// </summary>
        public AllianceWarPlayerData ally
        {
            get
            {
                return owner.allianceId == PlayerData.inst.allianceId ? owner : target;
            }
        }

        /// <summary>
        /// Returns whichever of the two sides ally did not return.
        /// </summary>
        public AllianceWarPlayerData enemy
        {
            get
            {
                return owner.allianceId != PlayerData.inst.allianceId ? owner : target;
            }
        }

        public bool Decode(object orgData)
        {
            Hashtable hashtable = null;

            if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out hashtable))
                return false;

            // The two sides are nested tables under "owner" and "target".
            owner.Decode(hashtable[LogData.Params.OWNER]);
            target.Decode(hashtable[LogData.Params.TARGET]);

            DB.DatabaseTools.UpdateData(hashtable, LogData.Params.INDEX, ref index);
            DB.DatabaseTools.UpdateData(hashtable, LogData.Params.WIN_ID, ref win_id);
            DB.DatabaseTools.UpdateData(hashtable, LogData.Params.END_TIME, ref endTime);
            return true;
        }

        /// <summary>
        /// The winner is given as a user id, so the ally wins when its uid equals win_id; an owner
        /// uid of 100 in the player's alliance with win_id 100 gives true.
        /// </summary>
        public bool isAllyWin
        {
            get
            {
                if (owner.allianceId == PlayerData.inst.allianceId)
                    return owner.uid == win_id;
                else
                    return target.uid == win_id;
            }
        }

        /// <summary>
        /// True when the owner side, which started the fight, is in the player's alliance.
        /// </summary>
        public bool isStarter
        {
            get
            {
                return owner.allianceId == PlayerData.inst.allianceId;
            }
        }

        /// <summary>
        /// User and alliance fields of one side, read from the short keys in Params.
        /// </summary>
        public class AllianceWarPlayerData
        {
            public long uid;
            public string name;
            public long allianceId;
            public string allianceName;
            public string allianceTag;

            public bool Decode(object orgData)
            {
                Hashtable hashTable = null;
                if (!DB.DatabaseTools.CheckAndParseOrgData(orgData, out hashTable))
                    return false;

                DB.DatabaseTools.UpdateData(hashTable, Params.USER_ID, ref uid);
                DB.DatabaseTools.UpdateData(hashTable, Params.USER_NAME, ref name);
                DB.DatabaseTools.UpdateData(hashTable, Params.ALLIANCE_ID, ref allianceId);
                DB.DatabaseTools.UpdateData(hashTable, Params.ALLIANCE_NAME, ref allianceName);
                DB.DatabaseTools.UpdateData(hashTable, Params.ALLIANCE_TAG, ref allianceTag);

                return true;
            }

            public struct Params
            {
                public const string USER_ID = "uid";
                public const string USER_NAME = "uname";
                public const string ALLIANCE_ID = "aid";
                public const string ALLIANCE_NAME = "aname";
                public const string ALLIANCE_TAG = "atag";
            }
        }

        public struct Params
        {
            public const string OWNER = "owner";
            public const string TARGET = "target";
            public const string INDEX = "id";
            public const string WIN_ID = "win_id";
            public const string END_TIME = "end_time";
        }
    }
}
