/*
 * Shows the wishing well. OnShow hides every wish option and requests the well state from the
 * server. Each successful reply, whether from that request or from UseItemPopup, is decoded into
 * WishWellPayload and redrawn by UpdateUI. UpdateUI shows the free gem count and the add button,
 * and shows each option once the player's stronghold reaches its unlock level. OnWish plays a
 * result animation and redraws without moving the scroll view.
 */
using UnityEngine;
using I2.Loc;

/// <summary>
/// Wish well popup.
/// </summary>
public class WishWellPopup : global::UI.Popup
{
    /// <summary>
    /// Item id used both for the bag count and for the item offered in UseItemPopup.
    /// </summary>
    public const string ITEM_WISH_WELL_GEM = "item_wish_well_gem";

    public UITexture m_GemIcon;
    public UITexture m_Banner;
    public UILabel m_GemCount;
    public UIButton m_AddButton;
    public WishWellItemRenderer[] m_WishWellItems;
    public GameObject m_AnimControlPrefab;
    public GameObject m_RootNode;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    #region Override

    public override void OnOpen(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // Built here and released in OnHide.
        BuilderFactory.Instance.Build(m_Banner, "Texture/GUI_Textures/wishing_well_top_banner", null, true);
    }

    public override void OnHide(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        BuilderFactory.Instance.Release(m_Banner);
    }

    public override void OnShow(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        for (int i = 0; i < m_WishWellItems.Length; ++i)
        {
            WishWellItemRenderer renderer = m_WishWellItems[i];
            // Options stay hidden until the server reply reaches UpdateUI.
            renderer.gameObject.SetActive(false);
        }

        MessageHub.inst.GetPortByAction("Wishing:loadData").SendRequest(OnHandlePayload);
    }

    #endregion

    #region Button Event

    public void OnCloseButtonPressed()
    {
        global::UI.UIManager.inst.CloseAllPopup();
    }

    public void OnAddButtonPressed()
    {
        UseItemPopup.Parameter param = new UseItemPopup.Parameter();
        param.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(ITEM_WISH_WELL_GEM);
        // Using an item re-enters OnHandlePayload with the new state, which also resets the scroll
        // view.
        param.callback = OnHandlePayload;
        global::UI.UIManager.inst.OpenPopup("UseItemPopup", param);
    }
    #endregion

    private void OnHandlePayload(bool ret, object data)
    {
        // A failed reply leaves the payload and the UI unchanged.
        if (ret)
        {
            WishWellPayload.Instance.Decode(data);
            UpdateUI(true);
        }
    }

    private void UpdateUI(bool needResetScrollView=false)
    {
        BuilderFactory.Instance.HandyBuild(m_GemIcon, "Texture/ItemIcons/item_wishing_well_gem", null);
        int itemCount = ItemBag.Instance.GetItemCount(ITEM_WISH_WELL_GEM);
        // The label shows the free gems from the payload; the bag count only decides the add
        // button.
        m_GemCount.text = string.Format("{0} : {1}", ScriptLocalization.Get("id_uppercase_free"), Utils.FormatThousands(WishWellPayload.Instance.gems.ToString()));
        // The button appears only when no free gems remain and the bag holds at least one gem
        // item. For example, 0 free gems and 3 items shows it, while 1 free gem hides it.
        m_AddButton.gameObject.SetActive(WishWellPayload.Instance.gems == 0 && itemCount > 0);
        // Unlock levels by option index, in the order of the five config keys below; each default
        // is replaced when its key exists.
        int[] wishItemUnlockSH = new int[] { 1, 1, 10, 15, 8};
        GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
        if (config != null)
        {
            wishItemUnlockSH[0]=config.ValueInt;
        }
        config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
        if (config != null)
        {
            wishItemUnlockSH[1]=config.ValueInt;
        }
        config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
        if (config != null)
        {
            wishItemUnlockSH[2]=config.ValueInt;
        }
        config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
        if (config != null)
        {
            wishItemUnlockSH[3]=config.ValueInt;
        }
        config = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_steel");
        if (config != null)
        {
            wishItemUnlockSH[4]=config.ValueInt;
        }
        int playerSHLevel = PlayerData.inst.CityData.mStronghold.mLevel;
        for (int i = 0; i < m_WishWellItems.Length; ++i)
        {
            WishWellItemRenderer renderer = m_WishWellItems[i];
            // Each renderer gets OnWish as its callback.
            renderer.UpdateUI(OnWish);
            // Option i is shown when the stronghold level is at least entry i. For example, with
            // the defaults, level 9 shows options 0, 1 and 4.
            renderer.gameObject.SetActive((playerSHLevel >= wishItemUnlockSH[i]));
        }

        m_Grid.Reposition();
        if (needResetScrollView)
            m_ScrollView.ResetPosition();
    }

    private void OnWish()
    {
        // A new animation object is made for each wish, parented under m_RootNode with unit scale.
        GameObject go = Instantiate(m_AnimControlPrefab);
        go.transform.parent = m_RootNode.transform;
        go.transform.localScale = Vector3.one;
        int quantity = 0;
        // Category and quantity come from the payload as it stands when the wish callback runs.
        string category = WishWellPayload.Instance.GetCategoryAndQuantity(out quantity);

        WishWellAnimController animCtrl = go.GetComponent<WishWellAnimController>();
        animCtrl.SetData(category, quantity, WishWellPayload.Instance.critical);

        UpdateUI(false);
    }
}
