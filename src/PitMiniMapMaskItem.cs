/*
 * Stores a map coordinate and, when clicked, moves the map there and closes the top popup.
 */
using UnityEngine;
using UI;

public class PitMiniMapMaskItem : MonoBehaviour
{
    private Coordinate _coordinate;

    public void SetData(Coordinate coordinate)
    {
        _coordinate = coordinate;
    }

    public void OnClicked()
    {
        PVPSystem.Instance.Map.GotoLocation(_coordinate,false);
        UIManager.inst.CloseTopPopup();
    }
}
