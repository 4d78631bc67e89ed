/*
 * Holds one row of the building glory table and derives its display values by asking
 * ConfigManager's other tables. ReqItemCount passes the raw item cost through a benefit
 * calculation and floors the result at zero. IsMaxGlory and NextBuildingGloryMainInfo follow
 * nextId to the next row. The building properties turn reqBuildingId into a level and a type, and
 * BuildingGloryMaxLevel scans every glory row of the same type for its highest level.
 */
using UnityEngine;
using System;

public  class BuildingGloryMainInfo
{
	#region sheadr
	public int internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "group_id")]
	public int groupId;

	[Config(Name = "req_buildings_id")]
	public int reqBuildingId;

	[Config(Name = "next_id")]
	public int nextId;

	//lvl
	[Config(Name = "level")]
	public int level;

	//power
	[Config(Name = "power")]
	public long power;

	[Config(Name = "req_item_id")]
	public int reqItemId;

	[Config(Name = "req_item_value")]
	public int reqItemCount;

	[Config(Name = "link_iap_package_group_id")]
	public int iapPackageId;

	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits benefits;

	#endregion

	public int ReqItemCount
	{
		get
		{
			float calculated = ((float)reqItemCount);
			// The cast truncates toward zero, so a benefit result of 7.9 becomes 7; a negative
			// result is then clamped to 0.
			var res = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(calculated, "calc_building_glory_material_1_cost_decrease");
			return res <= 0 ? 0 : res;
		}
	}

	public bool IsMaxGlory
	{
		get
		{
			// A nextId of 0 or below marks the last step, which leaves no next row.
			return nextId <= 0;
		}
	}

	public BuildingGloryMainInfo NextBuildingGloryMainInfo
	{
		get
		{
			return ConfigManager.inst.DB_BuildingGloryMain.Get(nextId);
		}
	}

	public int ReqBuildingId
	{
		get
		{
			return reqBuildingId;
		}
	}

	public int ReqBuildingMinLevel
	{
		get
		{
			var data = ConfigManager.inst.DB_Building.GetData(ReqBuildingId);
			if (data != null)
			{
				return data.Building_Lvl;
			}
			// Falls back to level 1 when the building row is missing.
			return 1;
		}
	}

	public string BuildingType
	{
		get
		{
			var data = ConfigManager.inst.DB_Building.GetData(ReqBuildingId);
			if (data != null)
			{
				return data.Type;
			}
			return string.Empty;
		}
	}

	public int BuildingGloryMaxLevel
	{
		get
		{
			var resLevel = 0;
			var allData = ConfigManager.inst.DB_BuildingGloryMain.GetBuildingGloryMainInfoList();
			if (allData != null)
			{
				// Each comparison calls BuildingType on both rows, so every row costs a building
				// lookup. Rows whose building is missing have an empty type, and they match this
				// row when its building is missing too.
				allData = allData.FindAll(x => x.BuildingType == this.BuildingType);
				if (allData != null)
				{
					for (int i = 0; i < allData.Count; ++i)
					{
						if (resLevel < allData[i].level)
						{
							resLevel = allData[i].level;
						}
					}
				}
			}

			// Stays 0 when no row matches.
			return resLevel;
		}
	}
}
