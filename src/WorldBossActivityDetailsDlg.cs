/*
 * Shows the world boss event: a countdown, localized labels, award icons, and either an intro
 * banner or a live boss panel. OnShow subscribes to the per-second tick, to boss database changes
 * and to the payload's data-received event. It takes the boss from the dialog parameter, or else
 * from the payload's cache when the server has reported the boss ready. When the countdown reaches
 * one second, a delayed request is scheduled: the next activity time if the event is running, or
 * fresh boss data if it is not. The replies redraw the dialog, and _Hide undoes the subscriptions,
 * stops the scheduled coroutines and clears the payload cache.
 */
using UI;
using System.Collections;
using I2.Loc;
using DB;
using System.Collections.Generic;
using UnityEngine;

public class WorldBossActivityDetailsDlg : UI.Dialog
{
    /// <summary>
    /// Delays in seconds before UpdateTimer sends its follow-up requests: three for boss data, one
    /// for the activity time.
    /// </summary>
    private const int REQUEST_DELAY_THREE = 3;
    private const int REQUEST_DELAY_ONE = 1;
    private const string BOSS_BANNER_PATH = "Texture/AllianceBoss/world_boss";
    private const string BOSS_PORTRAIT_PATH = "Texture/AllianceBoss/kingdom_boss_01";
    private const string DAMAGE_AWARD_PATH = "Texture/ItemIcons/item_gve_kill_chest_6";
    private const string KILL_AWARD_PATH = "Texture/ItemIcons/item_gve_kill_chest_6";
    private const string AUCTION_AWARD_PATH = "Texture/ItemIcons/icon_iap_gold2";
    /// <summary>
    /// Placeholder shown where a rank or boss level is unknown.
    /// </summary>
    private string DEFAULT_RANK = "--";

    public class Parameter : UI.Dialog.DialogParameter
    {
        public KingdomBossData bossDBInfo;
    }

    public UILabel cdCountDown, challengeDes, awardIntroduce;
    public UILabel harmAward, killAward, auctionAward, viewRank, viewRankInPro;
    public UILabel title;
    public UITexture bossBanner, bossPortrait;
    public UITexture damageAwardImage;
    public UITexture killIAwardmage;
    public UITexture auctionAwardImage;
    public GameObject bossInfo;
    public UILabel bossName, bossHP, bossExp;
    public UILabel myDamage, myRank, attackBtnLabel;
    public UISlider slider;
    public GameObject buttonGroup;
    public UIButton viewRankBtn, attackBtn;

    private int damage;
    private int rank;
    private KingdomBossData bossDBInfo;
    /// <summary>
    /// Handles of delayed requests, kept so that Release can stop them when the dialog hides.
    /// </summary>
    private Coroutine secondRequestCo;
    private Coroutine requestCoroutine;
    private Coroutine requestActivityTimeCo;

    private void UpdateLabels()
    {
        title.text = Utils.XLAT("event_kingdom_giant_title");
        harmAward.text = Utils.XLAT("event_kingdom_giant_damage_rewards");
        killAward.text = Utils.XLAT("event_kingdom_giant_kill_rewards");
        auctionAward.text = Utils.XLAT("event_kingdom_giant_gold_rewards");
        viewRank.text = Utils.XLAT("leaderboards_uppercase_damage_rankings");
        awardIntroduce.text = Utils.XLAT("id_uppercase_rewards");
    }

    /// <summary>
    /// Fills in the countdown first, then the static labels, then the part that depends on the
    /// event state, then the award icons.
    /// </summary>
    private void UpdateUI()
    {
        UpdateTimer();
        UpdateLabels();
        UpdateSpecificContent();
        LoadAwardsTextures();
    }

