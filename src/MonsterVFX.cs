using UnityEngine;

/// <summary>
/// Holds the attack effect object, which starts hidden.
/// </summary>
public class MonsterVFX : MonoBehaviour {

    public GameObject Attack;

	// Use this for initialization
	void Start () {
        // Hidden at start so the effect only shows once something turns it on.
        Attack.SetActive(false);
	}
}
