/*
 * Switches a room panel between its member list and its management list. Setup stores the room id,
 * opens the member tab and hides the settings container. Each tab method sets the four tab markers
 * and sets up only the list it shows, using the stored room id, so Setup must run before either
 * tab is chosen.
 */
using System;
using UnityEngine;
using I2.Loc;
using DB;
using UI;


public class ChatRoomControler : MonoBehaviour
{

    /// <summary>
    /// Holds the room id that both tabs read.
    /// </summary>
    public class Data
    {
        public Int64 roomId;
    }

    [Serializable]
    public class Panel
    {
        public GameObject TAG_MemberSelected;
        public GameObject TAG_MemberUnSelected;
        public GameObject TAG_ManageSelected;
        public GameObject TAG_ManageUnSelected;
        
        public ChatRoomMemberList memberList;
        public ChatRoomManageList manageList;

        public Transform settingContainer;   
    }

    #region Variables
    [SerializeField]
    private Panel panel;
    #endregion

    #region Private Fields
    private Data data = new Data();
    #endregion

    #region Public Functions
    public void Setup(Int64 roomId)
    {
        this.Reset();
        data.roomId = roomId;
        SelectMemeber();
        panel.settingContainer.gameObject.SetActive(false);
    }

    public void SelectMemeber()
    {
        panel.TAG_MemberSelected.SetActive(true);
        panel.TAG_MemberUnSelected.SetActive(false);
        panel.TAG_ManageSelected.SetActive (false);
        panel.TAG_ManageUnSelected.SetActive (true);
        panel.memberList.gameObject.SetActive(true);
        // The member list is set up only after it is activated; the manage tab uses the same
        // order.
        panel.memberList.Setup(data.roomId);
        panel.manageList.gameObject.SetActive(false);
    }

    public void SelectManage()
    {
        panel.TAG_MemberSelected.SetActive(false);
        panel.TAG_MemberUnSelected.SetActive(true);
        panel.TAG_ManageSelected.SetActive (true);
        panel.TAG_ManageUnSelected.SetActive (false);
        panel.memberList.gameObject.SetActive(false);
        panel.manageList.gameObject.SetActive(true);
        // Each tab switch runs Setup again, so the list is rebuilt from the current room id every
        // time it is selected.
        panel.manageList.Setup(data.roomId);
    }

    public void OnMemberTagClick()
    {
        SelectMemeber();
    }

    public void OnManagerTagClick()
    {
        SelectManage();
    }

    public void OnCloseClick()
    {
        // This closes every open popup, not only the one holding this panel.
        UIManager.inst.CloseAllPopup();
    }

    public void Reset()
    {

    }
    #endregion

}
