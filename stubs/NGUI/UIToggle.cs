// Stand-in for the NGUI interface kit: UIToggle, a checkbox or, in a group, a radio button, raising onChange.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;

public class UIToggle : MonoBehaviour, IDescribe
{
	/// <summary>Enabled toggles, for groups.</summary>
	static readonly List<UIToggle> list = new List<UIToggle>();

	/// <summary>The toggle whose onChange delegates are running.</summary>
	public static UIToggle current;

	/// <summary>Toggles of one non-zero group are exclusive: turning one on turns the others off.</summary>
	public int group = 0;
	/// <summary>Widget shown (alpha 1) while on and hidden (alpha 0) while off.</summary>
	public UIWidget activeSprite;
	public bool startsActive = false;
	/// <summary>Lets a grouped toggle be turned off by clicking it.</summary>
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[System.NonSerialized] bool mIsActive = false;
	[System.NonSerialized] bool mStarted = false;

	/// <summary>The active toggle of a group, or null.</summary>
	public static UIToggle GetActiveToggle(int group)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			UIToggle t = list[i];
			if (t != null && t.group == group && t.value) return t;
		}
		return null;
	}

	/// <summary>On or off. Before the toggle starts this sets the state it starts in.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	/// <summary>The click message: flips the toggle (a grouped one only turns on, unless optionCanBeNone).</summary>
	void OnClick()
	{
		if (enabled) value = !value;
	}

	/// <summary>Sets the state; on a change, turns the rest of the group off and runs onChange when notify is set.</summary>
	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state) return;

		if (group != 0 && state)
		{
			for (int i = 0; i < list.Count; )
			{
				UIToggle t = list[i];
				if (t != this && t != null && t.group == group) t.Set(false);
				if (list.Count > i && list[i] != t) continue;   // the list changed under us
				++i;
			}
		}

		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;

		if (notify && current == null)
		{
			UIToggle previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}

	/// <summary>For the loop's screen: the toggle's state.</summary>
	string IDescribe.Describe() { return value ? "toggle: on" : "toggle: off"; }
}
