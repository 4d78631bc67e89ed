/*
 * Builds a scrolling grid of the forge materials the player holds in one bag, keeps one of them
 * selected and shows that material's icon, name and description beside the grid. Init gathers the
 * held items whose quantity is above zero and sorts them. It then clones the template once per
 * material and picks the selection. It also subscribes to item data events, so any change or
 * removal rebuilds the whole list by running Init again. The selected item id survives rebuilds,
 * so the same material stays picked while it is still held, and Dispose drops the subscriptions.
 */
using System.Collections.Generic;
using DB;
using UnityEngine;

/// <summary>
/// The materials tab of the treasury: the forge materials of the bag held by the player, with the
/// picked material's name, count and description.
/// </summary>
public class MaterialContent : MonoBehaviour
{
    public GameObject empty;
    public GameObject leftInfo;
    public UIGrid grid;
    public UIScrollView scrollView;
    public EquipmentMaterialComponent template;

    public EquipmentMaterialComponent leftMaterial;
    public UILabel materialName;
    public UILabel descriptionLabel;

    private List<EquipmentMaterialComponent> contentList = new List<EquipmentMaterialComponent>();
    private EquipmentMaterialComponent current;
    /// <summary>
    /// Survives rebuilds: FeedCurrent sets it and Init looks for it to restore the selection after
    /// a data change.
    /// </summary>
    private int currentSelectItemId;
    private BagType bagType;

    public void Init(BagType bagType)
    {
        this.bagType = bagType;
        ClearGrid();
        current = null;

        List<ItemStaticInfo> materials = new List<ItemStaticInfo>();
        List<ConsumableItemData> held = ItemBag.Instance.GetConsumableEquipmentMaterialItems(bagType);
        for (int i = 0; i < held.Count; i++)
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(held[i].internalId);
            // Items without static info or with zero quantity are left out, so a used-up stack
            // disappears on the next rebuild.
            if (info != null && held[i].quantity > 0)
                materials.Add(info);
        }
        materials.Sort(Compare);

        NGUITools.SetActive(empty, materials.Count == 0);
        NGUITools.SetActive(leftInfo, materials.Count > 0);
        if (template != null)
            template.gameObject.SetActive(false);
        for (int i = 0; i < materials.Count; i++)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, template.gameObject);
            go.SetActive(true);
            EquipmentMaterialComponent component = go.GetComponent<EquipmentMaterialComponent>();
            component.OnSelectedHandler = OnSelectedHandler;
            component.FeedData(new EquipmentMaterialComponentData(materials[i]));
            contentList.Add(component);
            // The first clone whose item matches the remembered id becomes the selection; if none
            // matches, the first entry in sorted order is used below.
            if (current == null && materials[i].internalId == currentSelectItemId)
                current = component;
        }
        if (current == null && contentList.Count > 0)
            current = contentList[0];
        if (current != null)
        {
            current.Select = true;
            FeedCurrent();
        }
        // Reposition runs once all clones are added, so the grid lays them out in the sorted
        // order.
        grid.repositionNow = true;
        grid.Reposition();
        if (scrollView != null)
            scrollView.ResetPosition();

        // Removing before adding keeps exactly one subscription, since Init runs again on every
        // item change.
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved += OnItemDataChanged;
    }

    public void Dispose()
    {
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
        ClearGrid();
    }

    private void OnItemDataChanged(int itemId)
    {
        // Any change or removal of any item rebuilds the whole list, whatever the item id.
        Init(bagType);
    }

    /// <summary>
    /// Higher quality first, then by item priority.
    /// </summary>
    private static int Compare(ItemStaticInfo x, ItemStaticInfo y)
    {
        // Quality sorts descending, then priority ascending, then id ascending. The id tie-break
        // gives a fixed order, e.g. two quality 3 items of priority 1 come out by id.
        if (x.Quality != y.Quality)
            return y.Quality.CompareTo(x.Quality);
        if (x.Priority != y.Priority)
            return x.Priority.CompareTo(y.Priority);
        return x.internalId.CompareTo(y.internalId);
    }

    private void OnSelectedHandler(EquipmentMaterialComponent selected)
    {
        // Clicking the entry that is already selected does nothing.
        if (current == selected)
            return;
        if (current != null)
            current.Select = false;
        current = selected;
        current.Select = true;
        FeedCurrent();
    }

    private void FeedCurrent()
    {
        ItemStaticInfo info = current.itemInfo;
        currentSelectItemId = info.internalId;
        if (leftMaterial != null)
            leftMaterial.FeedData(new EquipmentMaterialComponentData(info));
        if (materialName != null)
            materialName.text = info.LocName;
        if (descriptionLabel != null)
            descriptionLabel.text = info.LocDescription;
    }

    private void ClearGrid()
    {
        for (int i = 0; i < contentList.Count; i++)
        {
            contentList[i].Dispose();
            // Destroy takes effect later in the frame, so detaching first keeps the dying entries
            // out of the grid's Reposition in the same Init.
            contentList[i].transform.parent = null;
            Destroy(contentList[i].gameObject);
        }
        contentList.Clear();
    }
}
