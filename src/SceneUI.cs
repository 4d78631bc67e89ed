using UnityEngine;

/// <summary>
/// A piece of UI that stands in the scene over a building or a tile (timer bars, the touch
/// circle, collection bubbles): opened under the object it belongs to, closed by hiding it.
/// While open it keeps the size it has on screen however far the city or map camera zooms.
/// </summary>
public class SceneUI : MonoBehaviour
{
    private Vector3 _baseScale = Vector3.zero;

    /// <summary>
    /// Puts the UI at the origin of parent and shows it.
    /// </summary>
    public virtual void Open(Transform parent)
    {
        transform.parent = parent;
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Scales the UI with the city camera's zoom, so that it keeps the size it has at the
    /// camera's starting zoom.
    /// </summary>
    protected void ScaleInCity()
    {
        if (UI.UIManager.inst == null || UI.UIManager.inst.cityCamera == null)
            return;
        CityCamera cityCamera = UI.UIManager.inst.cityCamera;
        Camera cam = cityCamera.GetComponent<Camera>();
        if (cam != null)
            ScaleWith(cam.orthographicSize, cityCamera.zoomStartDis);
    }

    /// <summary>
    /// Scales the UI with the tile camera's zoom on the map, so that it keeps the size it has at
    /// the camera's normal zoom.
    /// </summary>
    protected void ScaleInKingdom()
    {
        if (UI.UIManager.inst == null || UI.UIManager.inst.tileCamera == null)
            return;
        TileCamera tileCamera = UI.UIManager.inst.tileCamera;
        ScaleWith(tileCamera.Size, tileCamera.m_NormalSize);
    }

    private void ScaleWith(float size, float normalSize)
    {
        if (normalSize <= 0)
            return;
        if (_baseScale == Vector3.zero)
            _baseScale = transform.localScale;
        transform.localScale = _baseScale * (size / normalSize);
    }

    /// <summary>
    /// Turns the collider of the object the UI stands on off while the UI takes the taps, and
    /// back on.
    /// </summary>
    protected void ChangeParentBCSts(bool enabled)
    {
        if (transform.parent == null)
            return;
        BoxCollider collider = transform.parent.GetComponent<BoxCollider>();
        if (collider != null && collider.enabled != enabled)
            collider.enabled = enabled;
    }
}