    private void LoadAwardsTextures()
    {
        BuilderFactory.Instance.HandyBuild(damageAwardImage, DAMAGE_AWARD_PATH, null, false, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(killIAwardmage, KILL_AWARD_PATH, null, false, true, string.Empty);
        BuilderFactory.Instance.HandyBuild(auctionAwardImage, AUCTION_AWARD_PATH, null, false, true, string.Empty);
    }

    private void UpdateSpecificContent()
    {
        // The intro layout is used when the event has not started or when the last decoded reply
        // did not report the boss ready (BossInfoReady of 0).
        if (!ActivityManager.Intance.worldBoss.IsStart () || WorldBossActivityPayload.Instance.BossInfoReady == 0)
        {
            bossBanner.gameObject.SetActive(true);
            BuilderFactory.Instance.HandyBuild(bossBanner, BOSS_BANNER_PATH, null, false, true, string.Empty);
            viewRankBtn.gameObject.SetActive(true);
            challengeDes.gameObject.SetActive (true);
            challengeDes.text = Utils.XLAT ("event_kingdom_giant_description");
            UpdateBossInfo(false);
        }
        else
        {
            bossBanner.gameObject.SetActive(false);
            viewRankBtn.gameObject.SetActive(false);
            challengeDes.gameObject.SetActive(false);
            UpdateBossInfo(true);
        }
    }

    private void UpdateBossInfo(bool active)
    {
        bossInfo.gameObject.SetActive(active);
        buttonGroup.SetActive(active);

        if (active)
        {
            // Enables attack only when boss info is ready. From UpdateSpecificContent this branch
            // is reached only with ready non-zero.
            attackBtn.isEnabled = WorldBossActivityPayload.Instance.BossInfoReady == 0 ? false : true;
        }

        if (!active) { return; }
        UpdateBossDetails();
    }

    private void UpdateBossDetails()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        bossHP.text = Utils.XLAT("id_uppercase_hp");
        attackBtnLabel.text = Utils.XLAT("pve_monster_uppercase_attack");
        viewRankInPro.text = Utils.XLAT("leaderboards_uppercase_damage_rankings");
        // Real data needs both a boss record and a ready flag. Otherwise the panel shows "--" as
        // the level, 100% and a full slider.
        if (bossDBInfo != null && WorldBossActivityPayload.Instance.BossInfoReady != 0)
        {
            BuilderFactory.Instance.HandyBuild(bossPortrait, BOSS_PORTRAIT_PATH, null, false, true, string.Empty);
            KingdomBossStaticInfo bossInfo = ConfigManager.inst.DB_KingdomBoss.GetItem(bossDBInfo.bossId);

            if (bossInfo != null)
            {
                int bossLevel = bossInfo.BossLevel;
                dic.Clear();
                dic.Add("0", bossLevel.ToString());
                bossName.text = ScriptLocalization.GetWithPara("monster_event_kingdom_giant_name", dic, true);                
            }

            // For example, 300 of 1200 troops gives 0.25, shown as "25.00%" and as a
            // quarter-filled slider.
            float value = (float)bossDBInfo.CurrentTroopCount / (float)bossDBInfo.StartTroopCount;
            bossExp.text = string.Format("{0:0.00%}", value);
            slider.value = value;
            // IsPayloadNull is set when the last reply had no damage value, so damage shows 0 and
            // rank shows the placeholder.
            if (!WorldBossActivityPayload.Instance.IsPayloadNull)
            {
                myDamage.text = Utils.XLAT("leaderboards_your_damage") + WorldBossActivityPayload.Instance.Damage;
                myRank.text = Utils.XLAT("leader_board_rank") + WorldBossActivityPayload.Instance.Rank;
            }
            else
            {
                myDamage.text = Utils.XLAT("leaderboards_your_damage") + "0";
                myRank.text = Utils.XLAT("leader_board_rank") + DEFAULT_RANK;
            }
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(bossPortrait, BOSS_PORTRAIT_PATH, null, true, true, string.Empty);
            dic.Clear();
            dic.Add("0", DEFAULT_RANK);
            bossName.text = ScriptLocalization.GetWithPara("monster_event_kingdom_giant_name", dic, true);
            bossExp.text = "100%";
            slider.value = 1f;
            myDamage.text = Utils.XLAT("leaderboards_your_damage") + "0";
            myRank.text = Utils.XLAT("leader_board_rank") + DEFAULT_RANK;
        }
    }

    /// <summary>
    /// Runs on every Oscillator tick. The server time is not used; only the countdown text is
    /// refreshed.
    /// </summary>
    public void OnSecond(int serverTime)
    {
        UpdateTimer();
    }

    /// <summary>
    /// Flags the main activity dialog for a refresh and redraws the content whether or not the
    /// request succeeded.
    /// </summary>
    private void OnActivityTimeReset(bool ret, object data)
    {
        WorldBossActivityPayload.Instance.NeedToRefreshActivityMainDlg = true;
        UpdateSpecificContent();
    }

    private void UpdateTimer()
    {
        string remainTime = Utils.FormatTime(ActivityManager.Intance.worldBoss.RemainTime, true, false);
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("1", remainTime);
        // The "finishes" text is used while the event runs with boss info ready, and the "starts"
        // text in every other state. The remaining time fills parameter "1" in both.
        if (ActivityManager.Intance.worldBoss.IsStart () && WorldBossActivityPayload.Instance.BossInfoReady != 0)
        {
            cdCountDown.text = ScriptLocalization.GetWithPara("event_finishes_num", dic, true);
            // Fires only when the remaining time is exactly 1. After one more second it asks for
            // the next activity time in the player's city kingdom. The reply is decoded into
            // ActivityManager before OnActivityTimeReset runs.
            if (ActivityManager.Intance.worldBoss.RemainTime == 1)
            {
                requestActivityTimeCo = Utils.ExecuteInSecs(WorldBossActivityDetailsDlg.REQUEST_DELAY_ONE, () =>
                {
                    Hashtable param = new Hashtable();
                    param.Add("kingdom_id", PlayerData.inst.playerCityData.cityLocation.K);
                    WorldBossActivityPayload.Instance.RequestNextActivityTime(OnActivityTimeReset, param);
                });
			}
		}
		else
		{  
            cdCountDown.text = ScriptLocalization.GetWithPara("event_starts_num", dic, true);
            if (ActivityManager.Intance.worldBoss.RemainTime == 1)
            {
                // Three seconds later it reloads boss data. The reply comes back through the
                // payload's OnRequestDataReceived event rather than a callback.
                secondRequestCo = Utils.ExecuteInSecs(REQUEST_DELAY_THREE, () =>
                {
                    RequestData();
                });
			}
        }
    }

