/*
 * Holds an array of glow sprites and the alpha limits minAlpha, randomMinAlpha and randomMaxAlpha,
 * set in the Inspector.
 */
using UnityEngine;
using System.Collections;

public class StrongholdWindowGlows : MonoBehaviour {

	public UISprite[] mGlows;
	public float minAlpha = 0.01f;
	public float randomMinAlpha = 0.15f;
	public float randomMaxAlpha = 0.3f;
	
	void Start () {
	}
	
	IEnumerator GlowWindow(UISprite glowSprite) {

		yield break;
	}
}
