/*
 * Shows the reward of one trial chest, with a collect button whose frame depends on the chest
 * status. The parameters are stored in OnCreate and the buttons are laid out in OnShow. Collecting
 * a claimable chest sends a claim request. Its reply updates the stored chest data and is passed
 * to the caller's callback, and a successful claim also plays the effect and closes the popup.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;

public class MerlinTrialsChestPopup : MerlinTrialsRewardBasePopup
{
    public class Parameter : PopupParameter
    {
        public MerlinTrialsMainInfo merlinMainInfo;
        public MerlinChestStatus chestStatus;
        public Action<bool> onChestCollected;
    }

    [SerializeField] private UIButton _buttonCollect;
    [SerializeField] private GameObject _includeButtonFrame;
    [SerializeField] private GameObject _excludeButtonFrame;

    private MerlinTrialsMainInfo _merlinMainInfo;
    private MerlinChestStatus _chestStatus;
    private Action<bool> _onChestCollected;

    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);
        // Parameters are read at creation; OnShow uses the stored values, so they must be set
        // before the first show.
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            _merlinMainInfo = param.merlinMainInfo;
            _chestStatus = param.chestStatus;
            _onChestCollected = param.onChestCollected;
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
        if (_merlinMainInfo == null)
        {
            return;
        }
        // A claimed chest only repeats the success toast, and not_ready does nothing; that button
        // is hidden in that state anyway.
        if (_chestStatus == MerlinChestStatus.claimed)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_trial_rewards_collect_success"), null, 4f, true);
        }
        else if (_chestStatus == MerlinChestStatus.can_claim)
        {
            Hashtable param = new Hashtable();
            // The server identifies the battle by the main entry's internal id.
            param.Add("battleId", _merlinMainInfo.internalId);
            MessageHub.inst.GetPortByAction("Merlin:claimBattleReward").SendRequest(param, (ret, data) =>
            {
                if (ret)
                {
                    ShowCollectEffect();
                    OnClosePressed();
                }
                // The chest data is updated and the callback runs whether the request succeeded or
                // failed, so the caller always gets the result.
                MerlinTrialsHelper.inst.UpdateChestData(_merlinMainInfo.trialId, data as Hashtable);
                if (_onChestCollected != null)
                {
                    _onChestCollected.Invoke(ret);
                }
            }, true);
        }
    }

    protected override int GetRewardId()
    {
        if (_merlinMainInfo != null)
        {
            // Supplies the main entry's first reward id to the base popup, or 0 when no entry was
            // passed.
            return _merlinMainInfo.firstRewardId;
        }
        return 0;
    }

    private void UpdateUI()
    {
        // Not-ready chests hide the button and its frame and show the frame without a button; the
        // other states show the button.
        NGUITools.SetActive(_buttonCollect.gameObject, _chestStatus != MerlinChestStatus.not_ready);
        NGUITools.SetActive(_includeButtonFrame, _chestStatus != MerlinChestStatus.not_ready);
        NGUITools.SetActive(_excludeButtonFrame, _chestStatus == MerlinChestStatus.not_ready);
    }
}
