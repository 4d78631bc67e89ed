/*
 * F4 toggles a display flag, counted only once more than 0.2 seconds have passed since
 * lastClickTime.
 */
using UnityEngine;

public class DebugMenu4 : MonoBehaviour
{
    private float lastClickTime = 0f;
    private bool _isDisplay = false;

    void Update()
    {
        if ((Time.time - lastClickTime) > 0.2f)
        {
            if (Input.GetKeyUp(KeyCode.F4))
            {
                _isDisplay = !_isDisplay;
            }
        }
    }
}
