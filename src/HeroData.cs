/*
 * Holds one hero's progression and profile state: experience, the level derived from it through
 * the hero point table, name, portrait index, troop id, unit state and a Properties object keyed
 * by the hero id. The constructor is private, so instances come from CreateHeroData. The
 * Experience setter and LoadHeroData both store experience through SetExperience, which recomputes
 * the level and publishes power and stat-change events through GameEngine.Instance.events.
 */
using System.Collections;
using System;

public class HeroData
{
	public const int InvalidID = 0;

	public const int AccessorySlots = 3;

	public const int InvalidAccessorySlot = -1;

	public const string HeroClassString = "hero";

	public int ID
	{
		get
		{
			return _id;
		}
		private set
		{
			_id = value;
		}
	}

	public int Level
	{
		get
		{
			return _level;
		}
	}

	/// <summary>
	/// Looks up the hero class statistics row for the given level and returns its Power, or 0 when
	/// no row exists.
	/// </summary>
	int PowerForLevel(int level)
	{
		int ret = 0;
		Unit_StatisticsInfo stat = ConfigManager.inst.DB_Unit_Statistics.GetData(HeroClassString, level);
		if(stat != null)
		{
			ret = stat.Power;
		}
		return ret;
	}

	public int Experience
	{
		set
		{
			// The raw value is passed through Property.EffectiveValue for XP_BONUS on this hero,
			// so the stored value is the boosted amount.
			SetExperience((int)Property.EffectiveValue(value, Property.XP_BONUS, _id, Effect.ConditionType.all), true);
		}
		get
		{
			return _experience;
		}
	}

	//SetExperience doesn't call the property EffectiveValue, so XP_BONUS is applied only once.
	void SetExperience(int experience, bool sendEvent)
	{
		// By operator precedence this accepts a changed non-negative value, or zero even when
		// unchanged; a negative value is ignored. For example, with _experience already 0, passing
		// 0 still recomputes the level and can still send an Experience event.
		if(experience != _experience && experience >= 0 || experience == 0)
		{
			int oldExperience = _experience;
			_experience = experience;

			int oldLevel = _level;
			int newLevel = ConfigManager.inst.DB_Hero_Point.LevelForXP(_experience);
			bool levelUp = newLevel != oldLevel;
			if(levelUp)
			{
				_level = newLevel;
				// The event carries the Power difference between the two levels, e.g. 80 at level
				// 4 minus 50 at level 3 gives 30; a level drop gives a negative value. It is
				// published even when sendEvent is false.
				GameEngine.Instance.events.Publish_onPowerIncreased(PowerForLevel(newLevel) - PowerForLevel(oldLevel));
			}

			if(sendEvent)
			{
				// The Experience event goes out before the Level event, and both carry old and new
				// values.
				GameEngine.Instance.events.Send_OnHeroStatChanged(
					new Events.HeroStatChangedArgs(_id, Events.HeroStat.Experience, oldExperience, experience));
				if (levelUp)
				{
					GameEngine.Instance.events.Send_OnHeroStatChanged(
						new Events.HeroStatChangedArgs(_id, Events.HeroStat.Level, oldLevel, newLevel));
				}
			}
		}
	}

	public long troopId
	{
		get
		{
			return _troopId;
		}
		set
		{
			SetTroops(value);
		}
	}

	private void SetTroops(long newTroopId) {
		_troopId = newTroopId;
	}

	public string heroName
	{
		get
		{
			return _heroName;
		}
		set
		{
			_heroName = value;
			// Send changed event.
			GameEngine.Instance.events.Send_OnHeroStatChanged(new Events.HeroStatChangedArgs(this.ID, Events.HeroStat.Information, 0, 0));			
		}
	}

	public int heroPortraitIndex
	{
		get
		{
			return _heroPortraitIndex;
		}
		set
		{
			_heroPortraitIndex = value;
			// Send changed event.
			GameEngine.Instance.events.Send_OnHeroStatChanged(new Events.HeroStatChangedArgs(this.ID, Events.HeroStat.Information, 0, 0));			
		}
	}

	public static HeroData CreateHeroData(int inID)
	{
		// Returns null for InvalidID, so callers must check the result.
		if(inID == InvalidID)
		{
			return null;
		}
		return new HeroData(inID);
	}

	HeroData(int inID)
	{
		_id = inID;
		_properties = new Properties(_id);
	}

	public Properties Properties
	{
		get
		{
			return _properties;
		}
	}

	private int _id;
	private int _level;
	private int _experience;
	private Properties _properties;
	
	private string _heroName = null;
	private int _heroPortraitIndex = 0;

	private long _troopId = 0;

	private UnitState _state = UnitState.guarding;
	public UnitState State
	{
		get { return _state; }
		set
		{
			// Only a real change sends HeroStateChanged, carrying the previous and new state.
			if (_state != value)
			{
                var old = _state;
				_state = value;
                GameEngine.Instance.events.Send_OnHeroStateChanged(
                    new Events.HeroStateChangedArgs(_id, old, _state));
			}
		}
	}

	public void LoadHeroData(Hashtable inHashTable)
	{
		// A null table is ignored. The xp value is stored without the XP bonus and without stat
		// events; setting the name and icon through their properties then sends two Information
		// events.
		if(inHashTable == null) return;
		int experience = int.Parse( inHashTable["xp"].ToString() );
		SetExperience(experience, false);

		heroName = inHashTable["name"].ToString();
		heroPortraitIndex = Convert.ToInt32( inHashTable["icon"] );
	}

	public DB.InventoryItemData GetAccessory(int inSlot)
	{
		return null;
	}

	public int GetAccessorySlot(DB.InventoryItemData inAccessory)
	{
		return InvalidAccessorySlot;
	}

	public int GetFreeAccessorySlot()
	{
		return InvalidAccessorySlot;
	}

	public bool ReceivedSetAccessory(DB.InventoryItemData inAccessory, int inSlot)
	{
		return true;
	}

	public bool SendSwapAccessory(int inSlot, DB.InventoryItemData inAccessoryInInventory)
	{
		return false;
	}

	public void LoaclSwapAccessory(int slot1, int slot2)
	{
	}

	public void OnEquipmentDataChanged(long itemId)
	{
	}

    public void SendSetHead(Hero_EquipmentData inHeadData)
    {
    }

    public void SendSetHair(Hero_EquipmentData inHairData)
    {
    }

	void RemoveEquipmentEffects(long itemID, bool debug = true)
	{
	}


    void RemoveEquipmentSetEffects(long itemID, bool debug = true)
    {
    }

	public delegate void OnDataSetAccessory(DB.InventoryItemData inEquipment, int inSlot);
}
