/*
 * Lists the floors the player may start from, one for every ten levels up to the given level, and
 * hands the chosen floor to the caller's callback. OnShow works out how many entries to show, and
 * UpdateUI builds them from a pool, subscribing to each row's pick event. A pick clears every
 * row's highlight, records the floor, and enables the enter button once a floor is set. Enter
 * closes the popup first, then invokes the callback.
 */
using UI;
using UnityEngine;
using System.Collections.Generic;
using System;

public class DragonKnightDungeonPickFloorPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int currentDungeonLevel;
        public Action<int> onPickButtonPressed;
    }

    public UIButton dungeonEnterButton;
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// Zero means nothing picked, which keeps the enter button disabled.
    /// </summary>
    private int _pickedDungeonFloor;
    private int _currentDungeonLevel;
    private int _ablePickDungeonCount;
    private Action<int> _onPickButtonPressed;

    private Dictionary<int, DungeonFloorPickItemRenderer> _itemDict = new Dictionary<int, DungeonFloorPickItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter data = orgParam as Parameter;

        if (data != null)
        {
            _currentDungeonLevel = data.currentDungeonLevel;
            _onPickButtonPressed = data.onPickButtonPressed;
        }

        // For example, level 25 gives 24/10+1 = 3 entries, level 10 gives 1, and level 11 gives 2.
        _ablePickDungeonCount = ((_currentDungeonLevel - 1) / 10) + 1;

        _itemPool.Initialize(itemPrefab, itemRoot);

        UpdateUI();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnEnterBtnPressed()
    {
        OnCloseBtnPressed();

        // The callback runs after the close request, and a null callback is skipped.
        if (_onPickButtonPressed != null)
        {
            _onPickButtonPressed(_pickedDungeonFloor);
        }
    }

    private void UpdateUI()
    {
        ClearData();

        for (int i = 1; i <= _ablePickDungeonCount; i++)
        {
            // Equals 10*(i-1)+1, which gives floors 1, 11, 21 and so on.
            int dungeonFloor = ((i - 1) * 9) + i;

            DungeonFloorPickItemRenderer item = CreateItemRenderer(dungeonFloor);
            _itemDict.Add(i, item);
        }

        Reposition();
        UpdateEnterButtonStatus();
    }

    private void UpdateEnterButtonStatus()
    {
        dungeonEnterButton.isEnabled = _pickedDungeonFloor > 0;
    }

    private void CheckFloorPickedStatus()
    {
        foreach (var item in _itemDict)
        {
            item.Value.UpdateFloorPickStatus(false);
        }
    }

    private void OnDungeonFloorPicked(int dungeonFloor, bool picked)
    {
        // Every row is reset with UpdateFloorPickStatus(false) before the floor is recorded. An
        // unpick event leaves the last recorded floor and the button state unchanged.
        CheckFloorPickedStatus();

        if(picked)
        {
            _pickedDungeonFloor = dungeonFloor;
        }

        UpdateEnterButtonStatus();
    }

    private DungeonFloorPickItemRenderer CreateItemRenderer(int dungeonFloor)
    {
        GameObject itemGo = _itemPool.AddChild(table.gameObject);
        itemGo.SetActive(true);
        DungeonFloorPickItemRenderer itemRenderer = itemGo.GetComponent<DungeonFloorPickItemRenderer>();
        itemRenderer.SetData(dungeonFloor);
        // Added with +=, so ClearData must remove the handler before a pooled object is reused, or
        // it would fire twice.
        itemRenderer.onDungeonFloorPicked += OnDungeonFloorPicked;

        return itemRenderer;
    }

    private void ClearData()
    {
        foreach (var item in _itemDict)
        {
            item.Value.onDungeonFloorPicked -= OnDungeonFloorPicked;

            GameObject itemGo = item.Value.gameObject;
            itemGo.SetActive(false);
            _itemPool.Release(itemGo);
        }

        _itemDict.Clear();

        _itemPool.Clear();
    }

    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();

        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }
}
