/*
 * Editor popup for choosing an alliance symbol. Initialize unpacks the symbol code into flag,
 * shield and pattern indices. It shows them on the preview and gives each piece panel its sprite
 * array, starting index and selection handler. Each selection replaces one index and redraws the
 * preview. OnOkay closes the popup and passes the repacked code to the caller, while OnClose
 * closes it without calling back.
 */
using UnityEngine;

public class AllianceSymbolPopup : PopupBase
{
    [SerializeField]
    private AllianceSymbolPiecePanel m_FlagSymbolPanel;

    [SerializeField]
    private AllianceSymbolPiecePanel m_ShieldSymbolPanel;

    [SerializeField]
    private AllianceSymbolPiecePanel m_PatternSymbolPanel;

    [SerializeField]
    private AllianceSymbol m_AllianceSymbol;

    private System.Action<int> m_Callback;

    private int m_Flag;
    private int m_Shield;
    private int m_Pattern;

    public void Initialize(int symbol, System.Action<int> callback)
    {
        m_Callback = callback;
        m_Flag = AllianceSymbol.GetFlag(symbol);
        m_Shield = AllianceSymbol.GetShield(symbol);
        m_Pattern = AllianceSymbol.GetPattern(symbol);
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
        m_FlagSymbolPanel.Initialize(AllianceSymbol.FLAG_SPRITES, m_Flag, OnFlagSelected);
        m_ShieldSymbolPanel.Initialize(AllianceSymbol.SHIELD_SPRITES, m_Shield, OnShieldSelected);
        m_PatternSymbolPanel.Initialize(AllianceSymbol.PATTERN_SPRITES, m_Pattern, OnPatternSelected);
    }

    private void OnFlagSelected(GameObject go)
    {
        // The index comes from the AllianceSymbolPiece on the centered item, which the panel set
        // from the sprite's position.
        m_Flag = go.GetComponent<AllianceSymbolPiece>().index;
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
    }

    private void OnShieldSelected(GameObject go)
    {
        m_Shield = go.GetComponent<AllianceSymbolPiece>().index;
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
    }

    private void OnPatternSelected(GameObject go)
    {
        m_Pattern = go.GetComponent<AllianceSymbolPiece>().index;
        m_AllianceSymbol.SetSymbols(m_Flag, m_Shield, m_Pattern);
    }

    public void OnClose()
    {
        Close();
    }

    public void OnOkay()
    {
        // The popup closes before the callback receives the packed code.
        Close();
        
        if (m_Callback != null)
        {
            m_Callback(AllianceSymbol.GetSymbol(m_Flag, m_Shield, m_Pattern));
        }
    }
}
