using UnityEngine;
using UI;

public class ChatRoomSettingViewPopup : Popup {
  public const string POPUP_TYPE = "Chat/ChatRoomSettingViewPopup";
  public new class Parameter : Popup.PopupParameter {
    public DB.ChatRoomData roomData;
  }
  public ChatRoomSettingView chatRoomSettingView;
  /////////////////////////////
  public override void OnShow(UIControler.UIParameter orgParam) {
    base.OnShow(orgParam);
    chatRoomSettingView.Setup((orgParam as Parameter).roomData);
  }

  public override void OnHide(UIControler.UIParameter orgParam) {
    base.OnHide(orgParam);
  }
  public void OnCloseClick(){
    UIManager.inst.ClosePopup(ID, null);
  }
}
