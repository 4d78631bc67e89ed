/*
 * Draws the banner for a wonder tile in two parts. The first is a state panel with a localized
 * status and countdown, redrawn every second by SecondTick from the stored tile. The second is a
 * name line built from the holder's alliance acronym and user name, with the alliance symbol to
 * its left and a knife marker to its right. While the wonder is protected and the tile has no
 * user, the recorded king and the king's alliance fill the name line. The name colour separates
 * the local player, allies, foreign users and everyone else.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class PVPWonderBanner : SpriteBanner
{
    [SerializeField]
    protected GameObject m_root;
    [SerializeField]
    protected TextMesh m_stateName;
    [SerializeField]
    protected TextMesh m_remainTime;

    /// <summary>
    /// Colours are given as 0-255 components divided by 255; playerColor is a light yellow and
    /// allyColor a cyan.
    /// </summary>
    private static Color playerColor = new Color( 255f / 255f, 255f / 255f, 175f / 255f, 255f / 255f );
    private static Color enemyColor = Color.red;
    private static Color allyColor = new Color( 94f / 255f, 249f / 255f, 249f / 255f, 255f / 255f );
    private static Color neutralColor = Color.white;

    protected TileData m_tileData;

    public PVPAllianceSymbol m_Symbol;
    public GameObject m_RootNode;
    public GameObject m_Knife;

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
    }
    protected void SecondTick(int delta)
    {
        UpdateStateUI(m_tileData);
    }

    public override void UpdateUI(TileData tile)
    {
        // The tile is stored before anything else so SecondTick redraws the state panel from it.
        m_tileData = tile;
        
        base.UpdateUI(tile);

        UpdateStateUI(tile);

        UpdateBannerUI(tile);
    }

    protected void UpdateStateUI(TileData tile)
    {
        // A null tile, or one without wonder data, hides the state panel; SecondTick can pass null
        // before the first UpdateUI.
        if (tile == null || tile.WonderData == null)
        {
            this.m_root.SetActive(false);
            return;
        }

        this.m_root.SetActive(true);
        this.m_stateName.text = this.GetStateString(tile.WonderData);
        this.m_remainTime.text = this.GetStateLeftTime(tile.WonderData);
    }

    protected string GetStateString(DB.WonderData wonderData)
    {
        string state = string.Empty;

        // The protected and unOpen states share the protected label; other states show no text.
        switch (wonderData.State)
        {
            case "fighting":
                state = ScriptLocalization.Get("throne_challenge_status", true);
                break;
            case "protected":
            case "unOpen":
                state = ScriptLocalization.Get("throne_protected_status", true);
                break;
            default:
                break;
        }

        return state;
    }

    protected string GetStateLeftTime(DB.WonderData wonderData)
    {
        string lt = string.Empty;

        //如果王座挑战系统状态为挑战状态   并且目前无联盟占领帝国
        if (wonderData.State == "fighting" && wonderData.OWNER_ALLIANCE_ID == 0)
        {
            lt = string.Empty;
        }
        else
        {
            // StateChangeTime is a server timestamp: a change at 5000 with a server time of 4400
            // gives 600 s. Zero or a negative result leaves the countdown empty.
            int timeLeft = (int)wonderData.StateChangeTime - NetServerTime.inst.ServerTimestamp;
            if (timeLeft <= 0)
            {
                lt = string.Empty;
            }
            else
            {
                lt = Utils.FormatTime(timeLeft, true, false);
            }
        }

        return lt;
    }

    public void UpdateBannerUI(TileData tile)
    {
        DB.UserData unitData = tile.UserData;
        DB.WonderData wonderData = tile.WonderData;

        // The root is shown for owned tiles, and also for a protected wonder even without an
        // owner.
        this.m_RootNode.SetActive(tile.OwnerID != 0);
        if (wonderData != null && wonderData.State == "protected")
        {
            this.m_RootNode.SetActive(true);
        }

        string allianceAcronym = string.Empty;
        DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
        // Falls back to the king only when the tile has no user; the alliance lookup is then
        // replaced too, even if the tile had an alliance.
        if (unitData == null && wonderData != null && wonderData.State == "protected")
        {
            unitData = DBManager.inst.DB_User.Get(wonderData.KING_UID);
            allianceData = DBManager.inst.DB_Alliance.Get(wonderData.KING_ALLIANCE_ID);
        }
        if (allianceData != null)
        {
            allianceAcronym = string.Format("({0})", allianceData.allianceAcronym);

            this.m_Symbol.gameObject.SetActive(true);
            m_Symbol.SetSymbols(allianceData.allianceSymbolCode);
        }
        else
        {
            this.m_Symbol.gameObject.SetActive(false);
        }

        string n = string.Empty;
        if (unitData != null)
        {
            n = unitData.userName;
            // Foreign users other than the local player, and users flagged IsPit, get ".k" plus
            // their world id, so world 12 gives "Name.k12".
            if ( (unitData.IsForeigner && tile.OwnerID != PlayerData.inst.uid ) || unitData.IsPit )
                n = (n != null ? n : string.Empty) + ".k" + unitData.world_id;
        }

        this.Name = allianceAcronym + n;

        // Unlike the world suffix, the knife also shows when the foreign or IsPit user is the
        // local player.
        this.m_Knife.SetActive(unitData != null && (unitData.IsForeigner || unitData.IsPit));
        UpdateNameColor(tile);

        // Update position
        if (m_NameRenderer)
        {
            // The symbol and knife sit 50 units outside the left and right edges of the name's
            // rendered bounds, at its vertical centre, converted into the name label's local
            // space.
            Bounds bound = m_NameRenderer.bounds;
            Vector3 min = new Vector3(bound.min.x, bound.center.y, bound.center.z);
            min = m_NameLabel.transform.InverseTransformPoint(min);
            min.x = min.x - 50.0f;
            m_Symbol.transform.localPosition = min;

            Vector3 max = new Vector3(bound.max.x, bound.center.y, bound.center.z);
            max = m_NameLabel.transform.InverseTransformPoint(max);
            max.x = max.x + 50.0f;
            m_Knife.transform.localPosition = max;
        }
    }

    /// <summary>
    /// Ownership is checked first. Next, if the player is in an alliance, the tile's alliance is
    /// compared with the player's. Otherwise a foreign tile user is red and anyone else white. The
    /// check uses tile.UserData rather than the king fallback, so a protected wonder without a user
    /// shows white or the ally colour.
    /// </summary>
    private void UpdateNameColor(TileData tile)
    {
        if (tile.OwnerID == PlayerData.inst.uid)
        {
            m_NameLabel.color = playerColor;
        }
        else
        {
            AllianceData allianceData = PlayerData.inst.allianceData;
            if (allianceData != null)
            {
                if (tile.AllianceID == PlayerData.inst.allianceId)
                {
                    m_NameLabel.color = allyColor;
                }
                else
                {
                    UserData userData = tile.UserData;
                    if (userData != null && userData.IsForeigner)
                    {
                        m_NameLabel.color = enemyColor;
                    }
                    else
                    {
                        m_NameLabel.color = neutralColor;
                    }
                }
            }
            else
            {
                UserData userData = tile.UserData;
                if (userData != null && userData.IsForeigner)
                {
                    m_NameLabel.color = enemyColor;
                }
                else
                {
                    m_NameLabel.color = neutralColor;
                }
            }
        }
    }
}
