/*
 * Builds the UI for one boost category: a title and one BoostMenuItem per boost in a
 * BoostContainerData. SetData stores the data and calls UpdateUI, which releases old items to the
 * pool, creates new items from GetSubBoost, and repositions the grid. OnRepositionHandler lets the
 * owner react after the grid's next reposition event, and it fires once per UpdateUI.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;


public class BoostContainer : MonoBehaviour
{
    public BoostMenuItem itemPrefab;
    public UILabel title;

    private BoostContainerData _data;
    public Action OnRepositionHandler;
    private bool isAdd=false;
    public GameObject itemRoot;

    private BetterList<BoostMenuItem> _items = new BetterList<BoostMenuItem>();
    private BetterList<GameObject> lines = new BetterList<GameObject>();
    /// <summary>
    /// Initialized in Awake with the item prefab, so Awake must run before SetData adds children.
    /// </summary>
    private GameObjectPool pools = new GameObjectPool();
    public UIGrid grid;

    void Awake()
    {
        pools.Initialize(itemPrefab.gameObject, itemRoot);
    }
    public void SetData(BoostContainerData data)
    {
        _data = data;
        UpdateUI();
    }

    public void OnClickHandler()
    {
           
    }
    void UpdateUI()
    {
        // Temple boosts use the fixed spells title; every other category builds its key from the
        // category's name.
        if (_data.Type == BoostCategory.alliancetemple)
        {
            title.text = ScriptLocalization.Get("boost_category_spells", true);
        }
        else
        {
            title.text = ScriptLocalization.Get("boost_category_" + _data.Type, true);
        }
        Clear();

        List<BuffUIData> datas = _data.GetSubBoost();
        // The prefab is active only while children are created and is hidden again afterwards, so
        // the template itself never shows.
        itemPrefab.gameObject.SetActive(true);
        int index = 0;
        foreach (var kp in datas)
        {
            var child = pools.AddChild(grid.gameObject);
            BoostMenuItem item = NGUITools.AddMissingComponent<BoostMenuItem>(child);
            item.SetBoostItem(kp, _data);
            item.ower = this;
            index++;
            // Every item but the last shows a divider line. For example, with 3 boosts the items
            // at index 1 and 2 show it and the third does not.
            item.SetLineVisiable(!(index == datas.Count));
            _items.Add(item);
        }
        itemPrefab.gameObject.SetActive(false);
        grid.Reposition();
        // Subscribed after Reposition is called, so the handler runs on the grid's next
        // onReposition raised after this point.
        grid.onReposition += OnRestComplete;
    }


    void OnRestComplete()
    {
        // The handler unsubscribes itself, so each UpdateUI gives at most one OnRepositionHandler
        // call.
        grid.onReposition -= OnRestComplete;
        if (OnRepositionHandler != null)
        {
            OnRepositionHandler();
        }
    }
    public void Clear()
    {
        foreach (var item in _items)
        {
            item.gameObject.SetActive(false);
            // Each item is cleared and deactivated before it returns to the pool.
            item.Clear();
            pools.Release(item.gameObject);
        }
        
        lines.Clear();
        _items.Clear();
    }
}
