// Stand-in for the NGUI interface kit: TweenPosition, which moves an object between two positions.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	/// <summary>The positions are world positions rather than local ones.</summary>
	public bool worldSpace = false;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }

	/// <summary>Moves the object from where it is to pos over the duration.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.worldSpace = worldSpace;
		comp.from = comp.value;
		comp.to = pos;
		EndAtOnce(comp, duration);
		return comp;
	}
}
