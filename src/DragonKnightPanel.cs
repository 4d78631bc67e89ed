/*
 * Shows a dragon knight's portrait and name, plus an optional level, score and arena title.
 * bigPortrait picks the large dungeon image (1 female, 0 male) instead of the small portrait. The
 * level, score and title widgets are each null-checked, so a prefab may leave any of them out;
 * score defaults to 1000.
 */
using UnityEngine;

public class DragonKnightPanel : MonoBehaviour
{
	public UITexture m_DKPortrait;

	public UILabel m_DKName;

	public UILabel m_DKLevel;

	public UILabel m_Score;

	public UITexture m_Title;

	public void SetData(DB.DragonKnightData dkData, bool bigPortrait, long score = 1000L)
	{
		if (!(dkData != null))
		{
			return;
		}
		if (bigPortrait)
		{
			string imageName = ((dkData.Gender == DragonKnightGender.Female) ? "dragon_knight_image_1" : "dragon_knight_image_0");
			BuilderFactory.Instance.HandyBuild(m_DKPortrait, "Texture/DragonKnight/DungeonTexture/" + imageName, null, false);
		}
		else
		{
			string portraitName = ((dkData.Gender == DragonKnightGender.Female) ? "dk_portrait_female" : "dk_portrait_male");
			BuilderFactory.Instance.HandyBuild(m_DKPortrait, "Texture/DragonKnight/Portrait/" + portraitName, null, false);
		}
		m_DKName.text = Utils.XLAT(dkData.Name);
		if (m_DKLevel != null)
		{
			m_DKLevel.text = Utils.XLAT("id_level") + " " + dkData.Level;
		}
		if (m_Score != null)
		{
			// The score is appended directly to the translated label with no separator.
			m_Score.text = Utils.XLAT("id_score") + score;
		}
		if (m_Title != null)
		{
			string titleImage = ConfigManager.inst.DB_DKArenaTitleReward.GetTitleImage(score);
			BuilderFactory.Instance.HandyBuild(m_Title, titleImage, null, true, false);
		}
	}
}
