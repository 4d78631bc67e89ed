/*
 * Lazily created single instance that builds NotificationData from notification config entries,
 * filling their localized message placeholders.
 */
using System.Collections.Generic;

public class NotificationFactory
{
    private static NotificationFactory _instance;

    private NotificationFactory()
    {

    }

    public static NotificationFactory Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NotificationFactory();
            }
            return _instance;
        }
    }

    public NotificationData CreateData(string configId, int finishTime, params string[] values)
    {
        NotificationData data = new NotificationData();
        Dictionary<string,string> dict = new Dictionary<string, string> ();
        // Values are keyed by position from "1", so ("Castle", "5") becomes {"1": "Castle", "2":
        // "5"}. With no values, the plain LocalMessage is used.
        for (int i = 0; i < values.Length; i++) {
            dict.Add ((i + 1).ToString (), values [i]);
        }
        NotificationStaticInfo info = ConfigManager.inst.DB_Notifications.GetData (configId);
        string message = string.Empty;
        if (dict.Count > 0) {
            message = info.GetLocalMessage (dict);
        } else {
            message = info.LocalMessage;
        }
        data.Message = message;
        data.SoundName = info.LocalSoundName;
        // finishTime goes into RemainTime only; FireDate keeps its construction-time default.
        data.RemainTime = finishTime;
        data.ID = info.ID;
        return data;
    }  
}
