// Stand-in for the NGUI interface kit: NGUIMath, the bounds, pivot and rectangle helpers of the layout code.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Where the pivot sits in a widget's rectangle: (0,0) bottom left, (1,1) top right.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>Bounds of every widget under trans (trans included), in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			if (!w.enabled) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				if (!any) { b = new Bounds(c, Vector3.zero); any = true; }
				else b.Encapsulate(c);
			}
		}
		return any ? b : new Bounds(trans.position, Vector3.zero);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans, false); }

	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive) { return CalculateRelativeWidgetBounds(trans, trans, considerInactive); }

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content) { return CalculateRelativeWidgetBounds(relativeTo, content, false); }

	/// <summary>
	/// Bounds of the widgets under content (content included), in relativeTo's local space. Disabled
	/// widgets and widgets on inactive objects count only when considerInactive is set. No widget
	/// gives empty bounds at the origin.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(considerInactive);
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		Matrix4x4 toLocal = relativeTo.worldToLocalMatrix;
		foreach (UIWidget w in widgets)
		{
			if (!considerInactive && !w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 v = toLocal.MultiplyPoint3x4(corner);
				if (!any) { b = new Bounds(v, Vector3.zero); any = true; }
				else b.Encapsulate(v);
			}
		}
		return b;
	}

	/// <summary>
	/// The offset that moves the rectangle (minRect, maxRect) inside the area (minArea, maxArea). A
	/// rectangle larger than the area is kept covering it instead.
	/// </summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		return new Vector2(ConstrainAxis(minRect.x, maxRect.x, minArea.x, maxArea.x),
			ConstrainAxis(minRect.y, maxRect.y, minArea.y, maxArea.y));
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		float size = max - min, area = areaMax - areaMin;
		if (size > area)
		{
			// Too large to fit: keep the area inside the rectangle, nearest edge first.
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
			return 0f;
		}
		if (min < areaMin) return areaMin - min;
		if (max > areaMax) return areaMax - max;
		return 0f;
	}

	/// <summary>
	/// Puts trans over target as seen on screen: through the target's camera to the screen and back
	/// through the camera that draws trans; where one camera draws both, at the target's position.
	/// </summary>
	public static void OverlayPosition(this Transform trans, Transform target)
	{
		Camera targetCam = NGUITools.FindCameraForLayer(target.gameObject.layer);
		Camera myCam = NGUITools.FindCameraForLayer(trans.gameObject.layer);
		if (targetCam == null || myCam == null || targetCam == myCam)
		{
			trans.position = target.position;
			return;
		}
		Vector3 vp = targetCam.WorldToViewportPoint(target.position);
		Vector3 pos = myCam.ViewportToWorldPoint(vp);
		if (trans.parent != null) pos = trans.parent.InverseTransformPoint(pos);
		pos.z = trans.localPosition.z;
		trans.localPosition = pos;
	}
}
