// Stand-in for the NGUI interface kit: NGUIText, the text measuring and wrapping that labels use.
using System.Text;
using UnityEngine;

/// <summary>
/// Measures and wraps text with a plain font model, as there are no font files headless: a
/// glyph of a wide script (CJK, Hangul, kana, full-width forms) is fontSize wide, any other glyph
/// half of that; lines are fontSize high. The settings are the ones the last
/// UILabel.UpdateNGUIText() put here, as in NGUI.
/// </summary>
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	internal static int fontSize = 16;
	internal static float spacingX = 0f;
	internal static float spacingY = 0f;
	internal static int rectWidth = 1000000;
	internal static int maxLines = 0;
	internal static bool encoding = true;

	/// <summary>Width of a glyph at the current font size; the previous character has no effect (no kerning).</summary>
	public static float GetGlyphWidth(int ch, int prev)
	{
		if (ch == '\n' || ch == '\r') return 0f;
		return IsWide(ch) ? fontSize : fontSize * 0.5f;
	}

	static bool IsWide(int ch)
	{
		return (ch >= 0x1100 && ch <= 0x115F) || (ch >= 0x2E80 && ch <= 0xA4CF) || (ch >= 0xAC00 && ch <= 0xD7A3)
			|| (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xFE30 && ch <= 0xFE4F) || (ch >= 0xFF00 && ch <= 0xFF60)
			|| (ch >= 0xFFE0 && ch <= 0xFFE6);
	}

	/// <summary>Length of the markup at index ([ff0000], [-], [b], [/b], [url=...] and the like), 0 when none.</summary>
	internal static int ParseSymbol(string text, int index)
	{
		if (!encoding || index >= text.Length || text[index] != '[') return 0;
		int close = text.IndexOf(']', index);
		if (close < 0) return 0;
		string tag = text.Substring(index + 1, close - index - 1);
		if (tag == "-" || tag == "b" || tag == "/b" || tag == "i" || tag == "/i" || tag == "u" || tag == "/u"
			|| tag == "s" || tag == "/s" || tag == "sub" || tag == "/sub" || tag == "sup" || tag == "/sup"
			|| tag == "c" || tag == "/c" || tag == "/url" || tag.StartsWith("url="))
			return tag.Length + 2;
		if ((tag.Length == 6 || tag.Length == 8) && IsHex(tag)) return tag.Length + 2;
		if (tag.Length == 2 && IsHex(tag)) return 4;   // alpha, [80]
		return 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s)
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) return false;
		return true;
	}

	/// <summary>The text without its markup.</summary>
	internal static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return "";
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int skip = ParseSymbol(text, i);
			if (skip > 0) { i += skip; continue; }
			sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Wraps the text at rectWidth, breaking after spaces where it can and inside a word where it
	/// must; keeps at most maxLines lines when that is set.
	/// </summary>
	internal static string WrapText(string text)
	{
		if (string.IsNullOrEmpty(text)) return "";
		StringBuilder result = new StringBuilder(text.Length + 8);
		StringBuilder line = new StringBuilder();
		int lineCount = 1;
		float width = 0f;
		int lastSpace = -1;      // index in line after which it may break
		float widthAtSpace = 0f;
		for (int i = 0; i < text.Length; )
		{
			int skip = ParseSymbol(text, i);
			if (skip > 0) { line.Append(text, i, skip); i += skip; continue; }
			char c = text[i++];
			if (c == '\n')
			{
				if (maxLines > 0 && lineCount >= maxLines) break;
				result.Append(line).Append('\n');
				line.Length = 0; width = 0f; lastSpace = -1; ++lineCount;
				continue;
			}
			float w = GetGlyphWidth(c, 0) + spacingX;
			if (width > 0f && width + w - spacingX > rectWidth && c != ' ')
			{
				if (maxLines > 0 && lineCount >= maxLines) break;
				if (lastSpace >= 0)
				{
					string rest = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
					result.Append(line.ToString(0, lastSpace)).Append('\n');
					line.Length = 0; line.Append(rest);
					width -= widthAtSpace;
				}
				else
				{
					result.Append(line).Append('\n');
					line.Length = 0; width = 0f;
				}
				lastSpace = -1; ++lineCount;
			}
			line.Append(c);
			width += w;
			if (c == ' ') { lastSpace = line.Length - 1; widthAtSpace = width; }
		}
		result.Append(line);
		return result.ToString();
	}

	/// <summary>Size of the text as printed: the widest line and the height of all lines.</summary>
	internal static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float maxW = 0f, w = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; )
		{
			int skip = ParseSymbol(text, i);
			if (skip > 0) { i += skip; continue; }
			char c = text[i++];
			if (c == '\n') { maxW = Mathf.Max(maxW, w); w = 0f; ++lines; continue; }
			w += GetGlyphWidth(c, 0) + spacingX;
		}
		maxW = Mathf.Max(maxW, w);
		if (maxW > 0f) maxW -= spacingX;
		return new Vector2(maxW, lines * fontSize + (lines - 1) * spacingY);
	}
}
