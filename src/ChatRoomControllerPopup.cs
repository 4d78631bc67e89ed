/*
 * Wraps ChatRoomControler in a popup. OnShow reads the room id, sets up the controller and
 * subscribes to room database events, and OnHide unsubscribes them. A data or member change for
 * this room rebuilds the controller through Setup, and removal of this room closes all popups and
 * the dialog. Events for other rooms are ignored.
 */
using System;
using UnityEngine;
using UI;

public class ChatRoomControllerPopup : Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public Int64 roomId;
    }
    public const string POPUP_TYPE = "Chat/ChatRoomControllerPopUp";

    public ChatRoomControler chatRoomController;
    Int64 roomID;

    #region Override methods
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The parameter must be this popup's Parameter type; null or any other type throws here.
        roomID = (orgParam as ChatRoomControllerPopup.Parameter).roomId;
        chatRoomController.Setup(roomID);
        AddEventListener();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventListener();
    }

    public void AddEventListener()
    {
        DB.DBManager.inst.DB_room.onDataChanged += this.OnRoomDataChanged;
        DB.DBManager.inst.DB_room.onDataRemove += this.OnRoomRemoved;
        DB.DBManager.inst.DB_room.onMemberChanged += this.OnRoomMemberDataChanged;
        // Member removal reuses OnRoomDataChanged, so it gets the same full rebuild for a matching
        // room id.
        DB.DBManager.inst.DB_room.onMemberRemoved += this.OnRoomDataChanged;
    }

    public void RemoveEventListener()
    {
        // Each removal mirrors one subscription in AddEventListener, so no handler stays attached
        // after the popup hides.
        DB.DBManager.inst.DB_room.onDataChanged -= this.OnRoomDataChanged;
        DB.DBManager.inst.DB_room.onDataRemove -= this.OnRoomRemoved;
        DB.DBManager.inst.DB_room.onMemberChanged -= this.OnRoomMemberDataChanged;
        DB.DBManager.inst.DB_room.onMemberRemoved -= this.OnRoomDataChanged;
    }

    public void OnRoomDataChanged(Int64 roomId)
    {
        if (roomId == roomID)
        {
            chatRoomController.Setup(roomId);
        }
    }

    public void OnRoomMemberDataChanged(Int64 roomId, Int64 uid)
    {
        if (roomId == roomID)
        {
            chatRoomController.Setup(roomId);
        }
    }

    private void OnRoomRemoved(Int64 roomId)
    {
        if (roomId == roomID)
        {
            // The room this popup shows is gone, so the popups and then the dialog are closed.
            UIManager.inst.CloseAllPopup();
            UIManager.inst.CloseDlg();
        }
    }

    #endregion
}
