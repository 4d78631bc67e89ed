using UnityEngine;
using System;
using DB;

public class ChatRoomSettingView : MonoBehaviour {
  [Serializable]
  public class Panel {
    public UILabel title;
    public UILabel welMsgTitle;
    public UILabel welText;
    public UIInput welInput;
    public UnityEngine.BoxCollider welBoxCollider;
  }
  public class Data {
    public ChatRoomData roomData;
    public ChatRoomMember curMember;
  }
  [SerializeField] Panel panel;
  Data data = new Data();
  
  ///////////////////////////
  public void Setup(ChatRoomData roomData) {
    data.roomData = roomData;
    panel.title.text = Utils.XLAT("chat_view_welcome_message_settings_title");
    panel.welInput.enabled = false;
    panel.welBoxCollider.enabled = false;
    panel.welInput.value = string.Empty;
    panel.welText.text = data.roomData.roomTitle;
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
  }
}
