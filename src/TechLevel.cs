/*
 * Wraps one row of tech-level data from the DB, exposes its fields read-only, and adds a mutable
 * research state. The prerequisite checks combine that state with live game data: required tech
 * ranks from ResearchManager, building levels from CityManager, and the city's current resources
 * compared against costs adjusted by BenefitCost. PlayerHasPrereqs is the combined check. Levels
 * sort by Level alone.
 */
using System;
using System.Collections.Generic;
using DB;

public class TechLevel : IComparable<TechLevel>
{
	private readonly TechLevelData _techLevel;
    public double ResearchStart;
    public double ResearchEnd;

	public TechLevel(TechLevelData techLevelData)
	{
		_techLevel = techLevelData;
	}

	public int InternalID
	{
		get
		{
			return _techLevel.InternalID;
		}
	}

    public string ID
    {
        get
        {
            return _techLevel.ID;
        }
    }
    public string Desc
    {
        get
        {
            return _techLevel.Description;
        }
    }
    public Tech Tech
    {
        get
        {
            // Looked up from ConfigManager by the data's tech internal ID on every read; the
            // result is not cached.
            return ConfigManager.inst.DB_Techs[_techLevel.TechInternalID];
        }
    }
    public int Level
    {
        get
        {
            return _techLevel.TechLevel;
        }
    }
    public int Time
    {
        get
        {
            return _techLevel.Duration;
        }
    }
    public int Power
    {
        get
        {
            return _techLevel.Power;
        }
    }

    public List<int> RequiredTechs
    {
        get
        {
            return _techLevel.RequiredTechLevels;
        }
    }

    public List<int> RequiredBuildings
    {
        get
        {
            return _techLevel.RequiredBuildingLevels;
        }
    }

    public List<Effect> Effects
    {
        get
        {
            return _techLevel.Effects;
        }
    }

    public List<KeyValuePair<CityResourceInfo.ResourceType, int>> Costs
    {
        get
        {
            return _techLevel.Costs;
        }
    }

	public string Name
    {
        get 
        {
            return _techLevel.Name;
        }
    }

	public string NameKey
	{
		get
		{
			return _techLevel.NameLocKey;
		}
	}

	/// <summary>
	/// Combare to other tech level
	/// </summary>
	/// <param name="other">Object to combare with</param>
	/// <returns>-1 for smaller, 0 for equals and 1 for greater</returns>
	public int CompareTo(TechLevel other)
	{
        // Compares only Level, so levels of different techs with the same Level compare as equal.
        // A null other throws NullReferenceException.
        return Level.CompareTo(other.Level);
	}

	public enum ResearchState
	{
        Available,
        InProgress,
        Completed
	}

    private ResearchState _state = ResearchState.Available;

    public ResearchState State
    {
        get 
        {
            return _state;
        }
        set
        {
            SetState(value);
        }
    }

    /// <summary>
    /// Only stores the value; a change triggers no event or other side effect.
    /// </summary>
    public void SetState(ResearchState state)
    {
        if (_state != state)
        {
            _state = state;
        }
    }

    public bool IsAvailable
    {
        get 
        {
            return State == ResearchState.Available;
        }
    }

    public bool IsInProgress
    {
        get 
        {
            return State == ResearchState.InProgress;
        }
    }

    public bool IsCompleted
    {
        get 
        {
            return State == ResearchState.Completed;
        }
    }

    public bool PlayerHasReqTechLevels
    {
        get
        {
            for (int index = 0; index < RequiredTechs.Count; ++ index)
            {
                // A requirement fails only when ResearchManager knows the required level and the
                // player's rank in that level's tech is below it. IDs the manager doesn't contain
                // are passed over. Example: a required level 3 with a current rank of 2 returns
                // false.
                if (ResearchManager.inst.Contains(RequiredTechs[index]) && ResearchManager.inst.Rank(ResearchManager.inst.GetTechLevel(RequiredTechs[index]).Tech) < ResearchManager.inst.GetTechLevel(RequiredTechs[index]).Level)
                {
                    return false;
                }
            }
            return true;
        }
    }
    public bool PlayerHasReqBuildingLevel
    {
        get
        {
            for (int index = 0; index < RequiredBuildings.Count; ++ index)
            {
                BuildingInfo buildInfo = ConfigManager.inst.DB_Building.GetData(RequiredBuildings[index]);
                // Passes only when at least one building of that type is at or above the required
                // level; a count of zero fails the check.
                if (CityManager.inst.GetBuildingCountOverLevel(buildInfo.Building_Lvl, buildInfo.Type) == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool PlayerHasReqCosts
    {
        get
        {
            DB.CityData city = DB.DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
            for (int i = 0; i < Costs.Count; i++)
            {
                // The current stock is truncated to int before it is compared with the
                // benefit-adjusted cost.
                int resource = (int)city.resources.GetCurrentResource(Costs[i].Key);
                if (resource < BenefitCost(Costs[i].Key, Costs[i].Value))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public bool PlayerHasPrereqs
    {
        get 
        { 
            // The && operators short-circuit from left to right. A level that isn't Available
            // therefore returns false without reading any city data.
            return IsAvailable && PlayerHasReqCosts && PlayerHasReqBuildingLevel && PlayerHasReqTechLevels; 
        }
    }

    /// <summary>
    /// 根据影响情况，计算实际研究需要的消耗资源
    /// </summary>
    /// <param name="baseValue">原始基础值</param>
    public int BenefitCost(CityResourceInfo.ResourceType type, double baseValue)
    {
        // Food, wood, ore and silver each go through the benefit calculation under their own key.
        // The result is clamped at 0 and then truncated. Any other type returns baseValue
        // truncated, so 120.9 becomes 120.
        switch (type)
        {
            case CityResourceInfo.ResourceType.FOOD:
                return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)baseValue, "calc_research_food_cost"));
            case CityResourceInfo.ResourceType.WOOD:
                return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)baseValue, "calc_research_wood_cost"));
            case CityResourceInfo.ResourceType.ORE:
                return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)baseValue, "calc_research_ore_cost"));
            case CityResourceInfo.ResourceType.SILVER:
                return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)baseValue, "calc_research_silver_cost"));
            default:
                return (int)baseValue;
        }
    }

}
