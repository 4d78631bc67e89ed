/*
 * Dialog that collects the alliance customization headers and shows only those the member's title
 * allows. On open it draws the alliance symbol. It hands every header the alliance data in
 * collapsed state, plus a callback that repositions the table when a header opens or closes. Then
 * it applies the title gating. Changing the symbol opens a popup and sends a full customize
 * request that carries the picked symbol and the alliance's other current fields.
 */
using System;
using DB;
using UI;
using UnityEngine;

public class AllianceCustomizeDialog : Dialog
{
    /// <summary>
    /// These constants index m_Headers, so the array order set in the scene must match them, and it
    /// needs at least eight entries.
    /// </summary>
    const int CHANGE_NAME = 0;
    const int CHANGE_TAG = 1;
    const int CHANGE_SLOGAN = 2;
    const int RECRUITMENT = 3;
    const int REQUIREMENT = 4;
    const int LANGUAGE = 5;
    const int RANKING = 6;
    const int FORTRESS_NAME = 7;

    public AllianceSymbol m_AllianceSymbol;
    public UITable m_Table;
    public UIScrollView m_ScrollView;
    public AllianceCustomizeHeader[] m_Headers;
    public UIButton m_ChangeSymbol;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        DB.AllianceData allianceData = PlayerData.inst.allianceData;
        m_AllianceSymbol.SetSymbols(allianceData.allianceSymbolCode);

        Action itemChanged = OnItemChanged;

        for (int i = 0; i < m_Headers.Length; i++)
        {
            m_Headers[i].SetData(allianceData, false, itemChanged);
        }

        UpdatePrivileges();

        m_ScrollView.ResetPosition();
    }

    void UpdatePrivileges()
    {
        DB.AllianceData allAllianceData = PlayerData.inst.allianceData;
        DB.AllianceMemberData member = allAllianceData.members.Get(PlayerData.inst.uid);

        // Title 6 sees every control; title 4 sees only slogan, recruitment, requirement and
        // language; any other title sees none of them.
        m_ChangeSymbol.gameObject.SetActive((member.title == 6));

        m_Headers[CHANGE_NAME].gameObject.SetActive((member.title == 6));
        m_Headers[CHANGE_TAG].gameObject.SetActive((member.title == 6));

        m_Headers[CHANGE_SLOGAN].gameObject.SetActive((member.title == 6 || member.title == 4));
        m_Headers[RECRUITMENT].gameObject.SetActive((member.title == 6 || member.title == 4));
        m_Headers[REQUIREMENT].gameObject.SetActive((member.title == 6 || member.title == 4));
        m_Headers[LANGUAGE].gameObject.SetActive((member.title == 6 || member.title == 4));

        m_Headers[RANKING].gameObject.SetActive((member.title == 6));
        m_Headers[FORTRESS_NAME].gameObject.SetActive((member.title == 6));

        // Repositioning after the toggles closes the gaps left by hidden headers.
        m_Table.Reposition();
    }

    void OnItemChanged()
    {
        m_Table.Reposition();
    }

    public void OnCustomizePressed()
    {
        AllianceData allianceData = PlayerData.inst.allianceData;
        AllianceSymbolPopup allySymbolPopup = PopupManager.Instance.Open<AllianceSymbolPopup>("AllianceSymbolPopup");
        allySymbolPopup.Initialize(allianceData.allianceSymbolCode,
               (int symbol) =>
               {
                   // The new symbol is shown at once, before the server answers.
                   m_AllianceSymbol.SetSymbols(symbol);

                   AllianceManager.Instance.Customize(
                        allianceData.allianceName,
                        allianceData.allianceAcronym,
                        symbol,
                        allianceData.language,
                        allianceData.publicMessage,
                        allianceData.powerLimit,
                        allianceData.isPirvate,
                        (bool ret, object data) => { m_AllianceSymbol.SetSymbols(allianceData.allianceSymbolCode); });

               });

    }
}
