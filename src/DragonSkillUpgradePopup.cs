/*
 * Shows the upgrade panel for one dragon skill group. InitData reads the group's learned level
 * from the dragon controller and looks up the current and next level rows in config. It also
 * caches a met/unmet flag for each requirement, and the Draw methods and ConfigBtns render from
 * those cached fields. UpdatUI runs that whole pass again after an item is used and after a
 * successful upgrade, so the panel tracks fresh player data. OnShow must supply a Parameter with
 * the group ID; OnClose releases built textures and clears the button listeners OnShow added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using DB;

public class DragonSkillUpgradePopup : Popup
{
	/// <summary>
	/// Shop entry whose item is offered in the reset popup opened by OnResetBtnClicked.
	/// </summary>
	private const string RESET_SINGLE_SHOP_ID = "shopitem_dragon_skill_reset_single";
	/// <summary>
	/// Loaded lazily by AddScreenVfx and kept in currentScreenVfx.
	/// </summary>
	private const string RESET_VFX_PATH = "Prefab/VFX/fx_dragon_xidian_02";
    public UILabel desLabel;
    public UILabel titleLabe;
    public UITexture iconTexture;
    public UILabel levelLabel;
    /// <summary>
    /// Requirement rows that DrawRequire fills in a fixed order: dragon level, three item slots,
    /// light points, dark points. Rows past the end of this array are not drawn.
    /// </summary>
    public DragonSkillRequire[] items;
    public DragonSkillReward reward0;
    public UIButton resetSkillBtn;
    public UIButton upgradeBtn;
    public GameObject newskillUnlockGo;
    public UILabel upgradeLabel;

    public UILabel nameLabel0;
    public UILabel nameLabel1;
    public UILabel valueLable0;
    public UILabel valueLabel1;

    public GameObject bonus;
    public UILabel levelFullLabel;
    public GameObject fullGameobject;
    public GameObject contentGo;
    public UILabel extralLevel;

    public GameObject unlockGameobject;
    public UILabel unlockMessage;

    public ParticleSystem vfx;

    /// <summary>
    /// Set in OnShow; its dragonSkillGroupID drives every lookup in InitData.
    /// </summary>
    private Parameter parameter;
    private int dragonSkillGroupID;
    /// <summary>
    /// Config row for the level after the learned one. It is null once the group is maxed, and
    /// isTopLevelofGroup tests exactly that.
    /// </summary>
    private ConfigDragonSkillMainInfo nextMainInfo;
    /// <summary>
    /// Row for the learned level, or level 1 when nothing is learned yet, so there is always a row
    /// to label and to base bonuses on.
    /// </summary>
    private ConfigDragonSkillMainInfo currentMainInfo;
    private ConfigDragonSkillMainInfo disPlayingMainInfo;
    private ConfigDragonSkillGroupInfo skillGroupInfo;
    private DragonController controller;
    private DragonData myDragon;
    /// <summary>
    /// Requirement results cached by InitData and read later by DrawRequire and ConfigBtns, which
    /// do not recompute them.
    /// </summary>
    private bool levelConfirm;
    private bool darkPointConfirm;
    private bool lightPoitnConfirm;
    /// <summary>
    /// Index i matches item_id(i+1) of the next level; a slot with a zero required count counts as
    /// met.
    /// </summary>
    private bool[] itemsConfirm = new bool[3];
    private bool isTopLevelofGroup;
    private int itemsAvailable;
    /// <summary>
    /// Learned level as reported by the controller; 0 means nothing is learned yet.
    /// </summary>
    private int topLevelOfGroup;

    public IVfx currentScreenVfx;

    public UITable contentTable;

    public UnityEngine.GameObject m_rootStarLevel;

    public UILabel m_labelStarLevel;

    public void OnCloseButtonClick()
    {
        CloseSelf();
    }

    /// <summary>
    /// Opens the use-or-buy popup for the small light point item. Its callback redraws this panel,
    /// so counts update without reopening.
    /// </summary>
    public void OnGetMoreLightPointClick()
    {
        ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_light_small");
        ItemUseOrBuyPopup.Parameter param = new ItemUseOrBuyPopup.Parameter();
        param.shop_id = shopData.internalId;
        param.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
        param.onUseOrBuyCallBack = this.useItemCallBack;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", param);
    }

    /// <summary>
    /// Same flow as OnGetMoreLightPointClick, for dark points.
    /// </summary>
    public void OnGetMoreDarkPointClick()
    {
        ShopStaticInfo shopData = ConfigManager.inst.DB_Shop.GetShopData("shopitem_dragon_dark_small");
        ItemUseOrBuyPopup.Parameter param = new ItemUseOrBuyPopup.Parameter();
        param.shop_id = shopData.internalId;
        param.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
        param.onUseOrBuyCallBack = this.useItemCallBack;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", param);
    }
    
    /// <summary>
    /// Opens the IAP store and closes this popup, so OnClose and Dispose run.
    /// </summary>
    public void OnGetMoreItemsClick()
    {
        Utils.ShowIAPStore ();
        CloseSelf();
    }

    private void CloseSelf()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Ignores both arguments and always redraws; after a failed use the redraw shows the same
    /// values.
    /// </summary>
    private void useItemCallBack(bool success, object data)
    {
        UpdatUI();
    }

    /// <summary>
    /// Draws first, then attaches listeners. Dispose undoes both, so each OnShow/OnClose pair
    /// leaves no leftover delegates on the buttons.
    /// </summary>
    private void Init()
    {
        UpdatUI();
        AddEventListener();
    }

    /// <summary>
    /// Releases every texture this popup builds through HandyBuild: the main icon, each requirement
    /// row icon and the reward icon.
    /// </summary>
    private void Dispose()
    {
        RemoveEventListener();
        BuilderFactory.Instance.Release(iconTexture);
        for (int i = 0, len = items.Length; i < len; ++i)
        {
            BuilderFactory.Instance.Release(items[i].iconTexture);
        }
        BuilderFactory.Instance.Release(reward0.iconTextrue);
    }

    /// <summary>
    /// Fills every cached field the drawing methods read, so it must run before them. Example:
    /// learned level 3 in a five-level group gives current level 3, next level 4 and a label of 4.
    /// At level 5, nextMainInfo is null, current is level 5 and the label shows 5.
    /// </summary>
    private void InitData()
    {
        myDragon = PlayerData.inst.dragonData;
        controller = PlayerData.inst.dragonController;
        dragonSkillGroupID = parameter.dragonSkillGroupID;
        skillGroupInfo = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(dragonSkillGroupID);
        int topLevel = controller.GetTopLevelofGroup(dragonSkillGroupID);
        nextMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(dragonSkillGroupID, topLevel + 1);
        topLevelOfGroup = topLevel;
        isTopLevelofGroup = nextMainInfo == null;

        if (!isTopLevelofGroup)
        {
            // At level 0 there is no learned row, so level 1 is used as the current row;
            // nextMainInfo is then also level 1.
            if (topLevel == 0)
            {
                currentMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(dragonSkillGroupID, 1);
            }
            else
            {
                currentMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(dragonSkillGroupID, topLevel);
            }
            nextMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(dragonSkillGroupID, topLevel + 1);
            // Config costs pass through the benefit calculator with the named formula, so required
            // points can differ from the raw light and dark values. DrawRequire repeats the same
            // calls, so shown and checked values agree.
            int requireLightPoint = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.light, "calc_dragon_light_cost");
            int requireDarkPoint = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.dark, "calc_dragon_dark_cost");

            levelConfirm = nextMainInfo.req_dragon_level <= myDragon.Level;
            lightPoitnConfirm = requireLightPoint <= myDragon.LightPoint;
            darkPointConfirm = requireDarkPoint <= myDragon.DarkPoint;

            int[] itemIDs = new int[]   { nextMainInfo.item_id1, 
                                          nextMainInfo.item_id2, 
                                          nextMainInfo.item_id3};

            int[] itemCounts = new int[]{ nextMainInfo.item_count1, 
                                          nextMainInfo.item_count2, 
                                          nextMainInfo.item_count3};
            // A zero count marks an unused slot that counts as met. Otherwise the bag must hold at
            // least the count: needing 5 with 3 in the bag gives false.
            for (int i = 0, len = itemIDs.Length; i < len; ++i)
            {
                if (0 < itemCounts[i])
                {
                    int countInBag = ItemBag.Instance.GetItemCount(itemIDs[i]);
                    itemsConfirm[i] = (itemCounts[i] <= countInBag);
                }
                else
                {
                    itemsConfirm[i] = true;
                }
            }
            levelLabel.text = nextMainInfo.level.ToString();
        }
        else
        {
            // At max level only levelConfirm is set here. The light, dark and item flags keep
            // their earlier values, and ConfigBtns still disables upgrading through its
            // isTopLevelofGroup term.
            currentMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(dragonSkillGroupID, topLevel);
            levelLabel.text = currentMainInfo.level.ToString();
            levelConfirm = true;
        }
    }

    /// <summary>
    /// True only when the player holds no skill data for this group and the group's learn_method is
    /// positive. ConfigBtns uses it for the unlock marker and the button label.
    /// </summary>
    private bool NeedUnlockSkill
    {
        get
        {
            var skillList = DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId(dragonSkillGroupID);
            if (skillList == null || skillList.Count == 0)
            {
                if (skillGroupInfo.learn_method > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Runs InitData first, since every later step reads its fields. DrawRequire and DrawReward are
    /// skipped at max level because they read nextMainInfo, which is null there. The table is
    /// repositioned after rows may have been shown or hidden.
    /// </summary>
    private void UpdatUI()
    {
        InitData();
        DrawLabel();
        if (!isTopLevelofGroup)
        {
            DrawRequire();
            DrawReward();
        }
        ConfigBtns();
        contentTable.Reposition ();
        UpdateStarLevel();
    }

    /// <summary>
    /// Hidden on every redraw and shown only when the group's star level is above zero, so a drop
    /// to zero hides it again.
    /// </summary>
    private void UpdateStarLevel()
    {
        m_rootStarLevel.SetActive(false);
        if (null != PlayerData.inst.dragonData)
        {
            int starLevel = PlayerData.inst.dragonData.GetSkillGroupStarLevel(skillGroupInfo.internalId);
            if (starLevel > 0)
            {
                m_rootStarLevel.SetActive(true);
                m_labelStarLevel.text = starLevel.ToString();
            }
        }
    }

    private void DrawLabel()
    {
        titleLabe.text = Utils.XLAT(skillGroupInfo.localization_name);

        desLabel.text = Utils.XLAT(skillGroupInfo.localization_description);

        BuilderFactory.Instance.HandyBuild(iconTexture, skillGroupInfo.IconPath, null);

        // Any positive artifact extra level raises the displayed bonus level by exactly one,
        // whatever its size. Learned level 4 with extra 3 shows "+3" and reads bonuses from levels
        // 5 and 6.
        int pointLevel = currentMainInfo.level;
        int extralPoint = DBManager.inst.DB_Artifact.GetExtarLevel(PlayerData.inst.uid, skillGroupInfo.internalId);
        extralLevel.text = string.Empty;
        bool extral = false;
        if (extralPoint > 0)
        {
            extralLevel.text = "+" + extralPoint;
            pointLevel += 1;
            extral = true;
        }

        ConfigDragonSkillMainInfo currentLevelInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(dragonSkillGroupID, pointLevel, true);
        ConfigDragonSkillMainInfo nextLevelInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(dragonSkillGroupID, pointLevel + 1, true);

        // At max level only the current row's bonus is shown under the total-bonus name. Otherwise
        // the current and next rows' bonuses are shown side by side.
        if (isTopLevelofGroup)
        {
            bonus.SetActive(false);
            fullGameobject.SetActive(true);
            contentGo.SetActive(false);
            levelFullLabel.text = Utils.XLAT("dragon_skill_upgrade_max_level_description");

            nameLabel0.text = Utils.XLAT("dragon_skill_total_bonus_name");
            
            // Only the first benefit pair is shown; further pairs in the row are ignored.
            List<Benefits.BenefitValuePair> currentDataList = currentLevelInfo.benefit.GetBenefitsPairs();
            if (currentDataList.Count > 0)
            {
                int dataID0 = currentDataList[0].internalID;
                double value0 = currentDataList[0].value;
                PropertyDefinition prop0 = ConfigManager.inst.DB_Properties[dataID0];
                SetBonus(value0, prop0, valueLable0);
            }
            else
            {
                valueLable0.gameObject.SetActive(false);
            }

            nameLabel1.gameObject.SetActive(false);
            valueLabel1.gameObject.SetActive(false);
        }
        else
        {
            nameLabel1.gameObject.SetActive(true);
            valueLabel1.gameObject.SetActive(true);
            fullGameobject.SetActive(false);
            contentGo.SetActive(true);

            List<Benefits.BenefitValuePair> currentDataList = currentLevelInfo.benefit.GetBenefitsPairs();

            if (currentDataList.Count > 0)
            {
                int dataID0 = currentDataList[0].internalID;
                double value0 = currentDataList[0].value;
                PropertyDefinition prop0 = ConfigManager.inst.DB_Properties[dataID0];
                SetBonus(value0, prop0, valueLable0);

                // Assumes the next row has at least one benefit whenever the current row does.
                List<Benefits.BenefitValuePair> nextDataList = nextLevelInfo.benefit.GetBenefitsPairs();
                int dataID1 = nextDataList[0].internalID;
                double value1 = nextDataList[0].value;
                PropertyDefinition prop1 = ConfigManager.inst.DB_Properties[dataID1];
                SetBonus(value1, prop1, valueLabel1);
            }
            else
            {
                valueLable0.gameObject.SetActive(false);
                valueLabel1.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The property's Format decides how the value is rendered.
    /// </summary>
    private void SetBonus(double value, PropertyDefinition prop, UILabel label)
    {
        label.text = Utils.GetBenefitValueString(prop.Format, value);
    }

    /// <summary>
    /// Fills rows in order, advancing current once per row and returning as soon as items runs out.
    /// Item, light and dark rows are hidden when their requirement is zero. Costs are recomputed
    /// with InitData's formulas, while the met flags come from InitData.
    /// </summary>
    private void DrawRequire()
    {
        int requireLightPoint = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.light, "calc_dragon_light_cost");
        int requireDarkPoint = ConfigManager.inst.DB_BenefitCalc.GetFinalData(nextMainInfo.dark, "calc_dragon_dark_cost");
        int[] itemIDs = new int[] { nextMainInfo.item_id1, 
                                    nextMainInfo.item_id2, 
                                    nextMainInfo.item_id3 };
        int[] itemCounts = new int[] { nextMainInfo.item_count1, 
                                        nextMainInfo.item_count2, 
                                        nextMainInfo.item_count3 };
        int current = 0;
        DragonSkillRequire req = items[current++];
        BuilderFactory.Instance.HandyBuild(req.iconTexture, DragonUtils.GetDragonIconPath(0, nextMainInfo.req_dragon_level), null);
        req.contentLabel.text = string.Format(Utils.XLAT("dragon_dragon_lv_num"), nextMainInfo.req_dragon_level);
        NGUITools.SetActive(req.confirmGameobjcet, levelConfirm);
        NGUITools.SetActive(req.unconfirmGameobject, !levelConfirm);
        NGUITools.SetActive(req.getMoreButton.gameObject, false);
        for(int i = 0, len = itemIDs.Length; i < len; ++i)
        {
            if (current >= items.Length) return;
            req = items[current++];
            NGUITools.SetActive(req.gameObject, itemCounts[i] > 0);
            if (itemCounts[i] > 0)
            {
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemIDs[i]);
                BuilderFactory.Instance.HandyBuild(req.iconTexture, itemInfo.ImagePath, null);
                int countInBag = ItemBag.Instance.GetItemCount(itemIDs[i]);
                // An unmet count is coloured by ConfigColor: 2 in the bag against 5 required gives
                // "[FF0000FF]2[-]/5".
                req.contentLabel.text = ConfigColor(itemsConfirm[i], countInBag) + "/" + itemCounts[i];
                NGUITools.SetActive(req.confirmGameobjcet, itemsConfirm[i]);
                NGUITools.SetActive(req.unconfirmGameobject, !itemsConfirm[i]);
                NGUITools.SetActive(req.getMoreButton.gameObject, !itemsConfirm[i]);
                // UpdatUI redraws after every item use and upgrade, so the click list is cleared
                // first; otherwise each redraw would add another handler.
                req.getMoreButton.onClick.Clear();
                req.getMoreButton.onClick.Add(new EventDelegate(OnGetMoreItemsClick));
            }
        }
        if (current >= items.Length) return;
        req = items[current++];
        NGUITools.SetActive(req.gameObject, requireLightPoint > 0);
        if (requireLightPoint > 0)
        {

            BuilderFactory.Instance.HandyBuild(req.iconTexture, "Texture/Dragon/icon_dragon_power_light", null);
            req.contentLabel.text = ConfigColor(lightPoitnConfirm, myDragon.LightPoint) + "/" + requireLightPoint;
            NGUITools.SetActive(req.confirmGameobjcet, lightPoitnConfirm);
            NGUITools.SetActive(req.unconfirmGameobject, !lightPoitnConfirm);
            NGUITools.SetActive(req.getMoreButton.gameObject, !lightPoitnConfirm);
            req.getMoreButton.onClick.Clear();
            req.getMoreButton.onClick.Add(new EventDelegate(OnGetMoreLightPointClick));
        }
        if (current >= items.Length) return;
        req = items[current++];
        NGUITools.SetActive(req.gameObject, requireDarkPoint > 0);
        if (requireDarkPoint > 0)
        {
            BuilderFactory.Instance.HandyBuild(req.iconTexture, "Texture/Dragon/icon_dragon_power_dark", null);
            req.contentLabel.text = ConfigColor(darkPointConfirm, myDragon.DarkPoint) + "/" + requireDarkPoint;
            NGUITools.SetActive(req.confirmGameobjcet, darkPointConfirm);
            NGUITools.SetActive(req.unconfirmGameobject, !darkPointConfirm);
            NGUITools.SetActive(req.getMoreButton.gameObject, !darkPointConfirm);
            req.getMoreButton.onClick.Clear();
            req.getMoreButton.onClick.Add(new EventDelegate(OnGetMoreDarkPointClick));
        }
    }

    /// <summary>
    /// Wraps the number in an NGUI red color tag when the requirement is unmet; int arguments widen
    /// to long.
    /// </summary>
    private string ConfigColor(bool comfirm, long source)
    {
        if (!comfirm)
        {
            return "[FF0000FF]" + source + "[-]";
        }
        return source.ToString();
    }

    /// <summary>
    /// The reward is the next level's power value, so this is drawn only when a next level exists.
    /// </summary>
    private void DrawReward()
    {
        BuilderFactory.Instance.HandyBuild(reward0.iconTextrue, "Texture/Reward/icon_power", null);
        reward0.contentLabel.text = Utils.XLAT("id_power");
        reward0.valueLabel.text = nextMainInfo.power.ToString();
    }

    private void ConfigBtns()
    {
        upgradeBtn.gameObject.SetActive(true);
        resetSkillBtn.gameObject.SetActive(true);
        // Enabled only when the level, all three item slots, light points and dark points are met
        // and the group is not maxed.
        upgradeBtn.isEnabled = levelConfirm && itemsConfirm[0] && itemsConfirm[1] && itemsConfirm[2] && lightPoitnConfirm && darkPointConfirm && !isTopLevelofGroup;
        NGUITools.SetActive(newskillUnlockGo, NeedUnlockSkill);
        upgradeLabel.text = NeedUnlockSkill ? Utils.XLAT("id_uppercase_unlock") : Utils.XLAT("dragon_skill_upgrade_button");

        resetSkillBtn.gameObject.SetActive(true);
        // Reset needs a learned level of at least 2; at levels 0 and 1 the button stays disabled.
        resetSkillBtn.isEnabled = topLevelOfGroup > 1;
        unlockGameobject.SetActive(false);
        unlockMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes the group ID as post data to the reset popup. On success OnHandlePayload plays a
    /// sound and closes; OnGoldNotEnough also closes.
    /// </summary>
    public void OnResetBtnClicked()
    {
        var shopData = ConfigManager.inst.DB_Shop.GetShopData(RESET_SINGLE_SHOP_ID);
        Hashtable postData = Utils.Hash("group_id", dragonSkillGroupID);

        UseOrBuyAndUseItemPopup.Parameter param = new UseOrBuyAndUseItemPopup.Parameter();
        param.titleText = Utils.XLAT("dragon_skill_reset_skill_title");
        param.btnText = Utils.XLAT("dragon_skill_reset_skill_button");
        param.param = postData;
        param.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(shopData.Item_InternalId);
        param.callback = OnHandlePayload;
        param.goldNotEnoughCallback = this.OnGoldNotEnough;

        UIManager.inst.OpenPopup("UseOrBuyAndUseItemPopup", param);
    }

    private void OnGoldNotEnough()
    {
        CloseSelf();
    }

    private void OnHandlePayload(bool ret, object data)
    {
        if (ret)
        {
            AudioManager.Instance.PlaySound("sfx_city_dragon_skill_reset_all", false);
            CloseSelf();
        }
    }

    /// <summary>
    /// Creates the effect once on the first call and reuses it; each call replays it on the 2D UI
    /// camera's transform.
    /// </summary>
    public void AddScreenVfx()
    {
		if (currentScreenVfx == null) {
			currentScreenVfx = VfxManager.Instance.Create (RESET_VFX_PATH);
		}
		currentScreenVfx.Play (UIManager.inst.ui2DCamera.transform);
    }

    private void AddEventListener()
    {
        upgradeBtn.onClick.Add(new EventDelegate(OnUpgradeBtnClicked));
        resetSkillBtn.onClick.Add(new EventDelegate(OnResetBtnClicked));
    }

    private void RemoveEventListener()
    {
        // Clear drops every delegate on these buttons, not only the ones AddEventListener added.
        upgradeBtn.onClick.Clear();
        resetSkillBtn.onClick.Clear();
    }

    private void OnUpgradeBtnClicked()
    {
        // Requests the next level by its row ID. The callback plays the effect and sound, then
        // redraws, which re-reads the learned level so the panel moves up one level.
        PlayerData.inst.dragonController.UpgradeSkill(nextMainInfo.internalId,
            (obj) =>
            {
                vfx.Play();
                AudioManager.Instance.PlaySound("sfx_city_dragon_skill_upgrade", false);
                UpdatUI();
            });
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // orgParam must be a Parameter; otherwise parameter is null and InitData throws on its
        // first read.
        parameter = orgParam as Parameter;
        Init();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Clearing listeners here keeps a reopened popup from stacking handlers on the buttons.
        Dispose();
    }

    public class Parameter : Popup.PopupParameter
    {
        public int dragonSkillGroupID;
    }
}
