using UnityEngine;

/// <summary>
/// The opening cinematic: its variant (Basic shows the rally screen before the attack, NoRally
/// goes straight to it), its board, and whether it runs. Terminate ends it at once (the skip
/// button) and takes its board down.
/// </summary>
public class OpeningCinematicManager
{
    public enum ResolutionType
    {
        Basic,
        NoRally,
    }

    private static OpeningCinematicManager _instance;

    public static OpeningCinematicManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new OpeningCinematicManager();
            return _instance;
        }
    }

    private ResolutionType _resolution = ResolutionType.Basic;
    private bool _isRunning;

    public PresureController board;

    public ResolutionType Resolution
    {
        get { return _resolution; }
    }

    public bool IsRunning
    {
        get { return _isRunning; }
    }

    public void Terminate()
    {
        if (!_isRunning)
            return;
        _isRunning = false;
        if (board != null)
        {
            board.transform.parent = null;
            Object.Destroy(board.gameObject);
            board = null;
        }
    }
}
