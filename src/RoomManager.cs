using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// Keeps the rooms of the dragon knight's dungeon floor (or of an arena duel) and walks the
/// knight through them: which room it is in, which rooms it has searched, what the room holds and
/// who handles it, and which ways it may go next. Searched rooms are sent to the server
/// (DragonKnight:dungeonGo) before anything that needs the server to know where the knight is;
/// the stairs lead to the next floor (DragonKnight:toDungeonNextLevel). The HUD listens to its
/// events to show the floor, the minimap, the timer and the move buttons. The floor's maze is the
/// run's {"x", "y" (where the knight stands), "rooms": [Room rows with their "x" and "y"]}.
/// </summary>
public class RoomManager
{
    public const int FLOOR_SIZE = 4;
    public const string ROOM_TYPE_ARENA = "arena";

    public event Action<bool> OnMoveToNextFloorEnabled;
    public event Action<bool, bool, bool, bool> OnMoveToOtherRoomEnabled;
    public event Action<Room> OnRoomSearched;
    public event Action<Room, Room> OnBacktoPreviousRoom;
    public event Action<bool> OnMinimapEnabled;
    public event Action<bool> OnFloorEnabled;
    public event Action<bool> OnTimeEnabled;
    public event Action<Room> OnRoomEventComplete;

    private readonly Room[,] _rooms = new Room[FLOOR_SIZE, FLOOR_SIZE];
    private readonly Dictionary<RoomEventType, IRoomEventProcessor> _processors = new Dictionary<RoomEventType, IRoomEventProcessor>();

    /// <summary>
    /// Rooms searched since the path was last sent to the server, in search order.
    /// </summary>
    private readonly List<Room> _searchPath = new List<Room>();

    private Room _previousRoom;
    private RoomEventType _processingEventType = RoomEventType.EmptyEvent;

    public DragonKnightDungeonData CurrentDragonKnightDungeonData { get; private set; }
    public int CurrentFloor { get; private set; }
    public Room CurrentRoom { get; private set; }

    public void Init()
    {
        Array.Clear(_rooms, 0, _rooms.Length);
        _processors.Clear();
        _searchPath.Clear();
        _previousRoom = null;
        _processingEventType = RoomEventType.EmptyEvent;
        CurrentDragonKnightDungeonData = null;
        CurrentFloor = 0;
        CurrentRoom = null;
    }

    /// <summary>
    /// Builds the rooms of the run's floor (or the one room of an arena duel) and puts the knight
    /// where the run says it stands.
    /// </summary>
    public void SetMazeData(DragonKnightDungeonData data)
    {
        Array.Clear(_rooms, 0, _rooms.Length);
        _searchPath.Clear();
        _previousRoom = null;
        _processingEventType = RoomEventType.EmptyEvent;
        CurrentDragonKnightDungeonData = data;
        CurrentRoom = null;
        if (data == null)
            return;
        CurrentFloor = data.CurrentLevel;
        if (data.IsArena)
        {
            Room arena = new Room(CurrentFloor, data.LevelId, 0, 0);
            arena.RoomType = ROOM_TYPE_ARENA;
            arena.AllPlayer.Add(data.ArenaOpponentUid);
            _rooms[0, 0] = arena;
            CurrentRoom = arena;
            return;
        }
        Hashtable maze = data.Maze;
        ArrayList rows = maze != null ? maze["rooms"] as ArrayList : null;
        for (int i = 0; rows != null && i < rows.Count; i++)
        {
            Hashtable row = rows[i] as Hashtable;
            int x = -1, y = -1;
            if (row == null || !DatabaseTools.UpdateData(row, "x", ref x) || !DatabaseTools.UpdateData(row, "y", ref y) || !IsOnFloor(x, y))
                continue;
            Room room = new Room(CurrentFloor, data.LevelId, x, y);
            room.Decode(row);
            _rooms[x, y] = room;
        }
        for (int x = 0; x < FLOOR_SIZE; x++)
        {
            for (int y = 0; y < FLOOR_SIZE; y++)
            {
                Room room = _rooms[x, y];
                if (room == null)
                    continue;
                room.LeftRoom = GetRoom(x - 1, y);
                room.RightRoom = GetRoom(x + 1, y);
                room.ForwardRoom = GetRoom(x, y + 1);
                room.BackwardRoom = GetRoom(x, y - 1);
            }
        }
        int currentX = 0, currentY = 0;
        if (maze != null)
        {
            DatabaseTools.UpdateData(maze, "x", ref currentX);
            DatabaseTools.UpdateData(maze, "y", ref currentY);
        }
        CurrentRoom = GetRoom(currentX, currentY);
    }

    /// <summary>
    /// Shows the HUD for the run (no minimap, floor or timer in an arena duel) and searches the
    /// room the knight stands in.
    /// </summary>
    public void StartSearch()
    {
        bool inDungeon = CurrentDragonKnightDungeonData != null && !CurrentDragonKnightDungeonData.IsArena;
        Publish(OnMinimapEnabled, inDungeon);
        Publish(OnFloorEnabled, inDungeon);
        Publish(OnTimeEnabled, inDungeon);
        if (CurrentRoom != null)
            SearchRoom(CurrentRoom, true);
    }

