/*
 * Small gem cell that shows an icon, level text and one cloned label per benefit, and calls its
 * callback when its toggle is switched on.
 */
using UnityEngine;
using System;


public class GemItemSlot : MonoBehaviour {

    public UITexture m_GemIcon;
    public UILabel m_GemLevel;
    public UILabel m_GemBenefit;

    public UIToggle m_Toggle;

    private DB.GemData m_GemData;
    private Action<GemItemSlot> m_Callback;

    public UIGrid grid;

    /// <summary>
    /// Stores the gem and callback before building, since UpdateUI and OnToggleChanged both read
    /// them.
    /// </summary>
    public void SetData(DB.GemData gemData, Action<GemItemSlot> callback) {
        m_GemData = gemData;
        m_Callback = callback;

        UpdateUI();
    }

    public void OnToggleChanged() {
        // Only switching on reports; switching off calls nothing.
        if (m_Toggle.value) {
            m_Callback(this);
        }
    }

    private UILabel GetBenefitItem() {
        // Clones the m_GemBenefit label as a template under grid and activates it; each UpdateUI
        // adds new labels without removing earlier ones.
        GameObject newGo = NGUITools.AddChild(grid.gameObject, m_GemBenefit.gameObject);
        newGo.SetActive(true);
        return newGo.GetComponent<UILabel>();
    }

    private void UpdateUI() {

        var gemConfigModel = ConfigManager.inst.DB_EquipmentGem.GetData(m_GemData.ConfigId);

        BuilderFactory.Instance.HandyBuild(m_GemIcon, gemConfigModel.IconPath);

        m_GemLevel.text = Utils.XLAT("id_lv") + " " + gemConfigModel.level;

        var benefitPairs = gemConfigModel.benefits.GetBenefitsPairs();
        for (int i = 0; i < benefitPairs.Count; i++) {
            var currentBenefitData = benefitPairs[i];
            // The property definition is looked up by the benefit's internalID and gives both the
            // name and the display form of the value.
            var propertyDefinition = ConfigManager.inst.DB_Properties[currentBenefitData.internalID];

            string benefitKey = propertyDefinition.Name;
            string benefitValue = propertyDefinition.ConvertToDisplayString(currentBenefitData.value, true, true);

            UILabel benefitGO = GetBenefitItem();

            benefitGO.text = benefitKey + " " + benefitValue;
        }


        // Positions all added labels once, after the loop.
        grid.Reposition();
    }

    public ConfigEquipmentGemInfo GemConfig {
        // Looked up on every read, not cached.
        get { return ConfigManager.inst.DB_EquipmentGem.GetData(m_GemData.ConfigId); }
    }

    public DB.GemData GemData {
        get { return m_GemData; }
    }


    public bool Selected {
        get {
            return m_Toggle.value;
        }
    }
}
