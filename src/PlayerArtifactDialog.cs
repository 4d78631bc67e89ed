/*
 * Shows one artifact slot: it lists the city's artifacts whose configured position matches the
 * slot, lets the player pick one, shows its details, and sends equip, replace or unequip requests.
 * OnOpen stores the Parameter with the slot index. OnShow selects whatever is on the slot,
 * subscribes SecondTick to the oscillator and rebuilds the view. UpdateArtifactList and
 * UpdateCurrentSelectArtifact share _currentSelect, and the detail pass also decides which action
 * button shows and whether the timers tick. List items and benefit rows are cloned from hidden
 * templates, tracked in lists and destroyed before each rebuild.
 */
using DB;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class PlayerArtifactDialog : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// Used in two ways: ArtifactOnSlot reads the equipped artifact at this index, and the list
        /// keeps only artifacts whose ArtifactInfo.position equals it.
        /// </summary>
        public int ArtifactSlotIndex;
    }

    [SerializeField]
    private ArtifactItem _artifactItemTemplate;
    /// <summary>
    /// Clones owned by the dialog; DestoryAllArtifactItem destroys and clears them before each list
    /// rebuild.
    /// </summary>
    private List<ArtifactItem> _allArtifactItem = new List<ArtifactItem>();
    [SerializeField]
    private UIGrid _artifactItemContainer;
    [SerializeField]
    private UIScrollView _allArtifactItemScrollView;
    [SerializeField]
    private UIButton _buttonUse;
    [SerializeField]
    private UIButton _buttonReplace;
    [SerializeField]
    private UIButton _buttonRemove;
    [SerializeField]
    private GameObject _rootTagNoArtifact;

    [SerializeField]
    private ArtifactItem _currentSelectArtifactItem;
    [SerializeField]
    private GameObject _rootTagNoSelectedArtifact;
    [SerializeField]
    private GameObject _rootLeftProtectedTime;
    [SerializeField]
    private UILabel _labelLeftProtectTime;
    [SerializeField]
    private GameObject _rootArtifactEffect;
    [SerializeField]
    private UILabel _labelArtifactEffect;

    [SerializeField]
    private HeroItemBenefitRenderer _benefitRendererTemplate;
    private List<HeroItemBenefitRenderer> _allBenefitRenderer = new List<HeroItemBenefitRenderer>();
    [SerializeField]
    private UITable _benefitContainer;
    [SerializeField]
    private UIScrollView _currentArtifactScrollView;

    [SerializeField]
    private GameObject _rootArtifactDetail;
    [SerializeField]
    private UILabel _labelLeftCdTime;

    /// <summary>
    /// The artifact in the detail panel, which may differ from the one on the slot; it is compared
    /// by reference with ArtifactOnSlot and with list entries.
    /// </summary>
    private DB.ArtifactData _currentSelect;
    /// <summary>
    /// Set by UpdateCurrentSelectArtifact only when the matching remaining time is zero or more;
    /// while false, SecondTick leaves that label alone.
    /// </summary>
    protected bool _needUpdateLeftProtectTime;
    protected bool _needUpdateLeftCooldownTime;
    private Parameter _parameter;

    /// <summary>
    /// Read from hero data on every access rather than cached, so it shows the slot's state after
    /// an equip or unequip response.
    /// </summary>
    protected DB.ArtifactData ArtifactOnSlot
    {
        get
        {
            return PlayerData.inst.heroData.GetArtifactBySlotIndex(_parameter.ArtifactSlotIndex);
        }
    }

    protected bool HaveArtifactOnSlot
    {
        get
        {
            return ArtifactOnSlot != null;
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // The as-cast gives null for any other parameter type, and later code reads
        // _parameter.ArtifactSlotIndex unchecked, so callers must pass a Parameter.
        _parameter = orgParam as Parameter;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Each show adds one subscription and OnHide removes it.
        Oscillator.Instance.secondEvent += SecondTick;
        // The templates stay hidden so that only their clones appear in the grid and table.
        _artifactItemTemplate.gameObject.SetActive(false);
        _benefitRendererTemplate.gameObject.SetActive(false);

        // Each show resets the selection to the equipped artifact; with an empty slot this is null
        // and the detail panel is hidden.
        _currentSelect = ArtifactOnSlot;
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Unsubscribes only while Oscillator reports itself available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= SecondTick;
        }
    }

    protected void UpdateUI()
    {
        // The list pass comes first and the detail pass second; both read _currentSelect.
        UpdateArtifactList();
        UpdateCurrentSelectArtifact();
    }

    protected void UpdateArtifactList()
    {
        // Old items are destroyed before the early return, so a missing city leaves the list
        // empty.
        DestoryAllArtifactItem();
        DB.CityData cityData = PlayerData.inst.playerCityData;
        if (cityData == null)
        {
            return;
        }

        var artifacts = cityData.Artifacts;
        foreach (var artifactId in artifacts)
        {
            // Skips ids that lack runtime data, lack config or belong to another slot. For
            // example, with slot 2 and artifacts at positions 1, 2 and 2, two items are built.
            var artifactData = DBManager.inst.DB_Artifact.Get(PlayerData.inst.userData.world_id, artifactId);
            if (artifactData == null)
            {
                continue;
            }
            ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactId);
            if (artifactInfo == null)
            {
                continue;
            }

            if (artifactInfo.position != _parameter.ArtifactSlotIndex)
            {
                continue;
            }
            var item = CreateArtifactItem();
            item.SetArtifactData(artifactData);
            // Reference comparison: an item is highlighted only if the DB returns the same
            // instance held in _currentSelect.
            item.SetHighlight(_currentSelect == artifactData);
            item.OnClicked += OnArtifactClicked;
        }
        
        // Layout waits for the coroutine so the grid repositions after this frame's new and
        // destroyed children have settled.
        StartCoroutine(RepositionArtifactItemContainerCoroutine());
        _rootTagNoArtifact.SetActive(artifacts.Count <= 0);
    }

    /// <summary>
    /// Both updates read the remaining time again from the data instead of subtracting delta.
    /// </summary>
    protected void SecondTick(int delta)
    {
        UpdateLeftProtectTime(delta);
        UpdateLeftCooldownTime(delta);
    }

    protected void UpdateLeftCooldownTime(int delta)
    {
        if (!_needUpdateLeftCooldownTime || _currentSelect == null)
        {
            return;
        }

        // At zero or below, the whole detail panel is rebuilt, and that pass decides again from
        // the current value whether the label shows and ticks.
        int cdTime = _currentSelect.CooldownLeftTime;
        if (cdTime > 0)
        {
            _labelLeftCdTime.text = Utils.XLAT("id_cooldown") + Utils.FormatTime(cdTime, false, false);
        }
        else
        {
            UpdateCurrentSelectArtifact();
        }
    }

    protected void UpdateLeftProtectTime(int delta)
    {
        if (!_needUpdateLeftProtectTime || _currentSelect == null)
        {
            return;
        }

        // Same pattern as the cooldown: a positive time only refreshes the text, otherwise the
        // detail panel is rebuilt.
        int protectTime = _currentSelect.ProtectedLeftTime;
        if (protectTime > 0)
        {
            _labelLeftProtectTime.text = Utils.FormatTime(protectTime, false, false);
        }
        else
        {
            UpdateCurrentSelectArtifact();
        }
    }

    protected void UpdateCurrentSelectArtifact()
    {
        // Both flags are cleared first, so ticking stops unless the detail pass below turns it on
        // again.
        _needUpdateLeftProtectTime = false;
        _needUpdateLeftCooldownTime = false;
        DB.ArtifactData currentArtifact = ArtifactOnSlot;
        // All three buttons are hidden, then at most one is shown because the conditions exclude
        // each other: empty slot with a selection gives Use, a different artifact on the slot
        // gives Replace, the equipped one selected gives Remove, and no selection gives none.
        _buttonUse.gameObject.SetActive(false);
        _buttonReplace.gameObject.SetActive(false);
        _buttonRemove.gameObject.SetActive(false);

        //Only slot not have Artifact and Current have Artifact select, can use it.
        if (currentArtifact == null && _currentSelect != null)
        {
            _buttonUse.gameObject.SetActive(true);
        }

        //Only slot have Artifact and Current have Artifact select, the replace button will show
        if (currentArtifact != null && _currentSelect != null && _currentSelect != currentArtifact)
        {
            _buttonReplace.gameObject.SetActive(true);
        }

        //Only slot have select Artifact, can remove it
        if (currentArtifact != null && _currentSelect == currentArtifact)
        {
            _buttonRemove.gameObject.SetActive(true);
        }

        _rootTagNoSelectedArtifact.SetActive(_currentSelect == null);
        if (_currentSelect == null)
        {
            _rootArtifactDetail.SetActive(false);
        }
        else
        {
            // If config is missing, the detail root and benefit rows keep whatever state they had
            // before.
            ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(_currentSelect.ArtifactId);
            if (artifactInfo != null)
            {
                _rootArtifactDetail.SetActive(true);
                _currentSelectArtifactItem.SetArtifactData(_currentSelect);
                _currentSelectArtifactItem.SetHighlight(true);
                // A negative time hides the protect section. Zero or more shows it and turns on
                // ticking.
                int leftTime = _currentSelect.ProtectedLeftTime;
                if (leftTime < 0)
                {
                    _rootLeftProtectedTime.SetActive(false);
                }
                else
                {
                    _needUpdateLeftProtectTime = true;
                    _rootLeftProtectedTime.SetActive(true);
                    _labelLeftProtectTime.text = Utils.FormatTime(leftTime, false, false);
                }

                // Visibility depends on the description field, while the shown text comes from the
                // Description property.
                if (string.IsNullOrEmpty(artifactInfo.description))
                {
                    _rootArtifactEffect.gameObject.SetActive(false);
                }
                else
                {
                    _rootArtifactEffect.gameObject.SetActive(true);
                    _labelArtifactEffect.text = artifactInfo.Description;
                }

                int cdTime = _currentSelect.CooldownLeftTime;
                // Follows the same rule as protect time: negative hides the label, and zero or
                // more shows it and enables ticking.
                if (cdTime < 0)
                {
                    _labelLeftCdTime.gameObject.SetActive(false);
                }
                else
                {
                    _needUpdateLeftCooldownTime = true;
                    _labelLeftCdTime.gameObject.SetActive(true);
                    _labelLeftCdTime.text = Utils.XLAT("id_cooldown") + Utils.FormatTime(cdTime, false, false);
                }

                UpdateBenefitList(artifactInfo);
            }
        }
        
        // Runs even with no selection, so the benefit table is laid out again whenever its rows
        // change.
        StartCoroutine(RepositionBenefitContainerCoroutine());
    }

    protected void UpdateBenefitList(ArtifactInfo artifactInfo)
    {
        // Old rows are destroyed first, so a null info leaves the table empty.
        DestoryAllBenefitRenderer();
        if (artifactInfo != null)
        {
            var benefits = artifactInfo.benefits;
            List<Benefits.BenefitValuePair> valuePair = benefits.GetBenefitsPairs();
            for (int i = 0; i < valuePair.Count; ++i)
            {
                Benefits.BenefitValuePair pair = valuePair[i];
                // Each pair's internalID selects a property definition that supplies the row's
                // name, icon and value formatting.
                PropertyDefinition pd = ConfigManager.inst.DB_Properties[pair.internalID];
                string strPropName = pd.Name;
                string strPropValue = pd.ConvertToDisplayString(pair.value, true, true);
                HeroItemBenefitRenderer renderer = CreateBenefitRenderer();
                renderer.SetData(strPropName, strPropValue, pd.ImagePath);
            }
        }
    }

    protected void DestoryAllArtifactItem()
    {
        foreach (ArtifactItem item in _allArtifactItem)
        {
            GameObject.Destroy(item.gameObject);
        }
        _allArtifactItem.Clear();
    }

    protected ArtifactItem CreateArtifactItem()
    {
        // The clone is activated, parented under the grid, and its scale and position reset so the
        // grid alone decides where it goes.
        GameObject go = GameObject.Instantiate(_artifactItemTemplate.gameObject);
        go.SetActive(true);
        ArtifactItem item = go.GetComponent<ArtifactItem>();
        item.transform.SetParent(_artifactItemContainer.transform);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;
        _allArtifactItem.Add(item);
        return item;
    }

    protected ArtifactItem GetArtifactItemById(int artifactId)
    {
        // Returns the first item whose artifact id matches, or null.
        return _allArtifactItem.Find(p => p.ArtifactData != null && p.ArtifactData.ArtifactId == artifactId);
    }

    protected void OnArtifactClicked(DB.ArtifactData artifactData)
    {
        // Removes the highlight from the old selection before switching.
        if (_currentSelect != null)
        {
            ArtifactItem item = GetArtifactItemById(_currentSelect.ArtifactId);
            // Unity's bool conversion is false for a null or destroyed item.
            if (item)
            {
                item.SetHighlight(false);
            }
        }

        _currentSelect = artifactData;
        if (_currentSelect != null)
        {
            ArtifactItem item = GetArtifactItemById(_currentSelect.ArtifactId);
            if (item)
            {
                item.SetHighlight(true);
            }
        }
        UpdateCurrentSelectArtifact();
    }

    /// <summary>
    /// Unlike CreateArtifactItem, it leaves position to the table and activates the object after
    /// parenting.
    /// </summary>
    protected HeroItemBenefitRenderer CreateBenefitRenderer()
    {
        GameObject go = GameObject.Instantiate(_benefitRendererTemplate.gameObject);
        HeroItemBenefitRenderer item = go.GetComponent<HeroItemBenefitRenderer>();
        item.transform.SetParent(_benefitContainer.transform);
        item.transform.localScale = Vector3.one;
        go.SetActive(true);

        _allBenefitRenderer.Add(item);
        return item;
    }

    protected void DestoryAllBenefitRenderer()
    {
        foreach (HeroItemBenefitRenderer item in _allBenefitRenderer)
        {
            GameObject.Destroy(item.gameObject);
        }
        _allBenefitRenderer.Clear();
    }

    public void OnButtonGotoArtifactRankClicked()
    {
        Hashtable postData = new Hashtable();
        postData.Add("world_id", PlayerData.inst.userData.world_id);
        // Loads artifact data from the server and, on success, opens ArtifactDlg with the returned
        // list. A failure does nothing.
        RequestManager.inst.SendRequest("Artifact:loadArtifact", postData, (bool ret, object data) =>
        {
            if (ret)
            {
                UIManager.inst.OpenDlg("Artifact/ArtifactDlg", new ArtifactDlg.Parameter() { artifactData = data as ArrayList }, true, true, true);
            }
        },true);
    }

    public void OnButtonUseClicked()
    {
        if (_currentSelect == null)
        {
            return;
        }

        Hashtable postData = new Hashtable();
        // world_id is taken from the city location's K. A success is handled by
        // OnRequestEquipArtifactCallback.
        postData.Add("world_id", PlayerData.inst.CityData.Location.K);
        postData.Add("artifact_id", _currentSelect.ArtifactId);
        postData.Add("uid", PlayerData.inst.cityId);
        RequestManager.inst.SendRequest("Artifact:equip", postData, OnRequestEquipArtifactCallback, true);
    }

    public void OnButtonReplaceClicked()
    {
        if (_currentSelect == null)
        {
            return;
        }
        // Replace needs both an equipped artifact to swap out and a selected one to swap in.
        if (ArtifactOnSlot == null)
        {
            return;
        }
        Hashtable postData = new Hashtable();
        postData.Add("world_id", PlayerData.inst.CityData.Location.K);
        postData.Add("old_artifact_id", ArtifactOnSlot.ArtifactId);
        postData.Add("new_artifact_id", _currentSelect.ArtifactId);
        postData.Add("uid", PlayerData.inst.cityId);
        RequestManager.inst.SendRequest("Artifact:replaceArtifact", postData, OnRequestEquipArtifactCallback, true);
    }

    /// <summary>
    /// Equip and replace both use this callback. On success it rebuilds the list and details from
    /// fresh slot data and shows a toast for 4 seconds. A failure leaves the view unchanged.
    /// </summary>
    public void OnRequestEquipArtifactCallback(bool result, object data)
    {
        if (result)
        {
            UpdateUI();
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_artifact_equip_success", true), null, 4f, true);
        }
    }

    /// <summary>
    /// The Remove button shows only when the selection is the equipped artifact, so this sends that
    /// artifact's id.
    /// </summary>
    public void OnButtonRemoveClicked()
    {
        Hashtable postData = new Hashtable();
        postData.Add("world_id", PlayerData.inst.CityData.Location.K);
        postData.Add("artifact_id", _currentSelect.ArtifactId);
        postData.Add("uid", PlayerData.inst.cityId);
        RequestManager.inst.SendRequest("Artifact:unequip", postData, OnRequestUnEquipArtifactCallback, true);
    }

    /// <summary>
    /// On success it rebuilds the list and detail panel from fresh slot data and shows a toast for
    /// 4 seconds.
    /// </summary>
    public void OnRequestUnEquipArtifactCallback(bool result, object data)
    {
        if (result)
        {
            UpdateUI();
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_artifact_remove_success", true), null, 4f, true);

        }
    }

    private IEnumerator RepositionBenefitContainerCoroutine()
    {
        // Waiting until the end of the frame lets destroyed children go and new rows activate
        // before the table repositions and the scroll view resets.
        yield return new WaitForEndOfFrame();
        _benefitContainer.repositionNow = true;
        _benefitContainer.Reposition();
        _currentArtifactScrollView.ResetPosition();
    }

    private IEnumerator RepositionArtifactItemContainerCoroutine()
    {
        yield return new WaitForEndOfFrame();
        _artifactItemContainer.repositionNow = true;
        _artifactItemContainer.Reposition();
        _allArtifactItemScrollView.ResetPosition();
    }
}
