// Stand-in for the NGUI interface kit: UILabel, a widget that shows text.
using UnityEngine;
using UnityEngine.Headless;

/// <summary>
/// A text widget. It keeps its text, colour and font settings; its printed text is the text
/// wrapped at the label's width with NGUIText's plain font model.
/// </summary>
public class UILabel : UIWidget, IDescribe
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] bool mEncoding = true;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;

	[System.NonSerialized] string mProcessedText;
	[System.NonSerialized] Vector2 mPrintedSize;
	[System.NonSerialized] bool mChanged = true;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			mChanged = true;
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { value = Mathf.Clamp(value, 0, 256); if (mFontSize != value) { mFontSize = value; mChanged = true; } }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	/// <summary>Whether [rrggbb] colour codes and other markup are read as markup rather than shown.</summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set { if (mEncoding != value) { mEncoding = value; mChanged = true; } }
	}

	public int effectiveSpacingX { get { return mSpacingX; } }

	public int effectiveSpacingY { get { return mSpacingY; } }

	/// <summary>The text as printed: wrapped at the label's width.</summary>
	public string processedText
	{
		get { ProcessText(); return mProcessedText; }
	}

	/// <summary>Size of the printed text in pixels.</summary>
	public Vector2 printedSize
	{
		get { ProcessText(); return mPrintedSize; }
	}

	protected override void OnSizeChanged() { mChanged = true; }

	/// <summary>Puts this label's font settings into NGUIText, for its measuring calls.</summary>
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.spacingX = mSpacingX;
		NGUIText.spacingY = mSpacingY;
		NGUIText.rectWidth = mWidth;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.encoding = mEncoding;
	}

	void ProcessText()
	{
		if (!mChanged && mProcessedText != null) return;
		mChanged = false;
		UpdateNGUIText();
		mProcessedText = NGUIText.WrapText(mText);
		mPrintedSize = NGUIText.CalculatePrintedSize(mProcessedText);
	}

	/// <summary>For the loop's screen: the label's text, markup left out (nothing while fully transparent).</summary>
	string IDescribe.Describe()
	{
		if (finalAlpha < 0.001f) return null;
		return "label: " + (mEncoding ? NGUIText.StripSymbols(mText) : mText);
	}
}
