/*
 * Shows one king skill's name, description, requirement rows and use buttons, and casts the skill.
 * OnOpen stores the skill, hides the row template and calls UpdateUI, which fills the header,
 * disables both buttons and sets a dirty flag. The next Update then calls UpdateDetails to rebuild
 * the rows and decide whether every requirement is met. While a cooldown runs, the per-second tick
 * refreshes the countdown and calls UpdateUI again once it has expired. OnTextChanged limits the
 * target name for find_target skills, and OnButtonUseClicked casts the skill in a way chosen by
 * its SkillType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class KingSkillInfoPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public KingSkillInfo SkillInfo;
    }

    [SerializeField] private UILabel _labelName;
    [SerializeField] private UILabel _labelDesc;
    [SerializeField] private UITexture _textureIcon;
    [SerializeField] private UITable _table;
    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private UIButton _buttonUse;
    [SerializeField] private UIButton _buttonSearch;
    [SerializeField] private KingSkillDetailItem _kingSkillDetailItemTemplate;

    [SerializeField] private GameObject _rootForSearchMode;
    [SerializeField] private GameObject _rootForNormalMode;
    [SerializeField] private UILabel _remainCdForSearchMode;
    [SerializeField] private UILabel _remianCdForNormalMode;
    [SerializeField] private UIInput _inputUserName;

    /// <summary>
    /// Rows cloned from the template by CreateKingSkillDetailItem; DestoryAllKingSkillDetailItem
    /// destroys them and empties this list before each rebuild.
    /// </summary>
    private List<KingSkillDetailItem> _allKingSkillDetailItem = new List<KingSkillDetailItem>();

    private KingSkillInfo _kingSkillInfo;
    /// <summary>
    /// Set by UpdateDetails and true only when every shown requirement passes: coin cost, cooldown,
    /// uses left and king title. It gates both buttons, and OnTextChanged keeps the search button
    /// off while it is false.
    /// </summary>
    private bool _meetCondition;
    /// <summary>
    /// True while UpdateDetails found a cooldown still running; OnSecondTick does nothing
    /// otherwise.
    /// </summary>
    private bool _needUpdateCd;
    /// <summary>
    /// Set by UpdateUI and cleared by Update, which then rebuilds the detail rows once.
    /// </summary>
    private bool _detailsDirty;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Parameter param = orgParam as Parameter;
        _kingSkillInfo = param.SkillInfo;
        _kingSkillDetailItemTemplate.gameObject.SetActive(false);
        UpdateUI();

        if (Oscillator.IsAvailable)
        {
            // Subscribed here and removed in OnClose, so the tick only runs while the popup is
            // open. When the Oscillator is not available, both steps are skipped and the countdown
            // is never refreshed.
            Oscillator.Instance.secondEvent += OnSecondTick;
        }
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondTick;
        }
    }

    /// <summary>
    /// Refreshes only the countdown text. It needs this world's hall of king data and returns
    /// quietly without it.
    /// </summary>
    protected void OnSecondTick(int delta)
    {
        if (!_needUpdateCd)
        {
            return;
        }

        var hallOfKingData = DBManager.inst.DB_HallOfKing.Get(PlayerData.inst.userData.world_id);
        if (hallOfKingData == null)
        {
            return;
        }

        // A left time of exactly zero still shows a countdown; only a negative value triggers
        // UpdateUI. The rebuild that follows sees no running cooldown, clears _needUpdateCd and so
        // stops these refreshes.
        long leftTime = hallOfKingData.GetLeftSkillCdTime(_kingSkillInfo.internalId);
        if (leftTime >= 0)
        {
            // Both labels get the same text, because only the root for the current mode is active.
            _remainCdForSearchMode.text = _remianCdForNormalMode.text =
                ScriptLocalization.Get("throne_king_skill_cooldown", true) + Utils.FormatTime((int)leftTime, false, false);
        }
        else
        {
            UpdateUI();
        }
    }

    protected void UpdateUI()
    {
        var hallOfKingData = DBManager.inst.DB_HallOfKing.Get(PlayerData.inst.userData.world_id);
        if (hallOfKingData == null)
        {
            // Without hall of king data the header is not filled and the dirty flag is not set, so
            // no rows are built and the buttons keep their state.
            D.error("can not find hall of king data.");
            return;
        }

        _labelName.text = _kingSkillInfo.Loc_Name;
        var usedTimes = hallOfKingData.GetSkillUsedTimes(_kingSkillInfo.internalId);
        // Description placeholders: 0 is the cost, 1 is SkillParam1 minus SkillParam2 times the
        // uses so far, truncated to int (e.g. 100 - 10 * 3 = 70), and 2 is the maximum uses.
        Dictionary<string, string> para = new Dictionary<string, string>()
        {
            {"0", _kingSkillInfo.Cost.ToString() },
            {"1", ((int)(_kingSkillInfo.SkillParam1 - (_kingSkillInfo.SkillParam2 * usedTimes))).ToString()},
            {"2", _kingSkillInfo.MaxUse.ToString() }
        };
        _labelDesc.text = ScriptLocalization.GetWithPara(_kingSkillInfo.Loc_Desc, para, false);
        BuilderFactory.Instance.HandyBuild(_textureIcon, _kingSkillInfo.ImagePath, null);

        // The rows are rebuilt in the next Update rather than here, so several UpdateUI calls
        // before that frame cause a single rebuild.
        _detailsDirty = true;

        // Both buttons stay disabled until UpdateDetails has checked the requirements.
        _buttonUse.isEnabled = _buttonSearch.isEnabled = false;

        // find_target skills show the layout with the name input and the search button; every
        // other type shows the normal layout.
        if (_kingSkillInfo.SkillType == "find_target")
        {
            _rootForSearchMode.SetActive(true);
            _rootForNormalMode.SetActive(false);
        }
        else
        {
            _rootForSearchMode.SetActive(false);
            _rootForNormalMode.SetActive(true);
        }
    }

    protected void UpdateDetails()
    {
        var hallOfKingData = DBManager.inst.DB_HallOfKing.Get(PlayerData.inst.userData.world_id);
        if (hallOfKingData == null)
        {
            D.error("can not find hall of king data.");
            return;
        }

        var wonderData = DBManager.inst.DB_Wonder.Get(PlayerData.inst.userData.world_id);
        if (wonderData == null)
        {
            D.error("can not find wonder data.");
            return;
        }

        DestoryAllKingSkillDetailItem();

        long leftTime = hallOfKingData.GetLeftSkillCdTime(_kingSkillInfo.internalId);
        int usedTimes = hallOfKingData.GetSkillUsedTimes(_kingSkillInfo.internalId);

        //cost
        _meetCondition = true;
        // A zero cost adds no row. The amount is wrapped in NGUI red colour tags when the kingdom
        // coins fall short, e.g. a cost of 500 against 300 coins.
        if (_kingSkillInfo.Cost > 0)
        {
            string contextCost = ScriptLocalization.Get("throne_king_skill_currency_needed", true);
            if (_kingSkillInfo.Cost > hallOfKingData.KingdomCoin)
            {
                _meetCondition = false;
                contextCost += string.Format("[ff0000]{0}[-]", _kingSkillInfo.Cost);

            }
            else
            {
                contextCost += string.Format("{0}", _kingSkillInfo.Cost);
            }
            var t = CreateKingSkillDetailItem();
            t.SetContext(contextCost);
        }

        //cd
        if (_kingSkillInfo.CD > 0)
        {
            // This row is added only when the skill has a cooldown. It shows the full CD length,
            // not the time left, and turns red and fails the requirement while any cooldown
            // remains.
            string contextCd = ScriptLocalization.Get("throne_king_skill_cooldown", true);
            if (leftTime > 0)
            {
                _meetCondition = false;
                contextCd += string.Format("[ff0000]{0}[-]", Utils.FormatTime(_kingSkillInfo.CD, false, false));
            }
            else
            {
                contextCd += string.Format("{0}", Utils.FormatTime(_kingSkillInfo.CD, false, false));
            }
            var t = CreateKingSkillDetailItem();
            t.SetContext(contextCd);
        }

        //max use count
        string contextMaxUse = ScriptLocalization.Get("throne_king_skill_times_remaining", true);
        // Uses left is MaxUse minus the uses so far; for example, MaxUse 3 with 3 uses gives 0,
        // shown in red as 0/3, which fails the requirement. This row is always added.
        var diffVal = _kingSkillInfo.MaxUse - usedTimes;
        if (diffVal <= 0)
        {
            _meetCondition = false;
            contextMaxUse += string.Format("[ff0000]{0}/{1}[-]", diffVal, _kingSkillInfo.MaxUse);
        }
        else
        {
            contextMaxUse += string.Format("{0}/{1}", diffVal, _kingSkillInfo.MaxUse);
        }
        var tu = CreateKingSkillDetailItem();
        tu.SetContext(contextMaxUse);

        //wonder title
        string contextWonderTitle = ScriptLocalization.Get("throne_kings_chamber_skill_requirements", true);
        // The requirement always names the title with id 1 from DB_WonderTitle, and it is met only
        // when the player's uid equals the wonder's KING_UID.
        int wonderKingTitle = 1;
        WonderTitleInfo wonderTitleInfo = ConfigManager.inst.DB_WonderTitle.Get(wonderKingTitle.ToString());
        string wonderTitle = wonderTitleInfo.Name;

        if (PlayerData.inst.uid != wonderData.KING_UID)
        {
            _meetCondition = false;
            contextWonderTitle += string.Format("[ff0000]{0}[-]", wonderTitle);
        }
        else
        {
            contextWonderTitle += string.Format("{0}", wonderTitle);
        }
        var tw = CreateKingSkillDetailItem();
        tw.SetContext(contextWonderTitle);

        //button state
        _remainCdForSearchMode.gameObject.SetActive(leftTime > 0);
        // The countdown labels in both layouts are shown only while leftTime is positive.
        _remianCdForNormalMode.gameObject.SetActive(leftTime > 0);
        // Both buttons follow the combined result; OnTextChanged later narrows the search button
        // further by name length.
        _buttonUse.isEnabled = _buttonSearch.isEnabled = _meetCondition;

        // Recomputed on each rebuild, so the per-second tick updates the text only while leftTime
        // is positive.
        _needUpdateCd = false;
        if (leftTime > 0)
        {
            _needUpdateCd = true;
            _remainCdForSearchMode.text = _remianCdForNormalMode.text =
                ScriptLocalization.Get("throne_king_skill_cooldown", true) + Utils.FormatTime((int)leftTime, false, false);
        }

        // Lays out the newly created rows right away, in this same call.
        _table.repositionNow = true;
        _table.Reposition();
        
        // Movement is unrestricted only around ResetPosition; momentum is then zeroed before
        // vertical movement is restored, so the list starts at rest.
        _scrollView.movement = UIScrollView.Movement.Unrestricted;
        _scrollView.ResetPosition();
        _scrollView.currentMomentum = Vector3.zero;
        _scrollView.movement = UIScrollView.Movement.Vertical;
    }

    protected void DestoryAllKingSkillDetailItem()
    {

        foreach (KingSkillDetailItem item in _allKingSkillDetailItem)
        {
            // DestroyImmediate removes the old rows at once, so the Reposition at the end of
            // UpdateDetails lays out only the new ones; a deferred Destroy would leave the old
            // rows under the table until the end of the frame.
            DestroyImmediate(item.gameObject);
        }
        _allKingSkillDetailItem.Clear();
    }

    protected KingSkillDetailItem CreateKingSkillDetailItem()
    {
        // The template stays inactive after OnOpen, so each clone is activated, parented under the
        // table and given unit local scale, because SetParent keeps the world transform by
        // default.
        GameObject newObj = GameObject.Instantiate(_kingSkillDetailItemTemplate.gameObject) as GameObject;
        newObj.SetActive(true);
        newObj.transform.SetParent(_table.transform);
        newObj.transform.localScale = Vector3.one;

        var com = newObj.GetComponent<KingSkillDetailItem>();
        _allKingSkillDetailItem.Add(com);
        return com;
    }

    protected void Update()
    {
        // Clearing the flag before UpdateDetails means a failed rebuild, such as missing hall of
        // king or wonder data, is not retried every frame; only the next UpdateUI sets the flag
        // again.
        if (_detailsDirty)
        {
            _detailsDirty = false;
            UpdateDetails();
        }
    }

    #region CallBack
    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private string _previousMessage;
    public void OnTextChanged()
    {
        // Newlines are stripped, and an edit that would exceed 16 UTF-8 bytes is reverted to the
        // last accepted text, or to empty if there is none. The limit counts bytes, not
        // characters: 16 ASCII letters fit, but six CJK characters at 3 bytes each make 18 and are
        // rejected.
        string text = _inputUserName.value;
        text = text.Replace("\n", string.Empty);
        byte[] messageBytes = Encoding.UTF8.GetBytes(text);
        if (messageBytes.Length > 16)
        {
            text = _previousMessage ?? string.Empty;
        }
        _previousMessage = text;
        _inputUserName.value = text;

        int nameByteLength = Encoding.UTF8.GetBytes(text).Length;
        // Search needs a name of 3 to 16 bytes and all requirements met; for example, "ab" is only
        // 2 bytes and keeps it disabled.
        bool searchButtonIsEnable = true;
        searchButtonIsEnable = searchButtonIsEnable && nameByteLength >= 3;
        searchButtonIsEnable = searchButtonIsEnable && nameByteLength <= 16;
        _buttonSearch.isEnabled = searchButtonIsEnable && _meetCondition;
    }

    public void OnButtonUseClicked()
    {
        // after_war_training and get_gold need no target: the popup closes and the cast request is
        // sent without a response handler.
        if (_kingSkillInfo.SkillType == "after_war_training" || _kingSkillInfo.SkillType == "get_gold")
        {
            UIManager.inst.ClosePopup(ID);
            Hashtable hashtable = new Hashtable()
            {
                {"skill_id",_kingSkillInfo.internalId}
            };
            RequestManager.inst.SendRequest("king:castKingSkill", hashtable, null, true);
        }
        else if (_kingSkillInfo.SkillType == "force_teleport" || _kingSkillInfo.SkillType == "send_troop_forbidden")
        {
            // force_teleport and send_troop_forbidden close every window and hand the cast over to
            // HallOfKingdomUtils.CastKingSkill. A SkillType not named in these branches does
            // nothing.
            UIManager.inst.CloseDlg(null);
            UIManager.inst.CloseAllPopup();
            HallOfKingdomUtils.CastKingSkill(_kingSkillInfo);
        }
        else if (_kingSkillInfo.SkillType == "find_target")
        {
            // The name is sent as typed in target_name; OnTextChanged has already limited it to 16
            // UTF-8 bytes.
            var name = _inputUserName.value;
            Hashtable hashtable = new Hashtable()
            {
                {"skill_id",_kingSkillInfo.internalId},
                {"params", new Hashtable {{"target_name", name} } }
            };
            RequestManager.inst.SendRequest("king:castKingSkill", hashtable, (result, ret) =>
            {
                if (result)
                {
                    Hashtable table = ret as Hashtable;
                    // The view only moves when the reply holds k, x and y; a value that fails to
                    // parse becomes 0 through TryParse.
                    if (null != table &&
                        table.ContainsKey("k") &&
                        table.ContainsKey("x") &&
                        table.ContainsKey("y"))
                    {
                        int.TryParse(table["k"].ToString(), out int k);
                        int.TryParse(table["x"].ToString(), out int x);
                        int.TryParse(table["y"].ToString(), out int y);
                        Coordinate coord = new Coordinate(k, x, y);

                        // Outside PVP mode, the mode switch happens under the cloud cover and the
                        // coordinate is left in PVPMap.PendingGotoRequest; in PVP mode the map
                        // jumps there directly.
                        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                        {
                            UIManager.inst.Cloud.CoverCloud(() =>
                            {
                                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                                PVPMap.PendingGotoRequest = coord;
                            });
                        }
                        else
                        {
                            PVPSystem.Instance.Map.GotoLocation(coord, false);
                        }

                        // All windows close right after the move has been started or queued.
                        UIManager.inst.CloseDlg(null);
                        UIManager.inst.CloseAllPopup();
                    }
                }
            }, true);
        }
    }
    #endregion
}
