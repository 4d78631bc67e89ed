/*
 * Fills the banner for an alliance temple tile with the acronym-plus-building name and a state in
 * parentheses. It also shows a power-up panel while the owning alliance has a skill charging.
 * Between OnEnable and OnDisable, SecondTick is hooked to the Oscillator's per-second event and
 * reruns UpdateUI on the stored tile, so the countdown and charge bars move every second.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class PVPTempleBanner : SpriteBanner
{
    public TextMesh m_Status;

    public GameObject m_RootPowerUp;
    public SpriteRenderer m_SkillIcon;
    
    public UISpriteMeshProgressBar m_TimeProgress;
    public UISpriteMeshProgressBar m_PowerProgress;

    public TextMesh m_TimeText;
    public TextMesh m_PowerText;

    protected TileData m_tileData;
    /// <summary>
    /// Makes the skill icon sprite; it is destroyed before each new icon and on disable.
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

        if (this.m_SkillIcon)
        {
            this.m_SkillIcon.sprite = null;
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

        string n = string.Empty;
        string s = string.Empty;

        AllianceData data = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
        if (data != null)
        {
            n += string.Format("({0})", data.allianceAcronym);
        }

        AllianceTempleData temple_data = tile.TempleData;
        if (temple_data != null)
        {
            n += AllianceBuildUtils.GetBuildName(temple_data.ConfigId);
            s = string.Format("({0})", GetStateString(temple_data.State));
        }

        this.Name = n;
        this.m_Status.text = s;

        bool hasPower = false;
        // Looks up the charging skill only when the tile carries temple data.
        AllianceMagicData currentSkill = temple_data != null ? DBManager.inst.DB_AllianceMagic.GetCurrentPowerUpSkillByAllianceId(temple_data.allianceId) : null;
        if (currentSkill != null)
        {
            TempleSkillInfo templeSkillInfo = ConfigManager.inst.DB_TempleSkill.GetById(currentSkill.ConfigId);
            if (templeSkillInfo != null)
            {
                hasPower = true;
                m_spriteCreator.DestroyAllCreated();
                m_SkillIcon.sprite = m_spriteCreator.CreateSprite(templeSkillInfo.IconPath);
                // Seconds until the charge timer ends; the time bar shows this against the skill's
                // DonationTime, so 600 of 3600 s gives about 0.17.
                long end = currentSkill.TimerEnd - NetServerTime.inst.ServerTimestamp;
                m_TimeText.text = Utils.FormatTime((int)end, false, false);
                m_TimeProgress.SetProgress((float)(end) / (float)templeSkillInfo.DonationTime);

                // Charge fraction of the required donation: 250 of 1000 gives 0.25, shown as
                // "25.00%" after the localized charge label.
                float value = (float)currentSkill.Donation / (float)templeSkillInfo.MaxDonation;
                m_PowerText.text = string.Format("{0} {1:0.00%}", ScriptLocalization.Get("id_charge", true), value);
                m_PowerProgress.SetProgress(value);
            }
        }

        // The panel stays hidden when there is no temple data, no charging skill or no matching
        // skill config.
        m_RootPowerUp.SetActive(hasPower);
    }

    /// <summary>
    /// Maps the temple's string state to a localized label; unknown strings, including null, return
    /// an empty string, which UpdateUI shows as "()".
    /// </summary>
    private static string GetStateString(string state)
    {
        switch (state)
        {
            case "unComplete":
                return Utils.XLAT("alliance_fort_status_unfinished");
            case "building":
                return Utils.XLAT("alliance_fort_status_under_construction");
            case "unDefend":
                return Utils.XLAT("alliance_fort_status_not_garrisoned");
            case "defending":
                return Utils.XLAT("alliance_fort_status_garrisoned");
            case "broken":
                return Utils.XLAT("alliance_fort_status_damaged");
            case "repairing":
                return Utils.XLAT("alliance_fort_status_repair");
            case "demolishing":
                return Utils.XLAT("alliance_fort_status_demolishing");
            default:
                return string.Empty;
        }
    }
}
