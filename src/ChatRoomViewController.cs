using UnityEngine;
using System;
using System.Collections.Generic;

public class ChatRoomViewController : MonoBehaviour {
  private List<ChannelBar> _channelBars = new List<ChannelBar>();
  private int _channelBarTop = 0;
  
  private Chat.ChatManager _chatManager;
  private Chat.ChatChannel _channel;
  public Chat.ChatDlg chatDlg;
  public GameObject roomApplySymbol;
  public GameObject invitingSymbol;
  public GameObject tabInvitingSymbol;
  public GameObject content;
  public UIButton BT_ChannelBack;
  public UIButton BT_ChannelManager;

  public Transform channelContainer;
  public UIScrollView channelScrollView;
  public UITable channelTable;
  public ChannelBar orgChannelBar;
  public Transform noRoomWarning;
  public UILabel channelTitle;
  public Transform inputConatiner;
  public Transform msgContainer;

  public UILabel unReadRoomMessage;

  public void Show(Chat.ChatManager chatManager, Chat.ChatChannel chatChannel, Chat.ChatDlg chatDlg) {
    showingRoom = true;
    content.SetActive(true);
    _channel = chatChannel;
    _chatManager = chatManager;
    this.chatDlg = chatDlg;
    chanelDisplay = false;
    channelTable.onReposition += OnRoomTableReset;
    _chatManager.onMessageReceived = OnMessageReceived;
    DB.DBManager.inst.DB_room.onDataRemove += OnRoomRemove;
    DB.DBManager.inst.DB_room.onDataChanged += OnRoomChanged;
    DB.DBManager.inst.DB_room.onMemberChanged += OnRoomMemberChanged;
    DB.DBManager.inst.DB_room.onMemberRemoved += OnRoomChanged;
    Refresh();
  }

  public void Hide() {
    showingRoom = false;
    DB.DBManager.inst.DB_room.onDataRemove -= OnRoomRemove;
    DB.DBManager.inst.DB_room.onDataChanged -= OnRoomChanged;
    DB.DBManager.inst.DB_room.onMemberChanged -= OnRoomMemberChanged;
    DB.DBManager.inst.DB_room.onMemberRemoved -= OnRoomChanged;
    BT_ChannelBack.gameObject.SetActive(false);
    channelContainer.gameObject.SetActive(false);
    BT_ChannelManager.gameObject.SetActive(false);
    roomApplySymbol.SetActive(false);
    invitingSymbol.SetActive(false);
    content.SetActive(false);
  }

  public void OnCreateRoomClick() {
    UI.UIManager.inst.OpenPopup("Chat/ChatCreateRoomPopup", null);
  }
  public void OnJoinRoomClick() {
    UI.UIManager.inst.OpenPopup("Chat/ChatJoinRoomPopup", null);
  }
  public void OnInviteOrApplyClick() {
    UI.UIManager.inst.OpenPopup("Chat/ChatRoomApplyOrInvitePopup", null);
  }
  
  private void Refresh() {
    channelTitle.text = I2.Loc.ScriptLocalization.Get("chat_room_list_title", true);
    BT_ChannelBack.gameObject.SetActive(false);
    BT_ChannelManager.gameObject.SetActive(false);
    roomApplySymbol.SetActive(false);
    invitingSymbol.SetActive(false);
    channelContainer.gameObject.SetActive(true);
    RefreshRoomList();
    UpdateRoomTabSymbol();
  }

  private void RefreshRoomList() {
    for(int i = 0; i < _channelBars.Count;i ++) {
      _channelBars[i].gameObject.SetActive(false);
    }
    _channelBarTop = 0;
    if (DB.DBManager.inst.DB_room._datas.Count > 0) {
      noRoomWarning.gameObject.SetActive(false);
      List<DB.ChatRoomData> canSeeDatas = new List<DB.ChatRoomData>();
      foreach (var roomData in DB.DBManager.inst.DB_room._datas.Values) {
        if (roomData.members.ContainsKey(PlayerData.inst.uid) && roomData.members[PlayerData.inst.uid].IsNormalMember()) {
          canSeeDatas.Add(roomData);
        }
      }
      canSeeDatas.Sort((x, y) => {
        Chat.ChatChannel xChannel = GameEngine.Instance.ChatManager.GetChatChannel(x.channelId, 0L);
        Chat.ChatChannel yChannel = GameEngine.Instance.ChatManager.GetChatChannel(y.channelId, 0L);
        if (xChannel != null && yChannel != null) {
          return -xChannel.unreadCount.CompareTo(yChannel.unreadCount);
        }
        return 0;
      });
      for (int i = 0; i < canSeeDatas.Count; i++) {
        AddRoom(canSeeDatas[i]);
      }
    } else {
      noRoomWarning.gameObject.SetActive(true);
    }
    channelTable.repositionNow = true;
    channelScrollView.ResetPosition();
  }

