/*
 * Shows the player's mail in category tabs, with a recycled scrolling list, an edit mode for batch
 * actions and pull-to-load paging. Opening the dialog wires the listeners, takes the mail
 * controller, marks a starting tab and calls SwitchType, which asks the controller for that
 * category's list. SetMailList swaps the event subscriptions and inits the list, and the init
 * callback fills displayList and refreshes. The UIWrapContent asks InitItem to fill each visible
 * row by a negative index that maps onto a displayList position. Edit mode keeps chosen rows as
 * positions in selectIndex, and every Refresh or tab switch clears them because those positions
 * can shift.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using I2.Loc;
using DB;
using UI;

public class MailMainDlg : Dialog
{
    /// <summary>
    /// Passed when the dialog opens; category picks which tab toggle starts active (see
    /// CheckDefault).
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public MailCategory category;
    }

    public UILabel titleLabel;
    public UIToggle[] toggles;
    public UIButton composeBtn;
    public List<MailTabEntry> tabList;
    public UIWrapContent wc;
    public UIScrollView scrollView;
    public PageTabsMonitor pageTabsMonitor;
    public GameObject loadMoreSymbol;
    public UILabel loadingTip;
    public MailNoItemDisplay noItem;

    /// <summary>
    /// Keys are toggle GameObject names, filled once in OnCreate; Dictionary.Add would throw on a
    /// second fill.
    /// </summary>
    private Dictionary<string, MailCategory> _toggleToTypeMap = new Dictionary<string, MailCategory>();
    private MailList _currentMailList;
    /// <summary>
    /// Entries of the current list in display order; a row's realIndex is its position here, with 0
    /// at the top.
    /// </summary>
    private List<AbstractMailEntry> displayList = new List<AbstractMailEntry>();
    private Parameter _parameter;
    private MailController controller;
    /// <summary>
    /// Positions in displayList chosen in edit mode, in the order they were picked and kept free of
    /// duplicates.
    /// </summary>
    private List<int> selectIndex = new List<int>();

    //from mail list all the time
    private List<MailListRender> allMailListRenders = new List<MailListRender>();

    /// <summary>
    /// Pull-to-load state read by Update: shouldLoadMore arms a request, isLoadingMore blocks a
    /// second one until the callback, noMoreMail is set when a load brought nothing new, and
    /// loadingMailCategory lets the callback ignore a reply for a tab no longer shown.
    /// </summary>
    bool shouldLoadMore = false;
    MailCategory loadingMailCategory;
    Coroutine loadMoreCoroutine;
    bool isLoadingMore = false;
    bool noMoreMail = false;

    // === editor ===
    public GameObject editor;
    public UISprite selectAllIcon;
    public UILabel editorSelectedCoutLabel1;
    public UILabel editorSelectedCoutLabel2;
    public UILabel editorSelectedCoutLabel3;


    void InitUI()
    {
        // Lets the wrap content order and place its child rows before any data is bound.
        wc.SortBasedOnScrollMovement();
        wc.WrapContent();
    }

    void InitTopToggoles()
    {
        _toggleToTypeMap.Add("Message", MailCategory.Message);
        _toggleToTypeMap.Add("BattleReport", MailCategory.BattleReport);
        _toggleToTypeMap.Add("Alliance", MailCategory.Alliance);
        _toggleToTypeMap.Add("System", MailCategory.System);
        _toggleToTypeMap.Add("Report", MailCategory.Report);
        _toggleToTypeMap.Add("Favorite", MailCategory.Favorite);
        _toggleToTypeMap.Add("Mod", MailCategory.Mod);
    }

    void InitEvts()
    {
        composeBtn.onClick.Add(new EventDelegate(OnComposeBtnClicked));
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].onChange.Add(new EventDelegate(SwitchType));
        }
        wc.onInitializeItem += InitItem;
        // Subscribes only if a list is already set; a list that finishes Init is subscribed in
        // MailListInitCallBack instead.
        if (_currentMailList != null)
        {
            _currentMailList.mailAdded += OnMailAdded;
            _currentMailList.mailRemoved += OnMailRemoved;
            _currentMailList.mailUpdate += OnMailUpdate;
        }
    }

    void RemoveEvts()
    {
        // Clear drops every listener on the button and the toggles, not only this dialog's; the
        // pending load-more coroutine is stopped so its callback cannot run after close.
        composeBtn.onClick.Clear();
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].onChange.Clear();
        }
        ClearCurrentMailList();
        wc.onInitializeItem -= InitItem;

        if (loadMoreCoroutine != null)
            Utils.StopCoroutine(loadMoreCoroutine);
    }

    /// <summary>
    /// Initializes the listItem. The aim is to recycle the content so the efficiency and performance could be improved.
    /// </summary>
    /// <param name="go">Game object.</param>
    /// <param name="wrapIndex">Wrap index. From 0 to the counts of the items</param>
    /// <param name="realIndex">Real index.</param>
    void InitItem(GameObject go, int wrapIndex, int realIndex)
    {
        // The wrap range runs from maxIndex 0 down to minIndex, so realIndex arrives as 0, -1, -2
        // and negating it gives the displayList position. With 5 mails minIndex is -4 and
        // positions 0 to 4 bind; with 1 mail minIndex is -1, so position 1 fails realIndex < Count
        // and its row is hidden; with none every row is hidden.
        realIndex = -realIndex;
        if (displayList != null && displayList.Count > 0 && realIndex < displayList.Count && realIndex <= -wc.minIndex
            && realIndex > -1)
        {
            go.SetActive(true);
            MailListRender render = go.GetComponent<MailListRender>();
            AbstractMailEntry entry = displayList[realIndex];
            render.controller = controller;
            render.SetMailEntry(entry);
            #region
            // Fresh render data on each bind; isSelected comes from selectIndex so a recycled row
            // shows the selection of the mail it now holds, not the one it held before.
            MailRenderData data = new MailRenderData();
            data.mail = displayList[realIndex];
            data.realIndex = realIndex;
            render.data = data;
            data.isSelected = selectIndex.Contains(realIndex);
            render.Show();
            // Subscribes only while the event is empty, so rebinding a recycled row does not add
            // OnRenderClick again.
            if (render.EditorClick == null)
            {
                render.EditorClick += OnRenderClick;
            }
            // Each bound render is remembered once, so selection clears and refreshes also reach
            // rows that are off screen.
            if(!allMailListRenders.Contains(render))
            {
                allMailListRenders.Add(render);
            }
            #endregion
        }
        else
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Called when a mail item is selected or deselected in edit mode.
    /// </summary>
    private void OnRenderClick(MailRenderData data)
    {
        // Mirrors the row's selected state into selectIndex, then opens the editor bar so its
        // counts match; removing a position that is not present does nothing.
        if (data.isSelected)
        {
            selectIndex.Add(data.realIndex);
        }
        else
        {
            selectIndex.Remove(data.realIndex);
        }
        ShowEditor();
    }

    /// <summary>
    /// Called when mailtype list switched when player click on a toggle, or when loaded mails from DB
    /// </summary>
    public void AddMail()
    {
        // Calculate the index offset for wrap content helper. Original author's magic code.
        if (displayList.Count > 1)
        {
            // Sets the wrap range to cover displayList: N mails give minIndex -(N-1) and maxIndex
            // 0, so 3 mails span -2..0. One or zero mails still get -1..0 and InitItem hides the
            // spare row. Unlike Refresh, scroll position and selection stay as they are.
            wc.maxIndex = 0;
            wc.minIndex = -displayList.Count + 1;
        }
        else
        {
            wc.minIndex = -1;
            wc.maxIndex = 0;
        }
        wc.WrapContent();
    }

    void OnComposeBtnClicked()
    {
        // Moderators pick a mail type first; everyone else goes straight to the compose dialog.
        if (PlayerData.inst.moderatorInfo.IsModerator)
        {
            UIManager.inst.OpenPopup("mail/MailTypePopup", null);
        }
        else
        {
            UIManager.inst.OpenDlg("Mail/MailComposeDlg", null, true, true, true);
        }
    }

    void OnBackBtnClicked()
    {
        UIManager.inst.BackToPreDlg(null, null);
    }

    void OnMailCategoryChanged(MailCategory mailC)
    {
        if (mailC == MailCategory.Mod)
        {
        }
    }

    public void SwitchType()
    {
        // Edit mode is closed and the selection cleared before the tab is read, since selectIndex
        // holds positions in the list being left.
        HideSubViews(
            () =>
            {
                // Active toggle of group 2; a toggle whose name is not in the map is ignored.
                UIToggle currentToggle = UIToggle.GetActiveToggle(2);
                if (currentToggle != null && _toggleToTypeMap.ContainsKey(currentToggle.name))
                {
                    // Switches only when no list is loaded yet or the chosen category differs, so
                    // clicking the current tab again does nothing.
                    if (_currentMailList == null ||
                        (_currentMailList != null && _toggleToTypeMap[currentToggle.name] != _currentMailList.MailCategory))
                    {
                        shouldLoadMore = false;
                        noMoreMail = false;
                        loadMoreSymbol.SetActive(false);
                        loadingTip.gameObject.SetActive(false);
                        controller.SetCurrentList(_toggleToTypeMap[currentToggle.name]);
                        // _currentMailList is read straight after SetCurrentList, so that call
                        // must leave a list in place.
                        pageTabsMonitor.SetCurrentTab((int)_currentMailList.MailCategory, true);
                        OnMailCategoryChanged(_toggleToTypeMap[currentToggle.name]);
                    }
                }
            }
        );
    }

    public void SetMailList(MailList list)
    {
        // Returning early on the same list avoids reinitializing it and losing its paging state.
        if (list == _currentMailList)
            return;
        // Paging state is reset so a previous list's no-more flag or in-flight load cannot block
        // loading here; the scroll view may have been disabled by such a load.
        shouldLoadMore = false;
        noMoreMail = false;
        isLoadingMore = false;
        loadMoreSymbol.SetActive(false);
        loadingTip.gameObject.SetActive(false);
        scrollView.enabled = true;
        scrollView.RestrictWithinBounds(true);

        // Unsubscribes from the old list and hides its rows before storing the new one; the new
        // list's events are subscribed only once Init calls back.
        ClearCurrentMailList();
        _currentMailList = list;
        list.Init(MailListInitCallBack);
    }

    void CheckNoItem()
    {
        // Empty means no list or nothing loaded; with no list the placeholder is shown for the
        // Message category.
        bool empty = _currentMailList == null || _currentMailList.LoadedCount == 0;
        if (empty)
        {
            MailCategory category = MailCategory.Message;
            if (_currentMailList != null)
                category = _currentMailList.MailCategory;
            noItem.Show(category);
        }
        else
            noItem.Hide();
    }

    void MailListInitCallBack()
    {
        if (_currentMailList != null)
        {
            _currentMailList.mailAdded += OnMailAdded;
            _currentMailList.mailRemoved += OnMailRemoved;
            _currentMailList.mailUpdate += OnMailUpdate;
        }
        displayList = _currentMailList.GetMail();
        // Full rebuild once the list is ready: scroll to top, Refresh, then the tab badges and the
        // empty placeholder.
        UpdateMailList();
        UpdateMessageCount();
        CheckNoItem();
    }

    private void OnMailAdded(AbstractMailEntry mail, bool fromLoad)
    {
        // Mails from a load arrive in bursts; cancelling and re-invoking with zero delay collapses
        // them into one AfterMailAdded on a later frame. CancelInvoke without arguments cancels
        // every pending Invoke on this component. Any other addition gets a full Refresh, which
        // also resets scroll and selection.
        if (fromLoad)
        {
            CancelInvoke();
            Invoke("AfterMailAdded", 0f);
        }
        else
        {
            Refresh();
        }
    }

    private void AfterMailAdded()
    {
        if(_currentMailList != null)
        {
            // Grows the wrap range to the longer list without resetting the scroll position or the
            // selection, so the player stays where the load began.
            displayList = _currentMailList.GetMail();
            // Calculate the index offset for wrap content helper. Original author's magic code.
            if (displayList.Count > 1)
            {
                wc.maxIndex = 0;
                wc.minIndex = -displayList.Count + 1;
            }
            else
            {
                wc.minIndex = -1;
                wc.maxIndex = 0;
            }

            wc.WrapContent();
        }

        UpdateMessageCount();        
    }

    private void OnNewContent()
    {
        Refresh();
    }

    private void OnMailRemoved(AbstractMailEntry mail)
    {
        // Refresh first, then the list is asked for more mail with no callback.
        Refresh();
        _currentMailList.GetMoreMail(null, false, true);
    }

    private void OnMailUpdate(AbstractMailEntry mail)
    {
        // Only content changed, not the count, so cached renders are redrawn and the wrap range is
        // left alone.
        foreach (var item in allMailListRenders)
        {
            item.Refresh();
        }

        UpdateMessageCount();
    }

    void HideSubViews(Action callback)
    {
        // Edit mode is always closed before the callback runs.
        OnHideEditorBtnClicked();
        callback();
    }

    /// <summary>
    /// Copy the select index to another list for further use.(Delete or some else)
    /// </summary>
    /// <returns>The selected mail entries.</returns>
    private List<AbstractMailEntry> GetSelectedMailEntries()
    {
        var selectedEntry = new List<AbstractMailEntry>();
        for (int i = 0; i < selectIndex.Count; i++)
        {
            // Positions past the end of displayList are skipped, so a list that shrank after
            // selection yields fewer entries; the result follows selection order, not display
            // order.
            if (selectIndex[i] < displayList.Count)
            {
                selectedEntry.Add(displayList[selectIndex[i]]);
            }
        }

        return selectedEntry;
    }
    /// <summary>
    /// Copy the select index to another list for further use.(Delete or some else)
    /// </summary>
    /// <returns>The selected mail entries.</returns>
    private List<AbstractMailEntry> GetBatchGiftMailEntries()
    {
        var selectedEntry = new List<AbstractMailEntry>();
        for (int i = 0; i < selectIndex.Count; i++)
        {
            // Same position-to-entry mapping as GetSelectedMailEntries.
            if (selectIndex[i] < displayList.Count)
            {
                selectedEntry.Add(displayList[selectIndex[i]]);
            }
        }

        return selectedEntry;
    }

    /// <summary>
    /// Copy the select index to another list for further use.(Delete or some else)
    /// </summary>
    /// <returns>The selected mail entries.</returns>
    private List<string> GetSelectedSubjects()
    {
        var selectedSubjects = new List<string>();
        for (int i = 0; i < selectIndex.Count; i++)
        {
            // No length check here, so every selected position must lie inside displayList.
            selectedSubjects.Add(displayList[selectIndex[i]].subject);
        }

        return selectedSubjects;
    }

    public void AddSelect(MailListRender select)
    {
        // Added only when absent, keeping selectIndex free of duplicates.
        if (!selectIndex.Contains(select.data.realIndex))
        {
            selectIndex.Add(select.data.realIndex);
        }

        UpdateMessageCount();
    }
    public void RemoveSelect(MailListRender select)
    {
        if (selectIndex.Contains(select.data.realIndex))
        {
            selectIndex.Remove(select.data.realIndex);
        }

        UpdateMessageCount();
    }

    private void Update()
    {
        // check whether is dragging, and determine whether to load more
        if (scrollView.isDragging)
        {
            if (noMoreMail)
            {
                loadingTip.text = Utils.XLAT("mail_scroll_no_more");
            }
            else
            {
                loadingTip.text = Utils.XLAT("mail_scroll_load_instruction");
            }
            Bounds bounds = scrollView.bounds;
            // CalculateConstrainOffset gives how far the content must move to be back inside the
            // panel; axes the view cannot scroll are zeroed so only vertical overshoot counts.
            Vector3 constraint = scrollView.panel.CalculateConstrainOffset(bounds.min, bounds.max);

            if (!scrollView.canMoveHorizontally) constraint.x = 0f;
            if (!scrollView.canMoveVertically) constraint.y = 0f;

            // Past -200 arms a load; between -200 and 0 only shows the tip; at 0 or above the tip
            // and symbol are hidden and shouldLoadMore is cleared.
            if (constraint.y < -200f)
            {
                loadingTip.gameObject.SetActive(true);
                shouldLoadMore = true;
            }
            else if (constraint.y < 0f)
            {
                loadingTip.gameObject.SetActive(true);
            }
            else
            {
                loadMoreSymbol.SetActive(false);
                loadingTip.gameObject.SetActive(false);
                shouldLoadMore = false;
            }
            // does not hide in first request
            if (shouldLoadMore && !isLoadingMore && !noMoreMail && _currentMailList != null)
            {
                shouldLoadMore = false;
                loadMoreSymbol.SetActive(shouldLoadMore);
                isLoadingMore = true;
                loadMoreSymbol.SetActive(true);
                int currentCount = _currentMailList.LoadedCount;
                scrollView.enabled = false;
                loadingMailCategory = _currentMailList.MailCategory;
                try
                {
                    // The request goes out after a 1-second delay; the handle is kept so
                    // RemoveEvts can stop it.
                    loadMoreCoroutine = Utils.ExecuteInSecs(1f, delegate
                    {
                    _currentMailList.GetMoreMail(delegate ()
                    {
                        try
                        {
                            // A reply for a tab that is no longer shown changes nothing.
                            if (loadingMailCategory == _currentMailList.MailCategory)
                            {
                                isLoadingMore = false;
                                loadMoreSymbol.SetActive(false);

                                // An unchanged count means nothing more came back: 20 before and
                                // 20 after sets noMoreMail, while 20 then 30 clears it.
                                if (_currentMailList.LoadedCount != currentCount)
                                {
                                    noMoreMail = false;
                                }
                                else
                                {
                                    noMoreMail = true;
                                    loadingTip.text = Utils.XLAT("mail_scroll_no_more");
                                    // after no more mails judge, the bar should be able to show
                                    scrollView.enabled = true;
                                    scrollView.RestrictWithinBounds(true);
                                }
                                // if no more mail situation, one should not make movements
                                scrollView.enabled = true;
                            }
                        }
                        catch { }
                    }, false, true);
                });
                }
                catch { }
            }
        }
    }

    #region Operation
    void UpdateMailList()
    {
        scrollView.ResetPosition();
        Refresh();
    }

    void UpdateMessageCount()
    {
        foreach (MailTabEntry entry in tabList)
        {
            // Favorite is skipped; every other tab shows the unread count of its own category's
            // list, and the controller then updates its total.
            if (entry.type != MailCategory.Favorite)
            {
                int unReadBattleReport = controller.GetMailListOfType(entry.type).GetUnreadedCount();
                entry.UpdateUI(unReadBattleReport);
            }
        }
        controller.UpdateUnReadCount();
    }

    int SortOnMailId(Transform x, Transform y)
    {
        var mailX = x.gameObject.GetComponent<MailListRender>().mail;
        var mailY = y.gameObject.GetComponent<MailListRender>().mail;

        // The negated difference puts the higher mailID first: x 10 and y 7 give -3, so x sorts
        // before y.
        return -(int)(mailX.mailID - mailY.mailID);
    }
    #endregion

    #region edit mode
    public void ShowEditor()
    {
        editor.SetActive(true);
        UpdateEditor();
    }

    public void UpdateEditor()
    {
        // The select-all mark shows when every row is chosen, which includes an empty list with
        // nothing chosen.
        selectAllIcon.gameObject.SetActive(selectIndex.Count == displayList.Count);
        editorSelectedCoutLabel1.text = string.Format("({0})", selectIndex.Count);
        editorSelectedCoutLabel2.text = string.Format("({0})", selectIndex.Count);
        editorSelectedCoutLabel3.text = string.Format("({0})", selectIndex.Count);
    }
    public void OnHideEditorBtnClicked()
    {
        // Clears the selection in both places, the position list and each cached render's Selected
        // state.
        selectIndex.Clear();
        foreach (var render in allMailListRenders)
        {
            render.Selected = false;
        }
        editor.SetActive(false);
    }

    public void OnReceiveAllBtnClicked()
    {
        // The selection is read for the animation and the claim before SwitchType runs, because
        // SwitchType clears selectIndex through HideSubViews; afterwards the editor counts show
        // zero.
        ShowRewardAnimation(GetSelectedMailEntries());
        controller.BatchGainAttachments((int)_currentMailList.MailCategory, GetSelectedMailEntries());
        SwitchType();
        UpdateEditor();
        UpdateMessageCount();
    }

    void ShowRewardAnimation(List<AbstractMailEntry> enties)
    {
        var rewardList = new Dictionary<int, int>();
        for (int i = 0; i < enties.Count; i++)
        {
            var abstractMailEntry = enties[i];
            // The attachment is read before the receivable check, and only receivable mails
            // contribute. The table is turned into JSON and read back as RewardData.
            var e = abstractMailEntry.data["attachment"] as Hashtable;
            if (!abstractMailEntry.CanReceiveAttachment()) continue;
            var s = Utils.Object2Json(e);
            RewardData reward = JsonReader.Deserialize<RewardData>(s);

            List<IconData> rewardData = new List<IconData>();

            if (reward.item != null)
            {
                RewardsCollectionAnimator.Instance.Clear();
                foreach (var res in reward.item)
                {
                    // Item keys are strings parsed with int.Parse, and amounts for one item add up
                    // across mails: item 7 x2 in one mail and x3 in another gives 5.
                    var itemId = int.Parse(res.Key);
                    var amount = res.Value;
                    if (rewardList.ContainsKey(itemId))
                    {
                        rewardList[itemId] += amount;
                    }
                    else
                    {
                        rewardList.Add(itemId, amount);
                    }
                }
            }
        }

        var result = new List<IconData>();
        // The animator is filled only when something was gathered, with one entry per item at its
        // summed count; CollectItems is called either way.
        if (rewardList.Count > 0)
        {
            RewardsCollectionAnimator.Instance.Clear();
            foreach (var kvp in rewardList)
            {
                var item = ConfigManager.inst.DB_Items.GetItem(kvp.Key);
                var ird = new ItemRewardInfo.Data();
                ird.icon = item.ImagePath;
                ird.count = kvp.Value;
                RewardsCollectionAnimator.Instance.items.Add(ird);
            }
        }
        RewardsCollectionAnimator.Instance.CollectItems(false);
    }

    public void OnSelectAllBtnClicked()
    {
        // Acts as a toggle: if any row is unchosen, positions 0 to Count-1 are selected; if all
        // are chosen, the selection is cleared.
        if (selectIndex.Count < displayList.Count)
        {
            selectIndex.Clear();
            for (int i = 0; i < displayList.Count; i++)
            {
                selectIndex.Add(i);
            }
        }
        else
        {
            selectIndex.Clear();
        }
        // Reloads displayList and the wrap range, then pushes each cached render's selected state
        // from selectIndex before redrawing it.
        if (_currentMailList != null)
        {
            displayList = _currentMailList.GetMail();
            if (displayList.Count > 1)
            {
                wc.maxIndex = 0;
                wc.minIndex = -displayList.Count + 1;
            }
            else
            {
                wc.minIndex = -1;
                wc.maxIndex = 0;
            }
            foreach (MailListRender render in allMailListRenders)
            {
                render.data.isSelected = selectIndex.Contains(render.data.realIndex);
                render.Refresh();
            }
        }
        UpdateEditor();
    }
    public void OnDeleteBtnClicked()
    {
        // In Favorite, delete removes the favorite mark (false) with no confirmation; other tabs
        // ask first.
        if (_currentMailList.MailCategory == MailCategory.Favorite)
        {
            controller.MarkFavToMails(GetSelectedMailEntries(), false, (int)_currentMailList.MailCategory, OnDeleteFavCallBack);
        }
        else
        {
            string deleteConfirm = ScriptLocalization.Get("mail_delete_confirm", true);
            string yes = ScriptLocalization.Get("delete_mail_choice_yes", true);
            string no = ScriptLocalization.Get("delete_mail_choice_no", true);
            string yesNo = ScriptLocalization.Get("id_uppercase_confirm", true);
            DoubleButtonPopup.Parameter param = new DoubleButtonPopup.Parameter();
            param.setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT;
            param.title = yesNo;
            param.leftButtonText = no;
            param.leftButtonClickEvent = null;
            param.closeButtonCallbackEvent = null;
            param.rightButtonText = yes;
            // Only the right button acts, and the selection is read when it is pressed, not when
            // the popup opens.
            param.rightButtonClickEvent = ConfirmDeleteCallBack;
            param.description = deleteConfirm;
            UIManager.inst.OpenPopup("DoubleButtonPopup", param);
        }
    }

    void ConfirmDeleteCallBack()
    {
        controller.DeleteMailList((int)_currentMailList.MailCategory, GetSelectedMailEntries(), OnMailDeleteCallback);
    }

    private void OnDeleteFavCallBack()
    {
        Refresh();
    }

    /// <summary>
    /// Raises the mail delete event.
    /// </summary>
    public void OnMailDeleteCallback(bool notDeleteFully)
    {
        // When notDeleteFully is true a notice is shown and the reload runs on OK; otherwise it
        // runs at once. Both paths pass Refresh as the callback, and only the third argument
        // differs.
        if (notDeleteFully == true)
        {
            MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();
            param.Title = Utils.XLAT("embassy_uppercase_notice");
            param.Content = Utils.XLAT("mail_delete_attachments_not_deleted_notice");
            param.Okay = "OKAY";
            param.OkayCallback = () =>
            {
                _currentMailList.GetMoreMail(Refresh, true, true);
            };
            UIManager.inst.OpenPopup("MessageBoxWith1Button", param);
        }
        else
        {
            //to clear the cache
            _currentMailList.GetMoreMail(Refresh, true, false);
        }
    }

    public void OnMarkAsReadClicked()
    {
        // Marks the selection read, then SwitchType closes edit mode, and the badges are
        // recounted.
        controller.MarkMailAsRead((int)_currentMailList.MailCategory, GetSelectedMailEntries(), true, true);
        SwitchType();
        UpdateEditor();
        UpdateMessageCount();
    }
    #endregion




    public void Refresh()
    {
        // Does nothing without a list. Otherwise it rebuilds fully: new range, re-sorted and
        // re-wrapped rows, scroll to top, edit mode closed because positions may have shifted,
        // then the badges and the empty placeholder.
        if (_currentMailList != null)
        {
            displayList = _currentMailList.GetMail();
            // Calculate the index offset for wrap content helper. Original author's magic code.
            if (displayList.Count > 1)
            {
                wc.maxIndex = 0;
                wc.minIndex = -displayList.Count + 1;
            }
            else
            {
                wc.minIndex = -1;
                wc.maxIndex = 0;
            }

            wc.SortBasedOnScrollMovement();
            wc.WrapContent();
            scrollView.ResetPosition();

            OnHideEditorBtnClicked();

            UpdateMessageCount();
            CheckNoItem();
        }
    }


    #region Dialog
    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        // The toggle map is built here so it exists before OnOpen's SwitchType looks up toggle
        // names.
        base.OnCreate(orgParam);
        // Init the map between label name and the mail type
        InitTopToggoles();
        titleLabel.text = Utils.XLAT("mail_uppercase_title");
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        // Order matters: listeners first, then the controller this dialog registers with, then
        // CheckDefault marks the requested tab before SwitchType reads the active toggle.
        base.OnOpen(orgParam);
        InitEvts();
        InitUI();
        controller = PlayerData.inst.mail;
        controller.mailPanel = this;
        _parameter = orgParam as Parameter;
        CheckDefault();
        SwitchType();
    }

    void CheckDefault()
    {
        if (_parameter != null)
        {
            // Toggles before the match are set not to start active; the match is set and the loop
            // stops, leaving later toggles unchanged. With no match all are cleared, and without a
            // parameter nothing changes.
            for (int i = 0; i < toggles.Length; i++)
            {
                UIToggle toggle = toggles[i];
                if (_toggleToTypeMap.ContainsKey(toggle.name) && _toggleToTypeMap[toggle.name] == _parameter.category)
                {
                    toggle.startsActive = true;
                    break;
                }
                else
                {
                    toggle.startsActive = false;
                }
            }
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Redraws cached rows and badges when the dialog is shown again, since mail may have
        // changed while it was hidden.
        foreach (var render in allMailListRenders)
        {
            render.Refresh();
        }

        UpdateMessageCount();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        RemoveEvts();

    }

    #endregion

    void ClearCurrentMailList()
    {
        // Unsubscribes the three list events before dropping the reference; rows are hidden and
        // the scroll reset even when no list was set.
        if (_currentMailList != null)
        {
            _currentMailList.mailAdded -= OnMailAdded;
            _currentMailList.mailRemoved -= OnMailRemoved;
            _currentMailList.mailUpdate -= OnMailUpdate;
            _currentMailList = null;
        }

        foreach (var mailRender in allMailListRenders)
        {
            mailRender.gameObject.SetActive(false);
        }

        scrollView.ResetPosition();
    }
}
