/*
 * Draws the hero card inside a hero tip. SetData stores the hero config and item id, then UpdateUI
 * sets the icon and quality background, the name tinted by quality, level text, stars and frame
 * colour. The red point, summon button, summon highlight and progress bar are all hidden by
 * UpdateUI and its helpers. Clicking the card opens the fragment detail popup for the current
 * player.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class ItemTipHeroNormalInfo : MonoBehaviour
{
    [SerializeField]
    private UITexture icon;
    [SerializeField]
    private UITexture background;
    [SerializeField]
    private GameObject _redPointNode;
    [SerializeField]
    private UIButton _summonButton;
    [SerializeField]
    private UILabel _heroNameText;
    [SerializeField]
    private UIProgressBar _progressBar;
    [SerializeField]
    private UILabel _progressText;

    [SerializeField]
    private UILabel _heroLevelText;
    [SerializeField]
    private UILabel _heroTitleText;
    [SerializeField]
    private GameObject _heroTitleNode;

    [SerializeField]
    private UISprite _heroFrameSprite;
    [SerializeField]
    private UISprite _heroCanSummonSprite;
    
    private ParliamentHeroInfo _parliamentHeroInfo;
    
    [SerializeField]
    private ParliamentHeroStar _parliamentHeroStar;
    
    private int itemId;

    /// <summary>
    /// True when owned chips reach the summon requirement. 30 chips against 40 gives false. With no
    /// hero both counts are 0, so it is true.
    /// </summary>
    protected bool RedPointShow
    {
        get
        {
            int currentFragments = GetCurrentFragments();
            int fragmentsCount = GetSummonFragmentsCount();
            return currentFragments >= fragmentsCount;
        }
    }

    /// <summary>
    /// Same comparison as RedPointShow, exposed publicly.
    /// </summary>
    public bool HeroSummonable
    {
        get
        {
            return GetCurrentFragments() >= GetSummonFragmentsCount();
        }
    }

    /// <summary>
    /// Releases the two textures built through BuilderFactory in ShowHeroDetail and
    /// SetItemBackground.
    /// </summary>
    public void Dispose()
    {
        BuilderFactory.Instance.Release(this.icon);
        BuilderFactory.Instance.Release(this.background);
    }

    /// <summary>
    /// The hero may be null. Name, stars and frame are then skipped, but the item id still drives
    /// icon and background.
    /// </summary>
    public void SetData(ParliamentHeroInfo parliamentHeroInfo, int itemId)
    {
        _parliamentHeroInfo = parliamentHeroInfo;
        this.itemId = itemId;
        UpdateUI();
    }
    
    public void OnSummonButtonClicked()
    {
        if (_parliamentHeroInfo == null)
        {
            return;
        }
    }
    public void OnHeroCardClicked()
    {
        if (_parliamentHeroInfo != null)
        {
            // The popup is keyed by the current player's id and the hero's internal id.
            var param = new HeroFragmentDetailPopup.Parameter()
            {
                UserId = PlayerData.inst.uid,
                HeroTemplateId = _parliamentHeroInfo.internalId
            };
            // Nothing opens before SetData has supplied a hero.
            UIManager.inst.OpenPopup("ParliamentHero/HeroFragmentDetailPopup", param);
        }
    }

    private void UpdateUI()
    {
        ShowHeroDetail();
        _heroNameText.text = GetName();
        if (_parliamentHeroInfo != null)
        {
            _heroNameText.color = _parliamentHeroInfo.QualityColor;
        }
        int fragments = GetCurrentFragments();
        int fragmentsCount = GetSummonFragmentsCount();
        // Both are hidden whatever the fragment counts are.
        NGUITools.SetActive(_redPointNode, false);
        NGUITools.SetActive(_summonButton.gameObject, false);
        CheckStarsStatus();
        CheckSummonStatus(fragments >= fragmentsCount);
    }

    private void CheckSummonStatus(bool showHighlight)
    {
        NGUITools.SetActive(_heroCanSummonSprite.gameObject, false);
    }

    private void ShowHeroDetail()
    {
        // Background and icon come from the item id, not the hero config, so an item config for
        // itemId is expected.
        Utils.SetItemBackground(this.background, this.itemId);
        ItemStaticInfo itemConfig = ConfigManager.inst.DB_Items.GetItem(this.itemId);
        BuilderFactory.Instance.Build(this.icon, itemConfig.ImagePath);
        _heroLevelText.text = GetHeroLevelDescription();
        _heroTitleText.text = GetHeroTitle();
        // The progress bar is hidden and the title node shown, though GetHeroTitle returns an
        // empty string.
        NGUITools.SetActive(_progressBar.gameObject, false);
        NGUITools.SetActive(_heroTitleNode, true);
    }

    private void CheckStarsStatus()
    {
        if (_parliamentHeroInfo != null)
        {
            _parliamentHeroStar.SetData(_parliamentHeroInfo, null, false);
            _heroFrameSprite.color = _parliamentHeroInfo.QualityColor;
        }
    }

    private void ShowHeroSummonEffect()
    {
        if (_parliamentHeroInfo != null)
        {
            HeroRecruitLuckyDrawDialog.Parameter param = new HeroRecruitLuckyDrawDialog.Parameter();
            HeroRecruitPayloadData heroPayload = new HeroRecruitPayloadData();
            
            heroPayload.Decode(Utils.Hash(
                "type", "hero", 
                "hero_id", _parliamentHeroInfo.internalId,
                "num", 1));
            
            param.heroPayload = heroPayload;
            param.showButton = false;
            param.heroRecruitData = new HeroRecruitDataGold();
            
            UIManager.inst.OpenDlg("HeroCard/HeroRecruitLuckyDrawDialog", param, true, true, true);
        }
    }

    private int GetMaxStars()
    {
        return (int)HeroCardUtils.GetHeroMaxStars(_parliamentHeroInfo.internalId);
    }

    /// <summary>
    /// Reads the quality's initial star count, falling back to 1 when the hero or quality row is
    /// missing.
    /// </summary>
    private int GetCurrentStars()
    {
        if (_parliamentHeroInfo != null)
        {
            ParliamentHeroQualityInfo info = ConfigManager.inst.DB_ParliamentHeroQuality.Get(_parliamentHeroInfo.quality.ToString());
            if (info != null)
            {
                return info.initialStar;
            }
        }
        return 1;
    }

    private int GetCurrentFragments()
    {
        if (_parliamentHeroInfo != null)
        {
            return _parliamentHeroInfo.ChipCount;
        }
        return 0;
    }

    /// <summary>
    /// Returns 0 when the hero or its quality row is missing, which makes any chip count enough.
    /// </summary>
    private int GetSummonFragmentsCount()
    {
        if (_parliamentHeroInfo != null)
        {
            ParliamentHeroQualityInfo info = ConfigManager.inst.DB_ParliamentHeroQuality.Get(_parliamentHeroInfo.quality.ToString());
            if (info != null)
            {
                return info.summonChipsReq;
            }
        }
        return 0;
    }

    private int GetNextStarFragments()
    {
        // The star table is keyed by the star number as text. An initial star of 2 reads row "2".
        var info = ConfigManager.inst.DB_ParliamentHeroStar.Get(GetCurrentStars().ToString());
        if (info != null)
        {
            return info.nextStarChipReq;
        }
        return 0;
    }

    private string GetName()
    {
        if (_parliamentHeroInfo != null)
        {
            return _parliamentHeroInfo.Name;
        }

        return string.Empty;
    }

    /// <summary>
    /// Fixed at 1, matching the level shown by the enclosing tip.
    /// </summary>
    private int GetHeroLevel()
    {
        return 1;
    }

    private string GetHeroLevelDescription()
    {
        System.Collections.Generic.Dictionary<string, string> dict = new Dictionary<string, string>();
        // Placeholder "0" of the level template receives that level.
        dict.Add("0", GetHeroLevel().ToString());
        return I2.Loc.ScriptLocalization.GetWithPara("id_lv_num", dict);
    }

    private string GetHeroTitle()
    {
        return string.Empty;
    }
}
