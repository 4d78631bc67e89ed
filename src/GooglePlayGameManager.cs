/// <summary>
/// The Google Play Games sign-in. A restart drops the answer of a sign-in still on its way
/// (IgnoreLoginResult); the debug menu shows or hides its debug view.
/// </summary>
public class GooglePlayGameManager
{
    private static GooglePlayGameManager _instance;

    public static GooglePlayGameManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GooglePlayGameManager();
            return _instance;
        }
    }

    public bool IgnoringLoginResult { get; private set; }

    public bool DebugUIShown { get; private set; }

    public void IgnoreLoginResult()
    {
        IgnoringLoginResult = true;
    }

    public void ToggleDebugUI()
    {
        DebugUIShown = !DebugUIShown;
    }
}
