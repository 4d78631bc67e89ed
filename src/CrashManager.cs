/*
 * Stays alive across scene loads and, in Awake, configures and enables the HockeyApp crash adaptor
 * for the running platform: iOS gets an app ID and secret, Android an app ID, and other platforms
 * enable neither.
 */
using UnityEngine;

public class CrashManager : MonoBehaviour
{
    public HockeyAppIOS iosAdaptor;
    public HockeyAppAndroid androidAdaptor;

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            iosAdaptor.appID = "YOUR_HOCKEYAPP_IOS_APP_ID";
            iosAdaptor.secret = "YOUR_HOCKEYAPP_IOS_SECRET";
            // Unity runs a component's callbacks only while both its GameObject is active and the
            // component is enabled, so both are set.
            iosAdaptor.gameObject.SetActive(true);
            iosAdaptor.enabled = true;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            androidAdaptor.appID = "YOUR_HOCKEYAPP_ANDROID_APP_ID";
            androidAdaptor.gameObject.SetActive(true);
            androidAdaptor.enabled = true;
        }
        Profiler.maxNumberOfSamplesPerFrame = -1;
    }
}
