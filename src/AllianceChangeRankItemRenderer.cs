/*
 * Shows a rank and its current title name, and validates a new title name typed into the row.
 */
using UnityEngine;
using System.Text;
using DB;
using System.Text.RegularExpressions;
using I2.Loc;

public class AllianceChangeRankItemRenderer : MonoBehaviour
{

	public UILabel m_Rank;
	public UILabel m_OldName;
	public UIInput m_NewName;
	public UISprite m_NameStatus;

	bool m_IsOkay;
	AllianceData m_AllianceData;
	int m_Title;
	
	public void SetData(AllianceData allianceData, int title)
	{
		m_AllianceData = allianceData;
		m_IsOkay = true;
		m_Title = title;
		UpdateUI();
	}
	
	public void OnNameInputChanged
		()
	{
		m_NameStatus.spriteName = string.Empty;
		m_IsOkay = false;
		string content = m_NewName.value.Trim();
		byte[] chars = Encoding.UTF8.GetBytes(content);
		// Empty input is valid and keeps the current name. Otherwise the name needs 3 to 10 UTF-8
		// bytes and may contain only CJK ideographs, Latin letters, digits and spaces. For
		// example, "ab" (2 bytes) fails, three CJK characters (9 bytes) pass, and four (12 bytes)
		// fail.
		if (chars.Length == 0)
		{
			m_IsOkay = true;
		}
		else if (chars.Length < 3 || chars.Length > 10)
		{
			m_NameStatus.spriteName = "red_cross";
		}
		else
		{
			// Checked on the trimmed text, and Name returns the trimmed value, which is what
			// gets sent.
			m_IsOkay = Regex.IsMatch(content, @"^[\u4E00-\u9FFFA-Za-z0-9 ]+$");
			if (m_IsOkay)
			{
				m_NameStatus.spriteName = "green_tick";
			}else{
				m_NameStatus.spriteName = "red_cross";
			}
		}
	}
	
	public bool isOkay
	{
		get
		{
			return m_IsOkay;
		}
	}
	
	public string Name
	{
		get
		{
			return string.IsNullOrEmpty(m_NewName.value)?string.Empty:m_NewName.value.Trim();
		}
	}
	
	void UpdateUI()
	{
		m_Rank.text = AllianceTitle.TitleToRank(m_Title);
		m_OldName.text = m_AllianceData.GetTitleName(m_Title);
		m_NewName.value = string.Empty;
		m_NameStatus.spriteName = string.Empty;
	}
}
