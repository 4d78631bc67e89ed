/*
 * Fills a grid of 31 ParadeGroundSlot visuals from the city's troop counts by class.
 * FreshCityTroops rebuilds the static troopsParam from city troops minus troops held by
 * CityTroopsAnimManager, and every AddMoreTroops call lays out the whole grid again through
 * SetParadeGround. IsSlotFull picks one of two layouts: 112 troops per slot when everything fits,
 * or shares of 26 slots when it does not. Change handlers are attached and removed only while the
 * engine is ready and not shutting down.
 */
using UnityEngine;
using DB;

public class ParadeGroundManager : MonoBehaviour
{
	public ParadeGroundSlot[] slots;
	private const int MIN_SLOT_TROOP_NUM = 112;
	public const int PARADE_GROUND_SLOT_FULL_BASE_COUNT = 26;
	public const int PARADE_GROUND_SLOT_COUNT = 31;
	private const int PARADE_GROUND_SLOT_COL_COUNT = 8;
	private const int PARADE_GROUND_SLOT_HEIGHT = 100;
	private const int PARADE_GROUND_SLOT_WIDTH = 100;
	/// <summary>
	/// Static, so every instance reads and writes the same counts.
	/// </summary>
	public static ParadeGroundTroopsInfo troopsParam = new ParadeGroundTroopsInfo();

	public class ParadeGroundTroopsInfo  
	{
		int _totalTroopCount;

		int[] _troopCount = new int[(int)TroopType.max];

		public int totalTroopCount
		{
			get
			{
				return _totalTroopCount;
			}
			private set
			{
				_totalTroopCount = value;
			}
		}

		public int troopTypeCount
		{
			get
			{
				return _troopCount.Length;
			}
		}

		/// <summary>
		/// Out-of-range types are ignored, and a changed value makes totalTroopCount be summed
		/// again over all types.
		/// </summary>
		public int this[TroopType type]
		{
			get
			{
				if ((int)type >= troopTypeCount)
					return 0;

				return _troopCount[(int)type];
			}
			set
			{
				if ((int)type >= troopTypeCount)
					return;

				if (_troopCount[(int)type] != value)
				{
					_troopCount[(int)type] = value;
					int total = 0;
					for (int i = 0; i < troopTypeCount; i++)
					{
						total += _troopCount[i];
					}
					totalTroopCount = total;
				}

			}
		}
			
		/// <summary>
		/// Writes only the array; totalTroopCount keeps its value.
		/// </summary>
		public int this[int inIndex]
		{
			get
			{
				if (inIndex >= troopTypeCount)
					return 0;
				
				return _troopCount[inIndex];
			}
			set
			{
				if (inIndex >= troopTypeCount)
					return;

				_troopCount[inIndex] = value;
			}
		}

		/// <summary>
		/// Zeroes the per-type counts only; totalTroopCount changes at the next write through the
		/// TroopType indexer.
		/// </summary>
		public void Clear()
		{
			for (int i=0; i<_troopCount.Length; i++)
			{
				_troopCount[i] = 0;
			}
		}
	}

	public void Awake()
	{
		Init();
	}

