/*
 * Renders one benefit line: a coloured value text built from the property's format, the property
 * name in a tint colour, and an icon.
 */
using UnityEngine;

public class BenefitItemRenderer : MonoBehaviour
{
    public const string TEXTURE_PATH = "Texture/Benefits/";
    public static Color32 INCR_COLOR = new Color32(75, 155, 23, 255);
    public static Color32 DECR_COLOR = new Color32(255, 0, 0, 255);
    public static Color32 DESC_COLOR = new Color32(152, 152, 152, 152);

    public UITexture m_Icon;
    public UILabel m_Label;
    public UILabel valueLabel;

    private bool useTargetImage = true;

    public bool UseTargetImage
    {
        set { this.useTargetImage = value; }
    }

    public void SetData(double value, PropertyDefinition prop, bool reverseColor, Color32 positive, Color32 negative, Color32 tint)               
    {
        // With a separate value label, the value and the tinted name go to different labels.
        // Without one, they are joined as value, space, name in m_Label, and the whole string is
        // tinted.
        if (valueLabel != null)
        {
            valueLabel.text = Utils.GetBenefitDescription(prop.Format, value, reverseColor, positive, negative);
            m_Label.text = Utils.GetColoredString(prop.Name, tint);
        }
        else
        {
            string str = Utils.GetBenefitDescription(prop.Format, value, reverseColor, positive, negative) + " " + prop.Name;
            m_Label.text = Utils.GetColoredString(str, tint);
        }

        // By default the icon path is TEXTURE_PATH plus TargetImage, for example
        // "Texture/Benefits/" followed by the image name; setting UseTargetImage to false uses
        // ImagePath as given.
        if (useTargetImage)
            BuilderFactory.Instance.HandyBuild(m_Icon, TEXTURE_PATH + prop.TargetImage, null);
        else
            BuilderFactory.Instance.HandyBuild(m_Icon, prop.ImagePath, null);
    }
}
