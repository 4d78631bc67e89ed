/*
 * Lists alliance help requests. OnOpen subscribes to help-change, push-leave and leave events,
 * then asks the server for member info and builds the list when the reply arrives. Each rebuild
 * destroys the old rows and clones the prefab once per request: the player's own requests come
 * first, then other players' requests the player can still help with. Leaving the alliance goes
 * back to the previous dialog. OnClose unsubscribes and destroys the rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class AllianceHelpRequestDlg : Dialog
{
	public GameObject m_HelpRequestItemPrefab;
	public GameObject m_NoDataItem;
	public GameObject m_HelpAllButton;
	public UIScrollView m_ScrollView;
	public UITable m_Table;

	/// <summary>
	/// Holds every cloned row. Only ClearData destroys them.
	/// </summary>
	private List<GameObject> m_ItemList = new List<GameObject>();

    public class Parameter : UI.Dialog.DialogParameter
    {
		public bool showBack;
    }

	public void OnCancelPressed()
	{
		UIManager.inst.BackToPreDlg();
	}

	private void OnPushLeave(object data)
	{
		OnHelpChanged();
	}

	private void OnHelpChanged()
	{
		LoadHelpRequests();
	}

	private void OnLeaveAlliance()
	{
		OnCancelPressed();
	}

	private void ClearData()
	{
		foreach (var item in m_ItemList)
		{
			// Destroy is deferred to the end of the frame. Detaching first keeps old rows from
			// still being children when the table repositions in the same frame.
			item.transform.parent = null;
			Destroy(item);
		}
		m_ItemList.Clear();
	}

	private void LoadHelpRequests()
	{
		// Returns without touching the rows while _state reports invalid.
		if (_state.isStatesInvalid)
			return;

		ClearData();
		List<AllianceHelpData> helpable = new List<AllianceHelpData>();
		List<AllianceHelpData> haved = new List<AllianceHelpData>();
		AllianceData allianceData = PlayerData.inst.allianceData;
		if (allianceData != null)
		{
			var ds = allianceData.helps.datas.Values;
			foreach (var d in ds)
			{
				int have = d.GetLogCount();
				// all = available + done, so have < all holds exactly when helpAvailable > 0.
				// Example: 3 logs and 2 available give all = 5, and 3 < 5.
				int all = d.helpAvailable + have;
				if (d.identifier.uid != PlayerData.inst.uid)
				{
					bool helped = d.FindMyLog(PlayerData.inst.uid);
					// Another player's request is listed only if the player has not helped it yet
					// and helps remain. The player's own requests are always listed.
					if (!helped && have < all)
						helpable.Add(d);
				}
				else
					haved.Add(d);
			}
		}
		
		// The empty-state item shows only when both lists are empty. Help All shows only when
		// there is something to help.
		m_NoDataItem.SetActive(helpable.Count + haved.Count == 0);
		m_HelpAllButton.SetActive(helpable.Count > 0);
		// Appending helpable to haved puts the player's own requests at the top.
		haved.AddRange(helpable);
		foreach (var item in haved)
		{
			if (item == null)
				continue;

			GameObject cloned = Utils.DuplicateGOB(m_HelpRequestItemPrefab);
			cloned.SetActive(true);
			m_ItemList.Add(cloned);
			AllianceHelpRequestItem script = cloned.GetComponent<AllianceHelpRequestItem>();
			script.SetDetails(item);
		}

		m_Table.Reposition();
		m_ScrollView.ResetPosition();
	}

	public void OnHelpAllPressed()
	{
		// The callback ignores ret: the sound, the success toast and the reload happen either way.
		AllianceManager.Instance.HelpAll(delegate(bool ret, object data)
			{
                AudioManager.Instance.StopAndPlaySound("sfx_alliance_help_request");
				string hint = ScriptLocalization.Get("toast_help_success", true);
				UIManager.inst.toast.Show(hint, null, 4.0f, false);
                LoadHelpRequests();
			});
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);

        AllianceManager.Instance.onHelpChanged += OnHelpChanged;
		AllianceManager.Instance.onPushLeave += OnPushLeave;
        AllianceManager.Instance.onLeave += OnLeaveAlliance;

		Hashtable data = new Hashtable();
		data["alliance_id"] = PlayerData.inst.allianceId;
		MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(data, (ret, d) =>
		{
			LoadHelpRequests();
		}, true);
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);

		AllianceManager.Instance.onHelpChanged -= OnHelpChanged;
		AllianceManager.Instance.onPushLeave -= OnPushLeave;
		AllianceManager.Instance.onLeave -= OnLeaveAlliance;

		ClearData();
	}
}
