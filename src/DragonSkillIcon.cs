/*
 * Fills a skill icon from config, loading the group's texture and, when the group is unlocked,
 * showing the skill level and star count with the icon in normal colour. A locked group hides the
 * unlocked parts and greys the icon. A missing skill or group entry logs an error and leaves the
 * widget as it was.
 */
using UnityEngine;

public class DragonSkillIcon : MonoBehaviour
{
    [SerializeField] private GameObject _rootUnlocked;
    [SerializeField] private GameObject _rootStarLevel;
    [SerializeField] private UITexture _icon;
    [SerializeField] private UILabel _level;
	[SerializeField] private UILabel _starLevel;

    public void SetSkillId(int skillId)
    {
        ConfigDragonSkillMainInfo skillInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skillId);
        if (skillInfo == null)
        {
            D.error("can not find skill info for skill id: " + skillId);
            return;
        }

        ConfigDragonSkillGroupInfo groupInfo = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(skillInfo.group_id);
        if (groupInfo == null)
        {
            D.error("can not find skill group info for skill id: " + skillId);
            return;
        }

        BuilderFactory.Instance.HandyBuild(_icon, groupInfo.IconPath, null);

        bool unlocked = ConfigManager.inst.DB_ConfigDragonSkillGroup.CheckDragonSkillGroupIsUnLock(groupInfo.internalId);
        if (unlocked)
        {
            _rootUnlocked.SetActive(true);
            // The level comes from the skill entry itself, not from the group.
            _level.text = skillInfo.level.ToString();

            DB.DragonData dragonData = PlayerData.inst.dragonData;
            if (dragonData == null)
            {
                D.error("no dragon data");
                return;
            }

            int starLevel = dragonData.GetSkillGroupStarLevel(groupInfo.internalId);
			_starLevel.text = starLevel.ToString();

            // The star badge appears only once the group has at least one star.
            _rootStarLevel.SetActive(starLevel > 0);

			GreyUtility.Normal(_icon.gameObject);
        }
        else
        {
            _rootUnlocked.SetActive(false);
			// Locked groups get a greyed icon and no level or star display.
			GreyUtility.Grey(_icon.gameObject);
        }
    }
}
