/*
 * Plays lists of sprite frames on a SpriteRenderer at a fixed frame rate, starting with the first
 * animation in the list. A looping animation wraps to frame 0; any other animation holds on its
 * last frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleSpriteAnimator : MonoBehaviour
{
    [System.Serializable]
    public class Animation
    {
        public string name;
        public int fps;
        public bool loop;
        public List<Sprite> frames = new List<Sprite>();
    }

    public SpriteRenderer spriteRenderer;
    public List<SimpleSpriteAnimator.Animation> animations = new List<SimpleSpriteAnimator.Animation>();
    private float timer = 0;
    public int currentFrame { get; private set; }
    private bool needUpdateDelay = false;
    private Animation currentAnimation;
    private float delay;

    /// <summary>
    /// Requires at least one animation. The first frame is shown immediately only when the renderer
    /// had to be looked up here.
    /// </summary>
    void Start()
    {
        currentAnimation = animations[0];
        UpdateDelay(currentAnimation);
        if (!spriteRenderer)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = currentAnimation.frames[0];
        }
    }

    void Update()
    {
        if (needUpdateDelay)
        {
            UpdateDelay(currentAnimation);
        }
        // At most one frame is advanced per Update, and leftover time carries over. At 10 fps the
        // delay is 0.1 s, so a timer of 0.13 leaves 0.03 after advancing. With fps 0 the delay is
        // infinite and frames never advance.
        if (timer < delay)
        {
            timer += Time.deltaTime;
            return;
        }
        timer -= delay;
        NextFrame(currentAnimation);
        spriteRenderer.sprite = currentAnimation.frames[currentFrame];
    }

    private void UpdateDelay(Animation animation)
    {
        delay = (float)1 / (float)animation.fps;
        needUpdateDelay = false;
    }

    private void NextFrame(Animation animation)
    {
        currentFrame++;
        if (currentFrame >= animation.frames.Count)
        {
            if (animation.loop)
            {
                currentFrame = 0;
            }
            else
            {
                currentFrame = animation.frames.Count - 1;
            }
        }
    }

}
