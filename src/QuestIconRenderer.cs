using UnityEngine;

/// <summary>
/// The icon of a quest, an alliance (timer) quest or an achievement, as its progress present
/// gives it: a texture, a building prefab or a sprite, with the target count when the present
/// shows one and the upgrade mark for upgrade quests.
/// </summary>
public class QuestIconRenderer : MonoBehaviour
{
    public UITexture texture;
    public UISprite sprite;
    public GameObject prefabRoot;
    public UILabel count;
    public GameObject upgrade;

    private GameObject _prefabIcon;

    /// <summary>
    /// Shows the icon of the quest, timer quest or achievement with that id.
    /// </summary>
    public void SetData(long id)
    {
        Clear();
        BasePresent present = GetPresent(id);
        if (present == null)
            return;

        switch (present.IconType)
        {
            case BasePresent.ICON_UITEXTURE:
                NGUITools.SetActive(texture.gameObject, true);
                BuilderFactory.Instance.HandyBuild(texture, present.IconPath, null);
                break;
            case BasePresent.ICON_GAMEOBJECT:
                GameObject prefab = AssetManager.Instance.HandyLoad(present.IconPath, (System.Type)null) as GameObject;
                if (prefab != null)
                {
                    NGUITools.SetActive(prefabRoot, true);
                    _prefabIcon = NGUITools.AddChild(prefabRoot, prefab);
                }
                break;
            default:
                NGUITools.SetActive(sprite.gameObject, true);
                sprite.spriteName = present.Image;
                break;
        }

        if (count != null)
        {
            NGUITools.SetActive(count.gameObject, present.NeedDisplayCount);
            count.text = present.Count.ToString();
        }
        if (upgrade != null)
            NGUITools.SetActive(upgrade, present.IsUpgarde);
    }

    public void Clear()
    {
        if (texture != null)
        {
            BuilderFactory.Instance.Release(texture);
            NGUITools.SetActive(texture.gameObject, false);
        }
        if (sprite != null)
            NGUITools.SetActive(sprite.gameObject, false);
        if (_prefabIcon != null)
        {
            _prefabIcon.transform.parent = null;
            Destroy(_prefabIcon);
            _prefabIcon = null;
        }
        if (prefabRoot != null)
            NGUITools.SetActive(prefabRoot, false);
    }

    private static BasePresent GetPresent(long id)
    {
        QuestData2 quest = DB.DBManager.inst.DB_Quest.Get(id);
        if (quest != null)
            return quest.Present;
        TimerQuestData timerQuest = DB.DBManager.inst.DB_Local_TimerQuest.Get(id);
        if (timerQuest != null)
            return timerQuest.Present;
        AchievementData achievement = DB.DBManager.inst.DB_Achievements.Get((int)id);
        if (achievement != null)
            return achievement.Present;
        if (ConfigManager.inst.DB_Achievement.GetData((int)id) != null)
        {
            BasePresent present = Utils.GetBasePresentByID((int)id);
            present.Refresh();
            return present;
        }
        return null;
    }
}
