using UnityEngine;
using System;
using System.Collections.Generic;
using DB;

public class ChatRoomMemberContainer : MonoBehaviour {
  public class Parameter {
    public long roomId = 0;
  }
  [Serializable]
  public class Panel {
    public UISprite baseInfoIcon;
    public UILabel baseInfoTitle;
    public UILabel baseInfoCount;
    public UIButton BT_Expand;
    public UIWidget memberContainer;
    public ChatRoomMemberBar memberBarOrg;
    public List<ChatRoomMemberBar> memberSlots = new List<ChatRoomMemberBar>();
    public TweenRotation Tween_ExpandRotate;
    public TweenScale Tween_DetailScale;
  }
  public class Data {
    public long roomId;
    public ChatRoomMember.Title selfTitle;
    public ChatRoomMember.Title containerTitle;
    public List<ChatRoomMember> members;
    public void SetData(Parameter param) {
      this.roomId = param.roomId;
    }
  }
  [SerializeField] Panel panel;
  Data data = new Data();
  public static Parameter param = new Parameter();
  
  ///////////////////////////
  public ChatRoomMember.Title title;
  private bool _isExpanded = false;
  public string titleText {
    set {
      panel.baseInfoTitle.text = value;
    }
  }
  public string titleIconName {
    set {
      panel.baseInfoIcon.spriteName = value;
    }
  }
  public bool isExpanded {
    get { return _isExpanded; }
    set {
      if (value != _isExpanded) {
        this._isExpanded = value;
        panel.Tween_DetailScale.Play(value);
        panel.Tween_ExpandRotate.Play(value);
        if (!_isExpanded) {
          this.GetComponentInParent<UIScrollView>().ResetPosition();
        }
      }
    }
  }
  private List<ChatRoomMember> members;
  private List<long> channelList;
  private List<long> onlineChannels;

  public void Setup(Parameter param) {
    data.SetData(param);
    data.containerTitle = title;
    Refresh();
  }

  public void Refresh() {
    ChatRoomData room = DBManager.inst.DB_room.Get(data.roomId);
    isExpanded = false;
    members = new List<ChatRoomMember>();
    channelList = new List<long>();
    foreach (var mem in room.members.Values) {
      if (mem.uid == PlayerData.inst.uid) {
        data.selfTitle = mem.title;
      }
      if (mem.title == data.containerTitle) {
        members.Add(mem);
        channelList.Add(mem.channelId);
      }
    }

    for (int i = panel.memberSlots.Count; i < members.Count; ++i) {
      var mem = NGUITools.AddChild(panel.memberContainer.gameObject, panel.memberBarOrg.gameObject);
      mem.name = "member" + (100 + i);
      mem.transform.localPosition = new Vector3(0, i * -200 - 100, 0);
      panel.memberSlots.Add(mem.GetComponent<ChatRoomMemberBar>());
    }
    for (int i = 0; i < members.Count; ++i) {
      ChatRoomMemberBar.param.selfTitle = data.selfTitle;
      ChatRoomMemberBar.param.member = members[i];
      panel.memberSlots[i].gameObject.SetActive(true);
      panel.memberSlots[i].Setup(ChatRoomMemberBar.param);
    }
    for (int i = members.Count; i < panel.memberSlots.Count; ++i) {
      panel.memberSlots[i].gameObject.SetActive(false);
    }
    panel.memberContainer.height = members.Count * 200;
    if (channelList.Count > 0) {
      PushManager.inst.GetOnlineUsers(channelList, GetOnlineUsersCallback);
    }
    panel.baseInfoCount.text = string.Format("([43e024]{0}[-]/{1})", 0, members.Count);
  }

  private void GetOnlineUsersCallback(List<long> result) {
    onlineChannels = result;
  }

  private void Update() {
    if (onlineChannels != null) {
      panel.baseInfoCount.text = string.Format("([43e024]{0}[-]/{1})", onlineChannels.Count, members.Count);
      onlineChannels = null;
    }
  }

  public void OnExpandClick() {
    this.isExpanded = !this.isExpanded;
  }
  
  public void Reset(){	
    var child = transform.Find("BaseInfoContainer/BaseInfoIcon").gameObject;
    panel.baseInfoIcon = child.GetComponent<UISprite>();
    child = transform.Find("BaseInfoContainer/BaseInfoTitle").gameObject;
    panel.baseInfoTitle = child.GetComponent<UILabel>();
    child = transform.Find("BaseInfoContainer/BaseInfoCount").gameObject;
    panel.baseInfoCount = child.GetComponent<UILabel>();
    child = transform.Find("BaseInfoContainer/Btn_expand").gameObject;
    panel.BT_Expand = child.GetComponent<UIButton>();
    panel.BT_Expand.transform.localRotation = Quaternion.identity;
    child = transform.Find("MemberContainer").gameObject;
    panel.memberContainer = child.GetComponent<UIWidget>();
    panel.memberContainer.transform.localScale = new Vector3(1, 0, 1);
    panel.Tween_DetailScale = child.GetComponent<TweenScale>();
    panel.Tween_DetailScale.updateTable = true;
    panel.Tween_DetailScale.from = new Vector3(1,0,1);
    panel.Tween_DetailScale.to = new Vector3(1,1,1);
    panel.Tween_DetailScale.duration = 0.1f;
    panel.Tween_DetailScale.enabled = false;
    child = transform.Find("MemberContainer/MemberBarOrg").gameObject;
    panel.memberBarOrg = child.GetComponent<ChatRoomMemberBar>();
    panel.memberBarOrg.Reset();
    panel.memberBarOrg.gameObject.SetActive(false);
    
    child = transform.Find("BaseInfoContainer/Btn_expand").gameObject;
    panel.Tween_ExpandRotate = child.GetComponent<TweenRotation>();
    panel.Tween_ExpandRotate.from = Vector3.zero;
    panel.Tween_ExpandRotate.to = new Vector3(0f, 0f, -90f);
    panel.Tween_ExpandRotate.duration = 0.1f;
    panel.Tween_ExpandRotate.enabled = false;
  }
}
