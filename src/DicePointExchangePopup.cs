/*
 * Lists the dice point-exchange tiers. It builds one box per configured score tier, sets each
 * box's state from the current dice score, and shows one pooled slot per box in a table. A
 * successful exchange in a slot raises an event handled here, which re-reads the score, refreshes
 * every box and slot, and plays the collect effect. On hide the slots go back to the pool and the
 * caller's onPanelHide runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class DicePointExchangePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public Action onPanelHide;
    }
    
    private List<DicePointsBox> boxs;
    private long score;

    public UILabel UIScore;

    public UIScrollView scrollView;
    public UITable table;
    public GameObject _boxPrefab;

    /// <summary>
    /// After createUI this list runs parallel to boxs, so slot i shows boxs[i]; updateData relies
    /// on that order.
    /// </summary>
    private List<DicePointsBoxSlot> _boxSlotList = new List<DicePointsBoxSlot>();
    private GameObjectPool _itemPool = new GameObjectPool();
    
    private Action _onPanelHide;
    
    public void OnCloseHandler()
    {
        // Empties the box list before closing; OnHide releases the slots.
        clearData();
        UIManager.inst.ClosePopup(ID, null);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        DicePointExchangePopup.Parameter data = orgParam as DicePointExchangePopup.Parameter;
        if (data != null)
        {
            _onPanelHide = data.onPanelHide;
        }
        createData();
        createUI();
        UpdateUI();
    }
    
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
        // Lets the opener redraw once the popup is gone, for example to show the score after
        // points are spent.
        if (_onPanelHide != null)
        {
            _onPanelHide.Invoke();
        }
    }
    
    private void ClearData()
    {
        foreach (DicePointsBoxSlot slot in _boxSlotList)
        {
            GameObject go = slot.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _boxSlotList.Clear();
        _itemPool.Clear();
    }

    private void UpdateUI()
    {
        UIScore.text = ScriptLocalization.Get("event_my_points", true) + ": " + Utils.FormatThousands(score.ToString());
        foreach (DicePointsBoxSlot slot in _boxSlotList)
        {
            slot.UpdateUI();
        }
    }

    private DicePointsBoxSlot CreatePointsBoxSlot(DicePointsBox box, Transform parent)
    {
        _itemPool.Initialize(_boxPrefab, parent.gameObject);
        GameObject child = _itemPool.AddChild(parent.gameObject);
        child.SetActive(true);
        DicePointsBoxSlot item = child.GetComponent<DicePointsBoxSlot>();
        item.SetData(box);
        // The slot reports successful exchanges here so every box can be refreshed.
        item.OnExchangReward += ExchangeCallBack;
        return item;
    }

    private void createUI()
    {
        // Orders boxes by state value descending (active, then disabled, then opened), then by
        // level ascending; an active level 3 box comes before a disabled level 1 box.
        boxs.Sort((a, b) =>
        {
            if (a.State != b.State)
            {
                return b.State.CompareTo(a.State);
            }
            return a.Level.CompareTo(b.Level);
        });
        foreach (DicePointsBox box in boxs)
        {
            DicePointsBoxSlot slot = CreatePointsBoxSlot(box, table.transform);
            _boxSlotList.Add(slot);
        }
    }

    private void updateData()
    {
        score = DicePayload.Instance.TempDiceData.Score;
        // Walks both lists with one index, so boxs must keep the order createUI gave it.
        for (int i = 0; i < boxs.Count; i++)
        {
            boxs[i].setState(score);
            _boxSlotList[i].UpdateData(boxs[i]);
        }
    }

    private void createData()
    {
        score = DicePayload.Instance.TempDiceData.Score;
        boxs = new List<DicePointsBox>();

        List<DiceScoreBoxInfo> infos = ConfigManager.inst.DB_DiceScoreBox.DiceScoreBoxList;
        // Sorts the config list itself by level, in place, before building boxes from it.
        infos.Sort((DiceScoreBoxInfo x, DiceScoreBoxInfo y) =>
        {
            return x.level - y.level;
        });
        foreach (DiceScoreBoxInfo info in infos)
        {
            DicePointsBox box = new DicePointsBox(info);
            box.setState(score);
            boxs.Add(box);
        }
    }

    private void clearData()
    {
        boxs.Clear();
    }

    private void ExchangeCallBack(int itemId, int count)
    {
        updateData();
        UpdateUI();
        // Plays the collect effect for the exchanged item and count.
        DicePayload.Instance.ShowCollectEffect(itemId, count);
    }
}
