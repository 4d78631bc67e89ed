/*
 * Animates a progress bar from its current value to troopPercent divided by maxPercent over
 * _ANIM_DURING_TIME seconds, shaped by curve, and shows troopPercent as percentage text. Setup
 * starts the animation and Update advances it each frame.
 */
using UnityEngine;

public class ParadeGroundTroopsPercentProgress : MonoBehaviour
{
    public UIProgressBar progress;
    public UILabel percentText;

    private float _startPercent;
    private float _targetPercent;
    private float _deltaPercent;

    private float _startTime;
    private bool _startAnim;
    public AnimationCurve curve;
    public float _ANIM_DURING_TIME = 1f;
    public void Setup(float maxPercent, float troopPercent, bool isTrap = false)
    {
        _startPercent = progress.value;
        _targetPercent = maxPercent != 0 ? troopPercent / maxPercent : 0;
        _deltaPercent = _targetPercent - _startPercent;
        _startTime = Time.time;
        _startAnim = true;
        if (!isTrap)
        {
            // The small epsilon keeps float truncation from losing a point. The trap branch keeps
            // one decimal, so 0.256 shows as 25.6% instead of 25%.
            percentText.text = string.Format("{0}%", (int)(troopPercent * 100 + 0.0001f));
        }else
        {
            percentText.text = string.Format("{0}%", ((int)(troopPercent * 1000 + 0.0001f)) / 10f);
        }
    }

    // Update is called once per frame
    public void Update()
    {
        if (_startAnim)
        {
            if((Time.time - _startTime) > _ANIM_DURING_TIME)
            {
                progress.value = _targetPercent;
                _startAnim = false;
            }else
            {
                progress.value = _startPercent + _deltaPercent * curve.Evaluate((Time.time - _startTime) / _ANIM_DURING_TIME);
            }
        }
    }
}
