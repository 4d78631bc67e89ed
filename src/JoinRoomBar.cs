/*
 * One row of the room list. Show fills it from a room record, and a click reports the row's roomId
 * through onJoinRoomBarClicked.
 */
using System;
using System.Collections;

using UnityEngine;

using DB;

public class JoinRoomBar : MonoBehaviour
{
    [System.Serializable]
    protected class Panel
    {
        public UILabel roomName;
        public Transform checkBox;
        public UILabel memberCount;
    }

    [SerializeField]
    private Panel panel;
    public Action<long> onJoinRoomBarClicked;

    private bool _isChecked;

    public bool isChecked
    {
        get
        {
            return _isChecked;
        }
        set
        {
            _isChecked = value;
            panel.checkBox.gameObject.SetActive(_isChecked);
        }
    }

    public long roomId { get; private set; }

    public void Show(object orgData)
    {
        Hashtable hData;
        // If the data does not parse to a Hashtable, the labels and roomId keep their previous
        // values and only the check mark is cleared.
        DB.BaseData.CheckAndParseOrgData(orgData, out hData);

        if (hData != null)
        {
            roomId = long.Parse(hData["entityId"].ToString());
            panel.roomName.text = hData["name"].ToString();

            // memberCount is optional; without it the count label keeps its old text. The count is
            // shown against the limit read from the chat_room_max_number config.
            if (hData.ContainsKey("memberCount"))
            {
                panel.memberCount.text = string.Format("{0}/{1}", hData["memberCount"].ToString(), 
                    ConfigManager.inst.DB_GameConfig.GetData("chat_room_max_number").ValueInt);
            }
        }

        isChecked = false;  // for reuse
    }

    public void OnJoinRoomBarClicked()
    {
        if (onJoinRoomBarClicked != null)
        {
            onJoinRoomBarClicked(roomId);
        }
    }
}
