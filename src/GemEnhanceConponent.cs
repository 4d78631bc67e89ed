/*
 * One selectable gem cell in the enhance list: Init fills icon, rarity background, level, name and
 * the gem's total exp from GemManager, and a toggle change calls OnToggleChangedHandler with the
 * cell itself so the owner can read gemData and Select.
 */
using UnityEngine;
using System;
using I2.Loc;
using UI;

public class GemEnhanceComponent : ComponentRenderBase {
    public Action<GemEnhanceComponent> OnToggleChangedHandler;
    public UITexture texture;
    public UILabel lblGemLevel;
    public UILabel lblGemName;
    public UILabel lblExp;
    public UIToggle toggle;
    public UITexture backgroud;
    public Transform border;
    public DB.GemData gemData;

    public override void Init() {
        GemEnhanceComponentData mydata = data as GemEnhanceComponentData;
        if (mydata == null) {
            return;
        }

        // gemData is stored before the config lookups, so the owner can still identify the gem
        // even if a lookup stops Init early.
        gemData = mydata.gemData;
        if (gemData == null) {
            return;
        }

        int configId = gemData.ConfigId;
        var gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(configId);
        if (gemConfig == null) {
            return;
        }
        int itemId = gemConfig.itemID;
        var itemConfig = ConfigManager.inst.DB_Items.GetItem(itemId);
        if (itemConfig == null) {
            return;
        }
        BuilderFactory.Instance.Build(texture, itemConfig.ImagePath);
        Utils.SetItemBackground(backgroud, itemConfig.internalId);

        lblGemLevel.text = string.Format("Lv.{0}", gemConfig.level);
        lblGemName.text = itemConfig.LocName;
        Utils.SetItemName(lblGemName, itemConfig.internalId);
        lblExp.text = string.Format("{0} +{1}", ScriptLocalization.Get("forge_armory_gemstones_exp_name"), GemManager.Instance.GetGemTotalExp(gemData));
    }

    public override void Dispose() {
        // Releases the texture that Build loaded in Init.
        BuilderFactory.Instance.Release(texture);
    }

    public void OnToggleChanged() {
        if (OnToggleChangedHandler != null) {
            OnToggleChangedHandler(this);
        }
    }

    /// <summary>
    /// Reads and writes the toggle directly, so the owner uses this both to query and to reset
    /// selection.
    /// </summary>
    public bool Select {
        get { return toggle.value; }
        set { toggle.value = value; }
    }
}

public class GemEnhanceComponentData : IComponentData { 
    public DB.GemData gemData;
}