    public void SetRoomEventProcessor(RoomEventType type, IRoomEventProcessor processor)
    {
        if (processor == null)
            _processors.Remove(type);
        else
            _processors[type] = processor;
    }

    /// <summary>
    /// The event the knight is dealing with; EmptyEvent when none.
    /// </summary>
    public RoomEventType GetCurrentProcessingEventType()
    {
        return _processingEventType;
    }

    public Room GetRoomByPosition(int floor, int x, int y)
    {
        return floor == CurrentFloor ? GetRoom(x, y) : null;
    }

    /// <summary>
    /// The room that many floors, columns and rows from the current one; null when there is none.
    /// </summary>
    public Room GetNextRoom(int floorStep, int xStep, int yStep)
    {
        if (CurrentRoom == null)
            return null;
        return GetRoomByPosition(CurrentFloor + floorStep, CurrentRoom.RoomX + xStep, CurrentRoom.RoomY + yStep);
    }

    public void MoveToNextRoom(int xStep, int yStep)
    {
        Room room = GetNextRoom(0, xStep, yStep);
        if (room != null)
            SearchRoom(room, true);
    }

    public void SearchRoom(int floor, int x, int y, bool processEvent)
    {
        Room room = GetRoomByPosition(floor, x, y);
        if (room != null)
            SearchRoom(room, processEvent);
    }

    /// <summary>
    /// Enters a room and searches it; then its event is handled (processEvent) or the ways on are
    /// opened.
    /// </summary>
    public void SearchRoom(Room room, bool processEvent)
    {
        if (room == null)
            return;
        if (CurrentRoom != null && CurrentRoom != room)
            _previousRoom = CurrentRoom;
        CurrentRoom = room;
        if (!room.IsSearched)
        {
            room.IsSearched = true;
            _searchPath.Add(room);
        }
        Publish(OnRoomSearched, room);
        if (processEvent)
            ProcessCurrentRoomEvent();
        else
            EnableMoves();
    }

    /// <summary>
    /// The room's event is over: the knight goes back to the room it came from (a lost fight),
    /// or the room's next event is handled, or the ways on are opened.
    /// </summary>
    public void CurrentRoomEventCompelted(bool backToPreviousRoom = false)
    {
        _processingEventType = RoomEventType.EmptyEvent;
        Room room = CurrentRoom;
        Publish(OnRoomEventComplete, room);
        if (backToPreviousRoom && _previousRoom != null && _previousRoom != room)
        {
            Room previous = _previousRoom;
            CurrentRoom = previous;
            _previousRoom = null;
            if (OnBacktoPreviousRoom != null)
                OnBacktoPreviousRoom(room, previous);
            return;
        }
        if (room != null && GetEventType(room) != RoomEventType.EmptyEvent && _processors.ContainsKey(GetEventType(room)))
        {
            ProcessCurrentRoomEvent();
            return;
        }
        EnableMoves();
    }

    /// <summary>
    /// Sends the rooms searched since the last time and where the knight stands (or is going) to
    /// the server, then runs the callback; with nothing to send it runs at once.
    /// </summary>
    public void SyncSearchPathToServer(Action callback, Room targetRoom = null)
    {
        if (_searchPath.Count == 0 && targetRoom == null)
        {
            if (callback != null)
                callback();
            return;
        }
        ArrayList path = new ArrayList();
        for (int i = 0; i < _searchPath.Count; i++)
            path.Add(new ArrayList { _searchPath[i].RoomX, _searchPath[i].RoomY });
        Room standing = targetRoom ?? CurrentRoom;
        Hashtable postData = new Hashtable();
        postData["uid"] = PlayerData.inst.uid;
        postData["level"] = CurrentFloor;
        postData["path"] = path;
        if (standing != null)
        {
            postData["x"] = standing.RoomX;
            postData["y"] = standing.RoomY;
        }
        int sent = _searchPath.Count;
        MessageHub.inst.GetPortByAction(PortType.DRAGON_KNIGHT_GO).SendRequest(postData, (bool ret, object data) =>
        {
            if (!ret)
                return;
            _searchPath.RemoveRange(0, Math.Min(sent, _searchPath.Count));
            if (callback != null)
                callback();
        }, true);
    }

    /// <summary>
    /// Takes the stairs: once the path is sent, asks for the next floor and searches its first
    /// room. The ways stay closed until then.
    /// </summary>
    public void RequestMoveToNextFloor()
    {
        Publish(OnMoveToNextFloorEnabled, false);
        SyncSearchPathToServer(() =>
        {
            Hashtable postData = new Hashtable();
            postData["uid"] = PlayerData.inst.uid;
            postData["level"] = CurrentFloor + 1;
            MessageHub.inst.GetPortByAction(PortType.DRAGON_KNIGHT_TO_NEXT_LEVEL).SendRequest(postData, (bool ret, object data) =>
            {
                if (!ret)
                {
                    EnableMoves();
                    return;
                }
                SetMazeData(DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData());
                StartSearch();
            }, true);
        });
    }

