/*
 * Advances the chosen animation by elapsed time each frame and writes the current frame to the
 * renderer, which is looked up on the same object when none is assigned. ForcePlay resets frame
 * and timer, so replaying the running animation restarts it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays named frame animations on a sprite renderer; ForcePlay starts one from its first frame.
/// Looping animations wrap around, the others hold their last frame.
/// </summary>
public class SpriteAnimator : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public List<SimpleSpriteAnimator.Animation> animations = new List<SimpleSpriteAnimator.Animation>();

    private SimpleSpriteAnimator.Animation _current;
    private int _frame;
    private float _timer;

    public void ForcePlay(string animationName)
    {
        // An unknown name gives null: Update then stops advancing and the renderer keeps its last
        // sprite.
        _current = animations.Find(a => a.name == animationName);
        _frame = 0;
        _timer = 0f;
        ShowFrame();
    }

    private void Update()
    {
        if (_current == null || _current.fps <= 0 || _current.frames.Count == 0)
        {
            return;
        }
        _timer += Time.deltaTime;
        float delay = 1f / _current.fps;
        // Catches up on slow frames: at 10 fps the delay is 0.1 s, so 0.25 s elapsed moves two
        // frames and keeps 0.05 s for the next update.
        while (_timer >= delay)
        {
            _timer -= delay;
            if (_frame + 1 < _current.frames.Count)
            {
                _frame++;
            }
            else if (_current.loop)
            {
                _frame = 0;
            }
        }
        ShowFrame();
    }

    private void ShowFrame()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        if (_current != null && spriteRenderer != null && _frame < _current.frames.Count)
        {
            spriteRenderer.sprite = _current.frames[_frame];
        }
    }
}
