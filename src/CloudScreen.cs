/*
 * Shows a cloud cover over the scene and later removes it, zooming the city camera out for the
 * cover and back in afterwards. CoverCloud saves the camera's smoothing speed and max zoom, zooms
 * out to ccTarZoom, plays the cover animation and arms a timer that Update checks. The trigger's
 * end event, or Update once _maxTime seconds have passed, runs the caller's callback. PokeCloud
 * plays the exit, eases the camera back through ResetCameraState and hooks OnCompleteHandler to
 * the trigger's start event. That handler hides the object, restores the saved camera values and
 * runs the poke callback; HadCloud is true between CoverCloud and that point.
 */
using UnityEngine;
using System.Collections;
using System;
using UI;

public class CloudScreen : MonoBehaviour
{
    public GameObject showCloud;
    public Animator animator;

    //adding camera effect
    private float cacheCCZoom;
    private float cacheCCZoomSpeed;
    private float cacheCCMaxZoom;

    private float cacheTCZoom;
    private float cacheTCZoomSpeed;
    private float cacheTCMaxZoom;

    public bool HadCloud { get; private set; }

    public CloudAnimationTrigger trigger;
    /// <summary>
    /// Used as the camera's zoomSmoothFactor both while covering and while easing back after a
    /// poke.
    /// </summary>
    public float duration = 1f;
    public float ccTarZoom = 2000;
    public float tcTarZoom = 20;

    //强行清除
    private bool _flag;
    private float _time;
    /// <summary>
    /// Example: a cover started at Time.time 10 makes Update fire the end handler on the first
    /// frame after 15 if the animation has not signalled its end.
    /// </summary>
    private float _maxTime = 5;
    private Action OnPokeCallBack;

    public void CoverCloud(Action callBack)
    {
        AudioManager.Instance.PlaySound("sfx_switch_city_kingdom",false);
        HadCloud = true;
        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(showCloud, true);
        SetCameraState(duration);
        // Both handlers are cleared first so that one left over from an earlier cover or poke
        // cannot fire for this cover.
        trigger.OnEndHandler = null;
        trigger.OnStartHandler = null;
        if (GameEngine.IsAvailable)
        {
            trigger.OnEndHandler = () =>
            {
                // Clearing the flag stops Update from firing the callback a second time.
                _flag = false;
                if (callBack != null)
                    callBack();
            };
        }
        
        _flag = true;
        _time = Time.time;
        animator.Play("CoverCloud");
    }

    void Update()
    {
        if (!_flag)
            return;
        if (_flag && (Time.time - _time) > _maxTime)
        {
            _flag = false;
            if (trigger.OnEndHandler != null)
            {
                trigger.OnEndHandler();
                // Nulled after the call so a late end event from the animation cannot run the
                // callback again.
                trigger.OnEndHandler = null;
            }            
            _time = 0;
        }
    }

    void OnAimationStart()
    {
    }

    void SetCameraState(float time)
    {
        cacheCCZoom = UIManager.inst.cityCamera.TargetZoom;
        cacheCCZoomSpeed = UIManager.inst.cityCamera.zoomSmoothFactor;
        cacheCCMaxZoom = UIManager.inst.cityCamera.zoomMaxDis;
        UIManager.inst.cityCamera.zoomMaxDis = ccTarZoom;
        UIManager.inst.cityCamera.TargetZoom = ccTarZoom;
        UIManager.inst.cityCamera.zoomSmoothFactor = time;
    }

    public void PokeCloud(Action callBack = null)
    {
        // When the object is inactive the call returns at once and callBack is never run.
        if (!gameObject.activeSelf)
            return;
        animator.SetTrigger("Exit");
        StartCoroutine(ResetCameraState());
        if (GameEngine.IsAvailable)
        {
            trigger.OnEndHandler = null;
            trigger.OnStartHandler = null;
            if (GameEngine.IsAvailable)
            {
                // Completion is tied to the start event of the exit animation, not to its end.
                trigger.OnStartHandler = OnCompleteHandler;
                OnPokeCallBack = callBack;
            }
        }
    }

    //some late js fragment race condition issue, so must do a late recovery
    public IEnumerator ResetCameraState()
    {
        UIManager.inst.cityCamera.zoomSmoothFactor = 0f;
        UIManager.inst.cityCamera.TargetZoom = ccTarZoom;
        yield return new WaitForEndOfFrame();
        UIManager.inst.cityCamera.zoomSmoothFactor = duration;
        UIManager.inst.cityCamera.TargetZoom = UIManager.inst.cityCamera.zoomStartDis;
    }

    void OnCompleteHandler()
    {
        NGUITools.SetActive(gameObject, false);
        if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.CityMode)
        {
            AccountManager.Instance.ShowRecommendReview();
        }
        // Target zoom is not taken from the saved values, because ResetCameraState has already
        // aimed it at zoomStartDis.
        UIManager.inst.cityCamera.zoomSmoothFactor = cacheCCZoomSpeed;
        UIManager.inst.cityCamera.zoomMaxDis = cacheCCMaxZoom;
        HadCloud = false;
        if (OnPokeCallBack != null)
        {
            OnPokeCallBack();
            OnPokeCallBack = null;
        }
    }
}
