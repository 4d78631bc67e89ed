/*
 * Shows a hero's level-up preview: the current level, level benefit and experience bar, next to
 * the level, benefit and bar the hero would reach after a given amount of experience. Init reads
 * the card from HeroLevelUpInfoComponentData and draws the current state with the preview widgets
 * hidden. Each AddExp call asks HeroCardUtils.HeroCardAddExp for the resulting level and
 * experience, then redraws the preview side against the card's stored level and XP. The caller
 * learns through ref arguments when the preview reaches the hero's maximum level.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using DB;

public class HeroLevelUpInfoComponent : ComponentRenderBase
{
    [SerializeField]
    private ParliamentHeroItem _HeroItem;
    [SerializeField]
    private LevelUpSliderComponent _Slider;
    [SerializeField]
    private UILabel _HeroNameLabel;
    [SerializeField]
    private GameObject _Arrow1;
    [SerializeField]
    private GameObject _Arrow2;
    [SerializeField]
    private UILabel _LevelLabel;
    [SerializeField]
    private UILabel _CurLevelLabel;
    [SerializeField]
    private UILabel _NewLevelLabel;
    [SerializeField]
    private UILabel _BenefitNameLabel;
    [SerializeField]
    private UILabel _CurBenefitValueLabel;
    [SerializeField]
    private UILabel _NewBenefitValueLabel;

    protected LegendCardData legendData;
    /// <summary>
    /// Preview level and benefit use ColorNextLevel when the level would rise and ColorCurLevel
    /// when it stays the same.
    /// </summary>
    readonly Color ColorNextLevel = new Color(0.25f, 0.82f, 0.13f);
    readonly Color ColorCurLevel = new Color(0.81f, 0.81f, 0.81f);

    public override void Init()
    {
        base.Init();

        // Without the expected data type the component draws nothing and legendData stays unset,
        // so later calls have no card to work from.
        var componentData = data as HeroLevelUpInfoComponentData;
        if (componentData == null)
            return;

        legendData = componentData.legendData;

        _HeroItem.SetData(legendData, true, false);

        InitBenefitsUI();

        InitSlider();
    }

    /// <summary>
    /// Resets to the no-preview state: arrows and new-value labels are hidden, and the level
    /// caption gets an empty "num" parameter while the number itself sits in _CurLevelLabel.
    /// </summary>
    private void InitBenefitsUI()
    {
        NGUITools.SetActive(_Arrow1, false);
        NGUITools.SetActive(_Arrow2, false);
        NGUITools.SetActive(_NewLevelLabel.gameObject, false);
        NGUITools.SetActive(_NewBenefitValueLabel.gameObject, false);

        Dictionary<string, string> term = new Dictionary<string, string>();
        term.Add("num", string.Empty);
        _LevelLabel.text = ScriptLocalization.GetWithPara("id_level_num", term, true);

        _CurLevelLabel.text = legendData.Level.ToString();

        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendData.LegendId);
        if (heroInfo == null)
            return;

        _HeroNameLabel.text = heroInfo.Name;
        _HeroNameLabel.color = heroInfo.QualityColor;

        // The benefit shown is the hero's single level-benefit property, evaluated at the card's
        // current level.
        PropertyDefinition defi = ConfigManager.inst.DB_Properties[heroInfo.levelBenefit];
        _BenefitNameLabel.text = defi.Name;
        _CurBenefitValueLabel.text = defi.ConvertToDisplayString(heroInfo.GetLevelBenefitByLevel(legendData.Level), false, true);
    }

    /// <summary>
    /// Current and new values are identical, so the bar shows the card as it is, with no pending
    /// gain.
    /// </summary>
    private void InitSlider()
    {
        LevelUpSliderComponentData sliderData = new LevelUpSliderComponentData();
        sliderData.CurExp = legendData.CurrentLevelXP;
        sliderData.NewExp = legendData.CurrentLevelXP;
        sliderData.CurLevel = legendData.Level;
        sliderData.NewLevel = legendData.Level;
        sliderData.CurLevelExpMax = HeroCardUtils.GetRequiredExpToNextLevel(legendData.LegendId, legendData.Level);
        sliderData.NewLevelExpMax = HeroCardUtils.GetRequiredExpToNextLevel(legendData.LegendId, legendData.Level);
        sliderData.IsMaxLevel = legendData.IsMaxLevel;
        _Slider.FeedData(sliderData);
    }

    /// <summary>
    /// isMax and overExp are written only when the new level equals the hero's maximum level;
    /// otherwise the caller's own starting values remain unchanged.
    /// </summary>
    public void AddExp(long exp, ref bool isMax, ref long overExp)
    {
        int newLevel = 0;
        long newExp = 0;
        HeroCardUtils.HeroCardAddExp(legendData, exp, ref newLevel, ref newExp);

        UpdateBenefitsUI(newLevel, exp);

        UpdateSlider(newExp, newLevel);

        if (newLevel == HeroCardUtils.GetHeroMaxLevel(legendData.LegendId))
        {
            isMax = true;
            overExp = newExp;
        }
    }

    private void UpdateBenefitsUI(int newLevel, long addExp)
    {
        // Any positive exp shows the arrows and new values, even when it does not reach the next
        // level; an exp of 0 hides them again.
        NGUITools.SetActive(_Arrow1, addExp > 0);
        NGUITools.SetActive(_Arrow2, addExp > 0);
        NGUITools.SetActive(_NewLevelLabel.gameObject, addExp > 0);
        NGUITools.SetActive(_NewBenefitValueLabel.gameObject, addExp > 0);

        _NewLevelLabel.text = newLevel.ToString();

        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendData.LegendId);
        if (heroInfo == null)
            return;

        PropertyDefinition defi = ConfigManager.inst.DB_Properties[heroInfo.levelBenefit];
        _NewBenefitValueLabel.text = defi.ConvertToDisplayString(heroInfo.GetLevelBenefitByLevel(newLevel), false, true);
        // Colored as a gain only on an actual level rise: from level 5, a preview of level 7 uses
        // ColorNextLevel, while a preview still at level 5 uses ColorCurLevel.
        _NewBenefitValueLabel.color = newLevel > legendData.Level ? ColorNextLevel : ColorCurLevel;
        _NewLevelLabel.color = newLevel > legendData.Level ? ColorNextLevel : ColorCurLevel;
    }

    private void UpdateSlider(long newExp, int newLevel)
    {
        LevelUpSliderComponentData sliderData = new LevelUpSliderComponentData();
        sliderData.CurExp = legendData.CurrentLevelXP;
        sliderData.NewExp = newExp;
        sliderData.CurLevel = legendData.Level;
        sliderData.NewLevel = newLevel;
        sliderData.CurLevelExpMax = HeroCardUtils.GetRequiredExpToNextLevel(legendData.LegendId, legendData.Level);
        sliderData.NewLevelExpMax = HeroCardUtils.GetRequiredExpToNextLevel(legendData.LegendId, newLevel);
        // Unlike AddExp's equality test, any level at or above the maximum counts as max for the
        // bar.
        sliderData.IsMaxLevel = HeroCardUtils.GetHeroMaxLevel(legendData.LegendId) <= newLevel;
        _Slider.FeedData(sliderData);
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}

public class HeroLevelUpInfoComponentData : IComponentData
{
    public LegendCardData legendData;

    public HeroLevelUpInfoComponentData(LegendCardData legendData)
    {
        this.legendData = legendData;
    }
}
