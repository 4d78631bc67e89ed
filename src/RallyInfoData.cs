/*
 * Base for rally panel data, created through Create, which picks a NormalRallyInfoData for a rally
 * id or a KnightRallyInfoData for an NPC march id. Refresh keeps calling the virtual Prepare until
 * a subclass sets IsInit. After that it calls Process on every call, and it fires
 * OnInitCompleteHandler once. The public properties hold the text, counts and reinforce target the
 * panel shows.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DB;

public class RallyInfoData
{
	public Action OnInitCompleteHandler;

	public enum RallyDataType
	{
		None,
		PVP,
		GVE,
		RAB,
		Building,
		Knight}

	;

	public event Action OnPrepareFail;

	static RallyInfoData CreateByRallyId(long rallyId)
	{
		RallyData _RallyData = DBManager.inst.DB_Rally.Get(rallyId);

		if (_RallyData == null)
		{
			return null;
		}

		RallyInfoData result = new NormalRallyInfoData();
		result.DataID = rallyId;
		return result;
	}

	protected void DispatchPrepareFail()
	{
		if (OnPrepareFail != null)
		{
			OnPrepareFail();
		}
	}

	/// <summary>
	/// Rallies are checked first, so an id found in both tables yields a rally. Returns null if
	/// neither table has the id.
	/// </summary>
	public static RallyInfoData Create(long dataId)
	{
		RallyData _RallyData = DBManager.inst.DB_Rally.Get(dataId);

		if (_RallyData != null)
		{
			return CreateByRallyId(dataId);
		}

		MarchData _MarchData = DBManager.inst.DB_March.Get(dataId);

		if (_MarchData != null)
		{
			return CreateByMarchId(dataId);
		}

		return null;
	}

	private static RallyInfoData CreateByMarchId(long marchId)
	{
		MarchData _MarchData = DBManager.inst.DB_March.Get(marchId);
		if (_MarchData == null)
		{
			return null;
		}
		// Only NPC marches are shown as rallies; any other march gives null.
		if (!_MarchData.IsNpcMarch)
		{
			return null;
		}
		RallyInfoData result = new KnightRallyInfoData();
		result.DataID = marchId;
		return result;
	}

	public long RemainCount { get; set; }

	protected bool IsInit { get; set; }

	public bool TargetIsAllianceBuild { get; set; }

	public bool CanJoin { get; set; }

	public float ProgressValue { get; set; }

	protected bool IsPrepare { get; set; }

	/// <summary>
	/// Stays at -1 unless a subclass sets it.
	/// </summary>
	int _desTroopCount = -1;

	public int DesTroopCount
	{
		get { return _desTroopCount; }
		set { _desTroopCount = value; }
	}

	public int EmptySlot { get; set; }

	RallyDataType _type;

	public RallyDataType Type
	{
		get { return _type; }
		set { _type = value; }
	}

	protected virtual void Prepare()
	{
		IsInit = true;
	}

	/// <summary>
	/// Clearing IsInit makes the next Refresh run the full Prepare sequence again.
	/// </summary>
	public void Reset()
	{
		IsInit = false;
		Refresh();
	}

	/// <summary>
	/// Prepare may leave IsInit false while it waits on asynchronous data. Process and the
	/// completion handler run only once IsInit is true. The handler is cleared after it runs, so it
	/// fires at most once per assignment.
	/// </summary>
	public void Refresh()
	{
		if (!IsInit)
		{
			Prepare();
		}

		if (IsInit)
		{
			Process();

			if (OnInitCompleteHandler != null)
			{
				OnInitCompleteHandler();
				OnInitCompleteHandler = null;
			}
		}
	}

	public string ProgressContent { get; set; }

	protected virtual void Process()
	{
	}

	public bool IsCallBack { get; set; }

	public long DataID { get; set; }

	public bool IsDefense { get; set; }

	public long TargetID { get; set; }

	public long OwerID { get; set; }

	public bool IsMyRally
	{
		get { return OwerID == PlayerData.inst.uid; }
	}

    List<MarchData> marchList = new List<MarchData>(); 

	public List<MarchData> MarchList
	{
		get { return marchList; }
		protected set { marchList = value; }
	}

	/// <summary>
	/// Skips a march the list already contains, using List.Contains.
	/// </summary>
	public void AddMarch(MarchData march)
	{
		if (!marchList.Contains(march))
		{
			marchList.Add(march);
		}
	}

	public bool IsJoined { get; set; }

	public string LeaderName { get; set; }

	public string JoinNum { get; set; }

	public string TroopsInfo { get; set; }

    public long TargetCityID { get; set; }

	MarchAllocDlg.MarchType _reinforceMarchType = MarchAllocDlg.MarchType.reinforce;

    public virtual MarchAllocDlg.MarchType ReinforceMarchType
	{
        get { return _reinforceMarchType; }
		protected set { _reinforceMarchType = value; }
	}

	/// <summary>
	/// Subclasses treat a location with X and Y both 0 as unset.
	/// </summary>
	public Coordinate _reinforceLocation = Coordinate.zero;

	public Coordinate ReinforceLocation
	{
        get { return _reinforceLocation; }
		protected set { _reinforceLocation = value; }
	}
}
