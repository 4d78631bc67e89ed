/*
 * Shows a buff notice with its icon and name, then fades it in, holds it, fades it out and hides
 * the object. Play fills the widgets, re-lays out the table and restarts the single animation
 * coroutine, so a new call cuts off any tip that is still showing.
 */
using System.Collections;
using UnityEngine;

public class BuffTipItem : MonoBehaviour
{
    [SerializeField] private UIPanel _panelRoot = null;
    [SerializeField] private UITexture _textureBuffIcon = null;
    [SerializeField] private UILabel _labelBuffName = null;
    [SerializeField] private UITable _tableContainer = null;
    [SerializeField] private float _fadeInTime = 0.5f;
    [SerializeField] private float _fadeOutTime = 0.5f;
    [SerializeField] private float _showTime = 1.0f;

    public void Play(string iconPath, string buffName)
    {
        BuilderFactory.Instance.HandyBuild(_textureBuffIcon, iconPath);
        _labelBuffName.text = buffName;
        _tableContainer.repositionNow = true;
        _tableContainer.Reposition();

        // Stopping the running coroutine first makes a second Play restart the timing, instead of
        // letting the old coroutine hide the object partway through the new tip.
        StopAllCoroutines();
        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);
        StartCoroutine(AnimationCoroutine());
    }

    private IEnumerator AnimationCoroutine()
    {
        _panelRoot.alpha = 0;
        TweenAlpha.Begin(_panelRoot.gameObject, _fadeInTime, 1, 0);
        // The wait covers both the fade-in and the hold; with the defaults, 0.5 + 1.0 = 1.5
        // seconds pass before the fade-out starts.
        yield return new WaitForSeconds(_fadeInTime + _showTime);

        TweenAlpha.Begin(_panelRoot.gameObject, _fadeOutTime, 0, 0);
        yield return new WaitForSeconds(_fadeOutTime);

        gameObject.SetActive(false);
    }
}
