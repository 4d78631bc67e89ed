// Stand-in for the NGUI interface kit: UIDraggableCamera, a camera that drags (UIDragCamera hands it the touches) to scroll a view.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>How far the camera moves per pixel dragged, on each axis (0 locks the axis).</summary>
	public Vector2 scale = Vector2.one;

	[System.NonSerialized] bool mPressed;

	public void Press(bool isPressed)
	{
		mPressed = isPressed && enabled && gameObject.activeInHierarchy;
	}

	/// <summary>Moves the camera against the drag, so the content follows the finger.</summary>
	public void Drag(Vector2 delta)
	{
		if (!mPressed) return;
		Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), new Vector3(-scale.x, -scale.y, 0f));
		transform.localPosition += offset;
	}
}
