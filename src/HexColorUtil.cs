/*
 * Extension methods that convert a Color to and from an uppercase "#RRGGBB" string. Alpha is
 * dropped when writing and forced to 255 when reading.
 */
using UnityEngine;
using System.Globalization;

public static class HexColorUtil
{
    public static string ToHexString(this Color colour)
    {
        Color32 color32 = colour;
        return "#" + color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
    }

    public static Color FromHexString(this string colourString)
    {
        // Expects one leading character followed by six hex digits; for example, "#FF8000" gives
        // 255, 128, 0. Shorter or non-hex input throws.
        var r = byte.Parse(colourString.Substring(1, 2), NumberStyles.HexNumber);
        var g = byte.Parse(colourString.Substring(3, 2), NumberStyles.HexNumber);
        var b = byte.Parse(colourString.Substring(5, 2), NumberStyles.HexNumber);

        return new Color32(r, g, b, 255);
    }
}
