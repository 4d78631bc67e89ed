/*
 * Lists alliances a player can join, loading them page by page from the server and building one
 * row per alliance. SendRequestToServer picks the request: recommend and randomize both call the
 * recommendation endpoint, and search sends the typed text. Server callbacks only store the page
 * in m_ServerData. Update applies it once the scroll view has settled, and EndSendRequest then
 * switches between the list and the empty-state view. Pulling the list 200 units past its bounds
 * requests the next page in the same mode, and ClearData resets paging whenever the mode changes
 * or a fresh request is forced.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class AllianceJoinDlg : Dialog
{
    /// <summary>
    /// Unknown is used on close to clear the rows without sending anything, since
    /// SendRequestToServer's switch has no case for it.
    /// </summary>
    private enum SearchMode
    {
        Unknown,
        Recommend,
        Randomize,
        Search,
    }

    public UIInput m_SearchInput;
    public UIViewport m_Viewport;
    public UIGrid m_Grid;
    public UIScrollView m_ScrollView;

    public GameObject m_AllianceItemPrefab;

    public GameObject m_NoAllianceFound;
    public UIButton m_CreateButton;
    public UIButton m_CreateGoldButton;
    public UILabel m_GoldTip;

    public GameObject m_Badge;
    public UILabel m_BadgeCount;

    public GameObject m_Loading;

    public UILabel m_price;

    /// <summary>
    /// Next page to request. A successful non-empty response advances it, so after the first page
    /// arrives it is 2.
    /// </summary>
    private int m_CurrentPage = 1;
    private SearchMode m_SearchMode;
    /// <summary>
    /// Offset, language type and paging flag are sent to the recommendation endpoint and
    /// overwritten from each response. ClearData restores these starting values.
    /// </summary>
    private int m_Offset = 0;
    private int m_LanguageType = 1;
    private bool m_Paging = true;

    /// <summary>
    /// When false, newly applied pages keep the current scroll position instead of jumping to the
    /// top. Opening the dialog or pressing search sets it true, and a pull-to-load sets it false.
    /// </summary>
    private bool m_ShouldResetPosition;

    /// <summary>
    /// Rows are keyed by alliance ID, so an alliance returned on more than one page is shown only
    /// once.
    /// </summary>
    private Dictionary<long, AllianceSearchItemRenderer> m_ItemDict = new Dictionary<long, AllianceSearchItemRenderer>();

    /// <summary>
    /// Latest page received but not yet turned into rows. Update consumes it and sets it back to
    /// null.
    /// </summary>
    private ArrayList m_ServerData;
    private TweenPosition m_Tween;

    /// <summary>
    /// Disables and forgets the running scroll tween. It is called on drag start so the tween does
    /// not fight the user's drag.
    /// </summary>
    private void StopTween()
    {
        if (m_Tween)
        {
            m_Tween.enabled = false;
            m_Tween = null;
        }
    }

    private void StartTween()
    {
        StopTween();
        // Slides the grid 380 units up from its current position over half a second to reveal rows
        // appended below. Any earlier tween is stopped first.
        m_Tween = TweenPosition.Begin(m_Grid.gameObject, 0.5f, m_Grid.transform.localPosition + new Vector3(0, 380f));
    }

    private void SendRequestToServer(SearchMode searchMode, bool forceClear)
    {
        // Changing mode or forcing a clear drops all rows and paging state. Staying in the same
        // mode without force appends the next page instead.
        if (m_SearchMode != searchMode || forceClear)
        {
            ClearData();
        }

        m_SearchMode = searchMode;

        switch (m_SearchMode)
        {
            case SearchMode.Recommend:
            case SearchMode.Randomize:
                {
                    RecommendAlliance();
                }
                break;
            case SearchMode.Search:
                {
                    SearchAlliance();
                }
                break;
        }
    }

    private void RecommendAlliance()
    {
        // Once the server reports no more pages, pull-to-load sends nothing until ClearData sets
        // paging back to true.
        if (!m_Paging)
        {
            return;
        }

        Hashtable postData = new Hashtable();
        postData["lang"] = Language.Instance.GetAllianceLanguage();
        postData["offset"] = m_Offset;
        postData["lang_type"] = m_LanguageType;
        postData["page"] = m_CurrentPage;

        MessageHub.inst.GetPortByAction("Alliance:recommendAllianceList").SendRequest(postData,
            (bool ret, object orgData) =>
            {
                Hashtable ht = orgData as Hashtable;

                if (ht != null)
                {
                    ArrayList list = ht["list"] as ArrayList;
                    if (list != null && list.Count > 0)
                    {
                        // The page is kept for Update to apply later. An empty or missing list
                        // instead ends the request at once, so the empty-state view can show.
                        ++m_CurrentPage;
                        m_ServerData = list;
                    }
                    else
                    {
                        EndSendRequest();
                    }

                    // Paging values come from each response, so the next call asks for whatever
                    // follows by the server's own count.
                    DatabaseTools.UpdateData(ht, "paging", ref m_Paging);
                    DatabaseTools.UpdateData(ht, "offset", ref m_Offset);
                    DatabaseTools.UpdateData(ht, "lang_type", ref m_LanguageType);
                }
            }, true);
    }

    private void SearchAlliance()
    {
        Hashtable postData = new Hashtable();
        // Search sends only the typed text and the page number.
        postData["context"] = m_SearchInput.value;
        postData["page"] = m_CurrentPage;

        MessageHub.inst.GetPortByAction("Alliance:searchAllianceByUser").SendRequest(postData,
            (bool ret, object orgData) =>
            {
                ArrayList list = orgData as ArrayList;
                if (list != null && list.Count > 0)
                {
                    ++m_CurrentPage;
                    m_ServerData = list;
                }
                else
                {
                    EndSendRequest();
                }
            }, true);
    }

    private void EndSendRequest()
    {
        // With no rows, the not-found object replaces the viewport. Drag cameras on rows are
        // enabled only with five or more rows; for example, three rows leave every UIDragCamera
        // off.
        bool _noResult = m_ItemDict.Count == 0;
        m_NoAllianceFound.SetActive(_noResult);
        m_Viewport.gameObject.SetActive(!_noResult);

        var enable = m_ItemDict.Count >= 5;
        foreach (var comp in m_Grid.GetComponentsInChildren<UIDragCamera>())
        {
            comp.enabled = enable;
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        m_Loading.SetActive(false);

        // The viewport stays hidden until EndSendRequest finds at least one row.
        m_Viewport.sourceCamera = UIManager.inst.ui2DCamera;
        m_Viewport.gameObject.SetActive(false);

        m_SearchInput.defaultText = ScriptLocalization.Get("alliance_search_placeholder", true);
                m_SearchInput.value = string.Empty;

        m_ShouldResetPosition = true;
        // Each open starts from a cleared recommended list shown at the top.
        SendRequestToServer(SearchMode.Recommend, true);

        StatsData data = DBManager.inst.DB_Stats.Get("alliance_join");
        // The intro popup opens at most once per session through its static flag, and only while
        // no alliance_join stats entry exists.
        if (data == null && !AllianceJoinPopup.Displayed)
        {
            AllianceJoinPopup.Displayed = true;
            UIManager.inst.OpenPopup("Alliance/AllianceJoinPopup", null);
        }

        m_ScrollView.onDragStarted += OnStartDragging;
        m_ScrollView.onDragFinished += OnStopDragging;

    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Switching to Unknown with force clears every row and resets paging without sending a
        // request.
        SendRequestToServer(SearchMode.Unknown, true);

        m_ScrollView.onDragStarted -= OnStartDragging;
        m_ScrollView.onDragFinished -= OnStopDragging;
     }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Rows are refreshed on every show because their applied marker depends on invite/apply
        // data that may have changed while the dialog was hidden.
        foreach (AllianceSearchItemRenderer item in m_ItemDict.Values)
        {
            item.UpdateUI();
        }
        Reposition();

        UpdateCreateButton();

        // These subscriptions are removed in OnHide, which keeps them paired across repeated show
        // and hide.
        DBManager.inst.DB_City.onDataChanged += OnCityDataChanged;
        DBManager.inst.DB_AllianceInviteApply.onDataChanged += OnInviteApplyChanged;
        AllianceManager.Instance.onPushAcceptApply += OnAcceptApply;

        UpdateBadgeCount(PlayerData.inst.uid);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DBManager.inst.DB_City.onDataChanged -= OnCityDataChanged;
        DBManager.inst.DB_AllianceInviteApply.onDataChanged -= OnInviteApplyChanged;
        AllianceManager.Instance.onPushAcceptApply -= OnAcceptApply;
    }

    private void OnAcceptApply(object data)
    {
        UIManager.inst.CloseDlg();
    }

    public void OnSearchBtnPressed()
    {
        m_ShouldResetPosition = true;
        string _searchText = m_SearchInput.value;

        // An empty box fetches a fresh set from the recommendation endpoint rather than searching
        // for nothing.
        if (_searchText.Length == 0)
        {
            SendRequestToServer(SearchMode.Randomize, true);
        }
        else
        {
            SendRequestToServer(SearchMode.Search, true);
        }
    }

    void OnInviteApplyChanged(long uid, long allianceId)
    {
        if(PlayerData.inst.uid == uid)
            UpdateBadgeCount(uid);
    }

    void OnCityDataChanged(long cityId)
    {
        if (cityId == PlayerData.inst.cityId)
            UpdateCreateButton();
    }

    void UpdateBadgeCount(long uid)
    {
        var list = DBManager.inst.DB_AllianceInviteApply.GetDataByUid(uid);
        // The badge hides at zero, but its label is still updated, for example to "0".
        m_Badge.SetActive(list.Count > 0);
        m_BadgeCount.text = list.Count.ToString();
    }

    void UpdateCreateButton()
    {
        DB.CityData city = PlayerData.inst.playerCityData;
        // Cities at level 6 or above create for free. Below that, the gold button and tip show
        // with a price of 200, the same amount OnCreateAlliance checks.
        bool _allowCreate =  city.level >= 6;
        m_CreateButton.gameObject.SetActive(_allowCreate);
        m_CreateGoldButton.gameObject.SetActive(!_allowCreate);
        m_GoldTip.gameObject.SetActive(!_allowCreate);

        Utils.SetPriceToLabel(m_price, 200);
    }

    void ClearData()
    {
        m_CurrentPage = 1;
        m_Paging = true;
        m_Offset = 0;
        m_LanguageType = 1;

        foreach (AllianceSearchItemRenderer renderer in m_ItemDict.Values)
        {
            // Detaching first takes the row out of the grid's children at once, because Unity
            // applies the destroy itself only later in the frame.
            renderer.transform.parent = null;
            DestroyObject(renderer.gameObject);
        }
        m_ItemDict.Clear();
    }

    void AddItem(AllianceSearchItemData itemData)
    {
        if (!m_ItemDict.ContainsKey(itemData.allianceID))
        {
            GameObject source = Utils.DuplicateGOB(m_AllianceItemPrefab);
            source.SetActive(true);
            AllianceSearchItemRenderer renderer = source.GetComponent<AllianceSearchItemRenderer>();
            renderer.SetData(itemData);

            m_ItemDict.Add(itemData.allianceID, renderer);
        }
    }

    void Reposition()
    {
        m_Grid.Reposition();
        // Reposition also returns the grid to its local origin, which is where StartTween then
        // slides it from.
        m_Grid.transform.localPosition = Vector3.zero;
    }

    void ResetPosition()
    {
        // This is skipped after a pull-to-load, so the view does not jump back to the top.
        if (m_ShouldResetPosition)
        {
            m_ScrollView.ResetPosition();
        }
    }

    void UpdateItemList(ArrayList data)
    {
        if (data != null)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                AllianceSearchItemData itemData = new AllianceSearchItemData();
                itemData.Decode(data[i]);
                AddItem(itemData);
            }
            Reposition();
            ResetPosition();
            // The page number advances on each success, so 2 here means only the first page has
            // been applied. From the second page on (3 or more), the grid slides up to show the
            // new rows.
            if (m_CurrentPage > 2)
            {
                StartTween();
            }
        }
    }

    void OnStopDragging()
    {
        var _bounds = m_ScrollView.bounds;
        Vector3 constraint = m_ScrollView.panel.CalculateConstrainOffset(_bounds.min, _bounds.max);

        // A y constraint of -200 or less means the content was pulled at least 200 units beyond
        // its bounds, which triggers loading the next page.
        if (constraint.y <= -200f)
        {
            // to avoid dragging up effect reset to top while content is empty.
            m_ShouldResetPosition = false;
            switch (m_SearchMode)
            {
                case SearchMode.Recommend:
                case SearchMode.Randomize:
                case SearchMode.Search:
                    {
                        // forceClear is false, so the existing rows stay and the new page is
                        // appended.
                        SendRequestToServer(m_SearchMode, false);
                    }
                    break;
            }
        }
    }

    void OnStartDragging()
    {
        StopTween();
    }

    void Update()
    {
        var _bounds = m_ScrollView.bounds;
        Vector3 constraint = m_ScrollView.panel.CalculateConstrainOffset(_bounds.min, _bounds.max);

        // Axes the scroll view cannot move along are ignored, so they never block the settle test
        // below.
        if (!m_ScrollView.canMoveHorizontally)
        {
            constraint.x = 0;
        }
        if (!m_ScrollView.canMoveVertically)
        {
            constraint.y = 0;
        }

        // The loading marker shows only while more pages may exist and the list is pulled 200
        // units or more past its bounds.
        m_Loading.SetActive(m_Paging && constraint.y <= -200f);

        // Pending data is applied only when the content is within 5 units of its constrained
        // position, that is, after the spring-back finishes, so rows are not rebuilt mid-bounce.
        if (Mathf.Abs(constraint.y) < 5f && m_ServerData != null)
        {
            UpdateItemList(m_ServerData);
            EndSendRequest();
            m_ServerData = null;
        }
    }

    public void OnCreateAlliance()
    {
        // UpdateCreateButton set which button is active from the city level. Only the gold path
        // checks for a 200-gold balance.
        if (m_CreateGoldButton.gameObject.activeSelf)
        {
            if (PlayerData.inst.userData.currency.gold >= 200L)
                UIManager.inst.OpenPopup("Alliance/AllianceCreatePopup", null);
            else
                Utils.ShowNotEnoughGoldTip();
        }
        else
        {
            UIManager.inst.OpenPopup("Alliance/AllianceCreatePopup", null);
        }
    }

    public void OnInviteApply()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceMoreInvitesApplicantsDlg", null, true, true);
    }

}
