/*
 * Lets the alliance name be edited, checked for availability on the server, and changed for gold.
 * Each edit runs OnNameInputChanged, which resets state and checks length locally; if the name
 * passes, it starts WaitAndCheckName. Only a successful server check sets m_NameOkay, which
 * UpdateButtons reads every frame to enable the change buttons. OnChangeName sends the rename, and
 * a successful reply clears m_NameOkay, so the buttons stay disabled until a new name is checked.
 */
using System.Collections;
using System.Text;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceChangeNameHeader : AllianceCustomizeHeader
{
	[SerializeField] UIInput m_NameInput;
	[SerializeField] UISprite m_NameStatus;
	[SerializeField] SpriteAnimation m_NameBusyIcon;
	[SerializeField] UILabel m_NameTip;
	[SerializeField] UIButton m_NameChangeFree;
	[SerializeField] UIButton m_NameChangeGold;
	[SerializeField] UILabel m_NameChangeGoldPrice;

	IEnumerator m_NameCoroutine;
	bool m_NameOkay = false;
	string m_PendingName;

	protected override void UpdateUI()
	{
		base.UpdateUI();
		m_NameInput.onValidate = Utils.AllianceNameValidator;
		m_NameInput.value = allianceData.allianceName;
		ResetNameTip();
		m_NameOkay = false;
		UpdateButtons();
	}

	public void OnChangeName()
	{
		if (IllegalWordsUtils.WarningIllegalWords(m_NameInput.value))
		{
			return;
		}

		AllianceManager.Instance.ChangeAllianceName(m_NameInput.value, SetupAllianceCallback);
	}

	void SetupAllianceCallback(bool ret, object data)
	{
		if (ret)
		{
			m_NameOkay = false;
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_name_changed"), null, 4f);
		}
	}

	/// <summary>
	/// Any edit cancels a check still waiting out its delay and forgets the pending name, so a
	/// reply for the earlier text is discarded.
	/// </summary>
	public void OnNameInputChanged()
	{
		m_NameBusyIcon.gameObject.SetActive(false);
		m_NameStatus.spriteName = string.Empty;
		m_NameOkay = false;
		m_PendingName = null;
		if (null != m_NameCoroutine)
		{
			StopCoroutine(m_NameCoroutine);
			m_NameCoroutine = null;
		}

		// The length rule counts UTF-8 bytes after trimming, replacing square brackets with
		// full-width ones and dropping newlines. It allows 3 to 20 bytes, so six CJK characters
		// (18 bytes) pass and seven (21) fail.
		string content = m_NameInput.value.Trim();
		content = content.Replace("[", "【");
		content = content.Replace("]", "】");
		content = content.Replace("\n", "");

		byte[] chars = Encoding.UTF8.GetBytes(content);

		if (chars.Length < 3 || chars.Length > 20)
		{
			m_NameStatus.spriteName = "red_cross";
			SetNameError(ScriptLocalization.Get("alliance_settings_change_name_conditions", true));
		}
		else if (content == allianceData.allianceName)
		{
			SetNameError(Utils.XLAT("alliance_settings_change_name_must_be_different_condition"));
		}
		else
		{
			StartCoroutine(m_NameCoroutine = WaitAndCheckName(content));
		}
	}

	/// <summary>
	/// The half-second wait debounces typing: only text left unchanged for 0.5 s is sent to the
	/// server for checking.
	/// </summary>
	IEnumerator WaitAndCheckName(string newName)
	{
		m_NameBusyIcon.gameObject.SetActive(true);
		m_NameBusyIcon.RebuildSpriteList();
		yield return new WaitForSeconds(0.5f);
		Hashtable htRequest = new Hashtable();
		htRequest["name"] = newName;
		m_PendingName = newName;
		// The reply callback is not tied to this coroutine, so a reply for an older name can still
		// land after further edits; it is applied only if its name is still the pending one.
		MessageHub.inst.GetPortByAction("Alliance:checkAllianceNameAvailable").SendLoader(htRequest, (ret, data) =>
		{
			if (newName == m_PendingName)
			{
				CheckNameCallback(ret, data);
			}
		});
		m_NameCoroutine = null;
	}

	void CheckNameCallback(bool ret, object data)
	{
		try
		{
			m_NameBusyIcon.gameObject.SetActive(false);
			if (ret)
			{
				m_NameOkay = true;
				m_NameStatus.spriteName = "green_tick";
				ResetNameTip();
			}
			else
			{
				m_NameOkay = false;
				m_NameStatus.spriteName = "red_cross";
				SetNameError(Utils.XLAT("alliance_create_name_reminder"));
			}
		}
		catch { }
	}

	void ResetNameTip()
	{
		m_NameTip.text = Utils.XLAT("alliance_name_conditions");
		m_NameTip.color = new Color(177f / 255f, 177f / 255f, 177f / 255f); 
	}

	void SetNameError(string errmsg)
	{
		m_NameTip.text = errmsg;
		m_NameTip.color = Color.red;
	}

	void UpdateButtons()
	{
		DB.AllianceInfoStatsData renameCountStat = DBManager.inst.DB_AllianceStats.Get(PlayerData.inst.allianceId, "edit_alliance_name");
		// A missing stat counts as zero earlier renames.
		int renameCount = renameCountStat == null ? 0 : (int)renameCountStat.value;
		bool isFreeRename = false;
		m_NameChangeFree.gameObject.SetActive(isFreeRename);
		m_NameChangeGold.gameObject.SetActive(!isFreeRename);
		m_NameChangeFree.isEnabled = m_NameOkay;
		m_NameChangeGold.isEnabled = m_NameOkay;
		GameConfigInfo baseConfig = ConfigManager.inst.DB_GameConfig.GetData("alliance_rename_price_base");
		GameConfigInfo addConfig = ConfigManager.inst.DB_GameConfig.GetData("alliance_rename_price_addition");
		GameConfigInfo maxConfig = ConfigManager.inst.DB_GameConfig.GetData("alliance_rename_price_max");
		int baseValue = baseConfig.ValueInt;
		int addValue = addConfig.ValueInt;
		int maxValue = maxConfig.ValueInt;
		// The price grows linearly with past renames and is capped at the max. For example, a base
		// of 500, an addition of 100 and 3 earlier renames give 800, unless the max is lower.
		int price = baseValue + renameCount * addValue;
		price = Mathf.Min(price, maxValue);
		m_NameChangeGoldPrice.text = Utils.FormatThousands(price.ToString());
	}

	void Update()
	{
		UpdateButtons();
	}
}
