/*
 * Lists the dragon skill groups of the chosen light or dark type as cloned rows, lets the player
 * select an unlocked group, shows its current and next star bonus with the item cost, and sends
 * the star upgrade request. Changes that affect the list only set _listDirty, and Update rebuilds
 * the rows later, so several changes in one frame cause a single rebuild. Rows report clicks, icon
 * taps and single resets back through delegates assigned at each rebuild. OnShow and OnHide create
 * and dispose a 3D dragon model that horizontal drags on its texture rotate, with the drag handler
 * hooked in OnOpen and unhooked in OnClose.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UI;

public class DragonSkillEnhanceDlg : Dialog
{
    /// <summary>
    /// Row template, kept inactive and cloned once per skill group by CreateSkillStarLevelUpItem.
    /// </summary>
    [SerializeField] private DragonSkillEnhanceItem _skillStarLevelUpItemTempalte;
    [SerializeField] private UITable _table;
    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private GameObject _rootCurrentSelectInfo;
    [SerializeField] private GameObject _rootCanStarLevelUp;
    [SerializeField] private GameObject _rootMaxStarLevel;
    [SerializeField] private UILabel _labelCurrentBonus;
    [SerializeField] private UILabel _labelNextBounus;
    [SerializeField] private UITexture _textureCostItemIcon;
    [SerializeField] private UILabel _labelCostItemCount;
    [SerializeField] private UIButton _buttonEnhance;
    [SerializeField] private UIButton _buttonResetAll;
    [SerializeField] private UIToggle _toggleLight;
    [SerializeField] private UIToggle _toggleDark;
    [SerializeField] private DragonSkillTipItem _tipItem;

    [SerializeField] private GameObject _dragonRoot;
    [SerializeField] private UITexture _dragonTexture;
    [SerializeField] private DragonPowerItem _dragonPowerItem;
    [SerializeField] private UILabel _dragonDesc;
    [SerializeField] private UILabel _labelCostItemName;

    private DragonView _dragonView;

    /// <summary>
    /// Chooses which group list UpdateSkillList loads; the dialog starts on the dark groups.
    /// </summary>
    private string _skillType = ConfigDragonSkillGroupInfo.DARK;

    /// <summary>
    /// Zero means nothing is selected, and the next UpdateSkillList then picks the first unlocked
    /// group it meets.
    /// </summary>
    private int _currentSelectSkillId;
    /// <summary>
    /// Set by UpdateCurrentSelectSkill from owned versus required item count, and checked again
    /// before the upgrade request is sent.
    /// </summary>
    private bool _canEnhance = false;
    /// <summary>
    /// Lets UpdateAll and the type switches defer the costly row rebuild to the next Update call.
    /// </summary>
    private bool _listDirty = false;

    /// <summary>
    /// Rows owned by this dialog; every rebuild destroys and clears them before creating new ones.
    /// </summary>
    private List<DragonSkillEnhanceItem> _allStarLevelUpItem = new List<DragonSkillEnhanceItem>();
    
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // UICamera.onDrag is a static event, so this subscription must be removed in OnClose or it
        // would keep calling into a closed dialog.
        UICamera.onDrag += OnDragEvent;

        // Clearing the selection lets the first rebuild choose the default group.
        _currentSelectSkillId = 0;
        _skillStarLevelUpItemTempalte.gameObject.SetActive(false);
        _tipItem.Hide();
        // The detail panel refreshes now, while the list itself is only rebuilt on the next
        // Update.
        UpdateAll();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The model exists only while the dialog is visible; OnHide disposes it.
        CreateDragonView();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DestoryDragonView();
    }

    protected void UpdateAll()
    {
        _listDirty = true;

        UpdateCurrentSelectSkill();
        UpdateDragonDetail();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        UICamera.onDrag -= OnDragEvent;
    }

    protected void UpdateDragonDetail()
    {
        _dragonPowerItem.Refresh();
        _dragonDesc.text = Utils.GetDragonTendencyDesc(PlayerData.inst.dragonData);
    }

    protected void CreateDragonView()
    {
        // A repeated OnShow would otherwise leave the earlier model alive next to the new one.
        if(_dragonView != null)
        {
            DestoryDragonView();
        }

        _dragonView = new DragonView();
        _dragonView.Mount(_dragonRoot.transform);
        _dragonView.SetPosition(Vector3.zero);
        _dragonView.SetRotation(Quaternion.identity);
        _dragonView.SetScale(new Vector3(400f, 400f, 400f));

        DragonViewData data = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 1);
        // Layer, visibility and the entry animation are applied only when loading succeeds; on
        // failure the view stays mounted but not shown.
        _dragonView.LoadAsync(data, true, (ret, asset) =>
        {
            if(ret)
            {
                _dragonView.SetRendererLayer("UI3D");
                _dragonView.Show();
                _dragonView.SetAnimationStateTrigger("EnterUI");
            }
        });
    }

    protected void DestoryDragonView()
    {
        if(_dragonView != null)
        {
            _dragonView.Dispose();
            _dragonView = null;
        }
    }

    public void OnToggleChanged()
    {
        // Light and dark toggles share toggle group 2, and whichever is active decides the skill
        // type.
        UIToggle toggle = UIToggle.GetActiveToggle(2);
        if(toggle == _toggleLight)
        {
            OnButtonLightClicked();
        }

        if(toggle == _toggleDark)
        {
            OnButtonDarkClicked();
        }
    }

    public void Update()
    {
        if(_listDirty)
        {
            // The flag is cleared before the rebuild, so a rebuild is requested again only by a
            // later change.
            _listDirty = false;
            UpdateSkillList();
        }
    }

    public void OnButtonLightClicked()
    {
        _skillType = ConfigDragonSkillGroupInfo.LIGHT;
        // Clearing the selection makes the rebuild select the first unlocked group of the new
        // type.
        _currentSelectSkillId = 0;
        _listDirty = true;
    }

    public void OnButtonDarkClicked()
    {
        _skillType = ConfigDragonSkillGroupInfo.DARK;
        _currentSelectSkillId = 0;
        _listDirty = true;
    }

    public void OnSkillIconClicked(DragonSkillEnhanceItem item)
    {
        _tipItem.SetSkillId(item.SkillId);
        Vector3 position = _tipItem.transform.position;
        // Only the height is taken from the tapped row, so the tip keeps its own x and z and lines
        // up beside that row.
        position.y = item.transform.position.y;
        _tipItem.transform.position = position;
        _tipItem.Show();
    }

    public void OnSkillReseted(DragonSkillEnhanceItem item)
    {
        // The row has already refreshed itself in its reset callback; here the dialog updates the
        // panel, the dragon info and the reset-all button.
        UpdateCurrentSelectSkill();
        UpdateDragonDetail();
        UpdateResetAllButtonState();
    }
    public void OnSkillLevelUpItemClicked(DragonSkillEnhanceItem item)
    {
        ConfigDragonSkillMainInfo skillInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(item.SkillId);
        bool unlocked = ConfigManager.inst.DB_ConfigDragonSkillGroup.CheckDragonSkillGroupIsUnLock(skillInfo.group_id);
        // Rows of locked groups cannot be selected, so the click is ignored and the old selection
        // stays.
        if (!unlocked)
        {
            return;
        }
        // The previous row is looked up by id and may be absent, for example when the selection is
        // zero.
        DragonSkillEnhanceItem selectedItem = GetSkillStarLevelUpItemById(_currentSelectSkillId);
        if (selectedItem != null)
        {
            selectedItem.SetSelected(false);
        }

        item.SetSelected(true);
        _currentSelectSkillId = item.SkillId;

        UpdateCurrentSelectSkill();
    }

    public void UpdateCurrentSelectSkill()
    {
        // Disabled first; only the branch with a next star level and enough items enables it
        // again.
        _buttonEnhance.isEnabled = false;
        if(_currentSelectSkillId == 0)
        {
            _rootCurrentSelectInfo.SetActive(false);
            return;
        }

        _rootCurrentSelectInfo.SetActive(true);

        //set detail display
        _rootCanStarLevelUp.SetActive(false);
        _rootMaxStarLevel.SetActive(false);

        DB.DragonData dragonData = PlayerData.inst.dragonData;
        if (dragonData != null)
        {
            int starLevel = dragonData.GetSkillGroupStarLevelBySkillId(_currentSelectSkillId);
            // The bonus table is indexed by the selected group's star level; the current and next
            // entries give the before and after values.
            DragonSkillEnhanceInfo currentEnhance = ConfigManager.inst.DB_DragonSkillEnhance.GetByStarLevel(starLevel);
            DragonSkillEnhanceInfo nextEnhance = ConfigManager.inst.DB_DragonSkillEnhance.GetByStarLevel(starLevel + 1);

            // A missing entry for the current star level, such as before any enhancement, shows as
            // 0%.
            float currentEnhanceEffect = currentEnhance != null ? currentEnhance.EnhanceEffect : 0;
            // No entry for the next star level means the group is at max stars, so only the
            // current bonus is shown.
            if (nextEnhance == null)
            {
                _rootMaxStarLevel.SetActive(true);
                // EnhanceEffect is a fraction, so 0.05 is shown as "5%".
                _labelCurrentBonus.text = string.Format("{0}%", currentEnhanceEffect * 100);
            }
            else
            {
                float nextEnhanceEffect = nextEnhance.EnhanceEffect;
                _labelCurrentBonus.text = string.Format("{0}%", currentEnhanceEffect * 100);
                _labelNextBounus.text = string.Format("{0}%", nextEnhanceEffect * 100);
                _rootCanStarLevelUp.SetActive(true);

                ItemStaticInfo costItemStaticInfo = ConfigManager.inst.DB_Items.GetItem(nextEnhance.ItemId);
                if (costItemStaticInfo != null)
                {
                    Dictionary<string, string> term = new Dictionary<string, string>()
                    {
                        {"0", costItemStaticInfo.LocName}
                    };
                    _labelCostItemName.text = I2.Loc.ScriptLocalization.GetWithPara("dragon_skill_enhance_items_needed", term);
                    BuilderFactory.Instance.HandyBuild(_textureCostItemIcon, costItemStaticInfo.ImagePath, null);
                }
                DB.ConsumableItemData costItemData = DB.DBManager.inst.DB_Item.Get(nextEnhance.ItemId);
                // An item the player does not own counts as zero.
                int curCount = costItemData != null ? costItemData.quantity : 0;

                // Owning 3 of 5 required items shows a red "3" followed by a white "/5" and leaves
                // the button disabled, while 5 or more shows all white and enables it.
                if (curCount < nextEnhance.ItemCount)
                {
                    _canEnhance = false;
                    _labelCostItemCount.text = string.Format("[ff0000ff]{0}[ffffffff]/{1}", curCount, nextEnhance.ItemCount);
                }
                else
                {
                    _canEnhance = true;
                    _labelCostItemCount.text = string.Format("[ffffffff]{0}/{1}", curCount, nextEnhance.ItemCount);
                }

                _buttonEnhance.isEnabled = _canEnhance;
            }
        }
    }

    private int CompareDragon(DragonInfo a, DragonInfo b)
    {
        return a.level.CompareTo(b.level);
    }
    protected void UpdateResetAllButtonState()
    {
        DB.DragonData dragonData = PlayerData.inst.dragonData;
        if(dragonData == null)
        {
            return;
        }

        _buttonResetAll.isEnabled = dragonData.HaveSkillGroupEnhanced();
    }

    public void UpdateSkillList()
    {
        DB.DragonData dragonData = PlayerData.inst.dragonData;
        if(dragonData == null)
        {
            return;
        }

        // The list is always rebuilt from scratch and never updated in place.
        DestoryAllSkillStarLevelUpItem();

        bool foundEnhanced = false;

        List<ConfigDragonSkillGroupInfo> list = null;
        if(_skillType == ConfigDragonSkillGroupInfo.LIGHT)
        {
            list = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetLightDragonSkillGroupInfo();
        }
        else
        {
            list = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDarkDragonSkillGroupInfo();
        }

        foreach(ConfigDragonSkillGroupInfo groupInfo in list)
        {
            DragonSkillEnhanceItem newItem = CreateSkillStarLevelUpItem();
            // Locked groups show their lowest level skill, while unlocked groups switch to their
            // highest level skill below.
            ConfigDragonSkillMainInfo skillData = ConfigManager.inst.DB_ConfigDragonSkillMain.GetCurrentMinLevSkillByGrounpId(groupInfo.internalId);

            bool unlocked = ConfigManager.inst.DB_ConfigDragonSkillGroup.CheckDragonSkillGroupIsUnLock(groupInfo.internalId);
            if (unlocked)
            {
                skillData = ConfigManager.inst.DB_ConfigDragonSkillMain.GetCurrentMaxLevSkillByGrounpId(groupInfo.internalId);
                // When nothing is selected, the first unlocked group in list order becomes the
                // selection.
                if(_currentSelectSkillId == 0)
                {
                    _currentSelectSkillId = skillData.internalId;
                }
            }

            newItem.SetSkillId(skillData.internalId);
            // Only the row whose skill id matches the selection gets the selected mark.
            newItem.SetSelected(skillData.internalId == _currentSelectSkillId);
            // Row events are routed back here so that selection, tip and reset refresh go through
            // this dialog.
            newItem.OnClicked = OnSkillLevelUpItemClicked;
            newItem.OnSkillIconClicked = OnSkillIconClicked;
            newItem.OnSkillReseted = OnSkillReseted;

            int starLevel = dragonData.GetSkillGroupStarLevel(groupInfo.internalId);
            if (starLevel > 0)
            {
                foundEnhanced = true;
            }
        }

        // The table is repositioned now so the new rows are laid out before the scroll view is
        // reset.
        _table.repositionNow = true;
        _table.Reposition();
        // Movement is unrestricted only while the position is reset and the momentum cleared, and
        // is then set back to vertical.
        _scrollView.movement = UIScrollView.Movement.Unrestricted;
        _scrollView.ResetPosition();
        _scrollView.currentMomentum = Vector3.zero;
        _scrollView.movement = UIScrollView.Movement.Vertical;

        // This runs after the loop so that a selection chosen during the rebuild is shown at once.
        UpdateCurrentSelectSkill();
        UpdateResetAllButtonState();
    }

    protected DragonSkillEnhanceItem GetSkillStarLevelUpItemById(int skillId)
    {
        return _allStarLevelUpItem.Find(p => p.SkillId == skillId);
    }

    protected void DestoryAllSkillStarLevelUpItem()
    {
        foreach(DragonSkillEnhanceItem item in _allStarLevelUpItem)
        {
            // DestroyImmediate removes the old rows from the table at once; a deferred Destroy
            // would leave them as children until the end of the frame, while the new rows are laid
            // out.
            DestroyImmediate(item.gameObject);
        }
        _allStarLevelUpItem.Clear();
    }

    protected DragonSkillEnhanceItem CreateSkillStarLevelUpItem()
    {
        GameObject newItemObj = Object.Instantiate(_skillStarLevelUpItemTempalte.gameObject) as GameObject;
        newItemObj.SetActive(true);
        // Setting the parent keeps the clone's world scale, so the local scale is reset to one
        // afterwards.
        newItemObj.transform.parent = _table.transform;
        newItemObj.transform.localScale = Vector3.one;

        DragonSkillEnhanceItem newItem = newItemObj.GetComponent<DragonSkillEnhanceItem>();
        _allStarLevelUpItem.Add(newItem);
        return newItem;
    }

    public void OnButtonEnhanceSkillClicked()
    {
        // The server request is made only with a selection and enough cost items.
        if(_currentSelectSkillId != 0 && _canEnhance)
        {
            Hashtable postData = new Hashtable();
            postData.Add("skill_id", _currentSelectSkillId);

            RequestManager.inst.SendRequest("Dragon:upgradeSkillStar", postData, OnEnhanceSkillCallback, true);
        }
    }

    protected void OnEnhanceSkillCallback(bool result, object data)
    {
        if(result)
        {
            DragonSkillEnhanceItem currentItem = GetSkillStarLevelUpItemById(_currentSelectSkillId);
            // Unity's object test is false for a null or destroyed row.
            if (currentItem)
            {
                // SetSkillId reads the star level again, so the stars and the effect position
                // follow the value it now reports.
                currentItem.SetSkillId(_currentSelectSkillId);
                currentItem.PlayEnhancedEffect();
            }
            UpdateCurrentSelectSkill();
            UpdateDragonDetail();
            UpdateResetAllButtonState();
        }
    }

    public void OnButtonResetAllSkillsClicked()
    {
        // The reset-all cost item comes from this shop entry; the popup reports back through
        // OnResetAllSkillsCallback.
        ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_skill_enhance_reset_all");
        if (shopData != null)
        {
            UseOrBuyAndUseItemPopup.Parameter useItemPopupParameter = new UseOrBuyAndUseItemPopup.Parameter();
            useItemPopupParameter.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(shopData.Item_InternalId);
            useItemPopupParameter.callback = OnResetAllSkillsCallback;
            useItemPopupParameter.titleText = Utils.XLAT("dragon_skill_enhance_reset_title");
            useItemPopupParameter.btnText = Utils.XLAT("id_uppercase_confirm");
            UIManager.inst.OpenPopup("UseOrBuyAndUseItemPopup", useItemPopupParameter);
        }
        else
        {
            D.error("can not find shop item: shopitem_dragon_skill_enhance_reset_all");
        }
    }

    protected void OnResetAllSkillsCallback(bool result, object data)
    {
        if(result)
        {
            // After a successful reset of all groups, the whole view refreshes and the list is
            // rebuilt on the next Update.
            UpdateAll();
        }
    }

    private void OnDragEvent(GameObject go, Vector2 delta)
    {
        // Only drags that land on the dragon texture turn the model.
        if (go != _dragonTexture.gameObject)
        {
            return;
        }

        float ratio = 1;
        // Dragging 10 units to the right turns the model -10 degrees about its up axis.
        _dragonRoot.transform.Rotate(Vector3.up, -delta.x / ratio);
    }
}
