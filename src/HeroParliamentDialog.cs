/*
 * Shows the hero council: one title item per parliament position, plus a table of the benefits
 * granted by the heroes assigned to positions. OnOpen subscribes to legend card changes and builds
 * the title items once from config sorted by priority. OnShow and later card changes rebuild the
 * benefit rows and reassign heroes to titles. Card changes only set isDirty, and Update rebuilds
 * on the next frame, so several changes within one frame cause a single rebuild. OnClose removes
 * the subscription added in OnOpen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;
using DB;

public class HeroParliamentDialog : UI.Dialog
{
    [SerializeField]
    private UITable _BenefitsTable;
    [SerializeField]
    private GameObject _BenefitTitleTemplate;
    [SerializeField]
    private GameObject _BenefitItemTemplate;

    [SerializeField]
    private UITable _TitleItemTable;
    [SerializeField]
    private HeroParliamentTitleItem _TitleItemTemplate;

    /// <summary>
    /// Set by card change events and cleared by Update just before the rebuild.
    /// </summary>
    protected bool isDirty;
    protected List<ParliamentInfo> parliamentInfoList;
    /// <summary>
    /// Built once in SetupUI in parliamentInfoList order; UpdateTitleItems walks it on each
    /// rebuild.
    /// </summary>
    protected List<HeroParliamentTitleItem> parliamentItemList;

    private void Init()
    {
        SetupUI();
    }

    private void RegisterEvents()
    {
        DB.DBManager.inst.DB_LegendCard.onDataChanged += OnLegendDataChanged;
    }

    private void UnregisterEvents()
    {
        // Removing the same method on the same target matches the one added in
        // RegisterEvents.
        DB.DBManager.inst.DB_LegendCard.onDataChanged -= OnLegendDataChanged;
    }

    public void OnLegendDataChanged(LegendCardData lengendData)
    {
        isDirty = true;
    }
    
    /// <summary>
    /// Needs parliamentInfoList, so InitParliamentInfoList runs first. Each item is a copy of the
    /// template, activated and fed its position's info.
    /// </summary>
    private void SetupUI()
    {
        InitParliamentInfoList();
        parliamentItemList = new List<HeroParliamentTitleItem>();
        foreach (ParliamentInfo item in parliamentInfoList)
        {
            GameObject go = NGUITools.AddChild(_TitleItemTable.gameObject, _TitleItemTemplate.gameObject);
            NGUITools.SetActive(go, true);
            HeroParliamentTitleItem heroParliamentTitleItem = go.GetComponent<HeroParliamentTitleItem>();
            heroParliamentTitleItem.FeedData(new HeroParliamentTitleItemData(item));
            parliamentItemList.Add(heroParliamentTitleItem);
        }
        _TitleItemTable.Reposition();
    }

    /// <summary>
    /// Maps each assigned card's Position to the card. When two cards claim the same position, an
    /// error is logged and the first one listed is kept.
    /// </summary>
    private void UpdateUI()
    {
        List<LegendCardData> legendCardDataList = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
        Dictionary<int, LegendCardData> heroDic = new Dictionary<int, LegendCardData>();
        foreach (LegendCardData legendData in legendCardDataList)
        {
            if (legendData.PositionAssigned)
            {
                if (heroDic.ContainsKey(legendData.Position))
                {
                    D.error("Exists the same position_{0} hero card", legendData.Position);
                }
                else
                {
                    heroDic.Add(legendData.Position, legendData);
                }
            }
        }

        // The benefit table is emptied before the sections are added, so rows do not pile up
        // across rebuilds. Hero benefit rows are added before suit benefit rows.
        UIUtils.ClearTable(_BenefitsTable);

        UpdateTitleItems(heroDic);
        UpdateHeroBenefits(heroDic);
        UpdateSuitBenefits();
        _BenefitsTable.Reposition();
    }

    private void UpdateTitleItems(Dictionary<int, LegendCardData> heroDic)
    {
         // A position without a card gets null, which puts that title item back into its empty
         // state.
         foreach (var item in parliamentItemList)
        {
            LegendCardData legendData = null;
            if (heroDic.ContainsKey(item.GetTitlePosition()))
            {
                legendData = heroDic[item.GetTitlePosition()];
            }
            item.UpdateAssignedData(legendData);
        }       
    }

    /// <summary>
    /// Every tier of a suit group whose requirement is met gets its own row, not only the highest.
    /// With requirements [2, 4] and 4 active members, both tiers are listed. Requirements of 0 or
    /// less never qualify, and tiers whose property is missing from DB_Properties are skipped.
    /// </summary>
    private void UpdateSuitBenefits()
    {
        List<ParliamentSuitGroupInfo> resultList = ConfigManager.inst.DB_ParliamentSuitGroup.GetParliamentSuitGroupInfoList();
        if (resultList.Count > 0)
        {
            // The title template is not activated here, unlike in UpdateHeroBenefits; the final
            // SetActive below shows it only when at least one suit benefit row was created.
            var benefitItem = NGUITools.AddChild(_BenefitsTable.gameObject, _BenefitTitleTemplate);
            GameObject titleItem = benefitItem;
            benefitItem.transform.Find("Label").GetComponent<UILabel>().text = Utils.XLAT("hero_council_group_benefits_subtitle");
            int showCount = 0;
            foreach (ParliamentSuitGroupInfo item in resultList)
            {
                int count = HeroCardUtils.GetSuitActiveCount(item.internalId);
                for (int i = 0, len = item.AllSuitRequirement.Length; i < len; i++)
                {
                    var requirement = item.AllSuitRequirement[i];
                    if(count >= requirement && requirement > 0)
                    {
                        int property = item.AllSuitBenefit[i];
                        float value = item.AllSuitBenefitValue[i];
                        PropertyDefinition defi = ConfigManager.inst.DB_Properties[property];
                        if (defi == null)
                            continue;

                        benefitItem = NGUITools.AddChild(_BenefitsTable.gameObject, _BenefitItemTemplate);
                        NGUITools.SetActive(benefitItem, true);
                        benefitItem.transform.Find("Label").GetComponent<UILabel>().text = string.Format("{0}:{1} {2}", item.Name, defi.Name, defi.ConvertToDisplayStringValue(value, true));
                        showCount++;
                    }                    
                }
            }
            NGUITools.SetActive(titleItem, showCount > 0);
        }
    }

    /// <summary>
    /// The subtitle row is added only when at least one property total exists; each total then
    /// becomes one row if its property is found in DB_Properties.
    /// </summary>
    private void UpdateHeroBenefits(Dictionary<int, LegendCardData> heroDic)
    {
        List<KeyValuePair<int, float>> list = GetHeroBenefits(heroDic);

        if (list.Count > 0)
        {
            var benefitItem = NGUITools.AddChild(_BenefitsTable.gameObject,_BenefitTitleTemplate);
            NGUITools.SetActive(benefitItem, true);
            benefitItem.transform.Find("Label").GetComponent<UILabel>().text = Utils.XLAT("id_benefits");
            foreach (KeyValuePair<int,float> item in list)
            {
                PropertyDefinition defi = ConfigManager.inst.DB_Properties[item.Key];
                if (defi == null)
                    continue;

                benefitItem = NGUITools.AddChild(_BenefitsTable.gameObject, _BenefitItemTemplate);
                NGUITools.SetActive(benefitItem, true);
                benefitItem.transform.Find("Label").GetComponent<UILabel>().text = string.Format("{0} {1}", defi.Name, defi.ConvertToDisplayStringValue(item.Value, true));
            }
        }
    }

    /// <summary>
    /// Sums each assigned hero's level benefit and every star benefit whose requirement is positive
    /// and at most the card's star count, giving one total per property id. Two heroes whose level
    /// benefit uses the same property, worth 5 and 3 at their levels, give one entry of 8. The
    /// result is sorted by property id in ascending order.
    /// </summary>
    private List<KeyValuePair<int,float>> GetHeroBenefits(Dictionary<int, LegendCardData> heroDic)
    {
        Dictionary<int, float> dic = new Dictionary<int, float>();
        List<KeyValuePair<int, float>> list = new List<KeyValuePair<int, float>>();
        foreach (KeyValuePair<int, LegendCardData> item in heroDic)
        {
            LegendCardData card = item.Value;
            ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(card.LegendId);
            if (heroInfo == null)
                continue;

            float levelbenefit = heroInfo.GetLevelBenefitByLevel(card.Level);
            if (dic.ContainsKey(heroInfo.levelBenefit))
            {
                dic[heroInfo.levelBenefit] += levelbenefit;
            }
            else
            {
                dic.Add(heroInfo.levelBenefit, levelbenefit);
            }

            for (int i = 0, len = heroInfo.AllStarRequirement.Length; i < len; i++)
            {
                var requirement = heroInfo.AllStarRequirement[i];
                if (card.Star >= requirement && requirement > 0)
                {
                    int property = heroInfo.AllStarBenefit[i];
                    float value = heroInfo.AllStarBenefitValue[i];
                    if (dic.ContainsKey(property))
                    {
                        dic[property] += value;
                    }
                    else
                    {
                        dic.Add(property, value);
                    }
                }
            }
        }

        foreach(KeyValuePair<int,float> item in dic)
        {
            list.Add(new KeyValuePair<int, float>(item.Key,item.Value));
        }

        list.Sort((x, y) => { return x.Key.CompareTo(y.Key); });

        return list;
    }

    /// <summary>
    /// Lower priority values come first, which sets the order in which title items are created.
    /// </summary>
    private void InitParliamentInfoList()
    {
        parliamentInfoList = ConfigManager.inst.DB_Parliament.GetParliamentInfoList();
        parliamentInfoList.Sort((x,y) => { return x.priority.CompareTo(y.priority); });
    }

    /// <summary>
    /// Coalesces change events into one UpdateUI per frame.
    /// </summary>
    public void Update()
    {
        if (isDirty)
        {
            isDirty = false;
            UpdateUI();
        }
    }

    /// <summary>
    /// Benefits and assignments are refreshed on every show, not only after a change event.
    /// </summary>
    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
    }
    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    /// <summary>
    /// UpdateUI walks parliamentItemList, which Init creates here after the change event is
    /// registered.
    /// </summary>
    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        RegisterEvents();
        Init();
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        UnregisterEvents();
        base.OnClose(orgParam);
    }   
}
