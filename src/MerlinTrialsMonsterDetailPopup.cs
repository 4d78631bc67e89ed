/*
 * Shows the detail popup for one trial monster: its picture, name, troop capacity and a status
 * tip, all looked up by the battle id passed in when the popup opens. OnOpen stores that id and
 * two callbacks from a Parameter. OnShow redraws the popup from the config row and the helper's
 * status for the battle. Attack checks that the trial is open today, then closes this popup and
 * opens the march allocation dialog. Check finds the latest available battle of the same trial,
 * sends its id to the focus callback and closes.
 */
using System;
using UnityEngine;
using UI;

public class MerlinTrialsMonsterDetailPopup : Popup
{
    public UITexture _image;
    public UILabel _troops;
    public UILabel _tips;
    public UILabel _monsterName;
    public UnityEngine.GameObject _attackGo;
    public UnityEngine.GameObject _checkGo;

    /// <summary>
    /// Config id of the shown battle; every lookup in this popup is keyed by it.
    /// </summary>
    private int _battleId;
    /// <summary>
    /// Receives the id of the battle the caller should move its view to; OnCheckClick does nothing
    /// while this is null.
    /// </summary>
    private Action<int> _onFocus;
    /// <summary>
    /// Forwarded through OnBattleFinished, so the march dialog can report a finished battle after
    /// this popup has closed.
    /// </summary>
    private Action<int> _onBattleFinished;

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        // Expects orgParam to be a Parameter, because each of the three reads goes through the
        // cast.
        _battleId = (orgParam as Parameter).battleId;
        _onFocus = (orgParam as Parameter).onFocus;
        _onBattleFinished = (orgParam as Parameter).onBattleFinished;
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }


    void UpdateUI()
    {
        MerlinTrialsMainInfo trialsInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(_battleId);
        BuilderFactory.Instance.HandyBuild(_image, trialsInfo.MonsterImagePath);
        // The troop text is built from the literal "0" and the configured initial march capacity,
        // e.g. capacity 500 fills the two slots with 0 and 500.
        _troops.text = Utils.XLAT("trial_challenge_troops_num", "0", trialsInfo.initMarchCapacity.ToString());
        _monsterName.text = trialsInfo.LocName;
        MerlinMonsterStatus status = MerlinTrialsHelper.inst.GetMonsterStatus(_battleId);
        // Only the three listed statuses change the tip and buttons; any other status leaves them
        // as they were last set.
        switch (status)
        {
            case MerlinMonsterStatus.can_attack:
                _tips.text = string.Empty;
                _attackGo.SetActive(true);
                _checkGo.SetActive(false);
                break;
            case MerlinMonsterStatus.defeated:
                _tips.text = Utils.XLAT("trial_challenge_completed_button");
                _attackGo.SetActive(true);
                _checkGo.SetActive(false);
                break;
            case MerlinMonsterStatus.locked:
                _tips.text = Utils.XLAT("trial_challenge_tip");
                _attackGo.SetActive(false);
                _checkGo.SetActive(true);
                break;
        }
    }

    public void OnCloseClick()
    {
        Close();
    }

    public void OnAttackClick()
    {
        // Outside the trial's open day the popup stays up and only shows a toast for 4 seconds.
        bool isOpen = MerlinTrialsHelper.inst.IsOpenDay(_battleId);
        if (!isOpen)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_trial_not_open"), null, 4f);
            return;
        }

        // The popup closes before the dialog opens, so the dialog gets the private wrapper and not
        // the stored callback itself.
        Close();
        UIManager.inst.OpenDlg("MerlinTrials/MerlinTrialsMarchAllocDlg",
            new MerlinTrialsMarchAllocDialog.Parameter()
            {
                battleId = _battleId,
                onBattleFinishCallback = OnBattleFinished
            }, true, true, true);
    }

    public void OnCheckClick()
    {
        if (_onFocus == null)
            return;

        MerlinTrialsMainInfo info = ConfigManager.inst.DB_MerlinTrialsMain.Get(_battleId);
        if (info == null)
            return;
        
        // Resolves the focus target from the trial group (info.trialId), not from this battle, so
        // the caller is sent to the newest battle it can reach in that trial.
        MerlinTrialsMainInfo lastestAvaliableInfo =
            MerlinTrialsHelper.inst.LatestAvaliableTrialConfig(info.trialId);
        
        if (lastestAvaliableInfo == null)
            return;

        _onFocus.Invoke(lastestAvaliableInfo.internalId);
        Close();
    }
    private void Close()
    {
        UIManager.inst.ClosePopup(ID);
    }

    
    /// <summary>
    /// Null-safe bridge from the march dialog's finish callback to the caller's callback.
    /// </summary>
    private void OnBattleFinished(int battleId)
    {
        if (_onBattleFinished != null)
            _onBattleFinished(battleId);
    }
    
    
    public class Parameter: Popup.PopupParameter
    {
        public int battleId;
        public Action<int> onFocus;
        public Action<int> onBattleFinished;
    }
}
