/*
 * Edits the alliance motto: the input is loaded from allianceData and limited by InputValidator.
 * On save it is checked for illegal words and sent with the current language and privacy setting.
 */
using UnityEngine;
using DB;
using UI;

public class AllianceChangeSloganHeader : AllianceCustomizeHeader
{
	[SerializeField] UIInput m_MessageInput;

	protected override void UpdateUI()
	{
		base.UpdateUI();
		m_MessageInput.defaultText = I2.Loc.ScriptLocalization.Get("alliance_no_motto_description",true);
		m_MessageInput.value = allianceData.publicMessage;
		m_MessageInput.onValidate = InputValidator;
	}
	
	public void OnSave()
	{
		if (IllegalWordsUtils.WarningIllegalWords(m_MessageInput.value))
		{
			return;
		}

		AllianceManager.Instance.SetupAllianceInfo(allianceData.language, string.IsNullOrEmpty(m_MessageInput.value)?string.Empty: m_MessageInput.value, allianceData.isPirvate, SetupAllianceCallback);
	}

	void SetupAllianceCallback(bool ret, object data)
	{
		if (ret)
		{
			// After a successful save the field is reloaded from allianceData.
			m_MessageInput.value = allianceData.publicMessage;
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_motto_changed"), null, 4f);
		}
	}

	/// <summary>
	/// Checks the text before the new character: once the text exceeds 300 UTF-8 bytes, further
	/// characters are refused, and a newline is always refused.
	/// </summary>
	char InputValidator(string text, int charIndex, char addedChar)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
		if (bytes.Length > 300)
			return '\0';
		if (addedChar == '\n')
			return '\0';

		return addedChar;
	}
}
