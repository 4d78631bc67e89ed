/*
 * Music and sound-effect toggles. Each handler only flips the active state of its indicator
 * sprite's game object, and no audio setting is touched in this code.
 */
using UnityEngine;

public class SoundContent : MonoBehaviour {

    public UISprite musicOnOff;

    public UISprite sfxOnOff;

    public void OnMusicClicked()
    {
        if (musicOnOff.gameObject.activeSelf)
        {
            musicOnOff.gameObject.SetActive(false);
        }
        else
        {
            musicOnOff.gameObject.SetActive(true);
        }
    }

    public void OnSFXClicked()
    {
        if (sfxOnOff.gameObject.activeSelf)
        {
            sfxOnOff.gameObject.SetActive(false);
        }
        else
        {
            sfxOnOff.gameObject.SetActive(true);
        }
    }
}
