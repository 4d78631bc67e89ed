/*
 * Fades a logo in and reports once when hidden. Start makes the logo transparent, Show activates
 * it, restarts the alpha tween and stores the callback, and Hide deactivates it and calls the
 * callback.
 */
using UnityEngine;

public class LogoScreen : MonoBehaviour
{
    public UITexture m_Logo;
    public TweenAlpha m_TweenAlpha;
    private OnHidden m_OnHidden;

    public delegate void OnHidden();

    void Start()
    {
        if(m_Logo != null)
        {
            m_Logo.alpha = 0.0f;
        }
    }

    public void Show(OnHidden onHidden)
    {
        gameObject.SetActive(true);
        m_TweenAlpha.enabled = true;
        m_TweenAlpha.tweenFactor = 0;
        m_OnHidden = onHidden;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if(m_OnHidden != null)
        {
            // Clearing the callback before invoking it means it runs at most once per Show, even
            // if it calls Hide again.
            OnHidden onHidden = m_OnHidden;
            m_OnHidden = null;
            onHidden();
        }
    }
}
