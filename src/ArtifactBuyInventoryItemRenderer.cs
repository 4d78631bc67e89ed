/*
 * One tappable cell in the purchased-artifact list: it holds a purchased index and its
 * ArtifactLimitedData, draws frame and icon from config, and shows an equipped marker and a
 * selection highlight. SetData and RefreshUI(true) redraw it through UpdateUI, while a press turns
 * the highlight on and reports the index to the owning dialog through onArtifactPressed.
 */
using System;
using UnityEngine;
using DB;

public class ArtifactBuyInventoryItemRenderer : MonoBehaviour
{
    public UITexture artifactFrame;
    public UITexture artifactTexture;
    public GameObject artifactSelectedNode;
    public GameObject artifactEquipStatusNode;

    public Action<int> onArtifactPressed;
    public Action<int> onArtifactFinished;

    private int _purchasedIndex;
    private ArtifactLimitedData _artifactLimitedData;
    /// <summary>
    /// Purchased index the owner wants highlighted; -1 means no explicit highlight, in which case
    /// an equipped cell highlights itself.
    /// </summary>
    private int _defaultHighlightIndex;

    public ArtifactLimitedData CurrentArtifactLimitedData
    {
        get { return _artifactLimitedData; }
    }

    public void SetData(int purchasedIndex, ArtifactLimitedData artifactLimitedData, int highlightIndex = -1)
    {
        _purchasedIndex = purchasedIndex;
        _artifactLimitedData = artifactLimitedData;
        _defaultHighlightIndex = highlightIndex;
        UpdateUI();
    }

    /// <summary>
    /// Without forceRefresh this only clears the highlight and stores the new highlight index; with
    /// it, the data is reloaded from city data by purchased index and the cell is redrawn.
    /// </summary>
    public void RefreshUI(bool forceRefresh = false, int highlightIndex = -1)
    {
        NGUITools.SetActive(artifactSelectedNode, false);
        _defaultHighlightIndex = highlightIndex;
        if (forceRefresh)
        {
            _artifactLimitedData = PlayerData.inst.playerCityData.GetArtifactLimitedDataByPurchasedId(_purchasedIndex);
            UpdateUI();
        }
    }

    public void OnArtifactPressed()
    {
        NGUITools.SetActive(artifactSelectedNode, true);
        if (onArtifactPressed != null)
        {
            onArtifactPressed(_purchasedIndex);
        }
        // Reset after the press, so later redraws fall back to the equip-status rule instead of
        // the earlier highlight.
        _defaultHighlightIndex = -1;
    }

    private void UpdateUI()
    {
        NGUITools.SetActive(artifactSelectedNode, false);
        NGUITools.SetActive(artifactEquipStatusNode, false);

        // With no data, both markers stay hidden and the textures are left as they were.
        if (_artifactLimitedData == null)
        {
            return;
        }
        
        ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(_artifactLimitedData.ArtifactId);
        if (artifactInfo != null)
        {
            if (artifactFrame.mainTexture == null || artifactFrame.mainTexture.name != artifactInfo.TimeLimitedArtifactFrameIcon)
            {
                BuilderFactory.Instance.HandyBuild(artifactFrame, artifactInfo.TimeLimitedArtifactFramePath, null);
            }
            if (artifactTexture.mainTexture == null || artifactTexture.mainTexture.name != artifactInfo.icon)
            {
                BuilderFactory.Instance.HandyBuild(artifactTexture, artifactInfo.ImagePath, null);
            }
        }

        DB.HeroData heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
        if (heroData != null && heroData.IsArtifactLimitedEquiped(_purchasedIndex))
        {
            NGUITools.SetActive(artifactEquipStatusNode, true);
            // Example: an equipped cell with index 5 highlights when the highlight index is -1 or
            // 5, but not when 7 is picked; an unequipped cell highlights only on an exact match.
            NGUITools.SetActive(artifactSelectedNode, _defaultHighlightIndex < 0 || _defaultHighlightIndex == _purchasedIndex);
        }
        else
        {
            NGUITools.SetActive(artifactSelectedNode, _defaultHighlightIndex == _purchasedIndex);
        }
    }
}
