/*
 * Fills one side of the PVP result screen: player icon, name with alliance tag, a win, loss or
 * draw label, the knight's portrait, the arena title for the given score, name, level, damage and
 * heal.
 */
using UnityEngine;

public class DragonKnightPVPResultPanel : MonoBehaviour
{
	public UITexture m_UserIcon;

	public UILabel m_UserName;

	public UILabel m_Result;

	public UITexture m_DKIcon;

	public UITexture m_DKTitle;

	public UILabel m_DKName;

	public UILabel m_Level;

	public UILabel m_Damage;

	public UILabel m_Heal;

	public void SetData(DB.UserData userData, DB.AllianceData allianceData, DB.DragonKnightData dkData, int damage, int heal, long score, int win)
	{
		CustomIconLoader.Instance.requestCustomIcon(m_UserIcon, userData.PortraitIconPath, userData.Icon);
		if (allianceData != null)
		{
			// An acronym "ABC" gives "[ABC]" followed directly by the user name.
			m_UserName.text = string.Format("[{0}]{1}", allianceData.allianceAcronym, userData.userName);
		}
		else
		{
			m_UserName.text = userData.userName;
		}
		// win is 0 for a loss, 1 for a win and 2 for a draw. Any other value leaves the label as
		// it was.
		switch (win)
		{
		case 0:
			m_Result.text = Utils.XLAT("dragon_knight_pvp_fail");
			m_Result.color = new Color32(byte.MaxValue, 38, 16, byte.MaxValue);
			break;
		case 1:
			m_Result.text = Utils.XLAT("dragon_knight_pvp_success");
			m_Result.color = new Color32(67, 224, 36, byte.MaxValue);
			break;
		case 2:
			m_Result.text = Utils.XLAT("dragon_knight_pvp_draw");
			m_Result.color = Color.grey;
			break;
		}
		string text = ((dkData.Gender == DragonKnightGender.Male) ? "dk_portrait_male" : "dk_portrait_female");
		BuilderFactory.Instance.HandyBuild(m_DKIcon, "Texture/DragonKnight/Portrait/" + text);
		BuilderFactory.Instance.HandyBuild(m_DKTitle, ConfigManager.inst.DB_DKArenaTitleReward.GetTitleImage(score));
		m_DKName.text = Utils.XLAT(dkData.Name);
		m_Level.text = string.Format(Utils.XLAT("dragon_knight_level_num"), dkData.Level.ToString());
		m_Damage.text = string.Format(Utils.XLAT("dragon_knight_pvp_damage_num"), damage);
		m_Heal.text = string.Format(Utils.XLAT("dragon_knight_pvp_health_num"), heal);
	}
}
