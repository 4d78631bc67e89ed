using UnityEngine;

/// <summary>
/// The name and level banner drawn over a map tile with sprites and text meshes. The kind of
/// banner a tile gets follows its type; subclasses fill in what their tile shows.
/// </summary>
public class SpriteBanner : MonoBehaviour
{
    public TextMesh m_NameLabel;

    /// <summary>
    /// The renderer of the name text, whose bounds place the icons beside the name.
    /// </summary>
    public Renderer m_NameRenderer;

    public TextMesh m_LevelLabel;

    protected string Name
    {
        get { return m_NameLabel != null ? m_NameLabel.text : string.Empty; }
        set
        {
            if (m_NameLabel != null)
            {
                m_NameLabel.text = value;
            }
        }
    }

    protected string Level
    {
        get { return m_LevelLabel != null ? m_LevelLabel.text : string.Empty; }
        set
        {
            if (m_LevelLabel != null)
            {
                m_LevelLabel.text = value;
            }
        }
    }

    /// <summary>
    /// The tile types that carry a banner.
    /// </summary>
    public static bool CanHaveBanner(TileType type)
    {
        switch (type)
        {
            case TileType.City:
            case TileType.Camp:
            case TileType.Resource1:
            case TileType.Resource2:
            case TileType.Resource3:
            case TileType.Resource4:
            case TileType.PitMine:
            case TileType.Encounter:
            case TileType.GveCamp:
            case TileType.EventVisitNPC:
            case TileType.AllianceFortress:
            case TileType.AllianceWarehouse:
            case TileType.AllianceSuperMine:
            case TileType.AlliancePortal:
            case TileType.AllianceHospital:
            case TileType.AllianceTemple:
            case TileType.KingdomBoss:
            case TileType.WorldBoss:
            case TileType.Wonder:
            case TileType.WonderTower:
            case TileType.Digsite:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The owner's name and the tile's level; subclasses replace what does not fit their tile.
    /// </summary>
    public virtual void UpdateUI(TileData tile)
    {
        Name = tile.OwnerName;
        Level = tile.Level > 0 ? tile.Level.ToString() : string.Empty;
    }

    /// <summary>
    /// Draws every renderer of the banner on the tile's sorting layer.
    /// </summary>
    public void SetSortingLayerID(ISortingLayerCalculator calculator)
    {
        int sortingLayerID = calculator.GetSortingLayerID();
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerID = sortingLayerID;
        }
    }

    /// <summary>
    /// Clears the banner before it is parked for reuse.
    /// </summary>
    public virtual void OnFinalize()
    {
        Name = string.Empty;
        Level = string.Empty;
    }
}