  private void AddRoom(DB.ChatRoomData room) {
    if (_channelBarTop >= _channelBars.Count) {
      GameObject bar = NGUITools.AddChild(channelTable.gameObject, orgChannelBar.gameObject);
      bar.SetActive(true);
      bar.name = string.Format("channel_{0}", 100 + _channelBars.Count);
      _channelBars.Add(bar.GetComponent<ChannelBar>());
    }
    _channelBars[_channelBarTop].gameObject.SetActive(true);
    _channelBars[_channelBarTop].SetInfo(room);
    _channelBars[_channelBarTop].onChannelBarClick = OpenRoomChannel;
    _channelBarTop++;
    channelTable.repositionNow = true;
  }

  private void OpenRoomChannel(long channelId) {
    _channel = _chatManager.GetChatChannel(channelId, 0L);
    if (_channel != null) {
      BT_ChannelBack.gameObject.SetActive(true);
      BT_ChannelBack.onClick.Clear();
      BT_ChannelBack.onClick.Add(new EventDelegate(chatDlg.OnTagRoomButtonClick));
      BT_ChannelManager.gameObject.SetActive(true);
      BT_ChannelManager.onClick.Clear();
      BT_ChannelManager.onClick.Add(new EventDelegate(OnManagerClick));
      DB.ChatRoomData roomData = DB.DBManager.inst.DB_room.GetRoomByChannelId(channelId);
      roomApplySymbol.SetActive(roomData.members[PlayerData.inst.uid].IsManageMember() && roomData.ApplyingCount() > 0);
      channelTitle.text = _channel.channelName;
      channelContainer.gameObject.SetActive(false);
      msgContainer.gameObject.SetActive(true);
      inputConatiner.gameObject.SetActive(true);
      _channel.ReadMessages();
      chatDlg.SelectChannel(channelId, 0L);
      chatDlg.CheckSilence();
      this.chanelDisplay = true;
    }
  }

  public void OnManagerClick() {
    if (_channel != null && !chatDlg.isPrivateChannel) {
      DB.ChatRoomData roomData = DB.DBManager.inst.DB_room.GetRoomByChannelId(_channel.channelId);
      if (roomData != null) {
        UI.UIManager.inst.OpenPopup("Chat/ChatRoomControllerPopUp", new ChatRoomControllerPopup.Parameter() { roomId = roomData.roomId });
      }
    }
  }

  private void OnRoomChanged(long roomId) {
    DB.ChatRoomData roomData = DB.DBManager.inst.DB_room.Get(roomId);
    if(roomData != null && _channel != null && roomData.channelId == _channel.channelId) {
      if(channelContainer.gameObject.activeSelf) {
        RefreshRoomList();
      }
      if(inputConatiner.gameObject.activeSelf) {
        chatDlg.CheckSilence();
      }
      UpdateRoomTabSymbol();
    }
  }

  private void OnRoomMemberChanged(long roomId, long uid) {
    if (channelContainer.gameObject.activeSelf) {
      RefreshRoomList();
    }
    UpdateRoomTabSymbol();
  }

  private void OnMessageReceived(Chat.ChatMessage message) {
    if (channelContainer.gameObject.activeSelf) {
      RefreshRoomList();
    }
    UpdateRoomTabSymbol();
  }

  public void OnRoomTableReset() {
    channelScrollView.ResetPosition();
  }

  private void OnRoomRemove(long roomId) {
    DB.ChatRoomData currentRoom = DB.DBManager.inst.DB_room.Get(roomId);
    if (currentRoom != null && _channel != null && currentRoom.channelId == _channel.channelId) {
      UI.UIManager.inst.CloseAllPopup(null);
      UI.UIManager.inst.CloseDlg(null);
    } else {
      UpdateRoomTabSymbol();
    }
  }

  private void OnRoomChanged(long roomId, long uid) {
    OnRoomChanged(roomId);
  }

  public void UpdateRoomTabSymbol() {
    tabInvitingSymbol.SetActive(false);
    unReadRoomMessage.gameObject.SetActive(false);
    int unReadRoomMsgCount = ChatRoomManager.UnReadRoomMessageCount();
    if (ChatRoomManager.HasInviting() || ChatRoomManager.HasApplyingMyRoom()) {
      tabInvitingSymbol.SetActive(true);
    } else {
      if (unReadRoomMsgCount > 0) {
        unReadRoomMessage.gameObject.SetActive(true);
        unReadRoomMessage.text = unReadRoomMsgCount.ToString();
      }
    }
    invitingSymbol.SetActive(ChatRoomManager.HasInviting() && showingRoom);
    if (chanelDisplay && _channel != null) {
      DB.ChatRoomData roomData = DB.DBManager.inst.DB_room.GetRoomByChannelId(_channel.channelId);
      if (roomData != null && roomData.members.ContainsKey(PlayerData.inst.uid)) {
        roomApplySymbol.SetActive(roomData.members[PlayerData.inst.uid].IsManageMember() && roomData.ApplyingCount() > 0 && showingRoom);
      }
    }
  }

  private bool chanelDisplay = false;
  private bool showingRoom = false;
}
