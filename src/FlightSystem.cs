/*
 * On disable, destroys any bird instance through PrefabManagerEx, but only while that manager is
 * alive, and resets the timer to zero.
 */
using UnityEngine;
using UI;

public class FlightSystem : MonoBehaviour
{
    public GameObject m_BirdPrefab;
    GameObject m_BirdInstance;
    float m_Timer;

    private void OnDisable()
    {
        DestroyModel();
        m_Timer = 0;
    }

    private void DestroyModel()
    {
        if (m_BirdInstance != null && PrefabManagerEx.IsAlive)
        {
            PrefabManagerEx.Instance.Destroy(m_BirdInstance);
            m_BirdInstance = null;
        }
    }
}
