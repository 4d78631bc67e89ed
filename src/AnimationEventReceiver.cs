/*
 * Relays OnAnimationEnd calls to the onAnimationEnd delegate when one is set.
 */
using UnityEngine;
using System;

public class AnimationEventReceiver : MonoBehaviour
{
    public Action onAnimationEnd;

    public void OnAnimationEnd ()
    {
        if (onAnimationEnd != null)
        {
            onAnimationEnd();
        }
    }
}	
