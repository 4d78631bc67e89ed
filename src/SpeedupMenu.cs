/*
 * Lets the player shorten a running job or march with speedup items. OnOpen copies the Parameter
 * into fields and subscribes to the per-second tick and user data updates. OnShow then builds a
 * row for each owned and each shop item matching speedupType, sorts them by ItemValue and lays
 * them out. OnSecond moves the progress bar, reveals the free speedup row in the last 300 seconds
 * of construct, upgrade and destruct timers, and leaves the dialog at one second or less. Closing
 * or disabling destroys the rows and resets speedupType and mTimerType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class SpeedupMenu : Dialog
{
    private long m_JobId;
    /// <summary>
    /// Read by UseMarchSpeedItem to find the march and its end time.
    /// </summary>
    public long marchId;
    /// <summary>
    /// Only items whose config Type equals this are listed; marchspeed also routes row buttons to
    /// the march handlers.
    /// </summary>
    public ItemBag.ItemType speedupType;
    public TimerType mTimerType;
    public string mActionName;
    public BuildingController mTarBC;

    public long JobId
    {
        get
        {
            return m_JobId;
        }
        set
        {
            m_JobId = value;
        }
    }
    public UILabel labelTitle;
    public UILabel labelBuildingName;
    public UILabel labelLvl;

    public UISlider sliderTime;
    public UISprite sliderForeNormal;
    public UISprite sliderForeFree;
    public UILabel labelTime;

    public UsedTips tip;

    public TypedShopItemUI template;
    public TypedShopItemUI freeItem;
    public UITable table;
    public UIScrollView scrollview;

    public UILabel goldVal;

    /// <summary>
    /// Rows created by AddItem; CleanItems destroys their GameObjects and empties the list.
    /// </summary>
    private List<TypedShopItemUI> m_Itemlist = new List<TypedShopItemUI>();
    /// <summary>
    /// Seconds left at or below which the free speedup row appears, which is five minutes.
    /// </summary>
    private int freeLimitSecond = 300;

    /// <summary>
    /// Only construct, upgrade and destruct timers qualify; TIMER_NONE and every other type get no
    /// free speedup.
    /// </summary>
    public bool CanFreeSpeedup()
    {
        if (mTimerType == TimerType.TIMER_NONE)
            return false;

        return mTimerType == TimerType.TIMER_CONSTRUCT || mTimerType == TimerType.TIMER_UPGRADE || mTimerType == TimerType.TIMER_DESTRUCT;
    }

    public void OnSecond(int serverTime)
    {
        long job_id = m_JobId;
        var job = JobManager.Instance.GetJob(job_id);
        int leftTime = job == null ? 0 : job.LeftTime();
        int duration = job == null ? 0 : job.Duration();

        // Fraction elapsed: duration 600 with 150 left gives (600 - 150) / 600 = 0.75.
        this.sliderTime.value = (duration - leftTime) * 1f / duration;
        labelTime.text = Utils.ConvertSecsToString(leftTime);

        // The activeInHierarchy test makes this run once, because later ticks see the free row
        // already shown. The free foreground copies the normal width before it replaces it on the
        // slider.
        if (mTimerType != TimerType.TIMER_NONE && leftTime <= freeLimitSecond && leftTime > 0 && !freeItem.gameObject.activeInHierarchy && CanFreeSpeedup())
        {
            freeItem.gameObject.SetActive(true);
            sliderForeFree.gameObject.SetActive(true);
            sliderForeFree.width = sliderForeNormal.width;
            sliderForeNormal.gameObject.SetActive(false);

            sliderTime.foregroundWidget = sliderForeFree;

            table.repositionNow = true;
            scrollview.ResetPosition();            
        }
        
        // At 1 second or less the dialog leaves, also when the job is gone and leftTime is 0. It
        // goes back if a back button is visible, otherwise it closes.
        if(leftTime <= 1)
        {
            if (uiManagerPanel.BT_Back != null && uiManagerPanel.BT_Back.gameObject.activeSelf)
            {
                OnGoBackPressed();
            }
            else
            {
                OnClosePressed();
            }
        }
    }

    void OnUserDataUpdate(long uid)
    {
        // Only updates for the current player refresh the gold label.
        if(uid == PlayerData.inst.uid)
        {
            DB.UserData ud = DB.DBManager.inst.DB_User.Get(PlayerData.inst.uid);
            goldVal.text = ud.currency.gold.ToString();
        }
    }

    /// <summary>
    /// Runs on every disable. It destroys the rows, restores the normal foreground and drops the
    /// tick handler, but only while Oscillator reports it is available.
    /// </summary>
    private void OnDisable()
    {
        CleanItems();
        sliderForeFree.gameObject.SetActive(false);
        sliderForeNormal.gameObject.SetActive(true);
        if(Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// Adds owned speedup items not sold in the shop; AddItem keeps only those matching
    /// speedupType. InsertItems later sorts and parents them with the shop rows.
    /// </summary>
    private void FirstInsterItems()
    {
        List<DB.ConsumableItemData> allItems = ItemBag.Instance.GetItemsNoInShop(ItemBag.ItemType.speedup);
        for (int i = 0; i < allItems.Count; i++)
        {
            var itemData = allItems[i];
            AddItem(null, itemData);
        }
    }
    private void InsertItems()
    {
        // free speedup
        if(mTimerType != TimerType.TIMER_NONE && CanFreeSpeedup())
        {
            // Subscribed only when a free speedup is possible; CleanItems unsubscribes under the
            // same CanFreeSpeedup test, before it resets mTimerType.
            freeItem.onFreePressed += UseFree;
            freeItem.SetFree(freeLimitSecond);
        }
        // The free row starts hidden and the normal foreground active; OnSecond swaps them near
        // the end of the timer.
        freeItem.gameObject.SetActive(false);
        sliderTime.foregroundWidget = sliderForeNormal;

        List<ShopStaticInfo> allItems = ItemBag.Instance.GetCurrentSaleShopItems("shop", string.Empty);
        {
            for (int i = 0; i < allItems.Count; i++)
            {
                var shopItem = allItems[i];
                AddItem(shopItem, null);
            }
        }        

        // Owned and shop rows are sorted together by ascending ItemValue before parenting, so the
        // table order follows value.
        m_Itemlist.Sort(Compare);
        PushItemToTable();

        table.repositionNow = true;
        scrollview.ResetPosition();
    }

    int Compare(TypedShopItemUI shopItem, TypedShopItemUI shopItemB)
    {
        return shopItem.ItemValue.CompareTo(shopItemB.ItemValue);
    }

    /// <summary>
    /// NGUITools.AddChild created the rows under the dialog root; each is moved under the table
    /// with an identity local transform so the table can place it.
    /// </summary>
    void PushItemToTable()
    {
        for (int i = 0; i < m_Itemlist.Count; ++i)
        {
            var item = m_Itemlist[i];
            item.gameObject.transform.parent = table.gameObject.transform;
            item.gameObject.transform.localPosition = Vector3.zero;
            item.gameObject.transform.localRotation = Quaternion.identity;
            item.gameObject.transform.localScale = Vector3.one;
            item.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Uses shopInfo when it is given, otherwise itemData. Items of other types are skipped; each
    /// created row gets the march handlers for marchspeed and the job handlers otherwise.
    /// </summary>
    void AddItem(ShopStaticInfo shopInfo, DB.ConsumableItemData itemData = null)
    {
        int internalId = 0;
        if (shopInfo != null)
        {
            internalId = shopInfo.Item_InternalId;
        } 
        else
        {
            internalId = itemData.internalId;
        }
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(internalId);

        if (itemInfo.Type == speedupType)
        {
            GameObject childItem = NGUITools.AddChild(gameObject, template.gameObject);

            TypedShopItemUI typedItem = childItem.GetComponent<TypedShopItemUI>();
            typedItem.info = shopInfo;
            typedItem.itemData = itemData;
            typedItem.SetNormal();

            if (speedupType == ItemBag.ItemType.marchspeed)
            {
                typedItem.onUsePressed += UseMarchSpeedItem;
                typedItem.onBuyAndUsePressed += BuyAndUseMarchSpeedItem;
            }
            else
            {
                typedItem.onUsePressed += UseItem;
                typedItem.onBuyAndUsePressed += BuyAndUseItem;
            }

            m_Itemlist.Add(typedItem);
        }
    }
    /// <summary>
    /// Resets speedupType and mTimerType only after the free handler test, so that test still sees
    /// the value it was subscribed under.
    /// </summary>
    void CleanItems()
    {
        if(CanFreeSpeedup())
        {
            freeItem.onFreePressed -= UseFree;
            freeItem.gameObject.SetActive(false);
        }

        for (int i = 0; i < m_Itemlist.Count; ++i)
        {
            var item = m_Itemlist[i];
            RemoveItem(item);
        }

        m_Itemlist.Clear();
        speedupType = ItemBag.ItemType.Invalid;
        mTimerType = TimerType.TIMER_NONE;
        this.labelBuildingName.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both handler pairs are removed because a row holds only one pair and removing an absent
    /// delegate does nothing. The row stays in m_Itemlist; callers clear it.
    /// </summary>
    void RemoveItem(TypedShopItemUI shopItem)
    {
        shopItem.onUsePressed -= UseMarchSpeedItem;
        shopItem.onBuyAndUsePressed -= BuyAndUseMarchSpeedItem;

        shopItem.onUsePressed -= UseItem;
        shopItem.onBuyAndUsePressed -= BuyAndUseItem;
        Destroy(shopItem.gameObject);
    }

    /// <summary>
    /// With a target building, the job id comes from its CityTimerbar's FreeEndBuild and a 0 result
    /// aborts; if there is no building or no timer bar, m_JobId is sent. The callback only
    /// refreshes the free row.
    /// </summary>
    public void UseFree()
    {
        long jobId = m_JobId;

        {
            if (null != this.mTarBC)
            {
                if (null != this.mTarBC)
                {
                    CityTimerbar pTimerbar = mTarBC.GetComponentInChildren<CityTimerbar>();
                    if (null != pTimerbar)
                    {
                        jobId = (long)pTimerbar.FreeEndBuild();
                    }
                }

                if (jobId == 0)
                {
                    return;
                }
            }           

            ItemBag.Instance.UseFreeSpeedup(jobId, (code, msg) => {
                this.freeItem.Refresh();
            });
        }
    }
    public void UseItem(TypedShopItemUI itemUI)
    {
        JobHandle job = JobManager.Instance.GetJob(m_JobId);
        if (job == null)
        {
            return;
        }
        int leftTime = job.LeftTime();
        // Jobs with 1 second or less left are skipped, the same point at which OnSecond closes the
        // dialog.
        if (leftTime <= 1)
        {
            return;
        }
        // The server job id is sent when known, otherwise the client id.
        long jobId = job.ServerJobID;
        if (jobId == 0)
        {
            jobId = m_JobId;
        }
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data["job_id"] = jobId;
        data["type"] = speedupType.ToString();
        ItemBag.Instance.UseItem(itemUI.Item_ID, 1, data, (bSuccess, resultData) =>
        {
            int curCount = ItemBag.Instance.GetItemCount(itemUI.Item_ID);
            // A row with no shop info whose count reaches 0 is destroyed and dropped from the
            // list; shop rows stay because they can still be bought.
            if (curCount == 0 && itemUI.info == null)
            {
                RemoveItem(itemUI);
                table.repositionNow = true;
                scrollview.ResetPosition();
                if (m_Itemlist.Contains(itemUI))
                {
                    m_Itemlist.Remove(itemUI);
                }
            }
            else
            {
                itemUI.Refresh();
            }
        });
    }

    public void BuyAndUseItem(TypedShopItemUI itemUI)
    {
        if (itemUI.info == null)
        {
            return;
        }
        JobHandle job = JobManager.Instance.GetJob(m_JobId);
        if (job == null)
        {
            return;
        }
        int leftTime = job.LeftTime();
        if (leftTime <= 1)
        {
            return;
        }
        long jobId = job.ServerJobID;
        if (jobId == 0)
        {
            jobId = m_JobId;
        }
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data["job_id"] = jobId;
        data["type"] = speedupType.ToString();
        ItemBag.Instance.BuyAndUseShopItem(itemUI.info.internalId, 1, data, (bSuccess, resultData) =>
        {
            itemUI.Refresh();
            if (itemUI.info != null)
                PlayTipAnim(itemUI.transform.position, itemUI.info);
            else
                PlayTipAnim(itemUI.transform.position, itemUI.itemData);
        });
    }

    public void UseMarchSpeedItem(TypedShopItemUI itemUI)
    {
        // Nothing is sent once server time is past the march end time; otherwise the march id, its
        // owner and the fixed type pvp go with the use.
        int marchEndTime = DBManager.inst.DB_March.Get(marchId).endTime;
        if (NetServerTime.inst.ServerTimestamp > marchEndTime)
        {
            return;
        }

        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data.Add("march_id", marchId);
        data.Add("march_owner_uid", DBManager.inst.DB_March.Get(marchId).ownerUid);
        data.Add("march_type", "pvp");

        ItemBag.Instance.UseItem(itemUI.Item_ID, 1, data, (bSuccess, resultData) =>
        {
            itemUI.Refresh();
        });
    }

    public void BuyAndUseMarchSpeedItem(TypedShopItemUI itemUI)
    {
        if (itemUI.info == null)
        {
            return;
        }
        // Here the march id is read from the job's Data table under "marchId", not from the
        // marchId field. If no job is found, nothing is done.
        var job = JobManager.Instance.GetJob(m_JobId);
        if (job == null)
        {
            return;
        }
        // The job data must be a Hashtable with a marchId entry, or the press is ignored.
        Hashtable rawData = job.Data as Hashtable;
        if(rawData != null && rawData.ContainsKey("marchId"))
        {
            long marchId = (long)rawData["marchId"];
            int marchEndTime = DBManager.inst.DB_March.Get(marchId).endTime;
            if (NetServerTime.inst.ServerTimestamp > marchEndTime)
            {
                return;
            }

            System.Collections.Hashtable data = new System.Collections.Hashtable();
            data.Add("march_id", marchId);
            data.Add("march_owner_uid", DBManager.inst.DB_March.Get(marchId).ownerUid);
            data.Add("march_type", "pvp");
            ItemBag.Instance.BuyAndUseShopItem(itemUI.info.internalId, 1, data, (bSuccess, resultData) =>
            {
                itemUI.Refresh();
                PlayTipAnim(itemUI.transform.position, itemUI.info);
            });
        }
    }

    /// <summary>
    /// Each use clones the tip template; UsedTips places the clone, drifts it upward and destroys
    /// it after 3 seconds. A null shopInfo shows "free speedup".
    /// </summary>
    void PlayTipAnim(Vector3 pos, ShopStaticInfo shopInfo)
    {
        GameObject tipParent = Utils.DuplicateGOB(tip.gameObject) as GameObject;
        tipParent.GetComponent<UsedTips>().SetContent(shopInfo == null ? "free speedup" : shopInfo.LOC_ID, pos);
    }

    /// <summary>
    /// Names the item by its config name id; a missing config also shows "free speedup".
    /// </summary>
    void PlayTipAnim(Vector3 pos, ConsumableItemData itemData)
    {
        GameObject tipParent = Utils.DuplicateGOB(tip.gameObject) as GameObject;
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemData.internalId);
        tipParent.GetComponent<UsedTips>().SetContent(itemInfo == null ? "free speedup" : itemInfo.Loc_Name_Id, pos);
    }

    public void OnTipAnimEnd()
    {

    }

    public void OnBuyCoinPressed()
    {
        Utils.PopUpCommingSoon();
    }

    /// <summary>
    /// Rows are cleaned before the dialog closes.
    /// </summary>
    public void OnClosePressed()
    {
        CleanItems();
        UIManager.inst.CloseDlg(null);
    }

    public void OnGoBackPressed()
    {
        CleanItems();
        UIManager.inst.BackToPreDlg(null);
    }

    /// <summary>
    /// Repeats the table reposition and scroll reset after dt seconds; OnShow passes 0.05.
    /// </summary>
    IEnumerator DelayReposition(float dt)
    {
        yield return new WaitForSeconds(dt);
        
        table.repositionNow = true;
        scrollview.ResetPosition();
    }

    #region overriden
    public class Parameter : DialogParameter
    {
        public long jobId;
        public long marchId;
        public ItemBag.ItemType speedupType;
        public TimerType timerType;
        public string actionName;
        public BuildingController tarBC;
    }

    /// <summary>
    /// orgParam must be a Parameter, since its fields are read directly. OnClose removes both
    /// handlers and OnDisable also removes the tick handler.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Oscillator.Instance.secondEvent += OnSecond;
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
        Parameter param = orgParam as Parameter;
        this.JobId = param.jobId;
        this.marchId = param.marchId;
        this.speedupType = param.speedupType;
        this.mTimerType = param.timerType;
        this.mActionName = param.actionName;
        this.mTarBC = param.tarBC;
    }

    /// <summary>
    /// Rows are built here, after OnOpen has set speedupType and mTimerType, so both filters apply.
    /// The title and gold label are set only for a real timer type.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        FirstInsterItems();

        InsertItems();

        if(mTimerType != TimerType.TIMER_NONE)
        {
            labelTitle.text = string.Format("SPEED UP {0}", mActionName);

            OnUserDataUpdate(PlayerData.inst.uid);
        }

        StartCoroutine(DelayReposition(0.05f));
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        if(Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
    }
    #endregion
}
