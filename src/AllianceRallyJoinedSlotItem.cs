/*
 * Draws one row of a rally's member list for a single march: the owner's portrait, name and hero
 * level, the troop count, the march progress or arrival tip, the dragon, the assigned parliament
 * heroes, and the speed-up and disband controls. SetData reads the march from DB_March, fills the
 * fixed parts once, and runs the UI, troop, dragon and hero-card helpers. Refresh, called each
 * second through the owning slot, redraws only the progress state. OnClickHandler toggles an
 * expanded section and, after a short delay, resizes the background and invokes
 * OnOpenCallBackDelegate so the parent table can relayout. Rows without a march only show toasts
 * explaining why the slot cannot be used.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;
using I2.Loc;

public class AllianceRallyJoinedSlotItem : MonoBehaviour
{
    public UITexture playerIcon;

    public UILabel playerName;
    public UILabel playerLevel;
    public UILabel troopsCount;

    public UIProgressBar progressBar;
    public UILabel progressLabel;

    public UIButton speedUpBt;
    public UILabel tip;

    public UISprite dragonIcon;
    public GameObject OpenContent;
    public GameObject dragonContent;

    public UISprite openBg;
    public UISprite normalBg;
    public DragonUIInfo dragonInfo;
    public UILabel noDragonLabel;
    public MarchTroopsUIInfo marchInfo;
    public UITable childContainer;

    public UIButton disband;
    public ParliamentHeroItemExtList heroList;

    /// <summary>
    /// Stays 0 unless SetData runs. OnClickHandler treats any value of 0 or less as a row with no
    /// march, meaning an empty or locked slot.
    /// </summary>
    private long march_id;
    private bool isOpen = false;
    /// <summary>
    /// Starts true, and only AllianceRallySlotItem.Empty sets it false. A row that is never emptied
    /// therefore counts as locked when clicked.
    /// </summary>
    public bool isLock = true;

    /// <summary>
    /// Assigned by the owning slot and invoked after each expand or collapse relayout.
    /// </summary>
    public System.Action OnOpenCallBackDelegate;
    private List<AllianceRallyTroopItem> troopItems = new List<AllianceRallyTroopItem>();
    #region AdaptVersion
    public RallyInfoData Data { get; set; }
    /// <summary>
    /// The march must exist in DB_March, because its fields are read here without a null check.
    /// </summary>
    public void SetData(long march_id, RallyInfoData data)
    {
        this.march_id = march_id;
        Data = data;
        MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        JobHandle job = JobManager.Instance.GetJob(marchData.jobId);
        troopsCount.text = marchData.troopsInfo.totalCount.ToString();
        //portrait icon and userName
        UserData uData = DBManager.inst.DB_User.Get(marchData.ownerUid);
        if (uData != null)
        {
            playerName.text = uData.userName;
            string path = UserData.GetPortraitIconPath(uData.portrait);
            CustomIconLoader.Instance.requestCustomIcon(playerIcon, path, uData.Icon);
        }
        DB.HeroData hData = DBManager.inst.DB_hero.Get(marchData.ownerUid);
        // The level comes from the hero record keyed by the march owner's uid. It is blank when
        // there is no record, and the label is skipped when it is not assigned.
        if (playerLevel != null)
        {
            if (hData != null)
            {
                // Concatenation turns the number into text; a level of 25 becomes "25".
                playerLevel.text = string.Empty + hData.level;
            }
            else
            {
                playerLevel.text = string.Empty;
            }
        }
        RefreshUI();
        RefreshTroops();
        RefreshDragon();
        RefreshHeroCards();
        // Disband stays hidden until the row is expanded; OnClickHandler decides whether to show
        // it then.
        NGUITools.SetActive(disband.gameObject, false);
        // Setting repositionNow and then calling Reposition lays the table out immediately, with
        // the helpers' content sizes already in place.
        childContainer.repositionNow = true;
        childContainer.Reposition();
        NGUITools.SetActive(speedUpBt.gameObject, false);
        if (marchData.state == MarchData.MarchState.marching)
        {
            if (!Data.IsDefense)
            {
                NGUITools.SetActive(speedUpBt.gameObject, Data.IsJoined);
            }
            else
            {
                if (marchData.ownerUid == PlayerData.inst.uid || Data.TargetID == PlayerData.inst.uid)
                {
                    NGUITools.SetActive(speedUpBt.gameObject, true);
                }
            }
        }
    }

    /// <summary>
    /// Set false on the first expansion. That first measurement uses different padding: 150 with
    /// disband or 0 without, against 30 or 80 on later openings. With bounds 400 high, the first
    /// opening with disband gives 550 and a later one gives 430.
    /// </summary>
    private bool fistTime = true;
    private void RefreshUI()
    {
        // If the march is gone, the row keeps whatever it last displayed.
        MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        if (marchData == null)
        {
            return;
        }
        JobHandle job = JobManager.Instance.GetJob(marchData.jobId);
        // Speed-up applies only while marching. Attack rallies offer it to joined players, and
        // defenses offer it to the march owner or the reinforced target.
        NGUITools.SetActive(speedUpBt.gameObject, false);
        if (marchData.state == MarchData.MarchState.marching)
        {
            if (!Data.IsDefense)
            {
                NGUITools.SetActive(speedUpBt.gameObject, Data.IsJoined);
            }
            else
            {
                if (marchData.ownerUid == PlayerData.inst.uid || Data.TargetID == PlayerData.inst.uid)
                {
                    NGUITools.SetActive(speedUpBt.gameObject, true);
                }
            }
            // A marching state with no job leaves the bar and tip exactly as they were.
            if (job != null)
            {
                if (!job.IsFinished())
                {
                    NGUITools.SetActive(progressBar.gameObject, true);
                    NGUITools.SetActive(tip.gameObject, false);
                    // The fill is the elapsed fraction: 30 seconds left of 120 gives 0.25, so the
                    // bar shows 0.75.
                    float progress = (float)(job.LeftTime()) / (float)(job.Duration());
                    progress = 1f - progress;
                    progressBar.value = progress;
                    string marchString = string.Empty;
                    if (!Data.IsDefense)
                    {
                        marchString = ScriptLocalization.Get("id_rally_marching", true);
                    }
                    else
                    {
                        marchString = ScriptLocalization.Get("id_reinforce_marching", true);
                    }
                    // The label reads as the localized marching text, a space, then the remaining
                    // time formatted by Utils.FormatTime.
                    progressLabel.text = marchString + " " + Utils.FormatTime(job.LeftTime(), false, false);
                }
                else
                {
                    NGUITools.SetActive(progressBar.gameObject, false);
                    NGUITools.SetActive(tip.gameObject, true);
                    tip.text = ScriptLocalization.Get("id_rally_arrived", true);
                }
            }
        }
        else
        {
            // Once the march has stopped, the row shows a tip instead of a bar: "arrived" for
            // attacks and "reinforced" for defenses.
            NGUITools.SetActive(progressBar.gameObject, false);
            NGUITools.SetActive(tip.gameObject, true);
            if (!Data.IsDefense)
            {
                tip.text = ScriptLocalization.Get("id_rally_arrived", true);
            }
            else
            {
                tip.text = ScriptLocalization.Get("war_rally_uppercase_reinforced", true);
            }
        }
    }
    #endregion
    #region logic
    public void OnClickHandler()
    {
        // Rows without a march never expand. Locked rows toast a reason chosen by rally type, with
        // GVE and RAB using their own max-slot messages. Unlocked rows toast only when the player
        // has already joined, and otherwise the click does nothing.
        if (march_id <= 0)
        {
            RallyData rData = DBManager.inst.DB_Rally.Get(Data.DataID);
            if (isLock)
            {
                string content = ScriptLocalization.Get("toast_rally_slot_lock_tip", true);
                if (rData != null)
                {
                    if (rData.type == RallyData.RallyType.TYPE_RALLY_GVE)
                    {
                        content = ScriptLocalization.Get("toast_gve_rally_max_slots", true);
                    }
                    else if (rData.type == RallyData.RallyType.TYPE_RALLY_RAB)
                    {
                        content = ScriptLocalization.Get("toast_portal_monster_rally_max_slots", true);
                    }
                }
                UIManager.inst.toast.Show(content);
            }
            else if ((rData).isJoined)
            {
                string content = ScriptLocalization.Get("toast_rally_already_joined_tip", true);
                UIManager.inst.toast.Show(content);
            }
            return;
        }
        // The normal background is hidden until the delayed block below sizes and reshows it.
        isOpen = !isOpen;
        NGUITools.SetActive(OpenContent, isOpen);
        NGUITools.SetActive(normalBg.gameObject, false);
        DB.MarchData data = DBManager.inst.DB_March.Get(march_id);
        // The disband group is shown in two cases. In a defense, it shows when the player owns the
        // march or is the reinforced target. In an attack that has not been called back, it shows
        // when the player owns the rally and this march belongs to someone else.
        NGUITools.SetActive(disband.transform.parent.gameObject, false);
        if (Data.IsDefense)
        {
            if (data.ownerUid == PlayerData.inst.userData.uid || Data.TargetID == PlayerData.inst.uid)
            {
                NGUITools.SetActive(disband.transform.parent.gameObject, true);
            }
        }
        else
        {
            if (Data.IsCallBack)
            {
                NGUITools.SetActive(disband.transform.parent.gameObject, false);
            }
            else if (Data.IsMyRally && data.ownerUid != PlayerData.inst.uid)
            {
                NGUITools.SetActive(disband.transform.parent.gameObject, true);
            }
        }
        // Measuring is deferred by 0.01 seconds, so the bounds are read after the visibility
        // toggles above.
        Utils.ExecuteInSecs(0.01f, delegate ()
        {
            if (!isOpen)
            {
                // A collapsed row always returns to a fixed height of 255.
                normalBg.height = 255;
            }
            else
            {
                Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
                if (disband.transform.parent.gameObject.activeSelf)
                {
                    if (fistTime)
                    {
                        fistTime = false;
                        normalBg.height = (int)b.size.y + 150;
                    }
                    else
                    {
                        normalBg.height = (int)b.size.y + 30;
                    }
                }
                else
                {
                    if (fistTime)
                    {
                        fistTime = false;
                        normalBg.height = (int)b.size.y;
                    }
                    else
                    {
                        normalBg.height = (int)b.size.y + 80;
                    }
                }
            }
            NGUITools.SetActive(normalBg.gameObject, true);
            // Refits the parent's collider to the resized widgets before the table relayout and
            // the owner callback.
            NGUITools.AddWidgetCollider(transform.parent.gameObject);
            childContainer.Reposition();
            if (OnOpenCallBackDelegate != null)
            {
                OnOpenCallBackDelegate();
            }
        });
    }

    private void RefreshHeroCards()
    {
        // Keeps only the owner's legend cards whose parliament position has position type 2 and
        // that are assigned. The list's x and y scale is set to 0.7.
        MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        List<LegendCardData> list = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(marchData.ownerUid);
        List<LegendCardData> showList = new List<LegendCardData>();
        for (int j = 0; j < list.Count; j++)
        {
            ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(list[j].LegendId);
            // The parliament config is keyed by the hero's position number written as a string.
            ParliamentInfo parliamentInfo = ConfigManager.inst.DB_Parliament.Get(heroInfo.ParliamentPosition.ToString());
            if (parliamentInfo.positionType == 2 && list[j].PositionAssigned)
            {
                showList.Add(list[j]);
            }
        }
        Vector3 scales = heroList.transform.localScale;
        scales.x = scales.y = 0.7f;
        // Visibility follows the unfiltered card list. An owner with cards but none that pass the
        // filter gets a visible list with no entries.
        if (list == null || list.Count == 0)
        {
            heroList.gameObject.SetActive(false);
        }
        else
        {
            heroList.transform.localScale = scales;
            heroList.gameObject.SetActive(true);
            heroList.SetData(showList);
        }
    }

    private void RefreshTroops()
    {
        marchInfo.SetData(march_id);
    }

    private void RefreshDragon()
    {
        MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        // GVE and RAB rallies are fights against monsters, so the dragon is shown with
        // "attack_monster"; every other type uses "attack".
        string actionType = Data.Type == RallyInfoData.RallyDataType.GVE || Data.Type == RallyInfoData.RallyDataType.RAB ? "attack_monster" : "attack";
        // Either the dragon widgets or the no-dragon label shows, never both.
        NGUITools.SetActive(dragonInfo.gameObject, marchData.withDragon);
        NGUITools.SetActive(dragonIcon.gameObject, marchData.withDragon);
        NGUITools.SetActive(noDragonLabel.gameObject, !marchData.withDragon);
        if (marchData.withDragon && marchData.withDragon)
        {
            dragonInfo.SetDragon(marchData.dragonId, actionType, (int)marchData.dragon.tendency, marchData.dragon.level);
        }
    }
    //召回自己军队和派遣联盟支援
    public void RecallMarch()
    {
        // The rally owner gets a confirmation and then sends "rally:repatriate" naming this
        // march's owner as cancel_uid. If the player is the reinforced target, a marching
        // reinforcement is turned back after a warning, and anything else is sent home by owner
        // uid. A player who only owns the march recalls it by march ID. Any other player gets no
        // action.
        MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        if (Data.IsMyRally)
        {
            UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
            {
                title = ScriptLocalization.Get("id_uppercase_confirm", true),
                description = ScriptLocalization.Get("war_rally_repatriate_confirmation", true),
                leftButtonClickEvent = null,
                rightButtonClickEvent = delegate ()
                {
                    Hashtable postData = new Hashtable();
                    postData.Add("uid", PlayerData.inst.uid);
                    postData.Add("rally_id", Data.DataID);
                    postData.Add("cancel_uid", marchData.ownerUid);
                    RequestManager.inst.SendRequest("rally:repatriate", postData);
                }
            });
        }
        else
        {
            if (Data.TargetID == PlayerData.inst.uid)
            {
                //share Allince reinforce
                if (marchData.state == MarchData.MarchState.marching && marchData.type == MarchData.MarchType.reinforce)
                {
                    UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
                    {
                        title = ScriptLocalization.Get("account_warning_title", true),
                        description = ScriptLocalization.Get("send_troops_back_description", true),
                        leftButtonClickEvent = null,
                        rightButtonClickEvent = delegate ()
                        {
                            MessageHub.inst.GetPortByAction("PVP:sendIncomingReinforceBack").SendRequest(Utils.Hash("uid", PlayerData.inst.uid, "march_id", marchData.marchId, "back_uid", marchData.ownerUid), (arg1, arg2) =>
                            {
                                // The rally detail is re-requested only when the first callback
                                // argument reports success.
                                if (arg1)
                                {
                                    PlayerData.inst.allianceWarManager.RequestRefreshRallyDetail();
                                }
                            }, true);
                        }
                    });
                }
                else
                {
                    GameEngine.Instance.marchSystem.SendTroopHome(marchData.ownerUid);
                }
            }
            else if (marchData.ownerUid == PlayerData.inst.uid)
            {
                GameEngine.Instance.marchSystem.Recall(march_id);
            }
        }
    }

    /// <summary>
    /// Only progress and tip state change here; the portrait, dragon, troops and hero cards are
    /// drawn once by SetData.
    /// </summary>
    public void Refresh()
    {
        RefreshUI();
    }
    #endregion

    public void Speeduphandler()
    {
        MarchSpeedUpPopup.Parameter info = new MarchSpeedUpPopup.Parameter();
        // The popup receives the march record as it is at the moment of the click.
        info.marchData = DBManager.inst.DB_March.Get(march_id);
        UIManager.inst.OpenPopup("MarchSpeedUpPopup", info);
    }
    /// <summary>
    /// Dropping OnOpenCallBackDelegate stops a row being cleared from calling back into its
    /// container.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < troopItems.Count; i++)
        {
            AllianceRallyTroopItem item = troopItems[i];
            item.Clear();
            NGUITools.SetActive(item.gameObject, false);
            GameObject.Destroy(item);
        }
        troopItems.Clear();
        OnOpenCallBackDelegate = null;

    }

}