    public void OnViewRankBtnClicked()
    {
        // Opens the world leaderboard dialog with the WorldBoss:getRank method, limited to the
        // player's city kingdom and with the kingdom column hidden.
        LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer param = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
        param.method = "WorldBoss:getRank";
        param.title = ScriptLocalization.Get("leaderboards_uppercase_damage_rankings", true);
        param.headerTitle = "id_uppercase_damage";
        param.isShowKingdom = false;
        param.param = Utils.Hash("kingdom_id", PlayerData.inst.playerCityData.cityLocation.K);
        param.hideKingdomTitle = true;
        //跳转至世界排行榜
        string dialogName = "LeaderBoard/WorldLeaderBoardDetailDlg";
        UIManager.inst.OpenDlg(dialogName, param, true, true, true);
    }

    public void OnAttackBtnClicked()
    {
        if (bossDBInfo != null)
        {
            // A toast is shown and nothing else happens when MapUtils.CanGotoTarget rejects the
            // boss's kingdom.
            if (!MapUtils.CanGotoTarget (this.bossDBInfo.kingdomId))
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4f, true);
                return;
            }

            // The target is stored as a pending goto before any mode switch.
            PVPMap.PendingGotoRequest = new Coordinate(bossDBInfo.kingdomId, 
                               bossDBInfo.Location.X, 
                               bossDBInfo.Location.Y);

            if(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PitMode && 
                GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
            {
                // When not already on a map mode, the switch to Pit or PVP mode happens behind the
                // cloud cover. The move to the boss runs in that callback, while the dialogs close
                // straight away.
                UIManager.inst.Cloud.CoverCloud(delegate(){
                    GameEngine.Instance.CurrentGameMode = MapUtils.IsPitWorld(bossDBInfo.kingdomId) ? GameEngine.GameMode.PitMode : GameEngine.GameMode.PVPMode;
                    PVPSystem.Instance.Map.GotoLocation(new Coordinate(bossDBInfo.kingdomId, bossDBInfo.Location.X, bossDBInfo.Location.Y), false);
                });  
            }
            else
            {
                PVPSystem.Instance.Map.GotoLocation(new Coordinate(bossDBInfo.kingdomId, bossDBInfo.Location.X, bossDBInfo.Location.Y), false);
            }
        
            UIManager.inst.CloseAllPopup(null);
            UIManager.inst.CloseDlg(null);
        }
    }

    /// <summary>
    /// Takes the latest record on any boss database change without redrawing. The next
    /// UpdateSpecificContent call shows it.
    /// </summary>
    private void OnDBUpdated(long bossID)
    {
        bossDBInfo = DBManager.inst.DB_KingdomBossDB.Get((int)(bossID));
    }

    private void OnRequestedDataReceived()
    {
        UpdateTimer();
        UpdateSpecificContent();
    }

    /// <summary>
    /// Passes no callback; the dialog learns of the reply through the OnRequestDataReceived
    /// subscription.
    /// </summary>
    private void RequestData()
    {
        Hashtable param = new Hashtable();
        param.Add("kingdom_id", PlayerData.inst.playerCityData.cityLocation.K);
        WorldBossActivityPayload.Instance.RequestWorldBossData(null, param);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Oscillator.Instance.secondEvent += OnSecond;
        DBManager.inst.DB_KingdomBossDB.onDataChanged += OnDBUpdated;
        WorldBossActivityPayload.Instance.OnRequestDataReceived += OnRequestedDataReceived;
        // The dialog parameter takes precedence over the payload's cached boss record, and the
        // cache is used only when ready is non-zero.
        if (orgParam != null)
        {
            Parameter param = orgParam as WorldBossActivityDetailsDlg.Parameter;
            this.bossDBInfo = param.bossDBInfo;
        }
        else if (WorldBossActivityPayload.Instance.BossInfoReady != 0)
        {
            bossDBInfo = WorldBossActivityPayload.Instance.BossDBInfo;
        }
        UpdateUI();
    }

    protected override void _Hide(UIControler.UIParameter orgParam)
    {
        base._Hide(orgParam);
        DBManager.inst.DB_KingdomBossDB.onDataChanged -= OnDBUpdated;
        WorldBossActivityPayload.Instance.OnRequestDataReceived -= OnRequestedDataReceived;
        // Unsubscribes from the tick only when Oscillator reports it is available.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecond;
        Release();
        // Resets BossInfoReady to 0, so reopening without a parameter ignores the cached boss
        // record until new data is decoded.
        WorldBossActivityPayload.Instance.ClearCachedData();
    }
    
    private void Release()
    {
        if (secondRequestCo != null)
        {
            Utils.StopCoroutine(secondRequestCo);
            secondRequestCo = null;
        }
        if (requestCoroutine != null)
        {
            Utils.StopCoroutine(requestCoroutine);
            requestCoroutine = null;
        }
        if (requestActivityTimeCo != null)
        {
            Utils.StopCoroutine(requestActivityTimeCo);
            requestActivityTimeCo = null;
        }
    }
}
