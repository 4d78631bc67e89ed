/*
 * Forces one sorting layer name onto every renderer found under this object, in the editor as well
 * as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RendererSortingLayerIdModifier : MonoBehaviour
{
    [SerializeField]
    private string m_SortingLayerName = "Default";

    /// <summary>
    /// Filled once in Start, so renderers added later are not updated.
    /// </summary>
    private Renderer[] m_Renderers;

    public string SortingLayerName
    {
        get { return m_SortingLayerName; }
        set { m_SortingLayerName = value; }
    }

    private void Start()
    {
        m_Renderers = GetComponentsInChildren<Renderer>();
    }

    /// <summary>
    /// Reassigns the name every frame, so a change through SortingLayerName shows on the next
    /// update.
    /// </summary>
    private void Update()
    {
        int length = m_Renderers.Length;
        for (int i = 0; i < length; i++)
        {
            m_Renderers[i].sortingLayerName = m_SortingLayerName;
        }
    }
}
