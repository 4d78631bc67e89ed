// Stand-in for the NGUI interface kit: UIButton, which runs its onClick delegates when clicked and can be disabled.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;

public class UIButton : UIButtonColor, IDescribe
{
	/// <summary>The button whose onClick delegates are running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Sprite names the target sprite shows in each state; the normal one is its sprite at start.</summary>
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	[System.NonSerialized] string mNormalSprite;
	[System.NonSerialized] UISprite mSprite;
	[SerializeField] bool mIsEnabled = true;

	public string normalSprite
	{
		get { if (!mInitDone) OnInit(); return mNormalSprite; }
		set
		{
			if (!mInitDone) OnInit();
			mNormalSprite = value;
			if (mSprite != null && mState == State.Normal) mSprite.spriteName = value;
		}
	}

	/// <summary>
	/// Whether the button takes clicks: the component is enabled and its collider (where it has
	/// one) too. Setting it turns the collider on or off and shows the disabled state.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			if (col != null) return col.enabled;
			return mIsEnabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			mIsEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
		if (mSprite != null) mNormalSprite = mSprite.spriteName;
	}

	void OnEnable()
	{
		if (!mInitDone) OnInit();
		if (mState == State.Disabled && isEnabled) SetState(State.Normal, true);
		else if (mState != State.Disabled && !isEnabled) SetState(State.Disabled, true);
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		if (mSprite == null) return;
		string sprite = mNormalSprite;
		if (state == State.Hover && !string.IsNullOrEmpty(hoverSprite)) sprite = hoverSprite;
		else if (state == State.Pressed && !string.IsNullOrEmpty(pressedSprite)) sprite = pressedSprite;
		else if (state == State.Disabled && !string.IsNullOrEmpty(disabledSprite)) sprite = disabledSprite;
		if (!string.IsNullOrEmpty(sprite)) mSprite.spriteName = sprite;
	}

	protected override void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		base.OnPress(isPressed);
	}

	/// <summary>The click message: runs onClick with UIButton.current set, if the button is enabled.</summary>
	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try { EventDelegate.Execute(onClick); }
			finally { current = null; }
		}
	}

	/// <summary>For the loop's screen: a button, and whether it takes clicks.</summary>
	string IDescribe.Describe() { return isEnabled ? "button" : "button (disabled)"; }
}
