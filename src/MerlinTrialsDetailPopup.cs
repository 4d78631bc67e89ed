/*
 * Shows the details of one trial day: its name, weekday, image, background colour and a sorted
 * list of the benefit values for that day's group. Opening reads the day index from Parameter and
 * asks MerlinTrialsHelper for that day's benefits. The reply is parsed into _benefitsMap, keyed by
 * group internalId, and then the page is drawn. The arrows step through days 0 to 6, and the
 * server is asked again only when the target day's group has no entry in the map yet. The row pool
 * and any effect are released on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class MerlinTrialsDetailPopup : Popup
{
    public UILabel _trialName;
    public UILabel _day;
    public UILabel _tip;
    public UITexture _texture;
    public UISprite _backgroundColor;

    public GameObject _scrollRoot;
    public UITable _table;
    public GameObject _template;
    public GameObject _tableTitle;
    public GameObject _noBenefits;

    public GameObject _larrow;
    public GameObject _rarrow;
    
    /// <summary>
    /// Holds the effect shown only while the displayed day is the helper's current Day; it is null
    /// otherwise.
    /// </summary>
    private SimpleVfx _vfx;
    private readonly GameObjectPool _pool = new GameObjectPool();
    private List<GameObject> _items = new List<GameObject>();
    private int mCurrentIndex;
    /// <summary>
    /// Cache of benefit values per trial group internalId, mapping each property ID to its value; a
    /// group with an empty inner map has been fetched but has nothing to show.
    /// </summary>
    private readonly Dictionary<int, Dictionary<string, double>> _benefitsMap = new Dictionary<int, Dictionary<string, double>>();

    public class Parameter : Popup.PopupParameter
    {
        public int index;
    }

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);

        _template.SetActive(false);
        _tableTitle.SetActive(false);

        _pool.Initialize(_template, _table.gameObject);
        // The cast assumes the caller passed a Parameter, and the index is treated as a day from 0
        // to 6.
        mCurrentIndex = (orgParam as Parameter).index;

        MerlinTrialsHelper.inst.RequestBenefits(mCurrentIndex, OnRequestCallback);
    }

    /// <summary>
    /// The reply is rendered for mCurrentIndex as it stands when the reply arrives, so arrow clicks
    /// that change the index before that decide which page is drawn.
    /// </summary>
    private void OnRequestCallback(object data)
    {
        var ht = data as Hashtable;
        ParseData(ht);
        UpdatePage(mCurrentIndex);
    }

    /// <summary>
    /// The reply may hold several categories at once, and each one present refreshes only its own
    /// group's entry; absent categories keep whatever was cached before.
    /// </summary>
    private void ParseData(Hashtable ht)
    {
        if (ht.ContainsKey("dragon"))
        {
            var info = ConfigManager.inst.DB_MerlinTrialsGroup.Get("merlin_trial_dragon");
            var dht = ht["dragon"] as Hashtable;
            ParseDataSingle(dht, info.internalId);
        }

        if (ht.ContainsKey("equipment"))
        {
            var info = ConfigManager.inst.DB_MerlinTrialsGroup.Get("merlin_trial_equipment");
            var dht = ht["equipment"] as Hashtable;
            ParseDataSingle(dht, info.internalId);
        }

        if (ht.ContainsKey("gemstone"))
        {
            var info = ConfigManager.inst.DB_MerlinTrialsGroup.Get("merlin_trial_gemstone");
            var dht = ht["gemstone"] as Hashtable;
            ParseDataSingle(dht, info.internalId);
        }

        if (ht.ContainsKey("technology"))
        {
            var info = ConfigManager.inst.DB_MerlinTrialsGroup.Get("merlin_trial_technology");
            var dht = ht["technology"] as Hashtable;
            ParseDataSingle(dht, info.internalId);
        }

        if (ht.ContainsKey("construction"))
        {
            var info = ConfigManager.inst.DB_MerlinTrialsGroup.Get("merlin_trial_construction");
            var dht = ht["construction"] as Hashtable;
            ParseDataSingle(dht, info.internalId);
        }

        if (ht.ContainsKey("equip_gem"))
        {
            var info = ConfigManager.inst.DB_MerlinTrialsGroup.Get("merlin_trial_equip_gem");
            var dht = ht["equip_gem"] as Hashtable;
            ParseDataSingle(dht, info.internalId);
        }
    }

    /// <summary>
    /// The group's entry is created or emptied before the null check, so a null sub-table still
    /// leaves an empty map, and UpdateBenefits shows the no-benefits state for it.
    /// </summary>
    private void ParseDataSingle(Hashtable ht, int groupId)
    {
        if (_benefitsMap.ContainsKey(groupId))
        {
            _benefitsMap[groupId].Clear();
        }
        else
        {
            _benefitsMap.Add(groupId, new Dictionary<string, double>());
        }

        if (ht == null)
            return;

        IEnumerator ie = ht.Keys.GetEnumerator();
        while (ie.MoveNext())
        {
            var shortKey = ie.Current as string;
            if (shortKey.Equals(string.Empty))
                continue;

            double value;
            // Non-string values become null and fail TryParse, and values whose magnitude is not
            // above double.Epsilon are dropped; for example "12.5" is stored as 12.5 while "0" is
            // skipped.
            if (double.TryParse(ht[shortKey] as string, out value) && Math.Abs(value) > double.Epsilon)
            {
                // Short keys from the server are turned into property IDs, and those IDs are later
                // used to index DB_Properties for sorting and display.
                var key = ConfigManager.inst.DB_Properties.GetIDByShortKey(shortKey);
                if (key.Equals(string.Empty))
                    continue;

                _benefitsMap[groupId].Add(key, value);
            }
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        // Clearing the pool and deleting the effect here keeps neither alive after the popup goes
        // away.
        _pool.Clear();
        if (_vfx != null)
        {
            VfxManager.Instance.Delete(_vfx);
            _vfx = null;
        }
    }

    public void OnCloseClick()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnLeftClick()
    {
        MoveToPrevious();
    }

    public void OnRightClick()
    {
        MoveToNext();
    }

    private void TryMoveToPage(int index)
    {
        // Assumes GetByDay returns a config for every index from 0 to 6, since internalId is read
        // without a null check.
        var info = ConfigManager.inst.DB_MerlinTrialsGroup.GetByDay(index);
        
        if (!_benefitsMap.ContainsKey(info.internalId))
        {
            MerlinTrialsHelper.inst.RequestBenefits(index, OnRequestCallback);
        }
        else
        {
            UpdatePage(index);
        }
    }

    private void UpdatePage(int index)
    {
        // The arrows hide at the ends of the 0 to 6 range that MoveToNext and MoveToPrevious
        // enforce.
        _rarrow.SetActive(index != 6);
        _larrow.SetActive(index != 0);

        RecycleItems();
        UpdateUI();
    }

    private void MoveToNext()
    {
        if (mCurrentIndex >= 6)
            return;

        // The index is advanced before the request is sent, so the callback for a fetch draws the
        // new page.
        TryMoveToPage(++mCurrentIndex);
    }

    private void MoveToPrevious()
    {
        if (mCurrentIndex <= 0)
            return;

        TryMoveToPage(--mCurrentIndex);
    }

    private void UpdateUI()
    {
        var info = ConfigManager.inst.DB_MerlinTrialsGroup.GetByDay(mCurrentIndex);

        if (info == null)
            return;

        _trialName.text = info.LocName;
        _day.text = MerlinTrialsHelper.inst.GetDayString(mCurrentIndex);
        // The status text reads as active only when the shown day equals the helper's current Day.
        _tip.text = mCurrentIndex == MerlinTrialsHelper.inst.Day ? Utils.XLAT("trial_active_status") : Utils.XLAT("trial_inactive_status");
        BuilderFactory.Instance.HandyBuild(_texture, info.ImagePath, null, true, false, string.Empty);

        Color color;
        ColorUtility.TryParseHtmlString(info.backgroundColor, out color);
        _backgroundColor.color = color;

        // Any earlier effect is stopped and deleted first, so at most one effect exists as the
        // user pages between days.
        if (_vfx != null)
        {
            _vfx.Stop();
            VfxManager.Instance.Delete(_vfx);
            _vfx = null;
        }
        
        // A new effect is only created for the active day; on other days _vfx stays null.
        if (mCurrentIndex == MerlinTrialsHelper.inst.Day)
        {
            _vfx = VfxManager.Instance.Create(info.DetailEffectPath) as SimpleVfx;
            // The effect is placed on the Overlay layer and played on the texture's transform,
            // which anchors it to the trial image.
            _vfx.offset.x = 0;
            NGUITools.SetLayer(_vfx.gameObject, LayerMask.NameToLayer("Overlay"));
            _vfx.Play(_texture.transform);
        }

        UpdateBenefits();
    }

    private void UpdateBenefits()
    {
        // Rows are recycled again here because UpdateUI can be reached without UpdatePage.
        RecycleItems();
        var info = ConfigManager.inst.DB_MerlinTrialsGroup.GetByDay(mCurrentIndex);

        // Both a missing entry and an empty one show the no-benefits panel instead of the scroll
        // list.
        if (!_benefitsMap.ContainsKey(info.internalId))
        {
            _scrollRoot.SetActive(false);
            _noBenefits.SetActive(true);
            return;
        }

        var map = _benefitsMap[info.internalId];
        if (map.Count == 0)
        {
            _scrollRoot.SetActive(false);
            _noBenefits.SetActive(true);
            return;
        }

        _scrollRoot.SetActive(true);
        _noBenefits.SetActive(false);

        var list = new List<string>();
        foreach(var kvp in map)
        {
            list.Add(kvp.Key);
        }

        // Property IDs are ordered by ascending DB_Properties Priority, so lower priorities are
        // listed first.
        list.Sort(delegate (string x, string y)
        {
            var equipE = ConfigManager.inst.DB_Properties[x];
            var equipF = ConfigManager.inst.DB_Properties[y];
            return equipE.Priority.CompareTo(equipF.Priority);
        });

        // The heading row is cloned from _tableTitle with NGUITools rather than taken from the
        // pool, so it is placed above the pooled benefit rows.
        var go = NGUITools.AddChild(_table.gameObject, _tableTitle.gameObject);
        go.SetActive(true);
        go.GetComponentInChildren<UILabel>().text = Utils.XLAT("lord_details_military_subtitle");

        for (int i = 0, len = list.Count; i < len; ++i)
        {
            var item = _pool.AddChild(_table.gameObject);
            item.SetActive(true);

            var k = list[i];
            var info1 = ConfigManager.inst.DB_Properties[k];
            var value = map[k];
            // The stored double is formatted through the property's Format before it is written
            // into the row's valueLabel child.
            var valueText = Utils.GetBenefitValueString(info1.Format, value);
            item.transform.FindChild("valueLabel").GetComponent<UILabel>().text = valueText;
            item.transform.FindChild("nameLabel").GetComponent<UILabel>().text = info1.Name;
        }

        // Reposition lays the rows out again after new children were added to the table.
        _table.Reposition();
    }

    private void RecycleItems()
    {
        // Tracked items go back to the pool before the table is cleared.
        for (int i = 0, length = _items.Count; i < length; ++i)
        {
            _pool.Release(_items[i]);
        }
        _items.Clear();
        UIUtils.ClearTable(_table);
    }
}
