/*
 * List cell for one dungeon bag slot, together with its data class. Init reads the
 * DungenItemRenderData set as data and shows one of three looks: locked, an empty unlocked slot,
 * or the item's icon and count. Clicking a filled slot toggles selection and reports the cell to
 * OnSelectedItemDelegate. Dispose clears that delegate.
 */
using System;
using UnityEngine;

public class DungenItemRender : ComponentRenderBase
{
    public UISprite selectedImage;
    public UITexture itemImage;
    public UILabel amountLabel;
    public GameObject lockedObj;
    public GameObject unlockedObj;
	public Action<DungenItemRender> OnSelectedItemDelegate;

    public int index;
    /// <summary>
    /// This starts as true, and the setter only acts on a change. So assigning true first does not
    /// touch the selected sprite; the first false does.
    /// </summary>
    private bool _selected = true;

    public DungenItemRenderData renderData;

    public override void Dispose()
    {
        base.Dispose();
        OnSelectedItemDelegate = null;
    }

    public override void Init()
    {
        renderData = data as DungenItemRenderData;
        if (renderData.locked)
        {
            lockedObj.SetActive(true);
            unlockedObj.SetActive(false);
        }
        else
        {
            lockedObj.SetActive(false);
            unlockedObj.SetActive(true);
            if (renderData.bagInfo != null)
            {
                ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(renderData.bagInfo.itemId);
                BuilderFactory.Instance.HandyBuild(itemImage, item.ImagePath, null, true, false, string.Empty);
                amountLabel.text = renderData.bagInfo.count.ToString();
            }
            else
            {
                // An unlocked slot with no bag entry also hides the unlocked content, which leaves
                // both roots hidden.
                unlockedObj.SetActive(false);
            }
        }
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            // The sprite is updated only when the value really changes, so setting the same value
            // again does nothing.
            if (_selected != value)
            {
                _selected = value;
                NGUITools.SetActive(selectedImage.gameObject, _selected);
            }
        }
    }

    public int ItemID
    {
        get
        {
            IconData data = this.data as IconData;
            int ret = (int)data.Data;
            return ret;
        }
    }

    public void OnItemClickHandler()
    {
        // Clicks on empty slots, or on cells with no listener, are ignored, so selection never
        // toggles on them.
        if (renderData.bagInfo != null && OnSelectedItemDelegate != null)
        {
            Selected = !Selected;
            OnSelectedItemDelegate(this);
        }
    }
}

/// <summary>
/// Plain data for one slot: the bag entry (null for an empty slot), its position, and whether the
/// slot is locked.
/// </summary>
public class DungenItemRenderData : IComponentData
{
    public DB.DragonKnightDungeonData.BagInfo bagInfo;
    public int index;
    public bool locked;

    public DungenItemRenderData(DB.DragonKnightDungeonData.BagInfo bagInfo, int index, bool locked)
    {
        this.bagInfo = bagInfo;
        this.index = index;
        this.locked = locked;
    }
}
