/*
 * Dialog for one tech. Show records the tech ID, clears the chosen level and refreshes the view.
 * The research button marks the chosen level InProgress and hides the dialog.
 */
using DB;
using UnityEngine;

public class TechLevelDlg : MonoBehaviour
{
    public UILabel Title;
    public UILabel Description;
    public UILabel Effect;
    public UILabel NextEffect;
    public UILabel[] Requirements;
    public UISprite Image;
    public UILabel RankLabel;
    public UILabel NextEffectLabel;
    public UILabel RequirementsLabel;
    public UIButton researchButton;
    private TechLevel _nextTechLevel;

    [HideInInspector]
    public string tech;

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public void OnCloseButtonPressed()
    {
        // Hides rather than destroys, so the same instance can be shown again.
        gameObject.SetActive(false);
    }

    public void OnResearchButtonPressed()
    {
        if (_nextTechLevel != null)
        {
            // Disabling the button first blocks a second press before the dialog hides.
            researchButton.enabled = false;
            _nextTechLevel.State = TechLevel.ResearchState.InProgress;
            gameObject.SetActive(false);
        }
    }

    public void Show(string tech)
    {
        this.tech = tech;
        _nextTechLevel = null;

        UpdateUI();
    }

    private void UpdateUI()
    {
    }
}
