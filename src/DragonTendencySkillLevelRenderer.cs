/*
 * Fills one level row with the level number, the bonus as a percentage (0.25 shows "25%") and the
 * required dragon level as "Lv.N".
 */
using UnityEngine;

public class DragonTendencySkillLevelRenderer : MonoBehaviour 
{
    public UILabel m_SkillLevel;
    public UILabel m_Bonus;
    public UILabel m_LevelLimit;

    public void SetData(int skillLevel, int levelLimit, float bonus)
    {
        m_SkillLevel.text = skillLevel.ToString();
        m_Bonus.text = bonus * 100 + "%";
        m_LevelLimit.text = string.Format("Lv.{0}", levelLimit);
    }
}
