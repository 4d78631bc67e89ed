/*
 * Draws a march path as a textured quad stretched between two points, with the texture scrolling
 * along it. SetPath centres the quad, rotates it toward the end point, sets its length in parent
 * space and tiles the texture to match. Update then shifts the texture offset by real elapsed
 * time, wrapped to the tiled length.
 */
using UnityEngine;

public class MarchPathScroll : MonoBehaviour
{
	
	[SerializeField]
	MeshRenderer m_Renderer;
	
	[SerializeField]
	public float m_Speed = 0.223091f;
	
	float m_CurrentOffset;
	
	float m_UVScale ;
	float m_CurrentRealTime;
	Vector2 m_UVCache = new Vector2 ();
	
	public void SetPath(Vector3 startPosition, Vector3 endPosition, Transform parent){
		if(!gameObject){
			return;
		}
		
		transform.parent = parent;
		transform.localScale = Vector3.one;
		transform.position = (startPosition + endPosition) * 0.5f;
		
		float deltaX = endPosition.x - startPosition.x;
		float deltaY= endPosition.y - startPosition.y;

		// Atan2(dx, dy) measures from +Y and is negated for Unity's rotation sense; an end point
		// directly to the right gives -90°, which turns local up to the right.
		float angle =  -Mathf.Atan2(deltaX,deltaY) * Mathf.Rad2Deg;
		transform.localRotation = Quaternion.Euler (0, 0, angle);
		
		if(m_Renderer == null){
			return;
		}
		
		if(parent == null){
			return;
		}
		
		Vector3 vel = (endPosition - startPosition);
		Vector3 scale = m_Renderer.transform.localScale;
		scale.Set (scale.x, vel.magnitude / parent.lossyScale.x, 1);
		m_Renderer.transform.localScale = scale;
		
		// Length divided by width, so the texture repeats once per square of path instead of
		// stretching.
		m_UVScale = scale.y / scale.x;
		
		m_UVCache.Set (1, m_UVScale);
		m_Renderer.material.SetTextureScale ("_MainTex", m_UVCache);
		
		
		m_CurrentRealTime = Time.realtimeSinceStartup;
	}
	
	void Update(){
		float deltaTime = Time.realtimeSinceStartup - m_CurrentRealTime;
		m_CurrentRealTime = Time.realtimeSinceStartup;
		
		m_CurrentOffset -= m_Speed * deltaTime;
		m_CurrentOffset %= m_UVScale;
		
		if(m_Renderer != null){
			m_UVCache.Set (0, m_CurrentOffset);
			m_Renderer.material.SetTextureOffset("_MainTex",m_UVCache);
		}
	}
}
