/// <summary>
/// Platform hooks for frame rate and the application and game lifecycle events.
/// </summary>
public interface IPlatformAdaptor
{
    int GetFrameRate();
    void OnApplicationStart();
    void OnGameStart();
    void OnGameRestart();
    void OnApplicationQuit();
}
