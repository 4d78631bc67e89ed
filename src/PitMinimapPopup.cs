/*
 * Shows a minimap of the current kingdom on a texture. It places tags for the player's city, the
 * current view position and alliance members in the same kingdom by scaling tile X/Y to texture
 * pixels. The toggle states are static, so they carry over between openings. A press on the map is
 * converted back to a tile, and a coroutine pans and zooms the scroll view onto it before moving
 * the world map there and closing. The popup renders once on show and again when the alliance
 * member info request returns.
 */
using UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;

public class PitMinimapPopup : Popup
{
    [SerializeField]
    private GameObject _RootAlliance;
    [SerializeField]
    private UIToggle _ToggleShowAlliance;

    [SerializeField]
    private GameObject _RootResourceLevel;
    [SerializeField]
    private UIToggle _ToggleShowresourceLevel;

    [SerializeField]
    private UITexture _TextureMap;
    [SerializeField]
    private GameObject _TagCurrentPosition;
    [SerializeField]
    private PitMiniMapMaskItem _TagPlayerCity;
    [SerializeField]
    private PitMiniMapMaskItem _TagAllianceLeaderPosition;
    [SerializeField]
    private PitMiniMapMaskItem _TagAllianceMemberPosition;

    [SerializeField]
    private UIScrollView _ScrollView;

    /// <summary>
    /// Static, so the toggle choices survive closing and reopening the popup.
    /// </summary>
    private static bool _ShowResourceLevel = false;
    private static bool _ShowAllianceMember = true;
    /// <summary>
    /// True while the centering coroutine runs; OnMapPressed ignores presses during that time, so
    /// the navigation callback can't be queued twice.
    /// </summary>
    private bool _MovingToTargetPosition = false;
    [SerializeField]
    private float _MoveAnimationTime = 0.6f;
    [SerializeField]
    private float _MoveAnimationScale = 1.5f;


    /// <summary>
    /// Clones made for regular members; all are destroyed and rebuilt on every update.
    /// </summary>
    private List<GameObject> _AllAllianceMemeberTag = new List<GameObject>();

    public Coordinate CurrentKXY {
        get {
            return PVPSystem.Instance.Map.CurrentKXY;
        }
    }

    /// <summary>
    /// The kingdom's tile origin, X=0 and Y=0, in the currently viewed kingdom.
    /// </summary>
    public Coordinate TopLeftWorldCoordianate {
        get {
            return new Coordinate(CurrentKXY.K, 0, 0);
        }
    }
    /// <summary>
    /// Tile counts come from PitMapData, so its Initialize must have run before any conversion.
    /// </summary>
    public int KingdomWidth {
        get {
            return (int)PitMapData.MapData.TilesPerKingdom.x;
        }
    }
    public int KingdomHeight {
        get {
            return (int)PitMapData.MapData.TilesPerKingdom.y;
        }
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
        // An allianceId of 0 skips the request. The reply's result is ignored and UpdateUI runs
        // again, which starts another centering coroutine.
        if (PlayerData.inst.allianceId != 0)
        {
            var data = new Hashtable();
            data.Add("alliance_id", PlayerData.inst.allianceId);
            RequestManager.inst.SendRequest("Alliance:getAllianceMemberInfo", data, (result, _) => { UpdateUI(); });
        }
    }

    private void UpdateUI()
    {
        _ToggleShowresourceLevel.value = _ShowResourceLevel;
        _ToggleShowAlliance.value = _ShowAllianceMember;

        UpdateAllianceMemberTag(_ShowAllianceMember);
        UpdatePlayerPositionTag();
        UpdateCurrentPositionTag();
        StartCoroutine(MoveCurrentPositionToTheCenter());
    }

