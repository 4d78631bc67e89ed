/*
 * Fills the banner for an alliance storehouse tile. The name is the owning alliance's acronym in
 * parentheses, followed by the storehouse's custom name or a localized default, and m_Status shows
 * its state in parentheses.
 */
using UnityEngine;
using DB;

public class PVPStoreHouseBanner : SpriteBanner
{
    public TextMesh m_Status;


    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);

        DB.AllianceData data = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
        DB.AllianceWareHouseData whData = tile.WareHouseData;

        string n = string.Empty;
        string s = string.Empty;

        if (data != null)
        {
            n += string.Format("({0})", data.allianceAcronym);
        }

        if (whData != null)
        {
            // A null or empty custom name falls back to the localized generic storehouse title.
            n += (!string.IsNullOrEmpty(whData.Name) ? whData.Name : Utils.XLAT("alliance_storehouse_title"));
            s = string.Format("({0})", GetStateString(whData.CurrentState));
        }

        this.Name = n;
        this.m_Status.text = s;
    }


    /// <summary>
    /// Maps each storehouse state to a localized label; unknown states give an empty string, which
    /// UpdateUI still wraps as "()".
    /// </summary>
    public static string GetStateString(DB.AllianceWareHouseData.State state)
    {
        switch (state)
        {
            case AllianceWareHouseData.State.UnComplete:
                return Utils.XLAT("alliance_fort_status_unfinished");
            case AllianceWareHouseData.State.Building:
                return Utils.XLAT("alliance_fort_status_under_construction");
            case AllianceWareHouseData.State.Complete:
                return Utils.XLAT("alliance_storehouse_status_storing");
            case AllianceWareHouseData.State.Freeze:
                return Utils.XLAT("alliance_storehouse_status_frozen");
            default:
                return string.Empty;
        }
    }
}
