using System;
using UnityEngine;

/// <summary>
/// The events hub's banner: shows the banners minIndex..maxIndex one at a time on its banner
/// item, moving on to the next every interval seconds while it plays and back to the first after
/// the last. OnItemInHandler fills the item for the index it shows.
/// </summary>
public class LoopAD : MonoBehaviour
{
    public ActivityADItem item;
    public float interval = 5f;

    [NonSerialized]
    public int minIndex;
    [NonSerialized]
    public int maxIndex;

    public Action<GameObject, int> OnItemInHandler;

    private int _index;
    private bool _playing;
    private float _elapsed;

    /// <summary>
    /// Shows the first banner and starts moving on.
    /// </summary>
    public void StartPlay()
    {
        _index = minIndex;
        _elapsed = 0f;
        _playing = true;
        ShowCurrent();
    }

    public void Stop()
    {
        _playing = false;
        _elapsed = 0f;
    }

    /// <summary>
    /// Moves on again from the banner shown.
    /// </summary>
    public void Resume()
    {
        _elapsed = 0f;
        _playing = true;
    }

    /// <summary>
    /// Shows that banner and stays on it until Resume; an index out of range only stops.
    /// </summary>
    public void SetSelected(int index)
    {
        Stop();
        if (index < minIndex || index > maxIndex)
            return;
        _index = index;
        ShowCurrent();
    }

    private void Update()
    {
        if (!_playing || maxIndex <= minIndex)
            return;
        _elapsed += Time.deltaTime;
        if (_elapsed < interval)
            return;
        _elapsed = 0f;
        _index = _index >= maxIndex || _index < minIndex ? minIndex : _index + 1;
        ShowCurrent();
    }

    private void ShowCurrent()
    {
        if (item == null || maxIndex < minIndex || OnItemInHandler == null)
            return;
        OnItemInHandler(item.gameObject, _index);
    }
}
