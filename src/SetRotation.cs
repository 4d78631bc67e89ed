/*
 * Every LateUpdate, forces the chosen world Euler angle axes to fixed values and leaves the other
 * axes as they are.
 */
using UnityEngine;

public class SetRotation : MonoBehaviour
{
    public bool SetX;
    public float X;
    public bool SetY;
    public float Y;
    public bool SetZ;
    public float Z;

    void LateUpdate()
    {
        Vector3 r = transform.eulerAngles;
        if (SetX) r.x = X;
        if (SetY) r.y = Y;
        if (SetZ) r.z = Z;
        transform.eulerAngles = r;
    }
}
