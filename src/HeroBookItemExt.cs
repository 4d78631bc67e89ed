/*
 * Holds two small widgets for parliament heroes. ParliamentHeroLuckyDraw fills an item icon, a
 * quality-coloured name and a count from item config. ParliamentHeroStar rebuilds a row of star
 * sprites from a hero's quality. It clones a hidden template once per possible star and tracks the
 * clones so the next SetData can destroy them. It then highlights stars by the initial, owned or
 * full count.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class ParliamentHeroLuckyDraw : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel   m_ItemName;
    public UILabel   m_ItemCount;

    public void SetData(ItemStaticInfo itemStaticInfo, int count) 
    {
        BuilderFactory.Instance.HandyBuild((UIWidget)m_ItemIcon, itemStaticInfo.ImagePath);
        m_ItemName.text  = itemStaticInfo.LocName;
        EquipmentManager.Instance.ConfigQualityLabelWithColor(m_ItemName, itemStaticInfo.Quality);
        m_ItemCount.text = count.ToString();
    }

}


public class ParliamentHeroStar : MonoBehaviour
{
    private const string StarSpriteHighlight = "icon_mail_star_01";
    private const string StarSpriteGrey = "hero_card_star";

    [SerializeField]
    private UISprite _StarTemplate;
    [SerializeField]
    private UITable _StarContainer;

    private List<UISprite> _AllStar = new List<UISprite>();

    protected UISprite CreateStar()
    {
        GameObject go = (GameObject)Instantiate(_StarTemplate.gameObject);
        go.transform.SetParent(_StarContainer.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);

        UISprite outUISprite = go.GetComponent<UISprite>();
        outUISprite.color = Color.white;
        _AllStar.Add(outUISprite);
        return outUISprite;
    }

    protected void DestroyAllStar()
    {
        foreach (var go in _AllStar)
        {
            if (go)
            {
                // Detached before the deferred Destroy so the container's Reposition in the same
                // frame skips these stars.
                go.transform.parent = null;
                Destroy(go.gameObject);
            }
        }
        _AllStar.Clear();
    }

    /// <summary>
    /// Highlighting only adds: maxStar 5, initialStar 2 and a card with Star 3 give three
    /// highlighted and two grey stars. With no card and the flag set, all stars highlight. With no
    /// quality row, no stars exist and the later loops do nothing.
    /// </summary>
    public void SetData(ParliamentHeroInfo parliamentHeroInfo, LegendCardData legendCardData, bool fullStarIfNoLegendCardData = false)
    {
        _StarTemplate.gameObject.SetActive(false);
        DestroyAllStar();

        var qualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());
        if (qualityInfo != null)
        {
            for (int i = 0; i < qualityInfo.maxStar; ++i)
            {
                UISprite star = CreateStar(); 
                star.spriteName = i < qualityInfo.initialStar ? StarSpriteHighlight : StarSpriteGrey;
            }
            _StarContainer.Reposition();
        }

        if (legendCardData != null)
        {
            for (int i = 0; i < legendCardData.Star && i < _AllStar.Count; ++i)
            {
                _AllStar[i].spriteName = StarSpriteHighlight;
            }
        }
        else if (fullStarIfNoLegendCardData)
        {
            foreach (var star in _AllStar)
            {
                star.spriteName = StarSpriteHighlight;
            }
        }
    }
}