    private void ProcessCurrentRoomEvent()
    {
        Room room = CurrentRoom;
        RoomEventType type = GetEventType(room);
        _processingEventType = type;
        Publish(OnMoveToNextFloorEnabled, false);
        if (OnMoveToOtherRoomEnabled != null)
            OnMoveToOtherRoomEnabled(false, false, false, false);
        switch (type)
        {
            case RoomEventType.BattleEvent:
                StartBattle(room);
                return;
            case RoomEventType.PVPEvent:
            case RoomEventType.ArenaEvent:
                StartDuel(room);
                return;
        }
        IRoomEventProcessor processor;
        if (!_processors.TryGetValue(type, out processor))
        {
            CurrentRoomEventCompelted();
            return;
        }
        processor.ProcessRoomEvent(room);
        // An event the knight may pass by (a chest, a buff) leaves the ways open while it shows.
        if (type != RoomEventType.EmptyEvent && _processingEventType == type && CurrentRoom == room && processor.IsSkipAble())
            EnableMoves();
    }

    /// <summary>
    /// Fights the room's boss, else its first monster group; the splash sets the battle up and
    /// BattleManager ends the event.
    /// </summary>
    private void StartBattle(Room room)
    {
        bool isBoss = room.ContainsBoss();
        RoomMonsterGroup group = isBoss ? room.AllMonster.Find(x => x.Type == Room.BOSS_TYPE) : room.AllMonster[0];
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightBattleSplashPopup", new DragonKnightBattleSplashPopup.Parameter
        {
            isBoss = isBoss,
            groupId = group.GroupId
        });
    }

    /// <summary>
    /// Duels the first knight of the room: the player's skill bar against the opponent's (an arena
    /// duel brings the opponent's bar).
    /// </summary>
    private void StartDuel(Room room)
    {
        long uid = room.AllPlayer[0];
        List<int> ownSkills = new List<int>();
        DragonKnightDungeonData data = CurrentDragonKnightDungeonData;
        if (data != null)
        {
            List<int> slots = new List<int>(data.AssignedSkill.talentSkills.Keys);
            slots.Sort();
            for (int i = 0; i < slots.Count; i++)
                ownSkills.Add(data.AssignedSkill.GetTalentSkill(slots[i]));
        }
        List<int> opponentSkills = data != null && data.IsArena ? new List<int>(data.ArenaOpponentSkills) : new List<int>();
        BattleManager.Instance.SetupPVP(new List<long> { PlayerData.inst.uid, uid }, new List<List<int>> { ownSkills, opponentSkills });
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightPVPSplashPopup", new DragonKnightPVPSplashPopup.Parameter
        {
            target = DBManager.inst.DB_User.Get(uid),
            targetDK = DBManager.inst.DB_DragonKnight.Get(uid),
            targetArena = DBManager.inst.DB_DKArenaDB.GetDataById(uid)
        });
    }

    private void EnableMoves()
    {
        Room room = CurrentRoom;
        bool inDungeon = room != null && CurrentDragonKnightDungeonData != null && !CurrentDragonKnightDungeonData.IsArena;
        if (OnMoveToOtherRoomEnabled != null)
        {
            OnMoveToOtherRoomEnabled(inDungeon && room.LeftRoom != null, inDungeon && room.RightRoom != null,
                inDungeon && room.ForwardRoom != null, inDungeon && room.BackwardRoom != null);
        }
        Publish(OnMoveToNextFloorEnabled, inDungeon && room.IsExit);
    }

    /// <summary>
    /// The event a room holds now: a duel before a fight before a chest before a buff.
    /// </summary>
    private static RoomEventType GetEventType(Room room)
    {
        if (room.ContainsPlayer())
            return room.RoomType == ROOM_TYPE_ARENA ? RoomEventType.ArenaEvent : RoomEventType.PVPEvent;
        if (room.ContainsBoss() || room.ContainsMonsters())
            return RoomEventType.BattleEvent;
        if (room.ContainsChest())
            return RoomEventType.OpenChestEvent;
        if (room.ContainsBuff())
            return RoomEventType.BuffEvent;
        return RoomEventType.EmptyEvent;
    }

    private static bool IsOnFloor(int x, int y)
    {
        return x >= 0 && x < FLOOR_SIZE && y >= 0 && y < FLOOR_SIZE;
    }

    private Room GetRoom(int x, int y)
    {
        return IsOnFloor(x, y) ? _rooms[x, y] : null;
    }

    private static void Publish<T>(Action<T> handler, T value)
    {
        if (handler != null)
            handler(value);
    }
}
