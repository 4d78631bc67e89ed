using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script used to position child objects in a fan round table.
/// </summary>
[ExecuteInEditMode]
public class FanRoundTable : MonoBehaviour {
	public float m_AngleOffset = 0;
	public bool m_RepositionNow = false;	
	public float m_Radius = 100f;
	public float m_FanAngle = 360;//Angle of the fan
	
	void Start () {
		Reposition ();
	}
	
	public void Reposition () {
		List<Transform> childList = GetChildList();
		
		int childCount = childList.Count;
		// An open arc (below 360) divides by count minus one so the first and last children sit on
		// both ends; a full circle divides by count so the last does not overlap the first.
		// Example: 90 degrees with 4 children gives 30 degrees per step.
		int itemCount = (m_FanAngle < 360f && childCount > 1) ? childCount - 1 : childCount;
		float angleStep = Mathf.Deg2Rad * (m_FanAngle / itemCount);
		float fAngleOffset = m_AngleOffset*Mathf.Deg2Rad;
		
		for (int i = 0; i < childCount; ++i) {
			float angle = fAngleOffset + angleStep * i;
			
			float posX = m_Radius*Mathf.Cos(angle);
			float posY = m_Radius*Mathf.Sin(angle);
			
			Transform child = childList[i];
			child.localPosition = new Vector3(posX, posY, 0f);
		}
	}
	
	/// <summary>
	/// Gets the child list.
	/// </summary>
	/// <returns>
	/// The child list.
	/// </returns>
	private List<Transform> GetChildList () {
		List<Transform> list = new List<Transform>();

		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			
			if (t && NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		
		return list;
	}
	
	
	/// <summary>
	/// Lets the layout be re-run from the inspector in edit mode; the flag clears itself after one
	/// pass.
	/// </summary>
	void Update () {
		if(m_RepositionNow) {
			m_RepositionNow = false;
			Reposition();	
		}
	}
}