	public void OnEnable()
	{
		if(GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
		{
			DBManager.inst.DB_City.onCityTroopChanged += OnCityDataUpdate;
			DBManager.inst.DB_City.onDataRemoved += FreshCityTroops;
		}
	}

	public void OnDisable()
	{
		if(GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
		{
			DBManager.inst.DB_City.onCityTroopChanged -= OnCityDataUpdate;
			DBManager.inst.DB_City.onDataRemoved -= FreshCityTroops;
		}
	}

	public void Init()
	{
	}

	public void FreshCityTroops()
	{
		var captity = PlayerData.inst.playerCityData.cityTroops;
		var animTroops = CityTroopsAnimManager.inst.cityTroops;
		
		troopsParam.Clear();
		ClearParadeGround();
		foreach(var key in captity.troops.Keys)
		{
			Unit_StatisticsInfo data = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
			if(data != null)
			{
				// Traps are not filtered here: every unit with statistics is added under its type,
				// and the indexer ignores types outside the array.
				AddMoreTroops((TroopType)data.GetUnitType(), captity.troops[key]);
			}
		}

		var iter2 = animTroops.Keys.GetEnumerator();
		while(iter2.MoveNext())
		{
			// Troops currently held by the animation manager are subtracted.
			AddMoreTroops(iter2.Current, -animTroops[iter2.Current]);
		}
	}

	public void AddMoreTroops(TroopType troopType, int troopCount)
	{
		troopsParam[troopType] += troopCount;
		SetParadeGround(troopsParam);
	}
		
	public void ClearParadeGround()
	{
		for (int i = 0; i < PARADE_GROUND_SLOT_COUNT; i++)
		{
			slots[i].Clear();
		}
	}

	/// <summary>
	/// With 300 infantry and no overflow, infantry needs ceil(300/112) = 3 slots: two show 112/112
	/// and the third shows 76. In full mode, 2500 of 5000 troops get ceil(26*0.5) = 13 slots of
	/// 5000/26 = 192, and the last slot shows 2500 % 192 = 4. Slots stop at 31.
	/// </summary>
	public void SetParadeGround(ParadeGroundTroopsInfo info)
	{
		troopsParam = info;
		//save it for each troop's troop count
		TroopType[] infoTroopType = new TroopType[PARADE_GROUND_SLOT_COUNT];
		int[] infoTroopCount = new int[PARADE_GROUND_SLOT_COUNT];
		int slotIndex = 0;

		int slotFullCount = 0;
		int NeedTroops = 0;
		bool fullSlot = IsSlotFull(info);
			for(int typeIndex = 0; typeIndex < (int)TroopType.max; typeIndex++)
			{
				//count how many slots in.
				if(fullSlot)
				{
					slotFullCount = Mathf.CeilToInt(PARADE_GROUND_SLOT_FULL_BASE_COUNT * (((float)info[typeIndex] / info.totalTroopCount)));

					#region the number of troop in each slot.
					NeedTroops = info.totalTroopCount / PARADE_GROUND_SLOT_FULL_BASE_COUNT;

					#endregion
				}
				else
				{
					slotFullCount = Mathf.CeilToInt((float)info[typeIndex] / (float) MIN_SLOT_TROOP_NUM);
					NeedTroops = MIN_SLOT_TROOP_NUM;
				}
				if(slotFullCount < 1)
				{
					continue;
				}
				//the first N - 1 slots count same type
				for(int i = 0; slotIndex < PARADE_GROUND_SLOT_COUNT && i < slotFullCount - 1; i++, slotIndex++)
				{
					infoTroopType[slotIndex] = (TroopType)typeIndex;
					infoTroopCount[slotIndex] = MIN_SLOT_TROOP_NUM;
					slots[slotIndex].SetSlot((TroopType)typeIndex, NeedTroops, NeedTroops);
				}
				//the Nth slot is the rest troops
				if(slotFullCount > 0 && slotIndex < PARADE_GROUND_SLOT_COUNT)
				{
					infoTroopType[slotIndex] = (TroopType)typeIndex;
					infoTroopCount[slotIndex] = info[typeIndex] % MIN_SLOT_TROOP_NUM;
					//show how many troops in this slot
					slots[slotIndex].SetSlot((TroopType)typeIndex, info[typeIndex] % NeedTroops == 0 ? NeedTroops : ( info[typeIndex] % NeedTroops), NeedTroops);
					slotIndex++;
				}
			}
			//the rest slots is empty
			for(int i = slotIndex; i < PARADE_GROUND_SLOT_COUNT; i++)
			{
				slots[i].Clear();
			}
	}

	private void OnCityDataUpdate(long cityId)
	{
		if(cityId == PlayerData.inst.cityId)
		{
			FreshCityTroops();
		}
	}

	/// <summary>
	/// Adds up the slots each type needs at 112 per slot; more than 31 switches to the proportional
	/// layout, so 4000 troops of one type, which need 36 slots, already do.
	/// </summary>
	private bool IsSlotFull(ParadeGroundTroopsInfo info)
	{
		int neededTroops = 0;
		for(int i = 0; i < info.troopTypeCount; i++)
		{
			neededTroops += Mathf.CeilToInt(info[i]/(float)MIN_SLOT_TROOP_NUM);
		}
		if(neededTroops >  PARADE_GROUND_SLOT_COUNT)
		{
			return true;
		}

		return false;
	}
}
