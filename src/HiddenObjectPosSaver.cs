/*
 * Runs the optional startCallback once, from Unity's Start.
 */
using UnityEngine;

public class HiddenObjectPosSaver : MonoBehaviour 
{
	public System.Action  startCallback;
	public float moveY = 0;

	void Start () 
	{
		if(startCallback!=null)
		{
			startCallback();
		}
	}
}
