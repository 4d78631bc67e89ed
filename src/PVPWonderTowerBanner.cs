/*
 * Draws the banner for a wonder tower tile: the owner's alliance acronym and symbol, and the
 * owner's name with a world suffix for foreign or IsPit users. It adds a knife marker for such
 * users and colours the name by the owner's relation to the local player. The name root is shown
 * only for owned tiles, and the symbol and knife are placed just outside the ends of the rendered
 * name after each update.
 */
using UnityEngine;
using DB;

public class PVPWonderTowerBanner : SpriteBanner
{
    public PVPAllianceSymbol m_Symbol;
    public GameObject m_RootNode;
    public GameObject m_Knife;

    private static Color playerColor = new Color( 255f / 255f, 255f / 255f, 175f / 255f, 255f / 255f );
    private static Color enemyColor = Color.red;
    private static Color allyColor = new Color( 94f / 255f, 249f / 255f, 249f / 255f, 255f / 255f );
    private static Color neutralColor = Color.white;

    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);

        // Unowned towers (OwnerID 0) hide the whole name root.
        this.m_RootNode.SetActive(tile.OwnerID != 0);

        string d = string.Empty;
        DB.AllianceData data = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
        if (data != null)
        {
            d = string.Format("({0})", data.allianceAcronym);

            this.m_Symbol.gameObject.SetActive(true);
            m_Symbol.SetSymbols(data.allianceSymbolCode);
        }
        else
        {
            this.m_Symbol.gameObject.SetActive(false);
        }

        DB.UserData unitData = tile.UserData;
        string n = string.Empty;
        if (unitData != null)
        {
            n = unitData.userName;
            // Foreign owners other than the local player, and IsPit owners, get ".k" plus their
            // world id, so world 7 gives "Name.k7".
            if ( (unitData.IsForeigner && tile.OwnerID != PlayerData.inst.uid ) || unitData.IsPit )
                n = (n != null ? n : string.Empty) + ".k" + unitData.world_id;
        }

        this.Name = d + n;

        // Unlike the suffix, the knife also shows when the foreign or IsPit user is the local
        // player.
        this.m_Knife.SetActive(unitData != null && (unitData.IsForeigner || unitData.IsPit));
        UpdateNameColor(tile);

        // Update position
        if (m_NameRenderer)
        {
            // Bounds are in world space; the left and right mid-edge points are moved into the
            // name label's local space and pushed 50 units outward for the symbol and knife.
            Bounds bound = m_NameRenderer.bounds;
            Vector3 min = new Vector3(bound.min.x, bound.center.y, bound.center.z);
            min = m_NameLabel.transform.InverseTransformPoint(min);
            min.x = min.x - 50.0f;
            m_Symbol.transform.localPosition = min;

            Vector3 max = new Vector3(bound.max.x, bound.center.y, bound.center.z);
            max = m_NameLabel.transform.InverseTransformPoint(max);
            max.x = max.x + 50.0f;
            m_Knife.transform.localPosition = max;
        }
    }

    /// <summary>
    /// Colour order: own tile first, then the same alliance (only when the player is in an
    /// alliance), then a foreign tile user in red, otherwise white.
    /// </summary>
    private void UpdateNameColor(TileData tile)
    {
        if (tile.OwnerID == PlayerData.inst.uid)
        {
            m_NameLabel.color = playerColor;
        }
        else
        {
            AllianceData allianceData = PlayerData.inst.allianceData;
            if (allianceData != null)
            {
                if (tile.AllianceID == PlayerData.inst.allianceId)
                {
                    m_NameLabel.color = allyColor;
                }
                else
                {
                    UserData userData = tile.UserData;
                    if (userData != null && userData.IsForeigner)
                    {
                        m_NameLabel.color = enemyColor;
                    }
                    else
                    {
                        m_NameLabel.color = neutralColor;
                    }
                }
            }
            else
            {
                UserData userData = tile.UserData;
                if (userData != null && userData.IsForeigner)
                {
                    m_NameLabel.color = enemyColor;
                }
                else
                {
                    m_NameLabel.color = neutralColor;
                }
            }
        }
    }
}
