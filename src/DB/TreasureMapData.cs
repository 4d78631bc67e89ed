using System.Collections;

namespace DB
{
    /// <summary>
    /// An opened treasure map of the player: the map's id (kept in the map item's properties, in
    /// page order) and the tile of the kingdom where the treasure lies.
    /// </summary>
    public class TreasureMapData : BaseData
    {
        public struct Params
        {
            public const string KEY = "user_treasure_map";
            public const string MAP_ID = "map_id";
            public const string UID = "uid";
            public const string MAP_X = "map_x";
            public const string MAP_Y = "map_y";
        }

        public long MapId;
        public long Uid;
        public int MapX;
        public int MapY;

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.MAP_ID, ref MapId);
            changed |= DatabaseTools.UpdateData(data, Params.UID, ref Uid);
            changed |= DatabaseTools.UpdateData(data, Params.MAP_X, ref MapX);
            changed |= DatabaseTools.UpdateData(data, Params.MAP_Y, ref MapY);
            return changed;
        }
    }
}
