/*
 * Runs the alliance window as three pages (overview, members, manage) switched by the toggles in
 * mTabs. OnOpen hides every page, turns on the requested tab (tab 0 if there is no parameter) and
 * shows its page. It then subscribes to alliance server pushes, march and rally database events
 * and invite/apply changes. Most of these events lead to RefreshInfo. Leave and disband pushes can
 * close the window, and invite/apply changes update the badge. OnClose removes the same handlers,
 * and the remaining public methods are button callbacks that open other dialogs or popups, some
 * only after a server request returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class AllianceDlg : UI.Dialog
{
	/// <summary>
	/// OnOpen uses selectedIndex directly as an index into mTabs, so it must be between 0 and
	/// mTabs.Length - 1.
	/// </summary>
	public class Parameter : DialogParameter
	{
		public int selectedIndex;
	}

	public AllianceOverviewPage mOverviewRoot;
	public AllianceMemberPage mMemberRoot;
	public AllianceManagePage mManageRoot;

	/// <summary>
	/// Tab position picks the page in OnTabSelected: 0 is overview, 1 is members, 2 is manage.
	/// </summary>
	public UIToggle[] mTabs;

	public GameObject m_Badge;

	/// <summary>
	/// Index of the page now shown, with -1 meaning none yet. OnTabSelected compares against it to
	/// skip a show/hide it has already done.
	/// </summary>
	private int m_SelectedIndex = -1;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);

		Parameter parameter = orgParam as Parameter;

		mOverviewRoot.HidePage();
		mMemberRoot.HidePage();
		mManageRoot.HidePage();

		m_Badge.SetActive(false);

		// Resetting to -1 stops OnTabSelected from returning early when the same tab as the last
		// opening is chosen. Without it, the page hidden just above would stay hidden.
		m_SelectedIndex = -1;

		mTabs[parameter != null ? parameter.selectedIndex : 0].Set(true);
		OnTabSelected();

		// Handlers are added after the first page is shown. OnClose must remove every one of them,
		// or the manager and database events would keep calling into this closed dialog.
		RegisterListener();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		mOverviewRoot.HidePage();
		mMemberRoot.HidePage();
		mManageRoot.HidePage();

		UnregisterListener();
	}

	private void RegisterListener()
	{
		// Join, rank, modify, highlord, level and help pushes all go to OnServerPushUpdate. Only
		// leave and disband have their own handlers.
		AllianceManager.Instance.onPushJoin += OnServerPushUpdate;
		AllianceManager.Instance.onPushLeave += OnServerPushLeave;
		AllianceManager.Instance.onPushDisban += OnServerDisband;
		AllianceManager.Instance.onPushSetRank += OnServerPushUpdate;
		AllianceManager.Instance.onPushModify += OnServerPushUpdate;
		AllianceManager.Instance.onPushTransferHighlord += OnServerPushUpdate;
		AllianceManager.Instance.onPushLevelUpgrade += OnServerPushUpdate;
		AllianceManager.Instance.onPushHelpRequest += OnServerPushUpdate;
		AllianceManager.Instance.onPushHelpResponse += OnServerPushUpdate;
		AllianceManager.Instance.onPushHelpComplete += OnServerPushUpdate;
		AllianceManager.Instance.onPushEmpowerTempHighlord += OnServerPushUpdate;
		AllianceManager.Instance.onPushRevokeTempHighlord += OnServerPushUpdate;
		AllianceManager.Instance.onPushTempHighlordTimeup += OnServerPushUpdate;

		DBManager.inst.DB_March.onDataCreate += OnWarCreate;
		DBManager.inst.DB_March.onDataRemoved += OnWarRemoved;
		DBManager.inst.DB_March.onDataUpdate += OnWarUpdated;

		DBManager.inst.DB_Rally.onRallyDataCreated += OnWarCreate;
		DBManager.inst.DB_Rally.onRallyDataRemoved += OnWarRemoved;

		DBManager.inst.DB_AllianceInviteApply.onDataChanged += OnInviteApplyChanged;
		// Removals call UpdateBadge directly, with no alliance check. Changes go through
		// OnInviteApplyChanged, which filters by alliance id.
		DBManager.inst.DB_AllianceInviteApply.onDataRemoved += UpdateBadge;
	}

	private void UnregisterListener()
	{
		AllianceManager.Instance.onPushJoin -= OnServerPushUpdate;
		AllianceManager.Instance.onPushLeave -= OnServerPushLeave;
		AllianceManager.Instance.onPushDisban -= OnServerDisband;
		AllianceManager.Instance.onPushSetRank -= OnServerPushUpdate;
		AllianceManager.Instance.onPushModify -= OnServerPushUpdate;
		AllianceManager.Instance.onPushTransferHighlord -= OnServerPushUpdate;
		AllianceManager.Instance.onPushLevelUpgrade -= OnServerPushUpdate;
		AllianceManager.Instance.onPushHelpRequest -= OnServerPushUpdate;
		AllianceManager.Instance.onPushHelpResponse -= OnServerPushUpdate;
		AllianceManager.Instance.onPushHelpComplete -= OnServerPushUpdate;
		AllianceManager.Instance.onPushEmpowerTempHighlord -= OnServerPushUpdate;
		AllianceManager.Instance.onPushRevokeTempHighlord -= OnServerPushUpdate;
		AllianceManager.Instance.onPushTempHighlordTimeup -= OnServerPushUpdate;

		DBManager.inst.DB_March.onDataCreate -= OnWarCreate;
		DBManager.inst.DB_March.onDataRemoved -= OnWarRemoved;
		DBManager.inst.DB_March.onDataUpdate -= OnWarUpdated;

		DBManager.inst.DB_Rally.onRallyDataCreated -= OnWarCreate;
		DBManager.inst.DB_Rally.onRallyDataRemoved -= OnWarRemoved;

		DBManager.inst.DB_AllianceInviteApply.onDataChanged -= OnInviteApplyChanged;
		DBManager.inst.DB_AllianceInviteApply.onDataRemoved -= UpdateBadge;
	}

	/// <summary>
	/// The march and rally handlers ignore which record changed and refresh both pages in full.
	/// </summary>
	private void OnWarCreate(long id)
	{
		RefreshInfo();
	}

	private void OnWarUpdated(long id)
	{
		RefreshInfo();
	}

	private void OnWarRemoved()
	{
		RefreshInfo();
	}

	/// <summary>
	/// Only records for the player's own alliance affect the badge.
	/// </summary>
	private void OnInviteApplyChanged(long uid, long allianceId)
	{
		if (allianceId == PlayerData.inst.allianceId)
		{
			UpdateBadge();
		}
	}

	private void OnServerPushUpdate(object data)
	{
		RefreshInfo();
	}

	private void UpdateBadge()
	{
		// Looks up the player's own member record by uid in the cached alliance data.
		AllianceMemberData self = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);

		// The badge shows only for a member whose title is 4 or higher while an application to the
		// alliance exists. For example, title 3 hides it no matter what, and a player missing from
		// the member list also hides it.
		if (self != null && self.title >= 4)
		{
			bool isApplied = DBManager.inst.DB_AllianceInviteApply.IsApplied(PlayerData.inst.allianceId);
			m_Badge.SetActive(isApplied);
		}
		else
		{
			m_Badge.SetActive(false);
		}
	}

	private void OnServerPushLeave(object data)
	{
		// Unity's overloaded bool test is false once the object has been destroyed, so a push
		// arriving after that does nothing.
		if (gameObject)
		{
			// An alliance id of 0 means the player is no longer in any alliance, so the window
			// closes. Otherwise some other member left, and the pages only refresh.
			if (PlayerData.inst.allianceId == 0)
			{
				OnDlgClosePressed();
			}
			else
			{
				RefreshInfo();
			}
		}
	}

	private void OnServerDisband(object data)
	{
		OnDlgClosePressed();
	}

	private int GetSelectedIndex()
	{
		// Returns the first toggle whose value is on, or -1 when none is on.
		for (int i = 0; i < mTabs.Length; ++i)
		{
			if (mTabs[i].value)
			{
				return i;
			}
		}
		return -1;
	}

	public void OnTabSelected()
	{
		// Example: opening with selectedIndex 1 gives i = 1 against the stored -1, so the member
		// page shows and 1 is stored. Asking again for tab 1 returns here with no change.
		int i = GetSelectedIndex();
		if (i == m_SelectedIndex)
		{
			return;
		}

		// An index outside 0 to 2, such as -1, matches no case and shows no page, but it is still
		// stored below.
		switch (i)
		{
			case 0:
				{
					// Only the overview page is given a callback, UpdateBadge, through ShowPage.
					mOverviewRoot.ShowPage(UpdateBadge);

					mMemberRoot.HidePage();
					mManageRoot.HidePage();
				}
				break;
			case 1:
				{
					mOverviewRoot.HidePage();

					mMemberRoot.ShowPage();

					mManageRoot.HidePage();
				}
				break;
			case 2:
				{
					mOverviewRoot.HidePage();
					mMemberRoot.HidePage();

					mManageRoot.ShowPage();
				}
				break;
		}

		m_SelectedIndex = i;
	}

	public void OnDlgClosePressed()
	{
		UIManager.inst.CloseDlg();
	}

	public void OnDisbandBtnPressed()
	{
		MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
		parameter.title = ScriptLocalization.Get("alliance_disband_alliance_title", true);
		parameter.content = ScriptLocalization.Get("alliance_disband_alliance_description", true);
		parameter.yes = ScriptLocalization.Get("id_uppercase_yes", true);
		parameter.no = ScriptLocalization.Get("id_uppercase_no", true);
		// Only the yes button starts the disband. A null noCallback makes "no" just close the box.
		parameter.yesCallback = () => { OnDisbanConfirm(); };
		parameter.noCallback = null;
		UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
	}

	private void OnDisbanConfirm()
	{
		// The name is read before the request, so the toast uses the value held at confirm time,
		// whatever the alliance data holds when the callback runs.
		string allianceName = PlayerData.inst.allianceData.allianceName;
		AllianceManager.Instance.DisbanAlliance(PlayerData.inst.allianceId, delegate (bool ret, object data)
			{
				// On failure nothing is shown and the window stays open.
				if (ret)
				{
					Dictionary<string, string> para = new Dictionary<string, string>();
					para["Alliance_Name"] = allianceName;
					ToastData td = ConfigManager.inst.DB_Toast.GetData("toast_alliance_disband");
					ToastArgs ta = new ToastArgs(td, para);
					ToastManager.Instance.AddToast("BASIC_TOAST", ta);
					OnDlgClosePressed();
				}
			});
	}

	public void OnDonationPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceTechDlg", null);
	}

	public void OnCityPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceCityDlg", null);
	}

	public void OnMainShopBtnPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceStore", null);
	}

	public void OnMailPressed()
	{
		Hashtable data = new Hashtable();
		data["alliance_id"] = PlayerData.inst.allianceId;
		// Member info is fetched from the server first. The recipient list is built in the
		// callback from the cached alliance, whatever ret says.
		MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(data, (ret, d) =>
		{
			List<string> toUsers = new List<string>();
			AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
			AllianceMembersContainer members = allianceData.members;
			using (var itor = members.datas.GetEnumerator())
			{
				while (itor.MoveNext())
				{
					// DB_User must have a record for every member uid, because u is used without a
					// null check.
					UserData u = DBManager.inst.DB_User.Get(itor.Current.Value.uid);
					if (u.uid == PlayerData.inst.uid)
						continue;
					// Members with status -1 are left out, as is the player.
					if (itor.Current.Value.status == -1)
						continue;
					toUsers.Add(u.userName);
				}
			}

			PlayerData.inst.mail.SendAllianceMail(PlayerData.inst.allianceId, toUsers);
		}, true);
	}

	public void OnBoardPressed()
	{
		AllianceBoardDialog.Parameter parameter = new AllianceBoardDialog.Parameter();
		parameter.allianceData = PlayerData.inst.allianceData;
		UIManager.inst.OpenDlg("Alliance/AllianceBoardDialog", parameter);
	}

	public void OnMainHelpBtnPressed()
	{
		AllianceHelpRequestDlg.Parameter parameter = new AllianceHelpRequestDlg.Parameter();
		parameter.showBack = true;
		UIManager.inst.OpenDlg("Alliance/AllianceHelpRequestsDlg", parameter);
	}

	public void OnMainReinforcementsBtnPressed()
	{
		UIManager.inst.OpenDlg("EmbassyDlg", null);
	}

	public void OnMainWarRallyBtnPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceWarMainDlg", null);
	}

	public void OnSummaryJoinAllianceBtnPressed()
	{
		OnComingSoon();
	}

	public void OnViewAlliancePressed()
	{
		AllianceJoinAndApplyDialog.Parameter parameter = new AllianceJoinAndApplyDialog.Parameter();
		parameter.allianceData = PlayerData.inst.allianceData;
		parameter.justView = true;
		UIManager.inst.OpenDlg("Alliance/AllianceJoinAndApplyDialog", parameter);
	}

	/// <summary>
	/// Only the overview and manage pages are updated; the member page is not. Any exception is
	/// caught and ignored, so a throw from the overview update also skips the manage update.
	/// </summary>
	void RefreshInfo()
	{
		try
		{
			mOverviewRoot.UpdatePage();
			mManageRoot.UpdatePage();
		}
		catch
		{

		}
	}

	public void OnComingSoon()
	{
		Utils.PopUpCommingSoon();
	}

	public void OnInviteBtnPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceInviteDialog", null);
	}

	public void OnLeaveAllianceBtnPressed()
	{
		AllianceData allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
		// The alliance creator cannot leave and only sees a 4-second toast.
		if (allianceData.creatorId == PlayerData.inst.uid)
		{
			string content = ScriptLocalization.Get("toast_alliance_leader_cannot_leave", true);
			UIManager.inst.toast.Show(content, null, 4f, false);
		}
		else
		{
			// Instantiates the leave prefab as a child of the object at "/UIManager/UI Root",
			// which must exist.
			var dlg = NGUITools.AddChild(GameObject.Find("/UIManager/UI Root"), AssetManager.Instance.HandyLoad("Prefab/UI/Dialogs/Alliance/AllianceLeaveDlg", null) as GameObject).GetComponent<LeaveAllianceDlg>();
			// The callback destroys the leave dialog in every case. This window closes only when
			// leftAlliance is true.
			dlg.Show(allianceData, (leftAlliance) =>
				{
					Destroy(dlg.gameObject);
					if (leftAlliance)
					{
						OnDlgClosePressed();
					}
				});
		}
	}

	public void OnBlockListBtnPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceBlockingDlg", null);
	}

	/// <summary>
	/// 打开修改联盟名字、标签、简称的弹出框
	/// </summary>
	public void OnEditNameBtnPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceCustomizeDialog", null);
	}

	public void OnViewRanksBtnPressed()
	{
		UIManager.inst.OpenPopup("Alliance/AllianceRankPrivilegePopup", null);
	}

	public void OnDiplomacyBtnPressed()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceDiplomacyDlg", null);
	}

	/// <summary>
	/// 转让盟主
	/// </summary>
	public void OnTransferLeadershipBtnPressed()
	{
		Hashtable data = new Hashtable();
		data["alliance_id"] = PlayerData.inst.allianceId;
		// The transfer dialog opens after the member-info reply arrives, whether or not the
		// request succeeded.
		MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(data, (ret, d) =>
		{
			UIManager.inst.OpenDlg("Alliance/AllianceTransferLeadershipDlg", null);
		}, true);
	}

	public void OnDonateRanking()
	{
		UIManager.inst.OpenPopup("AllianceTech/AllianceTechDonateRankPop", null);
	}

	public void OnUsurpBtnPressed()
	{
		MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
		parameter.yesCallback = () => { OnUsurpConfirm(); };
		parameter.noCallback = null;
		AllianceUsurpPopup popup = UIManager.inst.OpenPopup("Alliance/AllianceUsurpPopup", parameter) as AllianceUsurpPopup;
		// The popup shows a price of 1000. OnUsurpConfirm checks the same 1000 on its own, so both
		// numbers must be kept equal.
		Utils.SetPriceToLabel(popup.goldLabel, 1000);
	}

	private void OnUsurpConfirm()
	{
		int price = 1000;
		PlayerData playerdata = PlayerData.inst;
		// Example: 999 currency shows the not-enough-gold tip and sends nothing, while 1000 sends
		// the request.
		if (playerdata.hostPlayer.Currency < price)
		{
			Utils.ShowNotEnoughGoldTip();
		}
		else
		{
			Hashtable hs = new Hashtable();
			MessageHub.inst.GetPortByAction("Alliance:applyForHighlord").SendRequest(hs, (bool ret, object data) =>
				{
					if (ret)
					{
						ChatMessageManager.SendUsurpAllianceMessage();
						// OnTabSelected re-shows a page only if the toggled tab now differs from
						// m_SelectedIndex; otherwise it returns at once.
						OnTabSelected();
					}
				}, true);
		}
	}

	public void OnButtonAllianceChestClicked()
	{
		UIManager.inst.OpenDlg("AllianceChest/AllianceChestDialog", null);
	}

	public void OnViewLogBtnPressed()
	{
		UIManager.inst.OpenPopup("Alliance/AllianceLogPopup", null);
	}
}
