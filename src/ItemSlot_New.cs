/*
 * Inventory slot that binds to one InventoryItemData and exposes display flags. Each flag property
 * stores its value and shows or hides its widget from info or func, skipping widgets that are not
 * assigned. Setup resets the flags, moves the OnChanged subscription from the previous item to the
 * new one and redraws, so a slot can be reused for another item. OnDisable drops the subscription.
 * A click raises onSlotClickEvent with the bound item's id.
 */
using UnityEngine;
using DB;
using System;

public class ItemSlot_New : MonoBehaviour
{
    public event Action<long> onSlotClickEvent;

    [SerializeField]
    public ItemSlotInfo info;
    [SerializeField]
    public ItemSlotFunc func;

    private InventoryItemData m_Item = null;
    public InventoryItemData item
    {
        get { return m_Item; }
    }

    /// <summary>
    /// 0 stands for no bound item, which is the case isEmpty tests.
    /// </summary>
    public long itemId
    {
        get
        {
            if (m_Item != null)
            {
                return m_Item.itemId;
            }

            return 0;
        }
    }

    public bool isEmpty
    {
        get { return itemId == 0; }
    }

    private bool _isChecked = false;
    public bool isChecked
    {
        get
        {
            return _isChecked;
        }
        set
        {
            if (info.checkImage != null)
                info.checkImage.enabled = value;
            _isChecked = value;
        }
    }

    private bool _isNew = false;
    public bool isNew
    {
        get
        {
            return _isNew;
        }
        set
        {
            if (info.newImage != null)
                info.newImage.enabled = value;
            _isNew = value;
        }
    }

    private bool _isHighlight = false;
    /// <summary>
    /// Toggles the highlight object with SetActive instead of enabling the sprite, as isLocked also
    /// does.
    /// </summary>
    public bool isHighlight
    {
        get
        {
            return _isHighlight;
        }
        set
        {
            if (info.highlightImage != null)
                info.highlightImage.gameObject.SetActive(value);
            _isHighlight = value;
        }
    }

    private Color _highLightColor;
    public Color highlightColor
    {
        get { return _highLightColor; }
        // Writes the sprite only when the colour changes. Unlike the flag setters, it has no null
        // check on highlightImage.
        set
        {
            if (value != _highLightColor)
            {
                _highLightColor = value;
                info.highlightImage.color = _highLightColor;
            }
        }
    }
    
    private bool _isEnable = false;
    public bool isEnable
    {
        get
        {
            return _isEnable;
        }
        set
        {
            if (func.frame != null)
                func.frame.enabled = value;
            _isEnable = value;
        }
    }

    private bool _isEquipped = false;
    public bool isEquipped
    {
        get
        {
            return _isEquipped;
        }
        set
        {
            if (info.equipImage != null)
                info.equipImage.enabled = value;
            _isEquipped = value;
        }
    }

    private bool _isLocked = false;
    public bool isLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            if (info.lockImage != null)
                info.lockImage.gameObject.SetActive(value);
            _isLocked = value;
        }
    }

    public void OnSlotClick()
    {
        if (onSlotClickEvent != null)
        {
            onSlotClickEvent(m_Item.itemId);
        }
    }

    public void Setup(long inItemId)
    {
        // Looks the id up among the player's hero-bag items, casting it to int for the lookup, and
        // binds the result.
        Setup(DBManager.inst.GetInventory(BagType.Hero).GetMyItemByItemID((int)inItemId));
    }

    void UpdateUI()
    {
    }

    public void Setup(InventoryItemData itemData)
    {
        // isNew and isEquipped are not reset here and keep their previous values.
        isEnable = true;
        isChecked = false;
        isHighlight = false;
        isLocked = false;

        // Unsubscribing from the old item first keeps its changes from redrawing a slot that now
        // shows another item.
        if (m_Item != null)
        {
            m_Item.OnChanged -= OnItemDataChanged;
        }
        m_Item = itemData;
        if (m_Item != null)
        {
            m_Item.OnChanged += OnItemDataChanged;
        }

        UpdateUI();
    }

    private void OnItemDataChanged()
    {
        UpdateUI();
    }

    /// <summary>
    /// After this, the slot stays unsubscribed until Setup runs again.
    /// </summary>
    void OnDisable()
    {
        if (m_Item != null)
        {
            m_Item.OnChanged -= OnItemDataChanged;
        }
    }

    /// <summary>
    /// This helper and the two below it do nothing when their widget is not assigned.
    /// </summary>
    private void SetLevel(string level)
    {
        if (info.levelText != null)
        {
            info.levelText.text  = level;
        }
    }

    private void SetGemsContainer(bool active)
    {
        if (info.gemsContainer != null)
        {
            info.gemsContainer.SetActive(active);
        }
    }

    private void SetIcon(UIAtlas atlas, string spriteName)
    {
        if (info.icon != null)
        {
            info.icon.atlas = atlas;
            info.icon.spriteName = spriteName;
        }
    }

    [System.SerializableAttribute]
    public class ItemSlotInfo
    {
        public UISprite icon;
        public UISprite lockImage;
        public UISprite equipImage;
        public UISprite checkImage;
        public UISprite highlightImage;
        public UISprite qualityImage;
        public UILabel levelText;
        public UISprite newImage;
        public GameObject gemsContainer;
        public UISprite[] gemIcons;
    }

    [System.SerializableAttribute]
    public class ItemSlotFunc
    {
        public UIButton frame;
        public UIDragScrollView dragScrollView;
    }

}
