/*
 * Popup with four tabs listing farms, lumber mills, mines or houses, highest level first, with
 * per-building rows and a breakdown of summed bonus sources. Switching tab runs UpdateUI. It
 * returns old rows to the pool, builds fresh ResouceGenSpeedData per building in GetData, fills
 * the grid, totals each bonus and resizes the background to the grid. Pooled rows and the init
 * flag are reset on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class CityStatsPopup : Popup
{
    public UILabel title;
    public UIScrollView scrollView;
    public UIGrid grid;
    public CityResouceBuildingItem itemPrefab;
    public UISprite bacgkround;
    public UIButtonBar buttonBar;
    public GameObject itemRoot;

    private bool init;
    /// <summary>
    /// Row objects come from this pool. It is initialized once per open and cleared on close.
    /// </summary>
    private GameObjectPool pools = new GameObjectPool();
    private List<CityResouceBuildingItem> items = new List<CityResouceBuildingItem>();

    public UILabel baseValueLabel;//base
    public UILabel benefitValueLabel;//benefit 收益/h 
    public UILabel upkeepValueLabel;//维护费 city upkeepValueLabel
    public UILabel vipValueLabel;//vip
    public UILabel researchValueLabel;//科技
    public UILabel telentValueLabel;//天赋
    public UILabel itemValueLabel;//道具
    public UILabel equipValueLabel;//装备
    public UILabel fortressValueLabel;//要塞
    public UILabel heroCardsValueLabel;//英雄卡

    private int minSize;
    public GameObject upkeepGo;

    public UITable tabel;
    /// <summary>
    /// Rebuilt by GetData for every tab switch. Each row receives the same ResouceGenSpeedData
    /// object that the totals read.
    /// </summary>
    private Dictionary<CityManager.BuildingItem, ResouceGenSpeedData> data2Building = new Dictionary<CityManager.BuildingItem, ResouceGenSpeedData>();
    
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Init();
        // The background height at open becomes the minimum height it can shrink to.
        minSize = bacgkround.height;
        buttonBar.SelectedIndex = 0;
    }

    void Init()
    {
        // The init flag keeps the pool and tab handler from being set up twice. OnClose resets it.
        if (!init)
        {
            init = true;
            pools.Initialize(itemPrefab.gameObject, itemRoot);
            buttonBar.OnSelectedHandler = OnButtonBarChangeHandler;
        }
    }

    void OnButtonBarChangeHandler(int index)
    {
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
        init = false;
        pools.Clear();
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    void UpdateUI()
    {
        title.text = ScriptLocalization.Get("city_stats_uppercase_title", true);
        // Returns previous rows to the pool before refilling.
        Clear();
        bacgkround.gameObject.SetActive(false);
        List<CityManager.BuildingItem> list = GetData();

        scrollView.gameObject.SetActive(false);
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                CityResouceBuildingItem item = GetItem();
                // GetData added an entry for each item in this list, so the lookup finds one.
                item.SetData(list[i], data2Building[list[i]]);
                items.Add(item);
            }
        }
        scrollView.gameObject.SetActive(true);

        grid.repositionNow = true;
        grid.Reposition();

        double basevalue = 0;
        double benefitvalue = 0;
        double vipValue = 0;
        double researchValue = 0;
        double telentValue = 0;
        double itemValue = 0;
        double equipValue = 0;
        double fortressValue = 0;
        double legendValue = 0;

        // Totals cover every building of the current tab, and each term is already rounded per
        // building.
        foreach (var temp in data2Building.Values)
        {
            if (temp != null)
            {
                basevalue += temp.BaseSpeedInHour;
                benefitvalue += temp.TotalBenefitSpeedInHour;
                vipValue += temp.VipGenerateSpeedInHour;
                researchValue += temp.ResearchGenerateSpeedInHour;
                telentValue += temp.TelentGenerateSpeedInHour;
                itemValue += temp.ItemGenerateSpeedInHour;
                equipValue += temp.EquipmentBenefitInHour;
                fortressValue += temp.FortressBenefittInHour;
                legendValue += temp.LegendBenefitInHour;
            }
        }

        baseValueLabel.text = basevalue.ToString() + "/h";
        benefitValueLabel.text = benefitvalue.ToString() + "/h";
        vipValueLabel.text = vipValue.ToString() + "/h";
        researchValueLabel.text = researchValue.ToString() + "/h";
        telentValueLabel.text = telentValue.ToString() + "/h";
        itemValueLabel.text = itemValue.ToString() + "/h";
        // Upkeep comes from CityManager rather than the per-building data and is written on every
        // tab. Its row is only visible on the farm tab.
        upkeepValueLabel.text = "[ff0000]" + (CityManager.inst.CityUpKeep).ToString() + "[-]/h";
        equipValueLabel.text = equipValue.ToString() + "/h";
        fortressValueLabel.text = fortressValue.ToString() + "/h";
        heroCardsValueLabel.text = legendValue.ToString() + "/h";

        if(list.Count > 0)
        {
            var bounds = NGUIMath.CalculateRelativeWidgetBounds(grid.transform, true);
            // The height is the grid bounds plus 20, floored at minSize. Bounds of 300 with a
            // minimum of 400 give 400, and bounds of 500 give 520.
            bacgkround.height = Math.Max((int)bounds.size.y + 20, minSize);
            bacgkround.gameObject.SetActive(true);
        }

        // The table is repositioned after the background resize so its layout includes the new
        // height, then the scroll view snaps back to its start.
        tabel.repositionNow = true;
        tabel.Reposition();
        scrollView.ResetPosition();
    }

    CityResouceBuildingItem GetItem()
    {
        GameObject go = pools.AddChild(grid.gameObject);
        go.SetActive(true);
        CityResouceBuildingItem item = go.GetComponent<CityResouceBuildingItem>();
        return item;
    }

    void HideUpKeep()
    {
        NGUITools.SetActive(upkeepGo, false);
    }

    void ShowUpKeep()
    {
        NGUITools.SetActive(upkeepGo, true);
    }

    /// <summary>
    /// Hides the upkeep row first, so only tab 0 shows it. An index outside 0–3 leaves list null
    /// and keeps the previous data2Building contents.
    /// </summary>
    List<CityManager.BuildingItem> GetData()
    {
        HideUpKeep();
        List<CityManager.BuildingItem> list = null;
        switch(buttonBar.SelectedIndex)
        {
            case 0:
                list = CityManager.inst.GetBuildingsByType("farm");
                ShowUpKeep();
                break;
            case 1:
                list = CityManager.inst.GetBuildingsByType("lumber_mill");
                break;
            case 2:
                list = CityManager.inst.GetBuildingsByType("mine");
                break;
            case 3:
                list = CityManager.inst.GetBuildingsByType("house");
                break;
        }
        if (list != null)
        {
            // Sorting ascending by level and then reversing gives descending order: levels 3, 10,
            // 7 become 10, 7, 3.
            list.Sort(Comparte);
            list.Reverse();
            data2Building.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                ResouceGenSpeedData temp = new ResouceGenSpeedData();
                temp.SetData(list[i]);
                data2Building.Add(list[i], temp);
            }
        }
        return list;
    }

    /// <summary>
    /// Orders buildings by level only.
    /// </summary>
    int Comparte(CityManager.BuildingItem a, CityManager.BuildingItem b)
    {
        return a.mLevel.CompareTo(b.mLevel);
    }

    /// <summary>
    /// Each row's Clear unsubscribes its update handler before the object goes back to the pool.
    /// </summary>
    void Clear()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
            pools.Release(items[i].gameObject);
        }
        items.Clear();
    }
}
