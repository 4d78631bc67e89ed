/*
 * Fills an item tip for a hero card item. SetData resolves the card to a parliament hero and shows
 * the unKnow panel when there is none. Otherwise it fills career, score, level, the heroSlot card
 * widget, and the base, star and suit benefit lists. Benefit rows are cloned from a template and
 * tracked for removal at the next SetData. Tables are laid out at once and again in the next
 * LateUpdate. Dispose passes cleanup to heroSlot.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using I2.Loc;

public class ItemTipHeroInfo : MonoBehaviour
{
	public GameObject unKnow;
	public GameObject normal;
	public ItemTipHeroNormalInfo heroSlot;
	public UITexture backgroud;
	public UITexture icon;
	public UILabel itemName;
	public UILabel desc;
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
	/// Raised at the end of SetData so LateUpdate repositions all benefit tables once more on the
	/// next frame.
	/// </summary>
	private bool _LayoutDirty;
	/// <summary>
	/// Holds every cloned benefit row until DestoryAllBenefitItem removes them.
	/// </summary>
	private List<HeroBookBenefitItem> _AllBenefitLabel = new List<HeroBookBenefitItem>();

	/// <summary>
	/// heroSlot is nulled after disposing, so a second Dispose does nothing.
	/// </summary>
	public void Dispose()
    {
        if (this.heroSlot != null)
        {
            this.heroSlot.Dispose();
            this.heroSlot = null;
        }
    }

    public void SetData(int itemId)
    {
        this.itemId = itemId;
		var heroInfo = ConfigManager.inst.DB_ParliamentHeroCard.GetParliamentHeroCardInfoByItemId(itemId);
        ItemStaticInfo itemConfig = ConfigManager.inst.DB_Items.GetItem(itemId);
        Utils.SetItemBackground(backgroud, itemId);
        Utils.SetItemName(itemName, itemId);
        // Background, name and description are set before the hero check, so unknown cards still
        // show them.
        desc.text = itemConfig.LocDescription;
        if(heroInfo == null)
        {
            NGUITools.SetActive(unKnow, true);
            NGUITools.SetActive(normal, false);
            return;
        }
        NGUITools.SetActive(unKnow, false);
        NGUITools.SetActive(normal, true);
        // Never assigned here, so the level shown and the base benefit both use level 1.
        DB.LegendCardData lcData=null;
		ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(heroInfo.heroId);
		// A card whose hero is missing returns with the normal panel already active. Its fields
		// keep whatever the previous call left.
		if(parliamentHeroInfo == null)
			return;
		ParliamentInfo parliamentInfo = ConfigManager.inst.DB_Parliament.Get(parliamentHeroInfo.parliamentPosition);
		if (parliamentInfo != null)
		{
			_LabelCareer.text = parliamentInfo.Name;
		}
		ParliamentHeroQualityInfo heroQualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
		// Returning here skips heroSlot and the row rebuild, so rows from an earlier item remain.
		if(heroQualityInfo == null)
		{
			D.error(string.Format("cannot find parliament hero quality info: {0}", parliamentHeroInfo.quality));
            return;
		}
		Dictionary<string, string> scoreDict = new Dictionary<string, string>() { { "0",  parliamentHeroInfo.InitScore.ToString() } };
		this._LabelScore.text = ScriptLocalization.GetWithPara("hero_score_level_num", scoreDict);
		int lv = lcData == null ? 1 : lcData.Level;
		// "0" receives the current level and "1" the quality's max level.
		Dictionary<string, string> leveDict = new Dictionary<string, string>() { { "0", lv.ToString() }, { "1", heroQualityInfo.maxLevel.ToString() } };
        heroLevel.text = ScriptLocalization.GetWithPara("hero_xp_level_num", leveDict);
        // heroSlot receives the hero config and the item id, and draws the card from both.
        heroSlot.SetData(parliamentHeroInfo ,this.itemId);
		// Old rows are destroyed before the three lists are rebuilt.
		DestoryAllBenefitItem();
		UpdateHeroBaseBenefit(lcData, parliamentHeroInfo);
		UpdateHeroStarBenefit(lcData, parliamentHeroInfo);
		UpdateHeroSuitBenefit(lcData, parliamentHeroInfo);
		_TableDetail.Reposition();
		_LayoutDirty = true;
    }

	protected void UpdateHeroBaseBenefit(DB.LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
	{
		// Exactly one base row, with no condition text, valued for level lv. Its separator line is
		// hidden.
		int lv = legendCardData == null ? 1 : legendCardData.Level;
		var labelData = CreateBenefitItem(_TableHeroBaseBenefit.transform, string.Empty, parliamentHeroInfo.levelBenefit, parliamentHeroInfo.GetLevelBenefitByLevel(lv));
		labelData.SetLineEnabled(false);
		_TableHeroBaseBenefit.Reposition();
	}
	
	protected void UpdateHeroStarBenefit(DB.LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
	{
		HeroBookBenefitItem labelData = null;
		// Requirement and value arrays share index i with AllStarBenefit. A benefit id of 0 means
		// that slot gets no row.
		for (int i = 0; i < parliamentHeroInfo.AllStarBenefit.Length; ++i)
		{
            var dict = new Dictionary<string, string> { { "0", parliamentHeroInfo.AllStarRequirement[i].ToString() } };
			if(parliamentHeroInfo.AllStarBenefit[i] != 0)
			{
				string starComdition =ScriptLocalization.GetWithPara("hero_star_level_num", dict);
				labelData = CreateBenefitItem(_TableHeroStarBenefit.transform, starComdition, parliamentHeroInfo.AllStarBenefit[i], parliamentHeroInfo.AllStarBenefitValue[i]);
                
				labelData.SetTextColor(Color.gray);
			}
		}
		_TableHeroStarBenefit.Reposition();
		// Hides the separator under the final star row, if any row was made.
		if (labelData != null)
		{
			labelData.SetLineEnabled(false);
		}
	}
	
	protected void UpdateHeroSuitBenefit(DB.LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
	{
		var suitInfo = ConfigManager.inst.DB_ParliamentSuitGroup.Get(parliamentHeroInfo.heroSuitGroup);
		// Both suit roots are shown only when the suit group config exists, and hidden otherwise.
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

                    // Fills "0" with the tier's required count and "1" with the suit name.
                    var dict =
                        new Dictionary<string, string>
                        { { "0", suitInfo.AllSuitRequirement[i].ToString() }, { "1", suitInfo.Name } };
                    string comdition = ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", dict);
					labelData = CreateBenefitItem(_TableHeroSuitBenefit.transform, comdition, suitInfo.AllSuitBenefit[i], suitInfo.AllSuitBenefitValue[i]);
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
			// Reset first so the extra layout pass happens once per SetData.
			_LayoutDirty = false;
			
			_TableHeroBaseBenefit.Reposition();
			_TableHeroStarBenefit.Reposition();
			_TableHeroSuitBenefit.Reposition();
			_TableDetail.Reposition();
		}
	}

	/// <summary>
	/// The clone sits under the given table at unit scale and zero local position and is registered
	/// for later removal. Text joins condition, property name and formatted value with spaces,
	/// omitting the condition when empty.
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
		// A benefit id with no property row falls back to "unknow" and the unformatted value.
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
			// Rows already destroyed compare false under Unity's check and are skipped.
			if (item)
			{
				// Unparenting takes effect immediately, while destruction finishes at frame end,
				// so tables stop seeing the row at once.
				item.transform.SetParent(null);
				DestroyObject(item.gameObject);
			}
		}
		_AllBenefitLabel.Clear();
	}
}
