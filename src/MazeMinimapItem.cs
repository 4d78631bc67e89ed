/*
 * Shows the current floor as a 4 by 4 grid of room cells, with a marker on the current room, and
 * animates that marker when the player moves. UpdateCurrentFloor builds the grid on first use and
 * fills it from the room manager, and UpdateRoom refreshes a single cell. MoveIntoRoom tweens the
 * marker, while FastMoveTo jumps it and spawns enter and exit effects. Both finish by passing the
 * current room to the single stored callback after 0.3 s.
 */
using System.Collections;
using UnityEngine;

public class MazeMinimapItem : MonoBehaviour
{
    /// <summary>
    /// Same value as the room view's transition time, so a minimap move started in the same frame
    /// finishes with the room animation.
    /// </summary>
    private const float ANIM_DURATION = 0.3f;

    [SerializeField]
    protected MinimapRoomItem _templateRoomItem;

    [SerializeField]
    protected UIGrid _roomItemContainer;

    [SerializeField]
    protected GameObject _tagCurrentPosition;

    [SerializeField]
    protected GameObject _enterEffectTemplate;

    [SerializeField]
    protected GameObject _exitEffectTemplate;

    /// <summary>
    /// Indexed [x, y] and null until UpdateCurrentFloor first runs. UpdateRoom, MoveIntoRoom and
    /// FastMoveTo index it, so the floor must be set up before they are called.
    /// </summary>
    protected MinimapRoomItem[,] _allRoomItem;
    protected Room _currentRoom;
    /// <summary>
    /// Only one callback is held; starting a new move replaces any pending one.
    /// </summary>
    protected System.Action<Room> _onMoveIntoRoomCallback;

    protected GameObject _enterEffect;
    protected GameObject _exitEffect;

    public void Awake()
    {
        _enterEffectTemplate.SetActive(false);
        _exitEffectTemplate.SetActive(false);
    }

    protected void DestoryFastMoveEffect()
    {
        if (_enterEffect)
        {
            Destroy(_enterEffect);
            _enterEffect = null;
        }
        if (_exitEffect)
        {
            Destroy(_exitEffect);
            _exitEffect = null;
        }
    }

    public void SetEnabled(bool enabled)
    {
        gameObject.SetActive(enabled);
        if (!enabled)
        {
            DestoryFastMoveEffect();
        }
    }

    /// <summary>
    /// Starts from _currentRoom, so a room must already have been set through UpdateRoom or
    /// MoveIntoRoom.
    /// </summary>
    public void FastMoveTo(Room to, System.Action<Room> callback)
    {
        StartCoroutine(PlayFastMoveToCoroutine(_currentRoom, to, callback));
    }

    /// <summary>
    /// If either cell is missing, no effects spawn and _currentRoom is unchanged, but the callback
    /// still fires after 0.3 s with the old room. The effects destroy themselves after 3 s, unless
    /// a later fast move or SetEnabled(false) removes them first.
    /// </summary>
    private IEnumerator PlayFastMoveToCoroutine(Room from, Room to, System.Action<Room> callback)
    {
        DestoryFastMoveEffect();        
        _onMoveIntoRoomCallback = callback;
        MinimapRoomItem roomFrom = _allRoomItem[from.RoomX, from.RoomY];
        MinimapRoomItem roomTo = _allRoomItem[to.RoomX, to.RoomY];
        if (roomFrom && roomTo)
        {
            _enterEffect = Instantiate(_enterEffectTemplate);
            _exitEffect = Instantiate(_exitEffectTemplate);
            // Each clone is placed under its template's parent, so it stays inside the minimap UI.
            _enterEffect.transform.SetParent(_enterEffectTemplate.transform.parent);
            _exitEffect.transform.SetParent(_exitEffectTemplate.transform.parent);
            _enterEffect.transform.localScale = Vector3.one;
            _enterEffect.transform.position = roomFrom.transform.position;
            _exitEffect.transform.localScale = Vector3.one;
            _exitEffect.transform.position = roomTo.transform.position;
            _enterEffect.SetActive(true);
            _exitEffect.SetActive(true);
            Destroy(_enterEffect, 3);
            Destroy(_exitEffect, 3);
            _tagCurrentPosition.transform.position = roomTo.transform.position;
            _currentRoom = to;
        }        
        yield return new WaitForSeconds(ANIM_DURATION);
        NotifyMoveIntoRoom(_currentRoom);
    }

