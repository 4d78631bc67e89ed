using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A room of a dragon knight dungeon floor, on the floor's 4x4 grid (RoomX, RoomY), linked to
/// the rooms beside it. Its rows in the floor's maze ({"x", "y", "type", "exit", "searched",
/// "monsters": [{"type", "group_id"}], "chests": [{"chest_id", "item_id", "item_count"}],
/// "buffs": [buff ids], "players": [uids]}) say what waits in it: monster groups (a "boss"
/// among them), chests, buffs, other knights (type "pvp"; "arena" for an arena duel), and
/// whether its stairs lead to the next floor.
/// </summary>
public class Room
{
    public const string TYPE_NORMAL = "normal";
    public const string TYPE_PVP = "pvp";
    public const string TYPE_ARENA = "arena";
    public const string MONSTER_BOSS = "boss";

    public int Floor { get; private set; }

    /// <summary>
    /// Internal id of the floor's dungeon config (DungeonMainStaticInfo).
    /// </summary>
    public int FloorInternalId { get; private set; }

    public int RoomX { get; private set; }
    public int RoomY { get; private set; }

    public string RoomType = TYPE_NORMAL;
    public bool IsExit;
    public bool IsSearched;

    public List<RoomMonsterGroup> AllMonster = new List<RoomMonsterGroup>();
    public List<RoomChest> AllChest = new List<RoomChest>();
    public List<int> AllBuff = new List<int>();
    public List<long> AllPlayer = new List<long>();

    public Room LeftRoom;
    public Room RightRoom;
    public Room ForwardRoom;
    public Room BackwardRoom;

    public Room(int floor, int floorInternalId, int x, int y)
    {
        Floor = floor;
        FloorInternalId = floorInternalId;
        RoomX = x;
        RoomY = y;
    }

    public bool ContainsBoss()
    {
        return AllMonster.Exists(x => x.Type == MONSTER_BOSS);
    }

    public bool ContainsMonsters()
    {
        return AllMonster.Count > 0;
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
    /// The room's enemies are beaten: its monsters and the knights waiting in it.
    /// </summary>
    public void ClearAllMonster()
    {
        AllMonster.Clear();
        AllPlayer.Clear();
    }

    /// <summary>
    /// The event the room holds now: a duel before a fight before a chest before a buff.
    /// </summary>
    public RoomEventType GetEventType()
    {
        if (ContainsPlayer())
            return RoomType == TYPE_ARENA ? RoomEventType.ArenaEvent : RoomEventType.PVPEvent;
        if (ContainsMonsters())
            return RoomEventType.BattleEvent;
        if (ContainsChest())
            return RoomEventType.OpenChestEvent;
        if (ContainsBuff())
            return RoomEventType.BuffEvent;
        return RoomEventType.EmptyEvent;
    }

    /// <summary>
    /// Reads what waits in the room from its row of the maze.
    /// </summary>
    public void Decode(Hashtable data)
    {
        if (data == null)
            return;
        DB.DatabaseTools.UpdateData(data, "type", ref RoomType);
        DB.DatabaseTools.UpdateData(data, "exit", ref IsExit);
        DB.DatabaseTools.UpdateData(data, "searched", ref IsSearched);
        AllMonster.Clear();
        ArrayList rows = data["monsters"] as ArrayList;
        for (int i = 0; rows != null && i < rows.Count; i++)
        {
            Hashtable row = rows[i] as Hashtable;
            if (row == null)
                continue;
            RoomMonsterGroup group = new RoomMonsterGroup();
            DB.DatabaseTools.UpdateData(row, "type", ref group.Type);
            DB.DatabaseTools.UpdateData(row, "group_id", ref group.GroupId);
            AllMonster.Add(group);
        }
        AllChest.Clear();
        rows = data["chests"] as ArrayList;
        for (int i = 0; rows != null && i < rows.Count; i++)
        {
            Hashtable row = rows[i] as Hashtable;
            if (row == null)
                continue;
            RoomChest chest = new RoomChest();
            DB.DatabaseTools.UpdateData(row, "chest_id", ref chest.chestId);
            DB.DatabaseTools.UpdateData(row, "item_id", ref chest.itemId);
            DB.DatabaseTools.UpdateData(row, "item_count", ref chest.itemCount);
            AllChest.Add(chest);
        }
        AllBuff.Clear();
        DB.DatabaseTools.UpdateData(data, "buffs", ref AllBuff);
        AllPlayer.Clear();
        DB.DatabaseTools.UpdateData(data, "players", ref AllPlayer);
        if (AllBuff == null)
            AllBuff = new List<int>();
        if (AllPlayer == null)
            AllPlayer = new List<long>();
    }
}
