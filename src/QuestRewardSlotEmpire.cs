using UnityEngine;

/// <summary>
/// One reward of a quest in the quest lists: its icon, name and amount.
/// </summary>
public class QuestRewardSlotEmpire : MonoBehaviour
{
    public UITexture m_Icon;
    public UILabel m_Name;
    public UILabel m_Value;

    public void Setup(QuestReward reward)
    {
        if (reward == null)
            return;
        BuilderFactory.Instance.HandyBuild(m_Icon, reward.GetRewardIconName(), null, true, false, string.Empty);
        m_Name.text = reward.GetRewardTypeName();
        m_Value.text = reward.GetValueText();
    }
}
