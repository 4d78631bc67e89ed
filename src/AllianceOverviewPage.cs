/*
 * Alliance home page. ShowPage blanks the fields, collapses the newsfeed and requests alliance
 * details. In the callback it runs the caller's callback, fills the page from local data and
 * subscribes to help, tech, treasury-chest, user-chest and devote-reward events, each of which
 * refreshes the page or the chest tip. HidePage removes those same subscriptions. The newsfeed and
 * right panel take turns: expanding shows the feed and hides the panel, collapsing reverses that
 * and refreshes. Errors during these updates are swallowed by empty catch blocks.
 */
using UnityEngine;
using System.Collections;
using DB;
using UI;

public class AllianceOverviewPage : MonoBehaviour
{
	public AllianceSymbol m_AllianceSymbol;

	public UILabel m_AllianceName;

	public UILabel m_AllianceLanguage;

	public UILabel m_AllianceLevel;

	public UILabel m_AllianceExpLabel;

	public UISlider m_AllianceExpSlider;
    
	public UILabel m_MemberCount;

	public UILabel m_Power;

	public UILabel m_HighlordName;

	public UILabel m_GiftLevel;

	public GameObject m_GiftBadge;

	public UILabel m_GiftLabel;

	public GameObject m_HelpBadge;

	public UILabel m_HelpLabel;

	public GameObject m_WarBadge;

	public UILabel m_WarLabel;

	public GameObject m_TechBadge;

	public UILabel m_TechLabel;

	public AllianceNewsfeed m_Newsfeed;

	public GameObject m_RightPanel;

	public UILabel m_AllianceNoticeLabel;

	public UIScrollView m_scrollView;

    public UIButton m_ChangeAnnouncementBtn;

    public RedDotTipItem _allianceChestTip;

    public GameObject _rootAllianceChestEffect;

    public GameObject _rootAllianceChestButton;

