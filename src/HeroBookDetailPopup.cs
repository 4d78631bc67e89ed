/*
 * Shows one hero's book entry: a hero card, career title, score, level cap, star row and three
 * tables of benefit rows built from config. OnShow stores the Parameter and calls UpdateUI, which
 * looks up the hero, quality and parliament rows by HeroTemplateId and fills the header. It then
 * destroys the previous benefit rows and rebuilds the base, star and suit tables through
 * CreateBenefitItem. Every created row is tracked in _AllBenefitLabel so the next rebuild can
 * remove it. Layout runs at once and then again on the next LateUpdate through the _LayoutDirty
 * flag.
 */
using DB;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class HeroBookDetailPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public long UserId;
        /// <summary>
        /// Key into the parliament hero config; UpdateUI resolves every other row from it.
        /// </summary>
        public int HeroTemplateId;
    }

    [SerializeField]
    private Transform _RootHeroCard;
    [SerializeField]
    private UILabel _LabelCareer;
    [SerializeField]
    private UILabel _LabelScore;
    [SerializeField]
    private UILabel _LabelLevel;
    [SerializeField]
    private ParliamentHeroStar _ParliamentHeroStar;
    [SerializeField]
    private UIScrollView _ScrollView;
    [SerializeField]
    private UITable _TableDetail;
    [SerializeField]
    private UITable _TableHeroBaseBenefit;
    [SerializeField]
    private UITable _TableHeroStarBenefit;
    [SerializeField]
    private UITable _TableHeroSuitBenefit;
    [SerializeField]
    private UILabel _LabelSuitName;
    [SerializeField]
    private GameObject _RootHeroSuitBenefit;
    [SerializeField]
    private GameObject _RootHeroSuitBenefitBg;

    [SerializeField]
    private HeroBookBenefitItem _HeroBookBenefitItemTemplate;

    /// <summary>
    /// Created on the first UpdateUI and reused on later shows, since UpdateUI only creates it when
    /// the field is empty.
    /// </summary>
    private ParliamentHeroCard _ParliamentHeroCard;
    private Parameter _parameter;

    /// <summary>
    /// Set at the end of UpdateUI; LateUpdate clears it and repeats the inner-then-outer table
    /// layout once.
    /// </summary>
    private bool _LayoutDirty;
    /// <summary>
    /// Every benefit row created by CreateBenefitItem, across all three tables, so one call to
    /// DestoryAllBenefitItem empties them all.
    /// </summary>
    private List<HeroBookBenefitItem> _AllBenefitLabel = new List<HeroBookBenefitItem>();

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        // orgParam must be a Parameter: otherwise the cast yields null, and UpdateUI reads
        // HeroTemplateId from it.
        _parameter = orgParam as Parameter;
        // The template lives in the hierarchy, so it is hidden here to keep it out of view; each
        // clone is activated in CreateBenefitItem.
        _HeroBookBenefitItemTemplate.gameObject.SetActive(false);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
    }

    protected void DestoryAllBenefitItem()
    {
        foreach (var item in _AllBenefitLabel)
        {
            if (item)
            {
                // Detaching first matters because Destroy takes effect at the end of the frame; a
                // table repositioned in the same frame would otherwise still lay out the dying
                // rows.
                item.transform.SetParent(null);
                Destroy(item.gameObject);
            }
        }
        _AllBenefitLabel.Clear();
    }

    /// <summary>
    /// Clones the template under parent, records it for later destruction and fills it as
    /// "condition name value", or as "name value" when condition is null or empty. The name and
    /// formatted value come from the property config row for benefitId; when that row is null, the
    /// name is "unknow" and the value prints as a raw float.
    /// </summary>
    protected HeroBookBenefitItem CreateBenefitItem(Transform parent, string condition, int benefitId, float value)
    {
        GameObject go = GameObject.Instantiate(_HeroBookBenefitItemTemplate.gameObject) as GameObject;
        go.transform.SetParent(parent);
        // SetParent keeps the world position by default, so scale and position are reset to put
        // the clone at the parent's origin at unit size.
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);

        var item = go.GetComponent<HeroBookBenefitItem>();
        _AllBenefitLabel.Add(item);

        var propDef = ConfigManager.inst.DB_Properties[benefitId];
        string propDisplayName = propDef != null ? propDef.Name : "unknow";
        string propValue = propDef != null ? propDef.ConvertToDisplayString(value) : value.ToString();

        if (string.IsNullOrEmpty(condition))
        {
            item.SetData(string.Format("{0} {1}", propDisplayName, propValue));
        }
        else
        {
            item.SetData(string.Format("{0} {1} {2}", condition, propDisplayName, propValue));
        }

        return item;
    }

    protected ParliamentHeroCard CreateParliamentHeroCard()
    {
        GameObject go = Instantiate(AssetManager.Instance.HandyLoad("Prefab/UI/Common/ParliamentHeroCard") as GameObject) as GameObject;
        go.transform.SetParent(_RootHeroCard);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        return go.GetComponent<ParliamentHeroCard>();
    }

    protected void UpdateUI()
    {
        // Unity's overloaded bool check also treats a destroyed card as missing, so a new one is
        // built in that case.
        if (!_ParliamentHeroCard)
        {
            _ParliamentHeroCard = CreateParliamentHeroCard();
        }

        // Stays null in this method, so the card is filled from the config row. The level text
        // then reads 1 of the quality's max level, and the star row shows full through its true
        // flag.
        LegendCardData legendCardData = null;
        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_parameter.HeroTemplateId);
        // A missing hero or quality row logs an error and returns before any widget is touched,
        // leaving what the previous show displayed.
        if (parliamentHeroInfo == null)
        {
            D.error(string.Format("cannot find parliament hero info: {0}", _parameter.HeroTemplateId));
            return;
        }
        ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
        if (qualityInfo == null)
        {
            D.error(string.Format("cannot find parliament hero quality info: {0}", parliamentHeroInfo.quality));
            return;
        }
        ParliamentInfo parliamentInfo = ConfigManager.inst.DB_Parliament.Get(parliamentHeroInfo.parliamentPosition);
        if (qualityInfo == null)
        {
            D.error(string.Format("cannot find parliament info: {0}", parliamentHeroInfo.parliamentPosition));
            return;
        }

        if (legendCardData != null)
            _ParliamentHeroCard.SetData(legendCardData);
        else
            _ParliamentHeroCard.SetData(parliamentHeroInfo);

        _ParliamentHeroCard.SetLevelVisible(false);
        _ParliamentHeroCard.SetStarVisible(false);

        // Without a parliament row, the career label keeps its previous text.
        if (parliamentInfo != null)
        {
            _LabelCareer.text = parliamentInfo.Name;
        }
        // The score text is the config's initial score, passed as parameter "0" of the localized
        // pattern.
        _LabelScore.text = ScriptLocalization.GetWithPara("hero_score_level_num", new Dictionary<string, string>() { { "0", parliamentHeroInfo.InitScore.ToString() } }, true);

        int level = legendCardData == null ? 1 : legendCardData.Level;
        _LabelLevel.text = ScriptLocalization.GetWithPara("hero_xp_level_num", new Dictionary<string, string>() { { "0", level.ToString() }, { "1", qualityInfo.maxLevel.ToString() } }, true);
        _ParliamentHeroStar.SetData(parliamentHeroInfo, legendCardData, true);

        // Old rows go first, so the three Update calls start from empty tables. The outer detail
        // table is laid out last because it stacks the inner tables whose sizes those calls just
        // set.
        DestoryAllBenefitItem();
        UpdateHeroBaseBenefit(legendCardData, parliamentHeroInfo);
        UpdateHeroStarBenefit(legendCardData, parliamentHeroInfo);
        UpdateHeroSuitBenefit(legendCardData, parliamentHeroInfo);
        _TableDetail.Reposition();
        _ScrollView.ResetPosition();
        _LayoutDirty = true;
    }

    protected void UpdateHeroBaseBenefit(LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
    {
        // The base benefit value is read for the card's level, or for level 1 when there is no
        // card, so no card gives GetLevelBenefitByLevel(1).
        int level = legendCardData == null ? 1 : legendCardData.Level;
        var item = CreateBenefitItem(_TableHeroBaseBenefit.transform, string.Empty, parliamentHeroInfo.levelBenefit, parliamentHeroInfo.GetLevelBenefitByLevel(level));
        // The single base row never shows its separator.
        item.SetLineEnabled(false);
        _TableHeroBaseBenefit.Reposition();
    }

    protected void UpdateHeroStarBenefit(LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
    {
        HeroBookBenefitItem lastItem = null;
        // AllStarRequirement and AllStarBenefitValue are indexed in parallel with AllStarBenefit
        // and must be at least as long.
        for (int i = 0; i < parliamentHeroInfo.AllStarBenefit.Length; ++i)
        {
            Dictionary<string, string> para = new Dictionary<string, string>() { 
                { "0", parliamentHeroInfo.AllStarRequirement[i].ToString()  }
            };
            // A zero benefit id marks an empty slot and gets no row. For example, benefits [101,
            // 0, 103] yield rows for slots 0 and 2, and the slot 2 row loses its separator.
            if (parliamentHeroInfo.AllStarBenefit[i] != 0)
            {
                string star = ScriptLocalization.GetWithPara("hero_star_level_num", para, true);
                lastItem = CreateBenefitItem(_TableHeroStarBenefit.transform, star, parliamentHeroInfo.AllStarBenefit[i], parliamentHeroInfo.AllStarBenefitValue[i]);
            }
        }
        _TableHeroStarBenefit.Reposition();
        // With every slot zero, no row exists and no separator is hidden.
        if (lastItem != null)
        {
            lastItem.SetLineEnabled(false);
        }
    }

    protected void UpdateHeroSuitBenefit(LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
    {
        // A missing suit group hides both the suit section and its background instead of showing
        // an empty table.
        var suitInfo = ConfigManager.inst.DB_ParliamentSuitGroup.Get(parliamentHeroInfo.heroSuitGroup);
        if (suitInfo != null)
        {
            _RootHeroSuitBenefit.SetActive(true);
            _RootHeroSuitBenefitBg.SetActive(true);
            _LabelSuitName.text = suitInfo.Name;

            HeroBookBenefitItem lastItem = null;
            // Same parallel-array rule as the star table: the requirement and value arrays follow
            // AllSuitBenefit's indexes.
            for (int i = 0; i < suitInfo.AllSuitBenefit.Length; ++i)
            {
                if (suitInfo.AllSuitBenefit[i] != 0)
                {
                    Dictionary<string, string> para = new Dictionary<string, string>() { 
                        { "0", suitInfo.AllSuitRequirement[i].ToString() }, 
                        { "1", suitInfo.Name }
                    };
                    // The condition text is built from the member count needed (parameter "0") and
                    // the suit name (parameter "1").
                    string suitStr = ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", para, true);
                    lastItem = CreateBenefitItem(_TableHeroSuitBenefit.transform, suitStr, suitInfo.AllSuitBenefit[i], suitInfo.AllSuitBenefitValue[i]);
                }
            }
            _TableHeroSuitBenefit.Reposition();

            if (lastItem != null)
            {
                lastItem.SetLineEnabled(false);
            }
        }
        else
        {
            _RootHeroSuitBenefit.SetActive(false);
            _RootHeroSuitBenefitBg.SetActive(false);
        }
    }

    /// <summary>
    /// Runs the deferred second layout once per UpdateUI, inner tables before the outer detail
    /// table, so the outer table stacks their updated bounds.
    /// </summary>
    void LateUpdate()
    {
        if (_LayoutDirty)
        {
            _LayoutDirty = false;
            _TableHeroBaseBenefit.Reposition();
            _TableHeroStarBenefit.Reposition();
            _TableHeroSuitBenefit.Reposition();
            _TableDetail.Reposition();
        }
    }

    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
