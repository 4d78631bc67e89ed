/*
 * Popup offering a recommended alliance with a gold reward for joining. OnCreate reads the reward
 * amount from game config once. OnShow fills the name, language, symbol, gold labels and ad line
 * from the passed alliance. The join button first fetches alliance details, then sends the join
 * request and closes. A successful join shows a toast naming the player's alliance.
 */
using UI;
using System.Collections;
using System.Collections.Generic;
using DB;

public class AllianceRecommendationGoldEntryPopup : Popup
{
    private AllianceSearchItemData allianceData;
    /// <summary>
    /// Reward is kept as the raw config string and stays null if the config entry is absent.
    /// </summary>
    private string entryGold;

    // UI
    public UILabel m_TagAndName;
    public UILabel m_Language;

    // alliance symbol
    public AllianceSymbol m_AllianceSymbol;

    // Gold Labels
    UILabel[] goldCountGroup;
    public UILabel m_GoldCount1;
    public UILabel m_GoldCount2;

    public UILabel m_Ad;

    public class Parameter : PopupParameter
    {
        public AllianceSearchItemData allianceSearchItemData;
    }

    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);

        GameConfigInfo entryGoldConfig = ConfigManager.inst.DB_GameConfig.GetData("join_alliance_reward_gold");
        if (entryGoldConfig != null)
        {
            entryGold = entryGoldConfig.ValueString;
        }

        // Both gold labels are grouped so OnShow can set them in one loop.
        goldCountGroup = new UILabel[2];
        goldCountGroup[0] = m_GoldCount1;
        goldCountGroup[1] = m_GoldCount2;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;
        // Without a parameter, the popup hides itself and fills nothing.
        if (param == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        allianceData = param.allianceSearchItemData;

        Dictionary<string, string> paraDic = new Dictionary<string, string>();
        // Key "0" fills the first placeholder of the localized template.
        paraDic.Add("0", Language.Instance.GetLanguageName(allianceData.language));
        m_Language.text =  I2.Loc.ScriptLocalization.GetWithPara("id_language_lang",paraDic);
        m_TagAndName.text = string.Format("[{0}]{1}", allianceData.tag, allianceData.name);

        // set alliance flag symbol.
        m_AllianceSymbol.SetSymbols(allianceData.symbolCode);
        foreach (UILabel label in goldCountGroup)
        {
            // For example, a config value of 500 shows "+500" on each label.
            label.text = string.Format("+{0}", entryGold);
        }

        // The dictionary is reused for the ad text, so it is cleared first.
        paraDic.Clear();
        paraDic.Add("0", entryGold);
        m_Ad.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_system_invite_popup_one_liner",paraDic);
    }

    public void OnJoinPressed()
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceData.allianceID;
        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (ret, data) =>
        {
            // The join is sent after the details reply, whatever its result. The popup closes
            // right away without waiting for the join outcome.
            SendJoinRequest();
            UIManager.inst.ClosePopup(ID, null);
        }, true);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

#region Join Alliance

    void SendJoinRequest()
    {
        AllianceManager.Instance.JoinAlliance(allianceData.allianceID, (result, data) =>
        {
            if (result)
            {
                // The toast's Alliance_Name comes from the alliance the player's record refers to
                // after the join succeeds.
                AllianceData _alliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
                Dictionary<string, string> _para = new Dictionary<string, string>();
                _para["Alliance_Name"] = _alliance.allianceName;
                ToastData _toast = ConfigManager.inst.DB_Toast.GetData("toast_alliance_join");
                ToastArgs _arg = new ToastArgs(_toast, _para);
                ToastManager.Instance.AddToast("BASIC_TOAST", _arg);
            }
        });
    }

#endregion
}
