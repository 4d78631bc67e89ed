using UnityEngine;

/// <summary>
/// Empty component; nothing in it runs.
/// </summary>
public class TalentManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
