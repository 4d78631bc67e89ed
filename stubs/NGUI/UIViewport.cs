// Stand-in for the NGUI interface kit: UIViewport, which limits its camera to the screen area between two interface points.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	/// <summary>Camera that draws the two corner points.</summary>
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	/// <summary>Orthographic size of the camera when the area is the full screen height.</summary>
	public float fullSize = 1f;

	void Start()
	{
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate()
	{
		if (topLeft == null || bottomRight == null || sourceCamera == null) return;
		Camera cam = GetComponent<Camera>();
		if (cam == null) return;
		Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
		Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
		float sw = Mathf.Max(1, Screen.width), sh = Mathf.Max(1, Screen.height);
		Rect rect = new Rect(tl.x / sw, br.y / sh, (br.x - tl.x) / sw, (tl.y - br.y) / sh);
		float size = fullSize * rect.height;
		if (rect != cam.rect) cam.rect = rect;
		if (cam.orthographicSize != size) cam.orthographicSize = size;
		cam.enabled = rect.width > 0f && rect.height > 0f;
	}
}
