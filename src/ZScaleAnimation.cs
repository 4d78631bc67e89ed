/*
 * Returns a uniform scale equal to the negated world z divided by 500 and multiplied by
 * cameraRalationRatio, clamped to the range ScaleMin to ScalseMax.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZScaleAnimation : MonoBehaviour {

    public float cameraRalationRatio;

    public float ScaleMin;
    public float ScalseMax;
	
	public Vector3 GetScale(){
        return Mathf.Clamp((-transform.position.z) / 500f * cameraRalationRatio, ScaleMin, ScalseMax) * Vector3.one;
	}
}
