/*
 * Shows one past round of the expedition ranking as a pooled list of rank slots. SetData stores
 * the round's entries and rebuilds the list. Every previous slot is deactivated and returned to
 * the pool, and a header is written from the first entry's start and end times. One slot per entry
 * is then created, with rank equal to its position plus one, before the grid is laid out again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PitExploreRankContainer : MonoBehaviour {

    [SerializeField] UILabel _labelRankTime;
    [SerializeField] UIGrid _grid;
    [SerializeField] GameObject _itemPrefab;
    [SerializeField] GameObject _itemRoot;

    GameObjectPool _itemPool = new GameObjectPool();
    Dictionary<int, PitExploreRankSlot> _itemDict = new Dictionary<int, PitExploreRankSlot>();
    List<PitExplorePayload.PitRankDataWithTime> _rankInfoList = null;
    public void SetData(List<PitExplorePayload.PitRankDataWithTime> rankInfoList)
    {
        _rankInfoList = rankInfoList;
        // The pool is initialised on every SetData call, before UpdateUI takes slots from it.
        _itemPool.Initialize(_itemPrefab, _itemRoot);
        UpdateUI();
    }

    public void ClearData()
    {
        foreach(var pair in _itemDict)
        {
            var go = pair.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        // Slots are released to the pool first, and only then is the pool cleared.
        _itemPool.Clear();
    }

    #region Private Func
    private void UpdateUI()
    {
        ClearData();
        if(_rankInfoList != null && _rankInfoList.Count > 0)
        {
            // Only the first entry is read for the header, because entries of one history round
            // share the same times.
            var dateToShow = Utils.FormatTimeYYYYMMDD(_rankInfoList[0].startTime, "/");
            var startTimeToShow = Utils.GetTimeHHMM(Utils.FormatTimeForSystemSetting(_rankInfoList[0].startTime));
            var endTimeToShow = Utils.GetTimeHHMM(Utils.FormatTimeForSystemSetting(_rankInfoList[0].endTime));
            _labelRankTime.text = string.Format("{0} {1} - {2}", dateToShow, startTimeToShow, endTimeToShow);
            for(int i = 0; i < _rankInfoList.Count; i++)
            {
                var itemSlot = CreateItemRenderer(i + 1, _rankInfoList[i]);
                // Keyed by list index, so index 0 holds rank 1.
                _itemDict.Add(i, itemSlot);
            }
        }
        Reposition();
    }

    private void Reposition()
    {
        _grid.repositionNow = true;
        _grid.Reposition();
    }

    private PitExploreRankSlot CreateItemRenderer(int rank, PitExplorePayload.PitRankDataWithTime pitRankDataWithTime)
    {
        var go = _itemPool.AddChild(_grid.gameObject);
        go.SetActive(true);
        PitExploreRankSlot itemSlot = go.GetComponent<PitExploreRankSlot>();
        itemSlot.SetData(rank, pitRankDataWithTime);
        return itemSlot;
    }
    #endregion
}
