// Stand-in for the HockeyApp crash reporter for Unity (HockeyAppAndroid, HockeyAppIOS): the
// components the game sets its app id on. Nothing is collected or sent; on start each says so.
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
    public string appID;

    void Start()
    {
        Debug.Log("HockeyApp (Android) stand-in for app " + appID + ": crash reports are not sent.");
    }
}

public class HockeyAppIOS : MonoBehaviour
{
    public string appID;
    public string secret;

    void Start()
    {
        Debug.Log("HockeyApp (iOS) stand-in for app " + appID + ": crash reports are not sent.");
    }
}