    private void UpdateAllianceMemberTag(bool show)
    {
        foreach (var tag in _AllAllianceMemeberTag)
        {
            if (tag)
                GameObject.Destroy(tag);
        }
        _AllAllianceMemeberTag.Clear();

        // Only one leader tag exists, so with several chancellor or viceroy members the last one
        // enumerated keeps it.
        _TagAllianceMemberPosition.gameObject.SetActive(false);
        _TagAllianceLeaderPosition.gameObject.SetActive(false);
        if (!show)
            return;
        var alliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        if (alliance != null)
        {
            var memberEnumerator = alliance.members.datas.GetEnumerator();
            while (memberEnumerator.MoveNext())
            {
                var member = memberEnumerator.Current.Value;
                // The player is skipped because the player's own city has a separate tag.
                if (member.uid == PlayerData.inst.uid)
                    continue;
                var cityData = DBManager.inst.DB_City.GetByUid(member.uid);
                if (cityData != null)
                {
                    if (cityData.cityLocation.K == CurrentKXY.K)
                    {
                        switch ((LegacyRank)member.title)
                        {
                            case LegacyRank.chancellor: 
                            case LegacyRank.viceroy:
                                _TagAllianceLeaderPosition.gameObject.SetActive(true);
                                _TagAllianceLeaderPosition.transform.localPosition = ConvertCoordinateToTagPosition(cityData.cityLocation);
                                _TagAllianceLeaderPosition.SetData(cityData.cityLocation);
                                break;
                            default:
                                // Clones the hidden template beside it. The scale is reset because
                                // SetParent keeps world transforms by default.
                                var newMemberTag = GameObject.Instantiate(_TagAllianceMemberPosition.gameObject);
                                newMemberTag.transform.SetParent(_TagAllianceMemberPosition.transform.parent);
                                newMemberTag.SetActive(true);
                                newMemberTag.transform.localScale = Vector3.one;
                                newMemberTag.transform.localPosition = ConvertCoordinateToTagPosition(cityData.cityLocation);

                                PitMiniMapMaskItem script = newMemberTag.GetComponent<PitMiniMapMaskItem>();
                                script.SetData(cityData.cityLocation);
                                _AllAllianceMemeberTag.Add(newMemberTag);
                                break;
                        }
                    }
                }
            }
        }
    }

    private void UpdatePlayerPositionTag()
    {
        // ConvertCoordinateToTagPosition ignores K, so this tag is placed by X and Y alone.
        _TagPlayerCity.transform.localPosition = ConvertCoordinateToTagPosition(PlayerData.inst.CityData.Location);
        _TagPlayerCity.SetData(PlayerData.inst.CityData.Location);
    }

    private void UpdateCurrentPositionTag()
    {
        var kxy = PVPSystem.Instance.Map.CurrentKXY;
        _TagCurrentPosition.transform.localPosition = ConvertCoordinateToTagPosition(kxy);
    }

    IEnumerator MoveCurrentPositionToTheCenter(float animationTime = 0, float targetScale = 1, Action callback = null)
    {
        _MovingToTargetPosition = true;
        var centerLocalPosition = Vector3.zero;
        // Negating the scaled tag position moves the scroll view so the tag sits at the panel
        // center. For example, a tag at (100,-40) with scale 1.5 gives (-150,60) before clamping.
        var offset = centerLocalPosition - targetScale * (_TagCurrentPosition.transform.localPosition);
        var bounds = _ScrollView.bounds;
        // Each axis is clamped between limits built from the scaled content bounds and half the
        // panel width or height.
        offset.x = Mathf.Clamp(offset.x, targetScale * bounds.min.x + targetScale * _ScrollView.panel.width / 2, targetScale * bounds.max.x - _ScrollView.panel.width / 2);
        offset.y = Mathf.Clamp(offset.y, targetScale * bounds.min.y + _ScrollView.panel.height / 2, targetScale * bounds.max.y - _ScrollView.panel.height / 2);
        // The default animationTime of 0 still takes the tween path, since 0 >= 0; only a negative
        // time sets the position directly.
        if (animationTime >= 0)
        {
            var moveTweenParam = new Hashtable();
            moveTweenParam.Add("position", offset);
            moveTweenParam.Add("time", animationTime);
            moveTweenParam.Add("islocal", true);
            moveTweenParam.Add("easetype", iTween.EaseType.linear);
            iTween.MoveTo(_ScrollView.gameObject, moveTweenParam);
            var scaleTweenParam = new Hashtable();
            scaleTweenParam.Add("scale", targetScale * Vector3.one);
            scaleTweenParam.Add("time", animationTime);
            scaleTweenParam.Add("islocal", true);
            scaleTweenParam.Add("easetype", iTween.EaseType.linear);
            iTween.ScaleTo(_ScrollView.gameObject, scaleTweenParam);
            // Waits out the tweens so that the flag clears and the callback runs only after the
            // animation ends.
            yield return new WaitForSeconds(animationTime);
        }
        else
        {
            _ScrollView.transform.localPosition = offset;
        }
        _MovingToTargetPosition = false;
        if (callback != null)
            callback();
    }

