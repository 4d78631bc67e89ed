/*
 * Enhances one gem by letting the player pick other gems to feed it. OnOpen reads the gem id and
 * slot type, Init loads the gem and builds a sorted list of candidate cells, then the popup
 * subscribes to gem DB changes. Toggling a cell adds or removes it from selectedGemList and
 * refreshes the top area's exp preview; confirming opens the confirm popup with the selected ids.
 * Database events and a finished upgrade only set isDirty, and Update rebuilds the list on the
 * next frame.
 */
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using DBItem = DB.Item;
using I2.Loc;
using System;
using DB;

public class GemEnhancePopup : Popup {
    public GameObject noGemHint;

    public GemEnhanceComponent template;
    public GemEnhanceTopAreaInfo topInfo;
    public UIGrid grid;
    public UIScrollView scrollView;
    public UILabel lblGemName;
    public ParticleSystem particleSystem;

    private List<GemEnhanceComponent> gemWidgetList;
    private List<DB.GemData> notInlaidGemDataList;
    private List<DB.GemData> selectedGemList;
    private int gemId;
    private GemConstant.SlotType slotType;
    private DB.GemData gemData;
    private ConfigEquipmentGemInfo gemConfig;
    private ItemStaticInfo gemItemConfig;

    /// <summary>
    /// Set by data events and a finished upgrade; Update consumes it so several events in one frame
    /// cause one rebuild.
    /// </summary>
    private bool isDirty = false;

    #region data initialize

    private void Init() {
        gemData = DBManager.inst.DB_Gems.GetGemData(gemId);
        if (gemData == null) {
            return;
        }
        UpdateUI();
    }

    private void UpdateGemDatas() {
        gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemData.ConfigId);
        if (gemConfig == null) {
            return;
        }
        gemItemConfig = ConfigManager.inst.DB_Items.GetItem(gemConfig.itemID);
        if (gemItemConfig == null) {
            return;
        }

