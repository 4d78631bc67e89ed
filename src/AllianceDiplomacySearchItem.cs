/*
 * Shows one alliance in a diplomacy search list and lets a leader switch its relation among
 * friend, neutral and enemy through three tabs. SetDetails stores the alliance data, fills the
 * labels, and selects the tab that matches the diplomacy bit flags before the tab handler is
 * attached. Picking a tab opens the matching confirmation popup. Confirming reports the alliance
 * id and chosen action to the stored callback, while cancelling puts the tab back to the state
 * recorded by SetDetails. OnInfo loads full alliance details from the server and opens the detail
 * dialog.
 */
using UnityEngine;
using System.Collections;
using DB;
using UI;

public class AllianceDiplomacySearchItem : MonoBehaviour
{
	public UISprite 	mAllianceIcon;
	public UILabel 		mAllianceName;
	public UILabel		mAllianceMemeberCount;
	public UILabel		mAllianceGiftLevel;
	
	public PageTabsMonitor mTabs;
	
	public AllianceDiplomacyEnemyPopup		mMakeEnemyPopup;
	public AllianceDiplomacyFriendPopup		mMakeFriendPopup;
	public AllianceDiplomacyNeutralPopup	mMakeNeutralPopup;
	
	public UILabel	mFriendBtnLabel;
	
	/// <summary>
	/// True while a friendship request is waiting; while set, selecting tab 0 opens no friend
	/// popup.
	/// </summary>
	public bool mPendingFriend;
	
	public GameObject mFriendBtn;
	public GameObject mNeutralBtn;
	public GameObject mEnemyBtn;
	
	private int				m_AllianceID = -1;
	
	/// <summary>
	/// Tab index for the relation shown by the last SetDetails call: 0 friend, 1 neutral, 2 enemy.
	/// All three cancel handlers move the tabs back to it.
	/// </summary>
	private int				m_LastDiplomacyState = -1;
	
	private string			m_Tag;
	private string			m_Name;
	private long			m_Power;
	private int				m_MemberCount;
	private int				m_MemberLimit;
	private int				m_GiftPoints;
	private int				m_Symbol;
	
	private System.Action<int, DiplomacyAction> onStateChanged;
	
	public enum DiplomacyAction
    {
        FRIEND,
        NEUTRAL,
        ENEMY
    }
	
	public long allianceId
	{
		get
		{
			return m_AllianceID;
		}
	}

	public void SetDetails(int ID, int allianceSymbol, string allianceName, string allianceTag, int memberCount, int maxMemberCount, int giftPoints, long power, int level, float levelPercent, int diplomacy, System.Action<int, DiplomacyAction> onStateChanged)
	{
		// The handler is removed before any tab is set and added back at the end. Tab changes made
		// during setup therefore cannot reach OnTabSelected, and repeated calls leave exactly one
		// subscription.
		mTabs.onTabSelected -= OnTabSelected;
		
		m_AllianceID = ID;
		
		m_Tag	= allianceTag;
		m_Name	= allianceName;
		m_Power	= power;
		m_MemberCount = memberCount;
		m_MemberLimit = maxMemberCount;
		m_GiftPoints  = giftPoints;
		m_Symbol  = allianceSymbol;
		
		this.onStateChanged = onStateChanged;

		mAllianceIcon.spriteName = "shield_" + allianceSymbol.ToString();
		mAllianceName.text = string.Format("({0}) {1}", allianceTag, allianceName);
		mAllianceMemeberCount.text = Utils.XLAT("MEMBERS") + ": " + memberCount.ToString() + " / " + maxMemberCount.ToString();
		int _level = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints(giftPoints);
		mAllianceGiftLevel.text = Utils.XLAT("GIFT LEVEL") + ": " + _level;
		
		// The friend bit (1) is checked before the enemy bit (2); with neither bit set the neutral
		// tab is chosen. For example, diplomacy 5 has bits 1 and 4 set: tab 0 is selected, then
		// the pending check below sets the label to WAITING and disables the friend button.
		if ((diplomacy & 0x1) > 0) // Friend
		{
			mTabs.SetCurrentTab(0, true);
			m_LastDiplomacyState = 0;
			
			mFriendBtnLabel.text = "FRIEND";
			UIButton btn = mFriendBtn.GetComponent<UIButton>();
			btn.isEnabled = true;
		}
		else
		if ((diplomacy & 0x2) > 0) // Enemy
		{
			mTabs.SetCurrentTab(2, true);
			m_LastDiplomacyState = 2;
		}
		else // None 
		{
			mTabs.SetCurrentTab(1, true);
			m_LastDiplomacyState = 1;
		}
		
		// Bit 4 is tested independently of the relation bits, and it overrides the friend label
		// and button state set above.
		if ((diplomacy & 0x4) > 0) 
		{
			mPendingFriend = true;
			mFriendBtnLabel.text = "WAITING";
			UIButton btn = mFriendBtn.GetComponent<UIButton>();
			btn.isEnabled = false;
		}
		else
		{
			mPendingFriend = false;
			mFriendBtnLabel.text = "FRIEND";
			UIButton btn = mFriendBtn.GetComponent<UIButton>();
			btn.isEnabled = true;
		}
		
		mTabs.onTabSelected += OnTabSelected;
		
        var data = DBManager.inst.DB_Alliance.Get( PlayerData.inst.allianceId );
        var member = data.members.Get( PlayerData.inst.uid );
		// Non-leaders still see the current relation on the tabs, but the tab buttons are hidden
		// so they cannot change it.
		if (member.title != (int)AllianceRank.Leader)
		{
			mTabs.HideAllButtons();
		}
	}
	
