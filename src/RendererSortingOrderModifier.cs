/*
 * Applies one sorting order to every renderer found under this object when Start runs, in edit
 * mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RendererSortingOrderModifier : MonoBehaviour
{
    [SerializeField]
    private int m_SortingOrder = 0;

    private Renderer[] m_Renderers;
    /// <summary>
    /// Starts at int.MinValue, so the first Update applies the order unless the order is itself
    /// int.MinValue.
    /// </summary>
    private int m_LastSortingOrder = int.MinValue;

    public int SortingOrder
    {
        get { return m_SortingOrder; }
        set { m_SortingOrder = value; }
    }

    private void Start()
    {
        m_Renderers = GetComponentsInChildren<Renderer>();
    }

    /// <summary>
    /// Writes to the renderers only when the order differs from the last applied value.
    /// </summary>
    private void Update()
    {
        if (m_LastSortingOrder != m_SortingOrder)
        {
            m_LastSortingOrder = m_SortingOrder;

            int length = m_Renderers.Length;
            for (int i = 0; i < length; i++)
            {
                m_Renderers[i].sortingOrder = m_SortingOrder;
            }
        }
    }
}
