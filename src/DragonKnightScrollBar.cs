/*
 * Animates a sprite mesh's width toward a fraction of a maximum width. SetProgress stores a
 * clamped fraction and marks it dirty. Update then tweens from the current width to the new target
 * after a delay and calls OnTweenFinished on arrival, while SetWidth switches the fill type by
 * width.
 */
using System;
using UnityEngine;

public class DragonKnightScrollBar : MonoBehaviour
{
    public System.Action OnTweenFinished;

    [SerializeField] private UISpriteMesh _spriteMesh;
    [SerializeField] private int _minWidth;
    [SerializeField] private int _maxWidth = 100;
    [SerializeField] private int _threshold;

    [SerializeField] private float _duration = 0.1f;
    [SerializeField] private float _delay = 0.5f;
    private bool _dirty;
    private bool _tween;
    private float _progress = 1;
    private float _start;
    private int _sourceWidth;
    private int _targetWidth;

    void Start()
    {
        // Starts dirty, so the initial progress of 1 tweens the bar to full width.
        _dirty = true;
    }
    
    void Update()
    {
        if (!_spriteMesh)
        {
            return;
        }

        float time = Time.realtimeSinceStartup;
        if (_dirty)
        {
            _dirty = false;
            _sourceWidth = _spriteMesh.width;
            // The target is progress times the maximum width, never below the minimum. For
            // example, 0.05 of 100 with a minimum of 10 gives 10.
            _targetWidth = Mathf.Max((int)(_progress*_maxWidth), _minWidth);
            _tween = true;
            _start = time;
        }

        if (_tween)
        {
            // Uses real elapsed time scaled by the current timeScale, so a timeScale of 0 holds
            // the tween.
            float allTime = (time - _start)*Time.timeScale;
            if (allTime > _delay)
            {
                allTime -= _delay;
                // A zero or negative duration snaps to the target once the delay has passed.
                // Example: going from 100 to 40 with 0.55 elapsed, a 0.5 delay and a 0.1 duration
                // gives 0.5 and a width of 70.
                float delat = _duration <= 0 ? 1.0f : allTime/_duration;
                if (delat >= 1.0f)
                {
                    _tween = false;
                    SetWidth(_targetWidth);
                    if (OnTweenFinished != null)
                    {
                        OnTweenFinished();
                    }
                }
                else
                {
                    float pixel = _sourceWidth + delat*(_targetWidth - _sourceWidth);
                    SetWidth((int)pixel);
                }
            }
        }
    }

    private void SetWidth(int width)
    {
        if (_spriteMesh)
        {
            _spriteMesh.width = width;
            // Widths at or below the threshold draw Simple; wider ones draw Sliced.
            if (_spriteMesh.width <= _threshold)
            {
                _spriteMesh.fillType = UISpriteMesh.FillType.Simple;
            }
            else
            {
                _spriteMesh.fillType = UISpriteMesh.FillType.Sliced;
            }
        }
    }

    public void SetProgress(float progress)
    {
        progress = Mathf.Clamp(progress, 0f, 1f);
        // A value that is unchanged after clamping doesn't restart the tween.
        if (_progress != progress)
        {
            _progress = progress;
            _dirty = true;
        }
    }

    public float GetProgress()
    {
        return _progress;
    }

    public void Reset()
    {
        // Sets the width at once, without touching progress or a running tween.
        this.SetWidth(this._maxWidth);
    }
}
