/*
 * Fills one troop row from a troop name and an amount string. The icon, display name and level
 * come from the troop info entry for that name. Each label is optional: a missing label reference
 * simply skips that field.
 */
using UnityEngine;

public class WatchtowerToopsItemRenderer : MonoBehaviour {

	public UISprite m_IconSprite;
	public UILabel m_NameLabel;
	public UILabel m_LevelLabel;
	public UILabel m_AmmountLabel;

	public void SetData(string itemName, string ammount)
	{
		TroopInfo troopInfo = TroopInfoManager.Instance.GetTroopInfo(itemName);
        m_IconSprite.spriteName = IconManager.Instance.GetIconPath(troopInfo.m_Icon);
		SetName(NameManager.Instance.GetName(troopInfo.m_Name));
		SetAmmount(ammount);
		SetLevel(troopInfo.m_Level.ToString());
		int t_TowerLevel = WatchtowerUtilities.GetWatchtowerLevel();
		// The level text is always set, but the label is shown only at watchtower level 21 or
		// above; at level 20 it stays hidden.
		SetLevelActive(t_TowerLevel >= 21);
	}

	void SetName(string name)
	{
		if (m_NameLabel != null)
		{
			m_NameLabel.text = name;
		}
	}

	void SetLevelActive(bool active)
	{
		if (m_LevelLabel != null)
		{
			m_LevelLabel.gameObject.SetActive(active);
		}
	}

	void SetLevel(string level)
	{
		if (m_LevelLabel != null)
		{
			m_LevelLabel.text = string.Format("Lv.{0}", level);
		}
	}

	void SetAmmount(string ammount)
	{
		if (m_AmmountLabel != null)
		{
			m_AmmountLabel.text = ammount;
		}
	}
}
