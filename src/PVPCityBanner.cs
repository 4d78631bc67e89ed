/*
 * Decorates a city tile's banner with the alliance symbol and acronym, stronghold level, owner
 * name and color, scout-report flag, a foreigner or pit marker, and a rotating title and artifact
 * icon. UpdateUI rebuilds m_allIconRefreshData from the owner's wonder title and the city's
 * artifacts. The three-second oscillator tick advances m_iconExchangeIndex, and RefreshIcon shows
 * that entry, wrapping to the first. The one-second tick replaces the protection text with a
 * countdown only while the shown entry is a protected artifact. Symbol, scout flag and knife are
 * positioned from the name text's bounds on the Update after UpdateUI and on every three-second
 * tick.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class PVPCityBanner : SpriteBanner
{
    /// <summary>
    /// Selects which effect group RefreshIcon turns on for an entry. UpdateUI never assigns None.
    /// </summary>
    protected enum EffectType
    {
        None,
        TitleKing,
        TitleNegative,
        TitlePositive,
        Artifact,
    }

    public PVPAllianceSymbol m_Symbol;
    public GameObject m_Knife;

    public SpriteRenderer m_titleIcon;
    public SpriteRenderer m_titleBackground;
    public GameObject m_titleRoot;
    public GameObject m_kingTitleEffetRoot;
    public GameObject m_positiveTitleEffectRoot;
    public GameObject m_negativeTitleEffectRoot;
    public GameObject m_artifactEffectRoot;

    public Transform m_allianceBuffIconRoot;
    public Transform m_buffPosition;

    public GameObject m_leftProtectTimeRoot;
    public TextMesh m_textLeftProtectTime;
    public SpriteRenderer m_artifactBackground;
    public GameObject m_scoutFlagRoot;

    /// <summary>
    /// Index into m_allIconRefreshData of the entry on show. It is incremented every three seconds
    /// and reset to zero by RefreshIcon once it reaches the list length.
    /// </summary>
    protected int m_iconExchangeIndex = 0;
    /// <summary>
    /// True only while the shown entry is an artifact with protection time left. It gates the
    /// per-second countdown.
    /// </summary>
    protected bool m_needRefreshLeftProtectTime = false;
    /// <summary>
    /// Set by UpdateUI so that the next Update repositions the symbol and knife once.
    /// </summary>
    protected bool m_UpdateAnchor;
    protected TileData m_tileData = null;

    static Color playerColor = new Color(1, 1f, 0.686274529f);
    static Color enemyColor = Color.red;
    static Color allyColor = new Color(0.368627459f, 0.976470590f, 0.976470590f);
    static Color neutralColor = Color.white;

    /// <summary>
    /// Owns the sprites created for the title icon and its backgrounds. They are destroyed before
    /// each new icon and whenever the banner is disabled.
    /// </summary>
    protected SpriteCreator m_spriteCreator = new SpriteCreator();

    protected List<IconRefreshData> m_allIconRefreshData = new List<IconRefreshData>();

    /// <summary>
    /// One entry in the icon rotation: its sprite path, effect kind, background sprite for positive
    /// and negative titles, and artifact data for artifacts.
    /// </summary>
    protected class IconRefreshData
    {
        public EffectType EffectType;
        public string SpriteName;
        public string BGSprite;
        public ArtifactData ArtifactData;
    }

    #region override
    public void OnEnable()
    {
        Oscillator.Instance.threeSecondEvent += OnTimerExchangeIcon;
        Oscillator.Instance.secondEvent += RefreshLeftProtectTime;
    }

    public void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.threeSecondEvent -= OnTimerExchangeIcon;
            Oscillator.Instance.secondEvent -= RefreshLeftProtectTime;
        }
        // Created sprites are released on every disable, even when the oscillator is not
        // available.
        m_spriteCreator.DestroyAllCreated();
    }
    #endregion

    protected void OnTimerExchangeIcon()
    {
        // Advances to the next icon, and RefreshIcon wraps the index. For example, with three
        // entries, index 2 becomes 3 and is then reset to 0.
        ++m_iconExchangeIndex;
        RefreshIcon();
        RefreshScoutStatus();
    }

    protected void RefreshLeftProtectTime(int delta)
    {
        if (!m_needRefreshLeftProtectTime)
        {
            return;
        }
        // A non-city UpdateUI clears the list without calling RefreshIcon, so the flag can still
        // be set while the list is empty. This check keeps the lookup in range.
        if (m_iconExchangeIndex < m_allIconRefreshData.Count)
        {
            IconRefreshData iconRefreshData = m_allIconRefreshData[m_iconExchangeIndex];
            if (iconRefreshData.EffectType == EffectType.Artifact)
            {
                // Counts down while protection remains. At zero the countdown root is hidden, but
                // the flag stays set until the next icon change.
                if (iconRefreshData.ArtifactData.ProtectedLeftTime > 0)
                {
                    m_textLeftProtectTime.text = Utils.FormatTime(iconRefreshData.ArtifactData.ProtectedLeftTime);
                }
                else
                {
                    m_leftProtectTimeRoot.SetActive(false);
                }
            }
        }
    }

    protected void RefreshIcon()
    {
        // Cleared first so that the countdown stops unless the new entry turns out to be a
        // protected artifact.
        m_needRefreshLeftProtectTime = false;
        // An empty list leaves the previous icon sprite in place. UpdateUI hides the title root in
        // that case.
        if (m_allIconRefreshData.Count <= 0)
        {
            return;
        }
        if (m_iconExchangeIndex >= m_allIconRefreshData.Count)
        {
            m_iconExchangeIndex = 0;
        }
        IconRefreshData iconRefreshData = m_allIconRefreshData[m_iconExchangeIndex];
        // Earlier sprites are destroyed before new ones are created, so only the current entry's
        // sprites exist.
        m_spriteCreator.DestroyAllCreated();
        m_titleIcon.sprite = m_spriteCreator.CreateSprite(iconRefreshData.SpriteName);

        bool showKingEffect = false;
        bool showPositiveEffect = false;
        bool showNegativeEffect = false;
        bool showTitleBackground = false;
        bool showArtifactEffect = false;
        // Each entry sets exactly one effect flag. Positive and negative titles also show the
        // background sprite.
        if (iconRefreshData.EffectType == EffectType.TitleKing)
        {
            showKingEffect = true;
        }
        if (iconRefreshData.EffectType == EffectType.TitlePositive)
        {
            showPositiveEffect = true;
            showTitleBackground = true;
        }
        if (iconRefreshData.EffectType == EffectType.TitleNegative)
        {
            showNegativeEffect = true;
            showTitleBackground = true;
        }
        if (iconRefreshData.EffectType == EffectType.Artifact)
        {
            showArtifactEffect = true;
        }
        m_kingTitleEffetRoot.SetActive(showKingEffect);
        m_titleBackground.gameObject.SetActive(showTitleBackground);
        m_negativeTitleEffectRoot.SetActive(showNegativeEffect);
        m_positiveTitleEffectRoot.SetActive(showPositiveEffect);
        // The artifact effect root is optional. When it is present, its background sprite is
        // created on every refresh, whatever the entry type.
        if (m_artifactEffectRoot)
        {
            m_artifactEffectRoot.SetActive(showArtifactEffect);
            m_artifactBackground.sprite = m_spriteCreator.CreateSprite("Texture/Equipment/frame_equipment_5");
        }
        if (showTitleBackground)
        {
            m_titleBackground.sprite = m_spriteCreator.CreateSprite(iconRefreshData.BGSprite);
        }
        // A protected artifact first shows the localized protected text. The next second tick
        // replaces it with the remaining time.
        if (iconRefreshData.EffectType == EffectType.Artifact && iconRefreshData.ArtifactData != null)
        {
            if (iconRefreshData.ArtifactData.ProtectedLeftTime > 0)
            {
                m_needRefreshLeftProtectTime = true;
                m_leftProtectTimeRoot.SetActive(true);
                m_textLeftProtectTime.text = Utils.XLAT("id_protected");
                return;
            }
        }
        m_leftProtectTimeRoot.SetActive(false);
    }

    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);
        m_tileData = tile;
        // The icon list is rebuilt from scratch. For tiles other than cities it stays empty after
        // this line.
        m_allIconRefreshData.Clear();
       
        if (tile.TileType == TileType.City)
        {
            string symbol = string.Empty;
            string cityOwner = tile.OwnerName;
            AllianceData alliance = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
            if (alliance != null)
            {
                // The acronym in parentheses is prefixed to other players' names. Without an
                // alliance, the prefix is empty and the symbol is hidden.
                symbol = string.Format("({0})", alliance.allianceAcronym);
                m_Symbol.gameObject.SetActive(true);
                m_Symbol.SetSymbols(alliance.allianceSymbolCode);
            }
            else
            {
                m_Symbol.gameObject.SetActive(false);
            }

            if (tile.ScoutData != null && tile.ScoutData.HasAvailableScoutReport)
            {
                NGUITools.SetActive(m_scoutFlagRoot, true);
            }
            else
            {
                NGUITools.SetActive(m_scoutFlagRoot, false);
            }
            
            CityData cityData = DBManager.inst.DB_City.Get(tile.CityID);
            if (cityData != null)
            {
                // Level shows the stronghold level, and it is left unchanged when the city record
                // is missing.
                int level = cityData.buildings.level_stronghold;
                Level = level.ToString();
            }

            string name = string.Empty;
            // The local player's own city gets the localized my-city name, with no alliance
            // prefix.
            if (tile.OwnerID == PlayerData.inst.uid)
            {
                name = Utils.XLAT("id_my_city");
            }
            else
            {
                name = symbol + cityOwner;
            }

            //player color
            UpdateNameColor(tile);

            m_UpdateAnchor = true;

            bool hasTitle = false;
            bool hasArtifact = false;
            UserData userData = tile.UserData;
            
            WonderTitleInfo titleInfo;
            bool positive = false;
            
            if (userData != null)
            {
                if (userData.Title != 0)
                {
                    titleInfo = ConfigManager.inst.DB_WonderTitle.Get(userData.Title.ToString());
                    positive = titleInfo != null && titleInfo.titleType == (int)WonderTitleAndHeroSkillType.Positive;
                    // Title 1 always uses the king effect. Other titles are positive only if their
                    // config exists with the Positive type; otherwise they are negative.
                    if (userData.Title == 1)
                    {
                        m_allIconRefreshData.Add(new IconRefreshData()
                        {
                            SpriteName = userData.TitleIconPath,
                            EffectType = EffectType.TitleKing
                        });
                    }
                    else if (positive)
                    {
                        m_allIconRefreshData.Add(new IconRefreshData()
                        {
                            SpriteName = userData.TitleIconPath,
                            EffectType = EffectType.TitlePositive,
                            BGSprite = userData.TitleBgPath
                        });
                    }
                    else
                    {
                        m_allIconRefreshData.Add(new IconRefreshData()
                        {
                            SpriteName = userData.TitleIconPath,
                            EffectType = EffectType.TitleNegative,
                            BGSprite = userData.TitleBgPath
                        });
                    }
                    hasTitle = true;
                }
                // Foreign owners other than the local player, and pit players, get a world suffix;
                // for example, world_id 12 appends ".k12".
                if ((userData.IsForeigner && tile.OwnerID != PlayerData.inst.uid) || userData.IsPit)
                    name += ".k" + userData.world_id;
            }

            Name = name;
            // The knife shows for any foreign or pit owner. Unlike the name suffix, this condition
            // does not exclude the local player.
            m_Knife.SetActive(userData != null && (userData.IsForeigner || userData.IsPit));

            if (cityData != null && userData != null)
            {
                // Each artifact with both runtime data and config joins the rotation, except those
                // whose position is DepartmentStore.
                foreach (int artifactId in cityData.Artifacts)
                {
                    ArtifactData artifactData = DBManager.inst.DB_Artifact.Get(userData.world_id, artifactId);
                    if (artifactData == null)
                        continue;
                    ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactData.ArtifactId);
                    if (artifactInfo == null)
                        continue;
                    if (artifactInfo.position == (int)ArtifactPosition.DepartmentStore)
                    {
                        continue;
                    }
                    hasArtifact = true;
                    m_allIconRefreshData.Add(new IconRefreshData()
                    {
                        SpriteName = artifactInfo.ImagePath,
                        EffectType = EffectType.Artifact,
                        ArtifactData = artifactData
                    });
                }
            }
            // Shows the entry at the current index right away, wrapped if the list is now shorter,
            // instead of waiting for the next three-second tick.
            RefreshIcon();
            m_titleRoot.SetActive(hasTitle || hasArtifact);
            // Buff icons move to m_buffPosition when a title or artifact icon is shown. Otherwise
            // they take the title icon's position.
            if (hasTitle || hasArtifact)
            {
                m_allianceBuffIconRoot.position = m_buffPosition.position;
            }
            else
            {
                m_allianceBuffIconRoot.position = m_titleIcon.transform.position;
            }
        }
    }
    #region Private

    void Update()
    {
        if (m_UpdateAnchor)
        {
            m_UpdateAnchor = false;
            UpdateSymbolAndKnifePosition();
        }
    }

    void RefreshScoutStatus()
    {
        if (m_tileData != null)
        {
            if (m_tileData.ScoutData != null && m_tileData.ScoutData.HasAvailableScoutReport)
            {
                NGUITools.SetActive(m_scoutFlagRoot, true);
            }
            else
            {
                NGUITools.SetActive(m_scoutFlagRoot, false);
            }
        }
        // Also repositions every three seconds, since the scout flag may have toggled, and that
        // shifts the symbol.
        UpdateSymbolAndKnifePosition();
    }

    void UpdateSymbolAndKnifePosition()
    {
        if (m_NameRenderer)
        {
            Bounds nameBounds = m_NameRenderer.bounds;

            // Works in the name label's local space, starting from the name text's left edge. The
            // symbol goes 30 left of it. It moves a further 65 left if the scout flag is active
            // (the flag takes the 30 spot), or a further 20 if the flag is inactive. For example,
            // a left edge at -100 puts the flag at -130 and the symbol at -195, or the symbol at
            // -150 without the flag.
            Vector3 symbolPos = new Vector3(nameBounds.min.x, nameBounds.center.y, nameBounds.center.z);
            symbolPos = m_NameLabel.transform.InverseTransformPoint(symbolPos);
            symbolPos.x -= 30;

            if (m_scoutFlagRoot)
            {
                if (m_scoutFlagRoot.activeInHierarchy)
                {
                    m_scoutFlagRoot.transform.localPosition = symbolPos;
                    symbolPos.x -= 65;
                }
                else
                {
                    symbolPos.x -= 20;
                }
            }

            m_Symbol.transform.localPosition = symbolPos;
            // The knife sits 50 to the right of the name's right edge.
            Vector3 kinfPos = new Vector3(nameBounds.max.x, nameBounds.center.y, nameBounds.center.z);
            kinfPos = m_NameLabel.transform.InverseTransformPoint(kinfPos);
            kinfPos.x += 50;
            m_Knife.transform.localPosition = kinfPos;
        }
    }

    /// <summary>
    /// Color precedence is: own city first, then the same alliance (only when the player has one),
    /// then a foreign owner as enemy, and otherwise neutral.
    /// </summary>
    void UpdateNameColor(TileData tile)
    {
        if (tile.OwnerID == PlayerData.inst.uid)
        {
            m_NameLabel.color = playerColor;
        }
        else
        {
            AllianceData alliance = PlayerData.inst.allianceData;
            if (alliance != null)
            {
                if (tile.AllianceID == PlayerData.inst.allianceId)
                {
                    m_NameLabel.color = allyColor;
                }
                else
                {
                    UserData ownerData = tile.UserData;
                    if (ownerData != null && ownerData.IsForeigner)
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
                UserData ownerData = tile.UserData;
                if (ownerData != null && ownerData.IsForeigner)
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

    #endregion
}
