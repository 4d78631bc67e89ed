// Stand-in for the NGUI interface kit: EnvelopContent, which sizes its widget to surround the widgets under a target.
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class EnvelopContent : MonoBehaviour
{
	public Transform targetRoot;
	/// <summary>Offsets of each edge from the content's (negative left and bottom ones widen it).</summary>
	public int padLeft = 0;
	public int padRight = 0;
	public int padBottom = 0;
	public int padTop = 0;
	/// <summary>Leaves disabled widgets and inactive objects out.</summary>
	public bool ignoreDisabled = true;

	void Start() { Execute(); }

	/// <summary>Sizes the widget on this object around targetRoot's widgets (its own left out).</summary>
	[ContextMenu("Execute")]
	public void Execute()
	{
		UIWidget self = GetComponent<UIWidget>();
		if (self == null || targetRoot == null) return;
		Transform relativeTo = transform.parent;
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in targetRoot.GetComponentsInChildren<UIWidget>(!ignoreDisabled))
		{
			if (w == self || (ignoreDisabled && !w.enabled)) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 v = relativeTo != null ? relativeTo.InverseTransformPoint(c) : c;
				if (!any) { b = new Bounds(v, Vector3.zero); any = true; }
				else b.Encapsulate(v);
			}
		}
		if (!any) return;
		float x0 = b.min.x + padLeft, y0 = b.min.y + padBottom;
		float x1 = b.max.x + padRight, y1 = b.max.y + padTop;
		self.SetRect(x0, y0, x1 - x0, y1 - y0);
	}
}
