/*
 * Shows a system invitation to teleport toward an alliance, with its symbol, "(acronym)name" and
 * the mail body. OnShow deserializes the "data" entry and fills the UI. Every frame, Update shows
 * the alliance symbol only while this popup is on top and re-checks whether the teleport button
 * may be used. A click may first load the alliance creator's info to check that the creator is in
 * the viewer's kingdom before closing the UI and starting an invite teleport.
 */
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections;
using UI;

public class SystemTeleportInvitePopup : BaseReportPopup
{
    public class SystemTeleportInviteData
    {
        public int symbol_code;
        public string name;
        public string acronym;
        public long alliance_id;
    }

    /// <summary>
    /// Set in OnShow. UpdateUI and UpdateButton read it.
    /// </summary>
    private SystemTeleportInviteData m_SystemTeleportInviteData;

    public UILabel m_Content;
    public UILabel m_AllianceName;
	public AllianceSymbol m_AllianceSymbol;
    public UIButton m_TeleportButton;

    public void OnTeleportClicked()
    {
        DB.AllianceData alliance = PlayerData.inst.allianceData;
        if (alliance != null)
        {
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash["target_uid"] = alliance.creatorId;
            MessageHub.inst.GetPortByAction("Player:loadUserBasicInfo").SendRequest(hash, delegate (bool ret, object data)
            {
                if (ret)
                {
                    DB.CityData city = DB.DBManager.inst.DB_City.GetByUid(alliance.creatorId);
                    if (city.cityLocation.K == PlayerData.inst.playerCityData.cityLocation.K)
                        TakeAction();
                    else
                        UIManager.inst.toast.Show(Utils.XLAT("toast_excalibur_war_tele_leader_not_in_kingdom"));
                }
            });
        }
        else
        {
            TakeAction();
        }
    }

    /// <summary>
    /// Closes the open dialog and all popups, then starts an invite teleport. It uses alliance
    /// teleport when TeleportHighlight reports one is available, and advance teleport otherwise.
    /// </summary>
    private static void TakeAction()
    {
        UIManager.inst.CloseDlg();
        UIManager.inst.CloseAllPopup();
        if (TeleportHighlight.HasAllianceTeleport())
        {
            TeleportManager.Instance.OnInviteTeleport(TeleportMode.ALLIANCE_TELEPORT);
        }
        else
        {
            TeleportManager.Instance.OnInviteTeleport(TeleportMode.ADVANCE_TELEPORT);
        }
    }

    private void UpdateUI()
    {
        m_Content.text = maildata.GetBodyString();
        m_AllianceSymbol.SetSymbols(m_SystemTeleportInviteData.symbol_code);
        m_AllianceName.text = String.Format("({0}){1}", m_SystemTeleportInviteData.acronym, m_SystemTeleportInviteData.name);
        UpdateButton();
    }

    private void UpdateButton()
    {
        long pld = PlayerData.inst.allianceId;
        // Enabled only for a member of the invited alliance. An allianceId of 0 means no alliance
        // and disables the button, even if the invite's alliance_id is also 0.
        this.m_TeleportButton.isEnabled = (pld != 0) && (pld == m_SystemTeleportInviteData.alliance_id);
    }

    private void Update()
    {
        // The symbol is shown only while this popup is on top and hidden while another popup
        // covers it.
        if (UIManager.inst.IsTopPopup(ID))
        {
            this.m_AllianceSymbol.gameObject.SetActive(true);
        }
        else
        {
            this.m_AllianceSymbol.gameObject.SetActive(false);
        }

        // Re-checked every frame, so the button follows changes to the player's alliance while the
        // popup is open.
        UpdateButton();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        string jsonstr = Utils.Object2Json(param.hashtable["data"]);
        m_SystemTeleportInviteData = JsonReader.Deserialize<SystemTeleportInviteData>(jsonstr);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
}
