// Stand-in for the NGUI interface kit: UITweener, the base of the Tween* components that animate a value over the loop's time.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a factor from 0 to 1 (or back) over `duration` seconds after `delay`, shaped by the
/// animation curve, and hands it to the tween's OnUpdate. A Once tween lands on its end value,
/// turns itself off and then runs onFinished and the callWhenFinished message.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	/// <summary>The tween whose onFinished delegates are running.</summary>
	public static UITweener current;

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	/// <summary>Object sent the callWhenFinished message when the tween ends.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] float mStartTime = 0f;
	[System.NonSerialized] float mDuration = 0f;
	[System.NonSerialized] float mAmountPerDelta = 1000f;
	[System.NonSerialized] float mFactor = 0f;

	/// <summary>How much the factor moves per second; negative while playing in reverse.</summary>
	float amountPerDelta
	{
		get
		{
			if (duration == 0f) return 1000f;
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	/// <summary>Where the tween is, from 0 (start) to 1 (end).</summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	protected virtual void Start() { Update(); }

	protected void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;

		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += duration == 0f ? (amountPerDelta > 0f ? 1f : -1f) : amountPerDelta * Mathf.Min(delta, time - mStartTime);

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		}
		else Sample(mFactor, false);
	}

	void Finish()
	{
		if (current == this) return;
		UITweener before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		finally { current = before; }
	}

	/// <summary>Makes the callback the only onFinished delegate.</summary>
	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }

	/// <summary>Shows the value at the factor (shaped by the curve).</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null && animationCurve.length > 0) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	public void Play() { Play(true); }

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>Plays from where it is towards the end (forward) or the start.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
	}

	/// <summary>Back to the start of the direction it plays in, showing that value.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The tween of type T on the object (added if missing), set to play once from the start over the duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	/// <summary>A tween begun with no duration shows its end value at once and stops.</summary>
	protected static void EndAtOnce(UITweener comp, float duration)
	{
		if (duration > 0f) return;
		comp.Sample(1f, true);
		comp.enabled = false;
	}
}
