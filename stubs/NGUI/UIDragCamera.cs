// Stand-in for the NGUI interface kit: UIDragCamera, which hands the touches on its object to a draggable camera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnPress(bool isPressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Press(isPressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Drag(delta);
	}
}
