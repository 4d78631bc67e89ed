/*
 * Shows one level of a day's trial group as a scrolling map of cities, chests and connecting
 * lines, and lets the player step between levels. OnOpen works out the group and its level range
 * from the day, then asks the server for battle status; the reply redraws the map and scrolls to
 * the latest available battle. Each redraw recycles the pooled city items and places them under
 * named anchor children. Chests and lines already sit in the scene and are only found by name and
 * updated. The timer, attack-show and group-complete handlers are attached in OnShow and detached
 * in OnHide.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class MerlinTrialsLevelDialog : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        public int day;
    }

    /// <summary>
    /// Anchor names are built from a battle's coordinates, its 1-based index and a line's side. For
    /// example, a first battle at coordinates (1, 0) uses castleItem_1_0, chestItem_1 and line_1_0,
    /// plus line_1_1 if a second battle follows.
    /// </summary>
    private const string cityTName = "castleItem_{0}_{1}";
    private const string lineTName = "line_{0}_{1}";
    private const string chestTName = "chestItem_{0}";

    public UILabel _title;
    public UILabel _floorValue;
    public GameObject _passIcon;
    public GameObject _mysteryRoot;
    public GameObject _cityRoot;
    public GameObject _chestRoot;
    public GameObject _lineRoot;
    public MerlinTrialCityItem _cityTemplate;
    public UIScrollView _scrollView;
    public UITexture _bgTexture;
    public UIButton _leftArrow;
    public UIButton _rightArrow;
    public GameObject _leftHint;
    public GameObject _rightHint;
    public GameObject _leftEffect;
    public GameObject _rightEffect;
    public UILabel _labelMysteryShopEndTime;
    
    private int _day;
    /// <summary>
    /// The level on display. It starts at the latest level reached and changes only through
    /// SwitchLevel, which OnLeftClick and OnRightClick keep within _minLevel.._maxLevel.
    /// </summary>
    private int _curLevel;
    private int _groupId;
    private int _minLevel;
    private int _maxLevel;
    /// <summary>
    /// The battle whose mystery shop timer and visibility are shown. It is set once, in OnOpen.
    /// </summary>
    private int _curBattleId;

    /// <summary>
    /// City items currently on the map, and hidden items waiting for reuse. RecycleCities moves
    /// every item from the first stack to the second, and AllocateItem takes from the second before
    /// it clones the template.
    /// </summary>
    private readonly Stack<MerlinTrialCityItem> _usedCityItems = new Stack<MerlinTrialCityItem>();
    private readonly Stack<MerlinTrialCityItem> _unusedCityItems = new Stack<MerlinTrialCityItem>();

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);

        Parameter tmpParam = orgParam as Parameter;
        if (tmpParam == null)
        {
            // Without a Parameter the fields keep their defaults and no battle status is
            // requested.
            return;
        }

        _day = tmpParam.day;
        _groupId = ConfigManager.inst.DB_MerlinTrialsGroup.Day2Group(_day);
        _minLevel = ConfigManager.inst.DB_MerlinTrialsLayer.GetMinLevel(_groupId);
        _maxLevel = ConfigManager.inst.DB_MerlinTrialsLayer.GetMaxLevel(_groupId);
        _curLevel = MerlinTrialsHelper.inst.LatestLevelConfig(_groupId).level;
        _curBattleId = MerlinTrialsHelper.inst.LatestAvaliableTrialConfig(_groupId).internalId;
        // The template is only used as a source for clones; hiding it keeps it off the map.
        _cityTemplate.gameObject.SetActive (false);
        FixScrollView();

        MerlinTrialsHelper.inst.RequestBattleStatus(_groupId, OnReqeustBattleStatusCallback);
    }

    private void FixScrollView()
    {
        Vector2 windowSize = _scrollView.panel.GetWindowSize();
        // Keeps the panel's window size but offsets its rect by 50 on y, then places the
        // background half a window width to the left.
        _scrollView.panel.SetRect(0, 50, windowSize.x, windowSize.y);
        _bgTexture.transform.localPosition = new Vector3(-windowSize.x / 2, 0, 0);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Draws the map from local data before the server reply arrives; the status callback
        // redraws it once the reply comes in.
        UpdateUI(_curLevel);
        UpdateArrow();
        UpdateMysteryShopTime();
        UpdateMysteryShopStatus();
        AddEventHandler();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
    }

    public override void OnBackButtonPress()
    {
        // The base back action runs inside the cloud cover's callback, after PokeCloud, so the
        // dialog closes behind the cloud.
        UIManager.inst.Cloud.CoverCloud(delegate()
        {
            UIManager.inst.Cloud.PokeCloud(null);
            base.OnBackButtonPress();
        });
    }

    public override void OnCloseButtonPress()
    {
        UIManager.inst.Cloud.CoverCloud(delegate()
        {
            UIManager.inst.Cloud.PokeCloud(null);
            base.OnCloseButtonPress();
        });
    }

    private void OnReqeustBattleStatusCallback(object orgData)
    {
        UpdateUI(_curLevel);
        UpdateArrow();
        MerlinTrialsMainInfo firstAvaliableBattle = MerlinTrialsHelper.inst.LatestAvaliableTrialConfig(_groupId);
        // Jumps without animation to the group's latest available battle. This only has an effect
        // if that battle's city is on the level shown.
        this.ScrollToCity(firstAvaliableBattle.internalId);
    }

    private void RecycleCities()
    {
        while (this._usedCityItems.Count > 0) {
            MerlinTrialCityItem item = this._usedCityItems.Pop();
            // Detaching the item lets a later AllocateItem hand it to a different anchor, and
            // hidden items take up no place on the map.
            item.transform.parent = null;
            item.gameObject.SetActive(false);
            this._unusedCityItems.Push(item);
        }
    }

    private MerlinTrialCityItem AllocateItem(GameObject root)
    {
        MerlinTrialCityItem item;
        if (_unusedCityItems.Count == 0) {
            GameObject itemObject = NGUITools.AddChild (root, _cityTemplate.gameObject);
            item = itemObject.GetComponent<MerlinTrialCityItem>();
        } else {
            item = _unusedCityItems.Pop();
            item.transform.parent = root.transform;
        }
        item.gameObject.SetActive (true);
        // Setting transform.parent keeps the world position, so the local position and scale are
        // reset to sit the item exactly on its new anchor.
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        this._usedCityItems.Push(item);
        return item;
    }
    
    private void AddEventHandler()
    {
        // These handlers are subscribed on show and removed on hide, so a hidden dialog receives
        // no timer ticks and no events.
        Oscillator.Instance.secondEvent += OnSecond;
        AttackShowManager.Instance.onAttackShowTerminate += OnAttackShowTerminate;
        MerlinTrialsHelper.inst.onGroupComplete += OnGroupComplete;
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= OnSecond;
        AttackShowManager.Instance.onAttackShowTerminate -= OnAttackShowTerminate;
        MerlinTrialsHelper.inst.onGroupComplete -= OnGroupComplete;
    }

    void OnSecond(int time)
    {
        UpdateMysteryShopTime();
    }

    void OnAttackShowTerminate()
    {
        UpdateMysteryShopStatus();
    }

    void OnGroupComplete(int group)
    {
        UpdateUI(_curLevel);
    }

    private void UpdateUI(int level)
    {
        MerlinTrialsGroupInfo groupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.Get(this._groupId);
        _title.text = groupInfo.LocName;
        _floorValue.text = Utils.XLAT("trial_current_stage_level", "0", level.ToString());
        // The pass icon reflects the whole group, not just the level shown.
        _passIcon.SetActive(MerlinTrialsHelper.inst.IsGroupComplete(_groupId));

        //update background
        int layerId = ConfigManager.inst.DB_MerlinTrialsLayer.GetLayerId(_groupId, level);
        MerlinTrialsLayerInfo layerInfo = ConfigManager.inst.DB_MerlinTrialsLayer.Get(layerId);
        // Loads the level's background texture; the texture height is set to 1550 only after a
        // successful load.
        BuilderFactory.Instance.HandyBuild(_bgTexture, layerInfo.BackgroundPath, (bool ret) => 
        {
            if (ret) 
            {
                _bgTexture.height = 1550;
            }
        }, true, false, "Texture/STATIC_TEXTURE/bg_MelinTiralLevel_0");
        
        //update city, chest and line
        var mainConfigs = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByLayerId(this._groupId, layerId);
        // Every redraw returns the previous cities to the pool before allocating one city item per
        // battle of this layer.
        RecycleCities();
        for (int i = 0, size = mainConfigs.Count; i < size; ++i)
        {
            MerlinTrialsMainInfo mainInfo = mainConfigs[i];
            int battleId = mainInfo.internalId;
            string cityName = string.Format(cityTName, mainInfo.coordinateX, mainInfo.coordinateY);
            UpdateCityItem(battleId, cityName);

            string chestName = string.Format(chestTName, i + 1);
            UpdateChest(battleId, chestName);

            string lineName = string.Format(lineTName, i + 1, 0);
            // Lines form a zigzag between consecutive battles. A battle's outgoing line tilts -45
            // degrees if the battle is on row 0 and 45 otherwise; the line into the next battle
            // tilts 45 if that battle is on row 0 and -45 otherwise. For example, battle 1 on row
            // 0 followed by battle 2 on row 1 gives -45 for line_1_0 and -45 for line_1_1.
            int angle = mainInfo.coordinateY == 0 ? -45 : 45;
            UpdateLine(lineName, angle);
            // The last battle of the layer gets no second line.
            if (i < mainConfigs.Count - 1)
            {
                MerlinTrialsMainInfo nextInfo = mainConfigs[i + 1];
                lineName = string.Format(lineTName, i + 1, 1);
                angle = nextInfo.coordinateY == 0 ? 45 : -45;
                UpdateLine(lineName, angle);
            }
        }
    }

    private void UpdateCityItem(int battleId, string cityName)
    {
        // The anchor must exist under _cityRoot with exactly this name; FindChild returns null
        // otherwise, and reading .gameObject from null throws.
        GameObject cityGameObject = this._cityRoot.transform.FindChild(cityName).gameObject;
        MerlinTrialCityItem cityItem = AllocateItem(cityGameObject);
        // The item's select, focus and battle-finish callbacks are all handled by this dialog.
        cityItem.FeedData(new MerlinTrialCityItemData()
        {
            battleId = battleId,
            onSelectAction = OnSelectHandler,
            onFocusAction = OnFocusHandler,
            onBattleFinishAction = OnBattleFinished
        });
    }

    private void UpdateMysteryShopTime()
    {
        // Seconds left is the shop's end time minus the server time; an end of 1000 and a current
        // time of 940 give 60. At zero or below the mystery root is hidden, although the label is
        // still written first.
        int leftTime = MerlinTrialsHelper.inst.GetMysteryShopEndTime(_curBattleId) - NetServerTime.inst.ServerTimestamp;
        _labelMysteryShopEndTime.text = Utils.FormatTime(leftTime, true, false);
        if (leftTime <= 0)
        {
            NGUITools.SetActive(this._mysteryRoot, false);
        }
    }

    private void UpdateMysteryShopStatus()
    {
        // Visibility is worked out again on show and after each attack show ends.
        NGUITools.SetActive(this._mysteryRoot, MerlinTrialsHelper.inst.ShouldShowMysteryShop(_curBattleId));
    }

    void OnSelectHandler(int battleId)
    {
        SelectCityItem(battleId);
    }

    private void SelectCityItem(int battleId)
    {
        foreach (MerlinTrialCityItem cityItem in _usedCityItems) {
            // Only the item whose battle id matches shows its circle menu; passing -1 closes every
            // menu.
            cityItem.ShowCircleMenu(cityItem.BattleId == battleId);
        }
    }

    void OnFocusHandler(int battleId)
    {
        // Focusing first closes every menu, then scrolls smoothly and reopens the focused battle's
        // menu once the spring finishes.
        SelectCityItem (-1);
        ScrollToCity(battleId, this.SelectCityItem, true);
    }

    /// <summary>
    /// Only city items on the current level are searched, so a battle on another level causes no
    /// scroll and no callback.
    /// </summary>
    void ScrollToCity(int battleId, Action<int> finishCallback = null, bool smooth = false)
    {
        float areaX = _scrollView.panel.GetWindowSize().x;
        float bgX = _bgTexture.width;
        float offsetMinX = 0;
        float offsetMaxX = bgX - areaX;
        float areaCenterX = areaX / 2;
        float offsetCenter = areaCenterX;

        foreach (MerlinTrialCityItem item in _usedCityItems)
        {
            if (item.BattleId != battleId)
                continue;
            Vector3 cityPos = _scrollView.transform.InverseTransformPoint(item.transform.position);
            float deltaX = cityPos.x - areaCenterX;
            float panelX = 0 - _scrollView.transform.localPosition.x;
            // deltaX + offsetCenter equals cityPos.x, so the target is the city's x clamped to
            // 0..(background width - window width). With a window of 1000 and a background of
            // 2000, a city at 1700 is clamped to a target of 1000.
            float targetX = deltaX + offsetCenter;
            targetX = Mathf.Clamp(targetX, offsetMinX, offsetMaxX);
            if (smooth)
            {
                // The spring moves the scroll view to -targetX at strength 15, and the callback
                // waits until the spring finishes.
                SpringPanel springPanel = SpringPanel.Begin(_scrollView.gameObject, new Vector3(-targetX, 0, 0), 15.0f);
                springPanel.onFinished = delegate()
                {
                    if (finishCallback != null)
                    {
                        finishCallback(battleId);
                    }
                };
            }
            else
            {
                // Moves by the difference from the current offset. At a local x of -200 and a
                // target of 700, panelX is 200, the move is -500, and the scroll view ends at
                // -700.
                _scrollView.MoveRelative(new Vector3(panelX - targetX, 0, 0));
                if (finishCallback != null)
                {
                    finishCallback(battleId);
                }
            }
        }
    }

    void OnBattleFinished(int battleId)
    {
        // Only finishing a level's last battle can open the next level, so only then are the
        // arrows refreshed.
        if (MerlinTrialsHelper.inst.IsLastBattleOfLevel(battleId))
        {
            this.UpdateArrow();
        }
    }

    private void UpdateLine(string lineName, float angle)
    {
        Transform lineTransTemp = this._lineRoot.transform.FindChild(lineName);
        lineTransTemp.eulerAngles = new Vector3(0, 0, angle);
    }

    private void UpdateChest(int battleId, string chestName)
    {
        GameObject chestObject = this._chestRoot.transform.FindChild(chestName).gameObject;
        MerlinTrialChestItem chestItem = chestObject.GetComponent<MerlinTrialChestItem>();
        chestItem.FeedData(new MerlinTrialChestItemData()
        {
            battleId = battleId
        });
    }

    public void OnDetailClick()
    {
        UIManager.inst.OpenPopup("MerlinTrials/TrialDetailsPopup", new MerlinTrialsDetailPopup.Parameter() {index= this._day});
    }

    public void OnHistoryClick()
    {
        UIManager.inst.OpenPopup("MerlinTrials/MerlinTrialsHistoryPopup", null);
    }

    public void OnLeftClick()
    {
        if (_curLevel <= _minLevel)
        {
            return;
        }
        SwitchLevel(_curLevel - 1);
    }

    public void OnRightClick()
    {
        if (_curLevel >= _maxLevel)
        {
            return;
        }

        MerlinTrialsLayerInfo info = MerlinTrialsHelper.inst.LatestLevelConfig(_groupId);
        // The right arrow only goes up to the latest level reached; trying to go beyond it shows a
        // toast instead.
        if (_curLevel >= info.level)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_trial_complete_final_challenge"));
            return;
        }
        SwitchLevel(_curLevel + 1);
    }

    void SwitchLevel(int targetLevel)
    {
        if (_curLevel == targetLevel)
        {
            return;
        }
        _curLevel = targetLevel;

        // The level change happens under cloud cover: the scroll position is reset, the arrows and
        // map are redrawn, and the view jumps to the highest available battle on the new level.
        UIManager.inst.Cloud.CoverCloud(delegate ()
        {
            UIManager.inst.Cloud.PokeCloud(null);
            _scrollView.ResetPosition();
            UpdateArrow();
            UpdateUI(_curLevel);
            MerlinTrialsMainInfo firstAvaliableBattle = MerlinTrialsHelper.inst.MaxAvaliableTrialConfig(_groupId, _curLevel);
            this.ScrollToCity(firstAvaliableBattle.internalId);
        });
    }

    private void UpdateArrow()
    {
        // An arrow is shown only where a neighbouring level exists. The right arrow is also
        // disabled, with its effect hidden, at or above the latest level reached.
        _leftArrow.gameObject.SetActive(_curLevel > _minLevel);
        _rightArrow.gameObject.SetActive(_curLevel < _maxLevel);

        MerlinTrialsLayerInfo info = MerlinTrialsHelper.inst.LatestLevelConfig(_groupId);
        _rightArrow.isEnabled = _curLevel < info.level;
        _rightEffect.SetActive(_curLevel < info.level);

        // Each hint marks an unclaimed chest on the neighbouring level, and no hint is shown past
        // either end of the range.
        this._leftHint.SetActive(_curLevel != _minLevel && MerlinTrialsHelper.inst.HasUnclaimedChest(_groupId, _curLevel - 1));
        this._rightHint.SetActive(_curLevel != _maxLevel && MerlinTrialsHelper.inst.HasUnclaimedChest(_groupId, _curLevel + 1));
    }

    public void OnMysteryRewardClick()
    {
        MerlinTrialsMainInfo battle = MerlinTrialsHelper.inst.LatestAvaliableTrialConfig(_groupId);
        // 0 is sent when no available battle is found.
        UIManager.inst.OpenPopup("MerlinTrials/MerlinMysteryStorePopup", new MerlinMysteryStorePopup.Parameter() { merlinTrialsMainId = battle != null ? battle.internalId : 0 });
    }

    public void OnOtherAreaClick()
    {
        // Passing 0 makes every item whose battle id is not 0 close its circle menu.
        this.SelectCityItem(0);
    }
}
