/*
 * Drives a UISpriteMesh's width from a progress value clamped to 0–1. SetProgress flags a change,
 * and the next Update writes the larger of progress × m_maxWidth (truncated) and m_minWidth, so
 * 0.1 × 100 = 10 becomes 20.
 */
using UnityEngine;

public class UISpriteMeshProgressBar : MonoBehaviour
{
	[SerializeField]
	protected UISpriteMesh m_spriteMesh;
	
	[SerializeField]
	protected int m_minWidth =20;
	
	[SerializeField]
	protected int m_maxWidth =100;
	
	protected float m_progress = 1f;
	protected bool m_dirty;
	
	void Start()
	{
		m_dirty = true;
	}
	
	void Update()
	{
		if (m_dirty)
		{
			m_dirty = false;
			
			if(m_spriteMesh)
			{
				m_spriteMesh.width = Mathf.Max((int)(m_progress*m_maxWidth), m_minWidth);
			}
		}
	}
	
	public void SetProgress(float progress)
	{
		progress = Mathf.Clamp(progress, 0, 1);
		if(m_progress != progress)
		{
			m_progress = progress;
			m_dirty = true;
		}
	}
}
