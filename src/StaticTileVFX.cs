/*
 * Tile effect that turns a sorting layer ID into a layer name and hands it to its particle sorting
 * modifier; the UI and reset hooks do nothing.
 */
using UnityEngine;

public class StaticTileVFX : MonoBehaviour, IConstructionController
{
    private ParticleSortingOrderModifier m_Modifier;
    void Start()
    {
        m_Modifier = GetComponent<ParticleSortingOrderModifier>();
    }

    public void UpdateUI(TileData tile)
    {
        
    }

    public void Reset()
    {
        
    }

    public void SetSortingLayerID(int sortingLayerID)
    {
        // Calls made before Start has cached the modifier, or on an object without one, are
        // ignored.
        if (m_Modifier != null)
        {
            m_Modifier.SortingLayerName = SortingLayer.IDToName(sortingLayerID);
        }
    }
}
