// Stand-in for the NGUI interface kit: SpringPosition, which eases an object to a position.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	/// <summary>Position the object moves to (local, or world when worldSpace is set).</summary>
	public Vector3 target = Vector3.zero;
	/// <summary>How fast it gets there: the share of the way covered each second is 1 - e^-strength.</summary>
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;
	public OnFinished onFinished;

	/// <summary>Starts (or retargets) the spring on the object.</summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Transform t = transform;
		Vector3 before = worldSpace ? t.position : t.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * dt));
		bool done = (after - target).sqrMagnitude < 0.0001f;
		if (done) after = target;
		if (worldSpace) t.position = after; else t.localPosition = after;
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}
