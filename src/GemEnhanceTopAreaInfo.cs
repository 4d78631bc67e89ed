/*
 * Shows the main gem being enhanced: icon, name, a level row, up to three benefit rows and a
 * level-up slider. Init caches the gem, its gem config and item config, then shows the unchanged
 * state. UpdateUI takes the exp of the current selection: with 0 it shows the unchanged state,
 * otherwise GemManager works out the resulting config and exp and each row shows before and after
 * values. Awake must run before either display, since it builds the benefit row list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class GemEnhanceTopAreaInfo : MonoBehaviour {
    #region UI Components
    [SerializeField]
    private UITexture _Texture;

    [SerializeField]
    private UILabel _GemName;

    [SerializeField]
    private GemEnhancePopupRowInfo _Level;

    [SerializeField]
    private GemEnhancePopupRowInfo _Benefit1;

    [SerializeField]
    private GemEnhancePopupRowInfo _Benefit2;

    [SerializeField]
    private GemEnhancePopupRowInfo _Benefit3;

    [SerializeField]
    private LevelUpSliderComponent _Slider;

    [SerializeField]
    public UITexture background;
    #endregion


    private DB.GemData gemData;
    private ConfigEquipmentGemInfo gemConfig;
    private ItemStaticInfo gemItemConfig;

    private List<GemEnhancePopupRowInfo> benefitRows;

    /// <summary>
    /// Fixed order matters: benefit pair i is always shown in benefitRows[i].
    /// </summary>
    private void Awake() {
        benefitRows = new List<GemEnhancePopupRowInfo>();
        benefitRows.Add(_Benefit1);
        benefitRows.Add(_Benefit2);
        benefitRows.Add(_Benefit3);
    }

    public void Init(DB.GemData gemData) {
        if (gemData == null) {
            return;
        }

        var gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemData.ConfigId);
        if (gemConfig == null) {
            return;
        }
        var gemItemConfig = ConfigManager.inst.DB_Items.GetItem(gemConfig.itemID);
        if (gemItemConfig == null) {
            return;
        }

        // Cached only after all three lookups succeed, so a failed Init keeps the previous gem's
        // values.
        this.gemData = gemData;
        this.gemConfig = gemConfig;
        this.gemItemConfig = gemItemConfig;

        if (_Texture != null) {
            BuilderFactory.Instance.HandyBuild(_Texture, gemItemConfig.ImagePath, null);
            Utils.SetItemBackground(background, gemItemConfig.internalId);
        }

        displayGemOriginInfo();
    }

    public void Dispose() {
        BuilderFactory.Instance.Release(_Texture);
    }

    private void displayGemOriginInfo() {
        var curLevel = gemData.Level;

        // Current level on both sides with the arrow hidden, since nothing is selected yet.
        _Level.Setup(ScriptLocalization.Get("id_level"), gemConfig.level.ToString(), gemConfig.level.ToString(), false, false);
        _GemName.text = gemItemConfig.LocName;

        var benefits = gemConfig.benefits;
        var benefitsPairsOrigin = benefits.GetBenefitsPairs();
        for (int i = 0, imax = benefitRows.Count; i < imax; ++i) {
            // Rows are shown for existing benefit pairs and hidden beyond them; with two pairs,
            // the third row is hidden.
            NGUITools.SetActive(benefitRows[i].gameObject, benefitsPairsOrigin.Count > i);
            if (benefitsPairsOrigin.Count > i) {
                var benefitPair = benefitsPairsOrigin[i];
                benefitRows[i].Setup(benefitPair.propertyDefinition.Name, benefitPair.propertyDefinition.ConvertToDisplayString(benefitPair.value, false, true), benefitPair.propertyDefinition.ConvertToDisplayString(benefitPair.value, false, true), false, false);
            }
        }


        // Current and new values are equal, so the slider shows no gain.
        _Slider.FeedData(new LevelUpSliderComponentData {
            CurLevel = curLevel,
            NewLevel = curLevel,
            CurExp = gemData.Exp,
            NewExp = gemData.Exp,
            CurLevelExpMax = gemConfig.expReqToNext,
            NewLevelExpMax = gemConfig.expReqToNext,
            IsMaxLevel = GemManager.Instance.IsGemMaxLevel(gemConfig.internalId)
        });
    }

    private void displayGemGrowUpInfo(ConfigEquipmentGemInfo newGemConfig, long newExp) {
        if (newGemConfig == null) {
            D.error("GemEnhanceTopAreaInfo displayGemGrowUpInfo error. Probably gem config error");
            return;
        }
        // A different config id means the added exp reaches a new level; this also colors the next
        // values green.
        bool leveledUp = gemConfig.internalId != newGemConfig.internalId;

        _Level.Setup(ScriptLocalization.Get("id_level"), gemConfig.level.ToString(), newGemConfig.level.ToString(), leveledUp, true);


        var origPropertyPairs = gemConfig.benefits.GetBenefitsPairs();
        var newPropertyPairs = newGemConfig.benefits.GetBenefitsPairs();
        // Fewer new pairs than old would leave a previous benefit without a row, so this logs and
        // keeps the earlier display.
        if (origPropertyPairs.Count > newPropertyPairs.Count) {
            D.error("GemEnhanceTopAreaInfo displayGemGrowUpInfo error. Probably gem benefits config error");
            return;
        }
        for (int i = 0, imax = newPropertyPairs.Count; i < imax; ++i) {
            NGUITools.SetActive(benefitRows[i].gameObject, newPropertyPairs.Count > i);
            if (newPropertyPairs.Count > i) {
                Benefits.BenefitValuePair origBenefitPair = null;
                if (i < origPropertyPairs.Count) {
                    origBenefitPair = origPropertyPairs[i];
                }
                var newBenefitPair = newPropertyPairs[i];

                benefitRows[i].Setup(newBenefitPair.propertyDefinition.Name,
                                     newBenefitPair.propertyDefinition.ConvertToDisplayString(origBenefitPair == null ? 0 : origBenefitPair.value, false, true),
                                    newBenefitPair.propertyDefinition.ConvertToDisplayString(newBenefitPair.value, false, true), leveledUp);
            }
        }

        _Slider.FeedData(new LevelUpSliderComponentData {
            CurLevel = gemConfig.level,
            NewLevel = newGemConfig.level,
            CurExp = gemData.Exp,
            NewExp = newExp,
            CurLevelExpMax = gemConfig.expReqToNext,
            NewLevelExpMax = newGemConfig.expReqToNext,
            IsMaxLevel = GemManager.Instance.IsGemMaxLevel(newGemConfig.internalId)
        });
    }

    public void UpdateUI(long addExp) {
        // Depends on a successful Init; otherwise it only logs.
        if (gemData == null || gemConfig == null || gemItemConfig == null) {
            D.error("GemEnhanceTopAreaInfo UpdateUI error. Probably gem config error");
            return;
        }

        if (addExp == 0) {
            displayGemOriginInfo();
            return;
        }

        ConfigEquipmentGemInfo newGemConfig = null;
        long newExp = 0;
        bool hasAnyLevelUp = false;
        // The three ref values are filled by GemManager; a false return leaves the display as it
        // was.
        bool suceeded = GemManager.Instance.GetLeveledUpGemInfo(gemData, addExp, ref newGemConfig, ref newExp, ref hasAnyLevelUp);
        if (!suceeded) {
            D.error("GemEnhanceTopAreaInfo UpdateUI error. Probably gem config error");
            return;
        }
        displayGemGrowUpInfo(newGemConfig, newExp);
    }
}
