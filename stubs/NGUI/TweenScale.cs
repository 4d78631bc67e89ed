// Stand-in for the NGUI interface kit: TweenScale, which scales an object between two scales.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	/// <summary>Has the table above lay its children out again as the scale changes.</summary>
	public bool updateTable = false;

	[System.NonSerialized] UITable mTable;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
		if (!updateTable) return;
		if (mTable == null) mTable = NGUITools.FindInParents<UITable>(gameObject);
		if (mTable != null) mTable.repositionNow = true;
	}

	/// <summary>Scales the object from its scale to the given one over the duration.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		EndAtOnce(comp, duration);
		return comp;
	}
}
