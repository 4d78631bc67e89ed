/*
 * Shows a popup that lets the player spend speed-up items, or an equipped artifact, on a running
 * timer. OnShow reads the Parameter, subscribes to per-second and item-change events, and rebuilds
 * the item list through UpdateUI and FirstInsterItems. Picking an item sets the use count to what
 * is needed or held, whichever is smaller. The buttons, slider and text box then adjust that
 * count, and UseItem spends it against the job. A JobId of -1 means there is no job handle and the
 * timer comes from speedupType instead. OnHide clears the icons and unsubscribes every handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class SpeedUpPopUp : Popup
{
    /// <summary>
    /// Carries what OnShow needs. A jobId of -1 selects the job-less path, where speedupType alone
    /// names the timer.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public long jobId;
        public long marchId;
        public ItemBag.ItemType speedupType;
        public TimerType timerType;
        public BuildingController tarBC;

        public bool canUseSpeedupArtifact = true;
        public bool canUseCommonSpeedup = true;
    }

    /// <summary>
    /// Maps item id to its icon, so quantity updates can relabel one icon without rebuilding the
    /// list. When ids repeat, the first icon is kept.
    /// </summary>
    private Dictionary<int, SpeedUpItem> speedUpItems = new Dictionary<int, SpeedUpItem>();
    public IconGroup group;
    public UIScrollView scroll;
    public UILabel normalatip;
    public UIProgressBar timeProgress;
    public UILabel timeprogressLabel;
    public UISlider countProgress;
    public UIInput inputLabel;
    public UILabel normalTime;
    public UILabel timeTip;
    public UIButton useButton;
    public UILabel buttonLabel;
    public UILabel freetimeLabel;
    public UISprite left;
    public UISprite right;
    [NonSerialized] public ItemBag.ItemType speedupType;
    private long m_JobId;
    [NonSerialized] public TimerType mTimerType;
    public GameObject countContent;
    public Animation speedupViewChangeAnim;
    public UITexture artifactTexture;
    public UILabel artifactName;
    public UILabel artifactProtectedTime;
    public UILabel artifactEffectDesc;
    public UILabel artifactCdTime;
    public UIButton artifactUsedButton;
    public UIButton artifactChangeButton;
    public GameObject artifactProtectedTimeNode;

    private bool canUseSpeedupArtifact = false;
    private bool canUseCommonSpeedup = false;

    [NonSerialized] public BuildingController mTarBC;

    /// <summary>
    /// While true, each second-tick recomputes the use count from the remaining time. Manual input
    /// clears it, and selecting an item sets it again.
    /// </summary>
    private bool autoCalc = true;
    /// <summary>
    /// Item id of the selected icon. A value of 0 or less means nothing is selected, and the input
    /// handlers return early.
    /// </summary>
    int selectedItem;
    ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();
    /// <summary>
    /// Cleared while the proxy drives the slider from held add or remove buttons. This stops the
    /// handlers from writing countProgress.value back during the tween.
    /// </summary>
    private bool autoFixProgressBar = true;
    int _useCount;


    private ArtifactInfo _artifactInfo;
    /// <summary>
    /// Id of the artifact whose active effect is "time_hammer", or 0 when none is configured.
    /// </summary>
    private int _artifactId = 0;
    /// <summary>
    /// Baseline Y of the artifact name, saved once in OnShow. Later shifts are measured from it, so
    /// repeated per-second calls do not drift the label.
    /// </summary>
    private float _artifactNamePositionY;


    int UseCount {
        get { return _useCount; }
        set {
            // Changes that repeat the current value, fall below 1 or exceed MaxCount are ignored.
            // At the maximum, OnAddButtonPress does nothing. Each accepted change redraws through
            // CalcItem.
            if (_useCount != value && value > 0 && value <= MaxCount && value != 0) {
                _useCount = value;
                CalcItem ();
            }
        }
    }

    public long JobId {
        get { return m_JobId; }
        set { m_JobId = value; }
    }

    public Animation animation;
    bool init = false;
    bool _destroy;

    #region InterfaceMethod

	public void OnAddButtonDown() {
	    autoFixProgressBar = false;
		proxy.Slider = countProgress;
		// MaxCount is re-evaluated from the live remaining time and held count every time the
		// button goes down.
		proxy.MaxSize = MaxCount;
		proxy.Play(1, -1);
	}

	public void OnAddButtonUp() {
	    autoFixProgressBar = true;
		proxy.Stop();
	}

	public void OnRemoveButtonDown() {
	    autoFixProgressBar = false;
		proxy.Slider = countProgress;
		proxy.MaxSize = MaxCount;
		// One step as a fraction of the slider. For example, a MaxCount of 4 gives 0.25 per step.
		float forwardRate =  1f/(float)MaxCount;
		proxy.Play(-1, forwardRate);
	}

	public void OnRemoveButtonUp() {
	    autoFixProgressBar = true;
		proxy.Stop();
	}

    public void OnAddButtonPress()
    {
        // A manual change stops the second-tick from overwriting the chosen count.
        autoCalc = false;
        UseCount++;
    }

    public void OnRemoveButtonPress()
    { 
        autoCalc = false;   
        UseCount--;
    }

    public bool CanFreeSpeedup()
    {
        // Free speed-up applies only to construct, upgrade and destruct timers.
        return (mTimerType != TimerType.TIMER_INVALID && (mTimerType == TimerType.TIMER_CONSTRUCT || mTimerType == TimerType.TIMER_UPGRADE || mTimerType == TimerType.TIMER_DESTRUCT) );
    }

    public void OnNormalSpeedupBtnPressed()
    {
        speedupViewChangeAnim.Play("SpeedupNormalView");
    }

    public void OnArtifactSpeedupBtnPressed()
    {
        ShowArtifactDetails();
        speedupViewChangeAnim.Play("SpeedupArtifactView");
    }
    public void OnArtifactActiveBtnPressed()
    {
        // Asks the server to cast the artifact skill on this job. The callback refreshes the
        // button state whatever the result is.
        Hashtable post = new Hashtable();
        post["world_id"] = PlayerData.inst.userData.world_id;
        post["uid"] = PlayerData.inst.uid;
        post["artifact_id"] = _artifactId;
        post["job_id"] = JobId;
        RequestManager.inst.SendRequest("Artifact:castSkill", post, (bool ret, object data) =>
        {
            UpdateArtifactActiveBtnStatus(_artifactId);
        });
    }
    #endregion

    #region Override

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        AddEventHandler();
        // The parameter is expected to be a Parameter. Its fields replace the popup state before
        // any UI is built.
        Parameter p = orgParam as Parameter;

        JobId = p.jobId;
        speedupType = p.speedupType;
        mTimerType = p.timerType;
        mTarBC = p.tarBC;

        canUseSpeedupArtifact = p.canUseSpeedupArtifact;
        canUseCommonSpeedup = p.canUseCommonSpeedup;

        // Looks up the artifact whose active effect is "time_hammer". If none exists, the id stays
        // 0, and the change button is disabled and greyed.
        _artifactInfo = ConfigManager.inst.DB_Artifact.GetArtifactByActiveEffect("time_hammer");
        _artifactId = _artifactInfo != null ? _artifactInfo.internalId : 0;
        _artifactNamePositionY = artifactName.transform.localPosition.y;
        artifactChangeButton.isEnabled = _artifactId > 0 ? true : false;
        if (artifactChangeButton.isEnabled)
        {
            GreyUtility.Normal(artifactChangeButton.gameObject);
        }
        else
        {
            GreyUtility.Grey(artifactChangeButton.gameObject);
        }
        // The artifact tab button is visible only when the caller allows artifacts and the hero
        // has this artifact equipped.
        NGUITools.SetActive(artifactChangeButton.gameObject, canUseSpeedupArtifact && IsArtifactEquiped(_artifactId));
        RefreshTimeBar();
        // UpdateUI either rebuilds the item list or closes the popup when the job no longer
        // exists.
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Clears the icons and unsubscribes, so a hidden popup no longer reacts to ticks or item
        // changes.
        Clear();
        RemoveEventHandler();
    }

    #endregion

    #region Useless

    void Clear()
    {
        group.Clear();
        speedUpItems.Clear();
        scroll.ResetPosition();
    }

    #endregion

    private void ShowArtifactDetails()
    {
        // Static data (image, name, description) is set only when the artifact exists. Dynamic
        // info and button state are refreshed in either case.
        ArtifactInfo art = ConfigManager.inst.DB_Artifact.Get(_artifactId);
        if (art != null)
        {
            BuilderFactory.Instance.HandyBuild(artifactTexture, art.ImagePath);
            artifactName.text = art.Name;
            artifactEffectDesc.text = art.Description;
        }
        UpdateArtifactInfo();
        UpdateArtifactActiveBtnStatus(_artifactId);
    }
    private void UpdateArtifactInfo()
    {
        // Both optional nodes start hidden each call and are shown again only if the current data
        // needs them.
        NGUITools.SetActive(artifactCdTime.gameObject, false);
        NGUITools.SetActive(artifactProtectedTimeNode, false);

        ArtifactData data = DB.DBManager.inst.DB_Artifact.GetArtifactData(PlayerData.inst.userData.world_id, _artifactId);
        if (data != null)
        {
            if (data.ProtectedLeftTime > 0)
            {
                artifactProtectedTime.text = Utils.FormatTime(data.ProtectedLeftTime, true, false);
                NGUITools.SetActive(artifactProtectedTimeNode, true);
            }
            else
            {
                // With no protection time showing, the name moves 50 units below its baseline to
                // fill the gap.
                artifactName.transform.localPosition = new Vector3(artifactName.transform.localPosition.x, _artifactNamePositionY - 50, 0);
            }
            if (data.IsCooldown)
            {
                // Adds the cooldown countdown. This method also runs every second through
                // OnSecondeHandler, so the text keeps ticking.
                artifactCdTime.text = Utils.XLAT("id_cooldown") + Utils.FormatTime(data.CooldownLeftTime, true, false);
                NGUITools.SetActive(artifactCdTime.gameObject, true);
            }
        }
        else
        {
            artifactName.transform.localPosition = new Vector3(artifactName.transform.localPosition.x, _artifactNamePositionY - 50, 0);
        }
    }

    private bool HasArtifactSpeedup(int artifact)
    {
        var heroData = DB.DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (heroData != null)
        {
            // The skill can be cast only when the artifact is both equipped on the hero and
            // available in the city. A missing hero record returns false.
            return heroData.IsArtifactEquiped(artifact) && PlayerData.inst.playerCityData.HasAvailableArtifact(artifact);
        }
        return false;
    }

    private bool IsArtifactEquiped(int artifact)
    {
        var heroData = DB.DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (heroData != null)
        {
            return heroData.IsArtifactEquiped(artifact);
        }
        return false;
    }

    private void UpdateArtifactActiveBtnStatus(int curArtifact)
    {
        // Enables the cast button only when HasArtifactSpeedup holds for the given artifact.
        artifactUsedButton.isEnabled = HasArtifactSpeedup(curArtifact);
    }

    void FirstInsterItems()
    {
        var datas = GetIconDatas();

        // Starts hidden and is shown only by the empty-list branch.
        NGUITools.SetActive(normalatip.gameObject, false);
        if (datas.Count > 0)
        {


            // The scroll view is hidden while icons are created, then shown again and reset after
            // a short delay once layout has run.
            NGUITools.SetActive(scroll.gameObject, false);
            group.CreateIcon(datas);
            var icons = group.TotalIcons;

            for (int i = 0; i < icons.Count; i++)
            {
                SpeedUpItem icon = icons[i] as SpeedUpItem;
                IconData icondata = icons[i].data as IconData;
                icon.Item_Id = (int) icondata.Data;
                // The first icon, which has the lowest Value after sorting, is selected by
                // default.
                icon.Selected = (i == 0 ? true : false);
                if (i == 0)
                    selectedItem = icon.Item_Id;
                icon.OnSelectedDelegate = OnItemClickHandler;
                if (!speedUpItems.ContainsKey(icon.Item_Id))
                {
                    speedUpItems.Add(icon.Item_Id, icon);
                }
            }


            // Selecting runs CalcItem with needClear, so the count starts at MaxCount for the
            // default item.
            OnItemClickHandler(selectedItem);
            NGUITools.SetActive(scroll.gameObject, true);
            Utils.ExecuteInSecs(0.002f, () =>
            {
                scroll.ResetPosition();
            });

            // Sets the scroll arrows for the new content without waiting for a drag.
            onDragFinished();
        }
        else
        {

            string tip = ScriptLocalization.Get("speedup_no_one_itemtip", true);
            NGUITools.SetActive(normalatip.gameObject, true);
            NGUITools.SetActive(countContent, false);
            NGUITools.SetActive(useButton.gameObject, false);
            // With no items, every handler is removed and only SecondHanlder is added back. From
            // then on, only the time bar refreshes. Item updates and the auto-close on expiry no
            // longer run.
            RemoveEventHandler();
            Oscillator.Instance.secondEvent += SecondHanlder;
        }
    }

    private void SecondHanlder(int time)
    {
        RefreshTimeBar();
    }

    void OnItemClickHandler(int item_id)
    {
        var icons = group.TotalIcons;


        selectedItem = item_id;
        for (int i = 0; i < icons.Count; i++)
        {
            SpeedUpItem icon = icons[i] as SpeedUpItem;

            IconData icondata = icons[i].data as IconData;
            icon.Item_Id = (int) icondata.Data;
            // Re-reads each icon's id from its data and marks only the clicked one as selected.
            icon.Selected = (icon.Item_Id == item_id ? true : false);
        }

        RefreshTimeBar();
        // Resets the count to the maximum for the new item and plays the count animation. autoCalc
        // is then turned back on so ticks keep the count current.
        CalcItem(true, true);
        autoCalc = true;
    }

    void OnFree()
    {
        NGUITools.SetActive(countContent, false);
        // Reached when remaining time is 0 or less. The count controls are hidden and the button
        // becomes a free action.
        buttonLabel.text = ScriptLocalization.Get("id_upcase_free", true);
    }

    void RefreshTimeBar()
    {
        JobHandle job = JobManager.Instance.GetJob(m_JobId);
        if (job != null)
        {
            // Progress is the elapsed share of the job. For example, 300 s left of 1200 s gives 1
            // - 0.25 = 0.75.
            float p = (float) job.LeftTime() / (float) job.Duration();
            p = 1 - p;
            timeProgress.value = p;
            timeprogressLabel.text = Utils.FormatTime1(job.LeftTime());
        }
        else if (m_JobId == -1)
        {
            // With no job, only the dungeon cooldown is handled here. Other types leave time and
            // maxTimer at 0.
            int time = 0;
            int maxTimer = 0;
            switch (speedupType)
            {
                case ItemBag.ItemType.dungeon_cd_speedup:
                    DragonKnightData d = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
                    if (d != null && d.CurrentDungeonEndTime > NetServerTime.inst.ServerTimestamp)
                    {
                        time = d.CurrentDungeonEndTime - NetServerTime.inst.ServerTimestamp;
                        // For example, an end time of 1000, server time of 700 and last open of
                        // 400 give time 300 and maxTimer 600, which puts the bar at 0.5.
                        maxTimer = d.CurrentDungeonEndTime - d.LastOpenDungeonTime;
                    }
                    break;
            }

            timeProgress.value = 1 - (time / (float) maxTimer);
            timeprogressLabel.text = Utils.FormatTime1(time);
            
        }

        // The free-time label shows only for timer types where CanFreeSpeedup holds, and only when
        // the city grants some free time.
        NGUITools.SetActive(freetimeLabel.gameObject, GetFreeTime() > 0);
        freetimeLabel.text = Utils.FormatTime1(GetFreeTime());
    }

    int GetFreeTime()
    {
        // Free time counts only for construct, upgrade and destruct timers. Every other timer gets
        // 0.
        return CanFreeSpeedup() ? CityManager.inst.GetFreeSpeedUpTime() : 0;
    }

    int GetRemainTime()
    {
        JobHandle job = JobManager.Instance.GetJob(m_JobId);

        if (job != null)
        {
            if (CanFreeSpeedup())
            {
                // Subtracts the free allowance, so the items only need to cover the rest. For
                // example, 400 s left with 300 s free gives 100. The result can be 0 or negative,
                // and callers treat that as free.
                int time = job.LeftTime() - GetFreeTime();
                return time;
            }
            else
            {
                return job.LeftTime();
            }
        }
        else if (m_JobId == -1)
        {
            switch (speedupType)
            {
                case ItemBag.ItemType.dungeon_cd_speedup:
                    DragonKnightData d = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
                    if (d != null && d.CurrentDungeonEndTime > NetServerTime.inst.ServerTimestamp)
                    {
                        // For the job-less dungeon cooldown, the remaining time is seconds until
                        // the dungeon end time. Any other case falls through to 0.
                        return d.CurrentDungeonEndTime - NetServerTime.inst.ServerTimestamp;
                    }
                    break;
            }
        }

        return 0;
    }

    public void UseFree()
    {
        JobHandle job = JobManager.Instance.GetJob(m_JobId);

        long tarId = m_JobId;

        if (job != null && CanFreeSpeedup())
        {
            int time = job.LeftTime() - GetFreeTime();
            // Triggers the building's own free button only when the free allowance covers the
            // whole remaining time. The popup closes in every case.
            if (time <= 0)
            {
                CityTimerbar bar = mTarBC.GetComponentInChildren<CityTimerbar>();
                if (null != bar)
                {
                    bar.OnFreeBtnPressed();
                }
            }
        }

        OnCloseHandler();
    }


    #region UseInfo

    List<IconData> GetIconDatas()
    {
        var icondatas = new List<IconData>();
        var itemdatas = ItemBag.Instance.GetSpeedUpItems();
        // General speed-ups plus those matching the job's item type. When common speed-ups are not
        // allowed, the general list is emptied before the type-specific items are appended.
        var speedItems = ItemBag.Instance.GetSpeedUpItemsByType(this.ItemType);

        if (!canUseCommonSpeedup)
        {
            itemdatas.Clear();
        }

        if (speedItems != null)
        {
            itemdatas.AddRange(speedItems);
        }


        // Sorted ascending by static Value, so smaller items come first and the first one becomes
        // the default selection.
        itemdatas.Sort(CompareItem);
        for (int i = 0; i < itemdatas.Count; i++)
        {
            icondatas.Add(GetIconData(itemdatas[i]));
        }

        return icondatas;
    }

    ItemBag.ItemType ItemType
    {
        get
        {
            // Stays Invalid for job events not listed, and for training jobs without a
            // troop_class.
            ItemBag.ItemType itype = ItemBag.ItemType.Invalid;
            JobHandle job = JobManager.Instance.GetJob(m_JobId);

            if (job != null)
            {
                JobEvent jevent = job.GetJobEvent();
                switch (jevent)
                {
                    case JobEvent.JOB_HEALING_TROOPS:
                        itype = ItemBag.ItemType.healing_speedup;
                        break;
                    case JobEvent.JOB_RESEARCH:
                        itype = ItemBag.ItemType.research_speedup;
                        break;
                    case JobEvent.JOB_TRAIN_TROOP:
                    {
                        Hashtable data = job.Data as Hashtable;
                        if (data != null)
                        {
                            string troop_id = string.Empty;
                            string troop_class = string.Empty;
                            if (data.ContainsKey("troop_class"))
                            {
                                troop_class = data["troop_class"].ToString();
                            }

                            if (!string.IsNullOrEmpty(troop_class))
                            {
                                var StatisticsData = ConfigManager.inst.DB_Unit_Statistics.GetData(troop_class);
                                // A troop class whose statistics type is "trap" uses trap
                                // speed-ups. Any other class found, including one with no
                                // statistics record, uses training speed-ups.
                                if (StatisticsData != null && StatisticsData.Type == "trap")
                                {
                                    itype = ItemBag.ItemType.trap_speedup;
                                }
                                else
                                {
                                    itype = ItemBag.ItemType.training_speedup;
                                }
                            }
                        }

                        break;
                    }

                    case JobEvent.JOB_BUILDING_CONSTRUCTION:
                        itype = ItemBag.ItemType.building_speedup;
                        break;
                    case JobEvent.JOB_FORGE:
                    case JobEvent.JOB_DK_FORGE:
                        itype = ItemBag.ItemType.forge_speedup;
                        break;

                    default:
                        break;
                }
            }
            else if (m_JobId == -1)
            {
                // Without a job, the caller-supplied speedupType picks the items.
                itype = this.speedupType;
            }

            return itype;
        }
    }

    IconData GetIconData(ConsumableItemData itemdata)
    {
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemdata.internalId);
        // The icon shows the name and held quantity. Data keeps the item id, which
        // FirstInsterItems and OnItemClickHandler cast back to int.
        return new IconData(info.ImagePath, new string[] {info.LocName, itemdata.quantity.ToString()})
        {Data = itemdata.internalId};
    }

    int CompareItem(ConsumableItemData source, ConsumableItemData target)
    {
        ItemStaticInfo a = ConfigManager.inst.DB_Items.GetItem(source.internalId);
        ItemStaticInfo b = ConfigManager.inst.DB_Items.GetItem(target.internalId);

        // Orders items ascending by their Value.
        return a.Value.CompareTo(b.Value);
    }


    public void UseItem()
    {
        int time = GetRemainTime();
        if (time > 0)
        {
            // Nothing is sent for a zero count.
            if (UseCount == 0)
                return;

            Hashtable postData = new Hashtable();

            JobHandle job = JobManager.Instance.GetJob(m_JobId);

            long tarId = 0;

            if (job != null)
            {
                // Prefers the server's job id and falls back to the local id when the server id is
                // 0. The job-less path sends -1.
                tarId = job.ServerJobID;

                if (tarId == 0)
                {
                    tarId = m_JobId;
                }
            }
            else if (m_JobId == -1)
            {
                tarId = m_JobId;
            }

            postData["job_id"] = tarId;
            postData["type"] = speedupType.ToString();

            int item_count = ItemBag.Instance.GetItemCount(selectedItem);

            // Never requests more than is held. If the bag has fewer items than UseCount, it
            // spends what is held.
            if (item_count >= UseCount)
            {
                // After the server responds, UpdateUI rebuilds the list with the new quantities,
                // or closes the popup if the job has ended.
                ItemBag.Instance.UseItem(selectedItem, UseCount, postData, (arg1, arg2) => { UpdateUI(); });
            }
            else
            {
                ItemBag.Instance.UseItem(selectedItem, item_count, postData, (arg1, arg2) => { UpdateUI(); });
            }
        }
        else
        {
            OnFree();
        }
    }

    #endregion

    void OnDestroy()
    {
        // Lets late callbacks see that the object is gone, so UpdateUI closes instead of
        // rebuilding.
        _destroy = true;
    }

    void UpdateUI()
    {
        if (_destroy || !IsCurrentJobValid())
        {
            OnCloseHandler();
            return;
        }

        Clear();
        FirstInsterItems();
    }

    bool IsCurrentJobValid()
    {
        JobHandle job = JobManager.Instance.GetJob(m_JobId);
        // The job counts as ended only when its handle is gone and the popup is not on the
        // job-less path.
        if (job == null && m_JobId != -1)
        {
            return false;
        }

        return true;
    }

    void OnDataChangeHandler(int item_id)
    {
        ConsumableItemData itemdata = DBManager.inst.DB_Item.Get(item_id);
        int count = ItemBag.Instance.GetItemCount(item_id);
        // Updates the quantity label of an item still held, if it has an icon. Items that reach
        // zero are handled by OnRemoveItemHandler instead.
        if (itemdata != null && count > 0)
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(item_id);
            if (speedUpItems.ContainsKey(item_id))
            {
                speedUpItems[item_id].SetData(info.ImagePath,
                    new string[] {info.LocName, ItemBag.Instance.GetItemCount(item_id).ToString()});
            }

            RefreshTimeBar();
        }
    }

    void OnSecondeHandler(int time)
    {
        RefreshTimeBar();
        if (autoCalc)
            UseCount = GetUseCount();

        int remainTime = GetRemainTime();

        // Closes the popup once the items or free time have nothing left to cover.
        if (remainTime <= 0)
        {
            OnCloseHandler();
        }

        UpdateArtifactInfo();
    }

    public void OnTextInputChange()
    {
        if (selectedItem <= 0) return;
        int value = 1;
        // Empty or unparsable input counts as 1.
        if (inputLabel.value != string.Empty && !int.TryParse(inputLabel.value, out value))
        {
            value = 1;
        }

        autoCalc = false;
        int remainTime = GetRemainTime();
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
        int maxNum = Require;
        int count = MaxCount;

        // Clamps to MaxCount and sets the slider to match. For example, 3 of a maximum of 5 puts
        // the slider at 0.6.
        value = Mathf.Min(value, count);
        float sliderValue = (float) value / count;
        if (sliderValue > 1)
        {
            sliderValue = 1;
        }

        if (autoFixProgressBar)
		{
			countProgress.value = sliderValue;
		}

        inputLabel.value = value.ToString();

        // Shows the time that this many items would remove.
        int time = (int) (item.Value*value);
        normalTime.text = Utils.FormatTime1(time);
    }

    int Require
    {
        get
        {
            int remainTime = GetRemainTime();
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
            // Counts how many items fit in the remaining time, rounding down. If none fit, one
            // item is still required.
            int maxNum = (int) (remainTime / item.Value);

            if (maxNum == 0)
                return 1;

            bool isLack = false;

            // Param1 "0" rounds up to cover a leftover. For example, 3700 s left with a Value of
            // 3600 gives 1, and the 100 s remainder raises it to 2. With any other Param1 it stays
            // 1.
            if ((remainTime%item.Value) > 0 && item.Param1 == "0")
            {
                isLack = true;
            }

            if (isLack)
                maxNum++;
            return maxNum;
        }
    }

    public void OnProgressBarChange()
    {
        if (selectedItem <= 0)
            return;

        autoCalc = false;
        float sliderValue = countProgress.value;

        int count = ItemBag.Instance.GetItemCount(selectedItem);
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
        int remainTime = GetRemainTime();

        int maxCount = MaxCount;
        // Snaps the slider to a whole count. For example, 0.62 × 5 = 3.1 rounds to 3, and the
        // slider is reset to 0.6.
        int targetCount = (int) Math.Round((sliderValue*maxCount));

        int time = (int) (item.Value*targetCount);

        if (autoFixProgressBar)
		{
        	countProgress.value = (float)targetCount/maxCount;
		}

        normalTime.text = Utils.FormatTime1(time);

        inputLabel.value = targetCount.ToString();
        // Writes the field directly, so the UseCount setter's CalcItem does not run and reset the
        // slider again.
        _useCount = targetCount;
    }

    int GetUseCount()
    {
        if (selectedItem <= 0)
            return 0;

        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
        int count = ItemBag.Instance.GetItemCount(selectedItem);
        int remainTime = GetRemainTime();
        int maxCount = Require;
        // The suggested count is the number of items needed, capped by how many are held. It is 0
        // when nothing is selected.
        maxCount = Mathf.Min(count, maxCount);

        return maxCount;
    }

    int MaxCount
    {
        get
        {
            int remainTime = GetRemainTime();
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(selectedItem);
            int Max = Require;
            int Max1 = ItemBag.Instance.GetItemCount(selectedItem);

            // The upper bound for every count control: the smaller of the items needed and the
            // items held.
            return Mathf.Min(Max, Max1);
        }
    }


    void CalcItem(bool needClear = false, bool playAnimation = false)
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(selectedItem);

        int remainTime = GetRemainTime();

        if (remainTime <= 0)
        {
            OnFree();
            return;
        }

        buttonLabel.text = ScriptLocalization.Get("id_uppercase_use", true);
        int count = ItemBag.Instance.GetItemCount(selectedItem);
        int maxCount = MaxCount;
        if (needClear)
        {
            // Used by item selection to start at the maximum. Other calls keep the current count.
            _useCount = maxCount;
        }

        // The display uses the count from before it is capped to the held quantity.
        maxCount = _useCount;

        if (_useCount > count)
        {
            _useCount = count;
        }

        // For example, a count of 2 with a MaxCount of 4 puts the slider at 0.5, capped at 1.
        float sliderValue = (float) maxCount/MaxCount;
        if (sliderValue > 1)
        {
            sliderValue = 1;
        }

        if (autoFixProgressBar)
        {
        	countProgress.value = sliderValue;
        }

        inputLabel.value = maxCount.ToString();

        int time = (int) (item.Value*maxCount);
        normalTime.text = Utils.FormatTime1(time);

        if (m_JobId == -1)
        {
            // On the job-less path, items with Param1 "1" hide the time figures.
            NGUITools.SetActive(normalTime.gameObject, item.Param1 != "1");
            NGUITools.SetActive(timeTip.gameObject, item.Param1 != "1");
        }
        if (playAnimation || autoCalc)
            PlayAnimation();
    }


    void PlayAnimation()
    {
        if (!init)
        {
            // The first call only arms the flag, so the popup's initial fill does not animate.
            init = true;
            return;
        }

        animation.Play();
    }


    #region Handler

    void RemoveEventHandler()
    {
        // Skips the oscillator when it is no longer available. Both second-tick handlers are
        // removed, because either one may be subscribed.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondeHandler;
            Oscillator.Instance.secondEvent -= SecondHanlder;
        }

        DB.DBManager.inst.DB_Item.onDataUpdated -= OnDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnRemoveItemHandler;
        scroll.onDragFinished -= onDragFinished;
    }

    private void onDragFinished()
    {
        Vector2 size = Utils.GetScrollViewCurrentContentSize(scroll);
        var m_Bounds = scroll.bounds;
        float offsetX = m_Bounds.max.x - m_Bounds.min.x;

        NGUITools.SetActive(left.gameObject, false);
        NGUITools.SetActive(right.gameObject, false);

        float tSize = Utils.GetScrollViewSize(scroll);
        // Arrows appear only when the content is wider than the view. The left arrow depends on
        // the x component of the current content size, and the right arrow on the y component.
        if (offsetX > tSize)
        {
            if (size.x > 0.001f)
            {
                NGUITools.SetActive(left.gameObject, true);
            }

            if (size.y > 0.001f)
            {
                NGUITools.SetActive(right.gameObject, true);
            }
        }
    }

    void OnRemoveItemHandler(int item_id)
    {
        // Any removal rebuilds the whole list, or closes the popup if the job has ended.
        UpdateUI();
    }

    void AddEventHandler()
    {
        // Paired with RemoveEventHandler, which OnHide and the empty-list branch call.
        scroll.onDragFinished += onDragFinished;
        Oscillator.Instance.secondEvent += OnSecondeHandler;
        DB.DBManager.inst.DB_Item.onDataUpdated += OnDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataRemoved += OnRemoveItemHandler;
    }

    public void OnCloseHandler()
    {
        // Closes this popup by its ID through the UI manager.
        UIManager.inst.ClosePopup(ID, null);
    }

    #endregion
}
