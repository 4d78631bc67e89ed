/*
 * Awake sets the child label to a localized mute-duration caption filled with the serialized time
 * value.
 */
using UnityEngine;

public class  ChatMuteBtn : MonoBehaviour
{
    public int time;

    void Awake()
    {
        UILabel label = GetComponentInChildren<UILabel>();
        if (label != null)
        {
            label.text = I2.Loc.ScriptLocalization.GetWithMultyContents("chat_uppercase_mute_time_button", true, time.ToString());
        }
    }
}
