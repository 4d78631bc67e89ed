/*
 * Shows one category of alliance log entries in a recycled NGUI scroll list. Show clears the page,
 * records the category and asks AllianceLogManager for that category. When the reply succeeds,
 * RefreshData copies the manager's DataList into m_DataList and sets the UIWrapContent index
 * range; the wrap content then calls InitItem to bind an entry to each visible row. Hide
 * deactivates the page, unsubscribes InitItem and drops the cached entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceLogPageRender : MonoBehaviour
{
    private const int LOG_COUNT_PER_REQUEST = 10;

    public UIScrollView m_ScrollView;
    public GameObject m_NewsfeedPrefab;
    public UIWrapContent wrapContent;
    public GameObject loadMoreSymbol;
    public UILabel loadingTip;

    private int logType;
    private int categoryIndex;
    private bool loadMore;
    private bool isLoadingMore;
    private bool noDataNeedRequired;
    private bool isFirstLoad;
    private Coroutine loadMoreCoroutine;

    /// <summary>
    /// Gets an entry every time a row is bound, so a recycled row's component can appear more than
    /// once.
    /// </summary>
    List<AllianceFeedComponent> m_ItemList = new List<AllianceFeedComponent>();
    /// <summary>
    /// Entries shown by the list, indexed by the absolute value of a row's realIndex.
    /// </summary>
    List<Hashtable> m_DataList = new List<Hashtable>();

    private void Start()
    {
        RegisterEventHandler();
    }

    /// <summary>
    /// ClearData runs before the request because RefreshData appends, so rows from the previous
    /// category would otherwise remain. wrapContent stays disabled until RefreshData has set its
    /// index range.
    /// </summary>
    public void Show(int index)
    {
        ClearData();
        m_ScrollView.ResetPosition();
        isFirstLoad = true;
        wrapContent.enabled = false;
        this.gameObject.SetActive(true);
        categoryIndex = index;
        SetLogType(categoryIndex);
        RegisterEventHandler();
        AllianceLogManager.Instance.RequestAllianceCategoryLog(OnRequestedDataReceived, categoryIndex);
    }

    /// <summary>
    /// Removing before adding keeps InitItem subscribed only once even though both Start and Show
    /// call this.
    /// </summary>
    private void RegisterEventHandler()
    {
        wrapContent.onInitializeItem -= InitItem;
        wrapContent.onInitializeItem += InitItem;
    }

    private void HandleOnDataReceived()
    {
        if (!isFirstLoad)
        {
            RefreshData();
        }
    }

    private void RemoveEventHandler()
    {
        wrapContent.onInitializeItem -= InitItem;
        if (null != loadMoreCoroutine)
        {
            Utils.StopCoroutine(loadMoreCoroutine);
        }
    }

    /// <summary>
    /// The wrap range counts downward: with 10 entries minIndex is -9 and maxIndex 0, and InitItem
    /// maps realIndex -9..0 to list positions 9..0. With 0 or 1 entries the range is fixed at
    /// -1..0, so at least one slot finds no entry and is hidden.
    /// </summary>
    private void RefreshData()
    {
        ArrayList orgList = AllianceLogManager.Instance.DataList;
        for (int i = 0; i < orgList.Count; i++)
        {
            m_DataList.Add(orgList[i] as Hashtable);
        }
        if (m_DataList.Count > 1)
        {
            wrapContent.maxIndex = 0;
            wrapContent.minIndex = 1 - m_DataList.Count;
        }
        else
        {
            wrapContent.minIndex = -1;
            wrapContent.maxIndex = 0;
        }
        wrapContent.enabled = true;
        wrapContent.SortBasedOnScrollMovement();
        wrapContent.WrapContent();
        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// Under the range set in RefreshData, realIndex is zero or negative, so its absolute value is
    /// the list position. Slots beyond the data are deactivated rather than left showing old
    /// content.
    /// </summary>
    void InitItem(GameObject go, int wrapIndex, int realIndex)
    {
        int index = Mathf.Abs(realIndex);
        if (m_DataList.Count > 0 && index >= 0 && index < m_DataList.Count)
        {
            go.SetActive(true);
            Hashtable orgData = m_DataList[index];
            AllianceFeedComponent itemScript = go.GetComponent<AllianceFeedComponent>();
            itemScript.logType = logType;
            itemScript.FeedData<AllianceFeedComponentData>(orgData);
            m_ItemList.Add(itemScript);
        }
        else
        {
            go.SetActive(false);
        }
    }

    private void InitUIWrapContent()
    {
        wrapContent.SortBasedOnScrollMovement();
        wrapContent.WrapContent();
    }

    void SetLogType(int index)
    {
        logType = index;
    }

    /// <summary>
    /// A failed request leaves the list empty, as Show cleared it.
    /// </summary>
    void OnRequestedDataReceived(bool ret, object orgData)
    {
        if (ret)
        {
            RefreshData();
            m_ScrollView.ResetPosition();
        }
    }

    void ClearData()
    {
        m_ItemList.Clear();
        m_DataList.Clear();
    }

    /// <summary>
    /// Builds rows outside the wrap list, one new prefab copy per entry via AddItem; a null list
    /// does nothing.
    /// </summary>
    void UpdateList(ArrayList data)
    {
        if (null == data)
        {
            return;
        }
        for (int i = 0; i < data.Count; i++)
        {
            AddItem(data[i] as Hashtable);
        }
    }

    /// <summary>
    /// Resets the new instance's local transform and binds the entry with the current logType, as
    /// InitItem does for recycled rows.
    /// </summary>
    void AddItem(Hashtable data)
    {
        GameObject item = GameObject.Instantiate(m_NewsfeedPrefab);
        if (item)
        {
            item.SetActive(true);
            item.transform.localPosition = Vector3.zero;
            item.transform.localRotation = Quaternion.identity;
            item.transform.localScale = Vector3.one;
            AllianceFeedComponent itemScript = item.GetComponent<AllianceFeedComponent>();
            itemScript.logType = logType;
            itemScript.FeedData<AllianceFeedComponentData>(data);
            m_ItemList.Add(itemScript);
        }
    }

    /// <summary>
    /// The scroll handler is removed on every Hide and subscribed again on every Show, so rows
    /// fill each time the popup is shown.
    /// </summary>
    public void Hide()
    {
        this.gameObject.SetActive(false);
        RemoveEventHandler();
        ClearData();
    }
}
