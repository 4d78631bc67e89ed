/*
 * Shows one building's configured label and, if the alliance owns the building, an input
 * pre-filled with its current name. The row tracks whether the text changed and whether its length
 * is valid, and DoModify runs the callback given to SetData only when both hold.
 */
using UnityEngine;
using System.Text;
using I2.Loc;

public class AllianceChangeFortressItemRenderer : MonoBehaviour
{
	public UILabel m_NameLabel;
	public UIInput m_NameInput;
	public UISprite m_NameStatus;
	public UISprite m_NameGrey;

	bool m_IsOkay;
	protected string m_configName;
	protected string m_previousName;
	protected bool m_editable;
	System.Action m_modifyAction;
	bool m_changed;

	public void SetData(string configName, string name, bool editable, System.Action action)
	{
		m_NameInput.onValidate = OnInputValidator;

		m_configName = configName;
		m_previousName = name == null ? string.Empty : name;
		m_editable = editable;
		m_modifyAction = action;
		UpdateUI();
	}

	/// <summary>
	/// The text before the new character is trimmed and measured in UTF-8 bytes, and at 10 or more
	/// bytes the character is refused by returning '\0'. A CJK character is 3 bytes, so the fourth
	/// is accepted (9 bytes before it) and the fifth is refused.
	/// </summary>
	public static char OnInputValidator(string text, int charIndex, char addedChar)
	{
		text = text.Trim();
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
		if (bytes.Length >= 10)
			return '\0';

		return addedChar;
	}

	/// <summary>
	/// m_changed latches: once the text has differed from the loaded name it stays true, even if
	/// the original name is typed back.
	/// </summary>
	public void OnNameInputChanged()
	{
		if (!m_changed)
		{
			m_changed = this.Name != m_previousName;
		}
		UpdateState();
	}

	/// <summary>
	/// Length is measured after trimming, swapping square brackets for full-width ones and removing
	/// newlines. An unchanged row is always valid, and a changed one needs 1 to 10 bytes.
	/// </summary>
	void UpdateState()
	{
		m_NameStatus.spriteName = string.Empty;
		m_IsOkay = false;

		string content = m_NameInput.value.Trim();
		content = content.Replace("[", "【");
		content = content.Replace("]", "】");
		content = content.Replace("\n", string.Empty);

		byte[] chars = Encoding.UTF8.GetBytes(content);


		if (!IsChanged)
		{
			m_IsOkay = true;
			m_NameStatus.spriteName = string.Empty;
		}
		else if (chars.Length < 1 || chars.Length > 10)
		{
			m_NameStatus.spriteName = "red_cross";
		}
		else
		{
			m_IsOkay = true;
			m_NameStatus.spriteName = "green_tick";
		}
	}

	public bool isOkay
	{
		get
		{
			return m_IsOkay;
		}
	}

	public bool IsChanged
	{
		get
		{
			return m_changed;
		}
	}

	public string Name
	{
		get
		{
			return m_NameInput.text;
		}
	}

	public bool Editable
	{
		get
		{
			return m_editable;
		}
	}

	public void DoModify()
	{
		if (isOkay && IsChanged)
		{
			m_modifyAction();
		}
	}

	void UpdateUI()
	{
		if (m_editable)
		{
			m_NameLabel.text = m_configName;
			m_NameInput.gameObject.SetActive(true);
			this.m_NameGrey.gameObject.SetActive(false);
			m_NameInput.value = m_previousName;
			m_NameStatus.spriteName = string.Empty;
		}
		else
		{
			m_NameLabel.text = m_configName;
			m_NameInput.gameObject.SetActive(false);
			this.m_NameGrey.gameObject.SetActive(true);
			m_NameInput.value = string.Empty;
			m_NameStatus.spriteName = string.Empty;
		}
		UpdateState();
	}
}
