// Stand-in for the NGUI interface kit: UIProgressBar, a 0-to-1 value shown by a foreground widget, raising onChange.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;

public class UIProgressBar : MonoBehaviour, IDescribe
{
	public delegate void OnDragFinished();

	/// <summary>The bar whose onChange delegates are running.</summary>
	public static UIProgressBar current;

	/// <summary>Called when the player lets go of a dragged bar.</summary>
	public OnDragFinished onDragFinished;

	public Transform thumb;
	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	/// <summary>Number of values the bar snaps to (0 or 1: any value).</summary>
	public int numberOfSteps = 0;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set { mFG = value; }
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { Set(value, true); }
	}

	/// <summary>Alpha of the bar's widgets.</summary>
	public float alpha
	{
		get
		{
			if (mFG != null) return mFG.alpha;
			if (mBG != null) return mBG.alpha;
			return 1f;
		}
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;
			if (thumb != null)
			{
				UIWidget w = thumb.GetComponent<UIWidget>();
				if (w != null) w.alpha = value;
			}
		}
	}

	/// <summary>As NGUI's bar: it runs onChange once as it starts, so what shows its value starts from it.</summary>
	protected void Start()
	{
		if (current == null && onChange != null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	/// <summary>Sets the value (clamped to 0..1); on a change, moves the thumb and runs onChange when notify is set.</summary>
	protected void Set(float input, bool notify)
	{
		float val = Mathf.Clamp01(input);
		if (mValue == val) return;
		float before = value;
		mValue = val;
		if (before == value) return;
		UpdateThumb();
		if (notify && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	/// <summary>Puts the thumb at the value's place along the foreground widget's width.</summary>
	protected void UpdateThumb()
	{
		if (thumb == null || mFG == null) return;
		Vector3[] c = mFG.worldCorners;
		thumb.position = Vector3.Lerp(Vector3.Lerp(c[0], c[1], 0.5f), Vector3.Lerp(c[3], c[2], 0.5f), value);
	}

	/// <summary>For the loop's screen: the bar's value.</summary>
	string IDescribe.Describe() { return (this is UISlider ? "slider: " : "progress: ") + value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture); }
}
