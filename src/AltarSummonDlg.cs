/*
 * Runs the altar summon dialog. On show it reads the item id, resets the claim and result widgets
 * and builds the orbit of reward slots. Clicking a slot opens a chooser popup, whose callback
 * stores the chosen reward ids and refills the slots. The summon button posts those ids with the
 * item to the server, and a successful reply decodes the payload and starts the orbit animation.
 * When that animation ends, the result container appears and the hero card rotator plays, with the
 * close button hidden until the rotator finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// Altar of summoning.
/// </summary>
public class AltarSummonDlg : Dialog
{
    [SerializeField]
    private AltarSummonOrbitController _orbitController;

    [SerializeField]
    private UIButton _claimButton;

    [SerializeField]
    private UIButton _closeButton;

    [SerializeField]
    private GameObject _resultContainer;

    [SerializeField]
    private HeroCardRotator _rotator;

    [SerializeField]
    private ParticleSystem _particleSystem;

    public class Parameter : Dialog.DialogParameter
    {
        public int itemId;
    }

    private int itemId;
    private int rewardId;
    /// <summary>
    /// Null until the chooser popup reports a choice; OnShow sets it back to null, so each showing
    /// starts with nothing picked.
    /// </summary>
    private List<int> selectedIds;
    /// <summary>
    /// Filled by Decode from the server reply and later handed to the rotator, so the rotator shows
    /// the most recent successful summon.
    /// </summary>
    private HeroRecruitPayloadData payloadData = new HeroRecruitPayloadData();

    private void Init()
    {
        // itemId must already be set here, because the orbit reads the slot count from this item.
        _orbitController.Init(this.itemId);
        _orbitController.onAnimationStartHandler = OnAnimationStart;
        _orbitController.onAnimationEndHandler = OnAnimationEnd;
        _orbitController.onItemClickHandler = OnItemClick;
    }

    private void Dispose()
    {
        // Clearing the delegates stops the orbit controller from calling back into this dialog
        // after it is closed.
        _orbitController.onAnimationStartHandler = null;
        _orbitController.onAnimationEndHandler = null;
        _orbitController.onItemClickHandler = null;
    }

    private void UpdateUI()
    {
        _orbitController.Status = AltarSummonOrbitController.OrbitStatus.Idle;
    }

    public void OnSummonButtonClicked()
    {
        // A summon with no choice made is refused with a toast and no request is sent.
        if (selectedIds == null || selectedIds.Count == 0)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_summon_rewards_altar_rewards_not_selected"));
            return;
        }

        // The request always uses an amount of 1 and sends the selected reward ids as a list.
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("item_id", this.itemId);
        postData.Add("city_id", PlayerData.inst.cityId);
        postData.Add("amount", 1);
        postData.Add("rewards", selectedIds);
            
        //使用道具
        MessageHub.inst.GetPortByAction("Item:useConsumableItem").SendRequest(postData, (ret, orgData) =>
            {
                // On failure nothing changes and the claim button stays visible, so the player can
                // try again.
                if (!ret)
                    return;

                payloadData.Decode(orgData);
                // Going through the Status property starts the orbit tween, whose start handler
                // hides the claim button.
                _orbitController.Status = AltarSummonOrbitController.OrbitStatus.Animating;
            }, true);
    }

    public void OnCloseDialogClicked()
    {
        UIManager.inst.BackToPreDlg();
    }

    private void OnAnimationStart()
    {
        _claimButton.gameObject.SetActive(false);
    }

    private void OnAnimationEnd()
    {
        _resultContainer.gameObject.SetActive(true);
        // The close button stays hidden until the rotator reports its end through
        // OnRotateAnimationEnd.
        _closeButton.gameObject.SetActive(false);
        PlayRotateAnimation();
    }

    private void PlayRotateAnimation()
    {
        // Clearing first drops any particles left from an earlier play before the burst restarts.
        _particleSystem.Clear();
        _particleSystem.Play(true);
        _rotator.Play(payloadData, OnRotateAnimationEnd);
    }

    private void OnRotateAnimationEnd()
    {
        _closeButton.gameObject.SetActive(true);
    }

    public void OnItemClick()
    {
        // Passes the current selection, which may still be null, so the popup can start from it.
        var param = new AltarSummonChoosePopup.Parameter()
        {
            itemId = itemId,
            selectedIds = selectedIds,
            onRewardsChosen = OnRewardsChosen
        };

        UIManager.inst.OpenPopup("AltarSummon/AltarSummonChoosePopup", param);
    }

    private void OnRewardsChosen(List<int> rewardIds)
    {
        // The slots are refilled by index up to the required slot count, so rewardIds must hold at
        // least that many entries.
        _orbitController.UpdateUI(rewardIds);
        selectedIds = rewardIds;
    }

    #region UIControler.UIContainer overrides

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        // The show parameter must be a Parameter; any other type makes this cast yield null.
        itemId = (orgParam as Parameter).itemId;
        selectedIds = null;
        // Restores the pre-summon layout: claim button visible and result container hidden.
        _claimButton.gameObject.SetActive(true);
        _resultContainer.gameObject.SetActive(false);
        Init();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
        // Runs after the base close so the orbit callbacks are cut once the dialog is gone.
        Dispose();
    }

    #endregion
}
