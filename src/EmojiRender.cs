/*
 * Abstract render that EmojiManager.CreateRender looks up on every render prefab.
 */
using UnityEngine;

public abstract class EmojiRender : MonoBehaviour {
    public abstract void Show(Emoji element, Vector3 position = default(Vector3), Vector2 size = default(Vector2));
    public abstract void Hide();

    
}