    private Vector3 ConvertCoordinateToTagPosition(Coordinate coordinate)
    {
        Coordinate topLeftCoordinate = TopLeftWorldCoordianate;
        topLeftCoordinate.X = topLeftCoordinate.Y = 0;
        // Example: 500 tiles across a 1000 px texture; X=250 gives 0.5, so x = -500 + 500 = 0. Y
        // is inverted, so tile Y=0 maps to the top edge at +height/2.
        var offsetWidthPercentage = (float)(coordinate.X - topLeftCoordinate.X) / (float)KingdomWidth;
        var offsetHeightPercentage = 1 - (float)(coordinate.Y - topLeftCoordinate.Y) / (float)KingdomHeight;
        return new Vector3(-_TextureMap.width / 2 + offsetWidthPercentage * _TextureMap.width,
                            -_TextureMap.height / 2 + offsetHeightPercentage * _TextureMap.height);
    }

    public void OnToggleShowAllianceValueChanged()
    {
        _ShowAllianceMember = _ToggleShowAlliance.value;
        // Shows the alliance root and rebuilds the member tags, or clears them when the toggle is
        // off.
        _RootAlliance.SetActive(_ShowAllianceMember);
        UpdateAllianceMemberTag(_ShowAllianceMember);
    }

    public void OnToggleShowResourceLevelValueChanged()
    {
        _ShowResourceLevel = _ToggleShowresourceLevel.value;
        _RootResourceLevel.SetActive(_ShowResourceLevel);
    }

    public void OnButtonWorldClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnMapPressed()
    {
        if (_MovingToTargetPosition)
            return;
        var ui3DCamera = UIManager.inst.ui2DCamera;
        // The touch point goes to world space through the UI camera, then into the texture's local
        // space. It is shifted so the origin is the bottom-left corner and divided by the texture
        // size into fractions.
        var MousePosition = ui3DCamera.ScreenToWorldPoint(new Vector3(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y));
        var interactPointInTextureMapLocalCoordinate = _TextureMap.transform.worldToLocalMatrix.MultiplyPoint(MousePosition);
        var offsetInMapCoordinate = interactPointInTextureMapLocalCoordinate - new Vector3(-_TextureMap.width / 2f, -_TextureMap.height / 2f, 0f);
        var coordinateWidthPercentage = new Vector2(offsetInMapCoordinate.x / _TextureMap.width, offsetInMapCoordinate.y / _TextureMap.height);
        // Presses on the texture edge or outside it are ignored.
        if (coordinateWidthPercentage.x <= 0 || coordinateWidthPercentage.y <= 0 || coordinateWidthPercentage.x >= 1 || coordinateWidthPercentage.y >= 1)
            return;

        Coordinate clickedCoordinate;
        var topLeftCoordinate = TopLeftWorldCoordianate;
        clickedCoordinate.K = CurrentKXY.K;
        // Inverts ConvertCoordinateToTagPosition with truncation. Fractions (0.5, 0.25) on a
        // 500×500 kingdom give X=250 and Y=(int)(0.75×500)=375.
        clickedCoordinate.X = topLeftCoordinate.X + (int)(coordinateWidthPercentage.x * KingdomWidth);
        clickedCoordinate.Y = topLeftCoordinate.Y + (int)((1 - coordinateWidthPercentage.y) * KingdomHeight);
        // The current-position tag moves to the pressed spot first so that the coroutine centers
        // on it.
        _TagCurrentPosition.transform.localPosition = ConvertCoordinateToTagPosition(clickedCoordinate);

        // After the pan and zoom finish, the world map moves to the tile and the popup closes.
        StartCoroutine(MoveCurrentPositionToTheCenter(_MoveAnimationTime, _MoveAnimationScale, () => {
            PVPSystem.Instance.Map.GotoLocation(clickedCoordinate, false);
            UIManager.inst.ClosePopup(ID);
        }));
    }


}
