/*
 * Plays sound clips by asset path on this GameObject, caching loaded clips by path and giving each
 * playback its own AudioSource component. Play returns the new source so the caller can stop it.
 * Update stops and destroys sources that have finished or been destroyed, and StopAll removes them
 * all at once.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Only clips that loaded are cached; a failed path is loaded again and logged on every Play.
    /// </summary>
    private Dictionary<string, AudioClip> _audioClipCache = new Dictionary<string, AudioClip>();
    private List<AudioSource> _audioSourceCache = new List<AudioSource>();
    
    /// <summary>
    /// Scratch list so Update can collect sources first and remove them afterwards, without
    /// shrinking _audioSourceCache while indexing through it.
    /// </summary>
    private BetterList<AudioSource> _toBeRemoved = new BetterList<AudioSource>();
	
    public AudioSource Play(string uri, bool loop)
    {
        if (SettingManager.Instance.IsSFXOff == true)
        {
            //Do not play if sound is disabled
            return null;
        }

        AudioClip audioClip;
        if (!_audioClipCache.TryGetValue(uri, out audioClip))
        {
            audioClip = AssetManager.Instance.HandyLoad(uri) as AudioClip;
            if (audioClip)
            {
                _audioClipCache.Add(uri, audioClip);
            }
            else
            {
                D.error("Can not find sound file: {0}", uri);
            }
        }

        if (audioClip)
        {
            // A new component per call lets overlapping sounds play independently.
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = audioClip;
            audioSource.loop = loop;
            audioSource.Play();

            _audioSourceCache.Add(audioSource);

            return audioSource;
        }
        
        return null;
    }
    
    public void Stop(AudioSource source)
    {
        // Only sources this player tracks are stopped and destroyed; an already destroyed entry is
        // just dropped from the list.
        if (_audioSourceCache.Remove(source) && source)
        {
            source.Stop();
            
            Destroy(source);
        }
    }
    
    public void StopAll()
    {
        for (int i = _audioSourceCache.Count, j = 0; j < i; j++)
        {
            AudioSource audioSource = _audioSourceCache[j];
            if (audioSource)
            {
                audioSource.Stop();
                Destroy(audioSource);
            }
        }
        
        _audioSourceCache.Clear();
    }

    /// <summary>
    /// Drops the cached clip references only; sources already playing keep their clips.
    /// </summary>
    public void ClearAudioClipCache()
    {
        _audioClipCache.Clear();
    }    
    
    void Update()
    {
        for (int i = _audioSourceCache.Count, j = 0; j < i; j++)
        {
            AudioSource audioSource = _audioSourceCache[j];
            // A looping source keeps playing, so Update reclaims it only once it is stopped or
            // destroyed.
            if (!audioSource)
            {
                _toBeRemoved.Add(audioSource);
            }
            else if (!audioSource.isPlaying)
            {
                _toBeRemoved.Add(audioSource);
            }
        }
        
        for (int i = _toBeRemoved.size, j = 0; j < i; j++)
        {
            Stop(_toBeRemoved[j]);
        }
        
        _toBeRemoved.Clear();
    }
}
