/*
 * Shows the contents of an opened chest as a list of item icons. OnOpen stores the result from its
 * Parameter and builds the list at once. UpdateUI reads that result as a Hashtable from item id to
 * quantity, sorts the entries by each item's configured Priority, and passes icon data to the
 * IconGroup. OnClose disposes the icons and drops the stored result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class ChestItemDetailPopup : Popup
{
    public IconGroup group;
    public UILabel title;

    /// <summary>
    /// Raw chest result from the opener; UpdateUI understands it only as a Hashtable, and anything
    /// else leaves the icon list empty.
    /// </summary>
    private object result;
    public UIScrollView scroll;

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        ChestItemDetailPopup.Parameter parameter = orgParam as ChestItemDetailPopup.Parameter;
        result = parameter.result;
        UpdateUI();
    }

    private void UpdateUI()
    {
        List<DB.ConsumableItemData> list = new List<DB.ConsumableItemData>();
        title.text = ScriptLocalization.Get("id_open_chest_title", true);
        Hashtable items = this.result as Hashtable;
        if (items != null && items.Count > 0)
        {
            IEnumerator enumerator = items.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current.ToString();
                int itemInternalId = 0;
                // Keys that do not parse as integers are skipped, so a table holding 1001 to 5 and
                // gift to 2 yields one entry: id 1001 with quantity 5.
                if (int.TryParse(key, out itemInternalId))
                {
                    DB.ConsumableItemData consumableItemData = new DB.ConsumableItemData();
                    consumableItemData.internalId = itemInternalId;
                    int quantity = 0;
                    object quantityValue = items[enumerator.Current];
                    // If the quantity value does not parse, TryParse leaves quantity at 0 and the
                    // item is still listed.
                    int.TryParse(quantityValue.ToString(), out quantity);
                    consumableItemData.quantity = quantity;
                    list.Add(consumableItemData);
                }
            }
        }
        // Ascending Priority puts lower values first; List.Sort is not stable, so items with equal
        // Priority may appear in any order.
        list.Sort(CompareShopItem);
        List<IconData> costData = new List<IconData>();
        for (int i = 0; i < list.Count; i++)
        {
            int itemInternalId = list[i].internalId;
            var itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(itemInternalId);
            var icon = new IconData();
            icon.image = itemStaticInfo.ImagePath;
            // The two content strings are the localized item name first, then the quantity as
            // text.
            icon.contents = new string[2];
            icon.contents[0] = itemStaticInfo.LocName;
            icon.contents[1] = list[i].quantity.ToString();
            costData.Add(icon);
        }
        group.CreateIcon(costData);
        // The scroll position is reset after the icons are rebuilt, so the view does not keep its
        // previous offset.
        scroll.ResetPosition();
    }

    private int CompareShopItem(DB.ConsumableItemData a, DB.ConsumableItemData b)
    {
        ItemStaticInfo aInfo = ConfigManager.inst.DB_Items.GetItem(a.internalId);
        ItemStaticInfo bInfo = ConfigManager.inst.DB_Items.GetItem(b.internalId);
        return aInfo.Priority.CompareTo(bInfo.Priority);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        group.Dispose();
        result = null;
    }

    public class Parameter : Popup.PopupParameter
    {
        public object result;
    }
}