	/// <summary>
	/// Indexes match the tab order used in SetDetails. Each case passes this row's confirm and
	/// cancel handlers to its popup.
	/// </summary>
	private void OnTabSelected(int index)
	{
		switch(index)
		{
			case 0:
				if (!mPendingFriend)
				{
					mMakeFriendPopup.SetDetails(mAllianceIcon.spriteName, mAllianceName.text, OnFriendBtnPressed, CancelFriendPopup);
					mMakeFriendPopup.gameObject.SetActive( true );	
				}
				break;
				
			case 1:
				mMakeNeutralPopup.SetDetails(mAllianceIcon.spriteName, mAllianceName.text, OnNeutralBtnPressed, CancelNeutralPopup);
				mMakeNeutralPopup.gameObject.SetActive( true );	
				break;
				
			case 2:
				mMakeEnemyPopup.SetDetails(mAllianceIcon.spriteName, mAllianceName.text, OnEnemyBtnPressed, CancelEnemyPopup);
				mMakeEnemyPopup.gameObject.SetActive( true );
				break;
		}
	}

	public void OnFriendBtnPressed()
	{		
		mMakeFriendPopup.gameObject.SetActive( false );
		
		if (onStateChanged != null)
            onStateChanged(m_AllianceID, DiplomacyAction.FRIEND);
	}
	
	/// <summary>
	/// The pending flag and label are reset only when a callback is set, and before it runs. The
	/// friend button's enabled state is left unchanged.
	/// </summary>
	public void OnNeutralBtnPressed()
	{
		mMakeNeutralPopup.gameObject.SetActive( false );
		
		if (onStateChanged != null)
		{
			mPendingFriend = false;
			mFriendBtnLabel.text = "FRIEND";
            onStateChanged(m_AllianceID, DiplomacyAction.NEUTRAL);
		}
	}
	
	public void OnEnemyBtnPressed()
	{
		mMakeEnemyPopup.gameObject.SetActive( false );
		
		if (onStateChanged != null)
		{
			mPendingFriend = false;
			mFriendBtnLabel.text = "FRIEND";
            onStateChanged(m_AllianceID, DiplomacyAction.ENEMY);
		}
	}
	
	/// <summary>
	/// Cancelling changes no relation, so the tabs are moved back to the index recorded by
	/// SetDetails.
	/// </summary>
	public void CancelEnemyPopup()
	{
		mMakeEnemyPopup.gameObject.SetActive( false );
		
		mTabs.SetCurrentTab(m_LastDiplomacyState, false);
	}
	
	/// <summary>
	/// Like the other cancel handlers, this returns the tabs to the relation recorded by
	/// SetDetails.
	/// </summary>
	public void CancelFriendPopup()
	{
		mMakeFriendPopup.gameObject.SetActive( false );
		
		mTabs.SetCurrentTab(m_LastDiplomacyState, false);
	}
	
	public void CancelNeutralPopup()
	{
		mMakeNeutralPopup.gameObject.SetActive( false );
		
		mTabs.SetCurrentTab(m_LastDiplomacyState, false);
	}
	
	/// <summary>
	/// Sends the alliance id to the server. On success the dialog reads the alliance from the local
	/// DB, and justView is set whenever the player already belongs to an alliance.
	/// </summary>
	public void OnInfo()
	{
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = m_AllianceID;

        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (bool ret, object data) =>
        {
            if (ret == true)
            {
                AllianceJoinAndApplyDialog.Parameter p = new AllianceJoinAndApplyDialog.Parameter();
                p.allianceData = DBManager.inst.DB_Alliance.Get(m_AllianceID);
                p.justView = PlayerData.inst.allianceId > 0;
                UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog", p, true, true, true);
            }
        }, true);
	}
}
