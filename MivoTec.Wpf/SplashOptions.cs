/*
 * Turns the [Customize] section of the parsed ini data into a SplashOptions record: a bare image
 * file name, progress and text colors, and a light/dark flag from ThemeResolver. A blank or
 * malformed name or color is replaced by its default rather than raising. Both colors go through
 * TryParseHexColor, which accepts six or eight hex digits with an optional 0x or # prefix.
 */
using System.Globalization;
using System.IO;
using System.Windows.Media;
using INI = IniParser.Model;
using MivoTec.Core.Configuration;

namespace MivoTec.Wpf;

/// <summary>
/// Resolved presentation settings for the splash window, derived from mivotec.ini [Customize].
/// </summary>
public sealed record SplashOptions(
    string FileName,
    Color ProgressColor,
    Color TextColor,
    bool IsLight)
{
    /// <summary>The packaged fallback image name.</summary>
    public const string DefaultFileName = "Splash.png";

    /// <summary>Default progress/accent color (6,112,222).</summary>
    public static readonly Color DefaultProgressColor = Color.FromRgb(6, 112, 222);
    /// <summary>
    /// Used for the status caption when SplashTextColor is blank or not valid hex.
    /// </summary>
    public static readonly Color DefaultTextColor = Colors.White;

    public static SplashOptions Load(INI.IniData ini)
    {
        string rawName       = IniValues.Get(ini, "Customize", "SplashFileName");
        string rawProgress   = IniValues.Get(ini, "Customize", "SplashProgressColor");
        string rawTextColor  = IniValues.Get(ini, "Customize", "SplashTextColor");

        // Reduce to a bare file name — the value is a file name, never a path.
        string fileName = string.IsNullOrWhiteSpace(rawName)
            ? DefaultFileName
            : Path.GetFileName(rawName.Trim());
        // Path.GetFileName returns an empty string for a value ending in a separator, such as
        // "images\", which the blank check above does not catch.
        if (fileName.Length == 0) fileName = DefaultFileName;

        Color progress = TryParseHexColor(rawProgress, out Color parsedProgress)
            ? parsedProgress
            : DefaultProgressColor;

        Color text = TryParseHexColor(rawTextColor, out Color parsedText)
            ? parsedText
            : DefaultTextColor;

        bool isLight = ThemeResolver.IsLight(ini);

        return new SplashOptions(fileName, progress, text, isLight);
    }

    /// <summary>
    /// Parses an ARGB hex string. Accepts "FF6E27DE", "FF6E27DE" prefixed with "0x"/"#",
    /// or six-digit RGB (alpha assumed FF). Returns false on any malformed input.
    /// </summary>
    public static bool TryParseHexColor(string? input, out Color color)
    {
        color = default;
        if (string.IsNullOrWhiteSpace(input)) return false;

        string text = input.Trim();
        // 0x is stripped before #, so "0x#336699" is accepted as well.
        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) text = text[2..];
        if (text.StartsWith('#')) text = text[1..];

        // Six digits get an opaque alpha: "#336699" becomes "FF336699".
        if (text.Length == 6) text = "FF" + text;

        if (text.Length != 8) return false;
        // Eight hex digits always fit in a uint, so only non-hex characters fail here.
        if (!uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb))
            return false;

        // Each shift moves one channel into the low byte and the cast drops the higher bits:
        // 0x80336699 gives a=128, r=51, g=102, b=153.
        byte a = (byte)(argb >> 24);
        byte r = (byte)(argb >> 16);
        byte g = (byte)(argb >> 8);
        byte b = (byte)argb;
        color = Color.FromArgb(a, r, g, b);
        return true;
    }
}
