// Stand-in for the NGUI interface kit: TweenWidth, which sizes a widget between two widths.
using UnityEngine;

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;
	/// <summary>Has the table above lay its children out again as the width changes.</summary>
	public bool updateTable = false;

	[System.NonSerialized] UIWidget mWidget;
	[System.NonSerialized] UITable mTable;

	UIWidget widget
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget;
		}
	}

	public int value
	{
		get { return widget != null ? widget.width : 0; }
		set { if (widget != null) widget.width = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
		if (!updateTable) return;
		if (mTable == null) mTable = NGUITools.FindInParents<UITable>(gameObject);
		if (mTable != null) mTable.repositionNow = true;
	}

	/// <summary>Sizes the widget from its width to the given one over the duration.</summary>
	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		EndAtOnce(comp, duration);
		return comp;
	}
}