	/// <summary>
	/// The early return when already active stops the request callback from adding a second copy of
	/// every event subscription.
	/// </summary>
	public void ShowPage(System.Action callback)
	{
		if (gameObject.activeSelf)
			return;
		
		this.gameObject.SetActive (true);
		UpdatePageWithDefault ();

		m_Newsfeed.Hide ();
		m_RightPanel.SetActive (true);

		Hashtable postData = new Hashtable ();
		postData ["alliance_id"] = PlayerData.inst.allianceId;
		// The callback runs whatever ret says. An exception from callback() or UpdatePage skips
		// the subscriptions below, and the empty catch hides it.
		MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object orgData) => {
			try
			{
				callback();

				UpdatePage();
				AllianceManager.Instance.onHelpChanged += OnHelpChanged;
				DBManager.inst.DB_AllianceTech.onDataChanged += OnTechDataChanged;
				DBManager.inst.DB_AllianceTech.onDataRemoved += OnTechDataChanged;
				AllianceTreasuryCountManager.Instance.OnTreasuryCountChanged += OnTreasuryCountChanged;
                DBManager.inst.DB_UserTreasureChest.onDataChanged += OnUserTreasureChestDataChanged;
                AllianceUtilities.OnAllianceDevoteRewardTipsUpdate += OnDevoteRewardTipsUpdate;
			}
			catch
			{		
			}
		}, true);

        // The chest tip is computed right away, without waiting for the detail request.
        UpdateAllianceChestTipCount();
	}

    /// <summary>
    /// Toggles the effect object and the chest button's Animator together. When disabled, the scale
    /// goes back to one so the button does not stay at an animated size.
    /// </summary>
    protected void SetAllianceChestEffectEnabled(bool effectEnabled)
    {
        _rootAllianceChestEffect.SetActive(effectEnabled);

        Animator chestAnimator = _rootAllianceChestButton.GetComponent<Animator>();
        if(chestAnimator)
        {
            chestAnimator.enabled = effectEnabled;
        }

        if(!effectEnabled)
        {
            _rootAllianceChestButton.transform.localScale = UnityEngine.Vector3.one;
        }
    }

    protected void UpdateAllianceChestTipCount()
    {
        try
        {
            // The count is unopened treasury chests plus user chests that can be sent; for
            // example, 2 plus 1 shows 3 and turns the effect on, and 0 turns it off.
            int allianceChestTipCount = AllianceTreasuryCountManager.Instance.UnOpenedChestCount + DBManager.inst.DB_UserTreasureChest.GetAllCanSendUserChest(PlayerData.inst.uid);
            _allianceChestTip.SetTipCount(allianceChestTipCount);

            SetAllianceChestEffectEnabled(allianceChestTipCount > 0);
        }
        catch
        {
        }
    }

    protected void OnTreasuryCountChanged(int unopenedChestCount)
    {
        UpdateAllianceChestTipCount();
    }

    protected void OnUserTreasureChestDataChanged(DB.UserTreasureChestData data)
    {
        UpdateAllianceChestTipCount();
    }

	/// <summary>
	/// Besides removing the handlers, this resets to the right-panel view, so the next ShowPage
	/// starts with the feed collapsed.
	/// </summary>
	public void HidePage()
	{

		AllianceManager.Instance.onHelpChanged -= OnHelpChanged;
		DBManager.inst.DB_AllianceTech.onDataChanged -= OnTechDataChanged;
		DBManager.inst.DB_AllianceTech.onDataRemoved -= OnTechDataChanged;
		AllianceTreasuryCountManager.Instance.OnTreasuryCountChanged -= OnTreasuryCountChanged;
        DBManager.inst.DB_UserTreasureChest.onDataChanged -= OnUserTreasureChestDataChanged;
        AllianceUtilities.OnAllianceDevoteRewardTipsUpdate -= OnDevoteRewardTipsUpdate;
        gameObject.SetActive(false);


		m_Newsfeed.Hide ();
		m_RightPanel.SetActive (true);
	}

	private void OnHelpChanged()
	{
		UpdatePage ();
	}

	private void OnTechDataChanged(int techId)
	{
		UpdatePage ();
	}

    private void OnDevoteRewardTipsUpdate()
    {
        UpdatePage();
    }

	/// <summary>
	/// Blank placeholders shown while the detail request is pending.
	/// </summary>
	private void UpdatePageWithDefault()
	{
		m_AllianceSymbol.gameObject.SetActive (false);
		m_AllianceName.text = string.Empty;
		m_AllianceLanguage.text = string.Empty;
		m_AllianceLevel.text = string.Empty;
		m_Power.text = string.Empty;
		m_MemberCount.text = string.Empty;
		m_GiftLevel.text = string.Empty;
		m_AllianceExpLabel.text = string.Empty;
		m_AllianceExpSlider.value = 0f;
		m_GiftBadge.SetActive (false);
		m_HighlordName.text = string.Empty;
		m_HelpBadge.SetActive (false);
		m_WarBadge.SetActive (false);
		m_WarLabel.text = string.Empty;
		m_TechBadge.SetActive (false);
		m_TechLabel.text = string.Empty;
		m_AllianceNoticeLabel.text = string.Empty;
        m_ChangeAnnouncementBtn.enabled = true;
	}

	/// <summary>
	/// Fills every field from the locally stored alliance record for the player's allianceId, which
	/// the detail request is expected to have refreshed.
	/// </summary>
	private void InternalUpdatePage()
	{
		var allianceData = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
		if(allianceData != null)
		{
			m_AllianceSymbol.gameObject.SetActive (true);
			m_AllianceSymbol.SetSymbols(allianceData.allianceSymbolCode);
			m_AllianceName.text = string.Format("[{0}] {1}",allianceData.allianceAcronym,allianceData.allianceName);
			m_AllianceLanguage.text = Language.Instance.GetLanguageName(allianceData.language);
			m_AllianceLevel.text = allianceData.allianceLevel.ToString();
            m_Power.text = Utils.FormatThousands(allianceData.power.ToString());
			m_MemberCount.text = string.Format("{0}/{1}",allianceData.memberCount,allianceData.memberMax);

			int giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)allianceData.giftPoints);
			m_GiftLevel.text = giftLevel.ToString();
			// Progress is measured inside the current level. With thresholds of 1000 for this
			// level and 2500 for the next and an xp of 1600, curExp is 600 and expPerLevel is
			// 1500, so the label reads 600 / 1500 after thousands formatting and the slider is
			// 0.4.
			int curLevelExp = ConfigManager.inst.DB_Alliance_Level.GetDataByLevel(allianceData.allianceLevel).Experience;
			// At the maximum level there is no next threshold, so a localized max-level text and a
			// full slider are shown.
			if(ConfigManager.inst.DB_Alliance_Level.MaxLevel > allianceData.allianceLevel)
			{
				int nextLevelExp = ConfigManager.inst.DB_Alliance_Level.GetDataByLevel(allianceData.allianceLevel+1).Experience;
				int expPerLevel = nextLevelExp - curLevelExp;
				int curExp = allianceData.xp - curLevelExp;
                m_AllianceExpLabel.text = string.Format("{0} / {1}", Utils.FormatThousands(curExp.ToString()), Utils.FormatThousands(expPerLevel.ToString()));
				m_AllianceExpSlider.value = (float)curExp/(float)expPerLevel;

			}
			else
			{
				m_AllianceExpLabel.text = I2.Loc.ScriptLocalization.Get("dragon_max_level");
				m_AllianceExpSlider.value = 1f;
			}
		
			var giftCount = DBManager.inst.DB_AllianceGift.Values.Count;
			m_GiftBadge.SetActive (giftCount > 0);
			m_GiftLabel.text = giftCount.ToString ();

			// If the creator's user record is missing, the name keeps its previous text and a
			// warning is logged.
			long creatorId = allianceData.creatorId;
			var userData = DBManager.inst.DB_User.Get(creatorId);
			if(userData != null)
			{
				m_HighlordName.text = userData.userName;
			}
			else
			{
				D.warn("Bad user data.");
			}

			int helpCount = allianceData.helps.GetValidHelpCount();
			m_HelpBadge.SetActive (helpCount > 0);
			m_HelpLabel.text = helpCount.ToString ();

			int warCount = GameEngine.Instance.marchSystem.allianceWarCount;
			m_WarBadge.SetActive (warCount > 0);
			m_WarLabel.text = warCount.ToString ();
			m_AllianceNoticeLabel.text = allianceData.announcement;


			m_scrollView.ResetPosition ();

            // Requires a member entry for the player's own uid in the alliance's member list.
            m_ChangeAnnouncementBtn.enabled = (allianceData.members.Get (PlayerData.inst.uid).title >= 4);// r4 title

			// The tech badge counts up to two items: a ready research for an R4 member while
			// nothing is being researched, and an available devote reward.
			int techCount = 0;
			if (PlayerData.inst.isAllianceR4Member && 
			    DBManager.inst.DB_AllianceTech.readyResearchId != 0 && 
			    DBManager.inst.DB_AllianceTech.researchingId == 0)
			{
				++techCount;
			}
			if (AllianceUtilities.IsDevoteRewardAvailable)
			{
				++techCount;
			}
			if (techCount > 0)
			{
				m_TechBadge.SetActive(true);
				m_TechLabel.text = techCount.ToString();
			}
			else
			{
				m_TechBadge.SetActive(false);
				m_TechLabel.text = string.Empty;
			}
		}
		else
		{
			D.warn("Bad alliance data.");
		}

	}

	/// <summary>
	/// Exception-swallowing wrapper used by the event handlers, the request callback and the
	/// announcement popup callback.
	/// </summary>
	public void UpdatePage()
	{
		try
		{
			InternalUpdatePage();
		}
		catch
		{
		}
	}

	public void OnExpandNewsfeed()
	{
		m_Newsfeed.Show ();
		m_RightPanel.SetActive (false);
	}

	public void OnCollapseNewsfeed()
	{
		m_Newsfeed.Hide ();
		m_RightPanel.SetActive (true);
		// This calls InternalUpdatePage directly, so unlike UpdatePage an exception here is not
		// caught.
		InternalUpdatePage ();
	}

    public void OnChangeAnnoucementBtnClicked()
    {
        // The popup gets UpdatePage as its callback, so a changed announcement refreshes this
        // page.
        UIManager.inst.OpenPopup("Alliance/AllianceChangePublicMessagePopup", new AllianceChangePublicMessagePopup.Parameter(){publicMessageChangeCallBack = UpdatePage});
    }
}
