/*
 * Builds the confirmation list of gems about to be consumed in an enhancement, and sends the
 * upgrade request when the player confirms. OnOpen reads the main gem id, the ids to consume and a
 * completion callback from its Parameter, then Init sorts the ids, asks GemManager to wrap them
 * into gem/count entries and fills the table with one label row per entry. A successful upgrade
 * closes the popup, then runs the callback. The same file also holds a slider row whose
 * SelectedCount can be capped by a caller-supplied counter, and that row's data holder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class GemEnhanceConfirmItem : MonoBehaviour {
    public UILabel lblGemDesc;

    public void setGemDesc(string name) {
        if (lblGemDesc != null) {
            lblGemDesc.text = name;
        }
    }
}

public class GemEnhanceConfirmPopup : Popup {

    public GemEnhanceConfirmItem template;
    public UITable table;

    public Action OnRequestFinished;

    private long mainGemId;
    private List<long> ateGemIds;

    #region build data of ui
    /// <summary>
    /// Comparison for List.Sort over gem ids: exp gems go after all other gems; within the same
    /// group, higher Level comes first and equal levels go by ascending ConfigId. For example,
    /// levels 3 and 5 give Level.CompareTo = -1, negated to 1, so the level 5 gem is listed first.
    /// If either gem's data is missing it logs and returns 0, treating the pair as equal.
    /// </summary>
    private int SortRule(long xId, long yId) {
        var xData = DBManager.inst.DB_Gems.GetGemData(xId);
        var yData = DBManager.inst.DB_Gems.GetGemData(yId);
        if (xData == null || yData == null) {
            D.error("GemEnhanceConfirmPopup Init error. gem data not found");
            return 0;
        }
        if (GemManager.Instance.IsExpGem(xData) && !GemManager.Instance.IsExpGem(yData)) {
            return 1;
        }
        if (!GemManager.Instance.IsExpGem(xData) && GemManager.Instance.IsExpGem(yData)) {
            return -1;
        }
        if (xData.Level == yData.Level) {
            return xData.ConfigId.CompareTo(yData.ConfigId);
        }
        return -(xData.Level.CompareTo(yData.Level));
    }

    /// <summary>
    /// Sorts in place, so the caller's list, which is later sent in the upgrade request, has this
    /// order too.
    /// </summary>
    private void Init() {
        if (ateGemIds != null) {
            ateGemIds.Sort(SortRule);
        }


        List<GemDataWrapper> gemDataWrappers = GemManager.Instance.GetGemDataWrapper(ateGemIds);
        foreach (GemDataWrapper wrapped in gemDataWrappers) {
            // The row is created and shown before the data checks; the checks below only skip
            // filling its label.
            GameObject item = NGUITools.AddChild(table.gameObject, template.gameObject);
            NGUITools.SetActive(item, true);
            var gemData = wrapped.GemData;
            if (gemData == null)
                continue;
            var gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemData.ConfigId);
            if (gemConfig == null)
                continue;
            var itemConfig = ConfigManager.inst.DB_Items.GetItem(gemConfig.itemID);
            if (itemConfig == null)
                continue;

            GemEnhanceConfirmItem confirmItem = item.GetComponent<GemEnhanceConfirmItem>();
            if (confirmItem != null) {
                // The label reads as the item's localized name, a multiplication sign and the
                // wrapper's GemCount, such as "name × 3".
                confirmItem.setGemDesc(string.Format("{0} × {1}", itemConfig.LocName, wrapped.GemCount));
            }
        }

        // Lays out the rows after all children are added so the table spaces them once.
        table.Reposition();
    }
    #endregion

    #region ui event handler
    public void OnConfirmBtnClick() {
        // The popup stays open when ret is false; on success it closes first, then runs the
        // caller's callback and plays the gem-eating sound.
        GemManager.Instance.Upgrade(mainGemId, ateGemIds, (ret, obj) => {
            if (ret) {
                UIManager.inst.ClosePopup(ID);
                if (OnRequestFinished != null) {
                    OnRequestFinished();
                }
                //播放吃宝石音效
                AudioManager.Instance.StopAndPlaySound("sfx_city_gemstone_refine");
            }
        });
    }

    private void Dispose() {

    }

    public void OnCloseBtnClick() {
        UIManager.inst.ClosePopup(ID);
    }
    #endregion

    #region Popup implement
    public override void OnOpen(UIControler.UIParameter orgParam) {
        base.OnOpen(orgParam);
        // Requires a GemEnhanceConfirmPopup.Parameter; any other type makes each cast null and the
        // field read throws.
        mainGemId = (orgParam as Parameter).mainGemId;
        ateGemIds = (orgParam as Parameter).ateGemIds;
        OnRequestFinished = (orgParam as Parameter).onRequestFinished;
        Init();
    }

    public override void OnClose(UIControler.UIParameter orgParam) {
        Dispose();
        base.OnClose(orgParam);
    }
    #endregion

    public class Parameter : PopupParameter {
        public long mainGemId;
        public List<long> ateGemIds;
        public Action onRequestFinished;
    }
}


/// <summary>
/// Slider row for picking how many copies of one gem to use; the bar runs from 0 to the wrapper's
/// GemCount and its changes flow into SelectedCount.
/// </summary>
public class GemEnhanceItemSlideComponent : ComponentRenderBase {

    public Action<int> OnSliderValueChangedHandler;

    #region Reachs max counter delegate
    /// <summary>
    /// Supplied by the owner to return the largest count allowed for a gem config; when unset, no
    /// cap is applied.
    /// </summary>
    public delegate int GetReachMaxItemCount(ConfigEquipmentGemInfo gemConfig);

    public GetReachMaxItemCount reachMaxCounter;
    #endregion


    private int _selectedCount;
    private ConfigEquipmentGemInfo gemConfig;
    private ItemStaticInfo gemItemConfig;

    #region UI Components
    [SerializeField]
    private UITexture _Icon;

    [SerializeField]
    private UILabel _Level;

    [SerializeField]
    private UILabel _GemName;

    [SerializeField]
    private UILabel _Exp;

    [SerializeField]
    private StandardProgressBar _ProgressBar;

    [SerializeField]
    private UILabel _MaxCount;
    #endregion

    #region Public properties
    public int SelectedCount {
        get { return _selectedCount; }
        set {
            // An unchanged value returns here without calling the handler, so any re-entry from
            // the bar after a clamp ends at this check.
            if (_selectedCount == value)
                return;
            int oldCount = _selectedCount;
            _selectedCount = value;
            // Only increases are capped; lowering the count is stored as given. Example: old count
            // 1, new value 5, counter returns 2, so 2 is stored and the bar is pushed back to 2.
            if (reachMaxCounter != null && value > oldCount) {
                var maxCounter = reachMaxCounter(gemConfig);
                if (value > maxCounter) {
                    _selectedCount = maxCounter;
                    _ProgressBar.CurrentCount = maxCounter;
                }
            }
            if (OnSliderValueChangedHandler != null) {
                // The handler receives the stored value, which is the clamped one after a clamp.
                // After the example clamp it gets 2.
                OnSliderValueChangedHandler(_selectedCount);
            }
        }
    }

    public ConfigEquipmentGemInfo GemConfig { get { return gemConfig; } }
    public ItemStaticInfo GemItemConfig { get { return gemItemConfig; } }
    #endregion

    /// <summary>
    /// Stops early, leaving the labels as they were, when data is of another type or the gem or
    /// item config is missing.
    /// </summary>
    public override void Init() {
        base.Init();

        var myData = data as GemEnhanceItemSlideComponentData;
        if (myData == null) {
            return;
        }

        var gemDataWrapper = myData.gemDataWrapper;
        gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(gemDataWrapper.GemData.ConfigId);
        if (gemConfig == null) {
            return;
        }
        var itemConfig = ConfigManager.inst.DB_Items.GetItem(gemConfig.itemID);
        if (itemConfig == null) {
            return;
        }

        BuilderFactory.Instance.HandyBuild(_Icon, gemConfig.IconPath, null);
        _GemName.text = itemConfig.LocName;
        _Level.text = string.Format("Lv.{0}", gemConfig.level);
        _Exp.text = string.Format("Exp +{0}", gemConfig.expContain);
        _MaxCount.text = string.Format("/{0}", gemDataWrapper.GemCount);

        // The bar starts at 0, so a new row begins with nothing selected and the maximum equals
        // the owned count shown in _MaxCount.
        _ProgressBar.Init(0, gemDataWrapper.GemCount);

        _ProgressBar.onValueChanged = OnValueChanged;
    }

    public override void Dispose() {
        base.Dispose();

    }

    private void OnValueChanged(int count) {
        SelectedCount = count;
    }
    #region Button event handlers

    #endregion

}

public class GemEnhanceItemSlideComponentData : IComponentData {

    public GemDataWrapper gemDataWrapper;
}
