using UnityEngine;

/// <summary>
/// Hands the application's and the game's lifecycle to the adaptor of the platform the game runs
/// on: AndroidAdaptor on Android, DefaultAdaptor elsewhere.
/// </summary>
public static class PlatformAdaptor
{
    private static IPlatformAdaptor _adaptor;

    static IPlatformAdaptor Adaptor
    {
        get
        {
            if (_adaptor == null)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    _adaptor = new AndroidAdaptor();
                }
                else
                {
                    _adaptor = new DefaultAdaptor();
                }
            }
            return _adaptor;
        }
    }

    public static void NotifyApplicationStart()
    {
        Adaptor.OnApplicationStart();
    }

    public static void NotifyGameStart()
    {
        Adaptor.OnGameStart();
    }

    public static void NotifyGameRestart()
    {
        Adaptor.OnGameRestart();
    }

    public static void NotifyApplicationQuit()
    {
        Adaptor.OnApplicationQuit();
    }
}
