/*
 * Renders the world-map banner for an alliance portal tile. UpdateUI builds a name line from the
 * alliance acronym, the portal name and its construction state. For the player's own alliance,
 * while a boss is summoned, it swaps that line for a boss panel showing the boss level, remaining
 * troops and remaining time. OnEnable hooks SecondTick to the Oscillator's per-second event, so
 * the panel redraws every second from the tile stored in m_tileData. OnDisable unhooks it and
 * releases the sprites made through m_spriteCreator.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class PVPPortalBanner : SpriteBanner
{
    [SerializeField]
    protected GameObject m_rootTrail;
    [SerializeField]
    protected TextMesh m_bossName;
    [SerializeField]
    protected SpriteRenderer m_bossStageFrame;
    [SerializeField]
    protected SpriteRenderer m_bossIcon;
    [SerializeField]
    protected TextMesh m_remainTime;
    [SerializeField]
    protected TextMesh m_progressDesc;
    [SerializeField]
    protected TextMesh m_remainTimeDesc;
    [SerializeField]
    protected UISpriteMeshProgressBar m_timeProgressBar;
    [SerializeField]
    protected UISpriteMeshProgressBar m_troopProgressBar;
    
    /// <summary>
    /// Last tile passed to UpdateUI; SecondTick redraws from it, so UpdateUI must have run before
    /// the first tick.
    /// </summary>
    protected TileData m_tileData;
    /// <summary>
    /// Makes the boss frame and icon sprites; they are destroyed on disable and before every new
    /// pair, so each redraw replaces the previous pair.
    /// </summary>
    protected SpriteCreator m_spriteCreator = new SpriteCreator();

    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += this.SecondTick;
    }
    public void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= this.SecondTick;
        }
        // The renderers are cleared before DestroyAllCreated so none of them keeps pointing at a
        // destroyed sprite.
        if (this.m_bossStageFrame)
        {
            this.m_bossStageFrame.sprite = null;
        }
        if (this.m_bossIcon)
        {
            this.m_bossIcon.sprite = null;
        }
        m_spriteCreator.DestroyAllCreated();
    }

    protected void SecondTick(int delta)
    {
        UpdateUI(m_tileData);
    }

    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);

        m_tileData = tile;

        AlliancePortalData portalData = m_tileData.PortalData;
        if (portalData == null)
            return;

        // The boss panel starts hidden and is turned on further down only while the boss is
        // active.
        this.m_rootTrail.SetActive(false);

        this.m_NameLabel.text = (this.GetAllianceName(portalData) + this.GetPortalName(portalData)) + this.GetPortalState(portalData);
        // Portals of other alliances show only the name line; boss details are shown only to
        // members of the owning alliance.
        if (portalData.AllianceId != PlayerData.inst.allianceId)
        {
            this.m_NameLabel.gameObject.SetActive(true);
            return;
        }

        AlliancePortalData.BossSummonState allianceProtalBossSummonState = AllianceBuildUtils.GetAlliancePortalBossSummonState();
        AllianceBossData allianceBossData = DBManager.inst.DB_AllianceBoss.GetAllianceBossData();
        // Without boss data the method returns after hiding the trail but before the name label's
        // visibility is set, so the label keeps its earlier state.
        if (allianceBossData == null)
            return;

        // ACTIVATED and ACTIVATED_TO_RALLY both count as an active boss, and the name line and
        // boss panel are never shown together.
        bool activated = allianceProtalBossSummonState == AlliancePortalData.BossSummonState.ACTIVATED 
            || allianceProtalBossSummonState == AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY;

        this.m_rootTrail.SetActive(activated);
        this.m_NameLabel.gameObject.SetActive(!activated);

        if (activated)
        {
            AllianceBossInfo allianceBossInfo = ConfigManager.inst.DB_AllianceBoss.Get((int)portalData.BossId);
            if (allianceBossInfo == null)
                return;

            this.m_bossName.text = string.Format("Lv.{0} {1}", allianceBossInfo.bossLevel, ScriptLocalization.Get(allianceBossInfo.name, true));
            this.m_remainTime.text = ScriptLocalization.Get("alliance_fort_time_remaining", true);
            // Remaining troop fraction: for example, 3000 of 12000 troops gives 0.25, shown as
            // 25.00% and as a quarter-filled bar.
            this.m_progressDesc.text = string.Format( "{0:0.00%}", (float)allianceBossData.troopsCount / (float)allianceBossData.startTroopsCount );
            this.m_troopProgressBar.SetProgress((float)allianceBossData.troopsCount / (float)allianceBossData.startTroopsCount);
            // The config value is in minutes, and the boss ends duration*60 seconds after CTime.
            // For example, with duration 30, CTime 1000 and a server time of 1600, left = 1000 +
            // 1800 - 1600 = 1200 s and the bar is 1200/1800, about 0.67.
            int duration = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_duration").ValueInt;
            int left = (int)(allianceBossData.CTime + duration * 60 - NetServerTime.inst.ServerTimestamp);
            this.m_timeProgressBar.SetProgress((float)left / (float)(duration * 60));
            this.m_remainTimeDesc.text = Utils.FormatTime(left, true, false);
            // Clear the renderers before destroying the old sprites, then create fresh ones from
            // the config paths on every redraw.
            this.m_bossStageFrame.sprite = null;
            this.m_bossIcon.sprite = null;
            m_spriteCreator.DestroyAllCreated();
            this.m_bossStageFrame.sprite = m_spriteCreator.CreateSprite(allianceBossInfo.StageImagePath);
            this.m_bossIcon.sprite = m_spriteCreator.CreateSprite(allianceBossInfo.ImagePath);
        }
    }

    /// <summary>
    /// Returns the acronym in parentheses, such as "(ABC)", or an empty string when the alliance is
    /// not in the local DB.
    /// </summary>
    protected string GetAllianceName(AlliancePortalData portalData)
    {
        string name = string.Empty;

        AllianceData data = DBManager.inst.DB_Alliance.Get(portalData.AllianceId);
        if (data != null)
        {
            name = string.Format("({0})", data.allianceAcronym);
        }

        return name;
    }

    protected string GetPortalName(AlliancePortalData portalData)
    {
        return AllianceBuildUtils.GetBuildName(portalData.ConfigId);
    }

    /// <summary>
    /// Only the unfinished and under-construction states produce text. That text goes on a new line
    /// in parentheses under the name; any other state yields an empty string.
    /// </summary>
    protected string GetPortalState(AlliancePortalData portalData)
    {
        string state = string.Empty;

        switch (portalData.CurrentState)
        {
            case AlliancePortalData.State.UNCOMPLETE:
                state = Utils.XLAT("alliance_fort_status_unfinished");
                break;
            case AlliancePortalData.State.BUILDING:
                state = Utils.XLAT("alliance_fort_status_under_construction");
                break;
            default:
                break;
        }

        if (!string.IsNullOrEmpty(state))
        {
            state = string.Format("\r\n({0})", state);
        }

        return state;
    }
}
