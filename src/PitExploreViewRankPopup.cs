/*
 * Lists rank history in a popup. Each entry of the list passed on show gets one pooled container
 * that is filled with that entry's rank records, and a hint appears when there are no entries.
 * OnHide clears every container and returns it to the pool.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class PitExploreViewRankPopup : Popup {
    public class Parameter : Popup.PopupParameter {
        /// <summary>
        /// Only each pair's Value reaches a container; the int Key is not read here.
        /// </summary>
        public List<KeyValuePair<int, List<PitExplorePayload.PitRankDataWithTime>>> rankDataList;
    }

    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private UIGrid       _grid;

    [SerializeField] private UnityEngine.GameObject _itemPrefab;
    [SerializeField] private UnityEngine.GameObject _itemRoot;

    [SerializeField] private UILabel _noHistoryHint;

    private List<KeyValuePair<int, List<PitExplorePayload.PitRankDataWithTime>>> _rankDataList;

    private Dictionary<int, PitExploreRankContainer> _itemDict = new Dictionary<int, PitExploreRankContainer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        var param = orgParam as Parameter;
        // If the parameter is some other type, the list from the previous show is kept.
        if(param != null) {
            _rankDataList = param.rankDataList;
        }
        _itemPool.Initialize(_itemPrefab, _itemRoot);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam) {
        base.OnHide(orgParam);
        ClearData();
    }

    public void OnCloseBtnPressed() {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI() {
        // Cleared first so that repeated updates don't stack containers.
        ClearData();
        if(_rankDataList != null && _rankDataList.Count > 0) {
            for(int i = 0;i < _rankDataList.Count; i++) {
                var slot = CreateItemRenderer(_rankDataList[i].Value);
                _itemDict.Add(i, slot);
            }
            // The hint shows only when the list is null or empty.
            NGUITools.SetActive(_noHistoryHint.gameObject, false);
        } else {
            NGUITools.SetActive(_noHistoryHint.gameObject, true);
        }
        
        Reposition();
    }

    private void ClearData() {
        foreach(var item in _itemDict) {
            // Each container clears its own contents before its object is deactivated and released
            // to the pool.
            item.Value.ClearData();
            var go = item.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    /// <summary>
    /// Forces a grid layout, then resets the scroll view and toggles it off and on so it
    /// recalculates.
    /// </summary>
    private void Reposition() {
        _grid.repositionNow = true;
        _grid.Reposition();
        _scrollView.ResetPosition();
        _scrollView.gameObject.SetActive(false);
        _scrollView.gameObject.SetActive(true);
    }

    private PitExploreRankContainer CreateItemRenderer(List<PitExplorePayload.PitRankDataWithTime> rankInfoList) {
        var go = _itemPool.AddChild(_grid.gameObject);
        go.SetActive(true);
        var sc = go.GetComponent<PitExploreRankContainer>();
        sc.SetData(rankInfoList);
        return sc;
    }
}
