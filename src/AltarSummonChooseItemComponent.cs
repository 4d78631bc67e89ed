/*
 * Renders one selectable reward entry for the altar summon chooser. Init resolves the reward id
 * through the altar reward config and then the item config to fill name, quality colour, count and
 * icon. Selected is the toggle state: the owning popup supplies a cap check that can block new
 * selections and a callback that runs after each real change.
 */
using System;
using UnityEngine;

public class AltarSummonChooseItemComponentData : IComponentData
{
    public int altarSummonRewardId;
}

public class AltarSummonChooseItemComponent : ComponentRenderBase
{
    [SerializeField]
    private GameObject _selectedGo;
    [SerializeField]
    private UILabel _itemName;
    [SerializeField]
    private UILabel _itemCount;
    [SerializeField]
    private UITexture _itemIcon;

    /// <summary>
    /// Runs after each change of selection. It does not run for no-op sets or for blocked sets.
    /// </summary>
    public Action OnItemCheckChanged;
    /// <summary>
    /// Returns true when no more entries may be selected. Only selecting is blocked; deselecting
    /// still goes through.
    /// </summary>
    public CheckReachedMax CheckReachedMaxFunc;

    private int rewardItemId;
    private bool selected;

    public int RewardItemId
    {
        get
        {
            return rewardItemId;
        }
    }

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            // Setting the same value returns early, so neither the UI nor the callback is touched.
            if(selected == value)
            {
                return;
            }

            // With the cap reached, a set to true is ignored. A set to false continues.
            if(CheckReachedMaxFunc != null && CheckReachedMaxFunc())
            {
                if (value == true)
                {
                    return;
                }
            }

            selected = value;
            UpdateSelectedUI();

            if (OnItemCheckChanged != null)
            {
                OnItemCheckChanged();
            }
        }
    }

    private void UpdateSelectedUI()
    {
        _selectedGo.SetActive(Selected);
    }

    /// <summary>
    /// Toggle handler for the entry: flips Selected, which applies the cap rule.
    /// </summary>
    public void OnItemChecked()
    {
        Selected = !Selected;
    }

    public override void Init()
    {
        base.Init();

        // Each lookup below returns early on a missing config. The later fields then keep whatever
        // they showed before.
        var customData = data as AltarSummonChooseItemComponentData;
        if(customData == null)
        {
            return;
        }

        rewardItemId = customData.altarSummonRewardId;

        var itemInfo = ConfigManager.inst.DB_ConfigAltarSummonRewardMain.GetData(rewardItemId);
        if (itemInfo == null)
        {
            return;
        }

        var itemStaticId = itemInfo.itemId;
        var itemCount = itemInfo.itemCount;

        var itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(itemStaticId);
        if(itemStaticInfo == null)
        {
            return;
        }

        _itemName.text = itemStaticInfo.LocName;
        EquipmentManager.Instance.ConfigQualityLabelWithColor(_itemName, itemStaticInfo.Quality);
        _itemCount.text = itemCount.ToString();
        BuilderFactory.Instance.HandyBuild(_itemIcon, itemStaticInfo.ImagePath, null, true, false, string.Empty);

        var itemRenderer = this.gameObject.GetComponentInChildren<ItemIconRenderer>();
        itemRenderer.SetData(itemStaticInfo.internalId, string.Empty, true);

        //hero cards and card chips get a smaller icon
        if(itemStaticInfo.Type == ItemBag.ItemType.parliament_hero_card 
                || itemStaticInfo.Type == ItemBag.ItemType.parliament_hero_card_chip)
        {
            _itemIcon.gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
        }

        // Refreshes the check mark, because Selected may have been set before this data arrived.
        UpdateSelectedUI();
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public delegate bool CheckReachedMax();
}
