/*
 * Fills an item tip for a hero chip item. SetData sets name, description, icon and quality
 * background from the item config. When the chip maps to a parliament hero, it shows the normal
 * panel with career, score, level and three lists of benefit rows cloned from a template. Every
 * cloned row is recorded so the next SetData can destroy it first. Tables are repositioned at once
 * and again in the next LateUpdate. Dispose releases the two textures built through
 * BuilderFactory.
 */
using UnityEngine;
using I2.Loc;
using UI;
using System.Collections.Generic;

public class ItemTipHeroChipInfo : MonoBehaviour
{
    public UITexture icon;
    public UITexture background;
    public UILabel itemName;
    public UILabel itemDesc;
    public GameObject unKnow;
    public GameObject normal;
    public UITable tabel;

    [SerializeField]
    private UILabel heroLevel;

    public HeroBookBenefitItem _HeroBookBenefitItemTemplate;
    [SerializeField]
    private UILabel _LabelCareer;
    [SerializeField]
    private UITable _TableDetail;
    [SerializeField]
    private UILabel _LabelScore;
    [SerializeField]
    private UITable _TableHeroBaseBenefit;
    [SerializeField]
    private UITable _TableHeroStarBenefit;
    [SerializeField]
    private UITable _TableHeroSuitBenefit;
    [SerializeField]
    private GameObject _RootHeroSuitBenefit;
    [SerializeField]
    private GameObject _RootHeroSuitBenefitBg;
    [SerializeField]
    private UILabel _LabelSuitName;

    private int itemId;
    /// <summary>
    /// Set at the end of SetData and cleared by LateUpdate after one extra layout pass on the next
    /// frame.
    /// </summary>
    private bool _LayoutDirty;
    /// <summary>
    /// Every row made by CreateBenefitItem goes here, and DestoryAllBenefitItem empties it.
    /// </summary>
    private List<HeroBookBenefitItem> _AllBenefitLabel = new List<HeroBookBenefitItem>();

    public void Dispose()
    {
        BuilderFactory.Instance.Release (this.icon);
        BuilderFactory.Instance.Release (this.background);
    }

    public void SetData(int itemId)
    {
        this.itemId = itemId;
        var chipInfo = ConfigManager.inst.DB_ParliamentHero.GetByChipId(itemId);
        ItemStaticInfo itemConfig = ConfigManager.inst.DB_Items.GetItem(itemId);
        itemName.text = itemConfig.LocName;
        itemDesc.text = itemConfig.LocDescription;
        BuilderFactory.Instance.Build (this.icon, itemConfig.ImagePath);
        BuilderFactory.Instance.Build (this.background, Utils.GetQualityImagePath (itemConfig.Quality));
        // itemName.text, set a few lines above, is written again here from the item id.
        Utils.SetItemName (this.itemName, itemId);
        // With no hero for the chip, only the unKnow panel is shown and nothing below runs.
        if(chipInfo == null)
        {
            NGUITools.SetActive(unKnow, true);
            NGUITools.SetActive(normal, false);
            return;
        }
        NGUITools.SetActive(unKnow, false);
        NGUITools.SetActive(normal, true);
        // lcData is never assigned, so the level shown and the base benefit both use level 1.
        DB.LegendCardData lcData=null;
        ParliamentInfo parliamentInfo = ConfigManager.inst.DB_Parliament.Get(chipInfo.parliamentPosition);
        if (parliamentInfo != null)
        {
            _LabelCareer.text = parliamentInfo.Name;
        }
        ParliamentHeroQualityInfo heroQualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(chipInfo.quality.ToString());
        // A missing quality row logs and returns before the old rows are destroyed, so the
        // previous rows stay in the tables.
        if (heroQualityInfo == null)
        {
            D.error(string.Format("cannot find parliament hero quality info: {0}", chipInfo.quality));
            return;
        }
        // Placeholder "0" in the localized template receives the hero's initial score.
        Dictionary<string, string> scoreDict = new Dictionary<string, string>() { { "0",  chipInfo.InitScore.ToString() } };
        this._LabelScore.text = ScriptLocalization.GetWithPara("hero_score_level_num", scoreDict);
        int lv = lcData == null ? 1 : lcData.Level;
        // "0" is the current level and "1" the quality's max level. With max level 50 the text is
        // built from 1 and 50.
        Dictionary<string, string> leveDict = new Dictionary<string, string>() { { "0", lv.ToString() }, { "1", heroQualityInfo.maxLevel.ToString() } };
        heroLevel.text = ScriptLocalization.GetWithPara("hero_xp_level_num", leveDict);
        // Rows from the previous SetData are removed before new ones are added, so the lists never
        // accumulate.
        DestoryAllBenefitItem();
        UpdateHeroBaseBenefit(lcData, chipInfo);
        UpdateHeroStarBenefit(lcData, chipInfo);
        UpdateHeroSuitBenefit(lcData, chipInfo);
        _TableDetail.Reposition();
        _LayoutDirty = true;
    }

