/*
 * Daily reward popup for one trials battle. It shows the reward list from the base class using the
 * battle's dailyRewardId, with a localized description of the day, trial name and challenge count.
 * OnCreate stores the Parameter before any show, because the base OnShow calls GetRewardId and
 * that reads the stored battle info. Collecting sends the claim request and, on success, plays the
 * collect effect, closes the popup and notifies the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class MerlinTrialsRewardPopup : MerlinTrialsRewardBasePopup
{
    [SerializeField] UILabel _rewardDescription;

    /// <summary>
    /// Day value passed both to the helper's day text and to the claim request.
    /// </summary>
    int _dayOfWeek;
    int _challengeCount;
    MerlinTrialsMainInfo _merlinMainInfo;
    Action _OnRewardClaimedSuccess;

    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);

        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            _dayOfWeek = param.dayOfWeek;
            _challengeCount = param.challengeCount;
            _merlinMainInfo = param.merlinMainInfo;
            _OnRewardClaimedSuccess = param.onRewardClaimedSuccess;
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnCollectPressed()
    {
        // Without battle info there is nothing to claim, so the press does nothing.
        if (_merlinMainInfo == null)
            return;

        Hashtable ht = new Hashtable();
        ht.Add("battleId", _merlinMainInfo.internalId);
        ht.Add("day", _dayOfWeek);
        // Only a successful response plays the effect and closes the popup; on failure it stays
        // open.
        MessageHub.inst.GetPortByAction("Merlin:claimDailyReward").SendRequest(ht, (ret, data) =>
            {
                if (ret)
                {
                    // The effect uses _merlinTrialsRewardId, which the base OnShow filled from
                    // dailyRewardId.
                    ShowCollectEffect();

                    OnClosePressed();

                    if (_OnRewardClaimedSuccess != null)
                        _OnRewardClaimedSuccess();
                }
            }, true);
    }

    protected override int GetRewardId()
    {
        // Without battle info this returns 0, the same as the base default.
        if (_merlinMainInfo != null)
        {
            return _merlinMainInfo.dailyRewardId;
        }
        return 0;
    }

    void UpdateUI()
    {
        // Placeholder keys "0", "1" and "2" are the day, the trial name and the challenge count;
        // "1" is left out when the battle info or its group config is missing.
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("0", MerlinTrialsHelper.inst.GetDayString(_dayOfWeek));
        param.Add("2", _challengeCount.ToString());
        if (_merlinMainInfo != null)
        {
            MerlinTrialsGroupInfo trialsInfo = ConfigManager.inst.DB_MerlinTrialsGroup.Get(_merlinMainInfo.trialId);
            if (trialsInfo != null)
            {
                param.Add("1", trialsInfo.LocName);
            }
        }

        _rewardDescription.text = I2.Loc.ScriptLocalization.GetWithPara("trial_challenge_rewards_final_description", param, true);
    }

    public class Parameter : Popup.PopupParameter
    {
        public MerlinTrialsMainInfo merlinMainInfo;
        public int dayOfWeek;
        public int challengeCount;
        public Action onRewardClaimedSuccess;
    }
}