    /// <summary>
    /// A null room leaves the marker in place and starts no tween.
    /// </summary>
    public void MoveIntoRoom(Room room, System.Action<Room> callback)
    {
        _onMoveIntoRoomCallback = callback;
        if (room == null)
        {
            return;
        }
        _currentRoom = room;
        MinimapRoomItem roomItem = _allRoomItem[_currentRoom.RoomX, _currentRoom.RoomY];
        Vector3 position = roomItem.transform.position;
        Hashtable args = new Hashtable();
        args.Add("position", position);
        args.Add("time", ANIM_DURATION);
        args.Add("easetype", "linear");
        // iTween calls OnMoveIntoRoomCompleted on this object by name, so renaming that method
        // silently breaks the completion callback.
        args.Add("oncompletetarget", gameObject);
        args.Add("oncomplete", "OnMoveIntoRoomCompleted");
        iTween.MoveTo(_tagCurrentPosition, args);
    }

    /// <summary>
    /// The marker snaps only for the first room or on a new floor. Within a floor, marker movement
    /// is left to MoveIntoRoom and FastMoveTo.
    /// </summary>
    public void UpdateRoom(Room room)
    {
        MinimapRoomItem roomItem = _allRoomItem[room.RoomX, room.RoomY];
        if (_currentRoom == null || _currentRoom.Floor != room.Floor)
        {
            _tagCurrentPosition.transform.position = roomItem.transform.position;
            _currentRoom = room;
        }
        roomItem.SetRoom(room);
    }

    protected void OnMoveIntoRoomCompleted()
    {
        NotifyMoveIntoRoom(_currentRoom);
    }

    protected void NotifyMoveIntoRoom(Room room)
    {
        if (_onMoveIntoRoomCallback != null)
        {
            _onMoveIntoRoomCallback(room);
        }
    }

    /// <summary>
    /// The grid is built once and reused for later floors; each of the 16 cells is refilled with
    /// the room at its position on the current floor.
    /// </summary>
    public void UpdateCurrentFloor()
    {
        _templateRoomItem.gameObject.SetActive(false);
        if (_allRoomItem == null)
        {
            CreateAllRoomItem();
        }
        int floor = DragonKnightSystem.Instance.RoomManager.CurrentFloor;
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                Room room = DragonKnightSystem.Instance.RoomManager.GetRoomByPosition(floor, x, y);
                _allRoomItem[x, y].SetRoom(room);
            }
        }
    }

    /// <summary>
    /// Rows are created from y = 3 down to 0, so in child order row 3 comes first, and Reposition
    /// lays the cells out immediately.
    /// </summary>
    protected void CreateAllRoomItem()
    {
        _allRoomItem = new MinimapRoomItem[4, 4];
        for (int y = 4 - 1; y >= 0; y--)
        {
            for (int x = 0; x < 4; x++)
            {
                _allRoomItem[x, y] = CreateRoomItem(x, y);
            }
        }
        _roomItemContainer.repositionNow = true;
        _roomItemContainer.Reposition();
    }

    protected MinimapRoomItem CreateRoomItem(int x, int y)
    {
        GameObject roomItem = Instantiate(_templateRoomItem.gameObject);
        roomItem.transform.SetParent(_roomItemContainer.transform);
        roomItem.transform.localScale = Vector3.one;
        roomItem.SetActive(true);
        // Cell (2, 3) is named "Room2_3".
        roomItem.name = string.Format("Room{0}_{1}", x, y);
        return roomItem.GetComponent<MinimapRoomItem>();
    }
}
