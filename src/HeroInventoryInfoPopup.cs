/*
 * Shows one of the player's hero cards: its title, level and XP, star count and fragment progress,
 * and three benefit lists for base level, star tiers and suit tiers. OnShow stores the card from
 * the parameter, subscribes to legend card updates and calls UpdateUI. Any update to the player's
 * cards rebuilds the popup the same way. Benefit rows for all three tables come from one shared
 * pool and are tracked in one list, which ClearData releases before each rebuild. Buttons open the
 * level-up and suit popups, or check the requirements and send a star upgrade request.
 */
using DB;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

public class HeroInventoryInfoPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public LegendCardData legendCardData;
    }

    [SerializeField]
    private ParliamentHeroCard _parliamentHeroCard;

    [SerializeField]
    private UILabel _heroTitleText;

    [SerializeField]
    private UILabel _heroScoreText;

    [SerializeField]
    private UILabel _heroLevel;

    [SerializeField]
    private UIProgressBar _levelProgressBar;

    [SerializeField]
    private UILabel _levelProgressText;

    [SerializeField]
    private UIButton _levelUpButton;

    [SerializeField]
    private ParliamentHeroStar _parliamentHeroStar;

    [SerializeField]
    private UIProgressBar _heroStarProgressBar;

    [SerializeField]
    private UILabel _heroStarProgressText;

    [SerializeField]
    private UIButton _heroStarUpgradeButton;

    [SerializeField]
    private UILabel _heroSuitName;

    [SerializeField]
    private GameObject _heroSuitNode;

    [SerializeField]
    private GameObject _heroSuitFrameNode;

    [SerializeField]
    private HeroBookBenefitItem _benefitItemPrefab;

    [SerializeField]
    private UITable _heroBaseBenefitTable;

    [SerializeField]
    private UITable _heroStarBenefitTable;

    [SerializeField]
    private UITable _heroSuitBenefitTable;

    [SerializeField]
    private UITable _heroContentTable;

    [SerializeField]
    private UIScrollView _heroContentScrollView;

    private LegendCardData _legendCardData;

    /// <summary>
    /// Holds every benefit row created in the three tables, so that ClearData can return them all
    /// to the shared pool.
    /// </summary>
    private List<HeroBookBenefitItem> _itemBenefitList = new List<HeroBookBenefitItem>();

    private GameObjectPool _itemPool = new GameObjectPool();

    /// <summary>
    /// Benefits already in effect are drawn in this green; benefits not yet reached are drawn grey.
    /// </summary>
    private Color _benefitActiveColor = new Color(0.21f, 0.67f, 0.12f);

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;

        // A missing parameter keeps the card from the previous show.
        if (param != null)
        {
            _legendCardData = param.legendCardData;
        }

        // Subscribing before the first build means any later update to the player's cards
        // refreshes the popup.
        AddEventHandler();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        RemoveEventHandler();
        ClearData();
    }

    public void OnCloseClicked()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnLevelUpgradeClicked()
    {
        if (_legendCardData != null)
        {
            UIManager.inst.OpenPopup("HeroCard/HeroCardLevelUpPopup", new HeroCardLevelUpPopup.Parameter()
            {
                legendCardData = _legendCardData
            });
        }
    }

    /// <summary>
    /// Checks the upgrade in order. First, a star config row must exist, looked up by the current
    /// star count as a string (2 stars uses key "2"); if there is none, nothing happens. Second,
    /// the hero's level must reach that row's nextNeedLevel. Third, the owned fragments must cover
    /// the next star's cost. Only then is Legend:upgradeStar sent with legend_id; a failed level or
    /// fragment check shows a notice instead.
    /// </summary>
    public void OnStarUpgradeClicked()
    {
        if (_legendCardData != null)
        {
            ConfigParliamentHeroStar config = ConfigManager.inst.DB_ParliamentHeroStar;
            int currentStars = HeroCardUtils.GetCurrentStars(_legendCardData.LegendId);
            ParliamentHeroStarInfo nextStar = config.Get(currentStars.ToString());
            if (nextStar != null)
            {
                if (_legendCardData.Level >= nextStar.nextNeedLevel)
                {
                    int currentFragments = HeroCardUtils.GetCurrentFragments(_legendCardData.LegendId);
                    int nextFragments = HeroCardUtils.GetNextStarFragments(_legendCardData.LegendId);
                    if (currentFragments >= nextFragments)
                    {
                        Hashtable postData = new Hashtable();
                        postData.Add("legend_id", _legendCardData.LegendId);
                        MessageHub.inst.GetPortByAction("Legend:upgradeStar").SendRequest(postData, (bool ret, object data) =>
                        {
                            // The star effect plays only when the reply reports success.
                            if (ret)
                            {
                                ShowStarUpgradeEffect();
                            }
                        }, true);
                    }
                    else
                    {
                        string buttonText = Utils.XLAT("id_uppercase_okay");
                        string title = Utils.XLAT("hero_fragments_too_low_title");
                        Dictionary<string, string> para = new Dictionary<string, string>();
                        // The notice reports the shortfall; for example, 30 owned against 50
                        // needed shows 20.
                        para.Add("0", (nextFragments - currentFragments).ToString());
                        para.Add("1", _legendCardData.HeroFragmentName);
                        string content = ScriptLocalization.GetWithPara("hero_fragments_too_low_description", para, true);
                        UIManager.inst.OpenPopup("Marksman/CommonConfirmPopup", new CommonConfirmPopup.Parameter()
                        {
                            title = title,
                            content = content,
                            confirmButtonText = buttonText,
                        });
                    }
                }
                else
                {
                    string buttonText = Utils.XLAT("id_uppercase_okay");
                    string title = Utils.XLAT("hero_level_too_low_title");
                    Dictionary<string, string> para = new Dictionary<string, string>();
                    // The notice states the level the hero must reach.
                    para.Add("0", nextStar.nextNeedLevel.ToString());
                    string content = ScriptLocalization.GetWithPara("hero_level_too_low_description", para, true);
                    UIManager.inst.OpenPopup("Marksman/CommonConfirmPopup", new CommonConfirmPopup.Parameter()
                    {
                        title = title,
                        content = content,
                        confirmButtonText = buttonText,
                    });
                }
            }
        }
    }

    public void OnHeroSuitClicked()
    {
        if (_legendCardData != null)
        {
            UIManager.inst.OpenPopup("HeroCard/HeroCardSuitInfoPopup", new HeroCardSuitInfoPopup.Parameter()
            {
                legendCardData = _legendCardData
            });
        }
    }

    /// <summary>
    /// ClearData runs first so a rebuild never stacks on the rows of the previous build. The outer
    /// table is laid out only after all three sections have filled and laid out their own tables.
    /// </summary>
    private void UpdateUI()
    {
        ClearData();
        _parliamentHeroCard.SetData(_legendCardData);
        UpdateHeroBaseInfo();
        UpdateHeroStarInfo();
        UpdateHeroSuitInfo();

        _heroContentTable.Reposition();
        _heroContentScrollView.ResetPosition();
    }

    private void UpdateHeroBaseInfo()
    {
        if (_legendCardData == null)
        {
            return;
        }

        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
        if (heroInfo != null)
        {
            // If either config entry is missing, the title label keeps its previous text.
            ParliamentInfo parliamentInfo = ConfigManager.inst.DB_Parliament.Get(heroInfo.parliamentPosition);
            if (parliamentInfo != null)
            {
                _heroTitleText.text = parliamentInfo.Name;
            }
        }

        Dictionary<string, string> heroInfoPara = new Dictionary<string, string>();
        // Shows the current level over the hero's maximum level.
        heroInfoPara.Add("0", _legendCardData.Level.ToString());
        heroInfoPara.Add("1", HeroCardUtils.GetHeroMaxLevel(_legendCardData.LegendId).ToString());
        _heroLevel.text = ScriptLocalization.GetWithPara("hero_xp_level_num", heroInfoPara, true);

        heroInfoPara.Clear();
        heroInfoPara.Add("0", _legendCardData.Score.ToString());
        _heroScoreText.text = ScriptLocalization.GetWithPara("hero_score_level_num", heroInfoPara, true);

        // A maxed hero shows a full bar and the maxed text, and its level-up button is hidden.
        if (_legendCardData.IsMaxLevel)
        {
            _levelProgressBar.value = 1.0f;
            _levelProgressText.text = Utils.XLAT("id_uppercase_maxed");
        }
        else
        {
            long requiredXP = HeroCardUtils.GetRequiredExpToNextLevel(_legendCardData.LegendId, _legendCardData.Level);
            // The bar value is clamped to the range 0 to 1; for example, 150 XP of 600 required
            // gives 0.25.
            _levelProgressBar.value = Mathf.Clamp01((float)_legendCardData.CurrentLevelXP / (float)requiredXP);
            _levelProgressText.text = string.Format("{0}/{1}", _legendCardData.CurrentLevelXP, requiredXP);
        }

        NGUITools.SetActive(_levelUpButton.gameObject, !_legendCardData.IsMaxLevel);

        UpdateHeroBaseBenefit();
    }

    /// <summary>
    /// Lists the current level's benefit in green and, unless the hero is maxed, the next level's
    /// benefit in grey. The last row created has its separator line turned off. A missing hero
    /// config leaves the table empty.
    /// </summary>
    private void UpdateHeroBaseBenefit()
    {
        if (_legendCardData == null)
        {
            return;
        }

        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
        HeroBookBenefitItem item = null;
        if (heroInfo != null)
        {
            item = CreateBenefitItem(_heroBaseBenefitTable.transform, Utils.XLAT("hero_group_benefit_current_level"),
                heroInfo.levelBenefit, heroInfo.GetLevelBenefitByLevel(_legendCardData.Level));
            item.SetTextColor(_benefitActiveColor);

            if (!_legendCardData.IsMaxLevel)
            {
                item = CreateBenefitItem(_heroBaseBenefitTable.transform, Utils.XLAT("hero_group_benefit_next_level"),
                    heroInfo.levelBenefit, heroInfo.GetLevelBenefitByLevel(_legendCardData.Level + 1));
                item.SetTextColor(Color.grey);
            }
        }

        if (item != null)
        {
            item.SetLineEnabled(false);
        }

        _heroBaseBenefitTable.Reposition();
    }

    private void UpdateHeroStarInfo()
    {
        if (_legendCardData == null)
        {
            return;
        }

        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
        if (heroInfo != null)
        {
            _parliamentHeroStar.SetData(heroInfo, _legendCardData, false);

            // A hero with full stars shows a full bar and the maxed text, and the upgrade button
            // is hidden. Otherwise the bar shows owned over required fragments; for example, 30 of
            // 50 gives 0.6.
            if (HeroCardUtils.IsHeroStarFull(_legendCardData.LegendId))
            {
                _heroStarProgressBar.value = 1.0f;
                _heroStarProgressText.text = Utils.XLAT("id_uppercase_maxed");
            }
            else
            {
                int currentFragments = HeroCardUtils.GetCurrentFragments(_legendCardData.LegendId);
                int nextFragments = HeroCardUtils.GetNextStarFragments(_legendCardData.LegendId);
                _heroStarProgressBar.value = (float)currentFragments / (float)nextFragments;
                _heroStarProgressText.text = string.Format("{0}/{1}", currentFragments, nextFragments);
            }

            NGUITools.SetActive(_heroStarUpgradeButton.gameObject, !HeroCardUtils.IsHeroStarFull(_legendCardData.LegendId));
        }

        UpdateHeroStarBenefit();
    }

    /// <summary>
    /// Walks the star arrays in parallel, one index per star tier, and skips tiers whose benefit id
    /// is 0. Each row is prefixed with the star count it requires. A row is green once the hero's
    /// current stars reach that count and grey before then.
    /// </summary>
    private void UpdateHeroStarBenefit()
    {
        if (_legendCardData == null)
        {
            return;
        }

        HeroBookBenefitItem lastItem = null;
        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
        Dictionary<string, string> starPara = new Dictionary<string, string>();
        int currentStars = HeroCardUtils.GetCurrentStars(_legendCardData.LegendId);
        for (int i = 0; i < heroInfo.AllStarBenefit.Length; i++)
        {
            // The key is removed before Add because Dictionary.Add throws when the key already
            // exists.
            starPara.Remove("0");
            starPara.Add("0", heroInfo.AllStarRequirement[i].ToString());
            if (heroInfo.AllStarBenefit[i] != 0)
            {
                string prefix = ScriptLocalization.GetWithPara("hero_star_level_num", starPara, true);
                lastItem = CreateBenefitItem(_heroStarBenefitTable.transform, prefix,
                    heroInfo.AllStarBenefit[i], heroInfo.AllStarBenefitValue[i]);

                if (currentStars >= heroInfo.AllStarRequirement[i])
                {
                    lastItem.SetTextColor(_benefitActiveColor);
                }
                else
                {
                    lastItem.SetTextColor(Color.grey);
                }
            }
        }

        if (lastItem != null)
        {
            lastItem.SetLineEnabled(false);
        }

        _heroStarBenefitTable.Reposition();
    }

    /// <summary>
    /// Lists up to three suit tiers, labelled current, next and max. The active suit member count
    /// is passed through GetStartSuitCount and capped at the highest requirement. That count
    /// selects, in array order, the tiers with a nonzero benefit whose requirement is at least the
    /// count. If only one or two tiers are listed, the last listed tier is added again under the
    /// max label. With no suit group, the suit section is hidden.
    /// </summary>
    private void UpdateHeroSuitInfo()
    {
        if (_legendCardData == null)
        {
            return;
        }

        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
        if (heroInfo != null)
        {
            ParliamentSuitGroupInfo parliamentSuitGroupInfo = ConfigManager.inst.DB_ParliamentSuitGroup.Get(heroInfo.heroSuitGroup);
            if (parliamentSuitGroupInfo != null)
            {
                HeroBookBenefitItem lastItem = null;
                int currentSuitAmount = HeroCardUtils.GetCurrentHeroSuitActiveCount(_legendCardData.LegendId);
                currentSuitAmount = HeroCardUtils.GetStartSuitCount(currentSuitAmount, parliamentSuitGroupInfo.AllSuitRequirement);
                currentSuitAmount = Mathf.Min(currentSuitAmount, Mathf.Max(parliamentSuitGroupInfo.AllSuitRequirement));
                Dictionary<string, string> suitPara = new Dictionary<string, string>();
                string[] prefixList = new string[] { "hero_group_benefit_current_level", "hero_group_benefit_next_level", "hero_group_benefit_max_level" };
                int index = 0;
                int totalSuitCount = 3;
                int maxSuitLevelIndex = 0;
                for (int i = 0; i < parliamentSuitGroupInfo.AllSuitBenefit.Length; i++)
                {
                    if (parliamentSuitGroupInfo.AllSuitBenefit[i] != 0)
                    {
                        // Example: with requirements 2, 4 and 6 and a count of 4, tier 4 is listed
                        // as current and tier 6 as next, and the added max row repeats tier 6.
                        if (currentSuitAmount <= parliamentSuitGroupInfo.AllSuitRequirement[i])
                        {
                            suitPara = new Dictionary<string, string>() { { "0", parliamentSuitGroupInfo.AllSuitRequirement[i].ToString() }, { "1", parliamentSuitGroupInfo.Name } };
                            maxSuitLevelIndex = i;
                            string prefix = Utils.XLAT(prefixList[index++]) + ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", suitPara, true);
                            lastItem = CreateBenefitItem(_heroSuitBenefitTable.transform, prefix,
                                parliamentSuitGroupInfo.AllSuitBenefit[i], parliamentSuitGroupInfo.AllSuitBenefitValue[i]);

                            // Only the first listed tier can turn green here, and only when the
                            // count equals its requirement exactly; in the example above, tier 4
                            // is green.
                            if (currentSuitAmount == parliamentSuitGroupInfo.AllSuitRequirement[i] && index == 1)
                            {
                                lastItem.SetTextColor(_benefitActiveColor);
                            }
                        }

                        // This check sits inside the nonzero branch, so the loop stops once three
                        // rows exist and prefixList is never indexed past 2.
                        if (totalSuitCount == index)
                        {
                            break;
                        }
                    }
                }

                // Example: a count of 6 against requirements 2, 4 and 6 lists only tier 6, as
                // current, and then adds it again as max; both rows are green.
                if (index > 0 && index < totalSuitCount)
                {
                    suitPara = new Dictionary<string, string>() { { "0", parliamentSuitGroupInfo.AllSuitRequirement[maxSuitLevelIndex].ToString() }, { "1", parliamentSuitGroupInfo.Name } };
                    string prefix = Utils.XLAT("hero_group_benefit_max_level") + ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", suitPara, true);
                    lastItem = CreateBenefitItem(_heroSuitBenefitTable.transform, prefix,
                                parliamentSuitGroupInfo.AllSuitBenefit[maxSuitLevelIndex], parliamentSuitGroupInfo.AllSuitBenefitValue[maxSuitLevelIndex]);

                    if (currentSuitAmount == parliamentSuitGroupInfo.AllSuitRequirement[maxSuitLevelIndex])
                    {
                        lastItem.SetTextColor(_benefitActiveColor);
                    }
                }

                if (lastItem != null)
                {
                    lastItem.SetLineEnabled(false);
                }

                Dictionary<string, string> suitNamePara = new Dictionary<string, string>();
                suitNamePara.Add("0", parliamentSuitGroupInfo.Name);
                _heroSuitName.text = ScriptLocalization.GetWithPara("hero_appoint_group_benefits_name", suitNamePara, true);
                _heroSuitBenefitTable.Reposition();

            }
            else
            {
                NGUITools.SetActive(_heroSuitNode, false);
                NGUITools.SetActive(_heroSuitFrameNode, false);
            }
        }
    }

    /// <summary>
    /// Initializes the shared pool with the benefit prefab and this parent on every call, because
    /// the three tables use different parents, then takes a row under that parent. The benefit id
    /// is looked up in the property config; an id with no entry falls back to the text "unknow" and
    /// the raw value. The row reads prefix, name and value, or only name and value when the prefix
    /// is empty.
    /// </summary>
    private HeroBookBenefitItem CreateBenefitItem(Transform parent, string prefix, int benefitId, float value)
    {
        _itemPool.Initialize(_benefitItemPrefab.gameObject, parent.gameObject);
        GameObject child = _itemPool.AddChild(parent.gameObject);
        child.SetActive(true);
        HeroBookBenefitItem item = child.GetComponent<HeroBookBenefitItem>();
        _itemBenefitList.Add(item);
        PropertyDefinition benefit = ConfigManager.inst.DB_Properties[benefitId];
        string benefitName = benefit != null ? benefit.Name : "unknow";
        string benefitValue = benefit != null ? benefit.ConvertToDisplayString(value, false, true) : value.ToString();
        if (string.IsNullOrEmpty(prefix))
        {
            item.SetData(string.Format("{0} {1}", benefitName, benefitValue));
        }
        else
        {
            item.SetData(string.Format("{0} {1} {2}", prefix, benefitName, benefitValue));
        }
        return item;
    }

    /// <summary>
    /// Deactivates and releases every row recorded by CreateBenefitItem, then clears the pool.
    /// </summary>
    private void ClearData()
    {
        for (int i = 0; i < _itemBenefitList.Count; i++)
        {
            GameObject child = _itemBenefitList[i].gameObject;
            child.SetActive(false);
            _itemPool.Release(child);
        }
        _itemBenefitList.Clear();

        _itemPool.Clear();
    }

    /// <summary>
    /// Activates the first child of the star widget's child at the card's current Star index and
    /// plays a sound. For example, a Star value of 2 uses the third child.
    /// </summary>
    private void ShowStarUpgradeEffect()
    {
        if (_legendCardData == null)
        {
            return;
        }

        Transform emptyStar = _parliamentHeroStar.transform.GetChild(_legendCardData.Star);
        if (emptyStar)
        {
            Transform fullStar = emptyStar.GetChild(0);
            if (fullStar)
            {
                AudioManager.Instance.StopAndPlaySound("sfx_city_gemstone_refine");
                NGUITools.SetActive(fullStar.gameObject, true);
            }
        }
    }

    /// <summary>
    /// Only cards whose Uid matches the current player trigger a rebuild. LegendId is not compared,
    /// so an update to any of the player's cards refreshes this popup.
    /// </summary>
    private void OnLegendCardDataUpdated(LegendCardData legendCardData)
    {
        if (legendCardData.Uid == PlayerData.inst.uid)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Balanced by RemoveEventHandler in OnHide.
    /// </summary>
    private void AddEventHandler()
    {
        DBManager.inst.DB_LegendCard.onDataUpdate += OnLegendCardDataUpdated;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_LegendCard.onDataUpdate -= OnLegendCardDataUpdated;
    }
}
