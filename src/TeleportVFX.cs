/*
 * Each frame, while the effect lies inside the map's clip viewport, its child renderer is moved to
 * the sorting layer matching its row.
 */
using UnityEngine;

public class TeleportVFX : MonoBehaviour
{
    void Update()
    {
        Rect viewport = PVPSystem.Instance.Map.GetClipViewport();
        float localScaleFactor = 1f / GameEngine.Instance.tileMapScale;
        // Converts to map units: with tileMapScale 2, a position of (10, 6) becomes (5, 3).
        Vector3 worldPos = localScaleFactor * transform.position;
        // Passing true lets the viewport match even when its width or height is negative.
        if (viewport.Contains(worldPos, true))
        {
            UpdateVFXSortingOrder(viewport, worldPos.y, 2f);
        }
    }

    private void UpdateVFXSortingOrder(Rect viewport, float py, float ySize)
    {
        int index = PVPTile.CalculateSortingLayerIndex(viewport, py, ySize, PVPMapData.MapData);
        RendererSortingLayerIdModifier modifier = gameObject.GetComponentInChildren<RendererSortingLayerIdModifier>();
        if (modifier != null)
        {
            modifier.SortingLayerName = PVPTile.GetSortingLayerName(index);
        }
    }
}
