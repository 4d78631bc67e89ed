/*
 * Shows a locale's display name from Language in a label.
 */
using UnityEngine;

public class AllianceLanguageRenderer : MonoBehaviour {
	public UILabel m_Text;
	public string m_Locale;

	public void Set(string locale){
		m_Locale = locale;
		m_Text.text = Language.Instance.GetLanguageName (m_Locale);
	}
}
