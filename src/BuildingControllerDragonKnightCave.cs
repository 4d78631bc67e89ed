/*
 * Controls the dragon knight cave building. It shows an opening effect over the cave unless the
 * knight's current dungeon already ended earlier today, and it opens the dungeon scene when
 * selected. While enabled it listens for knight data changes and dungeon time-out messages; a
 * time-out shows a cooldown toast once the dungeon end time has passed. With no knight, selection
 * shows a toast and mounts a hint on the dragon knight chamber building instead.
 */
using UI;
using I2.Loc;

public class BuildingControllerDragonKnightCave : BuildingControllerNew
{
    private const string OPEN_VFX = "Prefab/VFX/fx_dragon_rider"; 
    /// <summary>
    /// Handle of the playing effect, where 0 means none. Checking it keeps the effect from being
    /// created or deleted twice.
    /// </summary>
    private long _vfxhandle;

	private void OnEnable()
	{
		AddEventHandler();
		DragonKnightDataChanged(null);
	}

	private void OnDisable()
	{
		if (GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
		{
			RemoveEventHandler();
		}
	}
    

	public override void InitBuilding()
	{
		base.InitBuilding();

		onBuildingSelected += OnBuildingSelected;
	}

	public override void Dispose()
	{
		base.Dispose();

		onBuildingSelected -= OnBuildingSelected;
		DB.DBManager.inst.DB_DragonKnight.onDataChanged -= DragonKnightDataChanged;
	}

	void DragonKnightDataChanged(DB.DragonKnightData obj)
	{
		DB.DragonKnightData data = DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
		if (null != data)
		{
			// Counting as done today needs an end time that is already past and falls on today's
			// date. For example, a dungeon that ended yesterday or ends later still plays the
			// effect.
			bool dungeonDoneToday = (data.CurrentDungeonEndTime < NetServerTime.inst.ServerTimestamp) &&
			                     NetServerTime.inst.IsToday(data.CurrentDungeonEndTime);
			if (!dungeonDoneToday)
			{
				if (_vfxhandle == 0)
				{
					_vfxhandle = VfxManager.Instance.CreateAndPlay(OPEN_VFX, this.transform);
				}
			}
			else
			{
				if (_vfxhandle != 0)
				{
					VfxManager.Instance.Delete(_vfxhandle);
					_vfxhandle = 0;
				}
			}
		}
	}

	void OnSecondHandler(int time)
	{
        
	}

	void OnBuildingSelected()
	{
		EnterDragonKightCave();
	}

	void EnterDragonKightCave()
	{
        AudioManager.Instance.StopAndPlaySound("sfx_city_click_dragon_knight_cave");
		DB.DragonKnightData data = DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
		if (null == data)
		{
			UIManager.inst.toast.Show(ScriptLocalization.Get("toast_dragon_knight_not_summoned_yet", true));
			BuildingControllerDragonKnight bc = CitadelSystem.inst.BuildingRoot.GetComponentInChildren<BuildingControllerDragonKnight>();
			if(null != bc)
			{
				LinkerHub.Instance.MountHint(bc.transform, 0, null);
			}
			return;
		}
		DragonKnightUtils.ShowDungeonScene();
	}

	void OnDragonKnightDungeonReset(object data)
	{
		DB.DragonKnightData dKnightData = DB.DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
		if (null != dKnightData)
		{
			if(dKnightData.CurrentDungeonEndTime <= NetServerTime.inst.ServerTimestamp)
			{
				UIManager.inst.toast.Show(Utils.XLAT("toast_dragon_knight_dungeon_cooldown_complete"));
			}
		}
	}

	/// <summary>
	/// Each handler is removed before it is added, so repeated enables leave a single subscription
	/// rather than several.
	/// </summary>
	void AddEventHandler()
	{
		DB.DBManager.inst.DB_DragonKnight.onDataChanged -= DragonKnightDataChanged;
		DB.DBManager.inst.DB_DragonKnight.onDataChanged += DragonKnightDataChanged;
		MessageHub.inst.GetPortByAction("dragon_knight_dungeon_time_out").RemoveEvent(OnDragonKnightDungeonReset);
		MessageHub.inst.GetPortByAction("dragon_knight_dungeon_time_out").AddEvent(OnDragonKnightDungeonReset);
	}

	void RemoveEventHandler()
	{
		DB.DBManager.inst.DB_DragonKnight.onDataChanged -= DragonKnightDataChanged;
		MessageHub.inst.GetPortByAction("dragon_knight_dungeon_time_out").RemoveEvent(OnDragonKnightDungeonReset);
	}
}
