/*
 * MonoBehaviour with a public name field and empty Unity callbacks.
 */
using UnityEngine;

public class SpriteAnimatorTest : MonoBehaviour {


    public string name;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
