/*
 * Lazily created singleton that holds parsed SettingConfigs, answers channel checks and copies SDK
 * credentials, with both gated on IsReady.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Ixnelix.Internal;

public class SettingReader
{
	public SettingConfigs settings;

	static SettingReader _instance = null;
	public static SettingReader Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new SettingReader();
			}
			return _instance;
		}
	}

	bool _isReady = false;
	public bool IsReady
	{
		get { return false; }
	}

	AndroidJavaObject _reader;
	public void Start()
	{
		_isReady = false;
	}

	/// <summary>
	/// Matches only when IsReady is true and settings has a non-empty channel equal to the whole
	/// key.
	/// </summary>
	public bool HasDefine(string key)
	{
		if(IsReady && !string.IsNullOrEmpty(settings.channel))
		{
			return settings.channel == key;
		}
		return false;
	}

	void SetUp()
	{
		if(IsReady)
		{
			IxnelixSettings.IxnelixGameId = settings.ixnelixSettings.gameId;
			IxnelixSettings.IxnelixGameKey = settings.ixnelixSettings.gameKey;
			IxnelixSettings.Environment = settings.ixnelixSettings.environment;
		}
	}

	/// <summary>
	/// In the editor this returns an empty string; on a device each call creates a new Java reader
	/// object and returns what its getRawTextFile gives for the file name.
	/// </summary>
	public string GetRawSettingFile(string fileName = "game_settings")
	{
		if(Application.isEditor)
		{
			return string.Empty;
		}
		else
		{
			var retText = string.Empty;

			retText = _androideGtRawSettingFile(fileName);

			return retText;
		}
	}

	string _androideGtRawSettingFile(string fileName)
	{
		_reader = new AndroidJavaObject("com.ixnelix.game.settings.SettingReader");
		return _reader.Call<string>("getRawTextFile", new object[] { fileName });
	}
}
