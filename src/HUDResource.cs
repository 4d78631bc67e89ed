/*
 * Drives a HUD resource counter. It shows a short-formatted amount, plays a one-shot sprite effect
 * with an icon scale pulse, and spawns floating "+amount" labels. PlayAnimation activates the
 * effect object and raises a flag. Update hides the effect again once the sprite animation stops,
 * and disabling the component hides it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDResource : MonoBehaviour
{
    public const string ASSET_PATH = "Prefab/City/Resourcecollection";
    public UILabel mResourceValue;
    public UISprite mResouceIcon;

    public GameObject effectParent;
    public UISpriteAnimation animation;

    private bool playAnimation = false;
    private List<System.Int64> currentEffects = new List<System.Int64>();

    void Start()
    {
        if (effectParent != null)
        {
            NGUITools.SetActive(effectParent.gameObject, false);
        }
    }

    public void SetLevels( long value, long maxValue )
    {
		mResourceValue.text = Utils.FormatShortThousandsLong(value);
    }

    public void PlayIncreaseAnimaition(Transform parent, Vector3 position, long resource)
    {
        StartCoroutine(PlayResource(parent, position, resource));
    }

    /// <summary>
    /// Loads the prefab, clones it and releases the asset right away. It then places the clone
    /// under parent, on parent's layer, at the given local position, shows "+resource" (for example
    /// "+250"), and destroys the clone 1.2 seconds later.
    /// </summary>
    IEnumerator PlayResource(Transform parent, Vector3 position, long resource)
    {
        GameObject go =  AssetManager.Instance.Load(ASSET_PATH) as GameObject;
        go = Object.Instantiate(go) as GameObject;
        AssetManager.Instance.UnLoadAsset(ASSET_PATH);
        NGUITools.SetLayer(go, parent.gameObject.layer);
        go.transform.parent = parent;
        go.transform.localPosition = position;
        go.GetComponent<ResourceCollection>().content.text = "+" + resource.ToString();
        yield return new WaitForSeconds(1.2f);
        Destroy(go);
    }
    public void PlayAnimation()
    {
        if (currentEffects == null)
        {
            currentEffects = new List<System.Int64>();
        }
        if (effectParent != null)
        {
            NGUITools.SetActive(effectParent.gameObject, true);
            animation.ResetToBeginning();
            animation.Play();
            playAnimation = true;
        }
        // ScaleFrom starts the icon at this scale and animates it back to its current scale over
        // 1.5 seconds.
        Vector3 scale = new Vector3(2f, 2f, 0);
        iTween.ScaleFrom(mResouceIcon.gameObject, iTween.Hash("scale", scale, "time", 1.5f));
    }

    void Update()
    {
        // The flag keeps Update from hiding the effect before PlayAnimation starts it, and stops
        // it from acting again after the effect is hidden.
        if (playAnimation && !animation.isPlaying)
        {
            Clear();
            playAnimation = false;
        }
    }

    void OnDisable()
    {
        Clear();
    }

    void Clear()
    {
        if (effectParent != null)
        {
            NGUITools.SetActive(effectParent.gameObject, false);
        }
    }

    /// <summary>
    /// Parses the param's string form as a 64-bit effect id, deletes that effect from the vfx
    /// manager and removes the id from currentEffects. A non-numeric value throws.
    /// </summary>
    public void OnCompleteHandler(object param)
    {
        System.Int64 vfxEffectId = System.Int64.Parse(param.ToString());
        VfxManager.Instance.Delete(vfxEffectId);
        currentEffects.Remove(vfxEffectId);
    }
}
