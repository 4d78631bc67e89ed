/*
 * Shows the pit activity details: a banner, the collected score, a reward red dot, round timing
 * text and a single button that either registers for or enters the activity, depending on the
 * player's state. UpdateUI sets the button, banner, score and red dot. OnSecondEvent rewrites the
 * timing labels and refreshes the button and red dot once a second through the Oscillator second
 * event, which is subscribed in OnShow and removed in OnHide. All state is read from
 * PitExplorePayload.Instance and its ActivityData.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

using UI;

public class PitExploreDetailsDlg : Dialog
{
    [SerializeField]
    private UITexture               _textureTopPitBanner;
    [SerializeField]
    private UILabel                 _labelTopStatus;
    [SerializeField]
    private UILabel                 _labelBottomStatus;
    [SerializeField]
    private UILabel                 _buttonLabelPitSignUp;
    [SerializeField]
    private UILabel                 _labelTotalCollect;
    [SerializeField]
    private RedDotTipItem           _scoreRewardTip;

    /// <summary>
    /// Reused parameter map for localized strings; the "0" key fills the string's first parameter,
    /// and the map is cleared before each use.
    /// </summary>
    private Dictionary<string, string> _timeParam           = new Dictionary<string, string>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
        // Called once directly so the timing labels are filled before the first tick.
        OnSecondEvent(0);
        AddEventHandler();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
    }

    public void OnViewRankBtnPressed()
    {
        PitExplorePayload.Instance.ShowPitRankHistory();
    }

    public void OnViewRewardsBtnPressed()
    {
        UIManager.inst.OpenPopup("Pit/PitAllRewardPopup", null);        
    }

    public void OnPitSignUpBtnPressed()
    {
        // When the activity is not open, only a player registered for the current round may
        // continue; with a round of 0 or below, or a different signup round, a closure notice is
        // shown instead.
        if (!PitExplorePayload.Instance.ActivityData.IsActivityOpened &&
            (PitExplorePayload.Instance.CurrentActivityRound <= 0 ||
            PitExplorePayload.Instance.CurrentActivityRound != PitExplorePayload.Instance.ActivityData.CurSignupData.SignupRound))
        {
            // tell the player that this event has been closed, they can check later (in-season)
            string title = Utils.XLAT("id_uppercase_notice");
            string message = Utils.XLAT("event_fire_kingdom_sudden_closure_description");
            string okTxt = Utils.XLAT("id_uppercase_okay");

            UIManager.inst.ShowConfirmationBox(title, message, okTxt, string.Empty, ChooseConfirmationBox.ButtonState.OK_CENTER, null, null, null);
            return;
        }

        if (PitExplorePayload.Instance.CurrentActivitySigned)
        {
            // A signup round older than the current round means that registration has already been
            // used, so a toast is shown instead of entering.
            if (PitExplorePayload.Instance.CurrentActivityRound > PitExplorePayload.Instance.ActivityData.CurSignupData.SignupRound)
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_event_fire_kingdom_already_entered"), null, 4.0f, true);
            }
            else
            {
                PitExplorePayload.Instance.EnterPitExplore();
            }
        }
        else
        {
            // On a successful signup the dialog refreshes so the button switches to enter.
            PitExplorePayload.Instance.ShowPitSignupScene( (ret, data) =>
                {
                    if (ret)
                    {
                        UpdateUI();
                    }
                });
        }
    }

    /// <summary>
    /// Mirrors the press logic. Signed for an older round shows an enabled register label; signed
    /// otherwise shows enter, enabled only when the rounds match; unsigned shows register, enabled
    /// by CanSignup.
    /// </summary>
    void UpdateSignupButtonStatus()
    {
        // The label sits on or under the button, so the button is looked up from the label upward;
        // nothing changes if none is found.
        var signupButton = _buttonLabelPitSignUp.transform.GetComponentInParent<UIButton>();
        if (signupButton)
        {
            if (PitExplorePayload.Instance.CurrentActivitySigned)
            {
                if (PitExplorePayload.Instance.CurrentActivityRound > PitExplorePayload.Instance.ActivityData.CurSignupData.SignupRound)
                {
                    signupButton.isEnabled = true;
                    _buttonLabelPitSignUp.text = Utils.XLAT("event_fire_kingdom_register_button");
                }
                else
                {
                    signupButton.isEnabled = PitExplorePayload.Instance.CurrentActivityRound == PitExplorePayload.Instance.ActivityData.CurSignupData.SignupRound;
                    _buttonLabelPitSignUp.text = Utils.XLAT("event_fire_kingdom_enter_button");
                }
            }
            else
            {
                signupButton.isEnabled = PitExplorePayload.Instance.CanSignup;
                _buttonLabelPitSignUp.text = Utils.XLAT("event_fire_kingdom_register_button");
            }
        }
    }

    void UpdateUI()
    {
        UpdateSignupButtonStatus();

        BuilderFactory.Instance.HandyBuild(_textureTopPitBanner, "Texture/GUI_Textures/pit_explore_banner", null);

        _labelTotalCollect.text = PitExplorePayload.Instance.ActivityData.CurrentScore.ToString();
        UpdateTipCount();
    }

    void UpdateTipCount()
    {
        _scoreRewardTip.SetTipCount(PitExplorePayload.Instance.ActivityData.GetCanClaimScoreRewardCount());
    }

    void OnSecondEvent(int time)
    {
        _timeParam.Clear();
        _timeParam.Add("0", Utils.FormatTime(PitExplorePayload.Instance.NextRoundStartTime, true, false));
        _labelTopStatus.text = ScriptLocalization.GetWithPara("event_fire_kingdom_next_round", _timeParam);

        _timeParam.Clear();
        if (NetServerTime.inst.ServerTimestamp < PitExplorePayload.Instance.ActivityData.RegStartTime)
        {
            // Before registration opens, the round duration is shown in hours with one decimal and
            // a trailing .0 dropped: 7200 seconds gives 2.0, shown as 2, and 5400 gives 1.5.
            var valueStr = (PitExplorePayload.Instance.ActivityData.Duration/3600f).ToString("f1");
            var allstr = valueStr.Split('.');
            if (null != allstr && allstr.Length == 2 && allstr[1] == "0")
            {
                valueStr = allstr[0];
            }
            _timeParam.Add("0", valueStr);
            _labelBottomStatus.text = ScriptLocalization.GetWithPara("event_fire_kingdom_enrol_time_tip", _timeParam);
        }
        else if (PitExplorePayload.Instance.CurrentActivityRound < PitExplorePayload.Instance.ActivityData.CurSignupData.SignupRound)
        {
            // When the signup round is ahead of the current round, the countdown targets the next
            // round start.
            _timeParam.Add("0", Utils.FormatTime(PitExplorePayload.Instance.NextRoundStartTime, true, false));
            _labelBottomStatus.text = I2.Loc.ScriptLocalization.GetWithPara("event_fire_kingdom_countdown_num", _timeParam);
        }
        else
        {
            // Otherwise the label counts down to the end of the current round.
            _timeParam.Add("0", Utils.FormatTime(PitExplorePayload.Instance.CurrentRoundEndTime, true, false));
            _labelBottomStatus.text = I2.Loc.ScriptLocalization.GetWithPara("event_fire_kingdom_closes_in", _timeParam);
        }

        // canShow is true only inside the registration window, from RegStartTime up to StartTime;
        // the bottom status is hidden there unless the player has a signup round above 0.
        var canShow = NetServerTime.inst.ServerTimestamp >= PitExplorePayload.Instance.ActivityData.RegStartTime;
        canShow &= NetServerTime.inst.ServerTimestamp < PitExplorePayload.Instance.ActivityData.StartTime;
        NGUITools.SetActive(_labelBottomStatus.transform.parent.gameObject, !canShow || PitExplorePayload.Instance.ActivityData.CurSignupData.SignupRound > 0);

        UpdateSignupButtonStatus();
        UpdateTipCount();
    }

    void AddEventHandler()
    {
        // Must be paired with RemoveEventHandler in OnHide so that a hidden dialog stops receiving
        // ticks.
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }
    
    void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }

    public void OnButtonViewRewardClicked()
    {
        UIManager.inst.OpenPopup("Pit/PitScoreRewardPopup", null);
    }
}
