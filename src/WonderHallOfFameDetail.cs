/*
 * Shows the list of past kings for the world of a wonder or wonder tower. SetData stores the state
 * data and, on its first call only, requests that world's king history from the server. The
 * callback decodes each entry, keyed by a time string, into WonderKingUIData and sorts the entries
 * by rank from highest to lowest. If the world's wonder has a king, the first entry is marked as
 * current king, and one WonderKingItem per entry is added to the grid. The next Update then resets
 * the scroll position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class WonderHallOfFameDetail : MonoBehaviour
{
    public WonderKingItem itemPrefab;
    public UIGrid grid;
    public UIScrollView scrollView;
    private StateUIBaseData _data;
    private bool isInit;
    public GameObject empty;
    private int world_id;
    private bool isDestroy = false;
    private bool needToScroll = false;
    private List<WonderKingItem> items = new List<WonderKingItem>();

    /// <summary>
    /// Later calls only replace _data; the history is not requested again.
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
        var _method = "wonder:loadKingHistory";
        Hashtable _ht = null;
        // Avalon data is read as a WonderData and any other type as a WonderTowerData. Either one
        // supplies the world id used for the request and for the later king lookup.
        if (_data.Type == StateUIBaseData.DataType.Avalon)
        {
            DB.WonderData wonderData = _data.Data as DB.WonderData;
            _ht = Utils.Hash("target_world_id", wonderData.WORLD_ID);
            world_id = wonderData.WORLD_ID;
        }
        else
        {
            DB.WonderTowerData wonderData = _data.Data as DB.WonderTowerData;
            _ht = Utils.Hash("target_world_id", wonderData.WORLD_ID);
            world_id = wonderData.WORLD_ID;
        }
        RequestManager.inst.SendRequest(_method, _ht, OnLoadDataCallBack, true);
    }

	/// <summary>
	/// Marks destruction so that a server callback arriving after the object is gone returns early.
	/// </summary>
	private void OnDestroy()
	{
		isDestroy = true;
	}

    private void Update()
    {
        if (isDestroy)
            return;

        if (needToScroll)
        {
            needToScroll = false;
            scrollView.ResetPosition();
        }
    }

    private void CreateFakeData()
    {
        List<WonderKingUIData> datas = new List<WonderKingUIData>();
        for (int i = 0; i < 10; i++)
        {
            WonderKingUIData data = new WonderKingUIData();
            data.Portrait = 1;
            data.Rank = 1 + i;
            data.UserName = "TestUserName " + (i + 1);
            data.Time =  NetServerTime.inst.ServerTimestamp;
            datas.Add(data);
        }
        datas.Sort(CompareData);
        items.Clear();
        for (int i = 0; i < datas.Count; i++)
        {
            WonderKingItem item = GetItem();
            item.SetData(datas[i]);
        }

        grid.repositionNow = true;
        grid.Reposition();
        needToScroll = true;
    }

    /// <summary>
    /// A failed request does nothing. A successful request whose result is not a Hashtable shows
    /// the empty marker.
    /// </summary>
    private void OnLoadDataCallBack(bool success, object result)
    {
		if (isDestroy)
			return;

        if (!success)
            return;
        Hashtable data = result as Hashtable;
        if (data == null)
        {
            NGUITools.SetActive(empty.gameObject, true);
            return;
        }
        List<WonderKingUIData> datas = new List<WonderKingUIData>();
        var keys = data.Keys.GetEnumerator();
        while (keys.MoveNext())
        {
            // Each key is the entry's time, and a key that does not parse as a long gives time 0.
            // Decode drops any entry that is not a Hashtable.
            string key = keys.Current.ToString();
            object entry = data[keys.Current];
            WonderKingUIData d = new WonderKingUIData();
            if (d.Decode(entry))
            {
                long time = 0;
                long.TryParse(key, out time);
                d.Time = time;
                datas.Add(d);
            }  
        }
        // CompareData puts higher ranks first, so ranks 3, 1, 2 become 3, 2, 1.
        datas.Sort(CompareData);
        items.Clear();
        bool hasWonder = false;
        DB.WonderData wonderData = DB.DBManager.inst.DB_Wonder.Get(world_id);
        if (wonderData != null)
        {
            hasWonder = wonderData.KING_UID > 0;
        }
        // Only the first row after sorting is flagged as current king, and only when the world's
        // wonder has a KING_UID above 0.
        for (int i = 0; i < datas.Count; i++)
        {
            WonderKingItem item = GetItem();
            if (i == 0 && hasWonder)
            {
                datas[i].IsCurrentKing = true;
            }
            item.SetData(datas[i]);
        }

        grid.repositionNow = true;
        grid.Reposition();
        needToScroll = true;
    }

    private int CompareData(WonderKingUIData a, WonderKingUIData b)
    {
        if (a.Rank > b.Rank)
        {
            return -1;
        }
        else if (a.Rank < b.Rank)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Releases each row's portrait texture and forgets the rows, but the row objects stay under
    /// the grid.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
        }

        items.Clear();
    }

    /// <summary>
    /// Instantiates a new row under the grid for every entry; rows are not pooled or reused.
    /// </summary>
    private WonderKingItem GetItem()
    {
        GameObject itemGO = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
        itemGO.SetActive(true);
        WonderKingItem item = itemGO.GetComponent<WonderKingItem>();
        items.Add(item);
        return item;
    }
}
