/*
 * Runs the dice game screen: it shows the props count, costs, score and reward board, and sends
 * refresh, single-roll and ten-roll requests through DicePayload.Instance. A roll reply is parsed
 * into reward records, and the last record sets the faces the two dice animators land on. A
 * coroutine then waits out the roll before it plays a collect effect or opens the ten-roll results
 * popup. ShowMainContent is the shared redraw for texts, cost colours and free-button swaps, and
 * the popups opened from here call back into it when they finish. Board slots come from a pool on
 * each board redraw and go back to it when the dialog hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class DicePlayDlg : Dialog
{
    [SerializeField]
    private UILabel _labelTitle;
    
    [SerializeField]
    private UILabel _labelPropsCount;
    
    [SerializeField]
    private UITexture _textureProps;

    [SerializeField]
    private UILabel[] _labelRewardNumerals;

    [SerializeField]
    private UITexture _textureNpc;
    
    [SerializeField]
    private UIButton _buttonRefresh;
    
    [SerializeField]
    private UIButton _buttonRefreshFree;
    
    [SerializeField]
    private UIButton _buttonPlayOne;
    
    [SerializeField]
    private UIButton _buttonPlayOneFree;

    [SerializeField]
    private UIButton _buttonPlayTen;
    
    [SerializeField]
    private UILabel _labelRefreshCost;
    
    [SerializeField]
    private UILabel _labelPlayOneCost;
    
    [SerializeField]
    private UILabel _labelPlayTenCost;

    [SerializeField]
    private UILabel _labelScore;
    
    [SerializeField]
    private UITexture _texturePlayOneProps;

    [SerializeField]
    private UITexture _texturePlayTenProps;
    
    [SerializeField]
    private GameObject _itemPrefab;

    [SerializeField]
    private Transform[] _iconRewardNodes;
    
    [SerializeField]
    private Animator _leftDiceAnimator;

    [SerializeField]
    private Animator _rightDiceAnimator;

    [SerializeField]
    private GameObject _scoreHintNode;

    [SerializeField]
    private GameObject _freeRewardHintNode;

    private Color _refreshCostTextColor;
    private Color _dicePlayCostTextColor;
    
    /// <summary>
    /// Reward slots on the board, keyed by node index; ShowRewardContent fills it and ClearData
    /// empties it.
    /// </summary>
    private Dictionary<int, DiceRewardSlot> _itemDict = new Dictionary<int, DiceRewardSlot>(); 
    private GameObjectPool _itemPool = new GameObjectPool();

    /// <summary>
    /// Animator state names indexed by face minus one, so face 4 plays "2_4" on the left die and
    /// "1_4" on the right.
    /// </summary>
    private string[] LEFT_DICE_STATES = new string[]{"2_1", "2_2", "2_3", "2_4", "2_5", "2_6"};
    private string[] RIGHT_DICE_STATES = new string[]{"1_1", "1_2", "1_3", "1_4", "1_5", "1_6"};
    /// <summary>
    /// Zero-based face indices of the two dice, -1 until first set. They survive hiding, so
    /// reopening the dialog shows the last rolled faces.
    /// </summary>
    private int _firstLeftDiceNum = -1;
    private int _firstRightDiceNum = -1;
    /// <summary>
    /// Reused argument map for the localized score text.
    /// </summary>
    private Dictionary<string, string> _scoreParam = new Dictionary<string, string>();
    /// <summary>
    /// True until the first ShowMainContent loads the four textures; nothing sets it back, so they
    /// load once per dialog instance.
    /// </summary>
    private bool _doOnce = true;
    
    /// <summary>
    /// Blocks a second ten-roll while one is pending; OnTenPlayPressed clears it and
    /// ResetPlayTenStatus sets it again.
    /// </summary>
    private bool _canPlayTen = true;
    
    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);
        // The inspector colours are captured here, once, because ShowMainContent overwrites them
        // with red when funds are short.
        _refreshCostTextColor = _labelRefreshCost.color;
        _dicePlayCostTextColor = _labelPlayOneCost.color;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Faces are randomised only before the first roll; after that the stored faces from
        // ShowDiceAnimation are kept.
        if (_firstLeftDiceNum < 0 || _firstRightDiceNum < 0)
        {
            _firstLeftDiceNum = NGUITools.RandomRange(0, 5);
            _firstRightDiceNum = NGUITools.RandomRange(0, 5);
        }
        // Re-enables the ten-roll button in case the dialog was hidden while it was disabled.
        ResetPlayTenStatus();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Returns the board slots to the pool so the next show rebuilds them.
        ClearData();
    }

    void Start()
    {
        // Points the child viewport, if there is one, at the shared 2D UI camera.
        UIViewport viewport = GetComponentInChildren<UIViewport>();
        if (null != viewport)
        {
            viewport.sourceCamera = UIManager.inst.ui2DCamera;
        }
    }
    
    public void OnPropsBuyPressed()
    {
        Utils.ShowIAPStore(null);
    }

    public void OnFreeRewardPressed()
    {
        // After the free reward is claimed, redraws without touching the score text.
        UIManager.inst.OpenPopup("Dice/DiceFreeRewardPopup", new DiceFreeRewardPopup.Parameter()
        {
            freeClaimedHandler = () =>
            {
                ShowMainContent(false);
            }
        });
    }

    public void OnRefreshPressed()
    {
        // With neither a free refresh nor enough gold, no request is sent and the store opens
        // instead.
        if (DicePayload.Instance.IsRefreshFree || DicePayload.Instance.HasEnoughGold2Refresh)
        {
            DicePayload.Instance.RefreshDiceData((ret, data) =>
            {
                if (ret)
                {
                    // Only the texts and the reward board are redrawn; the dice keep their faces.
                    RefreshRewards();
                }
            });
        }
        else
        {
            OnPropsBuyPressed();
        }
    }
    
    public void OnRewardViewPressed()
    {
        UIManager.inst.OpenPopup("Dice/DiceAllRewardPopup", null);
    }

    public void OnScorePressed()
    {
        UIManager.inst.OpenPopup("Dice/DicePointExchangePopup", new DicePointExchangePopup.Parameter()
        {
            onPanelHide = () =>
            {
                // Points may have been spent in the exchange popup, so the redraw on its close
                // includes the score text.
                ShowMainContent();
            }
        });
    }
    
    public void OnOnePlayPressed()
    {
        // A free single roll skips the cost check; with too few props the get-more prompt opens
        // instead.
        if (DicePayload.Instance.IsDiceOneFree || DicePayload.Instance.TempDiceData.PropsCount >= DicePayload.Instance.DiceOneCost)
        {
            PlayDice(1);
        }
        else
        {
            ShowGetMore();
        }
    }

    public void OnTenPlayPressed()
    {
        if (DicePayload.Instance.TempDiceData.PropsCount >= DicePayload.Instance.DiceTenCost)
        {
            if (_canPlayTen)
            {
                // Disabling the button before the request stops a fast second click from sending
                // another ten-roll; the button comes back through ResetPlayTenStatus.
                _buttonPlayTen.isEnabled = _canPlayTen = false;
                PlayDice(10);
            }
        }
        else
        {
            ShowGetMore();
        }
    }

    private void PlayDice(int playCount)
    {
        DicePayload.Instance.PlayDice(playCount, (ret, data) =>
            {
                if (ret && data != null)
                {
                    // The reply is a Hashtable whose "reward" ArrayList holds one Hashtable per
                    // roll, and each becomes a RewardData.
                    Hashtable hash = data as Hashtable;
                    if (hash != null && hash.ContainsKey("reward"))
                    {
                        ArrayList reward = hash["reward"] as ArrayList;
                        if (reward != null)
                        {
                            List<DiceData.RewardData> rewardDataList = new List<DiceData.RewardData>();
                            for (int i = 0; i < reward.Count; i++)
                            {
                                rewardDataList.Add(new DiceData.RewardData(reward[i] as Hashtable));
                            }
                            if (rewardDataList.Count > 0)
                            {
                                // The last record sets the dice: GetLeftDiceNum gives the left
                                // face and Multiple the right one. In a ten-roll the earlier nine
                                // records never show on the dice.
                                ShowDiceAnimation(DicePayload.Instance.GetLeftDiceNum(rewardDataList[rewardDataList.Count - 1]), rewardDataList[rewardDataList.Count - 1].Multiple);
                                StartCoroutine(ShowCollectEffect(rewardDataList, playCount));
                            }
                        }
                    }
                    // Runs on every successful reply, even one without rewards. The score text is
                    // left alone here and is redrawn later by UpdateScoreText or by the ten-roll
                    // popup's finish callback.
                    ShowMainContent(false);
                }
            }
        );
    }

    private void ShowDiceAnimation(int leftDiceNum, int rightDiceNum)
    {
        // Values outside 1 to 6 would index past the state arrays, so no animation plays and the
        // stored faces stay unchanged.
        if (leftDiceNum <= 0 || leftDiceNum > 6 || rightDiceNum <= 0 || rightDiceNum > 6)
        {
            return;
        }

        var leftRotation = _leftDiceAnimator.transform.localRotation;
        var rightRotation = _rightDiceAnimator.transform.localRotation;
        // Each roll gets a random Z angle between -180 and 180, while the other two components
        // come from the current rotation.
        _leftDiceAnimator.transform.localRotation = Quaternion.Euler(leftRotation.x, leftRotation.y, NGUITools.RandomRange(-180, 180));
        _rightDiceAnimator.transform.localRotation = Quaternion.Euler(rightRotation.x, rightRotation.y, NGUITools.RandomRange(-180, 180));

        // Stored zero-based so ShowDiceContent can show these faces again; left 3 and right 2 play
        // "2_3" and "1_2".
        _firstLeftDiceNum = leftDiceNum - 1;
        _firstRightDiceNum = rightDiceNum - 1;

        // Normalized time 0 plays each roll state from its start, where ShowDiceContent uses 1 to
        // jump straight to the end pose.
        _leftDiceAnimator.Play(LEFT_DICE_STATES[_firstLeftDiceNum], 0, 0);
        _rightDiceAnimator.Play(RIGHT_DICE_STATES[_firstRightDiceNum], 0, 0);
        
        AudioManager.Instance.StopAndPlaySound("sfx_city_dice_roll");
    }

    private IEnumerator ShowCollectEffect(List<DiceData.RewardData> rewardDataList, int playedCount)
    {
        // Waits one frame, then 0.9 s for a ten-roll or 1 s for a single roll. The rewards appear
        // and the roll sound stops only after that wait.
        yield return null;
        float delay = playedCount > 1 ? 0.9f : 1;
        yield return new WaitForSeconds(delay);

        AudioManager.Instance.StopSound("sfx_city_dice_roll");
        if (playedCount > 1)
        {
            // Other popups are closed before the ten-roll results popup opens. Its finish callback
            // re-enables the ten-roll button and redraws with the score.
            UIManager.inst.CloseAllPopup(null);
            UIManager.inst.OpenPopup("Dice/DiceTenWinPopup", new DiceTenWinPopup.Parameter() 
                { 
                    rewardDataList = rewardDataList, 
                    onTenWinFinished = () =>
                    {
                        ResetPlayTenStatus();
                        ShowMainContent();
                    }
                });
        }
        else
        {
            // A single roll yields one record, shown Multiple times over; Multiple 3 with Amount
            // 50 gives three entries of 50 in the collect effect.
            var tmpRewardData = rewardDataList[0];
            if (tmpRewardData != null)
            {
                if (tmpRewardData.IsRewardScore)
                {
                    List<RewardScoreInfo.Data> tmpScoreList = new List<RewardScoreInfo.Data>();
                    for (int i = 0; i < tmpRewardData.Multiple; i++)
                    {
                        RewardScoreInfo.Data tmpData = new RewardScoreInfo.Data();
                        tmpData.framePath = "Texture/ItemIcons/dice_score_frame";
                        tmpData.score = tmpRewardData.Amount;
                        tmpScoreList.Add(tmpData);
                    }
                    DicePayload.Instance.ShowCollectEffect(tmpScoreList);
                    // The score text is redrawn 2.5 s later, after the score collect effect has
                    // started.
                    StartCoroutine(UpdateScoreText());
                }
                else
                {
                    var tmpRewardList = new List<Item2RewardInfo.Data>();
                    for (int i = 0; i < tmpRewardData.Multiple; i++)
                    {
                        Item2RewardInfo.Data tmpData = new Item2RewardInfo.Data();
                        tmpData.itemid = tmpRewardData.ItemId;
                        tmpData.count = tmpRewardData.Amount;
                        tmpRewardList.Add(tmpData);
                    }
                    DicePayload.Instance.ShowCollectEffect(tmpRewardList);
                }
            }
        }
    }

    private void ResetPlayTenStatus()
    {
        _buttonPlayTen.isEnabled = _canPlayTen = true;
    }
    
    private IEnumerator UpdateScoreText()
    {
        yield return new WaitForSeconds(2.5f);
        ShowMainContent();
    }
    
    private void ShowGetMore()
    {
        // Prompt shown when props are short; its confirm button opens the store through
        // OnPropsBuyPressed.
        UIManager.inst.OpenPopup("Marksman/CommonConfirmPopup", new CommonConfirmPopup.Parameter()
            {
                title = Utils.XLAT("id_uppercase_insufficient_items"),
                content = Utils.XLAT("tavern_dice_insufficient_chips_description"),
                confirmButtonText = Utils.XLAT("id_uppercase_get_more"),
                onOkayCallback = OnPropsBuyPressed
            });
    }
    
    private void RefreshRewards()
    {
        // Used after a refresh: redraws texts and the board, but not the dice.
        ShowMainContent();
        ShowRewardContent();
    }
    
    private void UpdateUI()
    {
        // Full redraw used on show, including the stored dice faces.
        ShowMainContent();
        ShowRewardContent();
        ShowDiceContent();
    }
    
    /// <summary>
    /// Pass false to leave the score label and score hint unchanged. Roll and free-reward callbacks
    /// do this so the score does not change before its collect effect.
    /// </summary>
    private void ShowMainContent(bool updateScoreText = true)
    {
        _labelTitle.text = DicePayload.Instance.Title;
        _labelPropsCount.text = Utils.FormatThousands(DicePayload.Instance.TempDiceData.PropsCount.ToString());
        if (_doOnce)
        {
            _doOnce = false;
            MarksmanPayload.Instance.FeedMarksmanTexture(_textureProps, DicePayload.Instance.TempDiceData.PropsImagePath);
            MarksmanPayload.Instance.FeedMarksmanTexture(_textureNpc, "Texture/GUI_Textures/dock-1");
            MarksmanPayload.Instance.FeedMarksmanTexture(_texturePlayOneProps, DicePayload.Instance.TempDiceData.PropsImagePath);
            MarksmanPayload.Instance.FeedMarksmanTexture(_texturePlayTenProps, DicePayload.Instance.TempDiceData.PropsImagePath);
        }
        _labelRefreshCost.text = DicePayload.Instance.RefreshCost.ToString();
        _labelPlayOneCost.text = DicePayload.Instance.DiceOneCost.ToString();
        _labelPlayTenCost.text = DicePayload.Instance.DiceTenCost.ToString();
        // Each cost turns red when its HasEnough check fails and goes back to the captured colour
        // when it passes.
        _labelRefreshCost.color = DicePayload.Instance.HasEnoughGold2Refresh ? _refreshCostTextColor : Color.red;
        _labelPlayOneCost.color = DicePayload.Instance.HasEnoughProps2PlayOne ? _dicePlayCostTextColor : Color.red;
        _labelPlayTenCost.color = DicePayload.Instance.HasEnoughProps2PlayTen ? _dicePlayCostTextColor : Color.red;

        if (updateScoreText)
        {
            _scoreParam.Clear();
            _scoreParam.Add("0", Utils.FormatThousands(DicePayload.Instance.TempDiceData.Score.ToString()));
            _labelScore.text = ScriptLocalization.GetWithPara("id_uppercase_score_num", _scoreParam, true);
            NGUITools.SetActive(_scoreHintNode, DicePayload.Instance.HasRewardCollectByScore);
        }
        
        // Each paid button and its free twin take opposite values, so exactly one of each pair is
        // visible.
        NGUITools.SetActive(_buttonRefresh.gameObject, !DicePayload.Instance.IsRefreshFree);
        NGUITools.SetActive(_buttonRefreshFree.gameObject, DicePayload.Instance.IsRefreshFree);
        NGUITools.SetActive(_buttonPlayOne.gameObject, !DicePayload.Instance.IsDiceOneFree);
        NGUITools.SetActive(_buttonPlayOneFree.gameObject, DicePayload.Instance.IsDiceOneFree);
        NGUITools.SetActive(_freeRewardHintNode, DicePayload.Instance.TempDiceData.HasFreeReward);
    }

    private void ShowRewardContent()
    {
        for (int i = 0; i < _labelRewardNumerals.Length; i++)
        {
            // Each label gets the roman numeral for its position plus one.
            _labelRewardNumerals[i].text = Utils.GetRomaNumeralsBelowTen(i + 1);
        }
        // Old slots go back to the pool before the board is rebuilt.
        ClearData();
        for (int i = 0; i < _iconRewardNodes.Length; i++)
        {
            // A node whose index has no entry in RewardsDict stays empty.
            if (DicePayload.Instance.TempDiceData.RewardsDict.ContainsKey(i))
            {
                DiceData.RewardData rewardData = DicePayload.Instance.TempDiceData.RewardsDict[i];
                DiceRewardSlot item = CreateItemRenderer(rewardData, _iconRewardNodes[i]);
                _itemDict.Add(i, item);
            }
        }
    }
    
    private void ShowDiceContent()
    {
        // Jumps to normalized time 1, the end pose of each face state, without playing the roll.
        if (_firstLeftDiceNum >= 0 && _firstRightDiceNum >= 0)
        {
            _leftDiceAnimator.Play(LEFT_DICE_STATES[_firstLeftDiceNum], 0, 1);
            _rightDiceAnimator.Play(RIGHT_DICE_STATES[_firstRightDiceNum], 0, 1);
        }
    }

    private void ClearData()
    {
        foreach (KeyValuePair<int, DiceRewardSlot> kv in _itemDict)
        {
            GameObject go = kv.Value.gameObject;
            go.SetActive(false);
            // Slots are hidden before release; the pool itself is cleared after the loop.
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }
    
    private DiceRewardSlot CreateItemRenderer(DiceData.RewardData rewardData, Transform parent)
    {
        // The pool is initialised with each node as its parent before AddChild, so each slot is
        // created under its own node.
        _itemPool.Initialize(_itemPrefab, parent.gameObject);
        GameObject child = _itemPool.AddChild(parent.gameObject);
        child.SetActive(true);
        DiceRewardSlot item = child.GetComponent<DiceRewardSlot>();
        item.SetData(rewardData);
        return item;
    }
}
