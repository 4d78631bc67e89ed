using UnityEngine;
using UI;

public class ChatRoomSettingPopup : Popup {
  public const string POPUP_TYPE = "Chat/ChatRoomSettingPopup";
  public new class Parameter : Popup.PopupParameter {
    public DB.ChatRoomData roomData;
  }
  public ChatRoomSetting chatRoomSetting;
  /////////////////////////////
  public override void OnShow(UIControler.UIParameter orgParam) {
    base.OnShow(orgParam);
    chatRoomSetting.Setup((orgParam as Parameter).roomData);
  }

  public override void OnHide(UIControler.UIParameter orgParam) {
    base.OnHide(orgParam);
  }
  public void OnCloseClick(){
    UIManager.inst.ClosePopup(ID, null);
  }
}
