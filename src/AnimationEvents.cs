/*
 * Lets animation events start and stop particle systems, show and hide game objects, and play and
 * stop audio sources. Each is picked by its index in one of three arrays set in the Inspector.
 * Every public action takes one int, the parameter shape that Unity animation events can pass.
 * Each action first runs the matching IsNullCheck overload, and does nothing when the slot cannot
 * be used.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
    public ParticleSystem[] particles;
    public GameObject[] gameObjects;
    public AudioSource[] audioSources;

	#region Null check
	/// <summary>
	/// Returns true when the slot is unusable: the array is null, the index is at or past its
	/// length, or the element is null. For example, index 3 on a 3-element array returns true.
	/// Callers negate the result.
	/// </summary>
	private bool IsNullCheck(ParticleSystem[] particleArray, int index)
	{
		if (particleArray != null && particleArray.Length > index
			&& particleArray[index] != null)
		{
			return false;
		}
		return true;
		
	}
	
	private bool IsNullCheck(GameObject[] gameObjectArray, int index)
	{
		if (gameObjectArray != null && gameObjectArray.Length > index
			&& gameObjectArray[index] != null)
		{
			return false;
		}
		return true;
	}
	
	private bool IsNullCheck(AudioSource[] audioSourceArray, int index)
	{
		if (audioSourceArray != null && audioSourceArray.Length > index
			&& audioSourceArray[index] != null)
		{
			return false;
		}
		return true;
	}
	#endregion

	public void PlayParticleSystem (int particleIndex)
	{
		// An index outside the array, or an empty slot, is ignored silently rather than throwing.
		if (!IsNullCheck (particles, particleIndex))
		{
			particles [particleIndex].Play ();
		}
	}

	public void StopParticleSystem (int particleIndex)
	{
		if (!IsNullCheck (particles, particleIndex))
		{
			particles [particleIndex].Stop();
		}
	}

	public void SetActiveGameObject (int gameObjectIndex)
	{
		if (!IsNullCheck (gameObjects, gameObjectIndex))
		{
			gameObjects [gameObjectIndex].SetActive (true);
		}
	}

	public void SetInActiveGameObject (int gameObjectIndex)
	{
		if (!IsNullCheck (gameObjects, gameObjectIndex))
		{
			gameObjects [gameObjectIndex].SetActive (false);
		}
	}

	public void PlayAudioClip (int audioIndex)
	{
		if (!IsNullCheck (audioSources, audioIndex))
		{
			audioSources [audioIndex].Play ();
		}
	}

	public void StopAudioClip (int audioIndex)
	{
		if (!IsNullCheck (audioSources, audioIndex))
		{
			audioSources [audioIndex].Stop();
		}
	}


}
