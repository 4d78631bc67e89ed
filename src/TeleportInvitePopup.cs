/*
 * Shows a player's teleport invitation mail: the sender's portrait and name and the mail body.
 * OnShow deserializes the "data" entry into TIData and calls Init. The player can reply with a
 * mail addressed to the sender, or accept. Accepting is refused inside a pit world. Otherwise, for
 * alliance members, it checks that the alliance creator's city is in the player's kingdom before
 * closing the UI and starting an invite teleport.
 */
using UnityEngine;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;
using System.Collections.Generic;
using UI;

public class TeleportInvitePopup : BaseReportPopup
{
	/// <summary>
	/// JSON shape of the invitation's "data" entry. The sender name is used as the mail recipient.
	/// </summary>
	public class TIData
	{
		public int k;
		public int x;
		public int y;
		public int portrait;
		public string icon;
		public string name;
	}

	public Icon ai;
	public UILabel content;

	TIData tid;

	void Init()
	{
		ai.FeedData(new IconData(
			DB.UserData.GetPortraitIconPath(tid.portrait),
			tid.icon, new string[]{tid.name}));
		content.text = param.mail.GetBodyString();
	}

	public void OnMailTo()
    {
        // Opens the compose dialog with the sender as the only recipient, then closes every popup,
        // including this one.
        List < string >  recipents = new List<string>(1);
        recipents.Add(tid.name);

        UIManager.inst.OpenDlg("Mail/MailComposeDlg", new MailComposeDlg.Parameter()
        {
            recipents = recipents,
        });
        UIManager.inst.CloseAllPopup();
	}

    public void OnTeleportClicked()
    {
        // The pit-world check uses the player's own kingdom and happens before any request is
        // sent.
        if (MapUtils.IsPitWorld(PlayerData.inst.CityData.Location.K))
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("exception_2300150", true), null);
            return;
        }

        DB.AllianceData alliance = PlayerData.inst.allianceData;
        if (alliance != null)
        {
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash["target_uid"] = alliance.creatorId;
            // The creator's city is read from DB_City only after the basic-info request succeeds.
            // A failed request does nothing.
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
    /// Closes the dialog and all popups first, then prefers alliance teleport when
    /// TeleportHighlight reports one, and falls back to advance teleport.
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

    #region override
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        string jsonstr = Utils.Object2Json(param.hashtable["data"]);
        // tid must be set before Init and before either click handler reads it.
        tid = JsonReader.Deserialize<TIData>(jsonstr);
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

	#endregion
}
