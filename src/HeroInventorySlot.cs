/*
 * Shows one hero in an inventory grid in one of two modes. Card mode applies when a LegendCardData
 * is set and shows level, title and stars; fragment mode applies when only a ParliamentHeroInfo
 * template is set and shows chip progress toward summoning. Both SetData overloads store their
 * input and call UpdateUI. UpdateUI picks the mode from IsHeroCard and recomputes the red point,
 * summon button and highlight from chip counts read from the template and from the quality and
 * star config tables. A successful summon request reloads the player's card and calls SetData
 * again, which moves the slot into card mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using DB;
using UI;

public class HeroInventorySlot : MonoBehaviour
{
    [SerializeField]
    private ParliamentHeroItem _parliamentHeroItem;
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
    [SerializeField]
    private ParliamentHeroStar _parliamentHeroStar;

    /// <summary>
    /// Set only by SetData(LegendCardData); when it is non-null the slot is in card mode.
    /// </summary>
    private LegendCardData _legendCardData;
    /// <summary>
    /// Hero template, supplied directly in fragment mode or looked up by LegendId in card mode; it
    /// provides the chip count, quality, name and quality color.
    /// </summary>
    private ParliamentHeroInfo _parliamentHeroInfo;

    protected bool IsHeroCard
    {
        get
        {
            return _legendCardData != null;
        }
    }

    /// <summary>
    /// In card mode the red point lights when owned chips cover the next star's requirement, the
    /// hero is not at full stars, a star row exists for the current star count and the card's level
    /// is at least that row's nextNeedLevel. With 40 chips, nextStarChipReq 30, nextNeedLevel 20
    /// and level 18 it stays off. In fragment mode it lights whenever chips reach the summon
    /// requirement.
    /// </summary>
    protected bool RedPointShow
    {
        get
        {
            int currentFragments = GetCurrentFragments();
            int summonFragments = GetSummonFragmentsCount();

            if(IsHeroCard)
            {
                int currentStars = HeroCardUtils.GetCurrentStars(_legendCardData.LegendId);
                ParliamentHeroStarInfo starInfo = ConfigManager.inst.DB_ParliamentHeroStar.Get(currentStars.ToString());


                return currentFragments >= GetNextStarFragments() &&
                               !HeroCardUtils.IsHeroStarFull(_legendCardData.LegendId) && starInfo != null && !(starInfo.nextNeedLevel > _legendCardData.Level);
            }
            else
            {
                return currentFragments >= summonFragments;
            }
        }
    }

    /// <summary>
    /// True only in fragment mode with enough chips; a slot that holds a card is never summonable
    /// here.
    /// </summary>
    public bool HeroSummonable
    {
        get
        {
            if (IsHeroCard)
                return false;

            int currentFragments = GetCurrentFragments();
            int summonFragments = GetSummonFragmentsCount();
            return currentFragments >= summonFragments;
        }
    }



    /// <summary>
    /// A null card leaves the previously stored template in place, so the slot redraws in fragment
    /// mode for that template.
    /// </summary>
    public void SetData(LegendCardData legendCardData)
    {
        _legendCardData = legendCardData;
        if(_legendCardData != null)
        {
            _parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
        }
        UpdateUI();
    }

    /// <summary>
    /// _legendCardData is not cleared here, so a slot that already holds a card stays in card mode.
    /// </summary>
    public void SetData(ParliamentHeroInfo parliamentHeroInfo)
    {
        _parliamentHeroInfo = parliamentHeroInfo;
        UpdateUI();
    }

    /// <summary>
    /// Only a slot already showing a card with the same LegendId takes the update; fragment-mode
    /// slots and slots for other heroes ignore it.
    /// </summary>
    public void RefreshUI(LegendCardData legendCardData)
    {
        if(_legendCardData != null && _legendCardData.LegendId == legendCardData.LegendId)
        {
            SetData(legendCardData);
        }
    }

    /// <summary>
    /// Sends the template's internalId as legend_id. The slot changes only after the server reports
    /// success, when the current player's fresh card record is read and shown.
    /// </summary>
    public void OnSummonButtonClicked()
    {
        if(_parliamentHeroInfo == null)
        {
            return;
        }
        Hashtable postData = new Hashtable();
        postData.Add("legend_id", _parliamentHeroInfo.internalId);
        MessageHub.inst.GetPortByAction("Legend:chipSummon").SendRequest(postData, (bool ret, object data) => {
            if (ret)
            {
                SetData(DBManager.inst.DB_LegendCard.Get(PlayerData.inst.uid, _parliamentHeroInfo.internalId));
                ShowHeroSummonEffect();
            }
        }, true);
    }

    public void OnHeroCardClicked()
    {
        if(IsHeroCard)
        {
            UIManager.inst.OpenPopup("HeroCard/HeroInventoryInfoPopup", new HeroInventoryInfoPopup.Parameter { legendCardData = _legendCardData });
        }
        else if(_parliamentHeroInfo != null)
        {
            UIManager.inst.OpenPopup("ParliamentHero/HeroFragmentDetailPopup", new HeroFragmentDetailPopup.Parameter { UserId = PlayerData.inst.uid, HeroTemplateId = _parliamentHeroInfo.internalId });
        }
    }


    /// <summary>
    /// Mode-specific widgets are set first, then the shared name, red point, summon button, stars
    /// and highlight. The button and highlight use the same condition as HeroSummonable.
    /// </summary>
    private void UpdateUI()
    {
        if (IsHeroCard)
        {
            ShowHeroDetail();
        }
        else
        {
            ShowFragmentDetail();
        }
        _heroNameText.text = GetName();
        if(_parliamentHeroInfo != null)
        {
            _heroNameText.color = _parliamentHeroInfo.QualityColor;
        }

        int currentFragments = GetCurrentFragments();
        int summonFragments = GetSummonFragmentsCount();

        NGUITools.SetActive(_redPointNode, RedPointShow);
        NGUITools.SetActive(_summonButton.gameObject, !IsHeroCard && currentFragments >= summonFragments);

        CheckStarsStatus();
        CheckSummonStatus(!IsHeroCard && currentFragments >= summonFragments);
    }

    private void CheckSummonStatus(bool showHighlight)
    {
        NGUITools.SetActive(_heroCanSummonSprite.gameObject, showHighlight);
    }

    private void ShowHeroDetail()
    {
        // Card mode hides the chip progress bar and shows the title node; ShowFragmentDetail does
        // the reverse.
        _parliamentHeroItem.SetData(_legendCardData, true);
        if(_parliamentHeroInfo != null)
        {
            _parliamentHeroItem.SetGrey(_parliamentHeroInfo.quality, false);
        }
        _heroLevelText.text = GetHeroLevelDescription();
        _heroTitleText.text = GetHeroTitle();
        NGUITools.SetActive(_progressBar.gameObject, false);
        NGUITools.SetActive(_heroTitleNode, true);
    }

    /// <summary>
    /// Progress is owned chips over the quality's summon requirement: 12 chips with summonChipsReq
    /// 30 gives a bar value of 0.4 and the text "12/30".
    /// </summary>
    private void ShowFragmentDetail()
    {
        _parliamentHeroItem.SetData(_parliamentHeroInfo, false, false);
        int currentFragments = GetCurrentFragments();
        int summonFragments = GetSummonFragmentsCount();
        _progressBar.value = (float)currentFragments / (float)summonFragments;
        _progressText.text = string.Format("{0}/{1}", currentFragments, summonFragments);
        NGUITools.SetActive(_progressBar.gameObject, true);
        NGUITools.SetActive(_heroTitleNode, false);
    }

    /// <summary>
    /// Skipped entirely when no template is known, which leaves the stars and frame color as they
    /// were.
    /// </summary>
    private void CheckStarsStatus()
    {
        if (_parliamentHeroInfo != null)
        {
            _parliamentHeroStar.SetData(_parliamentHeroInfo, _legendCardData, false);
            _heroFrameSprite.color = _parliamentHeroInfo.QualityColor;
        }
    }

    /// <summary>
    /// Builds a one-hero recruit payload for this template and opens the lucky-draw dialog with its
    /// button hidden to present the summoned hero.
    /// </summary>
    private void ShowHeroSummonEffect()
    {
        if(_parliamentHeroInfo != null)
        {
            HeroRecruitLuckyDrawDialog.Parameter parameter = new HeroRecruitLuckyDrawDialog.Parameter();
            HeroRecruitPayloadData recruitPayload = new HeroRecruitPayloadData();
            recruitPayload.Decode(Utils.Hash("type", "hero", "hero_id", _parliamentHeroInfo.internalId, "num", 1));
            parameter.heroPayload = recruitPayload;
            parameter.showButton = false;
            parameter.heroRecruitData = new HeroRecruitDataGold();
            UIManager.inst.OpenDlg("HeroCard/HeroRecruitLuckyDrawDialog", parameter, true, true, true);
        }
    }

    /// <summary>
    /// Uses the card's LegendId when a card is set, otherwise the template's internalId.
    /// </summary>
    private int GetMaxStars()
    {
        return HeroCardUtils.GetHeroMaxStars(IsHeroCard ? _legendCardData.LegendId : _parliamentHeroInfo.internalId);
    }

    /// <summary>
    /// A card reports its real star count; a template without a card starts at its quality's
    /// initialStar, or at 1 when the template or quality row is missing.
    /// </summary>
    private int GetCurrentStars()
    {
        if(IsHeroCard)
        {
            return HeroCardUtils.GetCurrentStars(_legendCardData.LegendId);
        }
        else
        {
            if(_parliamentHeroInfo != null)
            {
                ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(_parliamentHeroInfo.quality.ToString());
                if(qualityInfo != null)
                {
                    return qualityInfo.initialStar;
                }
            }
            return 1;
        }
    }

    private int GetCurrentFragments()
    {
        if(_parliamentHeroInfo != null)
        {
            return _parliamentHeroInfo.ChipCount;
        }
        return 0;
    }

    /// <summary>
    /// Returns 0 when no template or quality row exists, which makes the chip comparisons true for
    /// any count of zero or more.
    /// </summary>
    private int GetSummonFragmentsCount()
    {
        if(_parliamentHeroInfo != null)
        {
            ParliamentHeroQualityInfo qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(_parliamentHeroInfo.quality.ToString());
            if(qualityInfo != null)
            {
                return qualityInfo.summonChipsReq;
            }
        }
        return 0;
    }

    /// <summary>
    /// Reads the star row keyed by the current star count and returns its chip requirement, or 0
    /// when no row exists.
    /// </summary>
    private int GetNextStarFragments()
    {
        int currentStars = GetCurrentStars();
        ParliamentHeroStarInfo starInfo = ConfigManager.inst.DB_ParliamentHeroStar.Get(currentStars.ToString());
        if(starInfo != null)
        {
            return starInfo.nextStarChipReq;
        }
        return 0;
    }

    private string GetName()
    {
        if (_parliamentHeroInfo != null)
            return _parliamentHeroInfo.Name;
        return string.Empty;
    }

    private int GetHeroLevel()
    {
        if (IsHeroCard)
            return _legendCardData.Level;
        else
            return 1;
    }

    /// <summary>
    /// Fills parameter "0" of the localized level string with the card level, or with 1 in fragment
    /// mode.
    /// </summary>
    private string GetHeroLevelDescription()
    {
        Dictionary<string, string> term = new Dictionary<string, string>();
        term.Add("0", GetHeroLevel().ToString());
        return ScriptLocalization.GetWithPara("id_lv_num", term, true);
    }

    private string GetHeroTitle()
    {
        if (IsHeroCard)
            return HeroCardUtils.GetHeroTitle(_legendCardData.LegendId);
        else
            return string.Empty;
    }
}
