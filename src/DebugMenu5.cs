/*
 * F5 toggles a display flag, counted only once over 0.2 seconds have passed since lastClickTime;
 * both uid fields start at zero.
 */
using UnityEngine;

public class DebugMenu5 : MonoBehaviour
{
    private float lastClickTime = 0f;
    private bool _isDisplay = false;

    private long ownerUid = 0;
    private long contactUid = 0;

    void Update()
    {
        if ((Time.time - lastClickTime) > 0.2f)
        {
            if (Input.GetKeyUp(KeyCode.F5))
            {
                _isDisplay = !_isDisplay;
            }
        }
    }
}
