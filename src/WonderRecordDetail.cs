/*
 * Shows the battle record log for a wonder or wonder tower. SetData requests the log once,
 * choosing the wonder or tower endpoint by data type. The callback decodes each entry into
 * RecodeUIData, sorts newest first, appends a WonderRecordItem per entry and then hooks the scroll
 * view's drag events. Overscrolling by more than 200 units vertically flags a load-more that runs
 * when movement stops. After each fill, the next Update resets the scroll position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WonderRecordDetail : MonoBehaviour
{
    public UILabel empty;
    public UIScrollView scrollView;
    public WonderRecordItem itemPrefab;
    public UITable container;
    private bool shouldLoadMore = false;
    private StateUIBaseData _data;
    private bool isInit;
    private bool isDestroy = false;
    private bool needToScroll = false;
    private List<WonderRecordItem> items = new List<WonderRecordItem>();

    /// <summary>
    /// Only the first call loads; later calls just replace _data.
    /// </summary>
    public void SetData(StateUIBaseData data)
    {
        _data = data;
        if (!isInit)
        {
            isInit = true;
            LoadData();
        }
    }

    private void LoadData()
    {
        var _method = "wonder:loadWonderLog";
        Hashtable _ht = null;
        // Towers use the tower log endpoint with their tower id. Every request also carries
        // kingdom_id, taken from WorldId.
        if (_data.Type == StateUIBaseData.DataType.Tower)
        {
            _method = "wonder:loadWonderTowerLog";
            DB.WonderTowerData wonderData = _data.Data as DB.WonderTowerData;
            _ht = Utils.Hash("tower_id", wonderData.TOWER_ID);
        }
        if (_ht == null)
        {
            _ht = new Hashtable();
        }
        _ht.Add("kingdom_id", _data.WorldId);
        RequestManager.inst.SendRequest(_method, _ht, OnLoadDataCallBack, true);
    }

    private void OnDestroy() 
    {
        isDestroy = true;
    }

    private void CreateFakeData()
    {
        List<RecodeUIData> datas = new List<RecodeUIData>();
        for (int i = 0; i < 10; i++)
        {
            RecodeUIData data = new RecodeUIData();
            data.Attacker = "[00ff00][lhh]dasdadattackedddr[-]";
            data.Defender = "[0000ff][dddlhh]defendeasdadadsr[-]";
            data.Name = "Test";
            data.Time = NetServerTime.inst.ServerTimestamp;
            data.Type = 3;
            datas.Add(data);
        }
        datas.Sort(Compare);
        this.UpdateUI(datas);
        AddEventHanlder();
    }

    private void OnLoadDataCallBack(bool success, object result)
    {
		if (isDestroy)
			return;

        // A failed request does nothing. A successful result that is not an ArrayList shows the
        // empty label.
        if (success)
        {
            List<RecodeUIData> datas = new List<RecodeUIData>();
            var list = result as ArrayList;
            if (list == null)
            {
                NGUITools.SetActive(empty.gameObject, true);
                return;
            }
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    RecodeUIData data = new RecodeUIData();
                    if (data.Decode(list[i]))
                    {
                        // Entries for an Avalon wonder are flagged IsWonder before being kept, and
                        // entries that fail to decode are dropped.
                        if (_data.Type == StateUIBaseData.DataType.Avalon)
                        {
                            data.IsWonder = true;
                        }
                        datas.Add(data);
                    }
                }
                datas.Sort(Compare);
                UpdateUI(datas);
                AddEventHanlder();
            }
        }
    }

    /// <summary>
    /// Sorts by Time descending, so times 300, 100, 200 become 300, 200, 100.
    /// </summary>
    private int Compare(RecodeUIData a, RecodeUIData b)
    {
        if (a.Time > b.Time)
        {
            return -1;
        }
        else if (a.Time < b.Time)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Creates rows only for entries past the number already shown. For example, with 5 rows and 8
    /// entries, only entries 5 to 7 get new rows, so the earlier entries must keep their positions
    /// for the rows to match.
    /// </summary>
    private void UpdateUI(List<RecodeUIData> datas, bool isAppend = false)
    {
        int startIndex = items.Count;
        for (int i = startIndex; i < datas.Count; i++)
        {
            WonderRecordItem temp = GetItem();
            temp.SetData(datas[i]);
        }
        container.repositionNow = true;
        container.Reposition();
        needToScroll = true;
    }

    private WonderRecordItem GetItem()
    {
        GameObject itemGO = NGUITools.AddChild(container.gameObject, itemPrefab.gameObject);
        itemGO.SetActive(true);
        WonderRecordItem item = itemGO.GetComponent<WonderRecordItem>();
        items.Add(item);
        return item;
    }

    /// <summary>
    /// Forgets the row list and detaches the scroll handlers, but the row objects stay under the
    /// container.
    /// </summary>
    public void Clear()
    {
        items.Clear();
        RemoveEventHanlder();
    }

    #region Events Handlers
    /// <summary>
    /// Removing each handler before adding it keeps it subscribed only once, even though this runs
    /// after every load.
    /// </summary>
    private void AddEventHanlder()
    {
        scrollView.onDragFinished -= OnDragFinish;
        scrollView.onStoppedMoving -= onStoppedMoving;
        scrollView.onDragFinished += OnDragFinish;
        scrollView.onStoppedMoving += onStoppedMoving;
    }
    

    private void RemoveEventHanlder()
    {
        scrollView.onDragFinished -= OnDragFinish;
        scrollView.onStoppedMoving -= onStoppedMoving;
    }

    /// <summary>
    /// Measures how far the content has been dragged beyond the panel's bounds, ignoring any axis
    /// that cannot move. A vertical offset below -200 flags a load for when movement stops.
    /// </summary>
    public void OnDragFinish()
    {
        Bounds b = scrollView.bounds;
        Vector3 co = scrollView.panel.CalculateConstrainOffset(b.min, b.max);
        if (!scrollView.canMoveHorizontally) co.x = 0;
        if (!scrollView.canMoveVertically) co.y = 0;
        if (co.y < -200)
        {
            shouldLoadMore = true;
        }
    }

    /// <summary>
    /// Consumes the load flag once per stop, then pulls the content back within bounds.
    /// </summary>
    private void onStoppedMoving()
    {
        if (shouldLoadMore)
        {
            shouldLoadMore = false;
            this.GetMoreRecoders();
        }
        scrollView.RestrictWithinBounds(true);
    }
    #endregion
    private void GetMoreRecoders()
    {
        
    }

    private void OnGetMoreCallBack(bool success, object result)
    {
        if (success)
        {
        }
    }

    /// <summary>
    /// Resets the scroll position in the frame after a fill, unless the object has been destroyed.
    /// </summary>
    void Update()
    {
        if (isDestroy)
            return;

        if (needToScroll)
        {
            needToScroll = false;
            scrollView.ResetPosition();
        }
    }
}
