/*
 * Destroys the GameObject it is attached to when OnAnimationEnd is invoked.
 */
using UnityEngine;

public class NumberAnimation : MonoBehaviour
{
    private void OnAnimationEnd()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
