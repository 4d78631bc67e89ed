/*
 * Pressing F2 flips a debug display flag and switches the object's BoxCollider to match. Presses
 * count only once more than 0.2 seconds have passed since lastClickTime. Callback passes a server
 * response to the database manager.
 */
using UnityEngine;
using System.Collections;

public class DebugMenu2 : MonoBehaviour
{
    protected enum DisplayType
    {
        NONE = 0,
        StartRally,
        JoinRally,
        CancleRally,
        UnlockRally
    }

    private float lastClickTime = 0f;
    private bool _isDisplay = false;
    private string[] labels = new string[8];
    private string[] strs = new string[8];
    private string services;
    private string command;
    private int paramCount = 0;

    void Start()
    {
    }

    void Update()
    {
        if ((Time.time - lastClickTime) > 0.2f)
        {
            if (Input.GetKeyUp(KeyCode.F2))
            {
                _isDisplay = !_isDisplay;
                // The collider is enabled only while the display is on; the object needs a
                // BoxCollider, or GetComponent returns null and this line throws.
                GetComponent<BoxCollider>().enabled = _isDisplay;
            }
        }
    }

    public void Callback(Hashtable data, Hashtable param)
    {
        DB.DBManager.inst.UpdateDatas(data, 0);
        // The rally table gets the nested "data" entry, not the whole hashtable that UpdateDatas
        // received.
        DB.DBManager.inst.DB_Rally.Update(data["data"], 0);
    }
}
