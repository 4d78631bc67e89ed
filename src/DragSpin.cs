/*
 * Turns horizontal drags into rotation about the up axis, at -0.5 × speed degrees per pixel, on
 * this object or on a target. It also cancels the touch's click so that a drag never also fires
 * OnClick.
 */
using UnityEngine;

public class DragSpin : MonoBehaviour
{
    public Transform target;
	
	public float speed = 1f;
    public bool selfUpRotation = true;
    private Transform _trans;

    void Start()
    {
        _trans = transform;
    }

    void OnDrag(Vector2 delta)
    {
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;

        // selfUpRotation wins even when a target is set.
        if (selfUpRotation)
        {
            _trans.Rotate(Vector3.up, -0.5f * delta.x * speed);
        }
        else if(target != null)
        {
            // Multiplying on the left applies the turn about the parent's up axis rather than the
            // target's own tilted axis.
            target.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * target.localRotation;
        }
        else
        {
            _trans.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * _trans.localRotation;
        }
    }
}
