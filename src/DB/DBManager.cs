using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The client's store of the server's data. Each table registers under the key that its rows
    /// come under in a reply's "data": the login reply (LoadDatas), every later reply
    /// (ReciveDatas, from MessageHub) and the data handed on by other callers (UpdateDatas).
    /// "data" holds, per table key, the rows created or changed (given to the table's
    /// UpdateDatas), and under "delete" the ids removed per table key (given to RemoveDatas).
    /// Each part registers its own tables in its Init&lt;Part&gt;Tables (DBManager.&lt;Part&gt;.cs).
    /// </summary>
    public partial class DBManager
    {
        /// <summary>
        /// The key under which "data" lists the removed rows, per table key.
        /// </summary>
        public const string DELETE_KEY = "delete";

        public const string JOB_KEY = "job";

        public delegate void DataHandler(object orgDatas, long updateTime);

        private class Table
        {
            public string key;
            public DataHandler update;
            public DataHandler remove;
        }

        private static DBManager _inst;

        private readonly List<Table> _tables = new List<Table>();
        private readonly Dictionary<string, Table> _tableByKey = new Dictionary<string, Table>();

        public static DBManager inst
        {
            get { return _inst; }
        }

        public void Init()
        {
            _inst = this;
            _tables.Clear();
            _tableByKey.Clear();

            InitCoreTables();
            InitConfigTables();
            InitAllianceTables();
            InitMapMarchTables();
            InitCityTables();
            InitDragonHeroTables();
            InitItemsShopTables();
            InitActivityTables();
            InitSocialTables();
            // The kingdom map's tiles come last: they read the users and cities of the same reply.
            RegisterTable(TileData.TILE_KEY, UpdateTiles);
        }

        public StatsDB DB_Stats { get; private set; }
        public UserTreasureChestDB DB_UserTreasureChest { get; private set; }
        public LocalBenefitDB DB_Local_Benefit { get; private set; }
        public LocalMagicStoreDB DB_Local_MagicStore { get; private set; }
        public HeroDB DB_hero { get; private set; }

        /// <summary>
        /// The tables of the core part.
        /// </summary>
        private void InitCoreTables()
        {
            DB_Stats = new StatsDB();
            RegisterTable(StatsDB.KEY, DB_Stats.UpdateDatas, DB_Stats.RemoveDatas);
            DB_UserTreasureChest = new UserTreasureChestDB();
            RegisterTable(UserTreasureChestDB.KEY, DB_UserTreasureChest.UpdateDatas, DB_UserTreasureChest.RemoveDatas);
            DB_Local_Benefit = new LocalBenefitDB();
            RegisterTable(LocalBenefitDB.KEY, DB_Local_Benefit.UpdateDatas);
            DB_hero = new HeroDB();
            RegisterTable(HeroDB.KEY, DB_hero.UpdateDatas, DB_hero.RemoveDatas);
            // Filled by the magic store's own replies.
            DB_Local_MagicStore = new LocalMagicStoreDB();
            // The server's jobs (rows {"job_id", "c_job_id", "uid", "event_type", "time_start",
            // "time_end", "trace"}): timers of building, training, research, marches and boosts.
            RegisterTable(JOB_KEY, JobManager.Instance.UpdateServerJobData, (orgDatas, updateTime) => JobManager.Instance.RemoveServerJobData(orgDatas));
        }

        partial void InitConfigTables();
        partial void InitAllianceTables();
        partial void InitMapMarchTables();
        partial void InitCityTables();
        partial void InitDragonHeroTables();
        partial void InitItemsShopTables();
        partial void InitActivityTables();
        partial void InitSocialTables();

        /// <summary>
        /// Registers a table under the key of its rows in "data". Tables get their rows in the
        /// order they were registered, so a table registered later can read the rows of the
        /// tables before it.
        /// </summary>
        public void RegisterTable(string key, DataHandler update, DataHandler remove = null)
        {
            if (string.IsNullOrEmpty(key) || update == null)
                return;
            Table table;
            if (_tableByKey.TryGetValue(key, out table))
            {
                D.error(string.Format("[DBManager] table key {0} registered twice", key));
                return;
            }
            table = new Table { key = key, update = update, remove = remove };
            _tables.Add(table);
            _tableByKey.Add(key, table);
        }

        /// <summary>
        /// The player's whole state from the login reply ("call init"), stamped with the reply's
        /// server time in milliseconds.
        /// </summary>
        public void LoadDatas(object orgData, long updateTime)
        {
            UpdateDatas(orgData, updateTime);
        }

        /// <summary>
        /// The "data" of a reply to a request, stamped with the reply's server time in
        /// milliseconds.
        /// </summary>
        public void ReciveDatas(object orgData, long updateTime)
        {
            UpdateDatas(orgData, updateTime);
        }

        public void UpdateDatas(object orgData, long updateTime)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
                return;

            for (int i = 0; i < _tables.Count; i++)
            {
                Table table = _tables[i];
                if (data.ContainsKey(table.key) && data[table.key] != null)
                    table.update(data[table.key], updateTime);
            }

            Hashtable removed = data[DELETE_KEY] as Hashtable;
            if (removed == null)
                return;
            for (int i = 0; i < _tables.Count; i++)
            {
                Table table = _tables[i];
                if (table.remove != null && removed.ContainsKey(table.key) && removed[table.key] != null)
                    table.remove(removed[table.key], updateTime);
            }
        }

        public void Dispose()
        {
            _tables.Clear();
            _tableByKey.Clear();
            if (_inst == this)
                _inst = null;
        }
    }
}
