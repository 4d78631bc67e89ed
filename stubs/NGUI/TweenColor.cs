// Stand-in for the NGUI interface kit: TweenColor, which tints a widget between two colours.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	[System.NonSerialized] UIWidget mWidget;

	public Color value
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget != null ? mWidget.color : Color.white;
		}
		set
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			if (mWidget != null) mWidget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	/// <summary>Tints the object's widget from its colour to the given one over the duration.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		EndAtOnce(comp, duration);
		return comp;
	}
}
