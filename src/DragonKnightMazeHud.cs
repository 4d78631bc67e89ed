/*
 * Runs the maze screen of the dungeon. It links room-manager events to the direction buttons, the
 * minimap and the room view, and turns each direction tap into a spirit check, a room transition
 * and a minimap move. Show subscribes the handlers and registers the buff and chest items as
 * room-event processors, and Hide undoes each of those, so the two are meant to be called in
 * pairs. A move sets _Moving, hides every move button and starts the room animation. The minimap's
 * completion callback then tells the room manager to move and clears _Moving. Once a second the
 * label shows the time left on the dungeon's force-quit job.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class DragonKnightMazeHud : MonoBehaviour
{
    [SerializeField]
    protected UIButton _ButtonLeft;

    [SerializeField]
    protected UIButton _ButtonRight;

    [SerializeField]
    protected UIButton _ButtonForward;

    [SerializeField]
    protected UIButton _ButtonBackward;

    [SerializeField]
    protected UIButton _ButtonDown;

    [SerializeField]
    protected MazeMinimapItem _MipmapItem;

    [SerializeField]
    protected MazeRoomAnimation _RoomAnimation;

    [SerializeField]
    protected MazeRoomBuffItem _RoomBuffItem;

    [SerializeField]
    protected MazeRoomChestItem _RoomChestItem;

    [SerializeField]
    protected BuffTipItem _BuffTipItem;

    [SerializeField]
    protected UILabel _labelFloor;

    [SerializeField]
    protected UILabel _labelLeftTime;

    [SerializeField]
    protected GameObject _rootFloor;

    [SerializeField]
    protected GameObject _rootTime;

    public Camera RoomCamera;

    /// <summary>
    /// Compared with each searched room to decide whether the floor label and the minimap grid need
    /// rebuilding. While it is null, every search counts as arriving on a new floor.
    /// </summary>
    private Room _previousRoom;
    /// <summary>
    /// Set when a move starts and cleared in the minimap completion callback. Every move entry
    /// point returns early while it is set, so taps during the transition are ignored.
    /// </summary>
    protected bool _Moving;

    /// <summary>
    /// Forwards to the room view, which returns null until a target room item exists. Unlike the
    /// shake methods, this getter does not check _RoomAnimation first.
    /// </summary>
    public Transform RoomGroundTransform
    {
        get
        {
            return _RoomAnimation.GetRoomGroundTransform();
        }
    }

    public void ShakeRoom()
    {
        if (_RoomAnimation)
        {
            _RoomAnimation.ShakeRoom();
        }
    }

    public void SamllShakeRoom()
    {
        if (_RoomAnimation)
        {
            _RoomAnimation.SmallShakeRoom();
        }
    }

    /// <summary>
    /// The tick only subscribes if the oscillator exists at enable time. Otherwise the time label
    /// keeps the empty text set by Show.
    /// </summary>
    private void OnEnable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent += OnSecondTick;
        }
    }

    private void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondTick;
        }
    }

    /// <summary>
    /// The delta is ignored and the label is recomputed from the job each tick. A negative
    /// remaining time is clamped so it shows as 0 rather than a negative duration. If the dungeon
    /// data or the job is missing, the label keeps its previous text.
    /// </summary>
    protected void OnSecondTick(int delta)
    {
        DragonKnightDungeonData dragonKnightDungeonData = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0);
        if (dragonKnightDungeonData != null)
        {
            JobHandle job = JobManager.Instance.GetJob(dragonKnightDungeonData.ForceQuitJobId);
            if (job != null)
            {
                _labelLeftTime.text = Utils.FormatTime1(Mathf.Max(0, job.LeftTime()));
            }
        }
    }

    /// <summary>
    /// The buff and chest items start hidden and are shown by the room manager when it routes an
    /// event to them. UpdateUI at the end hides all move buttons, and the manager's enable events
    /// turn on only the allowed ones.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        _labelLeftTime.text = string.Empty;
        _MipmapItem.SetEnabled(true);
        _RoomBuffItem.SetEnabled(false);
        _RoomChestItem.SetEnabled(false);
        DragonKnightSystem.Instance.RoomManager.OnMoveToNextFloorEnabled += OnMoveToNextFloorEnabled;
        DragonKnightSystem.Instance.RoomManager.OnMoveToOtherRoomEnabled += OnMoveToOtherRoomEnabled;
        DragonKnightSystem.Instance.RoomManager.OnRoomSearched += OnRoomSearched;
        DragonKnightSystem.Instance.RoomManager.OnBacktoPreviousRoom += OnBacktoPreviousRoom;
        DragonKnightSystem.Instance.RoomManager.OnMinimapEnabled += OnMinimapEnabled;
        DragonKnightSystem.Instance.RoomManager.OnFloorEnabled += OnFloorEnabled;
        DragonKnightSystem.Instance.RoomManager.OnTimeEnabled += OnTimeEnabled;
        DragonKnightSystem.Instance.RoomManager.OnRoomEventComplete += OnRoomEventComplete;
        // A fresh empty processor is created on each Show. The buff and chest items themselves act
        // as the processors for their event types.
        DragonKnightSystem.Instance.RoomManager.SetRoomEventProcessor(RoomEventType.EmptyEvent, new RoomProcessorEmpty());
        DragonKnightSystem.Instance.RoomManager.SetRoomEventProcessor(RoomEventType.BuffEvent, _RoomBuffItem);
        DragonKnightSystem.Instance.RoomManager.SetRoomEventProcessor(RoomEventType.OpenChestEvent, _RoomChestItem);
        UpdateUI();
    }

    /// <summary>
    /// Mirrors Show. Each handler is unsubscribed and each processor slot is reset to null, so the
    /// room manager stops calling into this HUD's items after it is hidden.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        DragonKnightSystem.Instance.RoomManager.OnMoveToNextFloorEnabled -= OnMoveToNextFloorEnabled;
        DragonKnightSystem.Instance.RoomManager.OnMoveToOtherRoomEnabled -= OnMoveToOtherRoomEnabled;
        DragonKnightSystem.Instance.RoomManager.OnRoomSearched -= OnRoomSearched;
        DragonKnightSystem.Instance.RoomManager.OnBacktoPreviousRoom -= OnBacktoPreviousRoom;
        DragonKnightSystem.Instance.RoomManager.OnMinimapEnabled -= OnMinimapEnabled;
        DragonKnightSystem.Instance.RoomManager.OnFloorEnabled -= OnFloorEnabled;
        DragonKnightSystem.Instance.RoomManager.OnTimeEnabled -= OnTimeEnabled;
        DragonKnightSystem.Instance.RoomManager.OnRoomEventComplete -= OnRoomEventComplete;
        DragonKnightSystem.Instance.RoomManager.SetRoomEventProcessor(RoomEventType.EmptyEvent, null);
        DragonKnightSystem.Instance.RoomManager.SetRoomEventProcessor(RoomEventType.BuffEvent, null);
        DragonKnightSystem.Instance.RoomManager.SetRoomEventProcessor(RoomEventType.OpenChestEvent, null);
    }

    protected void UpdateUI()
    {
        SetAllMoveOperationEnabled(false);
    }

    /// <summary>
    /// Reuses the event handlers, so forced enabling or disabling goes through the same
    /// button-visibility code that the room manager drives.
    /// </summary>
    protected void SetAllMoveOperationEnabled(bool enabled)
    {
        OnMoveToNextFloorEnabled(enabled);
        OnMoveToOtherRoomEnabled(enabled, enabled, enabled, enabled);
    }

    protected void OnMinimapEnabled(bool enabled)
    {
        _MipmapItem.SetEnabled(enabled);
    }

    protected void OnFloorEnabled(bool enabled)
    {
        _rootFloor.SetActive(enabled);
    }

    protected void OnTimeEnabled(bool enabled)
    {
        _rootTime.SetActive(enabled);
    }

    protected void OnMoveToNextFloorEnabled(bool enabled)
    {
        _ButtonDown.gameObject.SetActive(enabled);
    }

    protected void OnMoveToOtherRoomEnabled(bool left, bool right, bool forward, bool backward)
    {
        _ButtonLeft.gameObject.SetActive(left);
        _ButtonRight.gameObject.SetActive(right);
        _ButtonForward.gameObject.SetActive(forward);
        _ButtonBackward.gameObject.SetActive(backward);
    }

    /// <summary>
    /// Only the chest item is hidden when an event finishes; the buff item keeps its state.
    /// </summary>
    protected void OnRoomEventComplete(Room room)
    {
        _RoomChestItem.SetEnabled(false);
    }

    /// <summary>
    /// When the floor changes, the floor label is localised with the floor number as parameter "0",
    /// and the minimap grid is refilled for the whole floor. The searched room is then drawn on the
    /// minimap and set as the room view's current room. The source room view is hidden because the
    /// transition into this room has ended.
    /// </summary>
    protected void OnRoomSearched(Room room)
    {
        bool firstArrangeFloor = false;
        if (_previousRoom == null || _previousRoom.Floor != room.Floor)
        {
            firstArrangeFloor = true;
        }
        DragonKnightDungeonData dragonKnightDungeonData = DragonKnightSystem.Instance.RoomManager.CurrentDragonKnightDungeonData;
        DungeonMainStaticInfo config = ConfigManager.inst.DB_DungeonMain.Get(dragonKnightDungeonData.LevelId);
        if (firstArrangeFloor)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("0", room.Floor.ToString());
            _labelFloor.text = ScriptLocalization.GetWithPara("dragon_knight_dungeon_floor_num", para, true);
            _MipmapItem.UpdateCurrentFloor();
        }
        _MipmapItem.UpdateRoom(room);
        _RoomAnimation.SetCurrentRoomData(room);
        _RoomAnimation.SetSourceRoomEnabled(false);
    }

    /// <summary>
    /// Runs every frame because the target room item can be recreated or moved while an animation
    /// plays, and the side buttons must follow its doors.
    /// </summary>
    private void Update()
    {
        AjustButtonPosition();
    }

    /// <summary>
    /// Only the left and right buttons follow the door positions; the forward, backward and down
    /// buttons keep their layout positions.
    /// </summary>
    protected void AjustButtonPosition()
    {
        var targetRoomItem = _RoomAnimation.GetTargetRoomItem();
        if (targetRoomItem)
        {
            _ButtonLeft.transform.position = targetRoomItem.LeftDoorPosition;
            _ButtonRight.transform.position = targetRoomItem.RightDoorPosition;
        }
    }

    protected void OnBacktoPreviousRoom(Room fromRoom, Room toRoom)
    {
        StartCoroutine(BackToPreviousRoomCoroutine(fromRoom, toRoom));
    }

    /// <summary>
    /// Waits one frame before starting. The minimap marker then tweens to toRoom, and on arrival
    /// that room is searched again through its floor and coordinates. The room view scrolls at the
    /// same time. Unlike the button moves, this path does not set _Moving.
    /// </summary>
    protected IEnumerator BackToPreviousRoomCoroutine(Room fromRoom, Room toRoom)
    {
        yield return null;
        _MipmapItem.MoveIntoRoom(toRoom, delegate(Room a)
        {
            DragonKnightSystem.Instance.RoomManager.SearchRoom(toRoom.Floor, toRoom.RoomX, toRoom.RoomY, true);
        });
        _RoomAnimation.PlayAnimation(fromRoom, toRoom, null, MazeRoomAnimation.AnimationMode.Scroll);
    }

    /// <summary>
    /// Returns true when the room is null or already searched, so those moves cost nothing.
    /// Entering an unsearched room deducts the configured "dungeon_stamina_cost" through
    /// CostSpirit. If that config entry is missing or the cost cannot be paid, a 4-second toast and
    /// the battle HUD's no-spirit effect are shown, and the move is refused.
    /// </summary>
    protected bool CheckAndDeleteSpirit(Room room)
    {
        bool roomSearched = (room != null && !room.IsSearched);
        if (!roomSearched)
        {
            return true;
        }
        GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("dungeon_stamina_cost");
        if (config != null)
        {
            int spirit = config.ValueInt;
            if (DBManager.inst.DB_DragonKnight.CostSpirit(PlayerData.inst.uid, spirit))
            {
                return true;
            }
        }
        UIManager.inst.toast.Show(ScriptLocalization.Get("toast_dragon_knight_stamina_not_enough", true), null,
            4.0f, true);
        DragonKnightSystem.Instance.Controller.BattleHud.PlayerNoSpiritVFX();
        return false;
    }

    /// <summary>
    /// Checks happen in a fixed order: the busy flag, then the spirit cost, and only then the lock
    /// and the visuals. A refused move therefore leaves the buttons and items untouched. The room
    /// view and minimap both take 0.3 s, and MoveToNextRoom(-1, 0) runs only when the minimap tween
    /// completes. The offsets passed to GetNextRoom after its first argument are the same x and y
    /// passed to MoveToNextRoom.
    /// </summary>
    public void OnButtonLeftClicked()
    {
        if (_Moving)
        {
            return;
        }
        Room enterRoom = DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, -1, 0);
        if (!CheckAndDeleteSpirit(enterRoom))
        {
            return;
        }
        _Moving = true;
        _RoomBuffItem.SetEnabled(false);
        _RoomChestItem.SetEnabled(false);
        SetAllMoveOperationEnabled(false);
        _RoomAnimation.PlayAnimation(DragonKnightSystem.Instance.RoomManager.CurrentRoom,
            enterRoom);
        // GetNextRoom is queried a second time with the same offsets for the minimap target.
        _MipmapItem.MoveIntoRoom(DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, -1, 0), delegate(Room a)
        {
            DragonKnightSystem.Instance.RoomManager.MoveToNextRoom(-1, 0);
            _Moving = false;
        });
    }

    /// <summary>
    /// Same sequence as the left move, with an offset of x +1.
    /// </summary>
    public void OnButtonRightClicked()
    {
        if (_Moving)
        {
            return;
        }
        Room enterRoom = DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, 1, 0);
        if (!CheckAndDeleteSpirit(enterRoom))
        {
            return;
        }
        _Moving = true;
        _RoomBuffItem.SetEnabled(false);
        _RoomChestItem.SetEnabled(false);
        SetAllMoveOperationEnabled(false);
        _RoomAnimation.PlayAnimation(DragonKnightSystem.Instance.RoomManager.CurrentRoom,
            enterRoom);
        _MipmapItem.MoveIntoRoom(DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, 1, 0), delegate(Room a)
        {
            DragonKnightSystem.Instance.RoomManager.MoveToNextRoom(1, 0);
            _Moving = false;
        });
    }

    /// <summary>
    /// Same sequence as the left move, with an offset of y +1.
    /// </summary>
    public void OnButtonForwardClicked()
    {
        if (_Moving)
        {
            return;
        }
        Room enterRoom = DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, 0, 1);
        if (!CheckAndDeleteSpirit(enterRoom))
        {
            return;
        }
        _Moving = true;
        _RoomBuffItem.SetEnabled(false);
        _RoomChestItem.SetEnabled(false);
        SetAllMoveOperationEnabled(false);
        _RoomAnimation.PlayAnimation(DragonKnightSystem.Instance.RoomManager.CurrentRoom,
            enterRoom);
        _MipmapItem.MoveIntoRoom(DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, 0, 1), delegate(Room a)
        {
            DragonKnightSystem.Instance.RoomManager.MoveToNextRoom(0, 1);
            _Moving = false;
        });
    }

    /// <summary>
    /// Same sequence as the left move, with an offset of y -1.
    /// </summary>
    public void OnButtonBackwardClicked()
    {
        if (_Moving)
        {
            return;
        }
        Room enterRoom = DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, 0, -1);
        if (!CheckAndDeleteSpirit(enterRoom))
        {
            return;
        }
        _Moving = true;
        _RoomBuffItem.SetEnabled(false);
        _RoomChestItem.SetEnabled(false);
        SetAllMoveOperationEnabled(false);
        _RoomAnimation.PlayAnimation(DragonKnightSystem.Instance.RoomManager.CurrentRoom,
            enterRoom);
        _MipmapItem.MoveIntoRoom(DragonKnightSystem.Instance.RoomManager.GetNextRoom(0, 0, -1), delegate(Room a)
        {
            DragonKnightSystem.Instance.RoomManager.MoveToNextRoom(0, -1);
            _Moving = false;
        });
    }

    /// <summary>
    /// Moves to any room without a spirit check. _Moving is set before the path sync, so other
    /// moves stay blocked while the sync is pending as well as during the transition. The visuals
    /// start only in the sync callback: a fade in the room view and an instant jump with effects on
    /// the minimap. On completion the target room is searched and the lock is released.
    /// </summary>
    public void RequestMoveToCertainRoom(Room room)
    {
        if (_Moving)
        {
            return;
        }
        _Moving = true;
        DragonKnightSystem.Instance.RoomManager.SyncSearchPathToServer(delegate
        {
            _RoomBuffItem.SetEnabled(false);
            _RoomChestItem.SetEnabled(false);
            SetAllMoveOperationEnabled(false);
            _RoomAnimation.PlayAnimation(DragonKnightSystem.Instance.RoomManager.CurrentRoom, room, null, MazeRoomAnimation.AnimationMode.FadeOutIn);
            _MipmapItem.FastMoveTo(room, delegate(Room a)
            {
                DragonKnightSystem.Instance.RoomManager.SearchRoom(room, true);
                _Moving = false;
            });
        }, room);
    }

    /// <summary>
    /// Nothing moves here. The descent runs only if the popup's confirm button invokes
    /// OnConfirmEnterNextFloor.
    /// </summary>
    public void OnButtonDownClicked()
    {
        var parameter = new EnterNextFloorConfirmPopup.Parameter();
        parameter.ConfirmCallback = OnConfirmEnterNextFloor;
        UIManager.inst.OpenPopup("DragonKnight/EnterNextFloorConfirmPopup", parameter);
    }

    /// <summary>
    /// Hides the items and all move buttons before the request. They return only through the room
    /// manager's enable events and room processors.
    /// </summary>
    protected void OnConfirmEnterNextFloor()
    {
        _RoomBuffItem.SetEnabled(false);
        _RoomChestItem.SetEnabled(false);
        SetAllMoveOperationEnabled(false);
        DragonKnightSystem.Instance.RoomManager.RequestMoveToNextFloor();
    }

    public void PlayBuffTip(string buffIcon, string buffName)
    {
        _BuffTipItem.Play(buffIcon, buffName);
    }

    /// <summary>
    /// Always scrolls. The callback fires 0.3 s after the start, whatever animation was chosen.
    /// </summary>
    public void PlayRoomAnimation(Room from, Room target, System.Action callback)
    {
        _RoomAnimation.PlayAnimation(from, target, callback, MazeRoomAnimation.AnimationMode.Scroll);
    }
}
