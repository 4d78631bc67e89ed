/*
 * Holds one player quest as decoded from a server hashtable: its id, status, type and category.
 * Decode refreshes these only when the base update-time check passes. Config data, the progress
 * presenter and the reward agent all derive from the quest id. Info is looked up on every read,
 * while Present and RewardAgent are built on first use and then kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class QuestData2 : DB.BaseData
{
    public struct Params
    {
        public const string KEY = "user_quest";
        public const string UID = "uid";
        public const string QUEST_ID = "quest_id";
        public const string STATUS = "status";
        public const string TYPE = "type";
        public const string CATEGORY = "category";
    }

    /// <summary>
    /// Types 1 and 2 select the recommend and branch views in QuestDB. Status values run from
    /// progress (0) to complete (1) to claimed (2).
    /// </summary>
    public const int QUEST_TYPE_RECOMMEND = 1;
    public const int QUEST_TYPE_BRANCH = 2;
    public const int QUEST_PROGRESS = 0;
    public const int QUEST_COMPLETE = 1;
    public const int QUEST_CLAIM = 2;

    public const string CATEGORY_BUILD = "build";
    public const string CATEGORY_TAIN = "train";
    public const string CATEGORY_PVE = "pve";
    public const string CATEGORY_PVP = "pvp";
    public const string CATEGORY_RESEARCH = "research";
    public const string CATEGORY_ALLAINCE_JOIN = "alliance_join";
    public const string CATEGORY_ALLAINCE_HELP = "alliance_help";
    public const string CATEGORY_RESOURCE_COLLECT = "resource_collect";
    public const string CATEGORY_RESOURCE_RATE = "resource_rate";
    public const string CATEGORY_RESOURCE = "resource";
    public const string CATEGORY_LEGEND_RECRUITE = "legend_recruit";
    public const string CATEGORY_LEGEND_SKILL_UPGRADE = "legend_skill_up";
    public const string CATEGORY_LEGEND_XP_ITEM_USE = "legend_xp_item";
    public const string CATEGORY_ALLIANCE_QUEST = "legend_quest";
    public const string CATEGORY_DRAGON = "dragon";
    public const string CATEGORY_WISH_WELL = "wish_well";
    public const string CATEGORY_WISH = "wish";
    public const string CATEGORY_PLACE = "place";
    public const string CATEGORY_LORD = "lord";
    public const string CATEGORY_EQUIP = "equip";
    public const string CATEGORY_HEAL = "cure_wounded";
    public const string CATEGORY_TELE = "tele";
    public const string CATEGORY_REWARD = "reward";
    public const string CATEGORY_WOUNDED = "wounded";
    public const string CATEGORY_COMMUNITY = "goto_facebook";

    /// <summary>
    /// QuestDB.CompletedCount counts types below this value as ordinary quests, and its group views
    /// use types above it.
    /// </summary>
    public static int GROUP_QUEST_BEGIN_TYPE = 300;

    /// <summary>
    /// A quest id of 0 marks a quest that has not been decoded with a valid id.
    /// </summary>
    public static int INVALID_ID = 0;
    private long questId = INVALID_ID;
    private int _state = 0;
    private int _type = 0;
    private string _category = null;
    private List<BaseRequirement> _baseRequires;
    private QuestInfo _info;
    private QuestRewardAgent _agent;
    public long QuestID
    {
        get { return questId; }
    }

    public int Status
    {
        get { return _state; }
    }

    public int Type
    {
        get { return _type; }
    }

    public QuestInfo Info
    {
        get
        {
            // Looked up in config on every read, with the id narrowed to int.
            return ConfigManager.inst.DB_Quest.GetData((int)questId);
        }
    }

    public void Claim()
    {
        // Sets only this object's status, to 2, which equals QUEST_CLAIM.
        _state = 2;
    }

    public bool Decode(object orgData, long updateTime)
    {
        bool ret = false;
        // If the base update-time check fails, no field is touched and false is returned.
        if (!CheckAndResetUpdateTime(updateTime))
        {
            return ret;
        }
        if (orgData == null)
        {
            return false;
        }
        Hashtable hashData = orgData as Hashtable;
        // If not a hashtable we have a problem with the data
        if (hashData == null)
        {
            return false;
        }
        // ret becomes true if any of the four UpdateData calls returns true, and QuestDB publishes
        // an update only in that case.
        ret |= DB.DatabaseTools.UpdateData(hashData, QuestData2.Params.QUEST_ID, ref questId);
        ret |= DB.DatabaseTools.UpdateData(hashData, QuestData2.Params.STATUS, ref _state);
        ret |= DB.DatabaseTools.UpdateData(hashData, QuestData2.Params.TYPE, ref _type);
        ret |= DB.DatabaseTools.UpdateData(hashData, QuestData2.Params.CATEGORY, ref _category);
        return ret;
    }

    public string Category
    {
        get { return _category; }
    }

    private BasePresent _present = null;
    public BasePresent Present
    {
        get
        {
            if (_present == null)
            {
                // Built from the config category in Info, not from the decoded _category, and then
                // cached; later changes to the quest data do not rebuild it.
                string progressCategory = Info.Category;
                _present = BasePresent.Create(progressCategory, (int)QuestID, (long)QuestID);
                _present.Data = PresentDataFactory.Instance.CreateData(PresentData.DataType.Quest, (int)QuestID, (long)QuestID);
            }
            return _present;
        }
    }

    public static long GetInternalId(object orgData)
    {
        if (orgData == null)
        {
            // Returns -1 for null or non-hashtable data, and also when quest_id is missing. An
            // unparsable value gives 0, because TryParse sets its out argument to 0 on failure,
            // and 0 equals INVALID_ID.
            return -1;
        }
        Hashtable hashData = orgData as Hashtable;
        // If not a hashtable we have a problem with the data
        if (hashData == null)
        {
            return -1;
        }
        long internalId = -1;
        if (hashData.ContainsKey(Params.QUEST_ID))
        {
            long.TryParse(hashData[Params.QUEST_ID].ToString(), out internalId);
        }
        return internalId;
    }

    public List<BaseRequirement> BaseRequires
    {
        get { return _baseRequires; }
    }

    public QuestRewardAgent RewardAgent
    {
        get
        {
            // Created once per quest object; the agent's constructor builds the reward list right
            // away.
            if (_agent == null)
                _agent = new QuestRewardAgent(questId);
            return _agent;
        }
    }

    public List<QuestReward> Rewards
    {
        get
        { 
            return RewardAgent.Rewards;
        }
    }
}
