/*
 * Shows one row of an alliance diplomacy invitation and turns its buttons into confirmation popups
 * that report the chosen action to the owner. SetDetails must run first: it fills the labels,
 * stores the alliance id and the callback, and decides whether accept and deny are visible. Each
 * OnAsk method loads the row's current icon and name into its popup and shows it. The popup's yes
 * button then calls the matching On...BtnPressed method, which closes every popup and passes the
 * alliance id and action to the stored callback. OnInfo fetches the alliance details from the
 * server and opens the detail dialog.
 */
using UnityEngine;
using System.Collections;
using DB;
using UI;

public class AllianceDiplomacyInviteItem : MonoBehaviour
{
	public UISprite 	mAllianceIcon;
	public UILabel 		mAllianceName;
	public UILabel		mAllianceMemeberCount;
	public UILabel		mAllianceGiftLevel;
	public UILabel		mAlliancePower;
	public UISprite     mRelationIcon;
	
	public GameObject	mAcceptBtn;
	public GameObject	mDenyBtn;
	
	public AllianceDiplomacyInvitePopup		mAcceptInvitePopup;
	public AllianceDiplomacyInvitePopup		mDenyInvitePopup;
	public AllianceDiplomacyInvitePopup		mRevokeInvitePopup;
	
	/// <summary>
	/// Stays -1 until SetDetails runs; OnInfo and every action callback send whatever id is stored
	/// here.
	/// </summary>
	private int				_allianceID = -1;
	private System.Action<int, DiplomacyInviteAction> onActionSelected;
    
    public enum DiplomacyInviteAction
    {
        ACCEPT,
        DENY,
		MAKE_ENEMY,
		REVOKE
    }

	/// <summary>
	/// Member count, gift level and power arrive as ready-made strings and are shown as given. The
	/// diplomacy string is used directly as the relation sprite name, and maxMemberCount, level and
	/// levelPercent are not read here.
	/// </summary>
	public void SetDetails(bool bSent, int ID, string iconName, string allianceName, string allianceTag, string memberCount, string maxMemberCount, string giftLevel, string power, string level, float levelPercent, string diplomacy, System.Action<int, DiplomacyInviteAction> onActionSelected)
	{
		_allianceID = ID;
		mAllianceIcon.spriteName = iconName;
		mAllianceName.text = string.Format("({0}) {1}", allianceTag, allianceName);
		mAllianceMemeberCount.text = Utils.XLAT("MEMBERS") + ": " + memberCount;
		mAllianceGiftLevel.text = Utils.XLAT("GIFT LEVEL") + ": " + giftLevel;
		mAlliancePower.text = power;

		mRelationIcon.spriteName = diplomacy;

        if (bSent)
        {
	        mAcceptBtn.SetActive(false);
	        mDenyBtn.SetActive(false);   
        }
        else
        {
	        mAcceptBtn.SetActive(true);
	        mDenyBtn.SetActive(true);   
        }
        
        this.onActionSelected = onActionSelected;
        
        // Visibility is decided in two passes: first the bSent branch above, then this rank check.
        // The check hides both buttons for anyone whose title in the player's own alliance is not
        // Leader, so the buttons show only for a leader when bSent is false.
        var data = DBManager.inst.DB_Alliance.Get( PlayerData.inst.allianceId );
        var member = data.members.Get( PlayerData.inst.uid );

        if (member.title != (int)AllianceRank.Leader)
        {
	        mAcceptBtn.SetActive(false);
	        mDenyBtn.SetActive(false);   
        }
	}
	
	public void OnAskAccept()
	{
		mAcceptInvitePopup.SetDetails(mAllianceIcon.spriteName, mAllianceName.text, OnAcceptBtnPressed, CancelPopup, null);
		mAcceptInvitePopup.gameObject.SetActive( true );	
	}
	
	public void OnAskDeny()
	{
		mDenyInvitePopup.SetDetails(mAllianceIcon.spriteName, mAllianceName.text, OnDenyBtnPressed, CancelPopup, null);
		mDenyInvitePopup.gameObject.SetActive( true );	
	}
	
	public void OnAskDenyEnemy()
	{
	}
	
	public void OnAskRevoke()
	{
		mRevokeInvitePopup.SetDetails(mAllianceIcon.spriteName, mAllianceName.text, OnRevokeBtnPressed, CancelPopup, null);
		mRevokeInvitePopup.gameObject.SetActive( true );	
	}
	
	public void OnMsgLeader()
	{
	}
	
	public void OnInfo()
	{
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = _allianceID;

        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (bool ret, object data) =>
        {
            if (ret == true)
            {
                AllianceJoinAndApplyDialog.Parameter p = new AllianceJoinAndApplyDialog.Parameter();
                p.allianceData = DBManager.inst.DB_Alliance.Get(_allianceID);
                p.justView = PlayerData.inst.allianceId > 0;
                UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog", (UIControler.UIParameter)p, true, true, true);
            }
        }, true);
	}
	
	/// <summary>
	/// Called by the accept popup's yes button. The popups are closed before the callback runs, so
	/// they are already hidden if the owner rebuilds the list in response.
	/// </summary>
	public void OnAcceptBtnPressed()
	{
		CancelPopup();	
		
		if (onActionSelected != null)
            onActionSelected(_allianceID, DiplomacyInviteAction.ACCEPT);
	}
	
	public void OnDenyBtnPressed()
	{
		CancelPopup();
		
		if (onActionSelected != null)
            onActionSelected(_allianceID, DiplomacyInviteAction.DENY);
	}
	
	public void OnRevokeBtnPressed()
	{
		CancelPopup();	
		
		if (onActionSelected != null)
            onActionSelected(_allianceID, DiplomacyInviteAction.REVOKE);
	}
	
	/// <summary>
	/// Hides all three popups whichever one is open; it is also passed to each popup as its no
	/// handler.
	/// </summary>
	public void CancelPopup()
	{
		mAcceptInvitePopup.gameObject.SetActive( false );
		mDenyInvitePopup.gameObject.SetActive( false );
		mRevokeInvitePopup.gameObject.SetActive( false );
	}
}
