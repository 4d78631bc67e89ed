/*
 * Renders one equipment-scroll entry in a list. Init reads the EquipmentScrollComponetData passed
 * in as data, loads the icon and quality background textures, and fades or brightens the child
 * widgets depending on whether the player holds any of the scroll's item. The Select setter
 * repeats that alpha rule when an entry is deselected, and it clears the item's isNew flag when a
 * held scroll is selected. Clicks go to OnSelectedHandler, and press and release start and stop a
 * delayed item tip. Dispose releases the two textures that Init built.
 */
using UnityEngine;

//装备图纸
public class EquipmentScrollComponent : ComponentRenderBase
{
    /// <summary>
    /// OnClick invokes this with this component; when it is null, a click only stops the tip.
    /// </summary>
    public System.Action<EquipmentScrollComponent> OnSelectedHandler;
    public UITexture icon;
    public UILabel amount;
    public UITexture background;
    public UILabel equipmentScrollName;
    public GameObject selected;
    public GameObject newFlag;
    public ConfigEquipmentScrollInfo scrollInfo;
    private EquipmentScrollComponetData scrollComponentData;
    /// <summary>
    /// Init fills this from the UIWidgets on this object and its children, and the Select setter
    /// reuses it, so Select depends on Init having run first.
    /// </summary>
    private UIWidget[] widgets = null;
    public override void Init()
    {
        // data must be an EquipmentScrollComponetData; any other type gives null here, and the
        // next line then dereferences it.
        scrollComponentData = data as EquipmentScrollComponetData;
        scrollInfo = scrollComponentData.equipmentScrollInfo;
        BuilderFactory.Instance.Build(icon, scrollComponentData.equipmentScrollInfo.ImagePath(scrollComponentData.bagType));
        BuilderFactory.Instance.Build(background, scrollComponentData.equipmentScrollInfo.QualityImagePath);
        widgets = GetComponentsInChildren<UIWidget>();
        // This held count drives the amount label, the fading and the new marker below.
        int count = ItemBag.Instance.GetItemCount(scrollComponentData.ItemInfo.ID);
        if (amount != null)
        {
            amount.text = count.ToString();
        }
        // With an empty stack every widget fades to 0.4 alpha and the new marker is hidden
        // whatever the record says.
        if (count == 0)
        {
            for (int i = 0; i < widgets.Length; ++i)
            {
                widgets[i].alpha = 0.4f;
            }

            if (newFlag != null)
            {
                newFlag.SetActive(false);
            }
        }
        else
        {
            if (newFlag != null)
            {
                // The new marker mirrors the isNew flag stored on the player's item record for
                // this item.
                DB.ConsumableItemData consumableItemData = DB.DBManager.inst.DB_Item.Datas[scrollComponentData.ItemInfo.internalId];
                if (consumableItemData != null)
                {
                    newFlag.SetActive(consumableItemData.isNew);
                }
            }
            // Held scrolls show at full alpha, except the widget named "bg", which stays at 0.8.
            for (int i = 0; i < widgets.Length; ++i)
            {
				if(widgets[i].name == "bg")
				{
					widgets[i].alpha = 0.8f;
				}
				else
				{
					widgets[i].alpha = 1f;
				}
            }
        }
        if (equipmentScrollName != null)
        {
            equipmentScrollName.text = scrollComponentData.ItemInfo.LocName;
            // The name label is colored by the scroll's quality.
            EquipmentManager.Instance.ConfigQualityLabelWithColor(equipmentScrollName, scrollComponentData.equipmentScrollInfo.quality);
        }
        // Starting deselected hides the selected marker and, through the setter, applies the same
        // count-based alpha again.
        Select = false;
    }

    public override void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
    }
    /// <summary>
    /// This property is write-only, and it does nothing at all when selected is unassigned: no
    /// alpha change and no flag change.
    /// </summary>
    public bool Select
    {
        set
        {
            if (selected != null)
            {
                selected.SetActive(value);
				int count = ItemBag.Instance.GetItemCount(scrollComponentData.ItemInfo.ID);
                // Selecting a held scroll sets its item record's isNew to false, so later Init
                // calls also leave the marker hidden. Selecting an empty stack just hides the
                // marker.
                if (value)
                {
					if(count > 0)
					{
	                    DB.ConsumableItemData consumableItemData = DB.DBManager.inst.DB_Item.Datas[scrollComponentData.ItemInfo.internalId];
	                    if (consumableItemData != null)
	                    {
	                        consumableItemData.isNew = false;
	                        if (newFlag != null)
	                        {
	                            newFlag.SetActive(consumableItemData.isNew);
	                        }
	                    }
						
					}
                    else if(newFlag != null)
                    {
                        newFlag.SetActive(false);
                    }
					selected.GetComponent<UIWidget>().alpha = 1f;
                }
                else{
					// Deselecting reapplies Init's rule. For example, a count of 0 fades
					// everything to 0.4, while a count of 2 gives 0.8 to "bg" and 1 to every other
					// widget.
					if(count == 0)
					{
						for (int i = 0; i < widgets.Length; ++i)
			            {
			                widgets[i].alpha = 0.4f;
			            }
					}
					else
					{
						for (int i = 0; i < widgets.Length; ++i)
			            {
							if(widgets[i].name == "bg")
							{
								widgets[i].alpha = 0.8f;
							}
							else
							{
								widgets[i].alpha = 1f;
							}
			            }
					}
					
				}
            }
        }
    }

    /// <summary>
    /// Any pending tip is hidden before this component is passed to the selection handler.
    /// </summary>
    public void OnClick()
    {
        Utils.StopShowItemTip();
        if (OnSelectedHandler != null)
        {
            OnSelectedHandler(this);
        }
    }

    /// <summary>
    /// A press schedules a delayed tip for the scroll's item, anchored at this transform;
    /// OnReleaseItem or OnClick cancels it.
    /// </summary>
    public void OnPressItem()
    {
        Utils.DelayShowTip(scrollComponentData.ItemInfo.internalId, transform);
    }

    public void OnReleaseItem()
    {
        Utils.StopShowItemTip();
    }
}

/// <summary>
/// The constructor resolves the ItemStaticInfo from the scroll's itemID once, so the component
/// reads counts, names and database ids from ItemInfo.
/// </summary>
public class EquipmentScrollComponetData : IComponentData
{
    public ConfigEquipmentScrollInfo equipmentScrollInfo;
    public ItemStaticInfo ItemInfo;
    /// <summary>
    /// The bag type picks which icon path the scroll config returns in Init.
    /// </summary>
    public BagType bagType;
    public EquipmentScrollComponetData(ConfigEquipmentScrollInfo equipmentScrollInfo,BagType bagType)
    {
        this.equipmentScrollInfo = equipmentScrollInfo;
        this.ItemInfo = ConfigManager.inst.DB_Items.GetItem(equipmentScrollInfo.itemID);
        this.bagType = bagType;
    }
}
