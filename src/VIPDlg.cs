/*
 * Dialog listing each VIP level from the player's current one up to the top as selectable entries.
 * It shows the selected level's stat bonuses, a points progress bar and the remaining VIP time.
 * OnOpen subscribes to player events and spawns the entries through RenderUI. UpdateUI reruns on
 * VIP stat or status changes, refreshing the bars and dropping entries below a newly reached
 * level. Update refreshes the timer every frame while shown is true, and OnClose unsubscribes and
 * returns the entries to PrefabManagerEx.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class VIPDlg : Dialog
{
    public UIProgressBar xpProgress;
    public UILabel xpProgressLabel;
    public UIProgressBar vipRemainingProgress;
    public UILabel vipRemainingLabel;
    public UILabel vipOnLabel;
    public UIButton vipOnButton;
    public UITable vipLevelTable;
    public GameObject vipLevelTemplate;

    public UILabel streakCount;
    public UILabel pointsEarnedTomorrow;

    public UITable statTable;
    public GameObject statBonusTemplate;
    /// <summary>
    /// Stat rows keyed by PropertyInternalID and reused across level selections, so each property
    /// gets one row.
    /// </summary>
    public Dictionary<int, VIPStatEntry> statBonuses = new Dictionary<int, VIPStatEntry>();

    /// <summary>
    /// Level entries keyed by VIP level; selectedVIPEntry is the highlighted key, 0 until the first
    /// selection.
    /// </summary>
    private Dictionary<int, VIPLevelUIEntry> vipLevelUIEntries = new Dictionary<int, VIPLevelUIEntry>();
    private int selectedVIPEntry;
    private bool shown = false;
    public void RenderUI()
    {
        ClearVipUIEntries();
        Dictionary<int, VIP_Level_Info> levelInfos = ConfigManager.inst.DB_VIP_Level.levelDatas;

        // The top level is included: at VIP level 3 with 10 levels, entries 3 to 10 are spawned.
        for (int i = PlayerData.inst.hostPlayer.VIPLevel; i <= levelInfos.Count; i++)
        {
            var obj = PrefabManagerEx.Instance.Spawn(vipLevelTemplate, vipLevelTable.gameObject.transform);
            var entry = obj.GetComponent<VIPLevelUIEntry>();
            entry.parentDlg = this;
            entry.SetActiveState(i == PlayerData.inst.hostPlayer.VIPLevel);
            entry.SetHighlighted(false);
            entry.SetLevel(i);
            vipLevelUIEntries.Add(i, entry);
            obj.SetActive(true);
        }
        vipLevelTable.repositionNow = true;
        UpdateUI();
    }

    public void UpdateUI()
    {
        int vipPoints = (int)PlayerData.inst.hostPlayer.VIPPoints;
        int vipLevel = PlayerData.inst.hostPlayer.VIPLevel;
        // The bar targets the next level's requirement, or the top level's own requirement once
        // reached; the fraction caps at 1.
        if(vipLevel < ConfigManager.inst.DB_VIP_Level.levelDatas.Count)
            vipLevel++;
        int vipMaxPoints = ConfigManager.inst.DB_VIP_Level.levelDatas[vipLevel].req_value_1;
        xpProgressLabel.text = string.Format("{0} / {1}", vipPoints, vipMaxPoints);
        float progress = vipPoints < vipMaxPoints ? (float)vipPoints / (float)vipMaxPoints : 1;
        xpProgress.value = progress;

        // Walks down from the level below the current one and stops at the first missing key.
        // After rising from 3 to 5, entries 4 and 3 are removed.
        for(int i = PlayerData.inst.hostPlayer.VIPLevel - 1; vipLevelUIEntries.ContainsKey(i); i--)
        {
            DestroyVIPUIEntry(i);
        }

        // Also true on the first render for any level above 0, since selectedVIPEntry starts at 0,
        // so the current level gets selected and its bonuses shown.
        if(selectedVIPEntry < PlayerData.inst.hostPlayer.VIPLevel)
            OnClickLevelEntry(PlayerData.inst.hostPlayer.VIPLevel);
        vipLevelUIEntries[PlayerData.inst.hostPlayer.VIPLevel].SetActiveState(true);
        streakCount.text = PlayerData.inst.hostPlayer.ConsecutiveLoginDays.ToString();
        pointsEarnedTomorrow.text = PlayerData.inst.hostPlayer.NextLoginBonus.ToString();
        UpdateTimer();
    }

    public void Update()
    {
        if (shown)
        {
            UpdateTimer();
        }
    }

    public void OnClickClose()
    {
        shown = false;
        UIManager.inst.CloseDlg();
    }

    public void OnClickInfo()
    {
        Debug.LogWarning("Info clicked");
    }

    public void OnClickLevelEntry(int level)
    {
        // The previous key may be 0 or an entry already destroyed, hence the check.
        if (vipLevelUIEntries.ContainsKey(selectedVIPEntry))
        {
            vipLevelUIEntries[selectedVIPEntry].SetHighlighted(false);
        }

        selectedVIPEntry = level;

        vipLevelUIEntries[selectedVIPEntry].SetHighlighted(true);
        VIP_Level_Info levelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[level];
        foreach (var effect in levelInfo.Effects)
        {
            int propertyInternalId = effect.PropertyInternalID;
            // A row is spawned only the first time a property appears; later selections overwrite
            // its data through SetData.
            if (!statBonuses.ContainsKey(propertyInternalId))
            {
                var obj = PrefabManagerEx.Instance.Spawn(statBonusTemplate, statTable.gameObject.transform);
                var entry = obj.GetComponent<VIPStatEntry>();
                statTable.repositionNow = true;
                statBonuses.Add(propertyInternalId, entry);
                obj.SetActive(true);
            }
            statBonuses[propertyInternalId].SetData(effect);
        }
    }

    public void OnClickVIPPointsNow()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.GOLD);
    }

    public void OnClickTurnOnVip()
    {
        UIManager.inst.OpenDlg("ItemStore/ItemStoreDlg",
            (UIControler.UIParameter)null, true, true, true);
    }

    private void OnPlayerVipChanged(Events.PlayerVIPStatusChanged obj)
    {
        UpdateUI();
    }

    private void OnPlayerStatChanged(Events.PlayerStatChangedArgs obj)
    {
        if (obj.Stat == Events.PlayerStat.VIP)
        {
            UpdateUI();
        }
    }

    private void RegisterEventListeners()
    {
        GameEngine.Instance.events.onPlayerStatChanged += OnPlayerStatChanged;
        GameEngine.Instance.events.onPlayerVipStatusChanged += OnPlayerVipChanged;
    }

    private void UnregisterEventListeners()
    {
        GameEngine.Instance.events.onPlayerStatChanged -= OnPlayerStatChanged;
        GameEngine.Instance.events.onPlayerVipStatusChanged -= OnPlayerVipChanged;
    }

    private void ClearVipUIEntries()
    {
        foreach (var vipLevelUIEntry in vipLevelUIEntries.Values)
        {
            vipLevelUIEntry.gameObject.name = vipLevelTemplate.name;
            PrefabManagerEx.Instance.Destroy(vipLevelUIEntry.gameObject);
        }

        vipLevelUIEntries.Clear();
    }

    private void DestroyVIPUIEntry(int key)
    {
        if (vipLevelUIEntries.ContainsKey(key))
        {
            vipLevelUIEntries[key].gameObject.name = vipLevelTemplate.name;
            PrefabManagerEx.Instance.Destroy(vipLevelUIEntries[key].gameObject);
            vipLevelUIEntries.Remove(key);
            vipLevelTable.repositionNow = true;
        }
    }


    private void UpdateTimer()
    {
        if (PlayerData.inst.hostPlayer.VIPActive)
        {
            long jobId = PlayerData.inst.hostPlayer.VipJobId;
            JobHandle job = JobManager.Instance.GetJob(jobId);
            int startTime = job.StartTime();
            int endTime = job.EndTime();
            float totalTimeInSeconds = (endTime - startTime);
            // Fraction of the VIP period still left. Example: start 1000, end 4600 and now 2800
            // give 1800 / 3600 = 0.5.
            vipRemainingProgress.value = (endTime - NetServerTime.inst.ServerTimestamp) / totalTimeInSeconds;
            vipOnLabel.text = ScriptLocalization.Get("vip_on", true);
            vipRemainingLabel.text = Utils.ConvertSecsToString(endTime - NetServerTime.inst.ServerTimestamp);
        }
        else
        {
            vipRemainingProgress.value = 0;
            vipOnLabel.text = ScriptLocalization.Get("vip_off", true);
            vipRemainingLabel.text = Utils.ConvertSecsToString(0);
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        shown = true;
        RegisterEventListeners();
        RenderUI();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Sets shown again when the dialog is shown without reopening, so Update resumes the
        // timer.
        shown = true;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        shown = false;
        UnregisterEventListeners();
        ClearVipUIEntries();
    }
}
