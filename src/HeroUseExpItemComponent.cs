/*
 * Lets the player choose how many of one experience item to use. A progress bar ranging from 0 to
 * the owned quantity feeds SelectedCount, which reachMaxCounter can cap, and NotifyValueChanged
 * reports the final count.
 */
using UnityEngine;

public class HeroUseExpItemComponent : ComponentRenderBase
{
    /// <summary>
    /// Returns the highest count of the given item that the owner allows to be selected.
    /// </summary>
    public delegate int GetReachMaxItemCount(ItemStaticInfo selectedItemInfo);

    [SerializeField]
    private UITexture _Texture;
    [SerializeField]
    private UILabel _ItemCountLabel;
    [SerializeField]
    private StandardProgressBar _ProcessBar;

    protected ItemStaticInfo itemInfo;
    public System.Action<int> NotifyValueChanged;
    public GetReachMaxItemCount reachMaxCounter;
    private int _selectedCount;

    public ItemStaticInfo ItemInfo
    {
        get { return itemInfo; }
    }

    /// <summary>
    /// Only increases are checked against reachMaxCounter; when the new count is over the cap, both
    /// the count and the bar snap back to it. Going from 2 to 5 with a cap of 3 stores 3, sets the
    /// bar to 3 and notifies 3. Decreases are never capped, and setting the current value returns
    /// without notifying.
    /// </summary>
    public int SelectedCount
    {
        get
        {
            return _selectedCount;
        }
        set
        {
            if (_selectedCount == value)
                return;

            int oldValue = _selectedCount;
            _selectedCount = value;
            if (reachMaxCounter != null && value > oldValue)
            {
                int maxCount = reachMaxCounter.Invoke(this.itemInfo);
                if (value > maxCount)
                {
                    _selectedCount = maxCount;
                    _ProcessBar.CurrentCount = maxCount;
                }
            }
            if (NotifyValueChanged != null)
                NotifyValueChanged(_selectedCount);
        }
    }

    public override void Init()
    {
        base.Init();

        HeroUseExpItemComponentData compoentData = data as HeroUseExpItemComponentData;
        if (compoentData == null)
            return;
        
        itemInfo = compoentData.ItemInfo;
        BuilderFactory.Instance.HandyBuild(_Texture, itemInfo.ImagePath, null, true, false);

        // The owned quantity becomes both the displayed count and the bar's upper bound.
        int totalCount = DB.DBManager.inst.DB_Item.GetQuantity(itemInfo.internalId);
        _ItemCountLabel.text = totalCount.ToString();

        // init progress bar
        _ProcessBar.Init(0, totalCount);

        _ProcessBar.onValueChanged += OnValueChanged;
    }

    public void OnValueChanged(int count)
    {
        SelectedCount = count;
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}

public class HeroUseExpItemComponentData : IComponentData
{
    private ItemStaticInfo itemInfo;

    public HeroUseExpItemComponentData(ItemStaticInfo itemInfo)
    {
        this.itemInfo = itemInfo;
    }

    public ItemStaticInfo ItemInfo
    {
        get { return itemInfo; }
    }

}
