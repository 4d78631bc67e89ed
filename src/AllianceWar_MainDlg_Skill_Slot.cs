/*
 * Shows one alliance altar spell in a slot: the spell's icon and name, its donated power, its
 * charge timer and the target it is aimed at. Setup loads the spell record and its skill config
 * into the shared _data object, and FreshSlot then picks one of three target layouts: an alliance,
 * a single player or several players. While the component is enabled, a once-per-second tick
 * re-runs OnSecond so the power and charge bars follow server time. The Goto and target-list
 * buttons read back the location and uid list that the target setters stored in _data.
 */
using System;
using System.Collections.Generic;
using UI;
using DB;
using UnityEngine;

public class AllianceWar_MainDlg_Skill_Slot : AllianceWar_MainDlg_Slot
{
    /// <summary>
    /// Per-slot state filled by Setup and by the target setters and read again by the button
    /// handlers.
    /// </summary>
    public class Data
    {
        public Coordinate singlePlayerLoaction;
        public AllianceMagicData magic = null;
        public TempleSkillInfo skillInfo = null;
        public List<long> multiPlayerUids = new List<long>();

        /// <summary>
        /// Every method that draws spell data checks this first, so a missing spell record or a
        /// missing skill config leaves those parts of the panel as they are.
        /// </summary>
        public bool dataExist
        {
            get
            {
                return magic != null && skillInfo != null;
            }
        }
    }

    [Serializable]
    public class Panel
    {
        /// <summary>
        /// Number of portrait slots in the multi-player layout; Reset wires exactly this many, and
        /// a count above it turns on the "more" marker.
        /// </summary>
        public const int MULT_PLAYER_COUNT = 3;

        public UITexture skillIcon;
        public UILabel skillName;
        public UIButton BT_PowerUp;
        public UISlider powerProgress;
        public UILabel powerText;
        public UISlider chargingTimeProgress;
        public UILabel chargingTimeText;

        public Transform allianceContainer;
        public UILabel allianceName;
        public AllianceSymbol allianceSysmbol;

        public Transform singlePlayerContainer;
        public UILabel singlePlayerName;
        public UILabel singlePlayerLocation;
        public UITexture singlePlayerPortrait;
        public UIButton BT_Goto;

        public Transform multPlayerContainer;
        public UILabel multPlayerName;
        public Transform multPlayerMoreSymbol;
        public Transform[] multPlayerPortraitsContainer = new Transform[MULT_PLAYER_COUNT];
        public UITexture[] multPlayerPortraits = new UITexture[MULT_PLAYER_COUNT];
    }

    [SerializeField]
    protected Panel panel;

    protected Data _data = new Data();

    /// <summary>
    /// The skill config is looked up only when the spell record exists, and FreshSlot runs only
    /// when both are found. If the config lookup fails, the slot keeps whatever it showed before.
    /// </summary>
    public override void Setup(long magicId)
    {
        base.Setup(magicId);

        _data.magic = DBManager.inst.DB_AllianceMagic.Get(magicId);
        if (_data.magic != null)
        {
            _data.skillInfo = ConfigManager.inst.DB_TempleSkill.GetById(_data.magic.ConfigId);
            if (_data.dataExist)
            {
                FreshSlot();
            }
        }
        else
        {
            // Clearing the skill config makes dataExist false, so later ticks and button clicks do
            // nothing for a spell that no longer exists.
            _data.skillInfo = null;
        }

    }

