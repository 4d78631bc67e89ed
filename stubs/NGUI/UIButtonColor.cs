// Stand-in for the NGUI interface kit: UIButtonColor, which tints a target widget by the button state (normal, hover, pressed, disabled).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>Object whose widget is tinted; the button's own object when unset.</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	[System.NonSerialized] protected State mState = State.Normal;
	[System.NonSerialized] protected bool mInitDone = false;
	[System.NonSerialized] Color mDefaultColor;
	[System.NonSerialized] UIWidget mWidget;

	/// <summary>The colour of the normal state: the target widget's colour when the button starts.</summary>
	public Color defaultColor
	{
		get { if (!mInitDone) OnInit(); return mDefaultColor; }
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			if (mState == State.Normal && mWidget != null) mWidget.color = value;
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		if (mState == state) return;
		mState = state;
		UpdateColor(instant);
	}

	/// <summary>Gives the target widget the colour of the current state (headless always at once).</summary>
	public void UpdateColor(bool instant)
	{
		if (!mInitDone) OnInit();
		if (mWidget == null) return;
		switch (mState)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled || mState == State.Disabled) return;
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}
