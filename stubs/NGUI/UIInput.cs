// Stand-in for the NGUI interface kit: UIInput, an editable text field showing its text (or a default text) on a label, raising onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;

public class UIInput : MonoBehaviour, IDescribe
{
	/// <summary>Checks each typed character: returns the character to insert, or 0 to refuse it.</summary>
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	/// <summary>The input whose onChange or onSubmit delegates are running.</summary>
	public static UIInput current;

	/// <summary>The input that has the focus.</summary>
	static UIInput selection;

	public UILabel label;
	/// <summary>Most characters the text may hold (0: no limit).</summary>
	public int characterLimit = 0;
	/// <summary>PlayerPrefs key under which the text is kept between runs (empty: not kept).</summary>
	public string savedAs;
	/// <summary>Whether a touch that selects the field selects all its text, so that what is typed replaces it.</summary>
	public bool selectAllTextOnFocus = true;
	public OnValidate onValidate;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue;
	[System.NonSerialized] protected string mDefaultText = "";
	[System.NonSerialized] bool mDoInit = true;

	/// <summary>The text shown while the field is empty.</summary>
	public string defaultText
	{
		get { if (mDoInit) Init(); return mDefaultText; }
		set
		{
			if (mDoInit) Init();
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	/// <summary>Older name of value.</summary>
	[System.Obsolete("Use UIInput.value instead")]
	public string text
	{
		get { return value; }
		set { this.value = value; }
	}

	public string value
	{
		get
		{
			if (mDoInit) Init();
			return mValue;
		}
		set
		{
			if (mDoInit) Init();
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) { UpdateLabel(); return; }
			mValue = value;
			SaveToPlayerPrefs(mValue);
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value == isSelected) return;
			if (value)
			{
				if (selection != null) selection.OnSelect(false);
				UICamera.selectedObject = gameObject;
			}
			else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
			else OnSelect(false);
		}
	}

	protected void Init()
	{
		mDoInit = false;
		if (mValue == null) mValue = "";
		if (label != null && string.IsNullOrEmpty(mDefaultText)) mDefaultText = label.text;
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) mValue = PlayerPrefs.GetString(savedAs);
	}

	void Start()
	{
		if (mDoInit) Init();
		UpdateLabel();
	}

	void SaveToPlayerPrefs(string val)
	{
		if (string.IsNullOrEmpty(savedAs)) return;
		if (string.IsNullOrEmpty(val)) PlayerPrefs.DeleteKey(savedAs);
		else PlayerPrefs.SetString(savedAs, val);
	}

	/// <summary>Shows the text on the label, or the default text when empty and not focused.</summary>
	protected void UpdateLabel()
	{
		if (label == null) return;
		if (mDoInit) Init();
		label.text = string.IsNullOrEmpty(mValue) && !isSelected ? mDefaultText : mValue;
	}

	protected void ExecuteOnChange()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}

	/// <summary>Runs onSubmit with UIInput.current set.</summary>
	public void Submit()
	{
		if (!NGUITools.GetActive(this)) return;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}

	/// <summary>The focus message (sent by UICamera when the selected object changes).</summary>
	protected virtual void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			if (mDoInit) Init();
			selection = this;
		}
		else if (selection == this)
		{
			selection = null;
		}
		UpdateLabel();
	}

	/// <summary>Per frame; headless the keys come from Type rather than from a keyboard.</summary>
	protected virtual void Update() { }

	/// <summary>
	/// Types the text into the field as a player would: focuses it (selecting all its text where
	/// selectAllTextOnFocus, so the first character typed replaces it), inserts each character that
	/// onValidate and the character limit let through ('\n' ends the typing), then submits like the
	/// return key and lets go of the focus.
	/// </summary>
	internal void Type(string typed)
	{
		isSelected = true;
		string text = selectAllTextOnFocus ? "" : value;
		foreach (char ch in typed ?? "")
		{
			if (ch == '\n' || ch == '\r') break;
			char c = ch;
			if (onValidate != null) c = onValidate(text, text.Length, c);
			if (c == 0) continue;
			if (characterLimit > 0 && text.Length >= characterLimit) break;
			text += c;
			value = text;
			text = value;
		}
		Submit();
		isSelected = false;
	}

	/// <summary>For the loop's screen: the input's text.</summary>
	string IDescribe.Describe() { return "input: " + value; }
}
