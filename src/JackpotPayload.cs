/*
 * Holds the jackpot state shared by the game as a lazily created singleton. Decode parses the
 * jackpot server response into meter values and a winner ranking, keeps the raw table as a cache,
 * and raises onJackpotDataUpdated for listeners such as the jackpot dialog. RequestServerData
 * fetches that response through MessageHub and feeds it to Decode. ShowCurrentJackpot and
 * ShowJackpotRollDown animate a label through a single counter coroutine, so starting one stops
 * the other. A roll-down event temporarily sets the current jackpot to the reward amount, and
 * UpdateDataByCache re-decodes the cache with the event cleared to restore the normal values.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;

public class JackpotPayload
{
    /// <summary>
    /// Keys of the server table read by Decode; the top1 keys further down are read from each entry
    /// of the winner list.
    /// </summary>
    const string JACKPOT_BASE_KEY = "base_gold";
    const string JACKPOT_CURRENT_KEY = "jackpot_gold";
    const string JACKPOT_REWARD_KEY = "reward_gold";
    public const string JACKPOT_TOP1_KEY = "top1_list";
    public const string JACKPOT_TYPE_KEY = "type";

    /// <summary>
    /// Event type values found under the type key; -1 means no event.
    /// </summary>
    public const int JACKPOT_EVENT_NONE = -1;
    public const int JACKPOT_EVENT_ROLL_DOWN = 3;

    const string JACKPOT_TOP1_NAME = "name";
    const string JACKPOT_TOP1_ALLIANCE_NAME = "acronym";
    const string JACKPOT_TOP1_PORTRAIT_NAME = "portrait";
    const string JACKPOT_TOP1_IMAGE_NAME = "icon";
    const string JACKPOT_TOP1_UID_KEY = "uid";
    const string JACKPOT_TOP1_KINGDOM_ID_KEY = "world_id";
    const string JACKPOT_TOP1_TIMESTAMP_KEY = "jackpot_time";
    const string JACKPOT_TOP1_AMOUNT_KEY = "gold";

    public float IntervalRequestTime
    {
        get { return (this.intervalRequestTime); }
    }

    /// <summary>
    /// Seconds between the two most recent decodes; the first decode reports intervalRequestTime
    /// instead.
    /// </summary>
    public int IntervalUpdateTime
    {
        get { return (this.intervalUpdateTime); }
    }

    public long IntervalUpdateJackpot
    {
        get { return (this.intervalUpdateJackpot); }
    }

    public long CurrentJackpot
    {
        get { return (this.currentJackpot); }
        set { this.currentJackpot = value; }
    }

    public long BaseJackpot
    {
        get { return (this.baseJackpot); }
        set { this.baseJackpot = value; }
    }

    public long RewardJackpot
    {
        get { return (this.rewardJackpot); }
        set { this.rewardJackpot = value; }
    }

    public List<JackpotRankInfo> JackpotRankInfoList
    {
        get
        {
            // Each read sorts the stored list in place by winTime, newest first, so callers and
            // later reads see that order.
            jackpotRankInfoList.Sort((a, b) => { return b.winTime.CompareTo(a.winTime); });
            return (this.jackpotRankInfoList);
        }
    }

    public List<JackpotRankInfo> LastJackpotRankInfoList
    {
        get { return (this.lastJackpotRankInfoList); }
        set { this.lastJackpotRankInfoList = value; }
    }

    public bool NeedRefreshRankContent
    {
        get
        {
            // True when any current winner, matched by uid and winTime, is missing from the
            // previous list; false when there is no current ranking or no previous list.
            if (HasJackpotRankInfo && lastJackpotRankInfoList != null)
            {
                for (int i = 0; i < jackpotRankInfoList.Count; i++)
                {
                    var needToRefresh = lastJackpotRankInfoList.Find(x => x.winnerUid == jackpotRankInfoList[i].winnerUid
                    && x.winTime == jackpotRankInfoList[i].winTime);
                    if (needToRefresh == null) return true;
                }
            }
            return false;
        }
    }

    public bool HasJackpotRankInfo
    {
        get { return (this.jackpotRankInfoList != null && this.jackpotRankInfoList.Count > 0) ? true : false; }
    }

    // Base jackpot config:
    public ItemStaticInfo BaseRewardInfo
    {
        get
        {
            // Reads the item key from the game config entry jackpot_base_reward_id; returns null
            // when the entry or the item is missing.
            GameConfigInfo jackPotItem = ConfigManager.inst.DB_GameConfig.GetData("jackpot_base_reward_id");
            if (jackPotItem != null)
            {
                ItemStaticInfo jackPotItemData = ConfigManager.inst.DB_Items.GetItem(jackPotItem.ValueString);
                return jackPotItemData;
            }
            return null;
        }
    }

    public int BaseRewardCount
    {
        get
        {
            // Returns 0 when the config entry is missing.
            GameConfigInfo jackPotItem = ConfigManager.inst.DB_GameConfig.GetData("jackpot_base_reward_value");
            if (jackPotItem != null)
            {
                return jackPotItem.ValueInt;
            }
            return 0;
        }
    }
    /// <summary>
    /// Divisor used in ShowCurrentJackpot: a normal count-up takes about intervalUpdateTime / 20
    /// seconds.
    /// </summary>
    private float delayTimeFactor = 20f;
    /// <summary>
    /// Last table passed to Decode, reused by UpdateDataByCache.
    /// </summary>
    private Hashtable cacheJackpotData = new Hashtable();
    /// <summary>
    /// Seconds reported as the update interval on the first decode.
    /// </summary>
    private float intervalRequestTime = 600.0f;
    private int updateTime;
    private int intervalUpdateTime;
    private long updateJackpot;
    private long intervalUpdateJackpot;
    private long currentJackpot;
    private long baseJackpot;
    private long rewardJackpot;
    private List<JackpotRankInfo> jackpotRankInfoList = new List<JackpotRankInfo>();
    private List<JackpotRankInfo> lastJackpotRankInfoList = new List<JackpotRankInfo>();
    private Coroutine coroutine;
    private Coroutine jackpotCounterCoroutine;
    /// <summary>
    /// Value currently shown on the meter label; moves up toward currentJackpot or down to zero in
    /// steps.
    /// </summary>
    private long jackpotCounter;

    private static JackpotPayload instance;
    public static JackpotPayload Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new JackpotPayload();
            }
            return instance;
        }
    }

    public void Decode(Hashtable data)
    {
        if (data == null)
        {
            return;
        }

        // The whole table is cached, including its type field, before any parsing.
        cacheJackpotData = data;

        // Base and current amounts keep their old values when their keys are absent, but the
        // reward amount falls back to 0.
        if (data[JACKPOT_BASE_KEY] != null)
        {
            DatabaseTools.UpdateData(data, JACKPOT_BASE_KEY, ref this.baseJackpot);
        }

        if (data[JACKPOT_CURRENT_KEY] != null)
        {
            DatabaseTools.UpdateData(data, JACKPOT_CURRENT_KEY, ref this.currentJackpot);
        }

        if (data[JACKPOT_REWARD_KEY] != null)
        {
            DatabaseTools.UpdateData(data, JACKPOT_REWARD_KEY, ref this.rewardJackpot);
        }
        else
        {
            rewardJackpot = 0;
        }

        int eventType = JACKPOT_EVENT_NONE;
        if (data[JACKPOT_TYPE_KEY] != null)
        {
            DatabaseTools.UpdateData(data, JACKPOT_TYPE_KEY, ref eventType);
            // On a roll-down, the meter is driven by the reward amount instead of jackpot_gold.
            if (eventType == JACKPOT_EVENT_ROLL_DOWN)
            {
                this.currentJackpot = this.rewardJackpot;
            }
        }
        
        // The previous ranking is copied before clearing, so NeedRefreshRankContent can compare
        // the two; on a roll-down or without a winner list, the current ranking stays empty.
        this.lastJackpotRankInfoList = new List<JackpotRankInfo>(jackpotRankInfoList.ToArray());
        this.jackpotRankInfoList.Clear();
        ArrayList top1List = new ArrayList();
        if (data[JACKPOT_TOP1_KEY] != null && eventType != JACKPOT_EVENT_ROLL_DOWN)
        {
            DatabaseTools.CheckAndParseOrgData(data[JACKPOT_TOP1_KEY], out top1List);
            if (top1List != null && top1List.Count > 0)
            {
                for (int i = 0; i < top1List.Count; i++)
                {
                    Hashtable top1Hash = top1List[i] as Hashtable;
                    if (top1Hash != null)
                    {
                        string top1Name = string.Empty;
                        string top1AllianceName = string.Empty;
                        string top1Portrait = "0";
                        string top1Image = string.Empty;
                        int top1Uid = 0, top1Ts = 0, top1KingdomId = 0;
                        long top1Amount = 0;

                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_NAME, ref top1Name);
                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_ALLIANCE_NAME, ref top1AllianceName);
                        // Each field keeps its default when missing; the portrait defaults to "0".
                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_PORTRAIT_NAME, ref top1Portrait);
                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_IMAGE_NAME, ref top1Image);
                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_UID_KEY, ref top1Uid);
                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_KINGDOM_ID_KEY, ref top1KingdomId);
                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_AMOUNT_KEY, ref top1Amount);
                        DatabaseTools.UpdateData(top1Hash, JACKPOT_TOP1_TIMESTAMP_KEY, ref top1Ts);

                        JackpotRankInfo jri = new JackpotRankInfo()
                        {
                            winner = top1Name,
                            winnerAllianceAcronym = top1AllianceName,
                            winnerPortrait = top1Portrait,
                            winnerImage = top1Image,
                            winnerUid = top1Uid,
                            winnerKingdom = top1KingdomId,
                            winGoldAmount = top1Amount,
                            winTime = top1Ts
                        };
                        this.jackpotRankInfoList.Add(jri);
                    }
                }
            }
        }

        // The first decode uses intervalRequestTime (600 s), while later ones measure seconds
        // since the previous decode. Jackpot growth is 0 on the first decode and otherwise the
        // rise since last time, clamped at 0.
        this.intervalUpdateTime = this.updateTime == 0 ? (int)this.intervalRequestTime : NetServerTime.inst.ServerTimestamp - this.updateTime;
        this.intervalUpdateJackpot = this.updateJackpot == 0 ? this.updateJackpot : this.currentJackpot - this.updateJackpot;
        if (this.intervalUpdateJackpot < 0) this.intervalUpdateJackpot = 0;
        // These snapshots are the baseline for the next decode's intervals.
        this.updateTime = NetServerTime.inst.ServerTimestamp;
        this.updateJackpot = this.currentJackpot;

        // Listeners are called after all fields are updated, with the raw table.
        if (onJackpotDataUpdated != null)
        {
            onJackpotDataUpdated(data);
        }
    }

    public void Initialize()
    {
        // Passing null uses the loader path, which decodes on success without any caller callback.
        RequestServerData(null);

        StopCoroutine(this.coroutine);
    }

    public void Dispose()
    {
        StopCoroutine(this.coroutine);
        StopCoroutine(this.jackpotCounterCoroutine);
    }

    public void RequestServerData(Action<bool, object> callback)
    {
        if (callback != null)
        {
            // With a callback, the request goes through SendRequest and the callback runs after a
            // successful decode; it also runs on failure, with ret false.
            MessageHub.inst.GetPortByAction("jackpot:getJackpotInfo").SendRequest(null, (bool ret, object data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            }, true);
        }
        else
        {
            MessageHub.inst.GetPortByAction("jackpot:getJackpotInfo").SendLoader(null, (bool ret, object data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }
            }, false, false);
        }
    }

    /// <summary>
    /// A roll-down lasts about 4.5 s, stepping every 0.1 s.
    /// </summary>
    private float rollingDownUpdateTime = 4.5f;
    private float rollingDownUpdateRate = 0.1f;
    public void ShowCurrentJackpot(UILabel jackpotText, bool slam = true, float rollupTime = 0.0f)
    {
        // deltaTime is the jackpot amount still to count, not a time.
        float deltaTime = this.currentJackpot - this.jackpotCounter;
        // The label jumps straight to currentJackpot when slam is set, the counter is already at
        // or above it, or no interval is known.
        if (this.intervalUpdateTime <= 0 || deltaTime <= 0 || slam)
        {
            jackpotCounter = currentJackpot;
            jackpotText.text = currentJackpot.ToString();
        }
        else if (this.intervalUpdateTime > 0)
        {
            // Without rollupTime the counter steps by 1 every intervalUpdateTime / 20 / delta
            // seconds, so it covers the gap in intervalUpdateTime / 20 seconds: 600 s and a gap of
            // 300 give 0.1 s per step, 30 s in total. With rollupTime the tick is 0.1 s and the
            // step is floor(delta / (rollupTime / 0.1)), so 300 over 4.5 s gives steps of 6.
            float updateTime = this.intervalUpdateTime / this.delayTimeFactor / deltaTime;
            int deltaJackpot = 1;
            if (rollupTime > 0.0f)
            {
                updateTime = 0.1f;
                deltaJackpot = (int)Mathf.Floor(deltaTime / (rollupTime / updateTime));
                if (deltaJackpot < 1) deltaJackpot = 1;
            }
            
            jackpotText.text = jackpotCounter.ToString();
            // Any earlier meter animation is stopped before the new one is registered.
            StopCoroutine(this.jackpotCounterCoroutine);
            jackpotCounterCoroutine = Utils.ExecuteInIntervalTime(updateTime, () =>
            {
                jackpotCounter += deltaJackpot;
                // The counter is clamped so it never passes currentJackpot.
                if (jackpotCounter > currentJackpot)
                {
                    jackpotCounter = currentJackpot;
                }
                if (jackpotText != null)
                {
                    jackpotText.text = jackpotCounter.ToString();
                }
            });
        }
    }

    public void ShowJackpotRollDown(UILabel jackpotText, Action onFinished)
    {
        // No reward means no animation, and onFinished runs immediately.
        if (rewardJackpot <= 0)
        {
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }

        jackpotCounter = rewardJackpot;
        jackpotText.text = jackpotCounter.ToString();

        float deltaTime = rewardJackpot;
        // The step size spreads the reward over 45 ticks: a reward of 9000 drops by 200 every 0.1
        // s, with a minimum of 1 per tick.
        int deltaJackpot = (int)(deltaTime / (this.rollingDownUpdateTime / this.rollingDownUpdateRate));
        if (deltaJackpot < 1) deltaJackpot = 1;
        StopCoroutine(this.jackpotCounterCoroutine);
        jackpotCounterCoroutine = Utils.ExecuteInIntervalTime(this.rollingDownUpdateRate, () =>
        {
            jackpotCounter -= deltaJackpot;
            // At zero the animation stops itself and calls onFinished once.
            if (jackpotCounter <= 0)
            {
                jackpotCounter = 0;
                StopCoroutine(this.jackpotCounterCoroutine);
                jackpotCounterCoroutine = null;
                if (onFinished != null)
                {
                    onFinished();
                }
                return;
            }
            if (jackpotText != null)
            {
                jackpotText.text = jackpotCounter.ToString();
            }
        });
    }

    public void UpdateDataByCache()
    {
        int type = JACKPOT_EVENT_NONE;
        if (cacheJackpotData != null)
        {
            DatabaseTools.UpdateData(cacheJackpotData, JACKPOT_TYPE_KEY, ref type);
            // Only a cached roll-down is re-decoded; its type is set to -1 in the cache so the
            // next decode restores jackpot_gold and parses the winner list.
            if (type == JACKPOT_EVENT_ROLL_DOWN)
            {
                cacheJackpotData[JACKPOT_TYPE_KEY] = JACKPOT_EVENT_NONE;
                Decode(cacheJackpotData);
            }
        }
    }

    public void StopUpdateJackpotMeter()
    {
        StopCoroutine(this.jackpotCounterCoroutine);
    }

    private void StopCoroutine(Coroutine cor)
    {
        if (cor != null)
        {
            Utils.StopCoroutine(cor);
            cor = null;
        }
    }

    #region Event Handle
    /// <summary>
    /// Raised at the end of each Decode with the decoded table.
    /// </summary>
    public System.Action<Hashtable> onJackpotDataUpdated;

    #endregion
}
