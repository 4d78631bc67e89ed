/*
 * Component that stores a target tile location and id for a marker arrow. It forwards a button
 * press to an optional callback.
 */
using UnityEngine;

public class HUDMarker : MonoBehaviour
{
    //private
    Vector3 _position;
    Coordinate _targetLocation;
    long _targetID;
    
    //public
    public UISprite arrow;
    /// <summary>
    /// Invoked by OnButtonPressed. When it is null, the press does nothing.
    /// </summary>
    public System.Action onHUDMarkerPressed;
    
    public Coordinate TargetLocation
    {
        get {
            return _targetLocation;
        }
        set {
            _targetLocation = value;
        }
    }
    
    public long TargetID
    {
        get {
            return _targetID;
        }
        set {
            _targetID = value;
        }
    }

    /// <summary>
    /// Position is updated before direction.
    /// </summary>
    public void UpdateArrow()
    {
        UpdatePosition();
        UpdateDirection();
    }
    
    private void UpdatePosition()
    {
    }
    
    private void UpdateDirection()
    {
    }
    
    public void OnButtonPressed()
    {
        if (onHUDMarkerPressed != null)
        {
            onHUDMarkerPressed();
        }
    }
}
