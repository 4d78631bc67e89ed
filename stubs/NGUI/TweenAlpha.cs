// Stand-in for the NGUI interface kit: TweenAlpha, which fades a widget or panel between two alphas.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	[System.NonSerialized] UIRect mRect;

	/// <summary>The rectangle faded: the object's own, else the first one under it.</summary>
	UIRect rect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : 1f; }
		set { if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	/// <summary>Fades the object from its alpha to the given one over the duration, after the delay.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.delay = delay;
		EndAtOnce(comp, duration);
		return comp;
	}
}
