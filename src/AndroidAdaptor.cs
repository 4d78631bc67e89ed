/// <summary>
/// On application start, after the base frame-rate setup, this caps the screen's shorter side at
/// 1080 pixels and scales the longer side to keep the aspect ratio, in fullscreen. For example, a
/// 1440x2560 portrait screen becomes 1080x1920.
/// </summary>
public class AndroidAdaptor : DefaultAdaptor
{
	public override void OnApplicationStart()
	{
		base.OnApplicationStart();
		if (UnityEngine.Screen.width >= UnityEngine.Screen.height)
		{
			if (UnityEngine.Screen.height > 1080 && UnityEngine.Screen.height != 0)
			{
				float scale = 1080f / UnityEngine.Screen.height;
				UnityEngine.Screen.SetResolution((int)(UnityEngine.Screen.width * scale), 1080, true);
			}
		}
		else if (UnityEngine.Screen.width > 1080 && UnityEngine.Screen.width != 0)
		{
			float scale = 1080f / UnityEngine.Screen.width;
			UnityEngine.Screen.SetResolution(1080, (int)(UnityEngine.Screen.height * scale), true);
		}
	}
}
