/*
 * Uses a fortress teleport item after a chain of checks, each of which stops with a toast. The
 * city must not be in a pit world, the player must be in an alliance, and the alliance fortress
 * must exist and be complete. If all three pass, a confirmation opens. Its yes callback checks the
 * player once more and then asks TeleportManager for a fortress teleport.
 */
using System;
using I2.Loc;
using UI;

public class FortressTeleportUse : ItemBaseUse
{
    public FortressTeleportUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public FortressTeleportUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        if (MapUtils.IsPitWorld(PlayerData.inst.CityData.Location.K))
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("exception_2300150", true), null, 4f, false);
            return;
        }
        if (PlayerData.inst.allianceId <= 0)
        {
            string text = ScriptLocalization.Get("toast_not_join_alliance_use", true);
            UIManager.inst.toast.Show(text, null, 4f, false);
            return;
        }
        string name = "alliance_fortress";
        // The fortress config is looked up by its fixed name, and its internal id then finds the
        // player's own alliance fortress record.
        AllianceBuildingStaticInfo allianceBuildStaticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(name);
        DB.AllianceFortressData fortressData = DB.DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId(allianceBuildStaticInfo.internalId);
        // A missing record is treated the same as an unfinished fortress.
        if (fortressData == null || !fortressData.IsComplete)
        {
            var toastStr = I2.Loc.ScriptLocalization.Get("toast_alliance_fortress_incomplete", true);
            UIManager.inst.toast.Show(toastStr, null, 4f, false);
        }
        else
        {
            MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
            parameter.title = I2.Loc.ScriptLocalization.Get("alliance_fortress_teleport_uppercase_title", true);
            parameter.content = I2.Loc.ScriptLocalization.Get("alliance_fortress_teleport_confirm_use_description", true);
            parameter.yesCallback = OnUseAllianceTeleport;
            parameter.noCallback = null;
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
        }
    }

    public static void OnUseAllianceTeleport()
    {
        // This second check runs when yes is pressed. It uses the foreigner flag and IsInPit
        // rather than the city's kingdom value.
        if (PlayerData.inst.userData.IsForeigner || PlayerData.inst.IsInPit)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_excalibur_war_fortress_not_in_same_kingdom"), null, 4f, false);
        }
        else
        {
            TakeAction();
        }
    }

    private static void TakeAction()
    {
        TeleportManager.Instance.OnFortressTeleport(TeleportMode.FORTRESS_TELEPORT);
    }
}
