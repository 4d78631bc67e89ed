/*
 * Detail panel for one dungeon bag item. It shows the item's name, description and the total
 * weight of the stack, marks one of several arrow sprites as active, and opens the discard popup
 * for the whole stack. InitUI must run before the discard button is used, because it stores the
 * bag entry that the discard handler reads.
 */
using UnityEngine;

public class DungenItemInfo : MonoBehaviour
{
    public UISprite[] arrows;
    public UILabel itemName;
    public UILabel itemDiscription;
    public UILabel weight;

    private DB.DragonKnightDungeonData.BagInfo bagInfo;

    public int ArrowIndex
    {
        set
        {
            // Only the arrow at the given index is shown. An index outside the array leaves every
            // arrow hidden.
            for (int i = 0; i < arrows.Length; i++)
            {
                if (i == value)
                {
                    NGUITools.SetActive(arrows[i].gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(arrows[i].gameObject, false);
                }
            }
        }
    }

    public void OnDiscardBtnClick()
    {
        UI.UIManager.inst.OpenPopup("DragonKnight/DungeonInventoryDiscardPopup", new DungeonInventoryDiscardPopup.Parameter()
        {
            item_id = bagInfo.itemId,
            amount = bagInfo.count
        });
    }

    public void InitUI(DB.DragonKnightDungeonData.BagInfo bagInfo, int arrowIndex)
    {
        this.bagInfo = bagInfo;
        ArrowIndex = arrowIndex;
        ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(bagInfo.itemId);
        itemName.text = itemStaticInfo.LocName;
        itemDiscription.text = itemStaticInfo.LocDescription;
        // The weight shown is the per-item weight times the stack count. For example, 3 items of
        // weight 250 show as 750, formatted with thousands separators.
        weight.text = Utils.FormatThousands((itemStaticInfo.DungeonWeight * bagInfo.count).ToString());
    }
}
