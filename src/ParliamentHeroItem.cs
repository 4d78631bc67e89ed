/*
 * Small hero item for lists, using the same pattern as ParliamentHeroCard: Reset, then fill, with
 * stars cloned from a template. It uses the small icon and adds a "new" marker, an assigned
 * marker, per-quality grey tags, a drag scroll view hookup and a click callback. The SetData
 * overloads build on each other: the three-argument forms run the basic fill, then may destroy the
 * stars, toggle the star frame child and gate the new marker by showHotNew. The assigned-status
 * form builds on those with stars and the new marker turned off. Fragment mode hides the star
 * frame and shows the definition's ChipCount.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;



/// <summary>
/// View、Controller 都实现在这个UIItem里，简单比较好维护
/// </summary>
public class ParliamentHeroItem : MonoBehaviour
{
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
    UISprite _SpriteQuality;
    [SerializeField]
    UITexture _TextureHero;
    [SerializeField]
    GameObject _RootNew;
    [SerializeField]
    GameObject _RootAssigned;
    [SerializeField]
    UIDragScrollView _DragScrollView;
    [SerializeField]
    GameObject[] _AllQualityGreyTag;
    [SerializeField]
    GameObject _Lv;

    /// <summary>
    /// Runtime-created stars, destroyed on each Reset or when a caller hides stars.
    /// </summary>
    List<UISprite> _AllStar = new List<UISprite>();

    /// <summary>
    /// Invoked by OnClicked when it is not null.
    /// </summary>
    public System.Action OnClickdCallback;

    /// <summary>
    /// Initialization
    /// </summary>
    protected UISprite CreateStar()
    {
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
        foreach (UISprite s in _AllStar)
        {
            if (s)
            {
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
        // Every grey tag is hidden on each reset, and SetGrey turns one back on.
        if( _AllQualityGreyTag != null )
        {
            foreach (GameObject go in _AllQualityGreyTag )
            {
                go.SetActive( false );
            }
        }

        _StarTemplate.gameObject.SetActive(false);
        _RootFragmentInfo.SetActive(false);
        _RootAssigned.SetActive(false);
        // Cleared here, whereas the card version resets its level to "1".
        _LabelLevel.text = string.Empty;

        DestroyAllStar();
    }

    protected void SetStarFrameStatus(bool show)
    {
        // Relative path lookup. If the prefab has no such child, nothing changes.
        var star = transform.Find("Star/StarBase");
        if ( star )
        {
            NGUITools.SetActive(star.gameObject, show);
        }
    }

    protected void FillData(LegendCardData legendCardData)
    {
        if (legendCardData == null)
        {
            D.error("LegendCardData legendCardData is null");
            return;
        }
        // The localized "id_lv" text is followed directly by the level number, with no separator.
        _LabelLevel.text = I2.Loc.ScriptLocalization.Get("id_lv", true)+legendCardData.Level.ToString();

        ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendCardData.LegendId);

        // With a missing definition, the level text stays set but the icon, stars and new marker
        // are left untouched.
        if (parliamentHeroInfo == null)
        {
            D.error("cant get ParliamentHeroInfo, legendId={0}", legendCardData.LegendId);
            return;
        }
        
        FillData(parliamentHeroInfo);

        // Same capping as the card: with maxStar 5 and Star 3, stars 0 to 2 are lit.
        for (int i = 0; i < legendCardData.Star && i < _AllStar.Count; ++i)
        {
            _AllStar[i].spriteName = StarSpriteHighlight;
        }
    }

    /// <summary>
    /// When showFullStar is true, every created star is lit regardless of initialStar.
    /// </summary>
    protected void FillData(ParliamentHeroInfo parliamentHeroInfo, bool showFullStar = false)
    {
        BuilderFactory.Instance.HandyBuild(_TextureHero, parliamentHeroInfo.SmallIcon, null);
        _SpriteQuality.color = parliamentHeroInfo.QualityColor;

        ParliamentHeroQualityInfo parliamentHeroQualityInfo = ConfigManager.inst.DB_ParliamentHeroQuality.Get(parliamentHeroInfo.quality.ToString());

        if (parliamentHeroQualityInfo != null)
        {
            for (int i = 0; i < parliamentHeroQualityInfo.maxStar; ++i)
            {
                UISprite star = CreateStar();
                star.spriteName = (i < parliamentHeroQualityInfo.initialStar || showFullStar ) ? StarSpriteHighlight : StarSpriteGrey;
            }
            _StarContainer.Reposition();
        }

        // The new marker follows the definition here, and the three-argument overloads may
        // recompute it with showHotNew.
        _RootNew.SetActive(parliamentHeroInfo.IsNew);
    }

    protected void FillFragmentData(ParliamentHeroInfo parliamentHeroInfo)
    {
        // Fragment view: no stars are created and the star frame child is hidden.
        BuilderFactory.Instance.HandyBuild(_TextureHero, parliamentHeroInfo.SmallIcon, null);
        // 设置碎片UI
        SetStarFrameStatus( false );
        _SpriteQuality.color = parliamentHeroInfo.QualityColor;
        _RootAssigned.SetActive(false);
        _RootNew.SetActive( parliamentHeroInfo.IsNew );

        _RootFragmentInfo.SetActive(true);
        // Shows the definition's ChipCount, not a count passed in by the caller.
        _LabelFragmentCount.text = parliamentHeroInfo.ChipCount.ToString();
        
    }

    #region UI common function
    public void OnClicked()
    {
        if( null != OnClickdCallback )
        {
            OnClickdCallback();
        }
    }

    public void SetData(LegendCardData legendCardData)
    {
        Reset();

        if (legendCardData == null)
        {
            D.error("ParliamentHeroCard::SetData(LegendCardData:null)");
            return;
        }

        FillData(legendCardData);
    }

    public void SetData(LegendCardData legendCardData, bool showHeroStar,bool showHotNew)
    {
        // Runs the basic fill first, and the steps below adjust what it produced.
        SetData( legendCardData );
        if( !showHeroStar )
        {
            DestroyAllStar();
        }
        // The star frame child follows showHeroStar even when the stars themselves were kept.
        SetStarFrameStatus( showHeroStar );

        if( null != legendCardData  )
        {
            var info = ConfigManager.inst.DB_ParliamentHero.Get( legendCardData.LegendId );
            if( null != info )
            {
                // Recomputes the marker set in FillData, now also requiring showHotNew. If the
                // definition is missing, the marker keeps its earlier state.
                _RootNew.SetActive( info.IsNew && showHotNew );
            }
            
        }
    }

    public void SetData(LegendCardData legendCardData, bool showAssignedStatus)
    {
        // This form always suppresses stars and the new marker. The assigned marker needs a
        // non-null card, PositionAssigned and showAssignedStatus.
        SetData(legendCardData, false, false);
        _RootAssigned.SetActive( ( legendCardData != null ) && legendCardData.PositionAssigned && showAssignedStatus );
    }



    public void SetData(ParliamentHeroInfo parliamentHeroInfo, bool showFullStar = false)
    {
        Reset();

        if (parliamentHeroInfo == null)
        {
            D.error("ParliamentHeroCard::SetData(ParliamentHeroInfo:null)");
            return;
        }

        FillData(parliamentHeroInfo, showFullStar);
    }

    public void SetData(ParliamentHeroInfo parliamentHeroInfo, bool showHeroStar , bool showHotNew )
    {
        // Always calls the basic fill with showFullStar false.
        SetData( parliamentHeroInfo , false );
        if( !showHeroStar )
        {
            DestroyAllStar();
        }
        SetStarFrameStatus( showHeroStar );

        if( null != parliamentHeroInfo )
        {
            _RootNew.SetActive( parliamentHeroInfo.IsNew && showHotNew );
        }
    }

    public void SetGrey( int quality , bool grey )
    {
        // quality counts from 1, so quality 3 toggles _AllQualityGreyTag[2]. Values above the
        // array length are ignored.
        if( null != _AllQualityGreyTag && _AllQualityGreyTag.Length >= quality )
        {
            _AllQualityGreyTag[quality - 1].SetActive( grey );
        }
        
    }

    public void SetFragmentData(ParliamentHeroInfo parliamentHeroInfo , bool showHotNew = true )
    {
        Reset();

        if (parliamentHeroInfo == null)
        {
            // Unlike the other setters, a null definition leaves the item reset without logging an
            // error.
            return;
        }

        FillFragmentData(parliamentHeroInfo);

        _RootNew.SetActive( parliamentHeroInfo.IsNew && showHotNew );
    }

    public void SetDragScrollView( UIScrollView scrollView )
    {
        // Without a UIDragScrollView the call does nothing.
        if( _DragScrollView )
        {
            _DragScrollView.scrollView = scrollView;
        }
    }
    public void ShowlabelLevel( bool need = false)
    {
       
        // Toggles the separate _Lv object, not the level label. The default argument hides it.
        _Lv.SetActive( need );

    }
	#endregion
}
