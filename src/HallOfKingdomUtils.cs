/*
 * Starts casting a king skill from any screen. Outside PVP mode, it covers the screen with a
 * cloud, switches to PVP mode with a pending jump to the player's city and, for a single-cast
 * skill, enters single spell mode on the map. In PVP mode it enters that mode directly. A skill
 * that is not single-cast does nothing here.
 */
using UnityEngine;
using UI;

public static class HallOfKingdomUtils {

    public static void CastKingSkill(KingSkillInfo skillInfo)
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(delegate()
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPMap.PendingGotoRequest = PlayerData.inst.CityData.Location;

                if (skillInfo.IsSingleCast)
                {
                    PVPSystem.Instance.Map.EnterSingleSpellMode(skillInfo);
                }
            });
        }
        else
        {
            if (skillInfo.IsSingleCast)
            {
                PVPSystem.Instance.Map.EnterSingleSpellMode(skillInfo);
            }
        }
    }
}
