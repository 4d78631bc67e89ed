/*
 * Dialog whose back and close buttons both return to the previous dialog.
 */
using UnityEngine;
using UI;

public class AllianceNoMarketplaceDlg : Dialog
{
    public void OnBackButtonPressed()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.BackToPreDlg();
    }
}
