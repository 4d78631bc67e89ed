/*
 * Flashes or dims the RGB of every SpriteRenderer under this object, keeping alpha. Twinkle
 * gathers the renderers and chooses a mode. ONCE halves RGB for 0.2 s and then removes the
 * component. LOOP lets a coroutine swap a per-frame multiplier that Update applies. DARK
 * multiplies RGB by 0.2 once. Reset restores RGB to 1 and also runs on destroy.
 */
using UnityEngine;
using System.Collections;

public class Twinkler : MonoBehaviour
{
    public enum Mode
    {
        LOOP,
        ONCE,
        DARK
    }

    public float fadetime = 0.5f;
    public float fadefactor = 0.98f;

    private float curFF = 0;
    private SpriteRenderer[] srs;
    private bool canLoop = false;
    private bool needReGet = false;

    private Mode _mode;
    public Mode CurrentMode
    {
        get
        {
            return _mode;
        }
    }
    public void Twinkle(Mode mode = Mode.ONCE)
    {
        this._mode = mode;
        srs = GetComponentsInChildren<SpriteRenderer>();
        if (mode == Mode.ONCE)
        {
            StartCoroutine(TwinkleOnce());
        }
        else if (mode == Mode.LOOP)
        {
            StartCoroutine(TwinkleLoop());
        }
        else if (mode == Mode.DARK)
        {
            TwinkleDark();
        }
    }

    /// <summary>
    /// Alternates the multiplier every fadetime seconds. At 0.98 over 30 frames, colors fall to
    /// about 0.55 of their value, then rise by 1/0.98 per frame, so the size of the swing depends
    /// on frame rate.
    /// </summary>
    private IEnumerator TwinkleLoop()
    {
        canLoop = true;
        while (true)
        {
            curFF = fadefactor;
            yield return new WaitForSeconds(fadetime);
            curFF = 1 / fadefactor;
            yield return new WaitForSeconds(fadetime);
        }
        
    }

    void Update()
    {
        if (canLoop && srs != null)
        {
            foreach (SpriteRenderer sr in srs)
            {
                // A destroyed child renderer compares equal to null; the list is then re-fetched
                // and all colors are reset to full RGB.
                if (null == sr)
                {
                    needReGet = true;
                    break;
                }
                    
                Color c = sr.color;
                c.r *= curFF;
                c.g *= curFF;
                c.b *= curFF;
                sr.color = c;
            }

            if (needReGet)
            {
                needReGet = false;
                srs = GetComponentsInChildren<SpriteRenderer>();
                Reset();
            }
        }
    }

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is added or reset.
    /// </summary>
    void Reset()
    {
        if (srs != null)
        {
            foreach (SpriteRenderer sr in srs)
            {
                if (null == sr)
                    continue;
                Color c = sr.color;
                c.r = 1;
                c.g = 1;
                c.b = 1;
                sr.color = c;
            }
        }
    }

    void OnDestroy()
    {
        Reset();
    }

    IEnumerator TwinkleOnce()
    {
        foreach (SpriteRenderer sr in srs)
        {
            Color c = sr.color;
            c.r *= 0.5f;
            c.g *= 0.5f;
            c.b *= 0.5f;
            sr.color = c;
        }
        yield return new WaitForSeconds(0.2f);
        foreach (SpriteRenderer sr in srs)
        {
            Color c = sr.color;
            c.r *= 2f;
            c.g *= 2f;
            c.b *= 2f;
            sr.color = c;
        }
        // Destroying the component triggers OnDestroy, whose Reset sets RGB to 1.
        Destroy(this);
    }

    void TwinkleDark()
    {
        foreach (SpriteRenderer sr in srs)
        {
            Color c = sr.color;
            c.r *= 0.2f;
            c.g *= 0.2f;
            c.b *= 0.2f;
            sr.color = c;
        }
    }
}
