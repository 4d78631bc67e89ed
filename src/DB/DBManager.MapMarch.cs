/*
 * Builds the map and march tables and hands each one's key, together with its update handler and
 * usually its remove handler, to RegisterTable. The hall-of-king and user-benefit tables get no
 * remove handler, and only the march table gets an Init call before it is registered. UpdateTiles
 * is separate from the tables: it writes kingdom map rows straight onto the tiles of whichever map
 * is active.
 */
using System.Collections;

namespace DB
{
    /// <summary>
    /// The tables of the kingdom map and its marches: marches, thrones and towers, bosses, fortress
    /// zones, dig sites, the king's hall, watchtower entries, alliance magics, bookmarks and the players'
    /// counters of the kingdom buffs with a daily limit.
    /// </summary>
    public partial class DBManager
    {
        public MarchDB DB_March { get; private set; }
        public WonderDB DB_Wonder { get; private set; }
        public WonderTowerDB DB_WonderTower { get; private set; }
        public KingdomBossDB DB_KingdomBossDB { get; private set; }
        public WorldBossDB DB_WorldBossDB { get; private set; }
        public ZoneBorderDB DB_ZoneBorder { get; private set; }
        public DigSiteDB DB_DigSite { get; private set; }
        public HallOfKingDB DB_HallOfKing { get; private set; }
        public WatchTowerDB DB_WatchTower { get; private set; }
        public AllianceMagicDB DB_AllianceMagic { get; private set; }
        public BookmarkDB DB_Bookmark { get; private set; }
        public UserBenefitParamDB DB_UserBenefitParam { get; private set; }

        partial void InitMapMarchTables()
        {
            DB_March = new MarchDB();
            // The march table is the only one initialised here, and this happens before its
            // handlers are registered.
            DB_March.Init();
            RegisterTable(MarchData.Params.KEY, DB_March.UpdateDatas, DB_March.RemoveDatas);
            DB_Wonder = new WonderDB();
            RegisterTable(WonderDB.KEY, DB_Wonder.UpdateDatas, DB_Wonder.RemoveDatas);
            DB_WonderTower = new WonderTowerDB();
            RegisterTable(WonderTowerDB.KEY, DB_WonderTower.UpdateDatas, DB_WonderTower.RemoveDatas);
            DB_KingdomBossDB = new KingdomBossDB();
            RegisterTable(KingdomBossDB.KEY, DB_KingdomBossDB.UpdateDatas, DB_KingdomBossDB.RemoveDatas);
            DB_WorldBossDB = new WorldBossDB();
            RegisterTable(WorldBossDB.KEY, DB_WorldBossDB.UpdateDatas, DB_WorldBossDB.RemoveDatas);
            DB_ZoneBorder = new ZoneBorderDB();
            RegisterTable(ZoneBorderDB.KEY, DB_ZoneBorder.UpdateDatas, DB_ZoneBorder.RemoveDatas);
            DB_DigSite = new DigSiteDB();
            RegisterTable(DigSiteDB.KEY, DB_DigSite.UpdateDatas, DB_DigSite.RemoveDatas);
            DB_HallOfKing = new HallOfKingDB();
            // Only an update handler is registered, because HallOfKingDB defines no RemoveDatas.
            RegisterTable(HallOfKingDB.KEY, DB_HallOfKing.UpdateDatas);
            DB_WatchTower = new WatchTowerDB();
            RegisterTable(WatchTowerDB.KEY, DB_WatchTower.UpdateDatas, DB_WatchTower.RemoveDatas);
            DB_AllianceMagic = new AllianceMagicDB();
            RegisterTable(AllianceMagicDB.KEY, DB_AllianceMagic.UpdateDatas, DB_AllianceMagic.RemoveDatas);
            DB_Bookmark = new BookmarkDB();
            RegisterTable(BookmarkDB.KEY, DB_Bookmark.UpdateDatas, DB_Bookmark.RemoveDatas);
            DB_UserBenefitParam = new UserBenefitParamDB();
            // Only an update handler is passed here as well.
            RegisterTable(UserBenefitParamDB.KEY, DB_UserBenefitParam.UpdateDatas);
        }

        /// <summary>
        /// Rows of "kingdom_map" ({"world_id", "map_x", "map_y", "owner_id", "city_id", "resource_type", ...}):
        /// each goes to its tile on the map shown, when that tile's block is loaded.
        /// </summary>
        void UpdateTiles(object orgDatas, long updateTime)
        {
            ArrayList list = orgDatas as ArrayList;
            // Anything other than a list is ignored, and so is the whole batch while PVPSystem
            // reports itself unavailable.
            if (list == null || !PVPSystem.Instance.IsAvailable)
                return;
            // Pit mode writes to the pit map, and every other game mode writes to the PVP map.
            DynamicMapData mapData = GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode ? PitMapData.MapData : PVPMapData.MapData;
            for (int i = 0; i < list.Count; i++)
            {
                Hashtable row = list[i] as Hashtable;
                Coordinate location = new Coordinate();
                // A row is skipped if it is not a Hashtable or if its world id and x/y coordinates
                // fail to decode into a Coordinate.
                if (row == null || !location.Decode(row[CityData.Params.WORLD_ID], row[CityData.Params.MAP_X], row[CityData.Params.MAP_Y]))
                    continue;
                // GetTileAt gives null for tiles whose block is not loaded, and those rows are
                // dropped.
                TileData tile = mapData.GetTileAt(location);
                if (tile != null)
                    tile.UpdateServerData(row);
            }
        }
    }
}
