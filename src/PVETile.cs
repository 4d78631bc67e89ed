/*
 * A tile component stores the sorting-layer calculator and tile data it is given and applies them
 * on its next Update to the child SpriteRenderers and construction controllers found at Start.
 * Each setter only stores its value and raises a dirty flag, so several calls within one frame
 * lead to a single application. OnFinalize clears the stored calculator and data so the tile can
 * be reused.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = DebugEx;

public class PVETile : MonoBehaviour, IRecycle
{
    [SerializeField]
    bool m_Centered;

    [SerializeField]
    int m_SizeX = 1;
    [SerializeField]
    int m_SizeY = 1;

    ISortingLayerCalculator m_SortingLayerCalculator;
    bool m_SortingLayerChanged = false;

    List<SpriteRenderer> m_SpriteRenderers = new List<SpriteRenderer>();
    List<IConstructionController> m_Constructions = new List<IConstructionController>();

    TileData m_TileData;
    bool m_TileDataChanged = false;

    #region Override Methods

    private void Start()
    {
        // Includes inactive children. The lists are filled only once, so children added later
        // never receive sorting layers or tile data.
        GetComponentsInChildren<SpriteRenderer>(true, m_SpriteRenderers);
        GetComponentsInChildren<IConstructionController>(true, m_Constructions);
    }

    public ISortingLayerCalculator calculator { get { return m_SortingLayerCalculator; } }

    public virtual void SetSortingLayerID(ISortingLayerCalculator calculator)
    {
        m_SortingLayerCalculator = calculator;
        m_SortingLayerChanged = true;
    }

    public void UpdateUI(TileData tileData)
    {
        m_TileData = tileData;
        m_TileDataChanged = true;
    }

    protected virtual void UpdateSortingLayer()
    {
        if (!m_SortingLayerChanged) return;

        m_SortingLayerChanged = false;
        // A null calculator passed to SetSortingLayerID throws here on the next Update.
        var sortingLayerID = calculator.GetSortingLayerID();
        for (int i = 0, imax = m_SpriteRenderers.Count; i < imax; i++)
        {
            m_SpriteRenderers[i].sortingLayerID = sortingLayerID;
        }

        for (int i = 0, imax = m_Constructions.Count; i < imax; i++)
        {
            m_Constructions[i].SetSortingLayerID(sortingLayerID);
        }
    }

    private void InternalUpdateUI()
    {
        if (!m_TileDataChanged) return;

        // The flag clears even when the data is null, so a null tile skips the constructions until
        // UpdateUI is called again.
        m_TileDataChanged = false;

        if (m_TileData == null) return;

        for (int i = 0, imax = m_Constructions.Count; i < imax; i++)
        {
            m_Constructions[i].UpdateUI(m_TileData);
        }
    }

    void Update()
    {
        InternalUpdateUI();
        UpdateSortingLayer();
    }
    #endregion

    public int xSize { get { return m_SizeX; } }
    public int ySize { get { return m_SizeY; } }
    public bool IsCenter { get { return m_Centered; } }

    #region IRecyclable

    // Ideal function to implement object pool.
    public virtual void OnInitialize()
    {
    }

    // May invoke when you destroy a instance.
    public virtual void OnFinalize()
    {
        // With the calculator and its flag dropped, a reused tile leaves its renderers alone until
        // SetSortingLayerID is called again.
        m_SortingLayerCalculator = null;
        m_SortingLayerChanged = false;

        m_TileData = null;
    }
    #endregion
}
