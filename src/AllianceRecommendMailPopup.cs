/*
 * Shows a mailed alliance recommendation and lets the player join that alliance. On show it takes
 * the "data" hashtable from the popup parameter, decodes its "alliance_data" entry into a search
 * item, fills the labels and symbol from it, and listens for alliance DB updates until hidden. The
 * join button starts disabled and is enabled only when the server's first-join check says the
 * player has not joined an alliance before. Pressing join first requests the alliance's detail
 * info and sends the join request only if that succeeds; a successful join shows a toast. An
 * update to the player's own alliance disables the button again and refreshes the labels.
 */
using System.Collections;
using System.Collections.Generic;


using I2.Loc;
using DB;
using UI;
using System;

public class AllianceRecommendMailPopup : BaseReportPopup
{
    public UILabel allianceName;
    public UILabel allianceLanguage;
    public UILabel allianceMembers;
    public UILabel mailContent;
    public AllianceSymbol allianceSymbol;
    public UIButton allianceJoinButton;
    /// <summary>
    /// Refilled by Decode in each UpdateUI call, so the alliance id used by the join button is
    /// whatever the last decode wrote.
    /// </summary>
    private AllianceSearchItemData _itemData = new AllianceSearchItemData();
    /// <summary>
    /// Stays null when the parameter has no hashtable or "data" is not a Hashtable; UpdateUI then
    /// returns without touching the labels.
    /// </summary>
    private Hashtable _paramData = null;

    #region Override

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        BaseReportPopup.Parameter param = orgParam as BaseReportPopup.Parameter;
        if (param != null && param.hashtable != null)
        {
            _paramData = param.hashtable["data"] as Hashtable;
        }
        // The update handler is attached before the first UpdateUI, and OnHide detaches it, so a
        // hidden popup stops reacting to alliance changes.
        AddEventHandler();
        CheckJoinButtonStatus();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
    }

    #endregion

    #region UI Event Handler
    public void OnJoinBtnPressed()
    {
        Hashtable _ht = new Hashtable();
        _ht.Add ("alliance_id", _itemData.allianceID);
		// The detail request acts as a gate: if it fails, nothing happens and no join request is
		// sent.
		MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(_ht, (bool ret, object data) =>{
			if(ret){
                SendJoinRequest();
			}
		}, true);
    }
    #endregion

    #region private methods
    private void SendJoinRequest()
    {
        AllianceManager.Instance.JoinAlliance(_itemData.allianceID, (bool ret, object data) =>
        {
            if (ret)
            {
                // The toast names the alliance the local DB now has for the player's alliance id,
                // not the name decoded from the mail.
                AllianceData _myAllianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
                Dictionary<string, string> _parameters = new Dictionary<string, string>();
                _parameters.Add("Alliance_Name", _myAllianceData.allianceName);
                ToastData _toastData = ConfigManager.inst.DB_Toast.GetData("toast_alliance_join");
                ToastArgs _toastArgs = new ToastArgs(_toastData, _parameters);
                ToastManager.Instance.AddToast("BASIC_TOAST", _toastArgs);
            }
        });
    }

    private void UpdateUI()
    {
        if (_paramData == null || _paramData["alliance_data"] == null || _itemData == null)
            return;
        _itemData.Decode(_paramData["alliance_data"]);
        // For example, tag "ABC" and name "Wolves" give "[ABC]Wolves".
        allianceName.text = string.Format("[{0}]{1}", _itemData.tag, _itemData.name);
        Dictionary<string, string> _params = new Dictionary<string, string>();
        // The language name goes under key "0", which fills the placeholder of the localized text.
        _params.Add("0", Language.Instance.GetLanguageName(_itemData.language));
        allianceLanguage.text = ScriptLocalization.GetWithPara("id_language_lang", _params, true);
        // For example, 23 members and a limit of 50 give the localized label followed by " 23/50".
        allianceMembers.text = Utils.XLAT("alliance_members") + " " + String.Format("{0}/{1}", _itemData.memberCount, _itemData.memberLimit);
        GameConfigInfo _joinConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("join_alliance_reward_gold");
        if(_joinConfigInfo != null) {
            // The dictionary is reused, so it is cleared to leave only the reward value under "0".
            _params.Clear();
            _params.Add("0", _joinConfigInfo.ValueString);
            // If the reward config is missing, this label keeps whatever text it had.
            mailContent.text = ScriptLocalization.GetWithPara("mail_subject_recommend_alliance", _params, true);
        }
            
        allianceSymbol.SetSymbols(_itemData.symbolCode);
    }

    private void OnAllianceDateUpdate(long allianceId)
    {
        // The event fires for any alliance update; only an update to the player's own alliance
        // disables the button.
        if (allianceId == PlayerData.inst.allianceId)
        {
            allianceJoinButton.isEnabled = false;
        }
        UpdateUI();
    }

    private void CheckJoinButtonStatus()
    {
        // Disabled until the server answers; if the request fails, the button stays disabled.
        allianceJoinButton.isEnabled = false;
        MessageHub.inst.GetPortByAction("Alliance:checkFirstJoinAlliance").SendLoader(null, (bool ret, object data) =>
        {
            if (ret)
            {
                Hashtable _ht = data as Hashtable;
                // Defaults to true, so null data or a missing key leaves the button disabled.
                bool _allianceJoinedBefore = true;
                if(_ht != null)
                    DatabaseTools.UpdateData(_ht, "alliance_joined_before", ref _allianceJoinedBefore);
                allianceJoinButton.isEnabled = !_allianceJoinedBefore;
            }
        }, true, false);
    }

    #region Event Handler
    private void AddEventHandler()
    {
        DB.DBManager.inst.DB_Alliance.onDataUpdate += OnAllianceDateUpdate;
    }

    private void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_Alliance.onDataUpdate -= OnAllianceDateUpdate;
    }
    #endregion
    #endregion

}
