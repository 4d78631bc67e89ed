/*
 * Forces one sorting layer and order onto the renderer of every ParticleSystem under this object,
 * including inactive ones, and reapplies them every frame.
 */
using UnityEngine;

public class ParticleSortingOrderModifier : MonoBehaviour
{
	public int SortingOrder;
	public string SortingLayerName = "Default";
	ParticleSystem[] m_Particles;
	// Use this for initialization
	void Start()
	{
		// The children are captured once; particle systems added later are not covered.
		m_Particles = GetComponentsInChildren<ParticleSystem>(true);
	}
	
	void SetParticleSortingOrder()
	{
		if (m_Particles == null) {
			return;
		}

		var count = m_Particles.Length;
		for (var i = 0; i < count; ++i) {
			Renderer renderer = m_Particles[i].GetComponent<Renderer>();
			if (renderer != null) {
				renderer.sortingOrder = SortingOrder;
				renderer.sortingLayerName = SortingLayerName;
			}
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Reapplying every frame lets inspector changes, or values overwritten elsewhere, take
		// effect again.
		SetParticleSortingOrder();
		
	}
}
