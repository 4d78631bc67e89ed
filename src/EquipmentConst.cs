using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colours of the equipment qualities (the quality column of the equipment, scroll and item
/// tables): white, green, blue, purple, orange and red from quality 1 up. QULITY_COLOR_MAP tints
/// labels and coloured names, QULITY_HEX_COLOR_MAP gives the same colour as NGUI colour code text
/// ("[" + hex + "]").
/// </summary>
public static class EquipmentConst
{
    public static readonly Dictionary<int, string> QULITY_HEX_COLOR_MAP = new Dictionary<int, string>
    {
        { 0, "FFFFFF" },
        { 1, "FFFFFF" },
        { 2, "5CE65C" },
        { 3, "2F9BFF" },
        { 4, "C154FF" },
        { 5, "FF9A1F" },
        { 6, "FF3A3A" }
    };

    public static readonly Dictionary<int, Color> QULITY_COLOR_MAP = BuildColorMap();

    private static Dictionary<int, Color> BuildColorMap()
    {
        Dictionary<int, Color> colors = new Dictionary<int, Color>();
        foreach (KeyValuePair<int, string> pair in QULITY_HEX_COLOR_MAP)
        {
            int rgb = System.Convert.ToInt32(pair.Value, 16);
            colors.Add(pair.Key, new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f));
        }
        return colors;
    }
}
