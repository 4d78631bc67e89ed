/*
 * Represents one missile in a volley driven by MissileSet. PrepareShoot, called while the missile
 * is inactive, aims it from source to target and derives a scale from their distance. OnStartShoot
 * activates it and attaches an asset from MissileSystem, and UpdateAnimation then copies the
 * shared Animator's transform onto that asset each frame. Clear returns the asset and drops every
 * reference, including system.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    public MissileSystem system;
    public Animator normlizedAnimation;
    /// <summary>
    /// This int hides Component.tag; MissileSet.Stop matches queued missiles by it.
    /// </summary>
    public int tag = 0;

    private GameObject missileAsset;
    private Renderer _missileRednerer;
    private SpriteAnimator _missileAnimation;

    private float _scaleFactor = 1;

    public float heightScaleFactor = 1;        //导弹缩放高度因子

    private Vector3 _source = Vector3.zero;
    private Vector3 _target = Vector3.zero;

    public void PrepareShoot(Vector3 source, Vector3 target)
    {
        gameObject.SetActive(false);

        _source = source;
        _target = target;

        Vector3 dir = _target - _source;
        Vector3 up = Vector3.up;
        up = system.OffsetVector3(up);

        float width = system.assetScaleFactor;
        if (width != 0)
        {
            // Distance 10 and width 2 give 10 × 0.866 / 2 × 1.1 ≈ 4.76. Because localScale is set
            // to width below, width cancels out and the asset's offset grows with distance alone.
            // A width of 0 keeps the previous factor.
            _scaleFactor = dir.magnitude * Mathf.Cos(Mathf.PI / 6) / width * 1.1f;
        }

        transform.position = source;
        transform.LookAt(target, up);
        transform.localScale = new Vector3(width, width, width);
    }

    public void OnStartShoot()
    {
        gameObject.SetActive(true);
        missileAsset = system.CreateMissileAsset();
        missileAsset.transform.parent = transform;
        missileAsset.transform.localPosition = Vector3.zero;
        missileAsset.transform.localRotation = Quaternion.identity;
        missileAsset.transform.localScale = Vector3.one;

        _missileRednerer = missileAsset.GetComponent<Renderer>();
        _missileRednerer.sortingLayerName = system.assetSortingLayer;
        _missileRednerer.sortingOrder = system.assetSortingOrder;
        _missileAnimation = missileAsset.GetComponent<SpriteAnimator>();
    }

    public void UpdateAnimation()
    {
        // This needs OnStartShoot to have run first, since missileAsset is created there.
        Vector3 localPosition = normlizedAnimation.transform.localPosition * _scaleFactor;
        localPosition.y *= heightScaleFactor;
        missileAsset.transform.localPosition = localPosition;
        if (system.faceToCamera)
        {
            missileAsset.transform.rotation = Quaternion.identity;
        }
        else
        {
            missileAsset.transform.localRotation = normlizedAnimation.transform.localRotation;
        }
        missileAsset.transform.localScale = normlizedAnimation.transform.localScale;
    }

    public void PlayAnimation(string animationName, float time = 0)
    {
        if (string.IsNullOrEmpty(animationName) || _missileAnimation == null)
        {
            return;
        }
        _missileAnimation.ForcePlay(animationName);
    }

    public void Clear()
    {
        _missileAnimation = null;
        _missileRednerer = null;
        // After Clear, system is null, so PrepareShoot needs a system assigned again.
        system.DestoryMissileAsset(missileAsset);
        missileAsset = null;
        _source = Vector3.zero;
        _target = Vector3.zero;
        tag = 0;
        transform.parent = null;
        normlizedAnimation = null;
        system = null;
    }
}
