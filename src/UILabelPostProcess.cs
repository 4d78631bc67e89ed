/*
 * Replaces each "digits:digits" coordinate in a label's text with spaces of about the same width,
 * and lays a clone of a template label over that gap to show the coordinate. ProcessCoordinate
 * rewraps the text by hand, tracking the pen position on each line so every clone can be placed.
 * Reset removes the clones left by a previous run.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabelPostProcess
{
    /// <summary>
    /// 与坐标匹配的正则表达式
    /// </summary>
    const string coordinateReg = @"\d{1,4}:\d{1,4}";

    /// <summary>
    /// 占位符
    /// </summary>
    const string InvalidCharacterSpace = " ";

    /// <summary>
    /// 占位符宽度无效时的默认占位符个数
    /// </summary>
    const int AverageCharacterCount = 4;

    /// <summary>
    /// 处理坐标
    /// </summary>
    /// <param name="uiLabel"></param>
    /// <param name="template"></param>
    public static void ProcessCoordinate(UILabel uiLabel, GameObject template)
    {
        Reset(uiLabel);

        string pattenString = coordinateReg;

        MatchCollection resultCollection = Regex.Matches(uiLabel.processedText, pattenString);
        // With no template or no match, only the previous clones are removed and the text stays
        // unchanged.
        if (template == null || resultCollection.Count < 1)
            return;

        UIWidget parent = NGUITools.AddWidget<UIWidget>(uiLabel.gameObject);
        parent.depth = uiLabel.depth + 1;
        parent.name = "CoordinateParent";
        // Left alignment and a top-left pivot make the x and y below measure from the label's
        // top-left corner.
        uiLabel.alignment = NGUIText.Alignment.Left;
        uiLabel.pivot = UIWidget.Pivot.TopLeft;

        int fontSize = uiLabel.fontSize;
        float labelWidth = uiLabel.width;
        float unitHeight = uiLabel.fontSize + uiLabel.effectiveSpacingY;
        float spacingX = uiLabel.effectiveSpacingX;

        string text = uiLabel.processedText;
        // Loads this label's font settings into NGUIText, which GetGlyphWidth uses for measuring.
        uiLabel.UpdateNGUIText();

        var sb = new System.Text.StringBuilder();
        int lineNum = 0;
        float remainWidth = labelWidth;
        Match nextMatch = resultCollection[0];
        float factWidth = NGUIText.GetGlyphWidth(InvalidCharacterSpace[0], 0) + spacingX;

        for (int i = 0; i < text.Length; i++)
        {
            // After the last match, NextMatch returns an unsuccessful match with index 0. Since i
            // is already past 0, no further coordinate is taken.
            if (nextMatch != null && nextMatch.Index == i)
            {
                string coordinate = nextMatch.Value;
                int placeholderNum = CalcuNumOfPlaceholder(coordinate, spacingX);

                if (remainWidth - factWidth * placeholderNum < 0)
                {
                    sb.Append('\n');
                    lineNum++;
                    remainWidth = labelWidth;
                }

                // The clone is placed at the current pen x and at mid-line height. For example,
                // labelWidth 300 with 120 left gives x = 180, and the second line with unitHeight
                // 24 gives y = -36.
                AddCoordinate(nextMatch.Value, labelWidth - remainWidth, -(lineNum + 0.5f) * unitHeight, parent.gameObject, template);
                // Reloads this label's settings into NGUIText before any more glyphs are measured.
                uiLabel.UpdateNGUIText();
                remainWidth -= factWidth * placeholderNum;
                sb.Append(InvalidCharacterSpace[0], placeholderNum);
                // Skips the rest of the coordinate; the loop's increment then moves past its last
                // character.
                i += nextMatch.Length - 1;
                nextMatch = nextMatch.NextMatch();
            }
            else
            {
                char factChar = text[i];
                if (factChar == '\n')
                {
                    lineNum++;
                    remainWidth = labelWidth;
                    sb.Append(factChar);
                    continue;
                }

                //计算占位符
                float factLength = NGUIText.GetGlyphWidth(factChar, 0) + spacingX;
                //过滤字符宽度为零时为描述字符
				factLength = factLength > 0 ? factLength : fontSize;

                // Inserts a newline when the next glyph would not fit, so the text's lines match
                // the positions computed for the clones.
                if (remainWidth - factLength < 0)
                {
                    sb.Append('\n');
                    lineNum++;
                    remainWidth = labelWidth;
                }

                sb.Append(factChar);
                remainWidth -= factLength;
            }
        }

        uiLabel.text = sb.ToString();
    }

    public static void Reset(UILabel uiLabel)
    {
        // Finds the child that ProcessCoordinate adds, by its fixed name, and destroys it along
        // with all clones.
        Transform parent = uiLabel.transform.FindChild("CoordinateParent");
        if (parent != null)
        {
            NGUITools.Destroy(parent.gameObject);
        }
    }

    /// <summary>
    /// Logs each coordinate match with its index and returns true in every case.
    /// </summary>
    public static bool IsMatch(string text)
    {
        string pattenString = coordinateReg;
        MatchCollection matches = Regex.Matches(text, pattenString);
        foreach (Match match in matches)
        {
            Debug.Log(string.Format("'{0}' found at index {1}.", match.Value, match.Index));
        }
        return true;
    }

    static void AddCoordinate(string text, float x, float y, GameObject parent, GameObject template)
    {
        // Activates the clone regardless of the template's state; the template must have a UILabel
        // component.
        GameObject tempGo = NGUITools.AddChild(parent, template);
        tempGo.SetActive(true);
        tempGo.transform.localPosition = new Vector3(x, y, 0);
        UILabel tempLable = tempGo.GetComponent<UILabel>();
        tempLable.text = text;
    }

    /// <summary>
    /// 计算一段文本需要由多少个占位符组成
    /// </summary>
    /// <param name="text"></param>
    /// <param name="spaceingX"></param>
    /// <returns></returns>
    private static int CalcuNumOfPlaceholder(string text, float spaceingX)
    {
        float textPlacehoeldSize = 0;
        for (int i = 0; i < text.Length; i++)
        {
            //计算由多少占位符组成
            textPlacehoeldSize += (NGUIText.GetGlyphWidth(text[i], 0));
            textPlacehoeldSize += spaceingX;
        }
        float factPlacehoeldSize = NGUIText.GetGlyphWidth(InvalidCharacterSpace[0], 0) + spaceingX;
        // For example, "12:34" as five glyphs 10 wide with spacing 2 sums to 60. A space 6 wide
        // plus 2 gives 8, so ceil(7.5) = 8 placeholders. A space of zero or negative width gives
        // 4.
        int retNum = factPlacehoeldSize > 0 ? Mathf.CeilToInt(textPlacehoeldSize / factPlacehoeldSize) : AverageCharacterCount;
        return retNum;
    }
}
