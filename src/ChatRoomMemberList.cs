using UnityEngine;
using System;
using DB;

public class ChatRoomMemberList : MonoBehaviour {
  [Serializable]
  public class Panel {
    public ChatRoomMemberContainer owner;
    public ChatRoomMemberContainer admin;
    public ChatRoomMemberContainer member;
    public ChatRoomMemberContainer baned;
  }
  public class Data {
    public long roomId;
    public ChatRoomData roomData;
  }
  [SerializeField] Panel panel;
  Data data = new Data();
  
  ///////////////////////////
  public UITable contentTable;
  
  public void Setup(long roomId) {
    data.roomId = roomId;
    data.roomData = DBManager.inst.DB_room.Get(data.roomId);
    Refresh();
  }
  public void Refresh() {
    ChatRoomMemberContainer.param.roomId = data.roomId;
    panel.owner.Setup(ChatRoomMemberContainer.param);
    panel.admin.Setup(ChatRoomMemberContainer.param);
    panel.member.Setup(ChatRoomMemberContainer.param);
    foreach (var mem in data.roomData.members.Values) {
      if (mem.uid == PlayerData.inst.uid) {
        if ((int)mem.title > 3) {
          panel.baned.gameObject.SetActive(true);
          panel.baned.Setup(ChatRoomMemberContainer.param);
        } else {
          panel.baned.gameObject.SetActive(false);
        }
        break;
      }
    }
    Utils.ExecuteInSecs(0.1f, () => {
      if (contentTable != null) {
        contentTable.Reposition();
        this.GetComponent<UIScrollView>().ResetPosition();
      }
    });
  }

  public void Reset(){
    var child = transform.Find("Table/0_OwnerContainer").gameObject;
    panel.owner = child.GetComponent<ChatRoomMemberContainer>();
    panel.owner.title = ChatRoomMember.Title.owner;
    panel.owner.titleText = "Owner*";
    panel.owner.titleIconName = "star_rank";
    panel.owner.Reset();
    child = transform.Find("Table/1_AdminContainer").gameObject;
    panel.admin = child.GetComponent<ChatRoomMemberContainer>();
    panel.admin.title = ChatRoomMember.Title.admin;
    panel.admin.titleText = "Admin*";
    panel.admin.titleIconName = "icon_crown";
    panel.admin.Reset();
    child = transform.Find("Table/2_MemberContainer").gameObject;
    panel.member = child.GetComponent<ChatRoomMemberContainer>();
    panel.member.title = ChatRoomMember.Title.member;
    panel.member.titleText = "Member*";
    panel.member.titleIconName = "alliance_members_icon";
    panel.member.Reset();
    child = transform.Find("Table/3_BanedContainer").gameObject;
    panel.baned = child.GetComponent<ChatRoomMemberContainer>();
    panel.baned.title = ChatRoomMember.Title.blackList;
    panel.baned.titleText = "Baned*";
    panel.baned.titleIconName = "alliance_members_icon";
    panel.baned.Reset();
  }

  public void OnRoomDataChanged(long roomId) {
    if (roomId == data.roomId) {
      Setup(roomId);
    }
  }
  public void OnRoomMemberDataChanged(long roomId, long uid) {
    if (roomId == data.roomId) {
      Setup(roomId);
    }
  }
  private void OnRoomRemoved(long roomId) {
    if (roomId == data.roomId) {
      UI.UIManager.inst.CloseDlg(null);
    }
  }
}
