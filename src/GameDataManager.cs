/*
 * Process-wide holder for small shared game state: scroll and building lock flags, a queue of
 * script commands, tile size constants and a lazily loaded translation table. The inst getter
 * creates a persistent GameObject carrying this component on first use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

public class GameDataManager : MonoBehaviour
{
	public static string VERSION = "1.0.67";
	private static GameDataManager _singleton;
    public string mLocale = "EN";
	
	public bool bLoadFonts = true;
    public bool bLoadKingdomFonts = true;
	
	/// <summary>
	/// The half values are exactly half of the full tile sizes: 36 / 2 = 18 and 26.64 / 2 = 13.32.
	/// </summary>
	public const float TILE_WIDTH = 36f;
	public const float TILE_HEIGHT = 26.64f;
	public const float TILE_HWIDTH = 18f;
	public const float TILE_HHEIGHT = 13.32f;
	
	bool _lockScrolling = false;
	bool _lockBuilding = false;
	public bool mButtonDown;
	public int mBuildingSerialOffset = 0;

	Hashtable _xlatTable = null;
	
	public ArrayList mScriptCommands = new ArrayList();
	
	public float XX;
	public float YY;
	public float WW;
	public float HH;
	
	public int currentDebugIndex = 0;
	public System.Collections.IEnumerator CRB;
	public Vector2[] DEBUGWALL = new Vector2[6];
	public bool mLock2 = false;
	public bool mTutorialLock = false;

    private bool bStarted = false;
	
	public static GameDataManager inst
	{
		get
		{
			if ( _singleton == null )
			{
				GameObject gameObject = new GameObject();
				
				_singleton = gameObject.AddComponent<GameDataManager>();
				gameObject.name = "GameDataManager";
				DontDestroyOnLoad(gameObject);
			}

			return _singleton;
		}
	}
	
	
	void Start()
	{
		// The guard makes calls through Activate or Unity do nothing after the first.
		if(bStarted == true)
		{
			return;
		}
		bStarted = true;
	}
	
	public void Activate()
	{
		Start();
	}
	
	public void AddCommand(string _key,object _data)
	{
		mScriptCommands.Add(new CmdAction(_key,_data));
	}
	
	public bool IsScrollLocked()
    {
        return _lockScrolling;
    }
	
	/// <summary>
	/// Locks are plain flags, not counts, so one Unlock clears any number of earlier Lock calls;
	/// the building lock works the same way.
	/// </summary>
	public void LockScrolling()
	{
		_lockScrolling = true;
	}
	
	public void UnlockScrolling()
	{
		_lockScrolling = false;
	}
	
	public bool IsBuildingLocked()
	{
		return _lockBuilding;
	}
	
	public void LockBuilding()
	{
		_lockBuilding = true;
	}
	
	public void UnlockBuilding()
	{
		_lockBuilding = false;
	}
	
	/// <summary>
	/// Loads the Translations asset on first use and keeps it. An empty code returns an empty
	/// string, an unknown code returns itself, and a known code with no entry for mLocale returns
	/// the code prefixed with "!!".
	/// </summary>
	public string XLAT(string code)
	{
		if ( code.Length == 0 )
			return string.Empty;
		
		if ( _xlatTable == null )
		{
			TextAsset text = AssetManager.Instance.HandyLoad("Translations") as TextAsset;
			
			string mRawData = text.text;
			_xlatTable = Utils.Json2Object(mRawData, true) as Hashtable;			
		}
		
		if ( _xlatTable.ContainsKey(code) )
		{
			Hashtable rawData = _xlatTable[code] as Hashtable;
			if(rawData.ContainsKey(mLocale) == true)
			{
                return rawData[mLocale].ToString();
			}
			else
			{
				return "!!" + code;
			}
		}
		
		return code;
	}
	
	public static void LogEvent(string eventName)
	{
	}
};
