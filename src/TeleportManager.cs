using UI;

/// <summary>
/// Takes the player to the map where a teleport happens and opens the map's teleport highlight
/// there: next to the alliance leader for an invite, at the alliance fortress, back into the
/// kingdom after the city was cleared away, or into and out of the pit. When the right map is not
/// loaded yet, the request waits until the game mode is ready.
/// </summary>
public class TeleportManager
{
    private static TeleportManager _instance;

    private bool _hasPending;
    private TeleportMode _pendingMode;
    private Coordinate _pendingTarget;
    private bool _pendingKeepTargetInCenter;
    private bool _pendingOpenHighlight;

    public static TeleportManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TeleportManager();
            }
            return _instance;
        }
    }

    public void Initialize()
    {
        GameEngine.Instance.OnGameModeReady -= OnGameModeReady;
        GameEngine.Instance.OnGameModeReady += OnGameModeReady;
    }

    public void Dispose()
    {
        _hasPending = false;
        if (GameEngine.Instance != null)
        {
            GameEngine.Instance.OnGameModeReady -= OnGameModeReady;
        }
    }

    /// <summary>
    /// Opens the teleport highlight next to the alliance leader's city, or at the player's own
    /// city with no alliance.
    /// </summary>
    public void OnInviteTeleport(TeleportMode mode)
    {
        Coordinate target = PlayerData.inst.playerCityData.cityLocation;
        DB.AllianceData alliance = PlayerData.inst.allianceData;
        if (alliance != null)
        {
            DB.CityData leaderCity = DB.DBManager.inst.DB_City.GetByUid(alliance.creatorId);
            if (leaderCity != null)
            {
                target = leaderCity.cityLocation;
            }
        }
        GotoAndTeleport(mode, target, true, true);
    }

    /// <summary>
    /// Opens the teleport highlight at the alliance's main fortress; without one nothing happens.
    /// </summary>
    public void OnFortressTeleport(TeleportMode mode)
    {
        DB.AllianceFortressData fortress = DB.DBManager.inst.DB_AllianceFortress.GetMyMainFortress();
        if (fortress == null)
        {
            return;
        }
        GotoAndTeleport(mode, fortress.Location, true, true);
    }

    /// <summary>
    /// Opens the teleport highlight at a kingdom location, for a city that must be placed anew.
    /// </summary>
    public void OnKingdomTeleport(TeleportMode mode, Coordinate location, bool keepTargetInCenter)
    {
        GotoAndTeleport(mode, location, keepTargetInCenter, true);
    }

    /// <summary>
    /// The city is placed in the pit for the first time; once the server has done it, the pit
    /// map opens at the city.
    /// </summary>
    public void RequestTeleport_FirstEnterPit(TeleportMode mode)
    {
        MessageHub.inst.GetPortByAction(PortType.PLACE_FOR_PIT).SendRequest(null, delegate (bool ret, object orgData)
        {
            if (ret)
            {
                EnterPit(mode, false);
            }
        }, true);
    }

    /// <summary>
    /// Opens the pit map at the player's city, behind a cloud cover when asked.
    /// </summary>
    public void EnterPit(TeleportMode mode, bool coverWithCloud)
    {
        SwitchWorld(mode, PlayerData.inst.playerCityData.cityLocation, GameEngine.GameMode.PitMode, coverWithCloud);
    }

    /// <summary>
    /// Opens the kingdom map at the player's city after it has left the pit.
    /// </summary>
    public void LeavePit(TeleportMode mode, bool coverWithCloud)
    {
        SwitchWorld(mode, PlayerData.inst.playerCityData.cityLocation, GameEngine.GameMode.PVPMode, coverWithCloud);
    }

    /// <summary>
    /// A city that the server cleared off the map cannot be shown in city mode; once the city
    /// has loaded, the teleport that places it again is started behind a cloud cover.
    /// </summary>
    public void CheckCityState()
    {
        DB.CityData city = PlayerData.inst.playerCityData;
        if (city == null || !city.triggerClearAway)
        {
            return;
        }
        UIManager.inst.Cloud.CoverCloud(delegate ()
        {
            switch (city.clearAway)
            {
                case ClearAwayType.InKingdom:
                    OnKingdomTeleport(TeleportMode.WORLD_TELEPORT, city.cityLocation, false);
                    break;
                case ClearAwayType.FirstEnterPit:
                    RequestTeleport_FirstEnterPit(TeleportMode.ENTER_PIT_TELEPORT);
                    break;
                case ClearAwayType.BackToArea:
                    EnterPit(TeleportMode.ENTER_PIT_TELEPORT, false);
                    break;
                case ClearAwayType.BackToPit:
                    LeavePit(TeleportMode.LEAVE_PIT_TELEPORT, false);
                    break;
            }
        });
    }

    private static GameEngine.GameMode ModeOf(Coordinate location)
    {
        return MapUtils.IsPitWorld(location.K) ? GameEngine.GameMode.PitMode : GameEngine.GameMode.PVPMode;
    }

    private void GotoAndTeleport(TeleportMode mode, Coordinate target, bool keepTargetInCenter, bool openHighlight)
    {
        _hasPending = true;
        _pendingMode = mode;
        _pendingTarget = target;
        _pendingKeepTargetInCenter = keepTargetInCenter;
        _pendingOpenHighlight = openHighlight;

        GameEngine.GameMode needed = ModeOf(target);
        if (GameEngine.Instance.CurrentGameMode == needed && PVPSystem.Instance.IsAvailable)
        {
            OnGameModeReady();
        }
        else
        {
            GameEngine.Instance.CurrentGameMode = needed;
        }
    }

    private void SwitchWorld(TeleportMode mode, Coordinate target, GameEngine.GameMode gameMode, bool coverWithCloud)
    {
        _hasPending = true;
        _pendingMode = mode;
        _pendingTarget = target;
        _pendingKeepTargetInCenter = false;
        _pendingOpenHighlight = false;

        if (GameEngine.Instance.CurrentGameMode == gameMode && PVPSystem.Instance.IsAvailable)
        {
            OnGameModeReady();
        }
        else if (coverWithCloud)
        {
            UIManager.inst.Cloud.CoverCloud(delegate ()
            {
                GameEngine.Instance.CurrentGameMode = gameMode;
            });
        }
        else
        {
            GameEngine.Instance.CurrentGameMode = gameMode;
        }
    }

    /// <summary>
    /// Runs the waiting request once a map is loaded: the camera goes to the target, and the
    /// teleport highlight opens there when the request asked for it.
    /// </summary>
    private void OnGameModeReady()
    {
        if (!_hasPending || !PVPSystem.Instance.IsAvailable)
        {
            return;
        }
        GameEngine.GameMode mode = GameEngine.Instance.CurrentGameMode;
        if (mode != GameEngine.GameMode.PVPMode && mode != GameEngine.GameMode.PitMode)
        {
            return;
        }
        _hasPending = false;
        if (_pendingOpenHighlight)
        {
            PVPSystem.Instance.Map.EnterTeleportMode(_pendingTarget, _pendingMode, 0, _pendingKeepTargetInCenter);
        }
        else
        {
            PVPSystem.Instance.Map.GotoLocation(_pendingTarget, false);
        }
    }
}
