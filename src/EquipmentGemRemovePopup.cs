/*
 * Shows a socketed gem's details and offers to destroy it, to reclaim it, to buy the reclaim item
 * and reclaim it, or to open the refine dialog for it. UpdateUI fills in the icon, level, name,
 * one benefit row per benefit pair and the experience bar from the gem's config. The number of
 * reclaim shop items in the bag decides whether the reclaim button or the buy-and-use button
 * shows. Each action calls GemManager with the inventory item and socket index; on success it runs
 * the caller's callback, closes and plays a sound.
 */
using DB;
using UI;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class EquipmentGemRemovePopup : Popup
{
    public class Parameter : PopupParameter
    {
        public GemData gemData;
        public InventoryItemData inventoryData;
        public int slotIndex;
        public System.Action callback;
    }

    public const string SHOP_RECLAIM_GEM = "shopitem_gemstone_reclaim";

    public UITexture m_GemIcon;
    public UILabel m_GemLevel;
    public UILabel m_GemName;
    public UILabel m_GemBenefit;
    public UISlider m_ExpProgress;
    public UILabel m_ExpValue;
    public GameObject m_Reclaim;
    public GameObject m_BuyAndUse;
    public UIGrid grid;
    public UILabel m_Price;
    public UILabel m_Count;
    public UILabel title;
    public HelpBtnComponent bt;

    private Parameter m_Parameter;

    /// <summary>
    /// Clones the benefit label template under the grid and activates it; OnShow repositions the
    /// grid to lay out the rows.
    /// </summary>
    UILabel GetBenefitItem()
    {
        GameObject go = NGUITools.AddChild(grid.gameObject, m_GemBenefit.gameObject);
        UILabel lbl = go.GetComponent<UILabel>();
        go.SetActive(true);
        return lbl;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;

        // dragon_knight gems get the runestone title and help id; other gems keep the gem texts.
        string titleStr = "forge_armory_gemstone_remove_title";
        if (m_Parameter.gemData.SlotType == GemConstant.SlotType.dragon_knight)
        {
            titleStr = "forge_armory_dk_runestone_remove_title";
            bt.ID = "help_forge_dk_embed_runestone";
        }
        title.text = Utils.XLAT(titleStr);
        UpdateUI();
    }
    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        grid.Reposition();
    }
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnDestroyPressed()
    {
        GemManager.Instance.Destroy(m_Parameter.inventoryData, m_Parameter.slotIndex, (ret, data) =>
        {
            if (ret)
            {
                if (m_Parameter.callback != null)
                {
                    m_Parameter.callback();
                }
                OnClosePressed();
                AudioManager.Instance.StopAndPlaySound("sfx_city_gemstone_destroy");
            }
        });
    }

    public void OnReclaimPressed()
    {
        GemManager.Instance.Reclaim(m_Parameter.inventoryData, m_Parameter.slotIndex, (ret, data) =>
        {
            if (ret)
            {
                if (m_Parameter.callback != null)
                {
                    m_Parameter.callback();
                }
                OnClosePressed();
                AudioManager.Instance.StopAndPlaySound("sfx_city_gemstone_reclaim");
            }
        });
    }

    /// <summary>
    /// When the bag check says the reclaim item cannot be bought, opens the in-app purchase store
    /// and closes instead of sending a request.
    /// </summary>
    public void OnBuyAndUsePressed()
    {
        if (!CanBuy())
        {
            Utils.ShowIAPStore();
            OnClosePressed();
            return;
        }
        GemManager.Instance.BuyAndReclaim(m_Parameter.inventoryData, m_Parameter.slotIndex, (ret, data) =>
        {
            if (ret)
            {
                if (m_Parameter.callback != null)
                {
                    m_Parameter.callback();
                }
                OnClosePressed();
                AudioManager.Instance.StopAndPlaySound("sfx_city_gemstone_reclaim");
            }
        });
    }

    /// <summary>
    /// Closes this popup first, then opens the refine dialog for the same gem id and slot type.
    /// </summary>
    public void OnAddExpPressed()
    {
        UIManager.inst.ClosePopup(ID);
        UIManager.inst.OpenDlg("Gem/EquipmentGemRefineDlg",
                               new EquipmentGemRefineDlg.Parameter()
                               {
                                    gemId = m_Parameter.gemData.ID,
                                    slotType = m_Parameter.gemData.SlotType
                               });
    }

    void UpdateUI()
    {
        ConfigEquipmentGemInfo info = ConfigManager.inst.DB_EquipmentGem.GetData(m_Parameter.gemData.ConfigId);
        BuilderFactory.Instance.HandyBuild(m_GemIcon, info.IconPath, null);
        m_GemLevel.text = Utils.XLAT("id_lv") + " " + info.level;
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(info.itemID);
        m_GemName.text = itemInfo.LocName;
        var getBenefitsPairs = info.benefits.GetBenefitsPairs();
        for (int i = 0; i < getBenefitsPairs.Count; ++i)
        {
            Benefits.BenefitValuePair benefit = getBenefitsPairs[i];
            PropertyDefinition definition = ConfigManager.inst.DB_Properties[benefit.internalID];
            string name = definition.Name;
            string value = definition.ConvertToDisplayString(benefit.value);
            var item = GetBenefitItem();
            item.text = name + " " + value;
        }
        // Progress is Exp over the config's expReqToNext, e.g. 150 of 600 gives 0.25 and
        // "150/600". A requirement of 0 shows the maxed label instead of a fraction.
        long exp = m_Parameter.gemData.Exp;
        long expMax = info.expReqToNext;
        m_ExpProgress.value = (float)exp / expMax;
        m_ExpValue.text = expMax > 0 ? string.Format("{0}/{1}", exp, expMax) : Utils.XLAT("id_uppercase_maxed");

        // With at least one reclaim item owned, only the reclaim button shows and the count is
        // white; with none, only buy-and-use shows and the count is red.
        int count = ItemBag.Instance.GetItemCountByShopID(SHOP_RECLAIM_GEM);
        m_Reclaim.SetActive((count > 0));
        m_BuyAndUse.SetActive(count == 0);
        m_Count.color = count > 0 ? Color.white : Color.red;
        int price = ItemBag.Instance.GetShopItemPrice(SHOP_RECLAIM_GEM);
        m_Price.text = price.ToString();
        // The price turns red when CanBuy fails, the same check that sends OnBuyAndUsePressed to
        // the store.
        m_Price.color = CanBuy() ? Color.white : Color.red;
    }

    private bool CanBuy()
    {
        return ItemBag.Instance.CheckCanBuyShopItem(SHOP_RECLAIM_GEM, false);
    }
}