        notInlaidGemDataList = DBManager.inst.DB_Gems.GetNotInlaidGemList(slotType, gemId);
        // Exp gems come first; between exp gems the larger expContain wins; other gems go by
        // ascending expContain + Exp, ties by ConfigId. Example: 100 + 20 = 120 sorts before 80 +
        // 50 = 130. A missing config returns 0.
        notInlaidGemDataList.Sort(delegate (GemData x, GemData y) {
            //如果x为经验宝石
            if (x.GemType == GemConstant.GemType.EXP && y.GemType != GemConstant.GemType.EXP) {
                return -1;
            }

            if (x.GemType != GemConstant.GemType.EXP && y.GemType == GemConstant.GemType.EXP) {
                return 1;
            }

            ConfigEquipmentGemInfo xConfModel = ConfigManager.inst.DB_EquipmentGem.GetData(x.ConfigId);
            if (xConfModel == null) {
                return 0;
            }


            ConfigEquipmentGemInfo yConfModel = ConfigManager.inst.DB_EquipmentGem.GetData(y.ConfigId);
            if (yConfModel == null) {
                return 0;
            }

            var xExp = xConfModel.expContain + x.Exp;
            var yExp = yConfModel.expContain + y.Exp;

            if (x.GemType == GemConstant.GemType.EXP && y.GemType == GemConstant.GemType.EXP) {
                return -xConfModel.expContain.CompareTo(yConfModel.expContain); //越大越好，所以是-xConfModel.expContain 而不是xConfModel.expContain
            }

            if (xExp == yExp) {
                return x.ConfigId.CompareTo(y.ConfigId);
            }
            return xExp.CompareTo(yExp);
        });
    }

    /// <summary>
    /// Reuses cells by index: all are hidden, then the first N are refilled and shown, and new ones
    /// are added only when the list outgrows the pool; extra cells stay hidden.
    /// </summary>
    private void UpdateUI() {
        UpdateGemDatas();

        if (lblGemName != null) {
            lblGemName.text = gemItemConfig.LocName;
        }

        NGUITools.SetActive(noGemHint.gameObject, notInlaidGemDataList.Count == 0);
        if (topInfo != null) {
            topInfo.Init(gemData);
        }

        if (gemWidgetList == null) {
            gemWidgetList = new List<GemEnhanceComponent>();
        }

        if (selectedGemList != null) {
            // Selection is dropped because every reused cell gets its toggle reset below.
            selectedGemList.Clear();
        }

        foreach (var sampleWidget in gemWidgetList) {
            NGUITools.SetActive(sampleWidget.gameObject, false);
        }

        for (int i = 0, imax = notInlaidGemDataList.Count; i < imax; ++i) {
            GemEnhanceComponent sampleWidget = null;
            if (i >= gemWidgetList.Count) {
                GameObject item = NGUITools.AddChild(grid.gameObject, template.gameObject);
                sampleWidget = item.GetComponent<GemEnhanceComponent>();
                gemWidgetList.Add(sampleWidget);
            } else {
                sampleWidget = gemWidgetList[i];
            }

            NGUITools.SetActive(sampleWidget.gameObject, true);

            sampleWidget.FeedData(new GemEnhanceComponentData {
                gemData = notInlaidGemDataList[i],
            });
            // A refresh clears every toggle, matching the selectedGemList cleared above.
            sampleWidget.Select = false;
            // Plain assignment, so repeated refreshes never stack handlers on a reused cell.
            sampleWidget.OnToggleChangedHandler = OnToggleChanged;
        }
    }
    #endregion

    #region event handlers
    /// <summary>
    /// The ids are ignored; any change or removal in the gem DB triggers a full refresh.
    /// </summary>
    private void OnGemDataChanged(long uid, long gemId) {
        isDirty = true;
    }

    private void OnRequestFinished() {
        isDirty = true;
        // Confirm only opens with a non-empty selection, so selectedGemList exists by the time
        // this callback runs.
        selectedGemList.Clear();

        PlayEatGemsEffect();
    }

    private void PlayEatGemsEffect() {
        if (particleSystem != null) {
            particleSystem.Clear();
            particleSystem.Play(true);
        }
    }

    /// <summary>
    /// Rebuilds the list, then resets the scroll view so it starts at the top of the new contents.
    /// </summary>
    private void Update() {
        if (isDirty) {
            UpdateUI();
            scrollView.ResetPosition();
            isDirty = false;
        }
    }
    #endregion

    private void OnToggleChanged(GemEnhanceComponent selected) {
        if (selected == null) {
            return;
        }
        DB.GemData gemData = selected.gemData;
        if (gemData == null) {
            return;
        }

        if (selectedGemList == null) {
            selectedGemList = new List<DB.GemData>();
        }

        // The cap check uses the exp of gems already selected, without the new one, so the gem
        // that first reaches max level is accepted and only later picks are refused with a toast.
        if (selected.Select) {
            long tempGemListTotalExp = GemManager.Instance.GetGemListTotalExp(selectedGemList);
            if (GemManager.Instance.WillGemReachMaxLevel(this.gemData, tempGemListTotalExp)) {
                UIManager.inst.toast.Show(ScriptLocalization.Get("toast_forge_gemstone_experience_max_reached"), null);
                // If resetting the toggle calls this handler again, the deselect branch finds
                // nothing to remove.
                selected.Select = false;
                return;
            }


            // The Contains checks keep the list free of duplicates however often a toggle fires.
            if (!selectedGemList.Contains(gemData)) {
                selectedGemList.Add(gemData);
            }
        } else {
            if (selectedGemList.Contains(gemData)) {
                selectedGemList.Remove(gemData);
            }
        }

        long totalExp = GemManager.Instance.GetGemListTotalExp(selectedGemList);
        // A total of 0, after the last gem is deselected, makes the top area show the unchanged
        // gem.
        topInfo.UpdateUI(totalExp);
    }

    private void Dispose() {
        topInfo.Dispose();
    }

    #region event handlers
    public void OnEnhanceConfirmClick() {
        if (selectedGemList == null || selectedGemList.Count == 0) {
            string hintText = "toast_forge_gemstone_select_gemstone";
            // Dragon knight slots use their own hint text key; every other slot type uses the
            // gemstone one.
            if (slotType == GemConstant.SlotType.dragon_knight) {
                hintText = "toast_forge_armory_dk_select_gemstone";
            }
            UIManager.inst.toast.Show(ScriptLocalization.Get(hintText), null);
            return;
        }
        List<long> gemIdList = new List<long>();
        // Ids are sent in selection order; the confirm popup re-sorts the list it receives.
        foreach (var gem in selectedGemList) {
            gemIdList.Add(gem.ID);
        }

        GemEnhanceConfirmPopup.Parameter confirmPopupParameter = new GemEnhanceConfirmPopup.Parameter();
        confirmPopupParameter.mainGemId = gemId;
        confirmPopupParameter.ateGemIds = gemIdList;
        confirmPopupParameter.onRequestFinished = OnRequestFinished;
        UIManager.inst.OpenPopup("Gem/EquipmentGemEnhanceConfirmPopup", confirmPopupParameter);
    }

    public void OnCloseBtnClick() {
        UIManager.inst.ClosePopup(ID);
    }
    #endregion

    #region Popup implement
    public override void OnOpen(UIControler.UIParameter orgParam) {
        base.OnOpen(orgParam);

        gemId = (orgParam as Parameter).gemId;
        slotType = (orgParam as Parameter).slotType;

        // Init runs before the DB handlers are added, so its own load cannot mark the popup dirty.
        Init();

        DBManager.inst.DB_Gems.onDataChanged += OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataRemoved += OnGemDataChanged;
    }

    public override void OnClose(UIControler.UIParameter orgParam) {
        // Unsubscribes first so no change event can set isDirty while the popup is being closed.
        DBManager.inst.DB_Gems.onDataChanged -= OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataRemoved -= OnGemDataChanged;

        Dispose();

        base.OnClose(orgParam);
    }
    #endregion

    public class Parameter : PopupParameter {
        public int gemId;
        public GemConstant.SlotType slotType;
    }
}
