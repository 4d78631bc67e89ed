/*
 * Shows the glory upgrade screen for one city building. UpdateUI runs ShowGloryContent first,
 * which finds the glory config row for the building's type and current glory level, stores it in
 * _buildingGloryMainInfo and fills pooled benefit slots. ShowMainContent then reads that same
 * field to set the level labels, the requirement text and the item cost. Pressing upgrade sends a
 * "City:upgradeGlory" request when enough of the required item is held; on success it plays a
 * sound, opens a level-up popup and refreshes the UI. Otherwise a confirmation popup offers to
 * open the store. A per-user pref keyed by building id and level is set to 1 on show and to 0
 * after a successful upgrade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System.Linq;
using UI;

public class BuildingGloryUpgradeDlg : UI.Dialog
{
    /// <summary>
    /// Carries the building to upgrade; OnShow reads the building only when the incoming parameter
    /// is of this type.
    /// </summary>
    public class Parameter : UI.Dialog.DialogParameter
    {
        public CityManager.BuildingItem buildingItem;
    }

    [SerializeField]
    UIWidget _pivotWidget;
    [SerializeField]
    UILabel _labelPanelTitle;
    [SerializeField]
    UILabel _labelCurrentLevel;
    [SerializeField]
    UILabel _labelNextLevel;
    [SerializeField]
    UISprite _spriteArrow;
    [SerializeField]
    UILabel _labelLevelProgress;
    [SerializeField]
    UILabel _labelLevelMax;
    [SerializeField]
    UILabel _labelLevelLimit;
    [SerializeField]
    UITexture _textureButtonProps;
    [SerializeField]
    UILabel _labelButtonPropsCount;
    [SerializeField]
    UIButton _buttonUpgradeGlory;
    [SerializeField]
    UITexture _textureProps;
    [SerializeField]
    UILabel _labelPropsCount;
    [SerializeField]
    UIScrollView _scrollView;
    [SerializeField]
    UITable _table;
    [SerializeField]
    GameObject _itemPrefab;
    [SerializeField]
    GameObject _itemRoot;

    CityManager.BuildingItem _buildingItem;//需要升级的建筑
    /// <summary>
    /// Looked up again on every refresh by ShowGloryContent; it stays null when no config row
    /// matches, and ShowMainContent then skips its glory section.
    /// </summary>
    BuildingGloryMainInfo _buildingGloryMainInfo;//对应的建筑荣耀信息
    /// <summary>
    /// Slots keyed by their index in the current level's benefit list; ClearData empties the
    /// dictionary and returns the slots to the pool before each rebuild.
    /// </summary>
    Dictionary<int, BuildingGlorySlot> _itemDict = new Dictionary<int, BuildingGlorySlot>();

    GameObjectPool _itemPool = new GameObjectPool();
    /// <summary>
    /// Captured on show so ShowMainContent can restore this color after it has turned the label red
    /// for a shortage.
    /// </summary>
    Color _buttonPropsCountOriginColor;

    /// <summary>
    /// True only when a next level exists and the owned count of the next level's required item is
    /// at least its required count. For example, owning 3 when 5 are needed gives false. At max
    /// glory there is no next level, so the result is false.
    /// </summary>
    protected bool IsPropsEnough
    {
        get
        {
            if(_buildingGloryMainInfo != null && _buildingGloryMainInfo.NextBuildingGloryMainInfo != null)
            {
                if(GetPropsCount(_buildingGloryMainInfo.NextBuildingGloryMainInfo.reqItemId) >= _buildingGloryMainInfo.NextBuildingGloryMainInfo.ReqItemCount)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// True when the building or the glory info is missing, or when glory is not maxed and the
    /// building level is below the next glory level's minimum. For example, a level 14 building
    /// that needs 15 is limited. At max glory the result is false.
    /// </summary>
    protected bool IsUpgradeLimit
    {
        get
        {
            if(_buildingItem == null || _buildingGloryMainInfo == null)
            {
                return true;
            }
            if(!_buildingGloryMainInfo.IsMaxGlory && _buildingItem.mLevel < _buildingGloryMainInfo.NextBuildingGloryMainInfo.ReqBuildingMinLevel)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Name of the item the current glory row requires, not the next row's. It fills the "0"
    /// placeholder in the help and shortage texts and is empty when the info or the item is
    /// missing.
    /// </summary>
    protected string PropsName
    {
        get
        {
            if(_buildingGloryMainInfo != null)
            {
                var item = ConfigManager.inst.DB_Items.GetItem(_buildingGloryMainInfo.reqItemId);
                if(item != null)
                {
                    return item.LocName;
                }
            }
            return string.Empty;
        }
    }

    #region override
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
 
        // The cast gives null for any other parameter type, which leaves _buildingItem holding its
        // previous value.
        var parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _buildingItem = parameter.buildingItem;
        }

        // Must run before UpdateUI, because GenerateSlot draws its slots from this pool.
        _itemPool.Initialize(_itemPrefab, _itemRoot);
        // Captured before UpdateUI has any chance to recolor the label red.
        _buttonPropsCountOriginColor = _labelButtonPropsCount.color;

        // Focuses the globally selected building controller rather than the building passed in, so
        // a selection has to exist when the dialog opens.
        CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, _pivotWidget, 0);
        UpdateUI();

        if(_buildingItem != null)
        {
            // The key is "building_glory_upgrade_" + building id + "_" + building level, for
            // example "building_glory_upgrade_7_15" for id 7 at level 15.
            PlayerPrefsEx.SetIntByUid(string.Concat("building_glory_upgrade_", _buildingItem.mBuildingId, "_", _buildingItem.mLevel), 1);
        }
        
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        // Returns the benefit slots to the pool when the dialog closes.
        ClearData();
    }
    #endregion

    #region BtnHandler

    public void OnGloryHelpBtnPressed()
    {
        var descDict = new Dictionary<string, string>();
        // The help text's "0" placeholder is filled with the required item's name.
        descDict.Add("0", PropsName);
        UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter
        {
            id = "help_construction_prestige",
            descParam = descDict
        });
    }

    /// <summary>
    /// Searches the available packages for a group whose id matches the glory row's iapPackageId
    /// and opens the store on that group, or opens the store unfiltered when no group matches.
    /// Nothing opens when there are no packages or no glory info.
    /// </summary>
    public void GetMorePropsPressed()
    {
        var availablePackages = IAPStorePackagePayload.Instance.GetAvailablePackages();
        IAPPackageGroupInfo groupInfo = null;
        if(availablePackages != null && availablePackages.Count > 0 && _buildingGloryMainInfo != null)
        {
            for(int i=0; i<availablePackages.Count; i++)
            {
                if (availablePackages[i].group.internalId == _buildingGloryMainInfo.iapPackageId)
                {
                    groupInfo = availablePackages[i].group;
                    break;
                }
            }

            if (groupInfo == null)
            {
                Utils.ShowIAPStore(null);
            }
            else
            {
                Utils.ShowIAPStore(new IAPStoreDialog.Parameter
                {
                    groupId = groupInfo.internalId.ToString()
                });
            }
        }
    }

    public void UpgradeBuildingGloryPressed()
    {
        if(_buildingItem == null)
        {
            return;
        }

        if(IsPropsEnough)
        {
            var param = new Hashtable();
            param.Add("uid", PlayerData.inst.uid);
            param.Add("city_id", _buildingItem.mCityId);
            param.Add("building_id", _buildingItem.mBuildingId);

            // Captured before the request so the callback can pass the pre-upgrade level to the
            // popup as originLevel.
            var originGloryLevel = _buildingItem.mGloryLevel;
            long addedPower = 0;
            if (_buildingGloryMainInfo != null && _buildingGloryMainInfo.NextBuildingGloryMainInfo != null)
            {
                // Power granted by the next glory level; it stays 0 when no next level exists.
                addedPower = _buildingGloryMainInfo.NextBuildingGloryMainInfo.power;
            }
            // The callback closes over originGloryLevel and addedPower; when ret is false, nothing
            // happens.
            MessageHub.inst.GetPortByAction("City:upgradeGlory").SendRequest(param, (bool ret, object orgData) =>
            {
                if(ret)
                {
                    //playsfx
                    AudioManager.Instance.StopAndPlaySound("sfx_city_dragon_skill_upgrade");
                    //popup
                    UIManager.inst.OpenPopup("BuildingGlory/BuildingGloryLevelUpPopup", new BuildingGloryLevelUpPopup.Parameter
                    {
                        originLevel = originGloryLevel,
                        addedPower = addedPower
                    });

                    if (_buildingItem != null)
                    {
                        // Resets the flag that OnShow set to 1, using the building's current level
                        // in the key.
                        PlayerPrefsEx.SetIntByUid(string.Concat("building_glory_upgrade_", _buildingItem.mBuildingId, "_", _buildingItem.mLevel), 0);
                    }
                    //refresh
                    UpdateUI();
                }
            }, true);
        }
        else
        {
            // Shortage path: the texts are localized with the required item's name, and the
            // handler is wired to GetMorePropsPressed.
            var descDict = new Dictionary<string, string>();
            descDict.Add("0", PropsName);
            var title = Utils.XLAT("id_uppercase_insufficient_items");
            var content = ScriptLocalization.GetWithPara("toast_prestige_insufficient_item", descDict, true);
            var yesOrOk = Utils.XLAT("event_lucky_draw_get_more_free_button");
            var noOrCancel = Utils.XLAT("id_uppercase_okay");
            var param = new ChooseConfirmationBox.Parameter
            {
                title = title,
                message = content,
                yesOrOklabel_left = yesOrOk,
                nolabel_right = noOrCancel,
                buttonState = ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT,
                yesOrOkHandler_right = GetMorePropsPressed
            };
            // Opened through the priority popup queue with priority 100.
            UIManager.inst.priorityPopupQueue.OpenPopup("BuildingGlory/CommonChoosePopup", param, 100);
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// The order matters, because ShowGloryContent sets _buildingGloryMainInfo, which
    /// ShowMainContent then reads.
    /// </summary>
    void UpdateUI()
    {
        ShowGloryContent();
        ShowMainContent();
    }

    void ShowMainContent()
    {
        if(_buildingItem == null)
        {
            return;
        }
        //title
        var curBuildingInfo = ConfigManager.inst.DB_Building.GetData(string.Format("{0}_{1}", _buildingItem.mType, _buildingItem.mLevel));
        // The building config key is type and level joined by an underscore, in the form
        // "<type>_<level>".
        if(curBuildingInfo != null)
        {
            _labelPanelTitle.text = Utils.XLAT(curBuildingInfo.Building_LOC_ID);
        }

        if(_buildingGloryMainInfo != null)
        {
            //arrow
            NGUITools.SetActive(_spriteArrow.gameObject, !_buildingGloryMainInfo.IsMaxGlory);
            // At max glory only the max label is visible, and the arrow, current and next labels
            // and upgrade button are hidden; below max it is the reverse.
            NGUITools.SetActive(_labelCurrentLevel.gameObject, !_buildingGloryMainInfo.IsMaxGlory);
            NGUITools.SetActive(_labelNextLevel.gameObject, !_buildingGloryMainInfo.IsMaxGlory);
            NGUITools.SetActive(_labelLevelMax.gameObject, _buildingGloryMainInfo.IsMaxGlory);
            NGUITools.SetActive(_buttonUpgradeGlory.gameObject, !_buildingGloryMainInfo.IsMaxGlory);

            //level tip
            var levelVal = string.Format("{0}{1}", Utils.XLAT("id_lv"), _buildingGloryMainInfo.level.ToString());
            // Both labels get the same "Lv" plus level text; at max glory the max label also gets
            // the localized maxed suffix in parentheses.
            _labelLevelMax.text = levelVal;
            _labelCurrentLevel.text = levelVal;
            if (_buildingGloryMainInfo.IsMaxGlory)
            {
                _labelLevelMax.text = string.Format("{0}({1})", _labelLevelMax.text, Utils.XLAT("id_uppercase_maxed"));
            }

            // The next-level label and the requirement text are rewritten only when a next level
            // exists; at max glory those labels are hidden anyway.
            if(_buildingGloryMainInfo.NextBuildingGloryMainInfo != null)
            {
                _labelNextLevel.text = string.Format("{0}{1}", Utils.XLAT("id_lv"), _buildingGloryMainInfo.NextBuildingGloryMainInfo.level.ToString());
                
                //Limit
                var descDict = new Dictionary<string, string>();
                descDict.Add("0", _buildingGloryMainInfo.NextBuildingGloryMainInfo.ReqBuildingMinLevel.ToString());
                _labelLevelLimit.text = ScriptLocalization.GetWithPara("construction_prestige_upgrade_requirement", descDict, true);
            }
            // The same condition shows the limit label and disables the button.
            NGUITools.SetActive(_labelLevelLimit.gameObject, IsUpgradeLimit);
            _buttonUpgradeGlory.isEnabled = !IsUpgradeLimit;


            //count
            _labelLevelProgress.text = string.Format("{2}{0}/{1}", _buildingItem.mGloryLevel, _buildingGloryMainInfo.BuildingGloryMaxLevel, Utils.XLAT("construction_prestige_level"));


            //item
            ItemStaticInfo curItem = null;

            // At max glory the icon shows the current row's item; below max it shows the next
            // row's item, so the count shown is for what the next upgrade needs.
            if(_buildingGloryMainInfo.IsMaxGlory)
            {
                curItem = ConfigManager.inst.DB_Items.GetItem(_buildingGloryMainInfo.reqItemId);
            }
            else
            {
                curItem = ConfigManager.inst.DB_Items.GetItem(_buildingGloryMainInfo.NextBuildingGloryMainInfo.reqItemId);
            }
            if(curItem != null)
            {
                BuilderFactory.Instance.HandyBuild(_textureButtonProps, curItem.ImagePath, null, true, true, string.Empty);
                BuilderFactory.Instance.HandyBuild(_textureProps, curItem.ImagePath, null, true, true, string.Empty);

                // The owned count, formatted with thousands separators.
                _labelPropsCount.text = Utils.FormatThousands(GetPropsCount(curItem.internalId).ToString());
            }

            // Shows the next level's required count, or the localized free text when there is no
            // next level or the count is zero.
            if (_buildingGloryMainInfo.NextBuildingGloryMainInfo != null && _buildingGloryMainInfo.NextBuildingGloryMainInfo.ReqItemCount > 0)
            {
                _labelButtonPropsCount.text = _buildingGloryMainInfo.NextBuildingGloryMainInfo.ReqItemCount.ToString();
            }
            else
            {
                _labelButtonPropsCount.text = Utils.XLAT("id_uppercase_free");
            }
            // The count turns red whenever IsPropsEnough is false, which includes the max glory
            // case.
            _labelButtonPropsCount.color = IsPropsEnough ? _buttonPropsCountOriginColor : Color.red;
        }
    }

    void ShowGloryContent()
    {
        if(_buildingItem == null)
        {
            return;
        }
        // Old slots go back to the pool first, so refreshes don't stack slots and _itemDict.Add
        // doesn't meet keys that already exist.
        ClearData();

        var glories = ConfigManager.inst.DB_BuildingGloryMain.GetBuildingGloryMainInfoList();
        if (glories != null)
        {
            // Keeps only the rows for this building type, then picks the row whose level equals
            // the building's glory level.
            glories = glories.FindAll(x => x.BuildingType == _buildingItem.mType);
            if(glories != null)
            {
                _buildingGloryMainInfo = glories.Find(x => x.level == _buildingItem.mGloryLevel);
                if (_buildingGloryMainInfo != null && _buildingGloryMainInfo.benefits != null)
                {
                    // The next row's benefits are paired with the current ones by index i, so both
                    // lists must list their benefits in the same order.
                    var nextBuildingGloryInfo = ConfigManager.inst.DB_BuildingGloryMain.GetNextBuildingGloryInfo(_buildingGloryMainInfo.internalId);
                    var benefitsList = _buildingGloryMainInfo.benefits.GetBenefitsPairs();
                    List<Benefits.BenefitValuePair> nextBenefitsList = null;
                    if (nextBuildingGloryInfo != null)
                    {
                        nextBenefitsList = nextBuildingGloryInfo.benefits.GetBenefitsPairs();
                    }
                    for (int i = 0; i < benefitsList.Count; i++)
                    {
                        BuildingGlorySlot slot = null;
                        if (nextBenefitsList != null)
                        {
                            slot = GenerateSlot(benefitsList[i].internalID, benefitsList[i].value, nextBenefitsList[i].value, _buildingGloryMainInfo.IsMaxGlory);
                        }
                        else
                        {
                            // With no next row, each slot gets a next value of 0 and is marked as
                            // max.
                            slot = GenerateSlot(benefitsList[i].internalID, benefitsList[i].value, 0, true);
                        }
                        _itemDict.Add(i, slot);
                    }
                }
            }
        }
        // Runs even when no slot was added, so the table and scroll view are still reset.
        Reposition();
    }
    #endregion

    #region private

    /// <summary>
    /// Deactivates each slot and releases it to the pool, then empties both the dictionary and the
    /// pool.
    /// </summary>
    void ClearData()
    {
        foreach(var kvp in _itemDict)
        {
            var go = kvp.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }
    /// <summary>
    /// Flags the table, lays it out, then resets the scroll view to its starting position.
    /// </summary>
    void Reposition()
    {
        _table.repositionNow = true;
        _table.Reposition();
        _scrollView.ResetPosition();
    }

    /// <summary>
    /// Takes a pooled instance under _itemRoot, activates it and fills its BuildingGlorySlot, so
    /// the prefab must carry that component.
    /// </summary>
    BuildingGlorySlot GenerateSlot(int benefitId, float curBenefitValue, float nextBenefitValue, bool isMaxGlory)
    {
        var item = _itemPool.AddChild(_itemRoot);
        item.SetActive(true);
        var itemScript = item.GetComponent<BuildingGlorySlot>();
        itemScript.SetData(benefitId, curBenefitValue, nextBenefitValue, isMaxGlory);
        return itemScript;
    }
    #endregion

    /// <summary>
    /// Returns the quantity from the player's item data, or 0 when the player has no record for
    /// this id.
    /// </summary>
    public long GetPropsCount(int propsId)
    {
        var propPackageData = DB.DBManager.inst.DB_Item.Get(propsId);
        if(propPackageData != null)
        {
            return propPackageData.quantity;
        }
        return 0;
    }
}
