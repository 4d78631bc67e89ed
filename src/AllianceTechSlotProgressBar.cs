/*
 * Draws a research progress bar of one to five segments, each SLIDER_STEP wide. Setting maxStep
 * resizes the background and shows the separators between segments. The blue bar tracks exact
 * progress, and the green bar fills only whole completed segments.
 */
using UnityEngine;
using System;

public class AllianceTechSlotProgressBar : MonoBehaviour
{

    [Serializable]
    public class Panel
    {
        public const int SLIDER_STEP = 380;
        public const int MAX_SLIDER_COUNT = 5;
        public const int SLIDER_BACKGROUND_OFFSET = 12;
        public UISprite background;
        public UISprite greenSlider;
        public UISprite blueSlider;
        public UISprite[] sliders = new UISprite[4];
    }

    [SerializeField]
    private Panel panel;
    private int _maxStep;
    public int maxStep
    {
        set
        {
            // The equality test runs before clamping, so an out-of-range value equal to nothing
            // stored still clamps and redraws.
            if (value == _maxStep)
            {
                return;
            }
            if (value < 1)
            {
                _maxStep = 1;
            }
            else if (value > 5)
            {
                _maxStep = 5;
            }
            else
            {
                _maxStep = value;
            }
            // Example: maxStep 3 gives a background width of 24 + 1140 = 1164, with separators 0
            // and 1 shown and 2 and 3 hidden.
            panel.background.width = (24) + 380 * _maxStep;

            for (int i = 0; i < _maxStep - 1; i++)
            {
                panel.sliders[i].gameObject.SetActive(true);
            }

            for (int i = _maxStep - 1; i < panel.sliders.Length; i++)
            {
                panel.sliders[i].gameObject.SetActive(false);
            }
            ResetProgress();
        }
        get
        {
            return _maxStep;
        }
    }

    private float _curProgress;
    public float curProgress
    {
        set
        {
            if (_curProgress == value)
            {
                return;
            }
            _curProgress = value;
            // Example: progress 0.5 with maxStep 3 makes the blue width 570 and curStep 1, so the
            // green width is 380.
            panel.blueSlider.width = (int)(_curProgress * maxStep * Panel.SLIDER_STEP);
            curStep = (int)(_curProgress * maxStep);
        }
        get
        {
            return _curProgress;
        }
    }

    private int _curStep;
    public int curStep
    {
        private set
        {
            _curStep = value;
            panel.greenSlider.width = _curStep * Panel.SLIDER_STEP;
        }
        get
        {
            return _curStep;
        }
    }

    public void ResetProgress()
    {
        panel.blueSlider.width = (int)(_curProgress * maxStep * Panel.SLIDER_STEP);
        curStep = (int)(_curProgress * maxStep);
    }
}
