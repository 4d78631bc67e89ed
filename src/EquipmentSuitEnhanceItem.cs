/*
 * Fills the enhance-resonance panel with the bonus already earned and the next one to reach.
 * UpdateUI finds the lowest enhance level among the given items, and counts it as 0 when there are
 * fewer than six items. It then looks up the config entry at or below that level and the entry
 * above it. Each half shows its required level and its percent value. If no entry exists, that
 * half hides its detail root and shows "-". Clicking the benefit name opens a help popup.
 */
using System;
using UnityEngine;
using I2.Loc;
using UI;

public class EquipmentSuitEnhanceItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _currentConditionDesc;
    [SerializeField]
    private UILabel _currentBenefitValue;
    [SerializeField]
    private GameObject _currentDetailRoot;
    [SerializeField]
    private UILabel _currentBenefitName;
    [SerializeField]
    private UILabel _nextBenefitName;
    [SerializeField]
    private UILabel _nextConditionDesc;
    [SerializeField]
    private UILabel _nextBenefitValue;
    [SerializeField]
    private GameObject _nextDetailRoot;

    public void UpdateUI(System.Collections.Generic.List<DB.InventoryItemData> allInventoryItemData, BagType bagType)
    {
        int minEnhance = int.MaxValue;
        // With fewer than six items the set counts as level 0. Otherwise the lowest enhanced value
        // is used: levels 5, 7, 3, 9, 4, 6 give 3.
        if (allInventoryItemData.Count < 6)
        {
            minEnhance = 0;
        }
        else
        {
            foreach (var tempItemData in allInventoryItemData)
            {
                minEnhance = Mathf.Min(tempItemData.enhanced, minEnhance);
            }
        }
        // Both lookups are keyed by minEnhance and bagType, and either can return null; each case
        // is handled below.
        ConfigEquipmentSuitEnhanceInfo currentInfo = ConfigManager.inst.DB_EquipmentSuitEnhance.GetLessEqual(minEnhance, bagType);
        var nextInfo = ConfigManager.inst.DB_EquipmentSuitEnhance.GetGreater(minEnhance, bagType);

        string enhanceDesc = string.Format("[u]{0}[/u]", ScriptLocalization.Get("forge_enhance_resonance_benefit", true));
        this._nextBenefitName.text = enhanceDesc;
        this._currentBenefitName.text = enhanceDesc;
        if (currentInfo == null)
        {
            this._currentDetailRoot.SetActive(false);
            this._currentConditionDesc.text = "-";
        }
        else
        {
            this._currentDetailRoot.SetActive(true);
            var temp_params = new System.Collections.Generic.Dictionary<string, string>() { { "0", currentInfo.enhanceLevelReq.ToString() } };
            string desc = ScriptLocalization.GetWithPara("forge_enhance_resonance_effect_description", temp_params, true);
            this._currentConditionDesc.text = desc;
            // The fraction is shown as a percent, so 0.25 displays as "+25%".
            this._currentBenefitValue.text = string.Format("+{0}%", currentInfo.enhanceValue * 100.0f);
        }
        if(nextInfo == null)
        {
            this._nextDetailRoot.SetActive(false);
            this._nextConditionDesc.text = "-";
        }
        else
        {
            this._nextDetailRoot.SetActive(true);
            var temp_params = new System.Collections.Generic.Dictionary<string, string>() { { "0", nextInfo.enhanceLevelReq.ToString() } };
            string desc = ScriptLocalization.GetWithPara("forge_enhance_resonance_effect_description", temp_params, true);
            this._nextConditionDesc.text = desc;
            this._nextBenefitValue.text = string.Format("+{0}%", nextInfo.enhanceValue * 100.0f);
        }
    }

    public void OnButtonBenefitNameClicked()
    {
        // Opens the shared help popup with a fixed topic id.
        UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter() { id = "help_equipment_set_enhancement" });
    }
}
