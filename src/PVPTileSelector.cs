/*
 * Restarts the selector's Animator playback once, when the object starts.
 */
using UnityEngine;

public class PVPTileSelector : MonoBehaviour
{
    public Animator m_Animator;

    // Use this for initialization
    void Start()
    {
        m_Animator.StopPlayback();
        m_Animator.StartPlayback();
    }
}
