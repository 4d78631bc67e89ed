/*
 * Reads the tile at the coordinate passed in, looks its ResourceId up in the festival visit table,
 * and fills the name and up to four reward labels. The visit button checks free march slots, then
 * posts the player uid and coordinate to the visit port and closes the dialog without waiting for
 * a reply.
 */
using System.Collections;
using UI;

/// <summary>
/// The festival visitor standing on a map tile: its name and the rewards of a visit, and the
/// button that sends a march to visit it.
/// </summary>
public class FestivalVisitDlg : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public Coordinate coordinate;
    }

    public UILabel m_Name;
    public UILabel[] m_RewardNames;

    private Coordinate m_Coordinate;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        if (parameter == null)
        {
            return;
        }
        // Stored before the lookups, so the visit button sends this coordinate even when the tile
        // has no festival entry.
        m_Coordinate = parameter.coordinate;
        TileData tile = PVPMapData.MapData.GetReferenceAt(m_Coordinate);
        FestivalVisitInfo info = tile != null ? ConfigManager.inst.DB_FestivalVisit.GetData(tile.ResourceId) : null;
        if (info == null)
        {
            return;
        }
        m_Name.text = info.LOC_Name;
        string[] rewards = new string[]
        {
            info.reward_display_name_1, info.reward_display_name_2, info.reward_display_name_3, info.reward_display_name_4,
        };
        // Fills as many labels as both arrays allow: with three labels the fourth reward is not
        // shown.
        for (int i = 0; m_RewardNames != null && i < m_RewardNames.Length && i < rewards.Length; i++)
        {
            m_RewardNames[i].text = Utils.XLAT(rewards[i]);
        }
    }

    public void OnVisitButtonClick()
    {
        // When the marches already out reach the city's march slot count, only the max-slot
        // message appears and nothing is sent.
        if (DB.DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }
        Hashtable postData = new Hashtable();
        postData["uid"] = PlayerData.inst.uid;
        postData["k"] = m_Coordinate.K;
        postData["x"] = m_Coordinate.X;
        postData["y"] = m_Coordinate.Y;
        MessageHub.inst.GetPortByAction(PortType.PVP_START_VISIT).SendRequest(postData, null, true);
        UIManager.inst.CloseDlg();
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.CloseDlg();
    }
}
