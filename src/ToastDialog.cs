/*
 * Contract for queued toasts: ToastManager calls Init, SeedData, then Play or FastPlay, and polls
 * isplaying and played to detect the end.
 */
using UnityEngine;

public abstract class ToastDialog : MonoBehaviour
{
    [HideInInspector]
    public bool isplaying;
    [HideInInspector]
    public bool played;

    public abstract void SeedData(object args);
    public abstract void Play();

    public virtual void Init()
    {
        this.isplaying = false;
        this.played = false;
    }
    public virtual void Interrupted()
    {
    }
    public virtual void FastPlay()
    {
        this.Play();
    }
}
