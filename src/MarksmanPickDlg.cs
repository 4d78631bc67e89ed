/*
 * Shows the screen before a round, where the reward list can be viewed, rerolled for gold or free,
 * and started. OnShow builds every part from MarksmanPayload's cached data. While the dialog is
 * shown, item, user and per-second events keep the props count, expiry and refresh price current.
 * OnHide detaches those handlers and returns the reward rows to the pool. Start and refresh first
 * check the open flag and show the unlock prompt when it is false. Reward rows are rebuilt from
 * scratch on each UpdateUI through a GameObjectPool placed under the table.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class MarksmanPickDlg : UI.Dialog
{
    public UITexture npcTexture;
    public UITexture propsTexture;
    public UILabel propsText;
    public UILabel propsValidTimeText;
    public UILabel refreshNeedGoldText;
    public UIButton paidRefreshButton;
    public UIButton freeRefreshButton;

    public UIScrollView scrollView;
    public UITable table;

    public GameObject itemPrefab;
    public GameObject itemRoot;

    private string _propsImagePath;
    /// <summary>
    /// Captured in OnShow so UpdateRefreshUI can restore the label colour after showing red for too
    /// little gold.
    /// </summary>
    private Color _refreshButtonTextOriginColor;

    /// <summary>
    /// Buffer for the expiry text placeholder, cleared and refilled on every props update.
    /// </summary>
    private Dictionary<string, string> _propsValidTimeParam = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by each reward's position in RewardDataList. UpdateUI fills it and ClearData empties
    /// it.
    /// </summary>
    private Dictionary<int, MarksmanRewardItemRenderer> _itemDict = new Dictionary<int, MarksmanRewardItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The pool must be set up before UpdateUI draws the first rows.
        _itemPool.Initialize(itemPrefab, itemRoot);
        // Read before UpdateRefreshUI runs, so a red label is never saved as the original colour.
        _refreshButtonTextOriginColor = refreshNeedGoldText.color;

        // Called for its side effect: a locked game shows the unlock prompt as soon as the dialog
        // opens. The result is ignored here.
        CheckPaidUser();
        AddEventHandler();
        // Runs the per-second handler once so the props text is filled before the first tick.
        OnSecondEvent(0);
        UpdateNpcUI();
        UpdatePropsUI();
        UpdateRefreshUI();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        RemoveEventHandler();
        ClearData();
    }

    #region ButtonClicked
    public void OnPropsButtonClicked()
    {
        Utils.ShowIAPStore();
    }

    public void OnHelpButtonClicked()
    {
        MarksmanPayload.Instance.ShowMarksmanHelp();
    }

    public void OnStartButtonClicked()
    {
        // On success, ShowFirstMarksmanScene refetches state and opens the play dialog, unless the
        // round is already finished.
        if (!CheckPaidUser()) return;

        MarksmanPayload.Instance.StartMarksman((ret, data) =>
        {
            if (ret)
            {
                MarksmanPayload.Instance.ShowFirstMarksmanScene();
            }
        });
    }

    public void OnRefreshButtonClicked()
    {
        if (!CheckPaidUser()) return;

        // On success the price and free state and the reward rows are redrawn from the newly
        // decoded data. A failure leaves the screen as it was.
        MarksmanPayload.Instance.RefreshMarksmanRewards((ret, data) =>
        {
            if (ret)
            {
                UpdateRefreshUI();
                UpdateUI();
            }
        });
    }
    #endregion

    #region PrivateMethod

    /// <summary>
    /// Returns the open flag and, when it is false, also shows the unlock confirmation, whose OK
    /// opens the IAP store.
    /// </summary>
    private bool CheckPaidUser()
    {
        if (!MarksmanPayload.Instance.TempMarksmanData.CanMarksmanOpen)
        {
            MarksmanPayload.Instance.ShowUnlockMarksmanScene();
        }
        return MarksmanPayload.Instance.TempMarksmanData.CanMarksmanOpen;
    }

    private void UpdateUI()
    {
        // Clearing first keeps rows from doubling, and _itemDict.Add would throw on an index
        // already present.
        ClearData();

        var rewardList = MarksmanPayload.Instance.TempMarksmanData.RewardDataList;
        if (rewardList != null)
        {
            for (int i = 0; i < rewardList.Count; i++)
            {
                var rewardItem = CreateItemRenderer(rewardList[i], MarksmanData.RewardType.PICK);
                _itemDict.Add(i, rewardItem);
            }
        }
        Reposition();
    }

    /// <summary>
    /// Example: a price of 500 with 300 gold paints the price red. While a free refresh remains,
    /// the free button shows and the paid one hides regardless of gold.
    /// </summary>
    private void UpdateRefreshUI()
    {
        refreshNeedGoldText.text = Utils.FormatThousands(MarksmanPayload.Instance.RefreshNeedGold.ToString());
        if (PlayerData.inst.userData.currency.gold < MarksmanPayload.Instance.RefreshNeedGold)
        {
            refreshNeedGoldText.color = Color.red;
        }
        else
        {
            refreshNeedGoldText.color = _refreshButtonTextOriginColor;
        }
        NGUITools.SetActive(paidRefreshButton.gameObject, !MarksmanPayload.Instance.IsRefreshFree);
        NGUITools.SetActive(freeRefreshButton.gameObject, MarksmanPayload.Instance.IsRefreshFree);
    }

    private void UpdateNpcUI()
    {
        Utils.SetPortrait(npcTexture, "Texture/STATIC_TEXTURE/tutorial_npc_05");
    }

    private void UpdatePropsUI()
    {
        propsText.text = Utils.FormatThousands(MarksmanPayload.Instance.TempMarksmanData.PropsCount.ToString());
        _propsValidTimeParam.Clear();
        // Remaining time is the expiry timestamp minus server time. When PropsValidTime is 0, the
        // next line hides the whole expiry row.
        _propsValidTimeParam.Add("0", Utils.FormatTime(MarksmanPayload.Instance.TempMarksmanData.PropsValidTime - NetServerTime.inst.ServerTimestamp));
        propsValidTimeText.text = ScriptLocalization.GetWithPara("tavern_lucky_archer_expires_num", _propsValidTimeParam);
        NGUITools.SetActive(propsValidTimeText.transform.parent.gameObject, MarksmanPayload.Instance.TempMarksmanData.PropsValidTime > 0);
        
        // Comparing paths means the texture loads only when the props image changes, not on every
        // per-second update.
        if (_propsImagePath != MarksmanPayload.Instance.TempMarksmanData.PropsImagePath)
        {
            _propsImagePath = MarksmanPayload.Instance.TempMarksmanData.PropsImagePath;
            MarksmanPayload.Instance.FeedMarksmanTexture(propsTexture, _propsImagePath);
        }
    }

    private void ClearData()
    {
        // Each row is deactivated and handed back to the pool, and then both the map and the pool
        // are cleared.
        foreach (var itemRenderer in _itemDict)
        {
            var item = itemRenderer.Value.gameObject;
            item.SetActive(false);
            _itemPool.Release(item);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        // Forces the table to lay out the rows now, then scrolls the view back to its start.
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();

        // toggle the scroll view to force the widgets' draw calls to update
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private MarksmanRewardItemRenderer CreateItemRenderer(MarksmanData.RewardData rewardData, MarksmanData.RewardType rewardType)
    {
        // Rows are placed under the table so Reposition lays them out in order.
        var go = _itemPool.AddChild(table.gameObject);
        go.SetActive(true);
        var renderer = go.GetComponent<MarksmanRewardItemRenderer>();
        renderer.SetData(rewardData, rewardType);
        return renderer;
    }

    #endregion

    #region EventHandler

    /// <summary>
    /// Only a change to the props item affects this screen.
    /// </summary>
    private void OnItemDataUpdated(int itemId)
    {
        if (itemId == MarksmanPayload.Instance.TempMarksmanData.PropsId)
        {
            UpdatePropsUI();
        }
    }

    /// <summary>
    /// A change in the player's gold can change the price colour, so only the current player's
    /// updates matter.
    /// </summary>
    private void OnUserDataUpdated(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            UpdateRefreshUI();
        }
    }

    private void OnSecondEvent(int time)
    {
        UpdatePropsUI();
    }

    /// <summary>
    /// Must be paired with RemoveEventHandler in OnHide. The Oscillator handler is removed there
    /// only when Oscillator.IsAvailable is true.
    /// </summary>
    private void AddEventHandler()
    {
        DBManager.inst.DB_Item.onDataUpdated += OnItemDataUpdated;
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdated;
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_Item.onDataUpdated -= OnItemDataUpdated;
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdated;
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEvent;
        }
    }

    #endregion
}
