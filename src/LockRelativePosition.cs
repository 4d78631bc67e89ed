/*
 * Each LateUpdate, this copies the chosen axes of target's world position, plus per-axis offsets,
 * onto this object. It can also scale the object by its local z distance from target.
 */
using UnityEngine;

public class LockRelativePosition : MonoBehaviour
{
    public Transform target;
    public bool lockX = false;
    public float offsetX = 0;
    public bool lockY = false;
    public float offsetY = 0;
    public bool lockZ = false;
    public float offsetZ = 0;
    public float scaleMaxOffset = 5;
    public bool scaleWithZOffset;

    private Vector3 startScale;

    void Start()
    {
        if (target != null && scaleWithZOffset)
        {
            startScale = transform.localScale;
            Scale();
        }
    }

    void Scale()
    {
        // This local offsetZ hides the field of the same name. It holds the z gap in local
        // coordinates, clamped to 0..scaleMaxOffset, which Mathfx.ScaleFloat turns into a factor
        // applied to the scale recorded in Start.
        var offsetZ = Mathf.Abs(transform.localPosition.z - target.localPosition.z);
        offsetZ = Mathf.Clamp(offsetZ, 0, scaleMaxOffset);
        transform.localScale = startScale * Mathfx.ScaleFloat(offsetZ, 0, scaleMaxOffset, 1, 0);
    }

    void LateUpdate()
    {
        if (target != null)
        {
            var pos = transform.position;

            if (lockX)
            {
                pos.x = target.position.x + offsetX;
            }
            if (lockY)
            {
                pos.y = target.position.y + offsetY;
            }
            if (lockZ)
            {
                pos.z = target.position.z + offsetZ;
            }
            if (scaleWithZOffset)
            {
                // Scale runs before the new position is assigned, so it measures the z gap from
                // the previous frame's position.
                Scale();
            }
            transform.position = pos;
        }

    }
}
