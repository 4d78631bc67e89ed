/*
 * Popup summarising the alliance given by Parameter.allianceId. On open it hides the content and
 * sends "Alliance:getAllianceDetailInfo". In the callback it shows the content and fills the
 * labels from the local alliance table. The callback does this whatever the ret flag says.
 */
using UnityEngine;
using System.Collections;
using DB;
using UI;

public class AllianceOverview : UI.Popup
{
    public UILabel m_AllianceNameLabel;
    public UILabel m_AlliancePowerLabel;
    public UILabel m_MemberCountLabel;
    public UILabel m_GiftLevelLabel;
    public UILabel m_HighlordNameLabel;
    public AllianceSymbol m_AllianceSymbol;
    public GameObject m_RootNode;

    public class Parameter : UI.Popup.PopupParameter
    {
        public long allianceId;
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // orgParam is cast with as and must be a Parameter, because param.allianceId is read right
        // after.
        Parameter param = orgParam as Parameter;
        m_RootNode.SetActive(false);
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = param.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:getAllianceDetailInfo").SendRequest(postData, (bool ret, object d) =>
        {
            m_RootNode.SetActive(true);
            UpdateUI(param.allianceId);
        }, true);
    }

    void UpdateUI(long allianceId)
    {
        DB.AllianceData data = DBManager.inst.DB_Alliance.Get(allianceId);
        // Produces text such as "(ABC) Name", with the acronym in parentheses.
        m_AllianceNameLabel.text = string.Format("({0}) {1}", data.allianceAcronym, data.allianceName);
        m_AlliancePowerLabel.text = data.power.ToString();
        m_MemberCountLabel.text = string.Format("{0}/{1}", data.memberCount, data.memberMax);
        // Gift points are cast to int and turned into a level through the gift-level config.
        int giftLevel = ConfigManager.inst.DB_Gift_Level.GetLevelByPoints((int)data.giftPoints);
        m_GiftLevelLabel.text = giftLevel.ToString();
        m_AllianceSymbol.SetSymbols(data.allianceSymbolCode);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
