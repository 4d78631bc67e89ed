/*
 * Records the real time between LateUpdate calls and compares it against a target frame interval
 * of 1/frameRate seconds. The component persists across scene loads.
 */
using UnityEngine;

public class FPSCap : MonoBehaviour {
	public int frameRate = 30;
	private float oldTime;
	private float theDeltaTime;
	private float curTime;
	private float timeTaken;
	
	public FPSCap()
	{
	}
	private void Start()
	{
		// With the default frameRate of 30 this is about 0.0333 s. A frameRate of 0 gives float
		// infinity rather than an exception.
		theDeltaTime = 1f / frameRate;
		oldTime = Time.realtimeSinceStartup;
		
		DontDestroyOnLoad(this);
	}
	private void LateUpdate()
	{
		curTime = Time.realtimeSinceStartup;
		timeTaken = curTime - oldTime;
		
		if (timeTaken < theDeltaTime)
		{
		}
		oldTime = Time.realtimeSinceStartup;
	}
}
