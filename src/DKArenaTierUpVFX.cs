/*
 * Drives a tier-up particle effect. SetData loads two textures by path onto the first renderer
 * under the old and new tier objects, and Play clears and stops the particles before replaying
 * them.
 */
using UnityEngine;

public class DKArenaTierUpVFX : MonoBehaviour
{
	public ParticleSystem Player;

	public GameObject OldTier;

	public GameObject NewTier;

	public void SetData(string oldTier, string newTier)
	{
		Renderer renderer = OldTier.GetComponentsInChildren<Renderer>(true)[0];
		Renderer renderer2 = NewTier.GetComponentsInChildren<Renderer>(true)[0];
		renderer.material.mainTexture = (AssetManager.Instance.HandyLoad(oldTier, null) as Texture2D);
		renderer2.material.mainTexture = (AssetManager.Instance.HandyLoad(newTier, null) as Texture2D);
	}

	public void Play()
	{
		Stop();
		Player.Play(true);
	}

	public void Stop()
	{
		Player.Clear();
		Player.Stop(true);
	}
}