    protected void UpdateHeroBaseBenefit(DB.LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
    {
        // The base list is a single row with no condition text, valued at level lv. Its separator
        // line is hidden because nothing follows it.
        int lv = legendCardData == null ? 1 : legendCardData.Level;
        var labelData = CreateBenefitItem(_TableHeroBaseBenefit.transform, string.Empty, parliamentHeroInfo.levelBenefit, parliamentHeroInfo.GetLevelBenefitByLevel(lv));
        labelData.SetLineEnabled(false);
        _TableHeroBaseBenefit.Reposition();
    }

    protected void UpdateHeroStarBenefit(DB.LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
    {
        HeroBookBenefitItem labelData = null;
        // AllStarRequirement and AllStarBenefitValue are indexed by the same i, so they must be at
        // least as long as AllStarBenefit. Entries whose benefit id is 0 produce no row.
        for (int i = 0; i < parliamentHeroInfo.AllStarBenefit.Length; ++i)
        {
            var dict = new Dictionary<string, string> { { "0", parliamentHeroInfo.AllStarRequirement[i].ToString() } };
            if(parliamentHeroInfo.AllStarBenefit[i] != 0)
            {
                string starComdition = ScriptLocalization.GetWithPara("hero_star_level_num", dict);
                labelData = CreateBenefitItem(_TableHeroStarBenefit.transform, starComdition, parliamentHeroInfo.AllStarBenefit[i], parliamentHeroInfo.AllStarBenefitValue[i]);

                labelData.SetTextColor(Color.gray);
            }
        }
        _TableHeroStarBenefit.Reposition();
        // Only the last star row made loses its separator. It stays null when every benefit id was
        // 0.
        if (labelData != null)
        {
            labelData.SetLineEnabled(false);
        }
    }

    protected void UpdateHeroSuitBenefit(DB.LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
    {
        // Without a suit group config, both suit roots are hidden and no suit rows are made.
        var suitInfo = ConfigManager.inst.DB_ParliamentSuitGroup.Get(parliamentHeroInfo.heroSuitGroup);
        if (suitInfo != null)
        {
            _RootHeroSuitBenefit.SetActive(true);
            _RootHeroSuitBenefitBg.SetActive(true);
            _LabelSuitName.text = suitInfo.Name;
            HeroBookBenefitItem labelData = null;
            for (int i = 0; i < suitInfo.AllSuitBenefit.Length; ++i)
            {
                if (suitInfo.AllSuitBenefit[i] != 0)
                {

                    // "0" is the required count for this tier and "1" the suit name.
                    var dict =
                        new Dictionary<string, string>
                        { { "0", suitInfo.AllSuitRequirement[i].ToString() }, { "1", suitInfo.Name } };
                    string comdition = ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", dict);
                    labelData = CreateBenefitItem(_TableHeroSuitBenefit.transform, comdition, suitInfo.AllSuitBenefit[i],
                        suitInfo.AllSuitBenefitValue[i]);
                    labelData.SetTextColor(Color.gray);
                }
            }
            _TableHeroSuitBenefit.Reposition();
            if (labelData != null)
            {
                labelData.SetLineEnabled(false);
            }
        }
        else
        {
            _RootHeroSuitBenefit.SetActive(false);
            _RootHeroSuitBenefitBg.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (_LayoutDirty)
        {
            // Cleared first so the pass runs once per SetData.
            _LayoutDirty = false;

            _TableHeroBaseBenefit.Reposition();
            _TableHeroStarBenefit.Reposition();
            _TableHeroSuitBenefit.Reposition();
            _TableDetail.Reposition();
            // The outer table is repositioned only here, after the inner tables have settled.
            tabel.Reposition();
        }
    }

    /// <summary>
    /// The template is cloned and parented under the given table with unit scale and zero local
    /// position, then activated and tracked. The text is "condition name value", or "name value"
    /// when the condition is empty.
    /// </summary>
    protected HeroBookBenefitItem CreateBenefitItem(Transform parent, string condition, int benefitId, float value)
    {
        var itemObject = Instantiate(_HeroBookBenefitItemTemplate.gameObject) as GameObject;
        itemObject.transform.SetParent(parent);
        itemObject.transform.localScale = Vector3.one;
        itemObject.transform.localPosition = Vector3.zero;
        itemObject.SetActive(true);
        var propertyItem = itemObject.GetComponent<HeroBookBenefitItem>();
        _AllBenefitLabel.Add(propertyItem);
        var pro = ConfigManager.inst.DB_Properties[benefitId];
        // An unknown benefit id shows "unknow" with the raw float text instead of the property's
        // display format.
        var proName = pro != null ? pro.Name : "unknow";
        var proValue = pro != null ? pro.ConvertToDisplayString(value) : value.ToString();
        if (string.IsNullOrEmpty(condition))
        {
            propertyItem.SetData(string.Format("{0} {1}", proName, proValue));
        }
        else
        {
            propertyItem.SetData(
                string.Format("{0} {1} {2}", condition, proName, proValue));
        }
        return propertyItem;
    }

    protected void DestoryAllBenefitItem()
    {
        foreach (var item in _AllBenefitLabel)
        {
            // Unity's boolean check skips rows already destroyed elsewhere.
            if (item)
            {
                // Detaching first takes the row out of the table right away. Unity's destroy only
                // completes at frame end, so the next Reposition no longer counts it.
                item.transform.SetParent(null);
                DestroyObject(item.gameObject);
            }
        }
        _AllBenefitLabel.Clear();
    }
}
