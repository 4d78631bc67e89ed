/*
 * A popup that lists the rewards of the current dice group as pooled slots in a scrolling grid.
 * OnShow sets up the pool and builds the list, and OnHide and each rebuild send every slot back to
 * the pool. The rows come from the dice config, filtered by DicePayload's current group id,
 * sorted, turned into RewardData and laid out by Reposition.
 */
using UnityEngine;
using System.Collections.Generic;

using UI;
using System;
using DB;

public class DiceAllRewardPopup : Popup
{
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UIGrid _grid;
    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private GameObject _itemRoot;

    /// <summary>
    /// Keyed by list position, this holds each active slot so ClearData can release them all.
    /// </summary>
    private Dictionary<int, DiceRewardSlot> _itemDict = new Dictionary<int, DiceRewardSlot>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _itemPool.Initialize(_itemPrefab, _itemRoot);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI()
    {
        ClearData();
        List<DiceMainInfo> diceMainInfoList = ConfigManager.inst.DB_DiceMain.GetDiceMainList();
        if (diceMainInfoList != null)
        {
            // FindAll returns a new list, so the sort below leaves the config's own list
            // untouched.
            diceMainInfoList = diceMainInfoList.FindAll(x => x.groupId == DicePayload.Instance.TempDiceData.GroupId);
        }

        if (diceMainInfoList != null && diceMainInfoList.Count > 0)
        {
            // Score rewards come first in ascending number; the rest follow in descending rank,
            // with ties broken by ascending internalId. E.g. scores 50 and 20, then ranks 1 and 3,
            // come out as 20, 50, rank 3, rank 1.
            diceMainInfoList.Sort(delegate(DiceMainInfo a, DiceMainInfo b)
                {
                    if (a.IsScore != b.IsScore)
                    {
                        return (b.IsScore.CompareTo(a.IsScore));
                    }
                    else if (a.IsScore && b.IsScore)
                    {
                        return (a.number.CompareTo(b.number));
                    }
                    else
                    {
                        if (a.rank == b.rank)
                        {
                            return a.internalId.CompareTo(b.internalId);
                        }
                        else
                        {
                            return (b.rank.CompareTo(a.rank));
                        }
                    }
                }
            );
            for (int i = 0; i < diceMainInfoList.Count; i++)
            {
                // The hashtable carries the type, item_id and amount keys that RewardData reads;
                // no multiple key is passed.
                DiceRewardSlot item = GenerateSlot(new DiceData.RewardData(Utils.Hash("type", diceMainInfoList[i].isScore, "item_id", diceMainInfoList[i].rewardId, "amount", diceMainInfoList[i].number)));
                _itemDict.Add(i, item);
            }
        }
        Reposition();
    }

    private void ClearData()
    {
        foreach (var item in _itemDict)
        {
            GameObject child = item.Value.gameObject;
            child.SetActive(false);
            _itemPool.Release(child);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        // The grid is laid out at once, then the scroll view is reset to its start position.
        _grid.repositionNow = true;
        _grid.Reposition();
        _scrollView.ResetPosition();

        _scrollView.gameObject.SetActive(false);
        _scrollView.gameObject.SetActive(true); // reinit scrollview to avoid hide bug.
    }

    private DiceRewardSlot GenerateSlot(DiceData.RewardData rewardData)
    {
        GameObject obj = _itemPool.AddChild(_grid.gameObject);
        obj.SetActive(true);
        DiceRewardSlot slot = obj.GetComponent<DiceRewardSlot>();
        slot.SetData(rewardData);
        return slot;
    }
}
