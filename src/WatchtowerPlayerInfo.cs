/*
 * Fills the player name and alliance labels from a march detail hashtable.
 */
using UnityEngine;
using System.Collections;

public class WatchtowerPlayerInfo : MonoBehaviour {

	public UILabel m_PlayerName;
	public UISprite m_AllianceSymbol;
	public UILabel m_AllianceName;

	void Start()
	{
	}

	public void SetMarchDetailData(Hashtable data)
	{
		// The value is read with "as", so a missing or non-string "name" leaves the label text
		// null.
		m_PlayerName.text = data["name"] as string;

		if(data.ContainsKey("alliance"))
		{
			Hashtable allianceData = data["alliance"] as Hashtable;
			m_AllianceSymbol.gameObject.SetActive(true);
			// The sprite name is "shield_" followed by the symbol code; for example, code "3"
			// gives "shield_3".
			m_AllianceSymbol.spriteName = string.Format("shield_{0}", allianceData["symbol_code"] as string);
			m_AllianceName.text = string.Format("({0}) {1}", allianceData["acronym"] as string, allianceData["name"] as string);
		}
		else
		{
			m_AllianceSymbol.gameObject.SetActive(false);
			// Without an "alliance" key, the shield is hidden and fixed English text is shown.
			m_AllianceName.text = "No alliance";
		}
	}


}
