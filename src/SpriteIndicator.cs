using UnityEngine;

/// <summary>
/// The small marker over a map tile that tells a march is on it: green for the player's own,
/// blue for an ally's, red for anyone else's.
/// </summary>
public class SpriteIndicator : MonoBehaviour
{
    public SpriteRenderer m_Marker;

    public virtual void UpdateUI(TileData tile)
    {
        bool occupied = tile.MarchID != 0;
        if (m_Marker == null)
        {
            return;
        }
        m_Marker.gameObject.SetActive(occupied);
        if (!occupied)
        {
            return;
        }
        if (tile.OwnerID == PlayerData.inst.uid)
        {
            m_Marker.color = Color.green;
        }
        else if (PlayerData.inst.allianceId != 0 && tile.AllianceID == PlayerData.inst.allianceId)
        {
            m_Marker.color = Color.blue;
        }
        else
        {
            m_Marker.color = Color.red;
        }
    }

    public void SetSortingLayerID(ISortingLayerCalculator calculator)
    {
        int sortingLayerID = calculator.GetSortingLayerID();
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerID = sortingLayerID;
        }
    }
}
