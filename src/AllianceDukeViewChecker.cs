/*
 * Each time it is enabled, shows the usurp button only when the player's alliance creator last
 * logged in more than seven days (7 × 24 × 3600 = 604800 seconds) before server time, then
 * repositions the grid.
 */
using UnityEngine;
using DB;

public class AllianceDukeViewChecker : MonoBehaviour
{
    public GameObject usurpBtn;
    public UIGrid grid;

    void OnEnable()
    {
        AllianceData alliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        UserData ud = DBManager.inst.DB_User.Get(alliance.creatorId);
        usurpBtn.SetActive(NetServerTime.inst.ServerTimestamp - ud.lastLogin > 7 * 24 * 3600);
        grid.Reposition();
    }
}
