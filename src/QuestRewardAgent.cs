/*
 * Builds and summarizes the reward list of one quest id. The list is created on first access,
 * which the constructor triggers through InitMaxReward. The rewards come from the id itself or,
 * when only a timer quest has that id, from the timer quest's internalId. InitMaxReward records
 * which resource kinds and silver appear, the largest resource reward with its type and boost icon
 * name, and the silver amount. These values stay fixed for the agent's lifetime, because the list
 * is never rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using DB;

public class QuestRewardAgent
{
	private List<QuestReward> _rewards = null;
    private bool foodRewardMax = false;
    private bool woodRewardMax = false;
    private bool oreRewardMax = false;
    private bool sliverRewardMax = false;

    /// <summary>
    /// Boost icon names set by InitMaxReward; each stays empty when nothing sets it.
    /// </summary>
    private string _maxResouceIcon = string.Empty;
    private string _silverIcon = string.Empty;

    private bool hadFoodReward = false;
    private bool hadWoodReward = false;
    private bool hadOreReward = false;
    private bool hadSilverReward = false;

    private CityManager.ResourceTypes _maxResourceType;
    /// <summary>
    /// Holds the largest ResourceReward value seen, starting from 0, and the value of the last
    /// SilverReward.
    /// </summary>
    private int _maxRewardCount;
    private int _silverRewardCount;

    long questId;  
    public QuestRewardAgent(long questId)
    {
        this.questId = questId;
        InitMaxReward();
    } 

    public int SilverRewardCount
    {
        get { return _silverRewardCount; }
    }

    public string SilverIcon
    {
        get { return _silverIcon; }
    }

    public int MaxRewardCount
    {
        get { return _maxRewardCount; }
    }
    public string MaxResouceIcon
    {
        get { return _maxResouceIcon; }
    }

    private QuestData2 Quest
    {
        get 
        { 
            return DBManager.inst.DB_Quest.Get(questId); 
        }
    }
    private TimerQuestData TimeQuest
    {
        get
        {
            return DBManager.inst.DB_Local_TimerQuest.Get(questId);
        }
    }


    public CityManager.ResourceTypes MaxResourceType
    {
        get { return _maxResourceType; }
    }

    
	public List<QuestReward> Rewards
	{
		get
		{
			if (_rewards == null)
			{
                int internalId = (int)questId;
                // When DB_Quest has no quest with this id but the timer-quest database does, the
                // rewards come from the timer quest's internalId; otherwise the id itself is used.
                if (Quest == null && TimeQuest != null)
                {
                    internalId = TimeQuest.internalId;
                }
                _rewards = QuestReward.CreateReward(internalId);
			}
			return _rewards;
		}
	}

    private void InitMaxReward()
    {
        using (List<QuestReward>.Enumerator it = Rewards.GetEnumerator())
        {
            while (it.MoveNext())
            {
                QuestReward rewardData = it.Current;
                if (rewardData is ResourceReward)
                {
                    ResourceReward resourceRewardData = rewardData as ResourceReward;
                    // Only a strictly larger value replaces the maximum, so ties keep the first
                    // one. Example: food 500, wood 800 and ore 800 give a maximum of 800 with type
                    // WOOD.
                    if (_maxRewardCount < resourceRewardData.value)
                    {
                        _maxRewardCount = resourceRewardData.value;
                        _maxResourceType = resourceRewardData.type;
                    }
                    // Only food, wood and ore set a had-flag; other resource types take part only
                    // in the maximum.
                    switch (resourceRewardData.type)
                    {
                        case CityManager.ResourceTypes.FOOD:
                            {
                                hadFoodReward = true;
                            }
                            break;
                        case CityManager.ResourceTypes.WOOD:
                            {
                                hadWoodReward = true;
                            }
                            break;
                        case CityManager.ResourceTypes.ORE:
                            {
                                hadOreReward = true;
                            }
                            break;

                    }
                }
                else if(rewardData is SilverReward)
                {
                    hadSilverReward = true;
                    // With several SilverRewards, the count is taken from the last one.
                    _silverRewardCount = rewardData.GetValue();
                    _silverIcon = "silverboost";
                }
            }
        }

        foodRewardMax = false;
        woodRewardMax = false;
        oreRewardMax = false;
        sliverRewardMax = false;
        // If no resource reward is above 0, _maxResourceType keeps its default enum value and this
        // switch still runs on it. A type not listed here leaves the icon empty and every max flag
        // false.
        switch (_maxResourceType)
        {
            case CityManager.ResourceTypes.FOOD:
                {
                    foodRewardMax = true;
                    _maxResouceIcon = "foodboost";
                }
                break;
            case CityManager.ResourceTypes.WOOD:
                {
                    _maxResouceIcon = "woodboost";
                    woodRewardMax = true;
                }
                break;
            case CityManager.ResourceTypes.ORE:
                {
                    _maxResouceIcon = "oreboost";
                    oreRewardMax = true;
                }
                break;
            // SILVER is reached only when it is the type of the largest ResourceReward, or the
            // default type; SilverReward entries do not change _maxResourceType.
            case CityManager.ResourceTypes.SILVER:
                {
                    _maxResouceIcon = "silverboost";
                    sliverRewardMax = true;
                }
                break;
        }
    }

    public bool HadFoodReward()
    {
        return hadFoodReward;
    }
    public bool HadWoodReward()
    {
        return hadWoodReward;
    }
    public bool HadOreReward()
    {
        return hadOreReward;
    }

    public bool HadSilverReward()
    {
        return hadSilverReward;
    }

    public bool FoodRewardMax()
    {
        return foodRewardMax;
    }
    public bool WoodRewardMax()
    {
        return woodRewardMax;
    }
    public bool OreRewardMax()
    {
        return oreRewardMax;
    }
    public bool SilverRewardMax()
    {
        return sliverRewardMax;
    }

	
}
