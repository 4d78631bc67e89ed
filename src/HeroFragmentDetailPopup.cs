/*
 * Shows the details of the hero template named by HeroTemplateId: a card from a shared prefab,
 * post, score, level against the quality cap, stars and three benefit lists. OnShow stores the
 * parameter and calls UpdateUI. UpdateUI reads hero, quality and post config and fills the labels.
 * It then destroys the previous benefit rows and clones a template row for each base, star and
 * suit benefit. All rows are tracked in _AllBenefitLabel so the next update can remove them, and
 * the tables are laid out at once and again in LateUpdate through _LayoutDirty.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class HeroFragmentDetailPopup : Popup
{
	[SerializeField] private Transform	_RootHeroCard;
	[SerializeField] private UILabel	_LabelCareer;
	[SerializeField] private UILabel	_LabelScore;
	[SerializeField] private UILabel	_LabelLevel;
	[SerializeField] private ParliamentHeroStar	_ParliamentHeroStar;
	[SerializeField] private UIScrollView	_ScrollView;
	[SerializeField] private UITable	_TableDetail;
	[SerializeField] private UITable	_TableHeroBaseBenefit;
	[SerializeField] private UITable	_TableHeroStarBenefit;
	[SerializeField] private UITable	_TableHeroSuitBenefit;
	[SerializeField] private UILabel	_LabelSuitName;
	[SerializeField] private GameObject _RootHeroSuitBenefit;
	[SerializeField] private GameObject _RootHeroSuitBenefitBg;
	[SerializeField] private HeroBookBenefitItem	_HeroBookBenefitItemTemplate;

    private ParliamentHeroCard _ParliamentHeroCard;
    private Parameter _parameter;
    private bool _LayoutDirty;
    /// <summary>
    /// Text colour for star and suit benefits whose requirement is met; unmet ones are drawn grey.
    /// </summary>
    private Color _benefitActiveColor = new Color(0.21f, 0.67f, 0.12f);
	/// <summary>
	/// Every row cloned by CreateBenefitItem across the three tables, destroyed together by
	/// DestoryAllBenefitItem.
	/// </summary>
	private List<HeroBookBenefitItem> _AllBenefitLabel = new List<HeroBookBenefitItem>();

	public override void OnShow(UIControler.UIParameter orgParam = null)
	{
		base.OnShow(orgParam);
		_parameter = orgParam as Parameter;
		// Only clones are shown; the template itself stays hidden.
		_HeroBookBenefitItemTemplate.gameObject.SetActive(false);
		UpdateUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam = null)
	{
		base.OnHide(orgParam);
	}

	protected void DestoryAllBenefitItem()
	{
		foreach (HeroBookBenefitItem item in _AllBenefitLabel)
		{
			// Unity's bool check skips rows that were already destroyed elsewhere.
			if (item)
			{
				// Detaching removes the row from its table at once. The destroy itself takes
				// effect only at the end of the frame, so without it the rebuild's Reposition
				// would still lay the old row out.
				item.transform.SetParent(null);
				Object.DestroyObject(item.gameObject);
			}
		}
		_AllBenefitLabel.Clear();
	}

	/// <summary>
	/// Clones the template under parent with reset scale and position, then labels it as condition,
	/// property name and formatted value. An unknown benefitId falls back to the text unknow and
	/// the raw value, and an empty condition drops the first part.
	/// </summary>
	protected HeroBookBenefitItem CreateBenefitItem(Transform parent, string condition, int benefitId, float value)
	{
		GameObject go = Object.Instantiate<GameObject>(_HeroBookBenefitItemTemplate.gameObject);
		go.transform.SetParent(parent);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.SetActive(true);

		HeroBookBenefitItem item = go.GetComponent<HeroBookBenefitItem>();
		_AllBenefitLabel.Add(item);

		PropertyDefinition property = ConfigManager.inst.DB_Properties[benefitId];
		string propertyName = property != null ? property.Name : "unknow";
		string propertyValue = property != null ? property.ConvertToDisplayString(value, false, true) : value.ToString();
		if (string.IsNullOrEmpty(condition))
		{
			item.SetData(string.Format("{0} {1}", propertyName, propertyValue));
		}
		else
		{
			item.SetData(string.Format("{0} {1} {2}", condition, propertyName, propertyValue));
		}
		return item;
	}

	protected ParliamentHeroCard CreateParliamentHeroCard()
	{
		GameObject go = Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/UI/Common/ParliamentHeroCard", null)) as GameObject;
		go.transform.SetParent(_RootHeroCard);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.SetActive(true);
		return go.GetComponent<ParliamentHeroCard>();
	}

	protected void UpdateUI()
	{
		// The card is created once and reused; the bool check also recreates it after it has been
		// destroyed.
		if (!_ParliamentHeroCard)
		{
			_ParliamentHeroCard = CreateParliamentHeroCard();
		}

		LegendCardData legendCardData = null;
		ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_parameter.HeroTemplateId);
		if (heroInfo == null)
		{
			D.error(string.Format("cannot find parliament hero info: {0}", _parameter.HeroTemplateId));
			return;
		}

		// Quality config is keyed by the quality number written as a string.
		ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(heroInfo.quality.ToString());
		if (qualityInfo == null)
		{
			D.error(string.Format("cannot find parliament hero quality info: {0}", heroInfo.quality));
			return;
		}

		ParliamentInfo parliamentInfo = ConfigManager.inst.DB_Parliament.Get(heroInfo.parliamentPosition);
		// A missing post is only logged; the career label keeps its previous text and the rest
		// still fills.
		if (parliamentInfo == null)
		{
			D.error(string.Format("cannot find parliament info: {0}", heroInfo.parliamentPosition));
		}

		// With no card data, the card is filled from the template config and the level shown is 1.
		if (legendCardData != null)
		{
			_ParliamentHeroCard.SetData(legendCardData);
		}
		else
		{
			_ParliamentHeroCard.SetData(heroInfo);
		}
		_ParliamentHeroCard.SetLevelVisible(false);
		_ParliamentHeroCard.SetStarVisible(false);

		if (parliamentInfo != null)
		{
			_LabelCareer.text = parliamentInfo.Name;
		}

		Dictionary<string, string> scorePara = new Dictionary<string, string>() { { "0", heroInfo.InitScore.ToString() } };
		_LabelScore.text = ScriptLocalization.GetWithPara("hero_score_level_num", scorePara);

		int level = legendCardData == null ? 1 : legendCardData.Level;
		// The current level fills placeholder 0 and the quality's maxLevel fills placeholder 1.
		Dictionary<string, string> levelPara = new Dictionary<string, string>() { { "0", level.ToString() }, { "1", qualityInfo.maxLevel.ToString() } };
		_LabelLevel.text = ScriptLocalization.GetWithPara("hero_xp_level_num", levelPara);

		_ParliamentHeroStar.SetData(heroInfo, legendCardData, false);

		// Old rows are removed before the three lists are rebuilt, so rows from earlier updates
		// never pile up.
		DestoryAllBenefitItem();
		UpdateHeroBaseBenefit(legendCardData, heroInfo);
		UpdateHeroStarBenefit(legendCardData, heroInfo);
		UpdateHeroSuitBenefit(legendCardData, heroInfo);

		_TableDetail.Reposition();
		_ScrollView.ResetPosition();
		_LayoutDirty = true;
	}

	protected void UpdateHeroBaseBenefit(LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
	{
		int level = legendCardData == null ? 1 : legendCardData.Level;
		// A single row holding the level benefit's property at the value for the current level,
		// with its separator line hidden.
		HeroBookBenefitItem item = CreateBenefitItem(_TableHeroBaseBenefit.transform, string.Empty, parliamentHeroInfo.levelBenefit, parliamentHeroInfo.GetLevelBenefitByLevel(level));
		item.SetLineEnabled(false);
		_TableHeroBaseBenefit.Reposition();
	}

	protected void UpdateHeroStarBenefit(LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
	{
		HeroBookBenefitItem lastItem = null;
		int currentStars = HeroCardUtils.GetCurrentStars(parliamentHeroInfo.internalId);
		// AllStarBenefit, AllStarRequirement and AllStarBenefitValue are read as parallel arrays
		// by index, and a benefit id of 0 marks a slot without a row. Example: with 3 current
		// stars, a slot requiring 2 is green and one requiring 4 is grey.
		for (int i = 0; i < parliamentHeroInfo.AllStarBenefit.Length; i++)
		{
			Dictionary<string, string> para = new Dictionary<string, string>() { { "0", parliamentHeroInfo.AllStarRequirement[i].ToString() } };
			if (parliamentHeroInfo.AllStarBenefit[i] != 0)
			{
				string condition = ScriptLocalization.GetWithPara("hero_star_level_num", para);
				lastItem = CreateBenefitItem(_TableHeroStarBenefit.transform, condition, parliamentHeroInfo.AllStarBenefit[i], parliamentHeroInfo.AllStarBenefitValue[i]);
				if (currentStars >= parliamentHeroInfo.AllStarRequirement[i])
				{
					lastItem.SetTextColor(_benefitActiveColor);
				}
				else
				{
					lastItem.SetTextColor(Color.grey);
				}
			}
		}
		_TableHeroStarBenefit.Reposition();
		// The last row drawn hides its separator line; if no row was drawn, nothing changes.
		if (lastItem != null)
		{
			lastItem.SetLineEnabled(false);
		}
	}

	protected void UpdateHeroSuitBenefit(LegendCardData legendCardData, ParliamentHeroInfo parliamentHeroInfo)
	{
		ParliamentSuitGroupInfo groupInfo = ConfigManager.inst.DB_ParliamentSuitGroup.Get(parliamentHeroInfo.heroSuitGroup);
		if (groupInfo != null)
		{
			_RootHeroSuitBenefit.SetActive(true);
			_RootHeroSuitBenefitBg.SetActive(true);
			_LabelSuitName.text = groupInfo.Name;

			HeroBookBenefitItem lastItem = null;
			// Same pattern as the star list, but compared with the suit's active hero count, and
			// the condition also names the group.
			int activeCount = HeroCardUtils.GetCurrentHeroSuitActiveCount(parliamentHeroInfo.internalId);
			for (int i = 0; i < groupInfo.AllSuitBenefit.Length; i++)
			{
				if (groupInfo.AllSuitBenefit[i] != 0)
				{
					Dictionary<string, string> para = new Dictionary<string, string>() { { "0", groupInfo.AllSuitRequirement[i].ToString() }, { "1", groupInfo.Name } };
					string condition = ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", para);
					lastItem = CreateBenefitItem(_TableHeroSuitBenefit.transform, condition, groupInfo.AllSuitBenefit[i], groupInfo.AllSuitBenefitValue[i]);
					if (activeCount >= groupInfo.AllSuitRequirement[i])
					{
						lastItem.SetTextColor(_benefitActiveColor);
					}
					else
					{
						lastItem.SetTextColor(Color.grey);
					}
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
			// Without a suit group the whole suit section and its background are hidden.
			_RootHeroSuitBenefit.SetActive(false);
			_RootHeroSuitBenefitBg.SetActive(false);
		}
	}

	private void LateUpdate()
	{
		// Repeats the layout once, after every Update of the frame in which UpdateUI ran. The
		// inner tables go first because _TableDetail stacks them and needs their final heights.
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

	public new class Parameter : Popup.PopupParameter
	{
		public long UserId;
		public int HeroTemplateId;
	}
}
