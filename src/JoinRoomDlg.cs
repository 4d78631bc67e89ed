/*
 * Room search and join dialog. Show requests recommended rooms and the search button requests
 * rooms by name, and both replies go to OnSearchCallBack, which rebuilds the list from reusable
 * JoinRoomBar rows. Clicking a row selects it and relabels the confirm button. Done sends a join
 * request for the selected room and, after the room list reloads, shows a toast saying whether the
 * player joined or applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DB;

using UI;

public class JoinRoomDlg : MonoBehaviour
{
    [Serializable]
    protected class Panel
    {
        public UIInput input;
        public UITable roomListTable;
        public JoinRoomBar orgRoomBar;
        public Transform NoSearchValue;
        public UILabel buttonTitle;
    }

    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Selected room, 0 when none. It is cleared on every list refresh, so Done sends nothing until
    /// a row is clicked again.
    /// </summary>
    private long _currentRoomId;

    /// <summary>
    /// Row pool: entries below _roomBarsTop are in use, and the rest are hidden for reuse.
    /// </summary>
    private List<JoinRoomBar> _roomBars = new List<JoinRoomBar>();
    private int _roomBarsTop;

    public void OnSearchButtonClick()
    {
        MessageHub.inst.GetPortByAction("Chat:searchRoom").SendRequest(Utils.Hash("search_name", panel.input.value)
            , OnSearchCallBack, true);
    }

    public void OnSearchCallBack(bool result, object orgData)
    {
        if (result)
        {
            RefreshRoomList(orgData);
        }  
        // Repositions the table even when the request failed and the list was left as it was.
        panel.roomListTable.repositionNow = true;
    }

    public void OnCloseButtonClick()
    {
        this.Hide();
    }
    public void OnDoneButtonClick()
    {
        if (_currentRoomId != 0)
        {
            MessageHub.inst.GetPortByAction("Chat:joinRoom").SendRequest(Utils.Hash("room_id", _currentRoomId),
                (result, orgSrc) =>
                {
                    if (result)
                    {
                        //刷新
                        MessageHub.inst.GetPortByAction("Chat:getInitChatRooms").SendRequest(null,
                            (arg1, arg2) =>
                            {
                                // Reads _currentRoomId when this reply arrives. The toast depends
                                // on the room's isOpen in the reloaded local data.
                                if (arg1)
                                {
                                    ChatRoomData room = DBManager.inst.DB_room.Get(_currentRoomId);
                                    if (room != null)
                                    {
                                        if (room.isOpen)
                                        {
                                            UIManager.inst.toast.Show(Utils.XLAT("toast_chat_room_join_success"));
                                        }
                                        else
                                        {
                                            UIManager.inst.toast.Show(Utils.XLAT("toast_chat_room_apply_sent"));
                                        }
                                    }
                                }
                            });
                    }
                });
        }

        // Hides at once; the requests complete after the dialog has closed.
        this.Hide();
    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        MessageHub.inst.GetPortByAction("Chat:getRecomChatRooms").SendRequest(Utils.Hash("uid", PlayerData.inst.uid)
            , OnSearchCallBack, true);
    }

    public void Hide()
    {
        UIManager.inst.CloseAllPopup();
    }

    private void RefreshRoomList(object orgData)
    {
        // Hides every row first; AddRoom then reactivates one per entry from the start of the
        // pool.
        for (int i = 0; i < _roomBars.Count; ++i)
        {
            _roomBars[i].gameObject.SetActive(false);
        }

        _roomBarsTop = 0;

        _currentRoomId = 0;

        ArrayList data;
        BaseData.CheckAndParseOrgData(orgData, out data);

        // Null data hides all rows but leaves the no-results marker as it was; an empty list shows
        // it.
        if (data != null)
        {
            if (data.Count > 0)
            {
                panel.NoSearchValue.gameObject.SetActive(false);

                for (int i = 0; i < data.Count; ++i)
                {
                    AddRoom(data[i]);
                }
            }    
            else
            {
                panel.NoSearchValue.gameObject.SetActive(true);
            }
        }

        panel.roomListTable.repositionNow = true;
    }

    // 处理RoomBar的逻辑
    private void OnRoomBarClick(long roomId)
    {
        for (int i = 0; i < _roomBars.Count; ++i)
        {
            // Checks rows whose id matches the clicked one and unchecks the rest.
            _roomBars[i].isChecked = _roomBars[i].roomId == roomId;
        }

        _currentRoomId = roomId;
        // The label changes only when the room is found locally: join for open rooms, apply for
        // the others.
        if (_currentRoomId > 0)
        {
            ChatRoomData room = DBManager.inst.DB_room.Get(_currentRoomId);
            if (room != null)
            {
                panel.buttonTitle.text = room.isOpen ? Utils.XLAT("chat_join_room") : Utils.XLAT("id_uppercase_apply");
            }
        }
    }

    private void AddRoom(object orgData)
    {
        if (_roomBarsTop >= _roomBars.Count)
        {
            var newJoinRoomBar = NGUITools.AddChild(panel.roomListTable.gameObject, panel.orgRoomBar.gameObject);
            // Rows are named from the pool size: the first created is room_100, the next room_101.
            newJoinRoomBar.name = "room_" + (100 + _roomBars.Count);

            _roomBars.Add(newJoinRoomBar.GetComponent<JoinRoomBar>());
        }

        _roomBars[_roomBarsTop].Show(orgData);
        _roomBars[_roomBarsTop].gameObject.SetActive(true);
        _roomBars[_roomBarsTop].isChecked = false;
        _roomBars[_roomBarsTop].onJoinRoomBarClicked = OnRoomBarClick;

        ++_roomBarsTop;
    }
}
