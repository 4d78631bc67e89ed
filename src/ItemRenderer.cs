/*
 * Icon for one item in an item row. After the base icon is set up, it shows a level-requirement
 * label, the item background, a new-item marker and a cooldown overlay. A click toggles its
 * selection and reports the item id through OnSelectedItemDelegate, and UpdateLeftCdTime is polled
 * to refresh the cooldown.
 */
using System;
using DB;
using UnityEngine;

public class ItemRenderer : Icon
{
    public UISprite selectedImage;

    public Action<int> OnSelectedItemDelegate;

    public GameObject newTip;
    public GameObject rootCdTime;
    public UILabel labelCdTime;

    private bool _selected = false;
    /// <summary>
    /// Remaining cooldown as last read; a positive value means the cooldown overlay is shown.
    /// </summary>
    protected int leftCdTime = 0;
    public UITexture background;

    #region 接口实现
    public override void Dispose()
    {
        base.Dispose();
        OnSelectedItemDelegate = null;
    }

    public override void SetData(string[] contents, string path)
    {
        base.SetData(contents, path);

        var itemInfo = ConfigManager.inst.DB_Items.GetItem(this.ItemID);

        if (labels.Length > 1)
        {
            // labels[1] is shown only when the stronghold level is below RequireLev; for example,
            // level 10 against RequireLev 15 shows it.
            if (CityManager.inst.mStronghold.mLevel >= itemInfo.RequireLev)
            {
                NGUITools.SetActive(labels[1].gameObject, false);
            }
            else
            {
                NGUITools.SetActive(labels[1].gameObject, true);
            }
        }

        Utils.SetItemBackground(background, this.ItemID);

        NGUITools.SetActive(newTip, ItemBag.Instance.IsNewItem(this.ItemID));

        this.leftCdTime = itemInfo.RemainTime;
        if (this.rootCdTime != null)
        {
            NGUITools.SetActive(this.rootCdTime, leftCdTime > 0);
        }

        if (this.labelCdTime != null)
        {
            this.labelCdTime.text = Utils.XLAT("id_cooldown") + Utils.FormatTime(leftCdTime, false, false);
        }
    }

    public int UpdateLeftCdTime()
    {
        // Reads the live cooldown from ItemBag rather than counting leftCdTime down.
        this.leftCdTime = ItemBag.GetItemLeftCdTime(ItemID);
        if (this.leftCdTime <= 0)
        {
            NGUITools.SetActive(this.rootCdTime, false);
        }
        else
        {
            NGUITools.SetActive(this.rootCdTime, true);
            this.labelCdTime.text = Utils.XLAT("id_cooldown") + Utils.FormatTime(leftCdTime, false, false);
        }
        return leftCdTime;
    }

    public bool Selected
    {
        get
        {
            return this._selected;
        }

        set
        {
            // The highlight is toggled only when the state actually changes.
            if (_selected != value)
            {
                this._selected = value;
                NGUITools.SetActive(this.selectedImage.gameObject, _selected);
            }
        }
    }

    public int ItemID
    {
        get
        {
            IconData d = this.data as IconData;
            // Stays 0 when no IconData is bound.
            int id = 0;
            if (d != null)
                id = (int)d.Data;
            return id;
        }
    }

    public void OnItemClickHandler()
    {
        // Selection flips before the delegate runs so the listener sees the new state; a click
        // also clears the new-item marker.
        this.Selected = !this.Selected;
        NGUITools.SetActive(this.newTip, false);
        ItemBag.Instance.RemoveNew(ItemID);
        if (this.OnSelectedItemDelegate != null)
        {
            this.OnSelectedItemDelegate(this.ItemID);
        }
    }
    #endregion
}
