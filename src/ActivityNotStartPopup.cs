/*
 * Shows a popup for an activity that has not started yet. OnOpen stores the base data from the
 * parameter, and UpdateUI then fills the name, the description, the not-started icon and a
 * mystery-box texture. It also feeds the total-rank top-one reward items into the fixed icon
 * slots. Each reward icon gets click, press and release handlers that show, delay or stop an item
 * tip. The popup closes itself when the activity manager raises its new-round event, and OnClose
 * drops that subscription and releases the texture and the renderer.
 */
using UI;

public class ActivityNotStartPopup : Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public ActivityBaseUIData baseData;
    }
    public ActivityItemRenderer item;
    public Icon[] icons;
    public UILabel title;
    public UILabel desc;
    public UITexture moreItems;
    private ActivityBaseUIData baseData;

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // The cast expects an ActivityNotStartPopup.Parameter; any other parameter type gives
        // null, and the next line then fails on it.
        var param = orgParam as ActivityNotStartPopup.Parameter;
        this.baseData = param.baseData;

        UpdateUI();
    }

    private void UpdateUI()
    {
        // baseData must be a RoundActivityData, because the name, the description and the reward
        // lists below are read through that type.
        RoundActivityUIData uiData = baseData as RoundActivityUIData;

        title.text = uiData.GetName();
        desc.text = uiData.GetNormalDesc();
        item.FeedData(baseData.GetUnstartIconData());

        BuilderFactory.Instance.HandyBuild(moreItems, Utils.GetUITextPath() + "item_mystery_box");

        RoundActivityData data = uiData.Data as RoundActivityData;
        var itemIds = data.TotalRankTopOneItems;
        var itemCounts = data.TotalRankTopOneRewardItems;
        // Items fill the icon slots in list order and stop at the slot count: with 5 items and 3
        // icons, only the first 3 are shown. Each count is looked up by item id, so every id in
        // the list needs an entry in the count dictionary.
        for (int i = 0; i < itemIds.Count; ++i)
        {
            if (i < icons.Length)
            {
                icons[i].FeedData(GetIconData(itemIds[i], itemCounts[itemIds[i]]));
                icons[i].OnIconClickDelegate = OnIconClick;
                icons[i].OnIconPressDelegate = OnIconPress;
                icons[i].OnIconRelaseDelegate = OnIconRelease;
            }
            else
            {
                break;
            }
        }
        // Removing before adding keeps a single subscription even if UpdateUI runs more than once.
        RemoveEventHandler();
        AddEventHandler();
    }

    private void OnIconClick(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            // Data holds the item id that GetIconData stored, so the cast to int matches what was
            // boxed there.
            int item_id = (int)data.Data;
            Utils.ShowItemTip(item_id, icon.mBorder);
        }
    }

    private void OnIconPress(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            int item_id = (int)data.Data;
            Utils.DelayShowTip(item_id, icon.mBorder);
        }
    }

    private void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }

    private IconData GetItemIconDatai(int itemId)
    {
        IconData data = new IconData();
        data.image = Utils.GetUITextPath() + "gatherspeed";
        data.contents = new string[2];
        data.contents[0] = "Test";
        data.contents[1] = "Test";
        data.Data = itemId;
        return data;
    }

    private void OnStartActivityHandler()
    {
        this.OnCloseHandler();
    }

    /// <summary>
    /// Builds the icon for one reward from the item table: the image and the localized name, the
    /// item id in Data for the tip handlers, and a second line such as "X 3" only while the
    /// activity's ranking is open; otherwise the second line is empty.
    /// </summary>
    private IconData GetIconData(int item_id, int count)
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(item_id);
        var data = new IconData();
        data.image = item.ImagePath;
        data.contents = new string[2];
        data.contents[0] = item.LocName;
        data.Data = item_id;

        RoundActivityData activityData = baseData.Data as RoundActivityData;
        if (activityData.IsOpenRanking)
        {
            data.contents[1] = "X " + count.ToString();
        }
        else
        {
            data.contents[1] = string.Empty;
        }

        return data;
    }

    private void AddEventHandler()
    {
        ActivityManager.Intance.OnTimeLimitActivityStartNewRound += OnCloseHandler;
    }


    private void RemoveEventHandler()
    {
        ActivityManager.Intance.OnTimeLimitActivityStartNewRound -= OnCloseHandler;

    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        item.Dispose();
        RemoveEventHandler();
        // Pairs with the HandyBuild call in UpdateUI and releases the texture built there.
        BuilderFactory.Instance.Release(moreItems);
        baseData = null;
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

}
