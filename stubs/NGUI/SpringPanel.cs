// Stand-in for the NGUI interface kit: SpringPanel, which eases a scroll view's panel to a position, moving its clip region the other way.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	/// <summary>Local position the panel moves to.</summary>
	public Vector3 target = Vector3.zero;
	/// <summary>How fast it gets there: the share of the way covered each second is 1 - e^-strength.</summary>
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Starts (or retargets) the spring on the panel's object.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		float dt = Time.unscaledDeltaTime;
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * dt));
		bool done = (after - target).sqrMagnitude < 0.0001f;
		if (done) after = target;
		Move(after - before);
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null) sv.StoppedMoving();
	}

	void Move(Vector3 offset)
	{
		if (offset == Vector3.zero) return;
		transform.localPosition += offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset -= new Vector2(offset.x, offset.y);
	}
}
