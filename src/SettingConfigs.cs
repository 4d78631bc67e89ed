/*
 * Plain data for game settings: a channel string, plus SDK settings with Android build values, an
 * iOS app controller path, a Facebook block, game credentials and an environment name. Each field
 * keeps the initializer shown unless a reader assigns it.
 */
using UnityEngine;

public class SettingConfigs
{
	public string channel;
	public IxnelixSDKSetting ixnelixSettings;
}

public class IxnelixSDKSetting
{
	public class AndroidSetting
	{
		public string launcherActivity = "UnityPlayerNativeActivity";
		public string targetSDKVersion = "23";
		public string buildToolsVersion = "23.0.1";
		public string minSDKVersion = "15";
		public string compileSDKVersion = "23";
	}

	public class IOSSetting
	{
		public string applicationController = "Classes/UnityAppController.mm";
	}

	public class FacebookSetting
	{
		public bool isEnable = true;
		public string appName = "King of Avalon";
		public string appId = "YOUR_FACEBOOK_APP_ID";
	}

	public AndroidSetting android;
	public IOSSetting ios;
	public FacebookSetting facebookSettings;
	/// <summary>
	/// Copied into IxnelixSettings by SettingReader.SetUp.
	/// </summary>
	public string gameId = "YOUR_GAME_ID";
	public string gameKey = "YOUR_GAME_KEY";
	public string environment = "sandbox";
}
