/*
 * Labels a map marker with a rounded distance and moves the PVP map back to the player's city.
 */
using UnityEngine;
using I2.Loc;

public class DistanceMarkerArrow : MonoBehaviour
{
    public UILabel m_Distance;
    public void SetDistance(float distance)
    {
        var tilePix = PVPMapData.MapData.PixelsPerTile.x * 0.5f;
        // Divides by half a tile's pixel width and rounds half up; with 100 px per tile, 260 gives
        // 5.2, which becomes 5.
        int km = (int)(distance / tilePix + 0.5f);
        m_Distance.text = km.ToString()+ ScriptLocalization.Get("id_km",true);
    }

    public void OnGoHome()
    {
        PVPSystem.Instance.Map.CurrentKXY = PlayerData.inst.playerCityData.cityLocation;
        PVPSystem.Instance.Map.GotoLocation(PlayerData.inst.playerCityData.cityLocation,false);
    }
}
