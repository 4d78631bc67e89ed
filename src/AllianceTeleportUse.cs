/*
 * Uses an alliance teleport item after a confirmation popup. When the player has alliance data, it
 * first checks that the alliance creator's city shares the player's kingdom. CustomUse opens the
 * popup, and the popup's yes button calls OnUseAllianceTeleport. TakeAction then hands off to
 * TeleportManager in alliance teleport mode.
 */
using System;
using System.Collections;
using UI;

public class AllianceTeleportUse : ItemBaseUse
{
    public AllianceTeleportUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public AllianceTeleportUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        // Pit-world status comes from the kingdom value K of the player's city; in a pit world
        // only a toast is shown and no popup opens.
        if (MapUtils.IsPitWorld(PlayerData.inst.CityData.Location.K))
        {
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("exception_2300150", true), null, 4f, false);
        }
        else
        {
            MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
            parameter.title = I2.Loc.ScriptLocalization.Get("alliance_teleport_uppercase_title", true);
            parameter.content = I2.Loc.ScriptLocalization.Get("alliance_teleport_confirm_use_description", true);
            parameter.yesCallback = OnUseAllianceTeleport;
            parameter.noCallback = null;
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
        }
    }

    public static void OnUseAllianceTeleport()
    {
        DB.AllianceData myAllianceData = PlayerData.inst.allianceData;
        if (myAllianceData != null)
        {
            Hashtable postData = new Hashtable();
            postData["target_uid"] = myAllianceData.creatorId;

            // The creator's city is read from DB_City only inside the success callback of
            // Player:loadUserBasicInfo; when the request fails, nothing further happens.
            MessageHub.inst.GetPortByAction("Player:loadUserBasicInfo").SendRequest(postData, (bool ret, object data)=>
            {
                if (ret)
                {
                    DB.CityData cityData = DB.DBManager.inst.DB_City.GetByUid(myAllianceData.creatorId);
                    // The teleport goes ahead only when the creator's city and the player's city
                    // have the same kingdom K; otherwise a toast is shown instead.
                    if (cityData.cityLocation.K == PlayerData.inst.playerCityData.cityLocation.K)
                    {
                        TakeAction();
                    } else
                    {
                        UIManager.inst.toast.Show(Utils.XLAT("toast_excalibur_war_tele_leader_not_in_kingdom"), null, 4f, false);
                    }
                }
            }, true);
        }
        else
        {
            // Without alliance data no kingdom check is made, and the teleport request goes
            // straight to TeleportManager.
            TakeAction();
        }
    }

    private static void TakeAction()
    {
        TeleportManager.Instance.OnInviteTeleport(TeleportMode.ALLIANCE_TELEPORT);
    }
}