    public void OnEnable()
    {
        // The subscription lasts from enable to disable, so a hidden slot gets no updates.
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void OnDisable()
    {
        // Unsubscribes only when the Oscillator reports it is available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// Alliance targets take priority, and only the first alliance is shown. A user list with
    /// exactly one uid gets the single-player layout; any other count, zero included, gets the
    /// multi-player layout. If both lists are null, none of the target containers is switched.
    /// </summary>
    public virtual void FreshSlot()
    {
        if (_data.dataExist)
        {
            SetSkill(_data.skillInfo.internalId);

            if (_data.magic.allTargetAlliance != null && _data.magic.allTargetAlliance.Count > 0)
            {
                SetAlliance(_data.magic.allTargetAlliance[0]);
            }
            else if (_data.magic.allTargetUser != null)
            {
                if (_data.magic.allTargetUser.Count == 1)
                    SetSinglePlayer(_data.magic.allTargetUser[0]);
                else
                    SetMultPlayer(_data.magic.allTargetUser);
            }

            // Paints the power and charge bars at once instead of waiting for the first tick.
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }

    /// <summary>
    /// Draws from the cached skill config in _data rather than looking anything up by the id
    /// argument.
    /// </summary>
    public virtual void SetSkill(long id)
    {
        if (_data.dataExist)
        {
            BuilderFactory.Instance.HandyBuild(panel.skillIcon, _data.skillInfo.IconPath, null, true, false);
            panel.skillName.text = _data.skillInfo.Name;
        }
    }

    public virtual void SetSinglePlayer(long uid)
    {
        // Each target setter turns on its own container and turns off the other two, so only one
        // layout is visible at a time.
        panel.singlePlayerContainer.gameObject.SetActive(true);
        panel.multPlayerContainer.gameObject.SetActive(false);
        panel.allianceContainer.gameObject.SetActive(false);

        DB.UserData userData = DBManager.inst.DB_User.Get(uid);
        // If the user is not in the local database, nothing below runs, and the name, portrait and
        // location keep their previous values.
        if (userData != null)
        {
            CustomIconLoader.Instance.requestCustomIcon(
                panel.singlePlayerPortrait, userData.PortraitIconPath, userData.Icon);

            AllianceData data = DBManager.inst.DB_Alliance.Get(userData.allianceId);
            if (data != null)
            {
                // Example: acronym "ABC" and user "Kai" give "[ABC]Kai".
                panel.singlePlayerName.text = "[" + data.allianceAcronym + "]" + userData.userName;
            }
            else
            {
                panel.singlePlayerName.text = userData.userName;
            }

            CityData cityData = DBManager.inst.DB_City.GetByUid(userData.uid);
            if (cityData != null)
            {
                panel.singlePlayerLocation.text = cityData.cityLocation.ToString();
                // The location is saved only when a city is found; otherwise the Goto button is
                // disabled.
                _data.singlePlayerLoaction = cityData.cityLocation;
                panel.BT_Goto.isEnabled = true;
            }
            else
            {
                panel.singlePlayerLocation.text = string.Empty;
                panel.BT_Goto.isEnabled = false;
            }

        }
    }

    public virtual void SetMultPlayer(List<long> uids)
    {
        panel.singlePlayerContainer.gameObject.SetActive(false);
        panel.multPlayerContainer.gameObject.SetActive(true);
        panel.allianceContainer.gameObject.SetActive(false);

        // Stores a copy, so the target-list popup opened later sees this snapshot even if the
        // caller changes its list.
        _data.multiPlayerUids = new List<long>(uids);

        // Example with 5 uids: slots 0 to 2 show the first three players, and the "more" marker
        // turns on because 5 > 3. With 2 uids, slot 2 is hidden.
        for (int i = 0; i < panel.multPlayerPortraitsContainer.Length; ++i)
        {
            if (i >= uids.Count)
            {
                panel.multPlayerPortraitsContainer[i].gameObject.SetActive(false);
            }
            else
            {
                DB.UserData userData = DBManager.inst.DB_User.Get(uids[i]);
                // A uid with no user record leaves that portrait slot in its previous active
                // state.
                if (userData != null)
                {
                    panel.multPlayerPortraitsContainer[i].gameObject.SetActive(true);
                    CustomIconLoader.Instance.requestCustomIcon(
                        panel.multPlayerPortraits[i], userData.PortraitIconPath, userData.Icon);
                }
            }
        }
        panel.multPlayerMoreSymbol.gameObject.SetActive(uids.Count > Panel.MULT_PLAYER_COUNT);
    }

    public virtual void SetAlliance(long allianceId)
    {
        panel.singlePlayerContainer.gameObject.SetActive(false);
        panel.multPlayerContainer.gameObject.SetActive(false);
        panel.allianceContainer.gameObject.SetActive(true);

        DB.AllianceData ally = DBManager.inst.DB_Alliance.Get(allianceId);
        if (ally != null)
        {
            // GetComponentsInChildren also returns the symbol's own transform, so the root and
            // every existing child are moved to the SmallViewport layer before the symbols are
            // set.
            int layer = LayerMask.NameToLayer("SmallViewport");

            Transform[] trans = panel.allianceSysmbol.gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; trans != null && i < trans.Length; ++i)
            {
                trans[i].gameObject.layer = layer;
            }

            panel.allianceSysmbol.SetSymbols(ally.allianceSymbolCode);
            panel.allianceName.text = ally.allianceFullName;
        }
    }

    public virtual void OnSecond(int serverTime)
    {
        if (_data.dataExist)
        {
            //Donation
            if (_data.magic.AllianceId == PlayerData.inst.allianceId && _data.skillInfo.MaxDonation != 0)
            {
                panel.BT_PowerUp.gameObject.SetActive(true);
                panel.powerProgress.gameObject.SetActive(true);

                // Example: Donation 300 and MaxDonation 1200 give 0.25, and the label reads "...
                // 300/1200(25%)". The percent uses the float's default formatting, so it can show
                // decimals, such as 33.33333.
                panel.powerProgress.value = ((float)_data.magic.Donation / _data.skillInfo.MaxDonation);
                panel.powerText.text = string.Format("{0} {1}/{2}({3}%)",
                    Utils.XLAT("alliance_altar_spell_power"),
                    _data.magic.Donation.ToString(),
                    _data.skillInfo.MaxDonation,
                    panel.powerProgress.value * 100f);

                // Disables the button when full and enables it otherwise. Because the check is
                // greater-than, a donation exactly equal to the maximum still leaves the button
                // enabled.
                panel.BT_PowerUp.isEnabled = _data.magic.Donation <= _data.skillInfo.MaxDonation;
            }
            else
            {
                panel.BT_PowerUp.gameObject.SetActive(false);
                panel.powerProgress.gameObject.SetActive(false);
            }

            //Time
            int timeRemaining = (int)_data.magic.TimerEnd - NetServerTime.inst.ServerTimestamp;
            if (timeRemaining > 0)
            {
                // The bar fills as the charge nears its end. Example: DonationTime 3600 and 900
                // seconds remaining give 1 - 0.25 = 0.75.
                panel.chargingTimeProgress.value = 1 - ((float)timeRemaining / _data.skillInfo.DonationTime);
                panel.chargingTimeText.text = string.Format("{0} {1}", Utils.XLAT("alliance_altar_charge_time_remaining"), Utils.FormatTime1(timeRemaining));
            }
            else
            {
                // Once the timer has passed, the bar is full and the countdown text is cleared.
                panel.chargingTimeProgress.value = 1;
                panel.chargingTimeText.text = string.Empty;
            }
        }
    }

    public virtual void OnSkillButtonClick()
    {
        // The popup is opened with no parameter, so it gets no link to this particular spell.
        UIManager.inst.OpenPopup("Alliance/DragonAltarPowerUpPopup", null);
    }

    public virtual void OnGotoButtonClick()
    {
        // The Goto button is enabled only when SetSinglePlayer found a city and saved its
        // location.
        if (_data.dataExist)
        {
            // The tile to jump to is built from the saved location's K, X and Y.
            LPTile lpTile = new LPTile();
            lpTile.k = _data.singlePlayerLoaction.K;
            lpTile.x = _data.singlePlayerLoaction.X;
            lpTile.y = _data.singlePlayerLoaction.Y;
            LinkerHub.Instance.LHGotoTile(lpTile);
        }
    }

    public virtual void OnMultsButtonClick()
    {
        AllianceWarTargetListPopup.Param param = new AllianceWarTargetListPopup.Param()
        {
            uids = new List<long>(_data.multiPlayerUids),
        };
        UIManager.inst.OpenPopup("Alliance/AllianceMagicWarTargetListPopup", param);
    }

    /// <summary>
    /// Unity calls Reset in the editor to fill the panel references by child path. If any path is
    /// missing, Find returns null and the GetComponent call that follows throws.
    /// </summary>
    public void Reset()
    {
        Transform trans = transform.Find("SkillContainer");
        panel.skillIcon = trans.Find("SkillIcon").GetComponent<UITexture>();
        panel.skillName = trans.Find("SkillName").GetComponent<UILabel>();
        panel.BT_PowerUp = trans.Find("Btn_PowerUp").GetComponent<UIButton>();
        panel.powerProgress = trans.Find("PowerSlider").GetComponent<UISlider>();
        panel.powerText = trans.Find("PowerSlider/Exp").GetComponent<UILabel>();
        panel.chargingTimeProgress = trans.Find("ChargeSlider").GetComponent<UISlider>();
        panel.chargingTimeText = trans.Find("ChargeSlider/Exp").GetComponent<UILabel>();

        panel.allianceContainer = transform.Find("TargetContainer/AllianceContainer");
        panel.allianceName = panel.allianceContainer.Find("Name").GetComponent<UILabel>();
        panel.allianceSysmbol = panel.allianceContainer.Find("AllianceSymbol").GetComponent<AllianceSymbol>();

        panel.singlePlayerContainer = transform.Find("TargetContainer/SinglePlayerContainer");
        panel.singlePlayerName = panel.singlePlayerContainer.Find("Name").GetComponent<UILabel>();
        panel.singlePlayerLocation = panel.singlePlayerContainer.Find("LocationText").GetComponent<UILabel>();
        panel.singlePlayerPortrait = panel.singlePlayerContainer.Find("Portrait").GetComponent<UITexture>();
        panel.BT_Goto = panel.singlePlayerContainer.Find("Btn_Goto").GetComponent<UIButton>();

        panel.multPlayerContainer = transform.Find("TargetContainer/MultiPlayersContainer");
        panel.multPlayerName = panel.multPlayerContainer.Find("Name").GetComponent<UILabel>();
        // Indices 0 to 2 match MULT_PLAYER_COUNT, so the arrays created in Panel are filled in
        // full.
        panel.multPlayerPortraitsContainer[0] = panel.multPlayerContainer.Find("Player1").transform;
        panel.multPlayerPortraitsContainer[1] = panel.multPlayerContainer.Find("Player2").transform;
        panel.multPlayerPortraitsContainer[2] = panel.multPlayerContainer.Find("Player3").transform;
        panel.multPlayerPortraits[0] = panel.multPlayerContainer.Find("Player1/Portrait").GetComponent<UITexture>();
        panel.multPlayerPortraits[1] = panel.multPlayerContainer.Find("Player2/Portrait").GetComponent<UITexture>();
        panel.multPlayerPortraits[2] = panel.multPlayerContainer.Find("Player3/Portrait").GetComponent<UITexture>();
        panel.multPlayerMoreSymbol = panel.multPlayerContainer.Find("MoreIcon").transform;
    }
}
