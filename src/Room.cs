using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One room of a dragon knight dungeon floor, at (RoomX, RoomY) on a 4 x 4 grid: the doors to its
/// neighbours (set by the RoomManager that lays out the floor), whether it is the floor's exit
/// and has been searched, and what it holds: buffs (ids), chests, monster groups (a group of
/// type "boss" is the floor's boss) and players to fight ("pvp"/"arena" rooms). The room's row
/// of the maze payload is {"type", "exit", "searched", "buff": [ids], "chest": [{"chest_id",
/// "item_id", "item_count"}], "monster": [{"type", "group_id"}], "player": [uids]}.
/// </summary>
public class Room
{
    public const string BOSS_TYPE = "boss";

    public int Floor;
    /// <summary>
    /// The floor's row in the dungeon config (DB_DungeonMain).
    /// </summary>
    public int FloorInternalId;
    public int RoomX;
    public int RoomY;
    public string RoomType = string.Empty;
    public bool IsExit;
    public bool IsSearched;

    public Room LeftRoom;
    public Room RightRoom;
    public Room ForwardRoom;
    public Room BackwardRoom;

    public List<int> AllBuff = new List<int>();
    public List<RoomChest> AllChest = new List<RoomChest>();
    public List<RoomMonsterGroup> AllMonster = new List<RoomMonsterGroup>();
    public List<long> AllPlayer = new List<long>();

    public Room(int floor, int floorInternalId, int roomX, int roomY)
    {
        Floor = floor;
        FloorInternalId = floorInternalId;
        RoomX = roomX;
        RoomY = roomY;
    }

    public bool ContainsBoss()
    {
        return AllMonster.Exists(group => group.Type == BOSS_TYPE);
    }

    public bool ContainsMonsters()
    {
        return AllMonster.Exists(group => group.Type != BOSS_TYPE);
    }

    public bool ContainsChest()
    {
        return AllChest.Count > 0;
    }

    public bool ContainsBuff()
    {
        return AllBuff.Count > 0;
    }

    public bool ContainsPlayer()
    {
        return AllPlayer.Count > 0;
    }

    public void ClearAllChest()
    {
        AllChest.Clear();
    }

    /// <summary>
    /// The room's fight is won: its monsters and players are gone.
    /// </summary>
    public void ClearAllMonster()
    {
        AllMonster.Clear();
        AllPlayer.Clear();
    }

    public void Decode(Hashtable data)
    {
        if (data == null)
            return;
        DB.DatabaseTools.UpdateData(data, "type", ref RoomType);
        DB.DatabaseTools.UpdateData(data, "exit", ref IsExit);
        DB.DatabaseTools.UpdateData(data, "searched", ref IsSearched);
        if (data.ContainsKey("buff"))
            DB.DatabaseTools.UpdateData(data, "buff", ref AllBuff);
        if (data.ContainsKey("player"))
            DB.DatabaseTools.UpdateData(data, "player", ref AllPlayer);
        ArrayList chests = data["chest"] as ArrayList;
        if (chests != null)
        {
            AllChest.Clear();
            foreach (object row in chests)
            {
                Hashtable chest = row as Hashtable;
                if (chest == null)
                    continue;
                RoomChest roomChest = new RoomChest();
                DB.DatabaseTools.UpdateData(chest, "chest_id", ref roomChest.chestId);
                DB.DatabaseTools.UpdateData(chest, "item_id", ref roomChest.itemId);
                DB.DatabaseTools.UpdateData(chest, "item_count", ref roomChest.itemCount);
                AllChest.Add(roomChest);
            }
        }
        ArrayList monsters = data["monster"] as ArrayList;
        if (monsters != null)
        {
            AllMonster.Clear();
            foreach (object row in monsters)
            {
                Hashtable monster = row as Hashtable;
                if (monster == null)
                    continue;
                RoomMonsterGroup group = new RoomMonsterGroup();
                DB.DatabaseTools.UpdateData(monster, "type", ref group.Type);
                DB.DatabaseTools.UpdateData(monster, "group_id", ref group.GroupId);
                AllMonster.Add(group);
            }
        }
    }
}
