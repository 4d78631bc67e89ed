/*
 * Buff data for a boost started by an item, with Data holding a BoostStaticInfo. Refresh copies
 * the names, icon, category and type from that config. FindItems lists the items that start the
 * same category and type. Progress and remaining time come from the single job JobManager holds
 * for the boost's job event. The boost counts as running only while that job exists with time
 * left.
 */
using System.Collections.Generic;
using DB;

public class BuffFromItemData : BuffUIData
{
    public BuffFromItemData()
    {

    }

    private List<ItemStaticInfo> _totalItems;
    List<ItemStaticInfo> currentitems = new List<ItemStaticInfo>();
    public List<ItemStaticInfo> Currentitems
    {
        get { return currentitems; }
    }

    public override void Refresh()
    {

        var config = Data as BoostStaticInfo;

        var item = ConfigManager.inst.DB_Items.GetItem(config.Item_InternalID);

        Name = I2.Loc.ScriptLocalization.Get(config.Loc_Name, true);
        Desc = I2.Loc.ScriptLocalization.Get(config.Loc_Description, true);
        // Icon keeps the bare image name, while IconPath adds the UI texture path in front.
        Icon = config.Image;

        IconPath = Utils.GetUITextPath() + config.Image;
        Category = config.Category;
        Type = config.Type;
    }

    public List<ItemStaticInfo> FindItems()
    {
        var boostInfo = Data as BoostStaticInfo;

        List<ItemStaticInfo> haveItems = new List<ItemStaticInfo>();
        List<ItemStaticInfo> noHaveItems = new List<ItemStaticInfo>();

        foreach (var boost in ConfigManager.inst.DB_Boosts.Item2Boosts.Values)
        {
            // Matches on this object's Category and on the config's Type.
            if(boost.Category == Category)
            {
                if(boost.Type != boostInfo.Type)
                {
                    continue;
                }


                var item = ConfigManager.inst.DB_Items.GetItem(boost.Item_InternalID);

                // Owned items are always listed; unowned ones are listed only when the item exists
                // and has an on-sale shop entry.
                if(ItemBag.Instance.GetItemCount(boost.Item_InternalID)>0)
                {
                    haveItems.Add(item);
                }
                else if(item!=null && boost.ShopItemID >0 && boost.OnSale == true)
                {
                    noHaveItems.Add(item);
                }
            }
        }

        haveItems.AddRange(noHaveItems);
        // The combined list is then ordered by ascending Priority.
        haveItems.Sort(CompareItem2);
        _totalItems = haveItems;
        return _totalItems;

    }

    int CompareItem2(ItemStaticInfo a, ItemStaticInfo b)
    {
        return a.Priority.CompareTo(b.Priority);
    }

    public override bool IsRunning()
    {
        return GetProgressValue() > 0;
    }

    public override int RemainTime()
    {
        if (IsRunning())
        {
            var config = Data as BoostStaticInfo;
            JobHandle handler = GetJob(config.Type);
            if (handler != null)
                return handler.LeftTime();
        }
        return 0;
    }

    public override float GetProgressValue()
    {
        var config = Data as BoostStaticInfo;
        JobHandle handler = GetJob(config.Type);
        if (handler != null)
            return (float)handler.LeftTime() / (float)handler.Duration();
        else
            return 0;
    }
    JobHandle GetJob(BoostType type)
    {
        JobEvent k = Utils.BoostType2JobEvent(type);
        var singleJob = JobManager.Instance.GetSingleJobByClass(k);
        return singleJob;
    }
}
