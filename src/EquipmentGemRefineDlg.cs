/*
 * Lets the player feed other not-inlaid gems of the same slot type into one main gem to raise its
 * experience. OnOpen reads the gem id and slot type and runs Init, which subscribes to gem data
 * events; OnShow builds the list; OnClose unsubscribes, so Init must run before UpdateUI. Wrappers
 * with a count above one appear as sliders that pick how many to use, and single gems appear as
 * toggles. Both feed a running experience total shown in the top area. Gem data events set a dirty
 * flag, and the next Update rebuilds the list once.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class EquipmentGemRefineDlg : Dialog
{
    public class Parameter : DialogParameter
    {
        public long gemId = 0;
        public GemConstant.SlotType slotType;
    }

    [SerializeField]
    GemEnhanceTopAreaInfo _TopInfo;
    [SerializeField]
    GameObject _NoGemHint;
    [SerializeField]
    GemEnhanceComponent _ItemComponentTemplate;
    [SerializeField]
    GemEnhanceItemSlideComponent _ItemSlideTemplate;
    [SerializeField]
    UIScrollView _ScrollView;
    [SerializeField]
    UITable _Container;
    [SerializeField]
    UITable _Table;
    [SerializeField]
    UIGrid _Grid;
    [SerializeField]
    ParticleSystem _ParticleSystem;
    public UILabel title;
    public UILabel tip;
    long gemId;
    GemConstant.SlotType slotType;

    DB.GemData mainGemData;
    ConfigEquipmentGemInfo gemConfig;
    ItemStaticInfo gemItemConfig;

    List<DB.GemData> notInlaidGemDataList = null;
    List<DB.GemData> selectedGemList = null;
    List<GemEnhanceItemSlideComponent> gemSliderList = null;
    List<GemEnhanceComponent> gemComponentList = null;

    /// <summary>
    /// Set by gem data events and finished requests; Update consumes it, so several changes within
    /// one frame cause only one rebuild.
    /// </summary>
    bool isDirty = false;

    /// <summary>
    /// The pooled slider and toggle lists survive across openings so their objects are reused,
    /// while the selection list is recreated each time. If the main gem id is not in the gem table,
    /// the method returns before creating lists or subscribing.
    /// </summary>
    void Init()
    {
        mainGemData = DBManager.inst.DB_Gems.GetGemData(gemId);
        if (mainGemData == null) return;        

        if (gemSliderList == null)
            gemSliderList = new List<GemEnhanceItemSlideComponent>();
        if (gemComponentList == null)
            gemComponentList = new List<GemEnhanceComponent>();
        selectedGemList = new List<DB.GemData>();

        DBManager.inst.DB_Gems.onDataChanged += OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataRemoved += OnGemDataChanged;
    }

    /// <summary>
    /// Loads the main gem's equipment and item configs and then the sorted candidate list, filtered
    /// by slot type and the main gem's id; a missing config returns before candidates are fetched.
    /// </summary>
    void UpdateGemDatas()
    {
        gemConfig = ConfigManager.inst.DB_EquipmentGem.GetData(mainGemData.ConfigId);
        if (gemConfig == null) return;
        gemItemConfig = ConfigManager.inst.DB_Items.GetItem(gemConfig.itemID);
        if (gemItemConfig == null)
            return;
        notInlaidGemDataList = DBManager.inst.DB_Gems.GetNotInlaidGemList(slotType, gemId);
        notInlaidGemDataList.Sort(SortRule);
    }

    /// <summary>
    /// Puts blue gems ahead of all others, and among blue gems puts larger expContain first. Other
    /// pairs sort ascending by total experience (config expContain plus accumulated Exp), with
    /// ConfigId breaking ties. Example: totals of 100 and 250 put the 100 gem first. A missing
    /// config for either gem makes the pair compare as equal.
    /// </summary>
    int SortRule(GemData x, GemData y)
    {
        if (x.GemType == GemConstant.GemType.blue && 
            y.GemType != GemConstant.GemType.blue)
            return -1;

        if (x.GemType != GemConstant.GemType.blue &&
            y.GemType == GemConstant.GemType.blue)
            return 1;

        ConfigEquipmentGemInfo conX = ConfigManager.inst.DB_EquipmentGem.GetData(x.ConfigId);
        if (conX == null)
            return 0;

        ConfigEquipmentGemInfo conY = ConfigManager.inst.DB_EquipmentGem.GetData(y.ConfigId);
        if (conY == null)
            return 0;

        long expX = conX.expContain + x.Exp;
        long expY = conY.expContain + y.Exp;

        //Blue gems
        if (x.GemType == GemConstant.GemType.blue &&
            y.GemType == GemConstant.GemType.blue)
            return -conX.expContain.CompareTo(conY.expContain);
        
        //Same gems
        if (expX == expY)
        {
            return x.ConfigId.CompareTo(y.ConfigId);
        }

        return expX.CompareTo(expY);
    }

    /// <summary>
    /// Rebuilds the list by reusing pooled objects. Every pooled item is hidden first, then a
    /// separate counter for each pool walks through it, adding a new child only when the pool runs
    /// out. Leftover pooled items stay hidden. The toggle selection is cleared because every reused
    /// toggle is reset to unselected below.
    /// </summary>
    void UpdateUI()
    {
        UpdateGemDatas();

        _TopInfo.Init(mainGemData);

        NGUITools.SetActive(_NoGemHint, notInlaidGemDataList.Count == 0);

        List<GemDataWrapper> gemDataWrapper = GemManager.Instance.GetGemDataWrapper(notInlaidGemDataList);

        foreach(GemEnhanceItemSlideComponent slider in gemSliderList)
        {
            NGUITools.SetActive(slider.gameObject, false);
        }
        foreach(GemEnhanceComponent component in gemComponentList)
        {
            NGUITools.SetActive(component.gameObject ,false);
        }

        selectedGemList.Clear();

        int sildeCounter = 0;
        int componentCounter = 0;

        foreach (GemDataWrapper dataWrapper in gemDataWrapper)
        {
            // A wrapper holding more than one gem gets a slider that chooses how many to consume;
            // a single gem gets a toggle.
            if (dataWrapper.GemCount > 1)
            {
                GemEnhanceItemSlideComponent sliderObj = null;
                if (sildeCounter >= gemSliderList.Count)
                {
                    var newItem = NGUITools.AddChild(_Table.gameObject, _ItemSlideTemplate.gameObject);
                    sliderObj = newItem.GetComponent<GemEnhanceItemSlideComponent>();
                    gemSliderList.Add(sliderObj);
                }
                else
                {
                    sliderObj = gemSliderList[sildeCounter];
                }
                sildeCounter++;
                NGUITools.SetActive(sliderObj.gameObject, true);
                sliderObj.FeedData(new GemEnhanceItemSlideComponentData() { gemDataWrapper = dataWrapper });
                sliderObj.OnSliderValueChangedHandler = OnSliderChanged;
                // Gives the slider GetReachMaxItemCount to ask how many of its gems are needed to
                // reach max level.
                sliderObj.reachMaxCounter = GetReachMaxItemCount;
            }
            else
            {
                GemEnhanceComponent cpn = null;
                if (componentCounter >= gemComponentList.Count)
                {
                    var newItem = NGUITools.AddChild(_Grid.gameObject, _ItemComponentTemplate.gameObject);
                    cpn = newItem.GetComponent<GemEnhanceComponent>();
                    gemComponentList.Add(cpn);
                }
                else
                {
                    cpn = gemComponentList[componentCounter];
                }

                componentCounter++;

                NGUITools.SetActive(cpn.gameObject, true);
                cpn.FeedData(new GemEnhanceComponentData() { gemData = dataWrapper.GemData });
                cpn.Select = false;
                cpn.OnToggleChangedHandler = OnToggleChanged;
            }
        }

        Reposition();
    }

    /// <summary>
    /// Returns how many gems of the given config are needed to reach max level, after subtracting
    /// experience already chosen on every other active slider. Example: 1000 needed, other sliders
    /// give 400, expContain 250: (1000 - 400) / 250 = 2.4, rounded up to 3. A negative remainder
    /// clamps to 0.
    /// </summary>
    int GetReachMaxItemCount(ConfigEquipmentGemInfo gemConfig)
    {
        long expGained = 0;
        foreach (GemEnhanceItemSlideComponent cpn in gemSliderList)
        {
            if (!cpn.gameObject.activeSelf)
                continue;
            //remove the gem and add it back later,limit it to max
            if (cpn.GemConfig.internalId == gemConfig.internalId)
                continue;
            expGained += cpn.GemConfig.expContain * cpn.SelectedCount;
        }

        long expToMax = GemManager.Instance.GetExpNeedToMaxLevel(mainGemData) - expGained;
        int countNeedForMax = Mathf.CeilToInt((float)expToMax / (float)gemConfig.expContain);
        return Mathf.Max(0, countNeedForMax);
    }

    void Reposition()
    {
        _Table.Reposition();
        _Grid.Reposition();
        _Container.Reposition();
    }

    void OnSliderChanged(int count)
    {
        UpdateTopInfo();
    }

    /// <summary>
    /// Sums expContain times selected count over active sliders and skips any slider without a
    /// config; e.g. 3 selected at expContain 250 add 750.
    /// </summary>
    long SliderTotalExp
    {
        get
        {
            long expGained = 0;
            foreach (GemEnhanceItemSlideComponent cpn in gemSliderList)
            {
                if (!cpn.gameObject.activeSelf)
                    continue;
                if (cpn.GemConfig == null)
                    continue;
                expGained += cpn.GemConfig.expContain * cpn.SelectedCount;
            }
            return expGained;
        }
    }

    /// <summary>
    /// On selection, checks the experience already chosen, not yet counting this gem, with
    /// WillGemReachMaxLevel. If max is reached, a toast shows, the toggle is turned back off and
    /// the selection stays unchanged. The Contains checks keep the list free of duplicates.
    /// </summary>
    void OnToggleChanged(GemEnhanceComponent selected)
    {
        DB.GemData gemData = selected.gemData;

        if (selected.Select)
        {
            long totalExp = GemManager.Instance.GetGemListTotalExp(selectedGemList) + SliderTotalExp;
            if (GemManager.Instance.WillGemReachMaxLevel(mainGemData, totalExp))
            {
                string content = "toast_forge_gemstone_experience_max_reached";
                UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get(content, true), null, 4f, false);
                selected.Select = false;
                return;
            }
            if (!selectedGemList.Contains(gemData))
            {
                selectedGemList.Add(gemData);
            }
        }
        else
        {
            if (selectedGemList.Contains(gemData))
            {
                selectedGemList.Remove(gemData);
            }
        } 

        UpdateTopInfo();
    }

    void UpdateTopInfo()
    {
        long totalExp = GemManager.Instance.GetGemListTotalExp(selectedGemList) + SliderTotalExp;
        _TopInfo.UpdateUI(totalExp);
    }

    void OnGemDataChanged(long uid,long gemId)
    {
        isDirty = true;
    }

    /// <summary>
    /// Rebuilds and scrolls back to the top at most once per frame, then clears the flag.
    /// </summary>
    void Update()
    {
        if (isDirty)
        {
            UpdateUI();
            _ScrollView.ResetPosition();
            isDirty = false;
        }
    }
    
    /// <summary>
    /// For each active slider, asks the gem table for SelectedCount gem records of that config and
    /// takes their ids; toggled gem ids are appended after. An empty result means nothing was
    /// chosen.
    /// </summary>
    List<long> SelectedGemIds
    {
        get 
        {
            List<long> retList = new List<long>();
            foreach (GemEnhanceItemSlideComponent slider in gemSliderList)
            {
                if (!slider.gameObject.activeSelf)
                    continue;
                if (slider.GemConfig == null)
                    continue;

                List<DB.GemData> eatenGemList = DBManager.inst.DB_Gems.GetExpGemList(
                    slider.GemConfig.internalId,slider.SelectedCount);

                foreach (DB.GemData data in eatenGemList)
                {
                    retList.Add(data.ID);
                }
            }

            if (selectedGemList != null)
            {
                foreach (DB.GemData data in selectedGemList)
                {
                    retList.Add(data.ID);
                }
            }
            return retList;
        }
    }

    /// <summary>
    /// With nothing chosen, shows a toast keyed by slot type instead of opening the popup.
    /// Otherwise it hands the main id, the consumed ids and OnRequestFinished to the confirmation
    /// popup.
    /// </summary>
    public void OnEnhanceConfirmClick()
    {
        List<long> ateGemIds = SelectedGemIds;
        if (ateGemIds.Count == 0)
        {
            string content = "toast_forge_gemstone_select_gemstone";
            if (slotType == GemConstant.SlotType.dragon_knight)
            {
                content = "toast_forge_armory_dk_select_gemstone";
            }
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get(content, true), null, 4f, false);
            return;
        }

        GemEnhanceConfirmPopup.Parameter param = new GemEnhanceConfirmPopup.Parameter();
        param.mainGemId = gemId;
        param.ateGemIds = ateGemIds;
        param.onRequestFinished = OnRequestFinished;
        UIManager.inst.OpenPopup("Gem/EquipmentGemEnhanceConfirmPopup", param);
    }

    /// <summary>
    /// Marks the list for a rebuild on the next Update, drops the toggle selection and plays the
    /// particle effect.
    /// </summary>
    void OnRequestFinished()
    {
        isDirty = true;
        selectedGemList.Clear();
        PlayEatGemsEffect();
    }

    void PlayEatGemsEffect()
    {
        if (_ParticleSystem != null)
        {
            // Clearing before Play restarts the effect from empty even if an earlier burst is
            // still running.
            _ParticleSystem.Clear();
            _ParticleSystem.Play(true);
        }
    }

    /// <summary>
    /// Removes both subscriptions added in Init; OnClose calls this before the base close.
    /// </summary>
    void Dispose()
    {
        _TopInfo.Dispose();
        DBManager.inst.DB_Gems.onDataChanged -= OnGemDataChanged;
        DBManager.inst.DB_Gems.onDataRemoved -= OnGemDataChanged;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        
        gemId = (orgParam as Parameter).gemId;
        slotType = (orgParam as Parameter).slotType;

        string titleStr = "forge_armory_gemstone_refine_title";
        if (slotType == GemConstant.SlotType.dragon_knight)
        {
            titleStr = "forge_armory_dk_runestone_refine_title";
        }
        title.text = Utils.XLAT(titleStr);

        Init();     //ID may change every time,so as others
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        Dispose();

        base.OnClose(orgParam);
    }
}
