// Stand-in for the NGUI interface kit: UIAnchor, which keeps an object at a side or corner of a container widget or of the camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	/// <summary>Camera whose view is anchored to when there is no container.</summary>
	public Camera uiCamera = null;
	/// <summary>Widget or panel whose rectangle is anchored to.</summary>
	public GameObject container = null;
	public Side side = Side.Center;
	/// <summary>Offset as a share of the container's size.</summary>
	public Vector2 relativeOffset = Vector2.zero;
	/// <summary>Offset in pixels.</summary>
	public Vector2 pixelOffset = Vector2.zero;
	public bool runOnlyOnce = true;

	void Start()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		Update();
	}

	void Update()
	{
		Vector3[] corners = null;
		UIRect rect = container != null ? container.GetComponent<UIRect>() : null;
		if (rect != null) corners = rect.worldCorners;
		else if (uiCamera != null) corners = NGUITools.GetWorldCorners(uiCamera, Mathf.Lerp(uiCamera.nearClipPlane, uiCamera.farClipPlane, 0.5f));
		if (corners == null) return;

		// Corners: bottom left, top left, top right, bottom right.
		float fx = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0f
			: side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 1f : 0.5f;
		float fy = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0f
			: side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f : 0.5f;
		fx += relativeOffset.x;
		fy += relativeOffset.y;
		Vector3 bottom = Vector3.LerpUnclamped(corners[0], corners[3], fx);
		Vector3 top = Vector3.LerpUnclamped(corners[1], corners[2], fx);
		Vector3 world = Vector3.LerpUnclamped(bottom, top, fy);

		Transform t = transform;
		Vector3 local = t.parent != null ? t.parent.InverseTransformPoint(world) : world;
		local.x += pixelOffset.x;
		local.y += pixelOffset.y;
		local.z = t.localPosition.z;
		t.localPosition = local;
		if (runOnlyOnce && Application.isPlaying) enabled = false;
	}
}
