/// <summary>
/// Holds the level and experience values that LevelUpSliderComponent reads: old and new level,
/// experience and per-level maximum for each, plus a max-level flag. A non-positive maximum makes
/// the component log an error and draw nothing.
/// </summary>
public class LevelUpSliderComponentData : IComponentData {
	
	private int _curLevel;
	private int _newLevel;

	private long _curExp;
	private long _curLevelExpMax;
	
	private long _newExp;
	private long _newLevelExpMax;

	private bool _isMaxLevel;

	public LevelUpSliderComponentData(){}

	/// <summary>
	/// The parameter order is both experience values first and then both maximums, unlike the field
	/// order, so positional callers must pass curExp, newExp, curLevelExpMax, newLevelExpMax.
	/// </summary>
	public LevelUpSliderComponentData(int curLevel,int newLevel,long curExp,long newExp,long curLevelExpMax,long newLevelExpMax,bool isMaxLevel)
	{
		CurLevel = curLevel;
		NewLevel = newLevel;
		CurExp = curExp;
		NewExp = newExp;
		CurLevelExpMax= curLevelExpMax;
		NewLevelExpMax = newLevelExpMax;
		IsMaxLevel = isMaxLevel;
	}

	#region Properties
	public int CurLevel
	{
		get{
			return _curLevel;
		}
		set{
			_curLevel = value;
		}
	}

	public int NewLevel
	{
		get{
			return _newLevel;
		}
		set{
			_newLevel = value;
		}
	}

	public long CurExp
	{
		get{
			return _curExp;
		}
		set{
			_curExp = value;
		}
	}

	public long CurLevelExpMax
	{
		get{
			return _curLevelExpMax;
		}
		set{
			_curLevelExpMax = value;
		}
	}

	public long  NewExp
	{
		get{
			return _newExp;
		}
		set{
			_newExp = value;
		}
	}

	public long NewLevelExpMax
	{
		get{
			return _newLevelExpMax;
		}
		set{
			_newLevelExpMax = value;
		}
	}

	public bool IsMaxLevel
	{
		get{
			return _isMaxLevel;
		}
		set{
			_isMaxLevel = value;
		}
	}
	#endregion
}
