/*
 * Places the active children on a circle of m_Radius, m_StepAngle degrees apart and centred on
 * m_AngleOffset. It runs on Start and once whenever m_RepositionNow is set, including in the
 * editor.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script used to position child objects in a fan round table.
/// </summary>
[ExecuteInEditMode]
public class RoundTable : MonoBehaviour 
{
	public float m_AngleOffset = 0;
	public bool m_RepositionNow = false;	
	public float m_Radius = 100f;
	public float m_StepAngle = 30f;//Angle step
	
	void Start () 
	{
		Reposition ();
	}
	
	public void Reposition () 
	{
		List<Transform> childList = GetChildList();
		
		int childCount = childList.Count;
		// Half of the total spread, subtracted so the children sit symmetrically around the
		// offset. With 3 children, a 30-degree step and a 90-degree offset, the angles are 60, 90
		// and 120.
		float angleStep = (m_StepAngle*Mathf.Deg2Rad) * (childCount-1) * 0.5f;
		float fAngleStep = m_StepAngle*Mathf.Deg2Rad;
		float fAngleOffset = m_AngleOffset*Mathf.Deg2Rad - angleStep;
		
		for (int i = 0; i < childCount; ++i) 
		{
			float angle = fAngleOffset + fAngleStep * i;
			
			// Angle 0 points along +X and angles grow counter-clockwise: at radius 100, 60 degrees
			// gives (50, 86.6).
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
	private List<Transform> GetChildList () 
	{
		List<Transform> list = new List<Transform>();

		for (int i = 0; i < transform.childCount; ++i) 
		{
			Transform t = transform.GetChild(i);
			
			// Only active children are placed, in hierarchy order; inactive ones keep their
			// positions.
			if (t && NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		
		return list;
	}
	
	
	void Update () 
	{
		if(m_RepositionNow) 
		{
			// Cleared before repositioning, so each set of the flag causes exactly one layout.
			m_RepositionNow = false;
			Reposition();	
		}
	}
}
