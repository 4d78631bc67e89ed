/*
 * Two components that persist across scene loads: BlackCamera exposes its GameObject through a
 * static field, and Bridge receives notification payload strings and passes them on to
 * NotificationManager.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class BlackCamera:MonoBehaviour
{
    public static GameObject Instance = null;
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this.gameObject;
    }
    void OnDestory()
    {
        Instance = null;
    }

}

public class Bridge : MonoBehaviour
{

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void ReceiveLocalNotificaitonData(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            return;
        }
        // Payloads without "data=" are ignored; otherwise only the text between the first and
        // second '=' is forwarded, e.g. "data={...}" forwards "{...}".
        if (jsonData.IndexOf("data=") == -1)
        {
            return;
        }
        string jsonStr = jsonData;
        if (jsonData.Contains("="))
        {
            string[] jsonArray = jsonData.Split('=');
            jsonStr = jsonArray[1];
        }
        NotificationManager.Instance.OnReviceNotificationData(jsonStr);
    }

    public void ReceiveGCMNotificaitonData(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            //------------have no any data e.g. {}---------
            return;
        }

        // Any non-empty string is forwarded unchanged.
        NotificationManager.Instance.ReviceGCM(jsonData);
    }
}
