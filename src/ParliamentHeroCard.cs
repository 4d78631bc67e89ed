/*
 * Renders a large hero card from either an owned card record (LegendCardData) or a static hero
 * definition (ParliamentHeroInfo), optionally in fragment mode with a count. Each public setter
 * first runs Reset, which hides the fragment panel, resets the level and name labels and destroys
 * previously created stars. It then fills in the name, quality colour and big icon, plus a row of
 * stars cloned from a hidden template. The row has maxStar stars for the hero's quality with the
 * first initialStar lit, and the owned-card path then lights stars up to the card's own Star
 * count.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

/// <summary>
/// View、Controller 都实现在这个UIItem里，简单比较好维护
/// </summary>
public class ParliamentHeroCard : MonoBehaviour
{
    /// <summary>
    /// Sprite names for lit and unlit stars.
    /// </summary>
    const string StarSpriteHighlight = "icon_mail_star_01";
    const string StarSpriteGrey = "hero_card_star";
    

    [SerializeField]
    UISprite _StarTemplate;
    [SerializeField]
    UITable _StarContainer;
    [SerializeField]
    GameObject _RootFragmentInfo;
    [SerializeField]
    UILabel _LabelFragmentCount;
    [SerializeField]
    UILabel _LabelLevel;
    [SerializeField]
    UILabel _LabelName;
    [SerializeField]
    UISprite _SpriteQuality;
    [SerializeField]
    UITexture _TextureHero;
    [SerializeField]
    GameObject _RootStar;
    [SerializeField]
    GameObject _RootLevel;

    /// <summary>
    /// Stars created at runtime under _StarContainer, tracked so that Reset can destroy them. The
    /// template is not in this list.
    /// </summary>
    List<UISprite> _AllStar = new List<UISprite>();

    /// <summary>
    /// Initialization
    /// </summary>
    protected UISprite CreateStar()
    {
        // Clones the template under the table and resets scale and position so that NGUI lays it
        // out. The clone is activated explicitly because Reset leaves the template, and so the
        // clone, inactive.
        GameObject newObject = (GameObject)Instantiate(_StarTemplate.gameObject);
        newObject.transform.SetParent(_StarContainer.transform);
        newObject.transform.localScale = Vector3.one;
        newObject.transform.localPosition = Vector3.zero;
        newObject.SetActive(true);
        UISprite newSprite = newObject.GetComponent<UISprite>();
        newSprite.color = Color.white;
        _AllStar.Add(newSprite);//更新 dynamic created stars
        return newSprite;
    }

    protected void DestroyAllStar()
    {
        foreach(UISprite s in _AllStar)
        {
            // Skips entries that Unity already treats as destroyed.
            if (s)
            {
                // Detaching takes the star out of the table's children at once, while Destroy only
                // takes effect later, so a following Reposition no longer counts it.
                s.transform.parent = null;
                GameObject.Destroy(s.gameObject);
            }
        }
        _AllStar.Clear();
    }

    /// <summary>
    /// Separate common / privates
    /// </summary>
    protected void Reset()
    {
        // Keeps the template hidden so that only clones are visible.
        _StarTemplate.gameObject.SetActive(false);
        _RootFragmentInfo.SetActive(false);
        _LabelLevel.text = "1";
        _LabelName.text = string.Empty;

        DestroyAllStar();
    }

    protected void FillData(LegendCardData legendCardData)
    {
        _LabelLevel.text = legendCardData.Level.ToString();

        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendCardData.LegendId);

        // When no definition exists for LegendId, no stars are created and the loop below does
        // nothing.
        if (parliamentHeroInfo != null)
        {
            FillData(parliamentHeroInfo);
        }

        // Lights stars up to the card's own star count, capped by the number created. With maxStar
        // 5, initialStar 1 and Star 3, stars 0 to 2 are lit and 3 to 4 are grey, and a Star of 7
        // would light all 5.
        for (int i = 0; i < legendCardData.Star && i < _AllStar.Count; ++i)
        {
            _AllStar[i].spriteName = StarSpriteHighlight;
        }
    }

    protected void FillData(ParliamentHeroInfo parliamentHeroInfo)
    {
        _LabelName.text = parliamentHeroInfo.Name;
        _LabelName.color = parliamentHeroInfo.QualityColor;
        BuilderFactory.Instance.HandyBuild(_TextureHero, parliamentHeroInfo.BigIcon, null);
        _SpriteQuality.color = parliamentHeroInfo.QualityColor;

        // Quality info is keyed by the quality number as a string. If it is missing, the star row
        // stays empty.
        ParliamentHeroQualityInfo parliamentHeroQualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
        if (parliamentHeroQualityInfo != null)
        {
            for (int i = 0; i < parliamentHeroQualityInfo.maxStar; ++i)
            {
                UISprite star = CreateStar();
                star.spriteName = (i < parliamentHeroQualityInfo.initialStar) ? StarSpriteHighlight : StarSpriteGrey;
            }
            // Lays out the new stars at once rather than waiting for the table's next update.
            _StarContainer.Reposition();
        }
    }
    protected void FillFragmentData(ParliamentHeroInfo parliamentHeroInfo, int count)
    {
        _RootFragmentInfo.SetActive(true);
        // A count of 12 shows as "X12".
        _LabelFragmentCount.text = string.Format("X{0}", count);

        FillData(parliamentHeroInfo);
    }

    #region UI common function
    public void SetData(LegendCardData legendCardData)
    {
        Reset();

        // Reset runs before the null check, so a null argument leaves a cleared card and logs an
        // error.
        if (legendCardData == null)
        {
            D.error("ParliamentHeroCard::SetData(LegendCardData:null)");
            return;
        }

        FillData(legendCardData);
    }

    public void SetData(ParliamentHeroInfo parliamentHeroInfo)
    {
        Reset();

        if (parliamentHeroInfo == null)
        {
            D.error("ParliamentHeroCard::SetData(ParliamentHeroInfo:null)");
            return;
        }

        FillData(parliamentHeroInfo);
    }

    public void SetFragmentData(ParliamentHeroInfo parliamentHeroInfo, int fragmentCount)
    {
        Reset();

        if (parliamentHeroInfo == null)
        {
            D.error("ParliamentHeroCard::SetFragmentData(ParliamentHeroInfo:null)");
            return;
        }

        FillFragmentData(parliamentHeroInfo, fragmentCount);
    }

    /// <summary>
    /// 页面需要展示不同stars 的card 的时候，该函数有用
    /// </summary>
    /// <param name="visible"></param>
    public void SetStarVisible(bool visible)
    {
        _RootStar.SetActive(visible);
    }

    /// <summary>
    /// 也许英雄上阵页面，不需要roles显示
    /// </summary>
    /// <param name="visible"></param>
    public void SetLevelVisible(bool visible)
    {
        _RootLevel.SetActive(visible);
    }

    #endregion
}
