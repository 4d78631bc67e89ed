/*
 * Relays two animation event calls to handler delegates that other components assign, and does
 * nothing for a call whose handler is null.
 */
using UnityEngine;
using System;

public class CloudAnimationTrigger : MonoBehaviour
{
    public Action OnStartHandler;
    public Action OnEndHandler;

	// Use this for initialization
	void Start ()
    {      
	}
	
	public void OnAnimationStart ()
	{
	    if (OnStartHandler != null)
        {
            OnStartHandler();
        }
	}

    public void OnAnimationEnd()
    {
        if (OnEndHandler != null)
        {
            OnEndHandler();
        }
    }
}
