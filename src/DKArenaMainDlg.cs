/*
 * Drives the arena main dialog. Opening it sends a "dragonKnight:getDkArenaInfo" request, and the
 * reply fills the player's rank and the sorted top-ranked list, which UpdateUI then draws together
 * with the stored arena record. UpdateUI works out the attempt number for today and uses the cost
 * table to choose between the free and gold button groups, the button text and whether a
 * participation chest is offered. After the first load, a per-second tick keeps the countdown
 * current and a data-change hook keeps the reward badge current. Matching goes through checks on
 * the daily limit and the player's currency, then sends a match request; its reply can play a
 * reward animation before the dungeon is entered. Closing the dialog clears the open flag, removes
 * both handlers and releases the spawned list items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class DKArenaMainDlg : UI.Dialog
{
    public UILabel title;
    public UILabel remainTime;
    public UIGrid grid;
    public DKArenaPlayerItem playerItemPrefab;
    public UITexture userIcon;
    public UITexture titleIcon;
    public UILabel score;
    public UILabel rank;
    public UILabel currentTimes;
    public UILabel winTimes;
    public UILabel loseTimes;
    public UILabel winprecent;
    public UILabel buttonLabel;

    public GameObject chestBox;
    public UILabel chestLabel;
    public UIButton matchBt;
    public UIButton rankBt;
    public UIButton rewardBt;

    public UILabel goldLabel;
    public UILabel freeLabel;
    public GameObject freeGo;
    public GameObject goldGo;
    public UILabel skillReset;
    public GameObject hadReward;
    public UILabel rewardNum;

    /// <summary>
    /// Rank entries decoded from the server's "top_n" table, sorted by ascending rank, one row each
    /// in the grid.
    /// </summary>
    private List<DKArenaRankPlayerData> totalData = new List<DKArenaRankPlayerData>();
    /// <summary>
    /// Seconds left until the server day boundary, set in UpdateUI and counted down by Process; it
    /// is shown when the daily limit is hit.
    /// </summary>
    private int remainTimeValue;
    /// <summary>
    /// Set only when no opponent is pending and a participation reward is configured for this
    /// attempt; it makes the match reply play the reward animation and delay entry by two seconds.
    /// </summary>
    private bool needToShowReward = false;
    /// <summary>
    /// Every spawned row is kept here so Dispose can release it on close.
    /// </summary>
    private List<DKArenaPlayerItem> totalItems = new List<DKArenaPlayerItem>();

    /// <summary>
    /// The 1-based number of the next match today; it is the key into the participation cost and
    /// reward tables.
    /// </summary>
    private int _currentTime;

    private int _myRank;

    /// <summary>
    /// Guards OnLoadDataCallBack so a reply that arrives after closing does not touch the UI.
    /// </summary>
    private bool _isOpen;

    private void UpdateUI()
    {
        // Ranks above 2000 show "2000+", and a rank of zero or less (no rank parsed) shows the
        // no-rank notice.
        if (_myRank > 0)
        {
            if (_myRank > 2000)
            {
                rank.text = "2000+";
            }
            else
            {
                rank.text = _myRank.ToString();
            }
        }
        else
        {
            rank.text = Utils.XLAT("leaderboards_no_rank_notice");
        }
        title.text = Utils.XLAT("dragon_knight_pvp_arena_title");
        var userData = DBManager.inst.DB_DKArenaDB.GetCurrentData();

        // The reward badge stays hidden when nothing is claimable; OnDateChange repeats this step
        // on every data change.
        var rewardCount = userData.GetRewardCount();
        NGUITools.SetActive(hadReward, rewardCount > 0);
        rewardNum.text = rewardCount.ToString();

        var dkData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(PlayerData.inst.uid);
        var portraitName = dkData.Gender == DragonKnightGender.Male ? "dk_portrait_male" : "dk_portrait_female";
        BuilderFactory.Instance.HandyBuild(this.userIcon, "Texture/DragonKnight/Portrait/" + portraitName);
        score.text = userData.score.ToString();
        var titleStr = ConfigManager.inst.DB_DKArenaTitleReward.GetTitleImage(userData.score);
        BuilderFactory.Instance.Build(titleIcon, titleStr);
        var skillStr = "[u]" + Utils.XLAT("dragon_knight_uppercase_assign_skills") + "[/u]";
        skillReset.text = skillStr;
        currentTimes.text = userData.stageJoinTimes.ToString();
        winTimes.text = userData.stageWinTimes.ToString();
        loseTimes.text = userData.stageLoseTimes.ToString();
        winprecent.text = userData.StageWinPrecent*100 + "%";
        // Example: a server timestamp with remainder 3600 gives 86400 - 3600 = 82800 seconds left
        // in the day.
        remainTimeValue = 86400 - NetServerTime.inst.ServerTimestamp%86400;
        DrawPlayers();
        var totalTimes = ConfigManager.inst.DB_DKArenaParticipateReward.GetTotalTimes();
        // Example: two matches played today makes this attempt 3.
        _currentTime = userData.todayPvpTimes + 1;
        var cost = ConfigManager.inst.DB_DKArenaParticipateCost.GetByTime(_currentTime);
        var freeTime = ConfigManager.inst.DB_DKArenaParticipateCost.GetFreeTime();
        // With attempt 3 and 5 free attempts this builds "(3/5)", which is appended to the
        // find-opponent text.
        var costStr = "(" + _currentTime + "/" + freeTime + ")";
        if (cost != null)
        {
            Utils.SetPriceToLabel(goldLabel, cost.Cost);
        }
        // Attempts within the free count show the free group; later ones show the gold price
        // group.
        if (freeTime >= _currentTime)
        {
            NGUITools.SetActive(freeGo, true);
            NGUITools.SetActive(goldGo, false);
        }
        else
        {
            NGUITools.SetActive(freeGo, false);
            NGUITools.SetActive(goldGo, true);
        }
        // A missing cost row means no paid attempt exists for this number, so the free group is
        // forced on; this must come after the free/gold choice above to override it.
        if (cost == null)
        {
            NGUITools.SetActive(freeGo, true);
            NGUITools.SetActive(goldGo, false);
        }
        chestLabel.text = _currentTime + "/" + totalTimes;
        // A pending opponent turns the button into "continue", always shown as free, and leaves
        // the chest hidden because needToShowReward is cleared.
        if (userData.oppUid > 0) // 有可挑战对象
        {
            needToShowReward = false;
            freeLabel.text = Utils.XLAT("dragon_knight_pvp_arena_continue_button");
            buttonLabel.text = Utils.XLAT("dragon_knight_pvp_arena_continue_button");
            NGUITools.SetActive(freeGo, true);
            NGUITools.SetActive(goldGo, false);
        }
        else
        {
            if (cost == null)
            {
                // With no cost row the attempt counter is dropped from the button text.
                costStr = string.Empty;
            }
            var buttonText = Utils.XLAT("dragon_knight_pvp_arena_find_opponent_button") + costStr;
            buttonLabel.text = buttonText;
            freeLabel.text = buttonText;
            if (ConfigManager.inst.DB_DKArenaParticipateReward.GetReward(_currentTime)!=null)
            {
                needToShowReward = true;
                NGUITools.SetActive(chestBox, true);
            }
        }
        // CheckState runs last so an activity that has not started can override the chest and the
        // needToShowReward flag set above.
        RefreshTime();
        CheckState();
    }

    private void CheckState()
    {
        // Matching is possible only while the activity is running; otherwise the chest is hidden
        // and no reward animation is queued.
        matchBt.isEnabled = ActivityManager.Intance.dkArenaActivity.IsStart();
        if(!ActivityManager.Intance.dkArenaActivity.IsStart())
        {
            needToShowReward = false;
            NGUITools.SetActive(chestBox, false);
        }
    }

    private void ShowReward()
    {
        // Uses the attempt number from the last UpdateUI, so it shows the reward for the match
        // that was just requested.
        var id = _currentTime;
        var data = ConfigManager.inst.DB_DKArenaParticipateReward.GetRewardDetail(id);
        RewardsCollectionAnimator.Instance.Clear();
        if(data.Count > 0)
        {
            // The reward detail maps item id to count; each pair becomes one animated icon, and an
            // empty map plays nothing.
            foreach(var itemId in data.Keys)
            {
                var itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
                ItemRewardInfo.Data itemData = new ItemRewardInfo.Data();
                itemData.icon = itemInfo.ImagePath;
                itemData.count = data[itemId];
                RewardsCollectionAnimator.Instance.items.Add(itemData);
            }
            AudioManager.Instance.PlaySound("sfx_ui_signin", false);
            RewardsCollectionAnimator.Instance.CollectItems(false);
        }
    }

    public void OnViewRewardDetail()
    {
        var userData = DBManager.inst.DB_DKArenaDB.GetCurrentData();
        // Recomputes the attempt number from current data rather than reading the field, so it
        // stays correct even before UpdateUI has run.
        var _currentTime = userData.todayPvpTimes + 1;
        var data = ConfigManager.inst.DB_DKArenaParticipateReward.GetRewardDetail(_currentTime);
        RewardDetailPopUp.Parameter p = new RewardDetailPopUp.Parameter();
        p.items = data;
        p.title = Utils.XLAT("dragon_knight_pvp_arena_participation_reward_title");
        UIManager.inst.OpenPopup("RewardDetailPopUp", p);
    }

    /// <summary>
    /// 绘制
    /// </summary>
    private void DrawPlayers()
    {
        // Adds one row per ranked entry in the order of totalData, then repositions the grid so
        // the rows line up.
        for (int i = 0; i < totalData.Count; i++)
        {
            var item = GetItem();
            item.SetData(totalData[i]);
        }
        grid.Reposition();
    }

    private DKArenaPlayerItem GetItem()
    {
        // The prefab is cloned under the grid and activated; the clone is recorded in totalItems
        // for Dispose.
        var go = NGUITools.AddChild(grid.gameObject, playerItemPrefab.gameObject);
        NGUITools.SetActive(go, true);
        var item = go.GetComponent<DKArenaPlayerItem>();
        totalItems.Add(item);
        return item;
    }

    private void RefreshTime()
    {
        // A positive remaining time shows either "finishes in" or "starts in"; when it reaches
        // zero the dialog returns to the previous one.
        var time = ActivityManager.Intance.dkArenaActivity.RemainTime;
        if (time > 0)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            var timeFormat = Utils.FormatTime(time, true, true);
            p.Add("1", timeFormat);
            var remainTimeKey = "event_finishes_num";
            if(!ActivityManager.Intance.dkArenaActivity.IsStart())
            {
                remainTimeKey = "event_starts_num";
            }
            remainTime.text = I2.Loc.ScriptLocalization.GetWithPara(remainTimeKey, p, true);
            // Before the season starts, both button labels show the next-season start time instead
            // of the match text.
            if (!ActivityManager.Intance.dkArenaActivity.IsStart())
            {
                p.Clear();
                p.Add("0", timeFormat);
                var nextSeasonText = I2.Loc.ScriptLocalization.GetWithPara("dragon_knight_pvp_arena_next_season_start_time", p, true);
                buttonLabel.text = nextSeasonText;
                freeLabel.text = nextSeasonText;
            }
        }
        else
        {
            UIManager.inst.BackToPreDlg();
        }
    }

    private void AddEventHandler()
    {
        // Called after each successful load and removed in OnClose.
        Oscillator.Instance.secondEvent += Process;
        DBManager.inst.DB_DKArenaDB.onDataChanged += this.OnDateChange;
    }

    private void OnDateChange(long id)
    {
        // Only the reward badge is refreshed here; the rest of the UI waits for the next full
        // UpdateUI.
        var userData = DBManager.inst.DB_DKArenaDB.GetCurrentData();
        var rewardCount = userData.GetRewardCount();
        NGUITools.SetActive(hadReward, rewardCount > 0);
        rewardNum.text = rewardCount.ToString();
    }

    private void Process(int time)
    {
        // Runs once a second: it counts down the limit-message time and refreshes the activity
        // countdown.
        remainTimeValue--;
        RefreshTime();
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= Process;
        DBManager.inst.DB_DKArenaDB.onDataChanged -= OnDateChange;
    }

    /// <summary>
    /// 匹配
    /// </summary>
    public void OnMatchPlayer()
    {
        var cost = ConfigManager.inst.DB_DKArenaParticipateCost.GetByTime(_currentTime);
        var userData = DBManager.inst.DB_DKArenaDB.GetCurrentData();
        // With no paid attempt left and no pending opponent, a notice shows the time until the
        // daily reset and no request is sent.
        if (cost == null && userData.oppUid == 0)
        {
            
            var str = Utils.FormatTime(remainTimeValue, false, true);
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("0", str);
            str = I2.Loc.ScriptLocalization.GetWithPara("dragon_knight_pvp_arena_find_opponent_limit_description", p, true);
            var content = Utils.XLAT("chat_contacts_error_popup_title");
            var cancel = Utils.XLAT("id_uppercase_cancel");
            var confirm = Utils.XLAT("id_uppercase_confirm");
            UI.UIManager.inst.ShowConfirmationBox(content, str, cancel, confirm, ChooseConfirmationBox.ButtonState.OK_CENTER, null,null,null);
            return;
        }
        // A price above the player's currency opens the store instead of matching.
        if(cost != null && cost.Cost > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowIAPStore();
            return;
        }
        // The button is disabled so a second match request cannot be sent while one is in flight.
        matchBt.isEnabled = false;
        RequestManager.inst.SendRequest("dragonKnight:match", null, OnMatchCallBack);
    }

    private void OnMatchCallBack(bool success, object result)
    {
        if (success)
        {
            // The full-screen blocker stays up until the dungeon is entered or the reply turns out
            // unusable.
            UIManager.inst.ShowSystemBlocker("FullScreenWait");
            if (needToShowReward)
            {
                ShowReward();
            }
            var data = result as Hashtable;
            long uid = 0;
            ArrayList skills = null;
            // A missing or unparsable "opp_uid" leaves uid at 0, and the else branch then just
            // removes the blocker.
            if (data.ContainsKey("opp_uid") && data["opp_uid"] != null)
            {
                string strUid = data["opp_uid"].ToString();
                Int64.TryParse(strUid, out uid);
            }
            if (data.ContainsKey("opp_skill") && data["opp_skill"] != null)
            {
                skills = data["opp_skill"] as ArrayList;
            }
            if(uid > 0)
            {
                var dkData = DBManager.inst.DB_DragonKnight.Get(uid);
                // Without the opponent's dragon knight data the match cannot start, so the blocker
                // and the reward flag are cleared.
                if (dkData == null)
                {
                    UIManager.inst.HideSystemBlocker("FullScreenWait");
                    needToShowReward = false;
                    return;
                }
                Hashtable talent = null;
                BattleManager.Instance.SetFlag();
                // With no reward animation the dungeon is entered at once; otherwise the same
                // steps wait two seconds so the animation can play.
                if (!needToShowReward)
                {
                    UIManager.inst.HideSystemBlocker("FullScreenWait");
                    UIManager.inst.CloseDlg();
                    GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.DragonKnight;
                    DB.DragonKnightDungeonData dungeon = new DragonKnightDungeonData();
                    dungeon.InitWithArenaData(uid, skills, talent, 20000002);
                    DragonKnightSystem.Instance.RoomManager.SetMazeData(dungeon);
                }
                else
                {
                    Utils.ExecuteInSecs(2.0f, delegate
                    {
                        UIManager.inst.HideSystemBlocker("FullScreenWait");
                        UIManager.inst.CloseDlg();
                        GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.DragonKnight;
                        DB.DragonKnightDungeonData dungeon = new DragonKnightDungeonData();
                        dungeon.InitWithArenaData(uid, skills, talent, 20000002);
                        DragonKnightSystem.Instance.RoomManager.SetMazeData(dungeon);
                    });
                }
            }
            else
            {
                UIManager.inst.HideSystemBlocker("FullScreenWait");
            }
        }

    }

    public void OnShowRankRewards()
    {
        TimeLimitAllRewardPopup.Parameter para = new TimeLimitAllRewardPopup.Parameter()
        {
            isTotalReward = true,
            subTitleString = Utils.XLAT("event_stage_ranking_reward"),
            
        };
        // The assignment to subTitleString below replaces the one in the initializer.
        para.data = ActivityManager.Intance.dkArenaActivity;
        para.subTitleString = Utils.XLAT("event_uppercase_season_rewards");
        UIManager.inst.OpenPopup("Activity/TimeLimitAllRewardPopup", para);
    }

    public void OnSetPlayerSkill()
    {
        // The dungeon info request completes before the skill popup opens, whatever its result.
        MessageHub.inst.GetPortByAction("dragonKnight:getArenaDungeonInfo").SendRequest(null, (a, b) =>
        {
            UIManager.inst.OpenPopup("DragonKnight/DragonKnightSkillSettingPopup", null);
        }, true);
        
    }

    public void OnShowBattleHistory()
    {
        UIManager.inst.OpenPopup("DKArena/DKArenaRecodePopup", null);
    }

    public void OnShowScoreRewads()
    {
        UIManager.inst.OpenPopup("DKArena/DKArenaScoreRewardsPopup", null);
    }

    
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        _isOpen = true;
        // Until the load reply arrives, the button shows plain find-opponent text and the chest is
        // hidden.
        this.freeLabel.text = Utils.XLAT("dragon_knight_pvp_arena_find_opponent_button");
        NGUITools.SetActive(chestBox, false);
        RequestManager.inst.SendRequest("dragonKnight:getDkArenaInfo", null, OnLoadDataCallBack);
    }

    private void OnLoadDataCallBack(bool success, object result)
    {
        if (success && _isOpen)
        {
            totalData.Clear();
            var data = result as Hashtable;
            // A missing or unparsable "rank" leaves _myRank unchanged; TryParse sets it to 0 when
            // the text does not parse.
            if (data.ContainsKey("rank") && data["rank"] != null)
            {
                string strRank = data["rank"].ToString();
                Int32.TryParse(strRank, out _myRank);
            }
            if (data.ContainsKey("top_n") && data["top_n"] != null)
            {
                var rankData = data["top_n"] as Hashtable;
                if (rankData != null)
                {
                    var _iterator = rankData.Keys.GetEnumerator();
                    while (_iterator.MoveNext())
                    {
                        // Each key of "top_n" is a rank as text; keys that are not integers are
                        // skipped, and the rank comes from the key, not from the entry.
                        string key = _iterator.Current.ToString();
                        int rank = 0;
                        if (Int32.TryParse(key as string, out rank))
                        {
                            var rankItem = rankData[_iterator.Current] as Hashtable;
                            DKArenaRankPlayerData item = new DKArenaRankPlayerData();
                            item.Decode(rankItem);
                            item.rank = rank;
                            totalData.Add(item);
                        }
                    }
                    // The table's key order is not fixed, so the entries are sorted by ascending
                    // rank before drawing.
                    totalData.Sort(CompareItem);
                }
            }
            UpdateUI();
            // Subscribes only after a successful load while the dialog is open.
            AddEventHandler();
        }
    }

    private int CompareItem(DKArenaRankPlayerData a, DKArenaRankPlayerData b)
    {
        return a.rank.CompareTo(b.rank);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // The flag is cleared first so a late load reply is ignored.
        _isOpen = false;
        RemoveEventHandler();
        Dispose();
    }

    private void Dispose()
    {
        for (int i = 0; i < totalItems.Count; i++)
        {
            totalItems[i].Dispose();
        }
        totalItems.Clear();
        // Also clears third-party dragon knight inventory and gem data, which the comparison popup
        // path clears as well.
        DBManager.inst.GetInventory(BagType.DragonKnight).ClearThirdPartyInventory();
        DBManager.inst.DB_Gems.ClearThirdPartyInventory();
    }
}
