using UnityEngine;

/// <summary>
/// The quest tip of the HUD: a tap on the idle build queue shows it, another hides it.
/// </summary>
public class QuestTipDlg : MonoBehaviour
{
    public GameObject tipPanel;

    public void OnClickHandler()
    {
        if (tipPanel != null)
            NGUITools.SetActive(tipPanel, !tipPanel.activeSelf);
    }
}
