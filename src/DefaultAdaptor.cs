/*
 * On application start, sets the target frame rate from GetFrameRate (30 unless overridden) and
 * keeps the app running in the background.
 */
using UnityEngine;

public class DefaultAdaptor : IPlatformAdaptor
{
	public virtual int GetFrameRate()
	{
		return 30;
	}

	public virtual void OnApplicationStart()
	{
		Application.targetFrameRate = this.GetFrameRate();
		Application.runInBackground = true;
	}

	public virtual void OnGameStart()
	{
	}

	public virtual void OnGameRestart()
	{
	}

	public virtual void OnApplicationQuit()
	{
	}
}
