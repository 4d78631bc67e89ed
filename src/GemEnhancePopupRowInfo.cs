/*
 * One stat row: name and current value, plus an arrow and next value that are shown only when
 * showNextLevel is true.
 */
using UnityEngine;

public class GemEnhancePopupRowInfo : MonoBehaviour {
    public UILabel lblCurName;
    public UILabel lblCurValue;
    public UILabel lblNextValue;
    public Transform arrow;

    private readonly Color ColorNextLevel = new Color(110f / 255, 209f / 255, 34f / 255);
    private readonly Color ColorCurLevel = new Color(166f / 255, 166f / 255, 166f / 255);

    public void Setup(string name, string value1, string value2, bool canLevelUp, bool showNextLevel = true) {
        lblCurName.text = name;
        lblCurValue.text = value1;
        NGUITools.SetActive(arrow.gameObject, showNextLevel);
        NGUITools.SetActive(lblNextValue.gameObject, showNextLevel);
        if (showNextLevel) {
            lblNextValue.text = value2;
            // The next value turns green when canLevelUp is true and grey otherwise; with
            // showNextLevel false, value2 and the color are left untouched.
            if (canLevelUp)
                lblNextValue.color = ColorNextLevel;
            else
                lblNextValue.color = ColorCurLevel;
        }
    }
}
