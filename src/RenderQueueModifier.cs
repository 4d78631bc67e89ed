/*
 * Keeps this object's child renderers drawing just in front of or just behind an NGUI widget by
 * setting their render queue to one above or one below the widget's draw call. Update does this
 * every frame on per-renderer materials; in the editor, the m_updateInScene toggle applies it once
 * to shared materials.
 */
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
    public enum RenderType
    {
        FRONT,
        BACK
    }

    public UIWidget m_target;
    public RenderType m_type;

    public bool m_updateInScene;
    /// <summary>
    /// Collected once in Start; renderers added later are not updated.
    /// </summary>
    private Renderer[] _renderers;

    /// <summary>
    /// The last queue applied, so materials are only touched when the value changes; reset to 0 to
    /// force a write.
    /// </summary>
    private int _lastQueue;

    void Start()
    {
        _renderers = GetComponentsInChildren<Renderer>();
    }

    void OnDrawGizmos()
    {
        if (m_updateInScene)
        {
            _lastQueue = 0;
            _renderers = GetComponentsInChildren<Renderer>();

            // Turned off right away, so each toggle in the inspector applies the order only once.
            m_updateInScene = false;

            UpdateRenderOrder(true);
        }
    }

    void UpdateRenderOrder(bool editMode)
    {
        if(m_target == null || m_target.drawCall == null) {
            return;
        }

        int queue = m_target.drawCall.renderQueue;
        // With the widget's queue at 3000, FRONT gives 3001 and BACK gives 2999.
        queue += (m_type == RenderType.FRONT) ? 1 : -1;
        if (_lastQueue != queue)
        {
            _lastQueue = queue;

            foreach (var r in _renderers)
            {
                if (!editMode)
                {
                    // At runtime, .material gives each renderer its own material, so shared assets
                    // are left alone; the edit-mode path writes sharedMaterial instead.
                    r.material.renderQueue = _lastQueue;
                }
                else
                {
                    r.sharedMaterial.renderQueue = _lastQueue;
                }
            }
        }
    }

    void Update()
    {
        UpdateRenderOrder(false);
    }
}
