/*
 * Routes touches on the mini chat background: a drag moving more than 75 units horizontally
 * switches channel, and other drags or clicks open chat.
 */
using UnityEngine;

public class ChatMiniBGControler : MonoBehaviour
{

    [SerializeField]
    private ChatMiniDlg chatMiniDlg;


    public void OnDragEnd()
    {
        if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 75)
        {
            chatMiniDlg.SwitchChannel();
        }
        else
        {
            chatMiniDlg.OnAreaClick();
        }
    }

    public void OnClick()
    {
        chatMiniDlg.OnAreaClick();
    }
}
