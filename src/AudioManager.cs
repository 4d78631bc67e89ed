/*
 * Plays background music and sound effects for the scene's single manager. Each effect name gets
 * its own AudioSource component, kept in saPair until the sound ends or is stopped. Update
 * destroys finished sources every frame. Clips are loaded once through the audio config and cached
 * by name. The one BGM source loads its clip asynchronously and unloads the previous track's
 * asset. A settings-change handler stops music or restarts it from the remembered name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    const string sfxPath = "Audio/SFX/";
    const string bgmPath = "Audio/BGM/";

    /// <summary>
    /// Scratch list reused each frame by UpdateSounds, so no new list is allocated per frame.
    /// </summary>
    List<string> deleteSA = new List<string>();

    private AudioSource BGMAudioSource;

    //play sound fx audio source a audio source pair
    // source  <=> audio name 
    private Dictionary<string, AudioSource> saPair;
    /// <summary>
    /// Clips by sound name, filled on the first successful load in PlaySound.
    /// </summary>
    private FrequencyCache<AudioClip> audioCache;

    private static AudioManager _instance = null;

    /// <summary>
    /// Awake normally sets the instance. Before that, the lookup finds one in the scene, and it
    /// throws ArgumentException when there is none.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if ( _instance == null )
            {
                _instance = FindObjectOfType<AudioManager>();
                if ( null == _instance )
                    throw new ArgumentException( "lost of audio manager" );
            }
            return _instance;
        }
    }

    public bool IsEnabled
    {
        // Always reports true.
        get { return true; }
    }

    /// <summary>
    /// Last name passed to PlayBGM. It is stored even while music is off, so turning music back on
    /// can start it.
    /// </summary>
    private string musicName;

    [DevSetting( "Mute Sound" )]
    private static bool devMuteSound;

    #region Unity Life Cycle

    private void Awake()
    {
        _instance = this;
        BGMAudioSource = gameObject.GetComponent<AudioSource>();

        saPair = new Dictionary<string, AudioSource>( 2 );
        audioCache = new FrequencyCache<AudioClip>( 5, null );

        // Awake subscribes here, and Dispose removes the handler. Dispose is a plain method, not a
        // Unity callback, so it runs only when called.
        SettingManager.Instance.OnSettingChanged += OnSettingChangeHandler;
    }

    public void Dispose()
    {
        SettingManager.Instance.OnSettingChanged -= OnSettingChangeHandler;
    }

    private void OnSettingChangeHandler()
    {
        if ( SettingManager.Instance.IsMusicOff )
        {
            BGMAudioSource.Stop();
        }
        else
        {
            // When music is turned on, an existing clip resumes. If StopCurrentBGM cleared the
            // clip, the remembered track is reloaded instead.
            if ( !BGMAudioSource.isPlaying )
            {
                if ( BGMAudioSource.clip == null )
                {
                    if ( !string.IsNullOrEmpty( musicName ) )
                    {
                        PlayBGM( musicName );
                    }
                }
                else
                {
                    BGMAudioSource.Play();
                }
            }
        }
    }

    private void Update()
    {
        UpdateSounds();
    }

    private void UpdateSounds()
    {
        if ( saPair.Count == 0 )
            return;
        deleteSA.Clear();
        // Keys go into deleteSA first because a Dictionary cannot be changed while it is being
        // enumerated. Looping sources keep playing and stay until StopSound removes them.
        foreach ( var pair in saPair )
        {
            if ( !pair.Value.isPlaying )
            {
                GameObject.Destroy( pair.Value );
                deleteSA.Add( pair.Key );
            }
        }

        foreach ( string audioName in deleteSA )
        {
            saPair.Remove( audioName );
        }
    }

    #endregion

    #region Sound player

    /// <summary>
    /// 播放音效，不包括BGM
    /// </summary>
    public void StopAndPlaySound( string soundName )
    {
        // Stopping first removes the name from saPair, so PlaySound does not skip it as already
        // playing.
        StopSound( soundName );
        PlaySound( soundName );
    }
    public void PlaySound( string soundName, bool isLoop = false )
    {
        if ( SettingManager.Instance.IsSFXOff )
            return;

        // Only one source per name can play at a time, so a repeat call while the sound plays does
        // nothing.
        if ( saPair.ContainsKey( soundName ) )
            return;

        if ( ConfigManager.inst.DB_Audio == null )
            return;

        AudioClip audioClip = null;
        if ( !audioCache.TryGetObject( soundName, out audioClip ) )
        {
            var ad = ConfigManager.inst.DB_Audio.GetData( soundName );
            if ( ad == null )
            {
                return;
            }
            // A missing config entry or a failed load ends the call silently and caches nothing.
            audioClip = AssetManager.Instance.HandyLoad( ad.fullname ) as AudioClip;

            if ( audioClip == null )
            {
                return;
            }
            audioCache.AddObject( soundName, audioClip );
        }

        AudioSource audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = audioClip;
        audioSource.loop = isLoop;

        audioSource.Play();

        saPair.Add( soundName, audioSource );
    }

    public void StopSound( string soundName )
    {
        AudioSource audioSource = null;
        if ( saPair.TryGetValue( soundName, out audioSource ) )
        {
            audioSource.Stop();
            Destroy( saPair[soundName] );
            saPair.Remove( soundName );
        }
    }

    #endregion

    #region Music player

    public void PlayBGM( string bgmName )
    {
        // The name is recorded before the off check so OnSettingChangeHandler can play it later.
        musicName = bgmName;
        if ( SettingManager.Instance.IsMusicOff )
            return;

        if ( null == BGMAudioSource )
            throw new ArgumentException( "lost of audio source for bgm" );

        var ad = ConfigManager.inst.DB_Audio.GetData( bgmName );
        if ( ad == null )
        {
            return;
        }

        // In the callback, the new clip plays before the previous asset path is unloaded. oldBGM
        // then holds the path of this track for the next swap, and a failed load leaves everything
        // unchanged.
        AssetManager.Instance.LoadAsync( ad.fullname, ( obj, ret ) =>
        {
            if ( ret )
            {
                BGMAudioSource.clip = obj as AudioClip;
                BGMAudioSource.Play();
                if ( oldBGM != null )
                {
                    AssetManager.Instance.UnLoadAsset( oldBGM );
                }
                oldBGM = ad.fullname;
            }
        } );
    }

    string oldBGM;
    public void StopCurrentBGM()
    {
        BGMAudioSource.Stop();
        // Clearing the clip makes the settings handler reload musicName instead of resuming.
        BGMAudioSource.clip = null;
    }

    #endregion
}
