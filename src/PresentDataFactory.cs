/*
 * Builds PresentData records from config and answers whether the underlying quest or achievement
 * is done. CreateData fills Count, Image, Formula and the image folder from the quest or
 * achievement config. It adds a reward icon for quests only, then stamps the type and ids. A type
 * of None gives null from CreateData and false from IsFinish. Callers reach the class through the
 * lazily created Instance.
 */
using DB;

public class PresentDataFactory
{
    private static PresentDataFactory _instance;

    public PresentDataFactory()
    {
    }

    public static PresentDataFactory Instance
    {
        get
        {
            if(_instance ==null)
            {
                _instance = new PresentDataFactory();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 任务或者成长任务是否完成
    /// </summary>
    /// <returns><c>true</c>, if finish was ised, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    public bool IsFinish(PresentData data)
    {
        bool isFinish = false;
        switch(data.Type)
        {
            case PresentData.DataType.Quest:
                // Quest status comes from the runtime quest table keyed by DataID; status 1 counts
                // as finished.
                QuestData2 qd = DBManager.inst.DB_Quest.Get(data.DataID);
                isFinish = qd.Status == 1;
            break;
            case PresentData.DataType.Achievement:
                // Achievement ids are narrowed to int for the achievement table; state 1 counts as
                // finished.
                AchievementData ad = DBManager.inst.DB_Achievements.Get((int)data.DataID);
                isFinish = ad.State ==1 ;
            break;
            default:
            break;
        }
            
        return isFinish;
    }

    public PresentData CreateData(PresentData.DataType type, int configId, long dataId)
    {
        PresentData data = null;
        switch(type)
        {
            case PresentData.DataType.Quest:
                // The quest data comes from configId, while the reward icon is resolved from
                // dataId.
                data = this.CreateQuestData(configId);
                data.RewardIcon = this.GetRewardIcon(dataId);
            break;
            case PresentData.DataType.Achievement:
                data = this.CreateAchievementData(configId);
            break;
            default:
            break;  
        }
        // Null only for DataType.None; the caller then receives null and no ids are stamped.
        if(data != null)
        {
            data.Type = type;
            data.DataID = dataId;
            data.ConfigID = configId;
        }
        return data;
    }

    /// <summary>
    /// 创建QuestData
    /// </summary>
    /// <returns>The quest data.</returns>
    /// <param name="configId">Config identifier.</param>
    private PresentData CreateQuestData(int configId)
    {
        PresentData data = new PresentData();
        QuestInfo questInfo = ConfigManager.inst.DB_Quest.GetData(configId);
        // The quest's Value becomes Count, the target that presenters divide progress by.
        data.Count = questInfo.Value;
        data.Image = questInfo.Image;
        data.Formula = questInfo.Formula;
        data.ImageParentPath = "Texture/QuestIcons/";
        return data;
    }

    /// <summary>
    /// Takes the icon of the first consumable reward. If there is none, or its name is empty, it
    /// falls back to the UI texture folder plus SilverIcon when the reward has silver, otherwise
    /// plus MaxResouceIcon.
    /// </summary>
    private string GetRewardIcon(long dataID)
    {
        QuestRewardAgent questReward = Utils.GetRewardAgent(dataID);
        string path = string.Empty;
        foreach(QuestReward qr in questReward.Rewards)
        {
            if(qr is ConsumableReward)
            {
                path = qr.GetRewardIconName();
                break;
            }
        }
        if(string.IsNullOrEmpty(path))
        {
            if (questReward.HadSilverReward())
                path = Utils.GetUITextPath()+ questReward.SilverIcon;
            else
                path = Utils.GetUITextPath() + questReward.MaxResouceIcon;
        }
        return path;
    }

    /// <summary>
    /// 创建AchievementData
    /// </summary>
    /// <returns>The achievement data.</returns>
    /// <param name="configId">Config identifier.</param>
    private PresentData CreateAchievementData(int configId)
    {
        PresentData data = new PresentData();
        AchievementInfo achievementInfo = ConfigManager.inst.DB_Achievement.GetData(configId);
        // Achievements take their image from the main group entry found by GroupID, but their
        // Value and Formula from the individual achievement config.
        AchievementMainInfo achievementMainInfo = ConfigManager.inst.DB_AchievementMain.GetData(achievementInfo.GroupID);
        data.Count = achievementInfo.Value;
        data.Image = achievementMainInfo.Image;
        data.Formula = achievementInfo.Formula;
        data.ImageParentPath = "Texture/Achievement/";
        return data;
    }
}
