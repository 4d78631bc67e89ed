/*
 * Lists in two tabs the chat rooms that invited the player and the rooms the player applied to.
 * OnShow opens the invite tab and subscribes to room database events, and OnHide removes the same
 * three handlers. Any room change rebuilds the whole current tab: ClearContent destroys every grid
 * child, then FeedInvite or FeedApply clones a template row for each room and lays the grid out
 * again. _currentTab tells Refresh which tab to rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using DB;
using UI;

public class ChatRoomApplyOrInvitePopup : Popup
{
	public class Parameter : PopupParameter
	{

	}

	public const string POPUP_TYPE = "Chat/ChatRoomApplyOrInvitePopup";

	public PageTabsMonitor tabs;
	public ChatRoomInviteRender inviteRender;
	public ChatRoomApplyRender applyRender;
	public UIGrid contentGrid;
	public UIScrollView scrollView;
	public UILabel emptyContent;
	public GameObject inviteSymbol;
	public GameObject applySymbol;

	/// <summary>
	/// 0 is the invite tab and 1 is the apply tab.
	/// </summary>
	private int _currentTab;

	#region Override methods
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		OnInviteTabClick();
		
		DBManager.inst.DB_room.onMemberUpdated += OnRoomChanged;
		DBManager.inst.DB_room.onDataRemoved += OnRoomRemoved;
		DBManager.inst.DB_room.onDataCreated += OnRoomAdded;
		// Each time the grid finishes a layout, the scroll view snaps back to its start.
		contentGrid.onReposition = delegate() {
			scrollView.ResetPosition();
		};
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		DBManager.inst.DB_room.onMemberUpdated -= OnRoomChanged;
		DBManager.inst.DB_room.onDataRemoved -= OnRoomRemoved;
		DBManager.inst.DB_room.onDataCreated -= OnRoomAdded;
	}
	#endregion
	
	public void OnCloseClick()
	{
		UIManager.inst.ClosePopup(ID);
	}

	public void OnInviteTabClick()
	{
		_currentTab = 0;
		tabs.SetCurrentTab(_currentTab);
		ClearContent();
		FeedInvite(ChatRoomManager.InvitingRooms());
		// The invite badge shows whenever any invitation exists, whichever tab is open, and the
		// apply badge is cleared.
		inviteSymbol.SetActive(ChatRoomManager.HasInviting());
		applySymbol.SetActive(false);
	}

	public void OnApplyTabClick()
	{
		_currentTab = 1;
		tabs.SetCurrentTab(_currentTab);
		ClearContent();
		FeedApply(ChatRoomManager.ApplyingRooms());
		inviteSymbol.SetActive(ChatRoomManager.HasInviting());
		applySymbol.SetActive(false);
	}

	private void FeedInvite(List<ChatRoomData> datas)
	{
		scrollView.ResetPosition();
		foreach (ChatRoomData data in datas)
		{
			// A room with no owner member gets no row, because the row reads the owner's portrait.
			if (data.GetOwnerMember() == null)
				continue;
			GameObject newItem = NGUITools.AddChild(contentGrid.gameObject, inviteRender.gameObject);
			ChatRoomInviteRender render = newItem.GetComponent<ChatRoomInviteRender>();
			render.Feed(data);
			newItem.SetActive(true);
		}
		contentGrid.Reposition();

        // The scroll view is reset again after 0.01 seconds, once the grid has settled.
        Utils.ExecuteInSecs(0.01f, () =>
        {
            scrollView.ResetPosition();
        });
		emptyContent.gameObject.SetActive(datas.Count == 0);
        emptyContent.text = Utils.XLAT("placeholder_chat_no_invitations_description");
	}

	private void FeedApply(List<ChatRoomData> datas)
	{
		scrollView.ResetPosition();
		foreach (ChatRoomData data in datas)
		{
			if (data.GetOwnerMember() == null)
				continue;
			GameObject newItem = NGUITools.AddChild(contentGrid.gameObject, applyRender.gameObject);
			ChatRoomApplyRender render = newItem.GetComponent<ChatRoomApplyRender>();
			render.Feed(data);
			newItem.SetActive(true);
		}
		contentGrid.Reposition();
		
        Utils.ExecuteInSecs(0.01f, () =>
        {
            scrollView.ResetPosition();
        });
		emptyContent.gameObject.SetActive(datas.Count == 0);
        emptyContent.text = Utils.XLAT("placeholder_chat_no_applications_description");
	}

	private void ClearContent()
	{
       // Children are destroyed from last to first, so the remaining indices stay valid even if
       // each child is detached at once.
       for (int i = contentGrid.transform.childCount - 1; i >= 0; i--)
        {
            NGUITools.Destroy(contentGrid.transform.GetChild(i).gameObject);
        }
	}

	private void OnRoomChanged(long roomId, long uid)
	{
		Refresh();
	}
	
	private void OnRoomAdded(long roomId)
	{
		Refresh();
	}
	
	private void OnRoomRemoved()
	{
		Refresh();
	}
	
	private void Refresh()
	{
		// Any value other than 0 rebuilds the apply tab.
		if (_currentTab == 0)
		{
			OnInviteTabClick();
		}
		else
		{
			OnApplyTabClick();
		}
	}
}
