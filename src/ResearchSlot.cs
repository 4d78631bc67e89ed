using UnityEngine;

/// <summary>
/// Empty component kept to be attached to slot objects.
/// </summary>
public class ResearchSlot : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
