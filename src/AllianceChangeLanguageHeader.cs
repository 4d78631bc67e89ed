/*
 * Shows one toggle per communication language and saves the alliance's language as soon as a
 * different one is picked. The toggles are built once, on the first UpdatePanel. UpdateUI turns on
 * the toggle matching the alliance locale and records its index, and OnToggleChanged compares the
 * current selection with that index. Saving keeps the alliance's public message and privacy
 * setting unchanged.
 */
using System.Collections.Generic;
using DB;
using UnityEngine;
using I2.Loc;
using UI;

public class AllianceChangeLanguageHeader : AllianceCustomizeHeader
{
	public GameObject m_ItemPrefab;
	public UIGrid m_Grid;
	public UITable m_Table;

	int m_LanguageIndex;
	bool m_Init = false;

	protected override void UpdatePanel()
	{
		base.UpdatePanel();
		UpdateLanguages();
	}

	List<UIToggle> m_Languages = new List<UIToggle>();
	void UpdateLanguages()
	{
		if (!m_Init)
		{
			m_Init = true;
			var languages = Language.Instance.Communication;
			for (int i = 0; i < languages.Count; i++)
			{
				GameObject go = GameObject.Instantiate<GameObject>(m_ItemPrefab);
				go.SetActive(true);

				go.transform.parent = m_Grid.transform;
				go.transform.localScale = Vector3.one;

				AllianceLanguageRenderer renderer = go.GetComponent<AllianceLanguageRenderer>();
				renderer.Set(languages[i]);

				UIToggle toggler = go.GetComponent<UIToggle>();
				m_Languages.Add(toggler);
			}
		}		

		// Runs on every UpdatePanel; the table's reposition callback fires the base change event
		// once layout is done.
		m_Grid.Reposition();
		m_Table.onReposition = OnReposition;
		m_Table.Reposition();
	}

	void OnReposition()
	{
		FireChangedEvent();
	}

	protected override void UpdateUI()
	{
		base.UpdateUI();
		SetLanguage(allianceData.language);
		m_LanguageIndex = GetLanguageIndex();
	}

	/// <summary>
	/// An index of -1 means no toggle is on right now, and it is ignored. The index is stored
	/// before the reply arrives, so repeated toggle events for the same choice send only one
	/// request.
	/// </summary>
	public void OnToggleChanged()
	{
		int langIndex = GetLanguageIndex();
		if (m_LanguageIndex != langIndex && langIndex != -1)
		{
			m_LanguageIndex = langIndex;
			AllianceManager.Instance.SetupAllianceInfo(GetLanguage(m_LanguageIndex), allianceData.publicMessage, allianceData.isPirvate, SetupAllianceCallback);
		}
	}

	void SetupAllianceCallback(bool ret, object data)
	{
		if (ret)
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_language_changed"), null, 4f);
		}
	}

	void SetLanguage(string locale)
	{
		for (int i = 0; i < m_Languages.Count; i++)
		{
			AllianceLanguageRenderer languageRender = m_Languages[i].GetComponent<AllianceLanguageRenderer>();
			if (languageRender.m_Locale == locale)
			{
				m_Languages[i].value = true;
			}
			else
			{
				m_Languages[i].value = false;
			}
		}
	}

	string GetLanguage(int index) {
		AllianceLanguageRenderer languageRender = m_Languages [index].GetComponent<AllianceLanguageRenderer> ();
		return languageRender.m_Locale;
	}

	int GetLanguageIndex()
	{
		for (int i = 0; i < m_Languages.Count; i++)
		{
			if (m_Languages[i].value)
			{
				return i;
			}
		}
		return -1;
	}
}
