using UnityEngine;

/// <summary>
/// Add to scene when message is used.
/// </summary>

public sealed class MessengerHelper : MonoBehaviour
{
	void Awake () 
    { 
        // Survives scene loads, so a scene change alone does not disable it and trigger
        // Messenger.Cleanup.
        DontDestroyOnLoad(gameObject); 
    }

	/// <summary>
	/// Not sure why, but if all references aren't cleared, a stray Messenger instance will linger around.
	/// </summary>

	public void OnDisable () { Messenger.Cleanup(); }
}
