using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Turns colours into the "#RRGGBBAA" text sent to the server and back, and picks readable text
/// and name colours for a note's background.
/// </summary>
public class ColorConverter : MonoBehaviour
{
    public Color darkTextColor = new Color(0.1f, 0.1f, 0.1f);
    public Color lightTextColor = Color.white;

    public string ColorToString(Color color)
    {
        Color32 c = color;
        return "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
    }

    /// <summary>
    /// Reads "#RRGGBB" or "#RRGGBBAA"; anything else gives white.
    /// </summary>
    public Color StringToColor(string text)
    {
        string hex = (text ?? "").TrimStart('#');
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
        {
            return Color.white;
        }
        if (hex.Length == 6)
        {
            value = value << 8 | 0xFF;
        }
        return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
    }

    /// <summary>
    /// Dark text on a light background, light text on a dark one.
    /// </summary>
    public Color ChangeTextColor(Color background)
    {
        return Luminance(background) > 0.5f ? darkTextColor : lightTextColor;
    }

    /// <summary>
    /// The creator's name in the text colour, a little faded.
    /// </summary>
    public Color ChangeNameColor(Color background)
    {
        Color text = ChangeTextColor(background);
        text.a = 0.7f;
        return text;
    }

    private static float Luminance(Color c)
    {
        return 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
    }
}
