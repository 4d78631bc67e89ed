/*
 * Defers the temple skill effect to the frame loop. UpdateUI only stores the tile and marks it
 * dirty, and the next Update runs Magic.UpdateVFX once.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class AllianceTempleSkillVFX : MonoBehaviour, IConstructionController
{
    private TileData m_TileData;
	private bool m_dirty;

	public void Reset()
	{
		m_dirty = false;
	}

	public void UpdateUI(TileData tile)
	{
		m_TileData = tile;
		m_dirty = true;
	}

    public void SetSortingLayerID(int sortingLayerID)
    {
        // Needs UpdateUI to have stored a tile first, since it reads m_TileData.Magic.
        m_TileData.Magic.SetSortingLayerID(sortingLayerID);
    }

	public void Update()
	{
		if (m_dirty)
		{
			if (m_TileData != null)
			{
				m_dirty = false;
				m_TileData.Magic.UpdateVFX(transform);
			}
		}
	}
}
