using DB;
using System;
using UnityEngine;

/// <summary>
/// The HUD over the city and the maps: the player's resources and gold, the hero and talent
/// minis, the build queue and the main buttons, with one part per game location (PART_CITY and
/// the others) of which SwitchToPart shows one. UIManager makes it at game start and shows it
/// while no dialog is open.
/// </summary>
public class PublicHUD : UI.Hud
{
    [Serializable]
    public class CityButtons
    {
        /// <summary>
        /// Shown while the city wall burns.
        /// </summary>
        public GameObject mBurningButton;
    }

    public GameObject mCityPart;
    public GameObject mKingdomPart;
    public GameObject mWorldPart;
    public GameObject mMiniMapPart;
    public GameObject mDragonKnightPart;

    public HUDResource mFood;
    public HUDResource mWood;
    public HUDResource mOre;
    public HUDResource mSilver;
    public UILabel mGoldValue;

    public HeroMiniDlg heroMiniDlg;
    public DragonKnightTalentMiniDlg talentMiniDlg;
    public BuildQueueUI buildQueueUI;
    public CityButtons mCityButtons;
    public GameObject mQuestBtn;
    public GameObject mKingdomBtn;
    public GameObject mAllianceBtn;

    /// <summary>
    /// Spins while the kingdom map waits for its blocks.
    /// </summary>
    public GameObject KingdomSpin;
    /// <summary>
    /// Points from the kingdom map's centre to the player's city.
    /// </summary>
    public DistanceMarker CityLocationMarker;
    public UILabel mKingdomCoordinate;
    public UILabel mKingdomName;

    /// <summary>
    /// Tells the player which building to pick while buildings are moved; one child per step.
    /// </summary>
    public GameObject mBuildingMovePanel;
    public GameObject[] mBuildingMoveSteps;

    private GAME_LOCATION _location = GAME_LOCATION.CITY;
    private bool _selectTargetMode;

    public bool IsShow
    {
        get { return _state.isStatesDisplayed || _state.isStatesFocused; }
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        SwitchToPart(_location);
        UpdateResources(0);
        Oscillator.Instance.secondEvent -= UpdateResources;
        Oscillator.Instance.secondEvent += UpdateResources;
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateResources;
        }
    }

    void OnDestroy()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateResources;
        }
    }

    /// <summary>
    /// Shows the part of the given location and hides the others.
    /// </summary>
    public void SwitchToPart(GAME_LOCATION location)
    {
        _location = location;
        _selectTargetMode = false;
        ShowParts(true);
    }

    void ShowParts(bool show)
    {
        NGUITools.SetActive(mCityPart, show && _location == GAME_LOCATION.CITY);
        NGUITools.SetActive(mKingdomPart, show && _location == GAME_LOCATION.KINGDOM);
        NGUITools.SetActive(mWorldPart, show && _location == GAME_LOCATION.WORLD);
        NGUITools.SetActive(mMiniMapPart, show && _location == GAME_LOCATION.MINI_MAP);
        NGUITools.SetActive(mDragonKnightPart, show && _location == GAME_LOCATION.DRAGON_KNIGHT);
    }

    /// <summary>
    /// While the player picks a target on the map the location's part is put away.
    /// </summary>
    public void EnterSelectTargetMode()
    {
        _selectTargetMode = true;
        ShowParts(false);
    }

    public void ExitSelectTargetMode()
    {
        if (_selectTargetMode)
        {
            SwitchToPart(_location);
        }
    }

    /// <summary>
    /// The map button: from the city to the map the player's city stands on (the pit's, at the
    /// city, as the pit's entry opens it while the player is in it, else the kingdom), from a map
    /// back to the city (the mini map, shown in the map's place, closed), behind the cloud cover.
    /// </summary>
    public void OnKingdomMapBtnPressed()
    {
        GameEngine.GameMode target;
        switch (GameEngine.Instance.CurrentGameMode)
        {
            case GameEngine.GameMode.CityMode:
                if (PlayerData.inst.IsInPit)
                {
                    PitExplorePayload.Instance.EnterPitExplore();
                    return;
                }
                target = GameEngine.GameMode.PVPMode;
                break;
            case GameEngine.GameMode.PVPMode:
            case GameEngine.GameMode.PitMode:
                target = GameEngine.GameMode.CityMode;
                break;
            default:
                return;
        }
        UI.UIManager.inst.Cloud.CoverCloud(() =>
        {
            if (MiniMapSystem.Instance != null) MiniMapSystem.Instance.Close();
            GameEngine.Instance.CurrentGameMode = target;
        });
    }

    /// <summary>
    /// The map's mini map button: the overview map, made and opened as MiniMapSystem says, in the map's
    /// place (its tap on a kingdom shows the map again).
    /// </summary>
    public void OnMiniMapBtnPressed()
    {
        PVPSystem.Instance.Hide();
        MiniMapSystem.Init();
        MiniMapSystem.Instance.Open();
    }

    /// <summary>
    /// The gold button opens the in-app store.
    /// </summary>
    public void OnRunesClicked()
    {
        Utils.ShowIAPStore();
    }

    /// <summary>
    /// The alliance button: the player's alliance, or without one the alliances to join.
    /// </summary>
    public void OnAllianceBtnPressed()
    {
        UI.UIManager.inst.OpenDlg(PlayerData.inst.allianceId != 0 ? "Alliance/AllianceDlg" : "Alliance/AllianceJoinDlg", null, true, true, true);
    }

    /// <summary>
    /// Step 1 asks for the building to move, step 2 for where it goes.
    /// </summary>
    public void ShowBuildingMovePanel(int step)
    {
        NGUITools.SetActive(mBuildingMovePanel, true);
        for (int i = 0; i < mBuildingMoveSteps.Length; i++)
        {
            NGUITools.SetActive(mBuildingMoveSteps[i], i == step - 1);
        }
    }

    public void HideBuildingMovePanel()
    {
        NGUITools.SetActive(mBuildingMovePanel, false);
    }

    public void SetKingdomInfo(ActiveKingdom kingdom)
    {
        if (mKingdomName != null)
        {
            mKingdomName.text = string.Format("#{0}", kingdom.WorldID);
        }
    }

    /// <summary>
    /// Writes where the kingdom map is centred (the map's jumps set its place before they move it, so the
    /// label is written even where the place was already set).
    /// </summary>
    public void UpdateKingdomCoordinate(Coordinate current, Coordinate last)
    {
        if (mKingdomCoordinate == null)
        {
            return;
        }
        mKingdomCoordinate.text = "K: " + current.K + " X: " + current.X + " Y: " + current.Y;
    }

    void UpdateResources(int serverTime)
    {
        DB.CityData city = PlayerData.inst.playerCityData;
        if (city != null)
        {
            SetResource(mFood, city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD));
            SetResource(mWood, city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD));
            SetResource(mOre, city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE));
            SetResource(mSilver, city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER));
        }
        if (mGoldValue != null && PlayerData.inst.userData != null)
        {
            mGoldValue.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
        }
    }

    static void SetResource(HUDResource hudResource, double amount)
    {
        if (hudResource != null)
        {
            hudResource.SetLevels((long)amount, 0);
        }
    }
}
