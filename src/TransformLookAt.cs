/*
 * Each LateUpdate, rotates this object to face the assigned target's position.
 */
using UnityEngine;

public class TransformLookAt : MonoBehaviour
{
    public Transform target;

    private void LateUpdate()
    {
        if (this.target != null)
        {
            base.transform.LookAt(this.target.position);
        }
    }
}
