// Stand-in for the NGUI interface kit: UIStretch, which sizes its widget to a container widget or to the camera's view.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
		FillKeepingRatio,
		FitInternalKeepingRatio,
	}

	/// <summary>Camera whose view is stretched to when there is no container.</summary>
	public Camera uiCamera = null;
	/// <summary>Widget or panel whose size is stretched to.</summary>
	public GameObject container = null;
	public Style style = Style.None;
	public bool runOnlyOnce = true;
	/// <summary>Share of the container's size taken.</summary>
	public Vector2 relativeSize = Vector2.one;
	/// <summary>Pixels left free on each axis.</summary>
	public Vector2 borderPadding = Vector2.zero;
	/// <summary>The widget's size at start, for the styles that keep its ratio.</summary>
	public Vector2 initialSize = Vector2.one;

	void Start()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		UIWidget w = GetComponent<UIWidget>();
		if (w != null && initialSize == Vector2.one) initialSize = new Vector2(w.width, w.height);
		Update();
	}

	void Update()
	{
		if (style == Style.None) return;
		UIWidget widget = GetComponent<UIWidget>();
		Vector3[] corners = null;
		UIRect rect = container != null ? container.GetComponent<UIRect>() : null;
		if (rect != null) corners = rect.worldCorners;
		else if (uiCamera != null) corners = NGUITools.GetWorldCorners(uiCamera, Mathf.Lerp(uiCamera.nearClipPlane, uiCamera.farClipPlane, 0.5f));
		if (corners == null) return;

		// The container's size in this object's parent space.
		Transform parent = transform.parent;
		Vector3 bl = parent != null ? parent.InverseTransformPoint(corners[0]) : corners[0];
		Vector3 tr = parent != null ? parent.InverseTransformPoint(corners[2]) : corners[2];
		float w = Mathf.Abs(tr.x - bl.x) * relativeSize.x - borderPadding.x;
		float h = Mathf.Abs(tr.y - bl.y) * relativeSize.y - borderPadding.y;

		float width = widget != null ? widget.width : transform.localScale.x;
		float height = widget != null ? widget.height : transform.localScale.y;
		switch (style)
		{
			case Style.Horizontal: width = w; break;
			case Style.Vertical: height = h; break;
			case Style.Both: width = w; height = h; break;
			case Style.BasedOnHeight: width = h * (initialSize.y > 0f ? initialSize.x / initialSize.y : 1f); height = h; break;
			case Style.FillKeepingRatio:
			case Style.FitInternalKeepingRatio:
				float ratio = initialSize.y > 0f ? initialSize.x / initialSize.y : 1f;
				bool byWidth = style == Style.FillKeepingRatio ? w / h > ratio : w / h < ratio;
				if (byWidth) { width = w; height = w / ratio; }
				else { height = h; width = h * ratio; }
				break;
		}

		if (widget != null)
		{
			widget.width = Mathf.RoundToInt(width);
			widget.height = Mathf.RoundToInt(height);
		}
		else
		{
			Vector3 s = transform.localScale;
			transform.localScale = new Vector3(width, height, s.z);
		}
		if (runOnlyOnce && Application.isPlaying) enabled = false;
	}
}
