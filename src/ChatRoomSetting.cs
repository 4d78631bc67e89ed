using UnityEngine;
using System;
using DB;

public class ChatRoomSetting : MonoBehaviour {
  [Serializable]
  public class Panel {
    public UILabel title;
    public UILabel welMsgTitle;
    public UILabel welText;
    public UIInput welInput;
    public UnityEngine.BoxCollider welBoxCollider;
    public UISprite privateSwitchSprite;
    public UIButton BT_private;
    public UISprite searchSwitchSprite;
    public UIButton BT_search;
    public UIButton BT_done;
  }
  public class Data {
    public ChatRoomData roomData;
    public ChatRoomMember curMember;
  }
  [SerializeField] Panel panel;
  Data data = new Data();
  
  ///////////////////////////
  private bool _isOpen = false;
  private bool isOpen {
    get { return _isOpen; }
    set {
      _isOpen = value;
      if (value) {
        panel.privateSwitchSprite.spriteName = "slider_01";
      } else {
        panel.privateSwitchSprite.spriteName = "slider_02";
      }
    }
  }
  private bool _isSearched = false;
  private bool isSearched {
    get { return _isSearched; }
    set {
      _isSearched = value;
      if (value) {
        panel.searchSwitchSprite.spriteName = "slider_01";
      } else {
        panel.searchSwitchSprite.spriteName = "slider_02";
      }
    }
  }
  public void Setup(ChatRoomData roomData) {
    data.roomData = roomData;
    isOpen = data.roomData.isOpen;
    isSearched = data.roomData.isSearch;
    foreach (var mem in roomData.members.Values) {
      if (mem.uid == PlayerData.inst.uid) {
        data.curMember = mem;
      }
    }
    if ((int)data.curMember.title > 3) {
      panel.title.text = Utils.XLAT("chat_uppercase_settings_title");
      panel.welInput.enabled = true;
      panel.welBoxCollider.enabled = true;
      panel.BT_private.enabled = true;
      panel.BT_search.enabled = true;
    } else {
      panel.title.text = Utils.XLAT("chat_view_welcome_message_settings_title");
      panel.welInput.enabled = false;
      panel.welBoxCollider.enabled = false;
      panel.BT_private.enabled = false;
      panel.BT_search.enabled = false;
    }
    panel.welInput.value = string.Empty;
    panel.welText.text = data.roomData.roomTitle;
  }

  public void OnOpenClick() {
    isOpen = !isOpen;
  }
  public void OnSearchClick() {
    isSearched = !isSearched;
  }
  public void OnDoneClick() {
    if ((int)data.curMember.title > 3) {
      MessageHub.inst.GetPortByAction("Chat:setupRoom").SendRequest(Utils.Hash("room_id", data.roomData.roomId,
        "title", panel.welText.text, "is_open", isOpen ? 1 : 2, "is_search", isSearched ? 1 : 2),
        (bool arg1, object arg2) => {
          if (arg1) {
            UI.UIManager.inst.CloseAllPopup(null);
          }
        }, true);
    }
  }

  public void Reset(){	
    var child = transform.Find("Background/Title_Bar").gameObject;
    panel.title = child.GetComponent<UILabel>();
    child = transform.Find("Welcome_Message_Container/Welcome_Label").gameObject;
    panel.welMsgTitle = child.GetComponent<UILabel>();
    child = transform.Find("Welcome_Message_Container/Top_Header/Input/Text").gameObject;
    panel.welText = child.GetComponent<UILabel>();
    child = transform.Find("Welcome_Message_Container/Top_Header/Input").gameObject;
    panel.welInput = child.GetComponent<UIInput>();
    panel.welBoxCollider = child.GetComponent<UnityEngine.BoxCollider>();
    child = transform.Find("PrivateSetting").gameObject;
    panel.BT_private = child.GetComponent<UIButton>();
    child = transform.Find("PrivateSetting/Switch").gameObject;
    panel.privateSwitchSprite = child.GetComponent<UISprite>();
    child = transform.Find("SearchedSetting").gameObject;
    panel.BT_search = child.GetComponent<UIButton>();
    child = transform.Find("SearchedSetting/Switch").gameObject;
    panel.searchSwitchSprite = child.GetComponent<UISprite>();
    child = transform.Find("Btn_Done").gameObject;
    panel.BT_done = child.GetComponent<UIButton>();
  }
}
