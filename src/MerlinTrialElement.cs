/*
 * Renders one day card in the trials week list: day text, group image, name and color, a rank
 * button, an optional daily chest, and the selection buttons. Init fills it from the element data
 * and the group found for its day. Only an active card plays the group effect and subscribes to
 * the per-second tick for its countdown, and Dispose undoes both under the same condition. The
 * check, challenge and chest buttons open dialogs or popups for that day.
 */
using UI;
using UnityEngine;

public class MerlinTrialElement : ComponentRenderBase
{
	public GameObject _maskGO;
	public GameObject _selectGO;
	public UILabel _day;
	public UILabel _dayTips;
	public UILabel _countdown;
	public UITexture _imageTexture;
	public UILabel _trialName;
	public UISprite _backgroundColor;
	public GameObject _rank;
	public GameObject _check;
	public GameObject _challenge;
	public GameObject _dailyChest;
	public GameObject _helpGo;
	public UILabel _checkLabel;
	public UILabel _helpLabel;
	public UILabel _rankLable;
	public UILabel _battleLabel;

	/// <summary>
	/// Stays null when the data is not this type; Init then returns early and Dispose skips the
	/// unsubscribe.
	/// </summary>
	private MerlinTrialElementData _elementData;
	private IVfx _vfx;

	public override void Init ()
	{
		base.Init ();
		_elementData = data as MerlinTrialElementData;

		if (_elementData == null)
			return;

        _rankLable.text = Utils.XLAT("trial_ranking");

        // The mask covers inactive cards, and only the active card shows a countdown.
        _maskGO.SetActive(!_elementData.active);
		_countdown.gameObject.SetActive(_elementData.active);
        _rank.SetActive(true);
        _dailyChest.SetActive(_elementData.rewardable);

        _selectGO.SetActive(false);
		_check.SetActive(false);
		_challenge.SetActive(false);

		_day.text = MerlinTrialsHelper.inst.GetDayString(_elementData.day);
		// The status suffix such as "(active)" appears only on the active card.
		_dayTips.text = _elementData.active ? string.Format("({0})", Utils.XLAT("trial_active_status")) : string.Empty;

		MerlinTrialsGroupInfo merlinGroupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.GetByDay(_elementData.day);
		BuilderFactory.Instance.HandyBuild(_imageTexture, merlinGroupInfo.ImagePath, null, true, false, string.Empty);
		_trialName.text = merlinGroupInfo.LocName;
        Color color;
        ColorUtility.TryParseHtmlString(merlinGroupInfo.backgroundColor, out color);
        _backgroundColor.color = color;

		// The active card starts selected, which also decides whether its check or challenge
		// button shows.
		SetSelected(_elementData.active);

        if (_elementData.active)
        {
            // Only active cards get an effect, so Dispose finds _vfx null on the others.
            _vfx = VfxManager.Instance.Create(merlinGroupInfo.EffectPath);
            NGUITools.SetLayer(_vfx.gameObject, LayerMask.NameToLayer("NGUI"));
            _vfx.Play(transform);
        }

        // Subscribes only when Oscillator exists; Dispose checks the same three conditions so
        // every subscribe has a matching unsubscribe.
        if(_elementData.active && Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent += OnSecond;
	}

    public override void Dispose()
    {
        base.Dispose();
        if(_vfx != null)
        {
            VfxManager.Instance.Delete(_vfx);
            _vfx = null;
        }
        if (_elementData != null && _elementData.active && Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecond;

    }

    public void OnSecond(int serverTime)
	{
		// A deadline of zero or less leaves the countdown text unchanged.
		if (MerlinTrialsHelper.inst.Deadline <= 0)
			return;

		// Remaining seconds are deadline minus the tick's server time, e.g. 5000 minus 4400 gives
		// 600.
		int countDown = MerlinTrialsHelper.inst.Deadline - serverTime;

		_countdown.text = Utils.FormatTime1(countDown);
	}

	public void OnDetailClick()
	{
        UIManager.inst.OpenPopup("MerlinTrials/TrialDetailsPopup", new MerlinTrialsDetailPopup.Parameter()
		{
			index = _elementData.day
		});
	}

	public void OnRankClick()
	{
		MerlinTrialsGroupInfo merlinGroupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.GetByDay(_elementData.day);
		if (merlinGroupInfo != null)
		{
            UIManager.inst.OpenDlg("MerlinTrials/MerlinTrialsRankDlg", new MerlinTrialsRankDlg.Parameter()
            {
                rankType = MerlinTrialsRankDlg.RankType.SINGLE,
                groupId = merlinGroupInfo.internalId
            }, true, true, true);
		}
	}

	public void OnCheckClick()
	{
        int itemDay = _elementData.day;
        int currentDay = MerlinTrialsHelper.inst.Day;
        int itemGroup = ConfigManager.inst.DB_MerlinTrialsGroup.Day2Group(itemDay);
        int curGroup = ConfigManager.inst.DB_MerlinTrialsGroup.Day2Group(currentDay);
        // A past or future day from the same group as today shows a toast instead of opening;
        // today's day or a day from another group opens the level dialog.
        if (itemDay != currentDay && itemGroup == curGroup)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_same_trial_reopen"), null, 4f, false);
        }
        else
        {
            GotoLevelDialog();
        }
	}

	public void OnChallengeClick()
	{
		GotoLevelDialog();
	}

	public void OnSelected()
	{
		if (_elementData.onSelectHandler != null)
		{
			_elementData.onSelectHandler.Invoke(_elementData.day);
		}
	}

	public int GetIndex()
	{
		return _elementData.day;
	}

	public bool IsActive()
	{
		return _elementData.active;
	}

	/// <summary>
	/// Active cards offer the challenge button and inactive cards the check button, each only while
	/// selected.
	/// </summary>
	public void SetSelected(bool selected)
	{
		_selectGO.SetActive(selected);
		_helpGo.SetActive(selected);

		if (_elementData.active)
		{
			_check.SetActive(false);
			_challenge.SetActive(selected);
            _battleLabel.text = Utils.XLAT("trial_set_off_button");
		}
		else
		{
			_check.SetActive(selected);
			_challenge.SetActive(false);
        }

        if (selected)
        {
            _helpLabel.text = Utils.XLAT("trial_details_title");
            _checkLabel.text = Utils.XLAT("trial_challenge_view_button");
        }
    }

	private void GotoLevelDialog()
	{
		// The level dialog opens inside the cloud cover's callback, after the covering transition.
		UIManager.inst.Cloud.CoverCloud(() =>
		{
			UIManager.inst.Cloud.PokeCloud(null);
            MerlinTrialsLevelDialog.Parameter param = new MerlinTrialsLevelDialog.Parameter() { day = _elementData.day};
            UIManager.inst.OpenDlg("MerlinTrials/MelinTrialLevelDlg", param, true, true, true);
		});
	}
    public void OnDailyChestClick()
    {
        if (_elementData == null)
        {
            return;
        }
        // The number of completed challenges picks which main entry of the day's group the reward
        // popup shows.
        int completeNumber = MerlinTrialsHelper.inst.GetCompleteNumbers(_elementData.day);
        MerlinTrialsGroupInfo groupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.GetByDay(_elementData.day);
        MerlinTrialsMainInfo mainInfo = null;
        if (groupInfo != null)
        {
            mainInfo = ConfigManager.inst.DB_MerlinTrialsMain.GetByNumber(groupInfo.internalId, completeNumber);
        }
        if (mainInfo != null)
        {
            UIManager.inst.OpenPopup("MerlinTrials/MerlinTrialsRewardPopup", new MerlinTrialsRewardPopup.Parameter()
            {
                dayOfWeek = _elementData.day,
                challengeCount = completeNumber,
                merlinMainInfo = mainInfo,
                onRewardClaimedSuccess = OnDailyRewardClaimed
            });
        }
    }
    private void OnDailyRewardClaimed()
    {
        // Hides the chest once its reward is claimed, so the card stops offering it.
        NGUITools.SetActive(_dailyChest, false);
    }
}

public class MerlinTrialElementData : IComponentData
{
	public int day;
	public bool active;
    public bool rewardable;
    public System.Action<int> onSelectHandler;
}
