/*
 * Shows a one-line toast with an optional button. Show fills the labels and runs one AnimateIn
 * coroutine that widens and fades in the background, fades in the text, holds, fades out and
 * hides. _CR tracks that coroutine so a new Show or Hide can stop it, and the stored close
 * callback runs at most once per Show.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;

public class Toast : MonoBehaviour
{
	public int _backgroundWidth = 2730;
	public UISprite background;
	public UILabel label;
	public UILabel buttonLabel;
	Action _onClose;
	Action _onButtonPressed;
	private bool _enabled = true;

	public bool Enabled
	{
		get { return _enabled; }
		set
		{
			_enabled = value;
			if (!_enabled)
				Hide();
		}
	}


  public void Show(string toastText, Action onClose=null, float secondsToShow = 4.0f, bool onlyOne = true)
	{
		Show(toastText, onClose, string.Empty, null, secondsToShow, onlyOne);
   }

    public void Show(string toastText, Action onClose, string buttonText, Action onButtonPressed, float secondsToShow = 4.0f, bool onlyOne = true)
    {
        if (!_enabled)
            return;

		if (onlyOne)
		{
			// With onlyOne a visible toast wins and the new text is dropped.
			if(background.gameObject.activeSelf)
				return;
		}

        _onClose = onClose;
	    _onButtonPressed = onButtonPressed;

	    label.text = toastText;
	    buttonLabel.text = buttonText;

        label.alpha = 0.0f;

        // Activated before StartCoroutine, since Unity can't run a coroutine on an inactive
        // object.
        gameObject.SetActive(true);

        if (_CR != null)
            StopCoroutine(_CR);
        _CR = null;
        StartCoroutine(_CR = AnimateIn( secondsToShow));
    }

    public void Hide()
    {
        background.gameObject.SetActive(false);
        gameObject.SetActive(false);

        if (_CR != null)
			StopCoroutine(_CR);
        _CR = null;

        // The callback is cleared before it runs, so an onClose that calls Show keeps its new
        // callback and a second Hide does nothing more.
        Action onClose = _onClose;
        _onClose = null;
        if (onClose != null)
            onClose();
    }

	public void OnButtonPressed()
	{
		if (_onButtonPressed != null)
			_onButtonPressed();
		Hide();
	}

	IEnumerator _CR;
    /// <summary>
    /// A secondsToShow of zero waits float.MaxValue seconds, so the toast stays up until Hide.
    /// </summary>
    IEnumerator AnimateIn(float secondsToShow)
    {
        background.gameObject.SetActive(true);

        // Animate Background in
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * 3.0f)
        {
            // t grows three times faster than time, so each fade takes about a third of a second;
            // at t = 0.5 the width is 1365 of 2730.
            background.alpha = Mathf.Lerp(0.0f, 1.0f, t);
			background.width = (int)Mathf.Lerp(0, _backgroundWidth, t);
			yield return null;
        }
        background.alpha = 1.0f;
	    background.width = _backgroundWidth;

        // Animate Text In
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * 3.0f)
        {
            label.alpha = Mathf.Lerp(0.0f, 1.0f, t);
			yield return null;
        }
        background.alpha = 1.0f;
        label.alpha = 1.0f;

		// Wait awhile
        yield return new WaitForSeconds(secondsToShow == 0 ? float.MaxValue : secondsToShow);

        // Animate Background Out
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * 3.0f)
        {
            background.alpha = Mathf.Lerp(1.0f, 0.0f, t);
			yield return null;
        }

        // Hide the background and text boxes
        background.gameObject.SetActive(false);
        gameObject.SetActive(false);
        _CR = null;

        Action onClose = _onClose;
        _onClose = null;
        if (onClose != null)
            onClose();
    }
}
